/*
 * Shows floating coin labels in the world and staggered flying-icon effects on the UI canvas.
 * GainCoinCtrl keeps a growing list of GainCoinProxy wrappers and reuses any whose object is
 * inactive, taking a new one from the pool only when none is free. Each proxy sets its text,
 * rises, and hides itself when its tween ends, which makes it free for reuse.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GainCoinCtrl : SingletonMonoBehavior<GainCoinCtrl> {

	private List<GainCoinProxy> coinList = new List<GainCoinProxy> ();
  public string color = "";

	public void ShowStationCoin (BigNumber num, Vector3 pos) {
		GainCoinProxy coin = GetCoin ();
		coin.Show (num, pos);
	}

  /// <summary>
  /// Returns the first inactive proxy, or wraps a new pooled object; the list never shrinks.
  /// </summary>
  private GainCoinProxy GetCoin() {
    GainCoinProxy coin = null;
    for (int i = 0; i < coinList.Count; i++) {
      if (!coinList[i].go.activeSelf) {
        coin = coinList[i];
        break;
      }
    }
    if (coin == null) {
      GameObject container = ObjectPool.Instance.GetObj("Effect/coin");
      coin = new GainCoinProxy(container);
      coinList.Add(coin);
    }

    coin.go.SetActive(true);
    return coin;
  }

  public void ShowFlyEffect(string strIcon, Vector3 start, Vector3 final, int count = 15) {
    // Clamped to 1..15 icons, each started 0.1 s after the previous, so 15 icons span 1.4 s.
    count = Mathf.Clamp(count, 1, 15);
    FlyCashEffectProxy proxy;
    float time = 0.1f;
    Transform tp = UIRootTwoD.Instance.tipCanvas.transform;
    for (int i = 0; i < count; i++) {
      proxy = ObjectPool.Instance.GetObjAuto("Effect/FlyCashEffect").GetComponent<FlyCashEffectProxy>();
      proxy.transform.parent = tp;
      proxy.transform.SetSiblingIndex(tp.GetChild(tp.childCount - 1).GetSiblingIndex());
      proxy.transform.localScale = Vector3.one;
      proxy.SetTarget(strIcon, start, final, i * time);
    }
  }
}

public class GainCoinProxy {
	public GameObject go;
	public Text txtCoin;

	private Tweener tweener;
	private float offsetY = 3f;

	public GainCoinProxy (GameObject _go) {
		go = _go;
		txtCoin = Util.GetChildControl<Text> (go, "Canvas/txtCoin");
	}

	/// <summary>
	/// The multiplier suffix appears only when either multiplier differs from 1; for example, 2 and
	/// 1.5 show " x3". The label rises 3 units over 1.5 s, then deactivates.
	/// </summary>
	public void Show (BigNumber value, Vector3 pos) {
		float totalCollectMulti = BoostMgr.Instance.totalMul;
		float currAreaMulti = AdRewardMgr.Instance.GetRvTime (AreaMgr.Instance.CurAreaID).Multiple;
		GainCoinCtrl.Instance.color = "FFFFFF";
		txtCoin.text = value.To3LengthString () +
			(totalCollectMulti == 1 && currAreaMulti == 1 ?
				"" : "<color=#" + GainCoinCtrl.Instance.color + "> x" + totalCollectMulti * currAreaMulti + "</color>");
		go.transform.position = pos;
		go.SetActive (true);
		tweener = go.transform.DOLocalMoveY (go.transform.position.y + offsetY, 1.5f)
			.OnComplete (() => {
				go.SetActive (false);
			});
	}
}
