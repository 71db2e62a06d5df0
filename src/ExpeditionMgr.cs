/*
 * Manages three expedition slots and at most one running expedition, named by ExpeditionIndex,
 * where 0 means none. The start time, last refresh time and reroll flag are saved, so remaining
 * time survives a restart. Init loads the saved values and builds the slots, then rolls rarities
 * for empty slots once a day has passed since LastTime. SetTime starts a slot. CompleteExpedition
 * pays it out, clears it and rolls a new rarity into each empty slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class ExpeditionMgr : Singleton<ExpeditionMgr>
{
    #region data key
    int maxCount = 3;
    string EXPEDITION_INDEX_KEY = "ExpeditionIndex";
    private int m_expeditionIndex;
    public int ExpeditionIndex { get => m_expeditionIndex; set { m_expeditionIndex = value; LocalSave.SetInt(EXPEDITION_INDEX_KEY, value); } }
    string START_EXPEDITION_TIME_KEY = "StartExpedtionTime";
    private long m_startTime;
    public long StartTime { get => m_startTime; set { m_startTime = value; LocalSave.SetString(START_EXPEDITION_TIME_KEY, value.ToString()); } }
    string EXPEDITION_LAST_REFRESH_TIME_KEY = "ExpeditionLastRefreshTime";
    int dayTime = 86400;
    private long m_lastTime;
    public long LastTime { get => m_lastTime; set { m_lastTime = value; LocalSave.SetString(EXPEDITION_LAST_REFRESH_TIME_KEY, value.ToString()); } }
    public long totalTime;
    string CAN_RANDOM_KEY = "ExpeditonCanRandom";
    public int accelerateTime = 1800;
    private bool m_canRandom;
    public bool CanRandom { get => m_canRandom; set { m_canRandom = value; LocalSave.SetBool(CAN_RANDOM_KEY, value); } }
    #endregion

    public List<ExpeditionInfo> infoList = new List<ExpeditionInfo>();
    public void Init()
    {
        m_expeditionIndex = LocalSave.GetInt(EXPEDITION_INDEX_KEY, 0);
        m_startTime = long.Parse(LocalSave.GetString(START_EXPEDITION_TIME_KEY, "0"));
        m_lastTime = long.Parse(LocalSave.GetString(EXPEDITION_LAST_REFRESH_TIME_KEY, "0"));
        m_canRandom = LocalSave.GetBool(CAN_RANDOM_KEY, true);
        InitList();
        // totalTime is not saved, so a running expedition gets it back from its slot's stored
        // duration.
        if (Singleton<ExpeditionMgr>.Instance.ExpeditionIndex != 0)
            totalTime = Singleton<ExpeditionMgr>.Instance.GetInfo(ExpeditionIndex).Time;
        InitMsg();
    }

    void InitMsg()
    {
    }
    void ClearMsg()
    {
    }

    public void SetTime(int index)
    {
        ExpeditionIndex = index;
        var info = GetInfo(ExpeditionIndex);
        totalTime = info.Time;
        Singleton<GameAnalytics>.Instance.Log_Event("Expedition_Start", info.Rarity, "Rarity");
        StartTime = TimeMgr.GetTimeStamp();
        Send.SendMsg(SendType.StartExpedition);
    }
    /// <summary>
    /// Remaining seconds, clamped at 0: a duration of 43200 started 3600 seconds ago leaves 39600.
    /// </summary>
    public long CountTime()
    {
        long ans = totalTime - (TimeMgr.GetTimeStamp() - StartTime);
        ans = ans < 0 ? 0 : ans;
        return ans;
    }

    /// <summary>
    /// Rewards are paid and the slot reset before RandomRare, so the emptied slot gets a new rarity
    /// at once.
    /// </summary>
    public void CompleteExpedition()
    {
        var info = GetInfo(ExpeditionIndex);
        Singleton<GameAnalytics>.Instance.Log_Event("Expedition_Complete", info.Rarity, "Rarity");
        info.GetReward();
        ExpeditionIndex = 0;
        StartTime = 0;
        RandomRare();
        Send.SendMsg(SendType.CompleteExpedition);

    }



    public void InitList()
    {
        ExpeditionInfo info = null;
        for (int i = 1; i <= maxCount; i++)
        {
            info = new ExpeditionInfo(i);
            infoList.Add(info);
            info.SetData(info.Rarity);
        }
        // Rolls on first launch or once more than dayTime seconds have passed since LastTime,
        // which also turns one manual reroll back on.
        if (LastTime == 0 || TimeMgr.GetTimeStamp() - LastTime > dayTime)
        {
            LastTime = TimeMgr.GetDateTimeStamp();
            CanRandom = true;
            RandomRare();
        }
    }

    /// <summary>
    /// Gives 1 right after a refresh and falls to 0 after a day: 21600 seconds elapsed gives 0.75.
    /// </summary>
    public float GetCoolDownProgress()
    {
        return Mathf.Clamp(1f - (float)(TimeMgr.GetTimeStamp() - LastTime) / dayTime, 0f, 1f);
    }

    /// <summary>
    /// Works once per refresh: CanRandom is cleared, every slot is emptied and every slot is rolled
    /// again.
    /// </summary>
    public void RandomExpedition()
    {
        if (CanRandom)
        {
            CanRandom = false;
            for (int i = 0; i < infoList.Count; i++)
            {
                infoList[i].Reset();
            }
            RandomRare();
        }
    }

    /// <summary>
    /// Weighted draw. Each rarity's probability times 100 is stacked in the dictionary's
    /// enumeration order, and the roll picks the band whose running total covers it. Example:
    /// rarities 1, 2, 3 with 0.5, 0.3, 0.2 and roll 70. The sum goes 0 to 50 for rarity 1, then 70
    /// &gt; 50 makes it 80 for rarity 2, and 70 &gt; 80 fails, so rarity 2 is chosen. Only slots
    /// with rarity 0 are filled.
    /// </summary>
    public void RandomRare()
    {
        Dictionary<int, float> probabilityDic = new Dictionary<int, float>();
        foreach (var item in RefExpedition.cacheMap)
        {
            probabilityDic.Add(item.Key, item.Value.Probability);
        }
        if (probabilityDic.Count <= 0)
            return;
        float max = probabilityDic.Values.Sum();
        for (int i = 0; i < infoList.Count; i++)
        {
            if (infoList[i].Rarity == 0)
            {
                float roll = ToolMgr.RangeWithMax(1, (int)(max * 100));
                int rarity = 0; float runningSum = 0;
                foreach (var kv in probabilityDic)
                {
                    if (roll > runningSum)
                    {
                        runningSum += kv.Value * 100;
                        rarity = kv.Key;
                    }
                }
                infoList[i].SetData(rarity);
            }
        }
    }

    public ExpeditionInfo GetInfo(int index)
    {
        for (int i = 0; i < infoList.Count; i++)
        {
            if (infoList[i].index == index)
            {
                return infoList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 是否完成
    /// </summary>
    /// <returns></returns>
    public bool IsComplete()
    {
        // Complete only when an expedition is running and CountTime has reached its clamp at 0.
        if (ExpeditionIndex == 0)
            return false;
        float check = 1f - (float)Singleton<ExpeditionMgr>.Instance.CountTime() / Singleton<ExpeditionMgr>.Instance.totalTime;
        return check >= 1f;
    }

    public void ADAccelerate()
    {
        // Moving the saved StartTime 1800 seconds earlier cuts the remaining time in CountTime by
        // 30 minutes.
        StartTime -= accelerateTime;
    }

}
