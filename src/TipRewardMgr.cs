/*
 * Keeps one tip-reward meter per area. Income events from the AddTipReward message fill the area's
 * TipRewardInfo up to a cap of sixty seconds of total castle gain. Once the meter is full, Collect
 * pays half the cap (ten times that with an ad) into the current world and empties the meter.
 * Progress is saved per area, and the current area's UI is told through RefreshTipReward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipRewardMgr : Singleton<TipRewardMgr>
{
    Dictionary<int, TipRewardInfo> tipDic = new Dictionary<int, TipRewardInfo>();

    #region 核心游戏方法

    public void Init()
    {
        InitDic();
        InitMsg();
    }

    public void Clear()
    {
        ClearMsg();
    }

    void InitMsg()
    {
        Send.RegisterMsg(SendType.AddTipReward, AddTipReward);
        Send.RegisterMsg(SendType.ResetCastle, ResetCastle);
        Send.RegisterMsg(SendType.RefreshCastleInfo, RefreshCastleInfo);
    }

    void ClearMsg()
    {
        Send.UnregisterMsg(SendType.AddTipReward, AddTipReward);
        Send.UnregisterMsg(SendType.ResetCastle, ResetCastle);
        Send.UnregisterMsg(SendType.RefreshCastleInfo, RefreshCastleInfo);
    }

    void AddTipReward(params object[] objs)
    {
        // The payload is the area ID, then a BigNumber amount; events for areas not built from
        // RefArea.cacheMap are dropped.
        int areaID = (int)objs[0];
        BigNumber num = (BigNumber)objs[1];
        if (tipDic.ContainsKey(areaID))
        {
            tipDic[areaID].Add(num);
        }
    }

    /// <summary>
    /// 重置城堡数据
    /// </summary>
    void ResetCastle(params object[] objs)
    { 
        int areaID = (int)objs[0];
        if (tipDic.ContainsKey(areaID))
        {
            tipDic[areaID].Reset();
        }
    }

    void RefreshCastleInfo(params object[] objs)
    {
        // Ignores the payload and rebuilds the cap only for the current area.
        int areaID = Singleton<AreaMgr>.Instance.CurAreaID;
        if (tipDic.ContainsKey(areaID))
        {
            tipDic[areaID].SetData();
        }
    }
    #endregion

    /// <summary>
    /// 初始化
    /// </summary>
    void InitDic() {
        foreach (var item in RefArea.cacheMap)
        {
            // Dictionary.Add throws on a duplicate key and Clear doesn't empty tipDic, so InitDic
            // runs once per manager.
            tipDic.Add(item.Key, new TipRewardInfo(item.Key));
        }
    }

    public TipRewardInfo GetInfo(int areaID)
    {
        if (tipDic.ContainsKey(areaID))
        {
            return tipDic[areaID];
        }
        return null;
    }
}

public class TipRewardInfo
{
    int areaID;
    string TIP_REWARD_KEY = "TipReward_";
    float m_progress = 0;
    public float progress
    {
        get {
            return m_progress;
        }
        set {
            m_progress = value;
            LocalSave.SetFloat(TIP_REWARD_KEY + areaID, value);
        }
    }
    BigNumber curNum = new BigNumber(null, 0), maxNum = new BigNumber(null, 0);
    public float adMul = 10;
    float fillTime = 60;//填充时间
    float rewardTime = 30;//领取单次的时间 
    public bool canGetReward = false;

    public TipRewardInfo(int _areaID)
    {
        areaID = _areaID;
        m_progress = LocalSave.GetFloat(TIP_REWARD_KEY + areaID, 0);
        canGetReward = progress >= 1;
        SetData();
    }

    public void SetData()
    {
        BigNumber income = Singleton<CastleMgr>.Instance.GetTotalGain(areaID, true);
        maxNum.SetNumber(income * fillTime);
        // The cap is recomputed from the latest gain, while curNum is restored from the saved
        // fraction, so a gain change keeps the fill ratio rather than the amount.
        curNum.SetNumber(maxNum * progress);
    }

    public void Add(BigNumber value) {
        // Filling stops once the meter is full, and a zero cap also avoids the division below.
        if (canGetReward || maxNum.Number <= 0) return;
        curNum.Add(value);
        // Progress is curNum/maxNum and can end slightly above 1 after the last add.
        progress = (float)(curNum / maxNum).ToDouble();
        canGetReward = progress >= 1;
        //实时变化的
        if (areaID == Singleton<AreaMgr>.Instance.CurAreaID)
        {
            Send.SendMsg(SendType.RefreshTipReward);
        }
    }

    public void Reset()
    {
        progress = 0;
        canGetReward = false;
        SetData();
        //实时变化的
        if (areaID == Singleton<AreaMgr>.Instance.CurAreaID)
        {
            Send.SendMsg(SendType.RefreshTipReward);
        }
    }

    public BigNumber GetReward() { 
        BigNumber reward = new BigNumber(null, 0);
        // This is half the cap, since rewardTime/fillTime is 30/60: a gain of 4 per second gives
        // cap 240 and reward 120, or 1200 with adMul.
        reward.SetNumber(maxNum*(rewardTime/ fillTime));
        return reward;
    }

    /// <summary>
    /// 领取全部奖励
    /// </summary>
    /// <param name="isAD"></param>
    public void Collect(bool isAD)
    {
        BigNumber reward = GetReward() * (isAD ? adMul : 1);
        Singleton<CurrencyMgr>.Instance.AddCoin(Singleton<WorldMgr>.Instance.CurWorldID, reward);
        
        Send.SendMsg(SendType.CollectEffect);
        Reset();
    }
}
