using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visitor reward popup for the current area: collect pays the plain share of the reward, a watched
/// video the whole of it. Both paths close it.
/// </summary>
public class VipRewardWindow : ADSelectWindow<VipRewardWindow>
{
    VipRewardInfo info;

    protected override void InitCtrl()
    {
        base.InitCtrl();
    }

    protected override void OnPreOpen()
    {
        base.OnPreOpen();
        info = Singleton<VipRewardMgr>.Instance.GetInfo(Singleton<AreaMgr>.Instance.CurAreaID);
        if (info != null)
        {
            txtCount.text = "+" + info.GetReward(info.rewardTime).To3LengthString();
            Util.SetText(txtBtnAD, "Collect x{0}", info.adRewardTime / info.rewardTime);
        }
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
        // The reward comes later through SuccessAD, which SDKManager finds by this window's name.
        base.OnADClick();
        SDKManager.GetInstance().VideoSta = "国王奖励";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    public void SuccessAD()
    {
        Collect(true);
        Send.SendMsg(SendType.CheckAD);
    }

    protected override void OnCollectClick()
    {
        base.OnCollectClick();
        Collect(false);
    }

    void Collect(bool ad)
    {
        if (info != null)
        {
            info.Collect(ad);
        }
        Singleton<WindowMgr>.Instance.CloseWindow<VipRewardWindow>();
    }
}
