/*
 * Runs a randomly timed flying-reward offer. A timer, paused while the offer is on screen, fires
 * first after 30 seconds and then after a new random wait each time. On firing it recomputes a
 * coin reward worth 300 seconds of base income with a random offset, and it shows the button
 * through a ShowFlyBtn message only when a rewarded ad is ready. A HideFlyBtn message resumes the
 * timer, and GetReward credits the stored reward to the current world.
 */
using UnityEngine;

public class FlyRewardMgr : Singleton<FlyRewardMgr>
{
    private bool showFly = false;
    private float flyTime = 0;
    private float maxFlyTime = 30;

    public int supercashReward = 5;
    public BigNumber reward = new BigNumber();

    private int rewardTime = 300;

    public void Init()
    {
        InitMsg();
    }

    public void Clear()
    {
        ClearMsg();
    }

    private void InitMsg()
    {
        Send.RegisterMsg(SendType.HideFlyBtn, HideFlyBtn);
    }

    private void ClearMsg()
    {
        Send.UnregisterMsg(SendType.HideFlyBtn, HideFlyBtn);
    }

    private void HideFlyBtn(object[] objs)
    {
        showFly = false;
    }

    public void Update()
    {
        if (flyTime < maxFlyTime && !showFly)
        {
            flyTime += Time.deltaTime;
            if (flyTime >= maxFlyTime)
            {
                flyTime = 0;
                // The int overload of Random.Range excludes 90, so each later wait is 30 to 89
                // seconds.
                maxFlyTime = Random.Range(30, 90);
                CountReward();
                if (Singleton<AdManager>.Instance.IsRewardADReady(true))
                {
                    Singleton<GameAnalytics>.Instance.Log_AD_DisPlay(ADType.FlyReward);
                    showFly = true;
                    Send.SendMsg(SendType.ShowFlyBtn);
                }
            }
        }
    }

    //User Collect
    public void GetReward()
    {
        Singleton<CurrencyMgr>.Instance.AddCoin(Singleton<WorldMgr>.Instance.CurWorldID, reward);

        Send.SendMsg(SendType.CollectEffect);
    }

    public BigNumber CountReward()
    {
        reward.SetNumber(Singleton<CashItemMgr>.Instance.GetBaseIncome() * rewardTime);
        reward.SetNumber(Singleton<ToolMgr>.Instance.RandomOffset(reward));

        return reward;
    }
}
