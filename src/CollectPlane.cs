/*
 * A side panel that slides in and out, listing each usable area with its pending offline reward
 * and boost countdown, plus a total and two bulk actions: collect all and boost all. Awake caches
 * the child controls and the panel's starting x, hides the row template, and hooks the button
 * clicks and the CheckAD message; OnDestroy unhooks them. Reset snaps the panel to its hidden
 * position, then RefreshList fits one CollectView per area and RefreshView redraws the rows and
 * the total. While the panel is shown, Update redraws the rows once per second and rechecks
 * whether the bulk buttons can be used. Each bulk action ends by sending CheckAD, which runs
 * RefreshBtn again.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectPlane : SingletonMonoBehavior<CollectPlane> {
    private Button btnCollect;
    private RectTransform Collect;
    /// <summary>
    /// Anchored x read once in Awake and used as the hidden position; the shown position is its
    /// negation.
    /// </summary>
    private float collectPosX;
    private GameObject collectView;
    public bool isShow = false;
    /// <summary>
    /// Seconds since the last periodic redraw in Update; set back to zero each time refreshTime is
    /// reached.
    /// </summary>
    private float curTime = 0;
    private Transform Total;
    private Text txtTotalCoin;
    private Button btnCollectAll;
    private Button btnBoostAll;

    #region 面板相关

    protected override void Awake() {
        base.Awake();
        btnCollect = Util.GetChildControl<Button>(gameObject, "btnCollect");
        Collect = gameObject.GetComponent<RectTransform>();
        // Read before any tween moves the panel, because ShowCollect and Reset both treat this
        // value as the hidden resting place.
        collectPosX = Collect.anchoredPosition.x;
        collectView = Util.GetChildControl<Transform>(gameObject, "Panel/view").gameObject;
        // This row acts only as a template for RefreshList to clone, so the original stays
        // inactive and never shows data.
        collectView.SetActive(false);
        Total = Util.GetChildControl<Transform>(gameObject, "Panel/Total");
        txtTotalCoin = Util.GetChildControl<Text>(Total.gameObject, "txtCoin");
        btnCollectAll = Util.GetChildControl<Button>(Total.gameObject, "btnCollect");
        btnBoostAll = Util.GetChildControl<Button>(Total.gameObject, "btnBoost");
        InitMsg();
    }

    private void OnDestroy() {
        ClearMsg();
    }

    #endregion

    #region 消息

    private void InitMsg() {
        btnCollectAll.onClick.AddListener(OnCollectAllClick);
        btnBoostAll.onClick.AddListener(OnBoostAllClick);
        // CheckAD is sent after each bulk action and may come from elsewhere; either way
        // RefreshBtn updates the button state.
        Send.RegisterMsg(SendType.CheckAD, CheckAD);
    }

    private void ClearMsg() {
        btnCollectAll.onClick.RemoveListener(OnCollectAllClick);
        btnBoostAll.onClick.RemoveListener(OnBoostAllClick);
        Send.UnregisterMsg(SendType.CheckAD, CheckAD);
    }

    private void CheckAD(params object[] objs) {
        RefreshBtn();
    }

    #endregion

    #region 执行

    /// <summary>一键全收回调</summary>
    void OnCollectAllClick() {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        SuccessADCollectAll();
    }

    /// <summary>
    /// Collects at double rate for every row that is not the current area. For each one it calls
    /// GetOffTime, reads OffLineReward and doubles it before GetOfflineReward(2) runs, then calls
    /// OnQuitGame. Example: two other areas showing 100 and 50 add 200 and 100, so the tip reports
    /// 300.
    /// </summary>
    private void SuccessADCollectAll() {
        AreaOffline offline;
        // A new accumulator starting at zero on each click, so amounts from earlier clicks are not
        // carried over.
        BigNumber paid = new BigNumber(null, 0);
        for (int i = 0; i < viewList.Count; i++) {
            if (!viewList[i].isCurArea) {
                offline = viewList[i].offline;
                offline.GetOffTime();
                paid.Add(offline.OffLineReward * 2);
                offline.GetOfflineReward(2);
                offline.OnQuitGame();
            }
        }

        // Redraw after collecting so the rows and the total show the state after collection.
        RefreshView();
        SingletonMonoBehavior<TipCtrl>.Instance.SaveTip("You Get:", RefLanguage.GetValue("Offline Reward") + paid.To3LengthString(),
            "common/icn_currency", "");
        Send.SendMsg(SendType.CheckAD);
    }

    /// <summary>一键Boost回调</summary>
    void OnBoostAllClick() {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        SuccessADBoostAll();
    }

    /// <summary>
    /// AddExtraCount runs once per click, while AddTime runs on the RvTime of every row, including
    /// the current area's row.
    /// </summary>
    private void SuccessADBoostAll() {
        Singleton<AdRewardMgr>.Instance.AddExtraCount();
        for (int i = 0; i < viewList.Count; i++) {
            Singleton<AdRewardMgr>.Instance.GetRvTime(viewList[i].info.refArea.AreaID).AddTime();
        }

        RefreshView();
        SingletonMonoBehavior<TipCtrl>.Instance.SaveTip("You Get:", RefLanguage.GetValue("Rv Boost Time"), "popup/icn/icn_ad", "");
        Send.SendMsg(SendType.CheckAD);
    }

    /// <summary>显示or隐藏界面</summary>
    public void ShowCollect(bool show = true) {
        // Asking for the state the panel is already in does nothing, so no second tween starts.
        if (isShow == show) return;
        if (show) {
            // Each new showing clears sendFB, so the next RefreshBtn that finds an ad ready logs
            // the display events again.
            sendFB = false;
        }

        isShow = show;
        // Example: if the starting x is 200, showing tweens to -200 and hiding tweens back to 200,
        // each over 0.25 s at linear ease.
        float posX = (show) ? -collectPosX : collectPosX;
        // The toggle button is disabled during the slide and turned back on in OnComplete, so a
        // press cannot start another tween partway through.
        btnCollect.enabled = false;
        Collect.DOAnchorPosX(posX, 0.25f).SetEase(Ease.Linear).OnComplete(() => { btnCollect.enabled = true; });
    }

    /// <summary>
    /// Rows are matched to areas by index. The list only grows: rows with no matching area are
    /// hidden rather than removed.
    /// </summary>
    List<CollectView> viewList = new List<CollectView>();

    /// <summary>
    /// Places the panel at its hidden position with no tween, then rebuilds the rows and redraws
    /// them.
    /// </summary>
    public void Reset() {
        Collect.anchoredPosition = new Vector2(collectPosX, 0);
        isShow = false;
        RefreshList();
        RefreshView();
    }

    /// <summary>
    /// Reuses rows by index and clones the template only when there are more areas than rows.
    /// Example: 3 areas and 5 rows give data to rows 0 to 2 and hide rows 3 and 4.
    /// </summary>
    public void RefreshList() {
        List<AreaInfo> infoList = Singleton<AreaMgr>.Instance.GetCanUseList();
        CollectView view = null;
        for (int i = 0; i < infoList.Count; i++) {
            if (viewList.Count > i) {
                view = viewList[i];
            } else {
                GameObject _go = Instantiate(collectView, collectView.transform.parent);
                view = new CollectView(_go);
                viewList.Add(view);
            }

            view.SetData(infoList[i]);
        }

        for (int i = infoList.Count; i < viewList.Count; i++) {
            viewList[i].ClearData();
        }

        // Moves the total block to just after the last row in viewList. This needs at least one
        // row, so the first call needs at least one usable area.
        Total.SetSiblingIndex(viewList[viewList.Count - 1].go.transform.GetSiblingIndex() + 1);
    }

    public void RefreshView() {
        for (int i = 0; i < viewList.Count; i++) {
            viewList[i].Refresh();
        }

        RefreshTotal();
    }

    /// <summary>
    /// Time in seconds between redraws in Update.
    /// </summary>
    float refreshTime = 1;

    /// <summary>
    /// Returns at once while the panel is hidden, so curTime does not advance and no redraws
    /// happen.
    /// </summary>
    private void Update() {
        if (isShow == false) return;
        curTime += UnityEngine.Time.deltaTime;
        if (curTime >= refreshTime) {
            curTime = 0f;
            RefreshView();
            RefreshBtn();
        }
    }

    #endregion

    #region 刷新方法

    /// <summary>
    /// One BigNumber reused on every refresh, reset to zero at the start of RefreshTotal.
    /// </summary>
    BigNumber totalNum = new BigNumber(null, 0);

    /// <summary>
    /// Adds up the cached offLineReward of every row except the current area, the same rows that
    /// collect-all pays out.
    /// </summary>
    void RefreshTotal() {
        totalNum.SetNumber(0);
        for (int i = 0; i < viewList.Count; i++) {
            if (!viewList[i].isCurArea) {
                totalNum.Add(viewList[i].offLineReward);
            }
        }

        txtTotalCoin.text = totalNum.To3LengthString();
    }

    /// <summary>
    /// Makes the display analytics fire only once per showing; ShowCollect clears it.
    /// </summary>
    bool sendFB = false;

    void RefreshBtn() {
        bool canClick = Singleton<AdManager>.Instance.IsRewardADReady(true);
        // The non-short-circuit & on two bools gives the same result as &&.
        if (!sendFB & canClick) {
            sendFB = true;
            Singleton<GameAnalytics>.Instance.Log_AD_DisPlay(ADType.CollectAll);
            Singleton<GameAnalytics>.Instance.Log_AD_DisPlay(ADType.BoostAll);
        }

        // When no rewarded ad is ready, both bulk buttons turn grey and are disabled. When one is
        // ready, they turn white and are enabled.
        btnCollectAll.GetComponent<Image>().color = canClick ? Color.white : Color.gray;
        btnBoostAll.GetComponent<Image>().color = canClick ? Color.white : Color.gray;
        btnCollectAll.enabled = canClick;
        btnBoostAll.enabled = canClick;
    }

    #endregion
}

#region 单项
/// <summary>
/// One row of the collect panel. SetData binds it to an area and caches that area's offline record,
/// its RvTime and whether it is the current area.
/// </summary>
public class CollectView {
    public GameObject go;
    Image imgIcon;
    Text txtCoin;
    Image imgCoin;
    Text txtTitle;
    Text txtBoost;
    public AreaInfo info;
    public AreaOffline offline;
    public RvTime rvTime;
    /// <summary>
    /// For the current area, the row shows its title instead of a coin amount and is left out of
    /// the total and of collect-all.
    /// </summary>
    public bool isCurArea = false;

    public CollectView(GameObject _go) {
        go = _go;
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        txtCoin = Util.GetChildControl<Text>(go, "imgCoin/txtCoin");
        imgCoin = Util.GetChildControl<Image>(go, "imgCoin");
        txtTitle = Util.GetChildControl<Text>(go, "txtTitle");
        txtBoost = Util.GetChildControl<Text>(go, "txtBoost");
    }

    public void SetData(AreaInfo _info) {
        info = _info;
        offline = Singleton<OfflineMgr>.Instance.GetAreaOffline(info.refArea.AreaID);
        rvTime = Singleton<AdRewardMgr>.Instance.GetRvTime(info.refArea.AreaID);
        // The current-area flag is set once, in SetData. It is not checked again until the next
        // RefreshList.
        isCurArea = Singleton<AreaMgr>.Instance.CurAreaID == info.refArea.AreaID;
        txtTitle.gameObject.SetActive(isCurArea);
        imgCoin.gameObject.SetActive(!isCurArea);
        Refresh();
        go.SetActive(true);
    }

    /// <summary>
    /// The last reward value copied in Refresh; RefreshTotal reads this instead of querying the
    /// offline record again.
    /// </summary>
    public BigNumber offLineReward = new BigNumber(null, 0);

    /// <summary>
    /// Only hides the row. The info, offline, rvTime and reward values stay as they were.
    /// </summary>
    public void ClearData() {
        go.SetActive(false);
    }

    /// <summary>
    /// The coin section updates only for a non-current area with an offline record; otherwise
    /// offLineReward keeps its previous value.
    /// </summary>
    public void Refresh() {
        if (offline != null) {
            if (!isCurArea) {
                offLineReward.SetNumber(offline.OffLineReward);
                txtCoin.text = offLineReward.To3LengthString();
                imgCoin.gameObject.SetActive(true);
            }
        }

        if (rvTime != null) {
            if (rvTime.Multiple > 1) {
                // Remaining boost seconds are maxRvTime times progress. Example: 7200 × 0.5 = 3600
                // s, shown as "1:00:00". Days are folded into hours, so 26 h 5 min 9 s shows as
                // "26:05:09".
                TimeSpan ts = TimeSpan.FromSeconds(rvTime.maxRvTime * rvTime.progress);
                Util.SetText(txtBoost, "Boost: {0}", (ts.Hours + 24 * ts.Days) + ":" + ts.ToString("mm\\:ss"));
            }
            else {
                Util.SetText(txtBoost, "Not Boosted");
            }
        }
    }
}
#endregion
