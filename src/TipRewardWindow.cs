/*
 * Reward pop-up for the current area that offers either a normal collect or a larger collect after
 * a rewarded ad. Each opening reloads the area's TipRewardInfo and shows both amounts. Either path
 * passes the ad flag to info.Collect and then closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipRewardWindow : ADSelectWindow<TipRewardWindow>
{
    TipRewardInfo info;

    int rewardCount = 0;
    int multiple = 1;

    Text txtADCoin;
    Text txtCoin;

    /// <summary>
    /// Limits the ad-display analytics event to once per opening; OnPreOpen clears it.
    /// </summary>
    bool sendFB = false;

    protected override void InitCtrl()
    {
        base.InitCtrl();
        txtADCoin = Util.GetChildControl<Text>(this.gameObject, "imgBG/buttons/btnAD/txtCoin");
        txtCoin = Util.GetChildControl<Text>(this.gameObject, "imgBG/buttons/btnCollect/txtCoin");
    }

    protected override void OnPreOpen()
    {
        sendFB = false;
        base.OnPreOpen();
        Refresh();
    }

    protected override void OnOpen()
    {
        base.OnOpen();
    }

    protected override void InitMsg()
    {
        base.InitMsg();
    }

    protected override void ClearMsg()
    {
        base.ClearMsg();
    }

    protected override void OnADClick()
    {
        base.OnADClick();
        SDKManager.GetInstance().VideoSta = "界面征战奖励";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    public void SuccessAD()
    {
        Collect(true);
        // Broadcasting CheckAD lets other listeners recheck ad readiness after the ad has been
        // used.
        Send.SendMsg(SendType.CheckAD);
    }

    void FailAD()
    {
        RefreshBtn();
    }

    protected override void OnCollectClick()
    {
        base.OnCollectClick();
        Collect(false);
    }

    private void Collect(bool ad)
    {
        // If the area has no info, the window still closes but grants nothing.
        if (info != null)
        {
            info.Collect(ad);
        }
        Singleton<WindowMgr>.Instance.CloseWindow<TipRewardWindow>();
    }

    private void Refresh()
    {
        info = Singleton<TipRewardMgr>.Instance.GetInfo(Singleton<AreaMgr>.Instance.CurAreaID);
        if (info != null)
        {
            // The ad button shows the multiplied amount: a reward of 100 with adMul 3 displays the
            // formatted value of 300, while the collect button displays 100.
            txtADCoin.text = (info.GetReward() * info.adMul).To3LengthString();
            txtCoin.text = info.GetReward().To3LengthString();
        }
    }

    public override void RefreshBtn()
    {
        base.RefreshBtn();
        if (!sendFB && Singleton<AdManager>.Instance.IsRewardADReady())
        {
            sendFB = true;
            Singleton<GameAnalytics>.Instance.Log_AD_DisPlay(ADType.TipReward);
        }
    }
}
