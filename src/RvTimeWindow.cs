/*
 * Window for the current area's rewarded-video boost timer. OnPreOpen loads the area's RvTime,
 * shows the stored time as total hours:mm:ss with a slider, and refreshes the ad button and the
 * extra-reward progress. RvDoubleTime messages push new timer values, and CheckAD re-evaluates the
 * button. SuccessAD adds time, redraws, and broadcasts CheckAD to other listeners. sendFB limits
 * the ad-display analytics event to once per opening.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RvTimeWindow : BaseWindowWrapper<RvTimeWindow>
{
    int areaID;
    RvTime rvTime;

    Text txtTitle;
    Button btnClose;
    Text txtTime;
    Slider timeSlider;
    Button btnAD;
    Text txtExtra;
    UIProgressProxy extraProgress;
    bool sendFB = false;

    protected override void InitCtrl()
    {
        txtTitle = Util.GetChildControl<Text>(gameObject, "imgBG/txtTitle");
        btnClose = Util.GetChildControl<Button>(gameObject, "imgBG/Btn_closed");
        txtTime = Util.GetChildControl<Text>(gameObject, "imgBG/imgTimeProgress/txtTime");
        timeSlider = Util.GetChildControl<Slider>(gameObject, "imgBG/imgTimeProgress/Slider");
        btnAD = Util.GetChildControl<Button>(gameObject, "imgBG/btnAD");
        txtExtra = Util.GetChildControl<Text>(gameObject, "imgBG/ill/txtGem");
        extraProgress = Util.GetChildControl<UIProgressProxy>(gameObject, "imgBG/imgGemProgress");
    }

    protected override void OnPreOpen()
    {
        sendFB = false;

        areaID = Singleton<AreaMgr>.Instance.CurAreaID;
        rvTime = Singleton<AdRewardMgr>.Instance.GetRvTime(areaID);

        // The displayed time is maxRvTime × progress, so 3600 with progress 0.5 shows "0:30:00".
        TimeSpan ts = TimeSpan.FromSeconds(rvTime.maxRvTime * rvTime.progress);
        txtTime.text = (ts.Hours + 24 * ts.Days) + ":" + ts.ToString(@"mm\:ss");
        timeSlider.value = rvTime.progress;

        RefreshBtn();
        RefreshExtra();
    }

    protected override void OnOpen()
    {
    }

    protected override void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
        btnAD.onClick.AddListener(OnADClick);
        Send.RegisterMsg(SendType.RvDoubleTime, RvDoubleTime);
        Send.RegisterMsg(SendType.CheckAD, CheckAD);
    }

    protected override void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
        btnAD.onClick.RemoveListener(OnADClick);
        Send.UnregisterMsg(SendType.RvDoubleTime, RvDoubleTime);
        Send.UnregisterMsg(SendType.CheckAD, CheckAD);
    }

    void RvDoubleTime(object[] objs)
    {
        // The payload must hold an int, a long and a float, in that order, or unboxing throws.
        int areaID = (int)objs[0];
        long maxTimeCount = (long)objs[1];
        float progress = (float)objs[2];

        // The product is a float, so very large totals lose precision before formatting.
        TimeSpan ts = TimeSpan.FromSeconds(maxTimeCount * progress);
        txtTime.text = (ts.Hours + 24 * ts.Days) + ":" + ts.ToString(@"mm\:ss");
        timeSlider.value = progress;

        RefreshBtn();
    }

    void CheckAD(object[] objs)
    {
        RefreshBtn();
    }

    void OnCloseClick()
    {
        SoundMgr.Instance.PlaySound("click");
        WindowMgr.Instance.CloseWindow<RvTimeWindow>();
    }

    void OnADClick()
    {
        SoundMgr.Instance.PlaySound("click");
        SDKManager.GetInstance().VideoSta = "加倍";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    public void SuccessAD()
    { 
        SoundMgr.Instance.PlaySound("up");
        rvTime.AddTime();
        RefreshBtn();
        RefreshExtra();
        // This window also listens for CheckAD, so its button refreshes a second time.
        Send.SendMsg(SendType.CheckAD);
    }

    void FailAD()
    { 
        RefreshBtn();
    }

    void RefreshBtn()
    {
        // The button is enabled only when RvTime allows another watch and a rewarded ad is ready.
        // Otherwise it is greyed out.
        bool can = rvTime.CanWatch() && AdManager.Instance.IsRewardADReady(true);
        btnAD.GetComponent<Image>().color = can ? Color.white : Color.gray;
        btnAD.enabled = can;
        if (can && !sendFB)
        {
            sendFB = true;
            GameAnalytics.Instance.Log_AD_DisPlay(ADType.ADBoost);
        }
    }

    void RefreshExtra()
    {
        txtExtra.text = "+" + Singleton<AdRewardMgr>.Instance.ExtraReward;
        int count = Singleton<AdRewardMgr>.Instance.CurWatchCount;
        int totalCount = Singleton<AdRewardMgr>.Instance.GetExtraRewardCount;
        // Float division gives the fill amount, so 3 of 5 gives 0.6. A totalCount of 0 yields
        // Infinity, or NaN when count is also 0, rather than throwing.
        extraProgress.SetProgress((float)count / (float)totalCount);
    }
}
