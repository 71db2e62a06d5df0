/*
 * Runs the boost window, which lists the player's boost items and cash items and shows the active
 * boost multiplier along with the time left on each running boost. InitCtrl finds hidden template
 * objects and clones one time view per entry in BoostMgr's timeList. InitMsg subscribes to the
 * backpack-change and BoostTime messages, and ClearMsg removes those same subscriptions. Each open
 * refreshes the two item lists and the multiplier, then shows the tutorial finger. BoostTime
 * messages keep boostTimeDic, a map from boost type to seconds left, and the countdown label uses
 * the smallest value in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BoostWindow : BaseWindowWrapper<BoostWindow> {
	private Text txtTitle;
	private Button btnClose;
	private GameObject item;
	private GameObject cashItem;
	private Button btnShop;
	//当前倍率
	private Image imgCurIcon;
	private Text txtCurTime;
	private Text txtCurMultiple;
	private long curTime;

	private GameObject timeView;
	private List<BoostTimeView> timeViewList = new List<BoostTimeView>();

	private List<BoostItemView> viewList = new List<BoostItemView>();
	private List<CashItemView> cashList = new List<CashItemView>();
	private Dictionary<BoostType, long> boostTimeDic = new Dictionary<BoostType, long>();
	public BoostTip boostTip;

	//手指引导动画
	FingerProxy finger;

	protected override void InitCtrl() {
		txtTitle = Util.GetChildControl<Text>(gameObject, "txtTitle");

		btnClose = Util.GetChildControl<Button>(gameObject, "btnClose");

		// The item, cash and time-view objects are templates: they are hidden and only cloned,
		// under the same parent, to build the rows.
		item = Util.GetChildControl<Transform>(gameObject, "Panel/Backpack/panel/boost/item").gameObject;
		item.SetActive(false);
		cashItem = Util.GetChildControl<Transform>(gameObject, "Panel/Backpack/panel/cash/item").gameObject;
		cashItem.SetActive(false);
		btnShop = Util.GetChildControl<Button>(gameObject, "Panel/Backpack/panel/boost/shop");

		imgCurIcon = Util.GetChildControl<Image>(gameObject, "Panel/Time/CurBoost/imgIcon");
		txtCurTime = Util.GetChildControl<Text>(gameObject, "Panel/Time/CurBoost/txtTime");
		txtCurMultiple = Util.GetChildControl<Text>(gameObject, "Panel/Time/CurBoost/imgIcon/txtMultiple");
		boostTip = Util.GetChildControl<BoostTip>(gameObject, "Tip");
		boostTip.InitCtrl();
		boostTip.gameObject.SetActive(false);

		timeView = Util.GetChildControl<Transform>(gameObject, "Panel/Time/scroll/panel/Boost").gameObject;
		timeView.SetActive(false);

		finger = Util.GetChildControl<FingerProxy>(gameObject, "Finger");

		InitTimeViewList();
	}

	/// <summary>
	/// The item lists are refreshed before Tutorial, so viewList already holds the rows the finger
	/// can attach to.
	/// </summary>
	protected override void OnPreOpen() {
		RefreshList();
		RefreshCashList();
		RefreshCurMultiple();
		Tutorial();
	}

	protected override void OnOpen() {

	}

	protected override void InitMsg() {
		btnClose.onClick.AddListener(OnCloseClick);
		btnShop.onClick.AddListener(OnShopClick);

		Send.RegisterMsg(SendType.BoostBackpackChange, BoostBackpackChange);
		Send.RegisterMsg(SendType.CashBackpackChange, CashBackpackChange);
		Send.RegisterMsg(SendType.BoostTime, BoostTime);
	}

	/// <summary>
	/// Each removal mirrors a registration in InitMsg, so the listeners do not pile up across
	/// opens.
	/// </summary>
	protected override void ClearMsg() {
		btnClose.onClick.RemoveListener(OnCloseClick);
		btnShop.onClick.RemoveListener(OnShopClick);

		Send.UnregisterMsg(SendType.BoostBackpackChange, BoostBackpackChange);
		Send.UnregisterMsg(SendType.CashBackpackChange, CashBackpackChange);
		Send.UnregisterMsg(SendType.BoostTime, BoostTime);
	}

	/// <summary>
	/// 加速道具背包更新
	/// </summary>
	private void BoostBackpackChange(params object[] objs) {
		RefreshList();
	}

	/// <summary>
	/// 鱼币道具背包更新
	/// </summary>
	private void CashBackpackChange(params object[] objs) {
		RefreshCashList();
	}

	/// <summary>
	/// 加速时间
	/// </summary>
	private void BoostTime(params object[] objs) {
		// The message arguments are positional: boost type, seconds left as a long, and a float
		// multiplier.
		BoostType type = (BoostType)objs[0];
		long time = (long)objs[1];
		float mul = (float)objs[2];
		// A new type gets an entry, and the multiplier and row order are refreshed at once.
		if (!boostTimeDic.ContainsKey(type)) {
			boostTimeDic.Add(type, time);
			RefreshCurMultiple();
			SortTimeView();
		}
		boostTimeDic[type] = time;
		// When the time reaches zero or less, the type is removed, so the countdown shows the
		// next-shortest boost, or 0 if none are left.
		if (time <= 0) {
			RefreshCurMultiple();
			boostTimeDic.Remove(type);
			SortTimeView();
		}
		RefreshTime();
		RefreshTimeView();
	}

	private void OnCloseClick() {
		SoundMgr.Instance.PlaySound("click");
		WindowMgr.Instance.CloseWindow<BoostWindow>();
		BattleMgr.Instance.ShowInterAD();
	}

	//点击商店按钮
	private void OnShopClick() {
		SoundMgr.Instance.PlaySound("click");
		WindowMgr.Instance.OpenWindow<ShopWindow>();
	}

	//刷新加速道具列表
	private void RefreshList() {
		// Existing views are reused by index and new ones are cloned only when the list grows; for
		// example, 3 items with 5 views fill views 0 to 2 and clear views 3 and 4.
		List<BoostInfo> list = BoostMgr.Instance.GetBackpackList();
		BoostItemView view = null;
		for (int i = 0; i < list.Count; i++) {
			if (viewList.Count > i) {
				view = viewList[i];
			} else {
				GameObject it = GameObject.Instantiate(item, item.transform.parent);
				view = new BoostItemView(it);
				viewList.Add(view);
			}
			view.SetData(list[i]);
		}
		for (int i = list.Count; i < viewList.Count; i++) {
			viewList[i].ClearData();
		}
	}

	private void RefreshCashList() {
		List<CashItemInfo> list = CashItemMgr.Instance.GetBackpackList();
		CashItemView view = null;
		for (int i = 0; i < list.Count; i++) {
			if (cashList.Count > i) {
				view = cashList[i];
			} else {
				GameObject it = GameObject.Instantiate(cashItem, cashItem.transform.parent);
				view = new CashItemView(it);
				cashList.Add(view);
			}
			view.SetData(list[i]);
		}
		for (int i = list.Count; i < cashList.Count; i++) {
			cashList[i].ClearData();
		}
	}

	private void RefreshTime() {
		// Days are folded into hours. For example, 90061 seconds is 1 day, 1 hour, 1 minute and 1
		// second, which shows as "25:01:01".
		curTime = boostTimeDic.Count > 0 ? boostTimeDic.Values.Min() : 0;
		TimeSpan timeSpan = TimeSpan.FromSeconds(curTime);
		txtCurTime.text = timeSpan.Hours + 24 * timeSpan.Days + ":" + timeSpan.ToString(@"mm\:ss");
	}

	private void RefreshCurMultiple() {
		float mul = BoostMgr.Instance.totalMul;
		txtCurMultiple.text = "x" + (mul == 1 ? 1 : mul);
		// The icon comes from GetSimilarIcon for the current total multiplier.
		ToolMgr.SetSprite(imgCurIcon, BoostMgr.Instance.GetSimilarIcon(mul), "UI", false);
	}

	private void InitTimeViewList() {
		List<BoostTime> times = BoostMgr.Instance.timeList;
		for (int i = 0; i < times.Count; i++) {
			GameObject go = GameObject.Instantiate(timeView, timeView.transform.parent);
			timeViewList.Add(new BoostTimeView(go, times[i]));
		}
		SortTimeView();
	}

	/// <summary>
	/// 根据道具类型排序
	/// </summary>
	private void SortTimeView() {
		// Sorts by descending sortWeight, then sets each sibling index to match, so the on-screen
		// order follows the sorted list.
		timeViewList.Sort((x, y) => {
			return y.sortWeight.CompareTo(x.sortWeight);
		});
		for (int i = 0; i < timeViewList.Count; i++) {
			timeViewList[i].go.transform.SetSiblingIndex(i);
		}
	}

	/// <summary>
	/// 刷新道具时间
	/// </summary>
	private void RefreshTimeView() {
		for (int i = 0; i < timeViewList.Count; i++) {
			timeViewList[i].RefreshTime();
		}
	}

	private void Tutorial() {
		//加速道具使用引导
		if (viewList.Count > 0 && TutorialMgr.Instance.GetCurType() == TutorialType.UseBoost) {
			SetTutorialFinger(new Vector3(15.5f, -75f, 0f), viewList[0].go.transform);
		}
	}

	private void SetTutorialFinger(Vector3 _pos, Transform _parent) {
		// The finger is reparented first, so the position and rotation that follow are relative to
		// the target row.
		finger.transform.parent = _parent;
		finger.transform.localPosition = _pos;
		finger.transform.localEulerAngles = Vector3.zero;
		finger.Show();
	}


}
