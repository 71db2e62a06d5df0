/*
 * Popup for the offline earnings of the current area. OnPreOpen loads the reward and elapsed time
 * into the texts and sets the ad button state. The close and collect buttons pay the reward once,
 * and SuccessAD pays it three times. While the ad button is disabled, Update rechecks ad readiness
 * once per second, and the CheckAD message triggers the same recheck. Every collect path plays a
 * sound, fires the collect effect, claims the offline chest and closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class OfflineWindow : BaseWindowWrapper<OfflineWindow>
{
    //控件
    Button btnClose;
    Text txtCoin;
    Button btnAD;
    Button btnCollect;
    Text txtTime;
    Text txtChest;
    Image imgChest;
    
    //变量
    float curTime = 0;
    float refreshTime = 1;
    /// <summary>
    /// This flag keeps the ad-display analytics event to at most one log per opening, and OnPreOpen
    /// resets it.
    /// </summary>
    bool sendFB = false;

    //关联变量
    AreaOffline offline;

    protected override void InitCtrl()
    {
        btnClose = Util.GetChildControl<Button>(gameObject, "imgBG/Btn_closed");
        txtCoin = Util.GetChildControl<Text>(gameObject, "imgBG/txtCoin");
        btnAD = Util.GetChildControl<Button>(gameObject, "imgBG/buttons/btnAD");
        btnCollect = Util.GetChildControl<Button>(gameObject, "imgBG/buttons/btnCollect");
        txtTime = Util.GetChildControl<Text>(gameObject, "imgBG/txtTime");
        txtChest = Util.GetChildControl<Text>(gameObject, "imgBG/txtChest");
        imgChest = Util.GetChildControl<Image>(gameObject, "imgBG/txtChest/Image");
    }

    protected override void OnPreOpen()
    {
        sendFB = false;
        // RefreshUI must run before any Collect, because it assigns the offline data that Collect
        // pays out.
        RefreshUI();
        RefreshBtn();
    }

    protected override void OnOpen()
    {
    }

    protected override void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
        btnAD.onClick.AddListener(OnADClick);
        btnCollect.onClick.AddListener(OnCollectClick);
        Send.RegisterMsg(SendType.CheckAD, CheckAD);
    }

    protected override void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
        btnAD.onClick.RemoveListener(OnADClick);
        btnCollect.onClick.RemoveListener(OnCollectClick);
        Send.UnregisterMsg(SendType.CheckAD, CheckAD);
    }

    void CheckAD(params object[] objs)
    {
        RefreshBtn();
    }

    void OnCloseClick()
    {
        Collect();
    }

    void OnADClick()
    {
        SoundMgr.Instance.PlaySound("click");
        // The video label is set before the ad request is made.
        SDKManager.GetInstance().VideoSta = "离线收益";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    public void SuccessAD()
    {
        // Pays three times the normal reward, then broadcasts CheckAD so that every registered
        // listener rechecks ad readiness.
        Collect(3);
        Send.SendMsg(SendType.CheckAD);
    }

    void FailAD()
    {
        RefreshBtn();
    }

    void OnCollectClick()
    {
        SoundMgr.Instance.PlaySound("click");
        Collect();
    }

    void Update()
    {
        // Polling runs only while the ad button is disabled and stops once an ad is ready.
        if (btnAD.enabled)
            return;
        curTime += Time.deltaTime;
        // With refreshTime at 1, readiness is rechecked about once per second of accumulated frame
        // time.
        if(curTime >= refreshTime)
        {
            curTime = 0;
            RefreshBtn();
        }
    }

    /// <summary>
    /// mul scales the payout and defaults to 1.
    /// </summary>
    void Collect(int mul = 1)
    {
        SoundMgr.Instance.PlaySound("up");
        offline.GetOfflineReward(mul);
        Send.SendMsg(SendType.CollectEffect);
        OfflineMgr.Instance.GetOfflineChest();
        WindowMgr.Instance.CloseWindow<OfflineWindow>();
    }

    void RefreshUI()
    {
        //获取离线收益数据
        offline = OfflineMgr.Instance.GetAreaOffline(AreaMgr.Instance.CurAreaID);
        txtCoin.text = offline.OffLineReward.To3LengthString();
        TimeSpan ts = TimeSpan.FromSeconds(offline.OffLineTime);
        // The hh format covers only the hours component and excludes days, so 90000 seconds (25
        // hours) displays as 01:00:00.
        txtTime.text = ts.ToString(@"hh\:mm\:ss");
    }

    void RefreshBtn()
    {
        //是否能看广告
        bool isReady = AdManager.Instance.IsRewardADReady(true);
        // The gray tint shows that the ad is unavailable, and disabling the Button component
        // blocks clicks.
        btnAD.GetComponent<Image>().color = isReady ? Color.white : Color.gray;
        btnAD.enabled = isReady;
        if (isReady && !sendFB)
        {
            sendFB = true;
            GameAnalytics.Instance.Log_AD_DisPlay(ADType.Offline);
        }
    }
}
