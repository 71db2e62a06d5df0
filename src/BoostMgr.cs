/*
 * Owns one BoostInfo per RefBoost row and one BoostTime per BoostType value. It combines the
 * running timers into totalMul, the summed multiple of every active boost, or 1 when none runs.
 * Init builds both lists, then computes totalMul and minBoostTime, the active timer that ends
 * soonest. Update must be called each frame to tick the timers. A BoostTime calls back into
 * GetTotalMul when it is extended or runs out, and that call also refreshes minBoostTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class BoostMgr : Singleton<BoostMgr>
{
    public List<BoostInfo> boostList = new List<BoostInfo>();
    public List<BoostTime> timeList = new List<BoostTime>();

    public float totalMul = 0f;
    public BoostTime minBoostTime = null;

    public void Init()
    {
        InitList();
        InitMsg();
        GetTotalMul();
        GetMinTime();
    }
    void InitMsg()
    {
    }
    void ClearMsg()
    {
    }

    void InitList()
    {
        foreach (KeyValuePair<int, RefBoost> item in RefBoost.cacheMap)
        {
            boostList.Add(new BoostInfo(item.Value));
        }

        BoostType[] values = (BoostType[])Enum.GetValues(typeof(BoostType));
        for (int i = 0; i < values.Length; i++)
        {
            timeList.Add(new BoostTime(values[i]));
        }
    }

    public void Update()
    {
        for (int i = 0; i < timeList.Count; i++)
        {
            timeList[i].Update();
        }

        // Pressing the O key grants a random boost item and shows its tip.
        if (Input.GetKeyDown(KeyCode.O))
        {
            RandomAdd();
        }
    }

    void RandomAdd()
    {
        int rIndex = UnityEngine.Random.Range(0, boostList.Count);
        boostList[rIndex].Add(true);
    }

    /// <summary>
    /// Every timer whose type matches receives the added time.
    /// </summary>
    public void AddTime(BoostType type, long time)
    {
        for (int i = 0; i < timeList.Count; i++)
        {
            if (timeList[i].type == type)
            {
                timeList[i].AddTime(time);
            }
        }
    }

    /// <summary>
    /// Returns only boosts with at least one copy held, in boostList order.
    /// </summary>
    public List<BoostInfo> GetBackpackList()
    {
        List<BoostInfo> result = new List<BoostInfo>();

        for (int i = 0; i < boostList.Count; i++)
        {
            if (boostList[i].BoostBackpack > 0)
            {
                result.Add(boostList[i]);
            }
        }

        return result;
    }

    public void AddBoost(int index)
    {
        for (int i = 0; i < boostList.Count; i++)
        {
            if (boostList[i].refBoost.Index == index)
            {
                boostList[i].Add(true);
                break;
            }
        }
    }

    public BoostInfo GetInfo(int index)
    {
        BoostInfo info = null;
        for (int i = 0; i < boostList.Count; i++)
        {
            if (boostList[i].index == index)
            {
                info = boostList[i];
                break;
            }
        }
        return info;
    }

    /// <summary>
    /// Walks timeList in order and stops at the first timer that is not closer to multiple than the
    /// best so far. The first timer sets only the starting distance, so when it is the nearest, the
    /// default boost_1 is returned. E.g. multiples 2, 3, 5 with target 3: distance 1, then 0 takes
    /// the second icon, then 2 stops the walk.
    /// </summary>
    public string GetSimilarIcon(float multiple)
    {
        string iconStr = "boost_1";
        float dis = -1;

        for (int i = 0; i < timeList.Count; i++)
        {
            if (i == 0)
            {
                dis = Mathf.Abs((timeList[i].multiple - multiple));
            }
            else
            {
                if (Mathf.Abs((timeList[i].multiple - multiple)) < dis)
                {
                    dis = Mathf.Abs((timeList[i].multiple - multiple));
                    iconStr = timeList[i].iconStr;
                }
                else
                {
                    break;
                }
            }
        }
        return iconStr;
    }

    public void GetTotalMul()
    {
        totalMul = 0;
        for (int i = 0; i < timeList.Count; i++)
        {
            if (timeList[i].inUse)
            {
                totalMul += timeList[i].multiple;
            }
        }
        // A sum of 0 means no boost is running and is replaced by 1, the neutral multiple.
        totalMul = totalMul == 0 ? 1 : totalMul;

        GetMinTime();
    }

    /// <summary>
    /// Stamps each timer's LastTime with the current timestamp, which GetChange later compares
    /// against.
    /// </summary>
    public void OnQuitGame()
    {
        for (int i = 0; i < timeList.Count; i++)
        {
            timeList[i].QuitGame();
        }
    }

    /// <summary>
    /// Maps each multiple to how far its timer's end lies beyond its saved LastTime, skips zero,
    /// and orders the result ascending by that amount. Two timers sharing a multiple would make Add
    /// throw on the duplicate key.
    /// </summary>
    public Dictionary<float, long> GetUseTimeDic()
    {
        Dictionary<float, long> result = new Dictionary<float, long>();
        long change = 0;
        for (int i = 0; i < timeList.Count; i++)
        {
            change = timeList[i].GetChange();
            if (change > 0)
            {
                result.Add(timeList[i].multiple, change);
            }
        }

        result = result.OrderBy(d => d.Value).ToDictionary(d => d.Key, d => d.Value);

        return result;
    }

    /// <summary>
    /// Picks the active timer with the smallest TotalTime, that is the earliest end. Ties keep the
    /// first one found, and the result stays null when no timer is active.
    /// </summary>
    public void GetMinTime()
    {
        minBoostTime = null;
        for (int i = 0; i < timeList.Count; i++)
        {
            if (timeList[i].inUse)
            {
                if (minBoostTime == null)
                {
                    minBoostTime = timeList[i];
                }
                if (minBoostTime.TotalTime > timeList[i].TotalTime)
                {
                    minBoostTime = timeList[i];
                }
            }
        }
    }
}
