/*
 * A level-up reward window that pays super cash. OpenWindow sets the base amount and the ad
 * multiplier, writes the labels, then opens the window. The collect button pays the base amount.
 * The ad button asks the SDK to show a rewarded ad, and SuccessAD pays the amount times the
 * multiplier and then broadcasts CheckAD. Both paths add the currency, play a coin-fly effect
 * toward the main window's super-cash icon and close this window. sendFB keeps the ad-display
 * analytics event to at most one per opening.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 大升级界面
/// </summary>
public class BigUpgradeWindow : ADSelectWindow<BigUpgradeWindow>
{
    //固定领取数值
    int rewardCount = 0;
    int multiple = 1;

    int extraReward = 0;
    bool sendFB = false;
    protected override void InitCtrl()
    {
        base.InitCtrl();
    }

    protected override void OnPreOpen()
    {
        // Reset here so each opening can log the ad-display event once more.
        sendFB = false;
        base.OnPreOpen();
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
        //sdk 统计
        SDKManager.GetInstance().VideoSta = "升级面板奖励";
        // Shows a rewarded ad tagged with the BigUpgrade ad type. The payout happens in SuccessAD,
        // not here.
        SDKManager.GetInstance().AdShowRequest_Unity((int)ADType.BigUpgrade, 3001);
    }

    /// <summary>
    /// Pays the multiplied reward, then sends CheckAD so listening windows refresh their ad
    /// buttons.
    /// </summary>
    public void SuccessAD()
    {
        ADCollect();
        Send.SendMsg(SendType.CheckAD);
    }

    private void ADCollect()
    {
        Collect(true);
    }

    private void FailAD()
    {
        RefreshBtn();
    }

    protected override void OnCollectClick()
    {
        base.OnCollectClick();
        Collect(false);
    }

    void Collect(bool ad)
    {
        // Example: OpenWindow(50, 4, 3) gives rewardCount 200. Collecting through the ad pays 200
        // * 3 = 600, and plain collect pays 200.
        int multipleReward = ad ? multiple : 1;
        int completeReward = rewardCount * multipleReward;
        Singleton<CurrencyMgr>.Instance.AddSuperCash(new BigNumber(completeReward));
        SingletonMonoBehavior<GainCoinCtrl>.Instance.ShowFlyEffect("Icon_gold03", BaseWindowWrapper<MainWindow>.Instance.transform.position,
                BaseWindowWrapper<MainWindow>.Instance.topPanel.imgSuperCash.transform.position, completeReward);
        Singleton<WindowMgr>.Instance.CloseWindow<BigUpgradeWindow>();
    }

    /// <summary>
    /// The fields and labels are set before WindowMgr opens the window, so this must be called on
    /// the instance rather than opening the window directly.
    /// </summary>
    public void OpenWindow(int perBonus, int count, int mul)
    {
        rewardCount = perBonus * count;
        multiple = mul;


        txtCount.text = "+" + rewardCount;
        Util.SetText(txtBtnAD, "Collect x{0}", multiple);

        Singleton<WindowMgr>.Instance.OpenWindow<BigUpgradeWindow>();
    }

    public override void RefreshBtn()
    {
        base.RefreshBtn();

        // This runs on every refresh, Update polling included. The event is logged on the first
        // refresh in this opening that finds an ad ready.
        if (!sendFB)
        {
            if (Singleton<AdManager>.Instance.IsRewardADReady(true))
            {
                sendFB = true;
                Singleton<GameAnalytics>.Instance.Log_AD_DisPlay(ADType.BigUpgrade);
            }
        }
    }

}
