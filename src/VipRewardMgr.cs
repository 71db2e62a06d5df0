/*
 * Runs a timed VIP visitor for each area. VipRewardMgr.Update ticks every area's VipRewardInfo,
 * each a state machine going Spawn, Walk, Idle, Leave and back to Spawn. In Idle the visitor waits
 * for Click, which prices the reward and opens VipRewardWindow; Collect then pays the reward and
 * starts Leave. Outside Spawn, the current area's UI gets VipMove on every tick with the state,
 * progress and flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class VipRewardMgr : Singleton<VipRewardMgr>
{
    Dictionary<int, VipRewardInfo> vipDic = new Dictionary<int, VipRewardInfo>();

    #region 核心游戏方法

    public void Init() {
        InitDic();
        InitMsg();
    }

    public void Clear() {
        ClearMsg();
    }

    void InitMsg() {
    }

    void ClearMsg() {
    }
    #endregion

    void InitDic() {
        foreach (var item in RefArea.cacheMap)
        {
            vipDic.Add(item.Key, new VipRewardInfo(item.Key));
        }
    }

    public void Update() {
        foreach (var item in vipDic)
        {
            item.Value.Update();
        }
    }

    public VipRewardInfo GetInfo(int areaID) {
        if (vipDic.ContainsKey(areaID))
        {
            return vipDic[areaID];
        }
        // Unknown IDs log an error and return null, so callers must check the result.
        Debug.LogError("【Vip】Not find info :" + areaID);
        return null;
    }
}

public class VipRewardInfo
{
    /// <summary>
    /// Seconds spent in the current state; reset at each transition.
    /// </summary>
    float curTime = 0;
    float spawnTime = 60;
    float maxTime = 10;//移动时间
    int areaID;
    public int adRewardTime =300, rewardTime = 30;
    float offsetMul = 10;//增益buff
    VipRewardState state = VipRewardState.Spawn;
    float progress = 0;//进度
    bool isADReward = false;
    public bool canSendFB = false;//判断是否可发送奖励 当前在ad界面打开未关闭，界面关闭 离开界面相当于放弃

    public BigNumber reward = new BigNumber(null, 0);

    public VipRewardInfo(int _areaID)
    {
        areaID = _areaID;
    }

    /// <summary>
    /// 按状态更新
    /// </summary>
    public void Update() {
        switch (state)
        {
            case VipRewardState.Spawn:
                curTime += Time.deltaTime;
                // Every 60 seconds the visitor starts walking only if a rewarded ad is ready;
                // otherwise the timer restarts and the check waits a full interval again.
                if(curTime >= spawnTime)
                {
                    curTime = 0;
                    if (Singleton<AdManager>.Instance.IsRewardADReady())
                    {
                        isADReward = false;
                        canSendFB = true;
                        state = VipRewardState.Walk;
                    }
                }
                break;
            case VipRewardState.Walk :
                curTime += Time.deltaTime;
                // Progress runs from 0 to 1 over maxTime (10 s) in both Walk and Leave; Idle pins
                // it at 1.
                progress = curTime / maxTime;
                if(curTime >= maxTime)
                {
                    curTime = 0;
                    state = VipRewardState.Idle;
                    if (IsThisArea())
                    {
                        // ShowBtnVip is sent on entering Idle and again on Leave, and only for the
                        // current area.
                        Send.SendMsg(SendType.ShowBtnVip);
                    }
                }
                break;
            case VipRewardState.Idle:
                progress = 1;
                break;
            case VipRewardState.Leave:
                curTime += Time.deltaTime;
                progress = curTime / maxTime;
                if (curTime >= maxTime)
                {
                    curTime = 0;
                    canSendFB = false;
                    state = VipRewardState.Spawn;
                }
                break;
        }
        if (state != VipRewardState.Spawn)
        {
            if (IsThisArea()) {
                Send.SendMsg(SendType.VipMove, state, progress,isADReward,canSendFB);
            }
        }
    }

    /// <summary>
    /// 点击 领取
    /// </summary>
    public void Click() {
        // A click outside Idle does nothing; CanClick reports the same check.
        if (state == VipRewardState.Idle)
        {
            CountReward();
            Singleton<WindowMgr>.Instance.OpenWindow<VipRewardWindow>();
        }
    }

    /// <summary>
    /// 获取奖励
    /// </summary>
    /// <param name="isAD"></param>
    public void Collect(bool isAD) { 
        isADReward = isAD;
        var time = isAD ? adRewardTime : rewardTime;
        // Overwrites reward with the scaled amount, so after Collect the field holds what was
        // paid.
        reward = GetReward(time);
        Singleton<CurrencyMgr>.Instance.AddCoin(Singleton<WorldMgr>.Instance.CurWorldID, reward);

        Send.SendMsg(SendType.CollectEffect);
        Leave();
    }

    public bool CanClick() {
        return state == VipRewardState.Idle;
    }

    void Leave() { 
        state= VipRewardState.Leave;
        if (IsThisArea())
        {
            Send.SendMsg(SendType.ShowBtnVip);
        }
    }

    /// <summary>
    /// 是否为当前场景出现
    /// </summary>
    /// <returns></returns>
    public bool IsThisArea() {
        return Singleton<AreaMgr>.Instance.CurAreaID == areaID;
    }

    public BigNumber GetReward(int time) {
        // Scales the priced reward by time/adRewardTime: the ad path (300) pays it in full and the
        // plain path (30) pays a tenth. A base income of 2 gives 600 before the random offset, and
        // 60 without the ad.
        float m = (float)time / adRewardTime;
        BigNumber reward = new BigNumber(null,0);
        reward.SetNumber(this.reward*m);
        return reward;
    }

    void CountReward() {
        //激励时间 X 场景基础收入
        reward.SetNumber(Singleton<CashItemMgr>.Instance.GetBaseIncome() * adRewardTime);
        // The amount from ToolMgr.RandomOffset is stored back into reward.
        reward.SetNumber(Singleton<ToolMgr>.Instance.RandomOffset(reward));
    }
}
