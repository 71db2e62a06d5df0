/*
 * Singleton holding one CashItemInfo per cached RefCashItem. Init builds the list, and the manager
 * offers lookups by index and a list of the items currently held. It also derives the base income
 * that CashItemInfo multiplies by reward time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CashItemMgr : Singleton<CashItemMgr>
{
    public List<CashItemInfo> cashList = new List<CashItemInfo>();
    public void Init()
    {
        InitList();
        InitMsg();
    }

    void InitMsg()
    {
    }

    void ClearMsg()
    {
    }

    void InitList()
    {
        foreach (var kv in RefCashItem.cacheMap)
        {
            cashList.Add(new CashItemInfo(kv.Value));
        }
    }

    public CashItemInfo GetCashInfo(int index)
    {
        CashItemInfo info = null;
        // Linear search; returns null when no item has the index.
        for (int i = 0; i < cashList.Count; i++)
        {
            if (cashList[i].index == index)
            {
                info = cashList[i];
                break;
            }
        }
        return info;
    }

    public List<CashItemInfo> GetBackpackList()
    {
        List<CashItemInfo> list = new List<CashItemInfo>();
        for (int i = 0; i < cashList.Count; i++)
        {
            if (cashList[i].CashBackpack > 0)
            {
                list.Add(cashList[i]);
            }
        }
        return list;
    }

    public BigNumber GetBaseIncome()
    {
        BigNumber baseIncome = new BigNumber();

        int areaID = AreaMgr.Instance.CurAreaID;
        // Boost combines the global multiplier with the rewarded-video multiple of the current
        // area.
        float boost = BoostMgr.Instance.totalMul * AdRewardMgr.Instance.GetRvTime(areaID).Multiple;
        // Every area in the current world contributes, not only the current area.
        List<int> idList = (from info in AreaMgr.Instance.AreaDic
                            where info.Value.refArea.WorldID == WorldMgr.Instance.CurWorldID
                            select info.Value.refArea.AreaID).ToList();
        for (int i = 0; i < idList.Count; i++)
        {
            baseIncome += GetSqrtBoosts(idList[i], boost);
        }
        // The sum is divided by idleFactor: with idleFactor 2 the income halves.
        baseIncome *= 1.0f / OfflineMgr.Instance.idleFactor;

        return baseIncome;
    }

    BigNumber GetSqrtBoosts(int areaID, float boostFactor)
    {
        BigNumber result = new BigNumber();
        result.SetNumber(OfflineMgr.Instance.GetBaseOfflineIncome(areaID, true));
        // Boosts are damped by a square root: a boost of 4 doubles income, and a boost of 1 or
        // less leaves it unscaled.
        if (boostFactor > 1.0f)
        {
            result *= Mathf.Sqrt(boostFactor);
        }
        return result;
    }
}
