/*
 * A window for expeditions. It shows either an idle state, whose button opens the list of
 * expeditions, or the running expedition with its countdown, a finish button once time runs out,
 * and an ad button that speeds it up. ExpeditionMgr holds all the state. The window reads
 * ExpeditionIndex (0 means none is running), infoList, the remaining time and the reroll cooldown.
 * It redraws when opened, on the StartExpedition and CompleteExpedition messages, and once per
 * second in Update. List rows are cloned from a hidden template and reused by index. Each row's
 * button calls ViewClick, which either completes the running expedition or calls Select on the
 * clicked one.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionWindow : BaseWindowWrapper<ExpeditionWindow> {
    List<ExpeditionView> viewList = new List<ExpeditionView>();
    private Text txtTitle;
    private Button btnClose;
    private Transform idle;
    private Button btnExpedition;
    private Transform curExpedition;
    /// <summary>
    /// A copy of ExpeditionMgr.ExpeditionIndex taken in RefreshUI; 0 means idle.
    /// </summary>
    private int expeditionIndex = 0;
    private ExpeditionView curView;
    private Transform ExpeditionPlane;
    private Transform expedition;
    private Button btnRandom;
    bool canRandom = true;
    /// <summary>
    /// The cooldown as a fraction, which RefreshRandomBtn turns into seconds by scaling it to a
    /// day.
    /// </summary>
    float randomProgress = 0f;
    private Text txtRandomDesc;
    TimeSpan timeSpan;
    private Button btnAD;
    Text txtAccelerateTime;
    Image imgADLock;
    float curTime = 0f;
    /// <summary>
    /// Time in seconds between the periodic redraws in Update.
    /// </summary>
    float refreshTime = 1f;

    #region 初始化

    protected override void InitCtrl() {
        txtTitle = Util.GetChildControl<Text>(gameObject, "imgBG/txtTitle");
        btnClose = Util.GetChildControl<Button>(gameObject, "imgBG/btnClose");
        idle = Util.GetChildControl<Transform>(gameObject, "imgBG/idle");
        btnExpedition = Util.GetChildControl<Button>(gameObject, "imgBG/idle/btnExpedition");
        curExpedition = Util.GetChildControl<Transform>(gameObject, "imgBG/curExpedition");
        // Wraps the running-expedition panel, separate from the list rows; ViewClick compares
        // against this object to decide whether to complete or select.
        curView = new ExpeditionView(curExpedition.gameObject);

        ExpeditionPlane = Util.GetChildControl<Transform>(gameObject, "ExpeditionPlane");
        expedition = Util.GetChildControl<Transform>(gameObject, "ExpeditionPlane/scroll/plane/list/expedition");
        // Kept hidden as the template that RefreshList clones for each expedition.
        expedition.gameObject.SetActive(false);
        btnRandom = Util.GetChildControl<Button>(gameObject, "ExpeditionPlane/scroll/plane/btnRandom");
        txtRandomDesc = Util.GetChildControl<Text>(gameObject, "ExpeditionPlane/scroll/plane/btnRandom/Text");
        btnAD = Util.GetChildControl<Button>(gameObject, "imgBG/btnAD");
        txtAccelerateTime = Util.GetChildControl<Text>(gameObject, "imgBG/btnAD/txtTime");
        imgADLock = Util.GetChildControl<Image>(gameObject, "imgBG/btnAD/imgLock");

        int t = Singleton<ExpeditionMgr>.Instance.accelerateTime;
        string unit = "";
        // TimeFormat rewrites t and fills in a unit; the label is a minus sign followed by that
        // value and unit.
        ToolMgr.TimeFormat(t, out t, out unit, false);
        txtAccelerateTime.text = "-" + t + unit;
    }

    protected override void OnPreOpen() {
        // Cleared on every open, so the ad display event can be logged once per opening.
        sendFB = false;
        RefreshUI();
        RefreshList();
    }

    protected override void OnOpen() {
    }

    #endregion

    #region 消息

    protected override void InitMsg() {
        btnClose.onClick.AddListener(OnCloseClick);
        btnExpedition.onClick.AddListener(OnExpeditionClick);
        btnRandom.onClick.AddListener(OnRandomClick);
        btnAD.onClick.AddListener(OnAdClick);
        Send.RegisterMsg(SendType.StartExpedition, StartExpedition);
        Send.RegisterMsg(SendType.CompleteExpedition, CompleteExpedition);
    }

    protected override void ClearMsg() {
        btnClose.onClick.RemoveListener(OnCloseClick);
        btnExpedition.onClick.RemoveListener(OnExpeditionClick);
        btnRandom.onClick.RemoveListener(OnRandomClick);
        btnAD.onClick.RemoveListener(OnAdClick);
        Send.UnregisterMsg(SendType.StartExpedition, StartExpedition);
        Send.UnregisterMsg(SendType.CompleteExpedition, CompleteExpedition);
    }

    void StartExpedition(params object[] objs) {
        RefreshUI();
    }

    void CompleteExpedition(params object[] objs) {
        RefreshUI();
        RefreshList();
    }

    #endregion

    void OnCloseClick() {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.CloseWindow<ExpeditionWindow>();
        // Closing this window lets the map move again.
        BaseWindowWrapper<MapWindow>.Instance.canMove = true;
    }

    void OnExpeditionClick() {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        // Rebuilds the rows and the reroll label before the list panel appears, so it never shows
        // stale data.
        RefreshList();
        RefreshRandomBtn();
        ExpeditionPlane.gameObject.SetActive(true);
    }

    void OnRandomClick() {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<ExpeditionMgr>.Instance.RandomExpedition();
        RefreshList();
        RefreshRandomBtn();
    }

    void OnCompleteClick() {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        // Completing calls RefreshUI, which hides the list and switches back to the idle state
        // when the index returns to 0.
        Singleton<ExpeditionMgr>.Instance.CompleteExpedition();
        RefreshUI();
    }

    void OnAdClick() {
        SDKManager.GetInstance().VideoSta = "征战奖励";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    /// <summary>
    /// Applies ADAccelerate, then redraws the countdown and the ad button.
    /// </summary>
    public void SuccessAD() {
        Singleton<ExpeditionMgr>.Instance.ADAccelerate();
        RefreshTime();
        RefreshBtnAD();
    }

    void FailAD() {
        RefreshBtnAD();
    }

    /// <summary>
    /// Once per second: while an expedition is running it updates the countdown; while idle with
    /// the list open it updates the reroll cooldown. The ad button is updated either way.
    /// </summary>
    private void Update() {
        curTime += UnityEngine.Time.deltaTime;
        if (curTime >= refreshTime) {
            curTime = 0f;
            if (expeditionIndex != 0) {
                RefreshTime();
            }
            else if (ExpeditionPlane.gameObject.activeSelf) {
                RefreshRandomBtn();
            }

            RefreshBtnAD();
        }
    }

    #region 刷新

    /// <summary>
    /// Always hides the list panel. It then shows either the idle view or the running view,
    /// depending on the index in ExpeditionMgr.
    /// </summary>
    void RefreshUI() {
        ExpeditionPlane.gameObject.SetActive(false);
        expeditionIndex = Singleton<ExpeditionMgr>.Instance.ExpeditionIndex;
        idle.gameObject.SetActive(expeditionIndex == 0);
        curExpedition.gameObject.SetActive(expeditionIndex != 0);
        if (expeditionIndex != 0) {
            curView.SetData(Singleton<ExpeditionMgr>.Instance.GetInfo(expeditionIndex));
            // The finish button starts hidden. RefreshTime shows it at once if no time is left.
            curView.ShowBtn(false);
            RefreshTime();
        }
        RefreshBtnAD();
    }

    void RefreshTime() {
        // CountTime gives the remaining seconds, which drive both the label and the slider.
        long restTime = Singleton<ExpeditionMgr>.Instance.CountTime();
        curView.RefreshTime(restTime);
    }

    /// <summary>
    /// Reuses rows by index and clones the template only when needed; rows past the list length are
    /// hidden.
    /// </summary>
    void RefreshList() {
        List<ExpeditionInfo> list = Singleton<ExpeditionMgr>.Instance.infoList;
        ExpeditionInfo info;
        ExpeditionView view;
        for (int i = 0; i < list.Count; i++) {
            info = list[i];
            if (viewList.Count > i) {
                view = viewList[i];
            }
            else {
                GameObject _go = Instantiate(expedition, expedition.parent).gameObject;
                view = new ExpeditionView(_go);
                viewList.Add(view);
            }

            view.SetData(info);
        }
        for (int i = list.Count; i < viewList.Count; i++) {
            viewList[i].ClearData();
        }
    }

    /// <summary>
    /// Clicking the running view's button completes the expedition. Clicking any other row selects
    /// that expedition by its index.
    /// </summary>
    public void ViewClick(ExpeditionView view, int index) {
        if (view == curView) {
            OnCompleteClick();
        }
        else {
            Singleton<ExpeditionMgr>.Instance.GetInfo(index).Select();
        }
    }

    void RefreshRandomBtn() {
        canRandom = Singleton<ExpeditionMgr>.Instance.CanRandom;
        randomProgress = Singleton<ExpeditionMgr>.Instance.GetCoolDownProgress();
        if (!canRandom) {
            // The cooldown fraction is scaled to a day. Example: 0.25 gives 21600 s, shown as
            // "06:00:00". When a reroll is available, the label reads "Refresh".
            timeSpan = TimeSpan.FromSeconds(randomProgress * 86400f);
        }

        Util.SetText(txtRandomDesc, canRandom ? "Refresh" : timeSpan.ToString("hh\\:mm\\:ss"));
        btnRandom.enabled = true;
    }


    void RefreshBtnAD() {
        // The ad button shows only while an expedition is running and not yet complete.
        btnAD.gameObject.SetActive(Singleton<ExpeditionMgr>.Instance.ExpeditionIndex != 0 &&
                                   Singleton<ExpeditionMgr>.Instance.IsComplete() == false);
        bool haveAd = Singleton<AdManager>.Instance.IsRewardADReady(true);
        // Parsed as (!btnAD.enabled) == haveAd, which is true only when the button's state differs
        // from ad availability. So the state and the lock icon are written only on a change.
        // Example: the button is disabled and an ad is ready, so it is enabled and the lock is
        // hidden.
        if (!btnAD.enabled == haveAd) {
            btnAD.enabled = haveAd;
            imgADLock.gameObject.SetActive(!haveAd);
        }

        // The display event fires the first time an ad is found ready after each opening.
        if (haveAd && sendFB == false) {
            sendFB = true;
            Singleton<GameAnalytics>.Instance.Log_AD_DisPlay(ADType.ReduceExpeditionTime);
        }
    }

    bool sendFB = false;
    #endregion
}
#region 远征

/// <summary>
/// Draws one expedition, either in the list or as the running one: title, duration or countdown,
/// progress slider, reward items and a start or finish button.
/// </summary>
public class ExpeditionView {
    private GameObject go;
    private Text txtTitle;
    private Text txtTime;
    private Slider slider;
    private Button btnStart;
    ExpeditionInfo info;
    private Transform item;
    private List<ExpeditionRewardView> itemList = new List<ExpeditionRewardView>();
    private Text txtOtherNum;

    public ExpeditionView(GameObject _go) {
        go = _go;
        txtTitle = Util.GetChildControl<Text>(go, "txtTitle");
        txtTime = Util.GetChildControl<Text>(go, "txtTime");
        slider = Util.GetChildControl<Slider>(go, "SliderCur");
        btnStart = Util.GetChildControl<Button>(go, "btnStart");
        item = Util.GetChildControl<Transform>(go, "reward/item");
        item.gameObject.SetActive(false);
        txtOtherNum = Util.GetChildControl<Text>(go, "reward/other/txtNum");
        btnStart.onClick.AddListener(OnStartClick);
        slider.value = 0;
    }

    public void SetData(ExpeditionInfo _info) {
        info = _info;
        Util.SetText(txtTitle, info.refExpedition.ExpeditionName);
        txtTitle.color = ToolMgr.HtmlToColor(info.refExpedition.ColorStr);
        int other = info.refExpedition.HiddenRewards;
        // The hidden-reward count is shown as "x" and a number only when it is above 1; otherwise
        // the label is empty.
        txtOtherNum.text = (other > 1) ? "x" + other : "";
        TimeSpan ts = TimeSpan.FromSeconds(info.Time);
        // Days are folded into hours. Example: 90061 s is 1 day, 1 h, 1 min and 1 s, shown as
        // "25:01:01".
        txtTime.text = (ts.Hours + 24 * ts.Days) + ":" + ts.ToString("mm\\:ss");
        RefreshList();
        // Expeditions with a Rarity of 0 or less stay hidden even after data is set.
        go.SetActive(info.Rarity > 0);
    }

    public void ClearData() {
        go.SetActive(false);
    }

    void OnStartClick() {
        BaseWindowWrapper<ExpeditionWindow>.Instance.ViewClick(this, info.index);
    }

    /// <summary>
    /// Only the first reward is drawn, and GetRewardInfo takes a 1-based index. The hide loop then
    /// starts at the reward count, so with zero rewards the item just shown is hidden again.
    /// </summary>
    public void RefreshList() {
        int listCount = info.rewardList.Count;
        ExpeditionRewardView view;
        string icon;
        string time;
        string reward;
        //暂时只有一个可显示的奖励
        for (int i = 0; i < 1; i++) {
            if (itemList.Count > i) {
                view = itemList[i];
            }
            else {
                view = new ExpeditionRewardView(UnityEngine.Object.Instantiate(item, item.parent).gameObject);
                itemList.Add(view);
            }
            view.go.SetActive(true);
            info.GetRewardInfo(i + 1, out icon, out time, out reward);
            view.RefreshView(icon, time, reward);
        }

        for (int i = listCount; i < itemList.Count; i++) {
            itemList[i].go.SetActive(false);
        }
    }

    public void RefreshTime(long time) {
        TimeSpan ts = TimeSpan.FromSeconds(time);
        txtTime.text = (ts.Hours + 24 * ts.Days) + ":" + ts.ToString("mm\\:ss");
        // Progress is the elapsed share of totalTime. Example: 900 s left of 3600 gives 0.75. The
        // float cast avoids integer division.
        float progress = (1 - (float) time / Singleton<ExpeditionMgr>.Instance.totalTime);
        slider.value = progress;
        // When the remaining time reaches zero or below, the finish button appears.
        if (time <= 0L) {
            ShowBtn(true);
        }
    }

    public void ShowBtn(bool show) {
        btnStart.gameObject.SetActive(show);
    }
}

public class ExpeditionRewardView {
    public GameObject go;
    Image imgIcon;
    Text txtDesc;
    Text txtNum;
    Text txtOther;

    public ExpeditionRewardView(GameObject _go) {
        go = _go;
        // Each new reward view is moved to the first sibling slot, ahead of the hidden template.
        go.transform.SetSiblingIndex(0);
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        txtDesc = Util.GetChildControl<Text>(go, "txtDesc");
        txtNum = Util.GetChildControl<Text>(go, "imgIcon/txtNum");
    }

    public void RefreshView(string strIcon, string desc, string num) {
        ToolMgr.SetSprite(imgIcon, strIcon, "UI", false);
        txtDesc.text = desc;
        txtNum.text = num;
    }
}

#endregion
