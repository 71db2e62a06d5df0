/*
 * Shows the pending flight reward from FlyRewardMgr and offers either an ad or a plain collect.
 * The ad path only requests a video here and needs SuccessAD called later to grant the reward.
 * Both paths close this window and send HideFlyBtn.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyRewardWindow : ADSelectWindow<FlyRewardWindow>
{
    protected override void InitCtrl()
    {
        base.InitCtrl();
    }

    protected override void OnPreOpen()
    {
        base.OnPreOpen();
        // The amount is read once, just before opening, so a reward that changes while the window
        // is open is not redrawn.
        txtCount.text = "+" + Singleton<FlyRewardMgr>.Instance.reward.To3LengthString();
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
        SDKManager.GetInstance().VideoSta = "飞行奖励";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    public void SuccessAD()
    {
        Singleton<FlyRewardMgr>.Instance.GetReward();
        Singleton<WindowMgr>.Instance.CloseWindow<FlyRewardWindow>();
        Send.SendMsg(SendType.HideFlyBtn);
        Send.SendMsg(SendType.CheckAD);
    }

    private void FailAD()
    {
        RefreshBtn();
    }

    protected override void OnCollectClick()
    {
        base.OnCollectClick();
        Singleton<WindowMgr>.Instance.CloseWindow<FlyRewardWindow>();
        Send.SendMsg(SendType.HideFlyBtn);
    }
}
