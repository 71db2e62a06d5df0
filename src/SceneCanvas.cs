/*
 * Scene-space canvas that owns one UI clone per castle, a single fight bar and a single dialog,
 * and drives them from messages sent through Send. Awake calls InitCtrl, which hides the castle
 * template, builds FightUI and DialogUI from fixed children and registers every handler. OnDestroy
 * removes the same handler pairs. Each handler unpacks an object[] payload by position and cast,
 * so senders must put matching types at matching indexes. Per-castle messages are ignored for ids
 * that SetCastleUI has not yet added to castleDic. Update ticks every castle view and the dialog
 * each frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景UI
/// </summary>
public class SceneCanvas : SingletonMonoBehavior<SceneCanvas>
{
	/// <summary>
	/// Hidden template that SetCastleUI clones, under the same parent, once per castle id.
	/// </summary>
	Transform castleUI = null;
	/// <summary>
	/// 城堡字典
	/// </summary>
	Dictionary<int, CastleUI> castleDic = new Dictionary<int, CastleUI>();
	/// <summary>
	/// 战斗界面
	/// </summary>
	FightUI fightUI;
	/// <summary>
	/// 弹窗界面
	/// </summary>
	DialogUI dialogUI;

	protected override void Awake()
	{
		InitCtrl();
	}

	/// <summary>
	/// 初始化控件
	/// </summary>
	public void InitCtrl()
    {
		// The template is hidden right away so that only its clones appear in the scene.
		castleUI = this.gameObject.GetChildControl<Transform>("Castle/CastleUI");
		castleUI.gameObject.SetActive(false);
		fightUI = new FightUI(this.gameObject.GetChildControl<Transform>("Fight").gameObject);
		dialogUI = new DialogUI(this.gameObject.GetChildControl<Transform>("Dialog").gameObject);
		InitMsg();
	}
	private void OnDestroy()
	{
		ClearMsg();
	}
	private void InitMsg()
    {
		// Three currency-change messages share RefreshUnlock, and two area messages share ResetUI.
		Send.RegisterMsg(SendType.SetCastleUI, SetCastleUI);
		Send.RegisterMsg(SendType.CastleProgress, CastleProgress);
		Send.RegisterMsg(SendType.CastleSetMgr, CastleSetMgr);
		Send.RegisterMsg(SendType.RefreshCastleInfo, RefreshCastleInfo);
		Send.RegisterMsg(SendType.CastleOwnerChange, CastleOwnerChange);
		Send.RegisterMsg(SendType.GoldChange, RefreshUnlock);
		Send.RegisterMsg(SendType.SuperCashChange, RefreshUnlock);
		Send.RegisterMsg(SendType.IdleCashChange, RefreshUnlock);
		Send.RegisterMsg(SendType.TimeLock, TimeLock);
		Send.RegisterMsg(SendType.TimeUnlcok, TimeUnlcok);
		Send.RegisterMsg(SendType.ShowFightUI, ShowFightUI);
		Send.RegisterMsg(SendType.FightUIProgress, FightUIProgress);
		Send.RegisterMsg(SendType.HideFightUI, HideFightUI);
		Send.RegisterMsg(SendType.AreaChange, ResetUI);
		Send.RegisterMsg(SendType.AreaRespawn, ResetUI);
		Send.RegisterMsg(SendType.ShowDialogUI, ShowDialogUI);
	}

	/// <summary>
	/// This must list the same message and method pairs as InitMsg, or handlers outlive this
	/// object.
	/// </summary>
	private void ClearMsg()
    {
		Send.UnregisterMsg(SendType.SetCastleUI, SetCastleUI);
		Send.UnregisterMsg(SendType.CastleProgress, CastleProgress);
		Send.UnregisterMsg(SendType.CastleSetMgr, CastleSetMgr);
		Send.UnregisterMsg(SendType.RefreshCastleInfo, RefreshCastleInfo);
		Send.UnregisterMsg(SendType.CastleOwnerChange, CastleOwnerChange);
		Send.UnregisterMsg(SendType.GoldChange, RefreshUnlock);
		Send.UnregisterMsg(SendType.SuperCashChange, RefreshUnlock);
		Send.UnregisterMsg(SendType.IdleCashChange, RefreshUnlock);
		Send.UnregisterMsg(SendType.TimeLock, TimeLock);
		Send.UnregisterMsg(SendType.TimeUnlcok, TimeUnlcok);
		Send.UnregisterMsg(SendType.ShowFightUI, ShowFightUI);
		Send.UnregisterMsg(SendType.FightUIProgress, FightUIProgress);
		Send.UnregisterMsg(SendType.HideFightUI, HideFightUI);
		Send.UnregisterMsg(SendType.AreaChange, ResetUI);
		Send.UnregisterMsg(SendType.AreaRespawn, ResetUI);
		Send.UnregisterMsg(SendType.ShowDialogUI, ShowDialogUI);
	}

	/// <summary>
	/// UI初始化
	/// </summary>
	private void SetCastleUI(object[] objs)
	{
		// The payload is [int gameId, Vector3 pos]. The first call for an id clones the template.
		// Repeated calls reuse that clone and only Init it again with the new position.
		int gameId = (int)objs[0];
		Vector3 pos = (Vector3)objs[1];
		if (!castleDic.ContainsKey(gameId))
        {
			GameObject go = GameObject.Instantiate(castleUI, castleUI.parent).gameObject;
			castleDic.Add(gameId, new CastleUI(go));
        }
		castleDic[gameId].Init(gameId, pos);
	}

	/// <summary>
	/// 修改进度条
	/// </summary>
	/// <param name="objs"></param>
	private void CastleProgress(object[] objs)
    {
		// The payload is [int gameId, float progress].
		int gameId = (int)objs[0];
		float progress = (float)objs[1];
		if (castleDic.ContainsKey(gameId))
		{
			castleDic[gameId].SetProgress(progress);
		}
	}

	private void CastleSetMgr(object[] objs)
	{
		int gameId = (int)objs[0];
		if (castleDic.ContainsKey(gameId))
		{
			castleDic[gameId].SetMgr();
		}
	}

	/// <summary>
	/// 刷新城堡信息
	/// </summary>
	/// <param name="objs"></param>
	private void RefreshCastleInfo(object[] objs)
    {
		int gameId = (int)objs[0];
		if (castleDic.ContainsKey(gameId))
		{
			castleDic[gameId].Refresh();
		}
	}
	/// <summary>
	/// 城堡主人变化
	/// </summary>
	/// <param name="objs"></param>
	private void CastleOwnerChange(object[] objs)
    {
		// This payload carries the castle id at index 1, not index 0 as in the other castle
		// messages.
		int gameId = (int)objs[1];
		if (castleDic.ContainsKey(gameId))
		{
			castleDic[gameId].RefreshUnlock();
		}
	}
	/// <summary>
	/// 刷新解锁
	/// </summary>
	/// <param name="objs"></param>
	private void RefreshUnlock(object[] objs)
    {
        // Any currency change can alter what is affordable, so every castle rechecks its unlock
        // state.
        foreach (var item in castleDic)
        {
			item.Value.RefreshUnlock();
		}
    }
	/// <summary>
	/// 时间锁
	/// </summary>
	/// <param name="objs"></param>
	private void TimeLock(object[] objs)
    {
		// The payload is [gameId, nextGameId, seconds, nextWorldIndex, nextProgress]. Only the
		// first three are passed on, but all five casts still run, so every slot must hold the
		// stated type.
		int gameId = (int)objs[0];
		int nextGameId = (int)objs[1];
		float second = (float)objs[2];
		int nextWorldIndex = (int)objs[3];
		float nextProgress = (float)objs[4];

		if (castleDic.ContainsKey(gameId))
		{
			castleDic[gameId].TimeLock(nextGameId, second);
		}
	}
	/// <summary>
	/// 时间解锁
	/// </summary>
	/// <param name="objs"></param>
	private void TimeUnlcok(object[] objs)
    {
		// Unlocking only triggers the castle's own unlock refresh and needs no extra data.
		int gameId = (int)objs[0];
		if (castleDic.ContainsKey(gameId))
        {
			castleDic[gameId].RefreshUnlock();
		}
    }


	/// <summary>
	/// 显示战斗UI
	/// </summary>
	/// <param name="objs"></param>
	private void ShowFightUI(object[] objs)
    {
		// The payload is [Vector3 pos, BigNumber our, BigNumber enemy].
		Vector3 pos = (Vector3)objs[0];
		BigNumber our = (BigNumber)objs[1];
		BigNumber enemy = (BigNumber)objs[2];
		if (fightUI != null)
        {
			// The totals are set before Show, so the bar is already full as it grows. If Show is
			// dropped because a tween is running, the new totals still apply.
			fightUI.SetPower(our, enemy);
			fightUI.Show(pos);
		}
    }
	/// <summary>
	/// 战斗UI刷新
	/// </summary>
	/// <param name="objs"></param>
	private void FightUIProgress(object[] objs)
    {
		// The payload is [float our, float enemy], passed straight to PowerProgress as the fill
		// fractions for each side.
		float our = (float)objs[0];
		float enemy = (float)objs[1];
		if (fightUI!=null)
        {
			fightUI.PowerProgress(our, enemy);
		}
    }

	private void HideFightUI(object[] objs)
    {
		// The payload is [int areaID, bool isWin].
		int areaID = (int)objs[0];
		bool isWin = (bool)objs[1];
		if (fightUI != null)
		{
			fightUI.Hide();
		}
		// After a loss at a castle that has a UI clone, a localized "Noob" dialog opens at that
		// castle's position.
		if (castleDic.ContainsKey(areaID)&& !isWin)
		{
			if (dialogUI!=null)
            {
				dialogUI.ShowDialog(castleDic[areaID].go.transform.position, RefLanguage.GetValue("Noob"), "Btn_manger 1",0.65f);
			}
		}
		
	}

	private void ResetUI(object[] objs)
    {
		// On an area change or respawn, the fight bar and dialog are dropped at once, with no
		// close animation.
		if (fightUI!=null)
        {
			fightUI.Reset();
		}
		if (dialogUI != null)
		{
			dialogUI.Reset();
		}
	}

	private void ShowDialogUI(object[] objs)
    {
		// The payload is [Vector3 pos, string text, string image, float offset], in
		// DialogUI.ShowDialog's argument order.
		var pos = (Vector3)objs[0];
		var txt = (string)objs[1];
		var img = (string)objs[2];
		var offset = (float)objs[3];
		if (dialogUI!=null)
        {
			dialogUI.ShowDialog(pos, txt, img, offset);
		}
    }

	private void Update()
	{
		// FightUI has no per-frame work and is animated only through its tweens.
		foreach (var item in castleDic)
		{
			item.Value.Update();
		}
		if (dialogUI!=null)
        {
			dialogUI.Update();
		}
	}
}
