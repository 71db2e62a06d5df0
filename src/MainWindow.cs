/*
 * Drives the main HUD: it finds its child controls once, forwards raw pointer input from a
 * full-screen trigger as CtrlDown, CtrlDrag and CtrlUp messages, and routes each button to a
 * window or an ad request. Button visibility follows tutorial progress and is recomputed on open
 * and on tutorial or sign-day messages. Update redraws the boost multiplier and timer and the map
 * tip about once per second. The VIP button slides in or out by tweening its anchored position
 * from a resting spot captured in InitCtrl. Every listener added in InitMsg is removed in
 * ClearMsg.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainWindow : BaseWindowWrapper<MainWindow>
{
    /// <summary>
    /// Receives pointer events on the play area, which are passed on as messages rather than
    /// handled here.
    /// </summary>
    EventTrigger etCtrl;
    [HideInInspector]
    public TopPanel topPanel;
    Button btnSetting;
    Button btnShop;
    Button btnBoost;
    Text txtBoostMul;
    Text txtBoostTime;
    Button btnAdBoost;
    Transform trAdMul;
    Button btnManager;
    Button btnMap;
    Image imgMapTip;
    Button btnSign;
    BoostTime boostTime;

    Transform coinEffect;
    /// <summary>
    /// Handle of the pending hide timer for coinEffect, kept so a newer effect can cancel it.
    /// </summary>
    Coroutine coDelay;

    Button btnVip;
    RectTransform rectBtnVip;
    /// <summary>
    /// Resting position of the VIP button; both slides are measured from it, so it is read before
    /// any tween moves the button.
    /// </summary>
    Vector2 posBtnVip;
    Tweener tweenerVip;

    Button addCoin;
    Button addDia;

    protected override void InitCtrl()
    {
        etCtrl = Util.GetChildControl<EventTrigger>(gameObject, "etCtrl");
        topPanel = Util.GetChildControl<TopPanel>(gameObject, "Top");
        btnSetting = Util.GetChildControl<Button>(gameObject, "Btn_setting");
        btnShop = Util.GetChildControl<Button>(gameObject, "Btn_Shop");
        btnBoost = Util.GetChildControl<Button>(gameObject, "Btn_Boost");
        txtBoostMul = Util.GetChildControl<Text>(gameObject, "Btn_Boost/txtMul");
        txtBoostTime = Util.GetChildControl<Text>(gameObject, "Btn_Boost/txtTime");
        btnAdBoost = Util.GetChildControl<Button>(gameObject, "Btn_Boostx2");
        trAdMul = Util.GetChildControl<Transform>(gameObject, "Btn_Boostx2/layout/mul");
        btnManager = Util.GetChildControl<Button>(gameObject, "Btn_Manager");
        btnMap = Util.GetChildControl<Button>(gameObject, "Btn_Map");
        imgMapTip = Util.GetChildControl<Image>(gameObject, "Btn_Map/imgTip");
        btnSign = Util.GetChildControl<Button>(gameObject, "Btn_DailyReward");
        coinEffect = Util.GetChildControl<Transform>(gameObject, "Effect_Coin");
        coinEffect.gameObject.SetActive(false);

        btnVip = Util.GetChildControl<Button>(gameObject, "btnVip");
        rectBtnVip = Util.GetChildControl<RectTransform>(gameObject, "btnVip");
        posBtnVip = rectBtnVip.anchoredPosition;
        btnVip.gameObject.SetActive(false);

        addCoin = Util.GetChildControl<Button>(gameObject, "addCoin");
        addDia = Util.GetChildControl<Button>(gameObject, "addDia");
    }
    protected override void OnPreOpen()
    {
        RefreshBoostBtn();
        RefreshMapBtn();
        HideBtn();
        // Forcing the button inactive makes RefreshVipBtn take the slide-in branch on each open
        // whenever the reward can be claimed.
        btnVip.gameObject.SetActive(false);
        RefreshVipBtn();
    }
    protected override void OnOpen()
    {

    }
    /// <summary>
    /// Update adds frame time to curTime and refreshes once it reaches refreshTime seconds.
    /// </summary>
    float curTime = 0;
    float refreshTime = 1;
    protected override void InitMsg()
    {
        etCtrl.AddListener(EventTriggerType.PointerDown, PointerDown);
        etCtrl.AddListener(EventTriggerType.Drag, Drag);
        etCtrl.AddListener(EventTriggerType.PointerUp, PointerUp);
        Send.RegisterMsg(SendType.CollectEffect, CollectEffect);
        Send.RegisterMsg(SendType.RefreshTutorial, RefreshTutorial);
        Send.RegisterMsg(SendType.SignDayChange, SignDayChange);
        Send.RegisterMsg(SendType.AreaChange, AreaChange);
        Send.RegisterMsg(SendType.ShowBtnVip, ShowBtnVip);
        btnSetting.onClick.AddListener(OnSettingClick);
        btnShop.onClick.AddListener(OnShopClick);
        btnBoost.onClick.AddListener(OnBoostClick);
        btnAdBoost.onClick.AddListener(OnAdBoostClick);
        btnManager.onClick.AddListener(OnManagerClick);
        btnMap.onClick.AddListener(OnMapClick);
        btnSign.onClick.AddListener(OnSignClick);
        btnVip.onClick.AddListener(OnVipClick);
        addCoin.onClick.AddListener(OnAddCoinClick);
        addDia.onClick.AddListener(OnAddDiaClick);
    }

    /// <summary>
    /// Both a VIP notice and an area change re-evaluate the VIP button, because its info is looked
    /// up by the current area ID.
    /// </summary>
    private void ShowBtnVip(object[] objs)
    {
        RefreshVipBtn();
    }

    private void AreaChange(object[] objs)
    {
        RefreshVipBtn();
    }

    /// <summary>
    /// Must mirror InitMsg; a UnityEvent listener that is added again without being removed would
    /// run twice per click after the window reopens.
    /// </summary>
    protected override void ClearMsg()
    {
        etCtrl.RemoveListener(EventTriggerType.PointerDown, PointerDown);
        etCtrl.RemoveListener(EventTriggerType.Drag, Drag);
        etCtrl.RemoveListener(EventTriggerType.PointerUp, PointerUp);
        Send.UnregisterMsg(SendType.CollectEffect, CollectEffect);
        Send.UnregisterMsg(SendType.RefreshTutorial, RefreshTutorial);
        Send.UnregisterMsg(SendType.SignDayChange, SignDayChange);
        Send.UnregisterMsg(SendType.AreaChange, AreaChange);
        Send.UnregisterMsg(SendType.ShowBtnVip, ShowBtnVip);
        btnSetting.onClick.RemoveListener(OnSettingClick);
        btnShop.onClick.RemoveListener(OnShopClick);
        btnBoost.onClick.RemoveListener(OnBoostClick);
        btnAdBoost.onClick.RemoveListener(OnAdBoostClick);
        btnManager.onClick.RemoveListener(OnManagerClick);
        btnMap.onClick.RemoveListener(OnMapClick);
        btnSign.onClick.RemoveListener(OnSignClick);
        btnVip.onClick.RemoveListener(OnVipClick);
        addCoin.onClick.RemoveListener(OnAddCoinClick);
        addDia.onClick.RemoveListener(OnAddDiaClick);
    }

    /// <summary>
    /// The event data is passed unchanged as the message payload.
    /// </summary>
    void PointerDown(BaseEventData data)
    {
        Send.SendMsg(SendType.CtrlDown, data);
    }
    void Drag(BaseEventData data)
    {
        Send.SendMsg(SendType.CtrlDrag, data);
    }
    void PointerUp(BaseEventData data)
    {
        Send.SendMsg(SendType.CtrlUp, data);
    }
    private void CollectEffect(object[] objs)
    {
        ShowCollectEffect(1);
    }
    private void RefreshTutorial(object[] objs)
    {
        HideBtn();
    }
    private void SignDayChange(object[] objs)
    {
        HideBtn();
    }
    #region Btn
    void ShowCollectEffect(int mul = 1)
    {
        Transform tipCanvas = UIRootTwoD.Instance.tipCanvas.transform;
        // Assigning transform.parent keeps the world transform, which can leave an odd local
        // scale; the scale reset below undoes that.
        this.coinEffect.transform.parent = tipCanvas;
        // Placing it at the canvas's last sibling index draws it after, and so above, the other
        // tip-canvas children.
        this.coinEffect.transform.SetSiblingIndex(tipCanvas.GetChild(tipCanvas.childCount - 1).GetSiblingIndex());
        this.coinEffect.transform.localScale = Vector3.one;
        this.coinEffect.gameObject.SetActive(true);
        // A new effect stops the old delay, so only the latest timer hides the effect.
        if (coDelay != null) StopCoroutine(coDelay);
        coDelay = StartCoroutine(Delay());
    }

    IEnumerator Delay()
    {
        // Hides the effect 1.5 seconds after the most recent ShowCollectEffect.
        yield return new WaitForSeconds(1.5f);
        this.coinEffect.gameObject.SetActive(false);
        StopCoroutine(coDelay);
    }

    void OnSettingClick()
    {
        // Settings, map and manager clicks each send the same ad request before doing their own
        // action.
        SDKManager.GetInstance().AdShowRequest_Unity(3, 1001);
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<SettingWindow>();
    }
    void OnBoostClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<BoostWindow>();
    }
    void OnAdBoostClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<RvTimeWindow>();
        // Using this button also advances the WatchRv tutorial step.
        Send.SendMsg(SendType.NextTutorial, TutorialType.WatchRv);
    }
    void OnShopClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<ShopWindow>();
    }
    void OnSignClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<SignWindow>();
    }
    void OnAddCoinClick()
    {
        // VideoSta labels the request, and the same request arguments are used by the diamond
        // button and the flight reward window.
        SDKManager.GetInstance().VideoSta = "加金币";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }
    void OnAddDiaClick()
    {
        SDKManager.GetInstance().VideoSta = "加钻石";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }
    void OnMapClick()
    {
        SDKManager.GetInstance().AdShowRequest_Unity(3, 1001);
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        // Other listeners are told the main window is hiding before it closes and the map window
        // opens.
        Send.SendMsg(SendType.MainWindowShow, false);
        Singleton<WindowMgr>.Instance.CloseWindow<MainWindow>();
        Singleton<WindowMgr>.Instance.OpenWindow<MapWindow>();
    }

    void OnManagerClick()
    {
        SDKManager.GetInstance().AdShowRequest_Unity(3, 1001);
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<OverViewWindow>();
    }
    void OnVipClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        // Areas with no VIP reward info give null, and the click then only plays the sound.
        VipRewardInfo info = Singleton<VipRewardMgr>.Instance.GetInfo(Singleton<AreaMgr>.Instance.CurAreaID);
        if (info != null)
            info.Click();
    }
    #endregion

    private void Update()
    {
        curTime += Time.deltaTime;
        if(curTime >= refreshTime)
        {
            // Resetting to zero drops any overshoot; at 60 fps the refresh runs about every 60
            // frames.
            curTime = 0;
            RefreshBoostBtn();
            RefreshMapBtn();
        }
    }
    void RefreshBoostBtn()
    {
        float rvMul = Singleton<AdRewardMgr>.Instance.GetRvTime(Singleton<AreaMgr>.Instance.CurAreaID).Multiple;
        // The extra multiplier icon shows for any ad multiplier other than 1.
        trAdMul.gameObject.SetActive(rvMul != 1);
        bool showMul = Singleton<BoostMgr>.Instance.totalMul > 1;
        ToolMgr.SetSprite(btnBoost.GetComponent<Image>(), showMul ? "Btn_Boost2" : "Btn_Boost");
        txtBoostMul.gameObject.SetActive(showMul);
        txtBoostTime.gameObject.SetActive(showMul);
        // The shown value is the boost total times the ad multiplier; totalMul 2 with rvMul 2
        // reads "x4". The text stays hidden whenever totalMul is 1 or less, even if rvMul differs
        // from 1.
        txtBoostMul.text = "x" + Singleton<BoostMgr>.Instance.totalMul* rvMul;
        boostTime = Singleton<BoostMgr>.Instance.minBoostTime;
        // With no running boost the time text keeps its last value.
        if (boostTime != null)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(boostTime.OffsetTime);
            // Days are folded into the hour count: 93784 seconds is 1 day, 2 h, 3 min, 4 s and
            // shows "26:03:04"; hours are not zero-padded.
            txtBoostTime.text = timeSpan.Hours + 24 * timeSpan.Days + ":" + timeSpan.ToString(@"mm\:ss");
        }
    }
    void RefreshMapBtn()
    {
        imgMapTip.gameObject.SetActive(Singleton<ExpeditionMgr>.Instance.IsComplete());
    }
    void HideBtn()
    {
        // Each button appears only after its tutorial has been shown; the sign button also needs a
        // day that can still be signed.
        btnShop.gameObject.SetActive(Singleton<TutorialMgr>.Instance.HasShow(TutorialType.BuyBoost));
        btnSign.gameObject.SetActive(Singleton<SignMgr>.Instance.HasCanSign() && Singleton<TutorialMgr>.Instance.HasShow(TutorialType.CastleLvUp));
        btnBoost.gameObject.SetActive(Singleton<TutorialMgr>.Instance.HasShow(TutorialType.UseBoost));
        btnAdBoost.gameObject.SetActive(Singleton<TutorialMgr>.Instance.HasShow(TutorialType.WatchRv));
        btnMap.gameObject.SetActive(Singleton<TutorialMgr>.Instance.HasShow(TutorialType.Expedition));
        btnManager.gameObject.SetActive(Singleton<TutorialMgr>.Instance.HasShow(TutorialType.HireManager));
    }

    /// <summary>
    /// The hidden spot is 250 units left of the resting position; both slides run between these two
    /// points.
    /// </summary>
    Vector2 offsetBtnVip = new Vector2(-250, 0);
    void RefreshVipBtn()
    {
        // Any running slide is completed first, so the button ends enabled in place or hidden.
        if (tweenerVip != null)
            tweenerVip.Kill(true);
        VipRewardInfo info = Singleton<VipRewardMgr>.Instance.GetInfo(Singleton<AreaMgr>.Instance.CurAreaID);
        // With no info for the area the button is left exactly as it is.
        if (info != null)
        {
            if (info.CanClick())
            {
                // Only a hidden button slides in, so repeated refreshes while it is shown do not
                // restart the animation.
                if (!btnVip.gameObject.activeSelf)
                {
                    rectBtnVip.anchoredPosition = posBtnVip + offsetBtnVip;
                    btnVip.gameObject.SetActive(true);
                    // Clicks stay disabled until the slide-in ends and re-enables the button.
                    btnVip.enabled = false;
                    tweenerVip = rectBtnVip.DOAnchorPos(posBtnVip, 0.25f).SetEase(Ease.Linear).OnComplete(() => { btnVip.enabled = true; tweenerVip = null; });
                }
            }
            else
            {
                if (btnVip.gameObject.activeSelf)
                {
                    rectBtnVip.anchoredPosition = posBtnVip;
                    btnVip.enabled = false;
                    // The object is only hidden when the slide-out completes.
                    tweenerVip = rectBtnVip.DOAnchorPos(posBtnVip + offsetBtnVip, 0.25f).SetEase(Ease.Linear).OnComplete(() => { btnVip.gameObject.SetActive(false); tweenerVip = null; });
                }
            }
        }
    }
}
