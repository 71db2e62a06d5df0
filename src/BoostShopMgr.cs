/*
 * Runs the boost shop. ShopLimitTimeBoost persists one limited-offer slot (its boost, its price
 * and whether it sold out) under keys ending with the slot number. BoostShopMgr holds three such
 * slots plus the mystery-boost draw tables. Init groups RefShopBoost rows by type, keying plain
 * and super entries by their probability. It then restores the last refresh date, rolling fresh
 * limited offers on first run and again whenever at least one calendar day has passed.
 * GetRandomBoost draws a boost from a probability table and adds it to BoostMgr's matching
 * BoostInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ShopLimitTimeBoost
{
    private int index;

    private const string SHOP_LIMIT_TIME_BOOST_KEY = "ShopLimitTimeBoost_";
    private int m_boostIndex;
    public int BoostIndex
    {
        get { return m_boostIndex; }
        set
        {
            m_boostIndex = value;
            LocalSave.SetInt(SHOP_LIMIT_TIME_BOOST_KEY + index, value);
        }
    }

    private const string SHOP_LIMIT_TIME_BOOST_SELLOUT = "ShopLimitTimeBoostSellOut_";
    private bool m_sellOut;
    public bool SellOut
    {
        get { return m_sellOut; }
        set
        {
            m_sellOut = value;
            LocalSave.SetBool(SHOP_LIMIT_TIME_BOOST_SELLOUT + index, value);
        }
    }


    private const string SHOP_LIMIT_TIME_BOOST_COST = "ShopLimitTimeBoostCost_";
    private int m_cost;
    public int Cost
    {
        get { return m_cost; }
        set
        {
            m_cost = value;
            LocalSave.SetInt(SHOP_LIMIT_TIME_BOOST_COST + index, value);
        }
    }

    public ShopLimitTimeBoost(int _index)
    {
        index = _index;
        m_boostIndex = LocalSave.GetInt(SHOP_LIMIT_TIME_BOOST_KEY + index, 0);
        m_sellOut = LocalSave.GetBool(SHOP_LIMIT_TIME_BOOST_SELLOUT + index, false);
        // A slot that was never saved defaults to boost 0, not sold out, price 100.
        m_cost = LocalSave.GetInt(SHOP_LIMIT_TIME_BOOST_COST + index, 100);
    }
}

public class BoostShopMgr : Singleton<BoostShopMgr>
{
    public List<ShopLimitTimeBoost> limitBoostList = new List<ShopLimitTimeBoost>();

    private const string LAST_REFRESH_BOOST_TIME = "LastRefreshBoostTime";
    private string m_lastRefreshBoostTime = "";
    public string LastRefreshBoostTime
    {
        get { return m_lastRefreshBoostTime; }
        set
        {
            m_lastRefreshBoostTime = value;
            LocalSave.SetString(LAST_REFRESH_BOOST_TIME, value);
        }
    }
    /// <summary>
    /// Number of limited-offer slots that InitList creates.
    /// </summary>
    private int limitCount = 3;

    /// <summary>
    /// Keyed by draw probability, the row's Param; each key lists the boost IDs that share that
    /// probability.
    /// </summary>
    public Dictionary<float, List<int>> boostShopDic = new Dictionary<float, List<int>>();
    Dictionary<float, List<int>> superBoostShopDic = new Dictionary<float, List<int>>();

    /// <summary>
    /// RefShopBoost keys of every Limit row; RandomLimitBoost draws from these.
    /// </summary>
    List<int> totalLimitBoostList = new List<int>();

    public int MysteryBoostCost = 150;
    public int SuperMysteryBoostCost = 750;

    public void Init()
    {
        InitList();
        InitBoostShop();
        m_lastRefreshBoostTime = LocalSave.GetString(LAST_REFRESH_BOOST_TIME, "");
        // An empty saved date marks the first run. Today's date is stored and offers are rolled at
        // once, so the RefreshLimitBoostTime call that follows sees zero days passed.
        if (m_lastRefreshBoostTime == string.Empty)
        {
            LastRefreshBoostTime = DateTime.Now.Date.ToString();
            RandomLimitBoost();
        }
        RefreshLimitBoostTime();
    }

    public void Clear()
    {
    }

    void InitList()
    {
        for (int i = 0; i < limitCount; i++)
        {
            limitBoostList.Add(new ShopLimitTimeBoost(i));
        }
    }

    void InitBoostShop()
    {
        Dictionary<ShopBoostType, List<RefShopBoost>> obtainDic = new Dictionary<ShopBoostType, List<RefShopBoost>>();
        float param;
        foreach (KeyValuePair<int, RefShopBoost> item in RefShopBoost.cacheMap)
        {
            param = item.Value.Param;

            switch (item.Value.ShopBoostType)
            {
                case ShopBoostType.Boost:
                    if (!boostShopDic.ContainsKey(param))
                    {
                        boostShopDic.Add(param, new List<int>());
                    }
                    boostShopDic[param].Add(item.Value.BoostID);
                    break;
                case ShopBoostType.SuperBoost:
                    if (!superBoostShopDic.ContainsKey(param))
                    {
                        superBoostShopDic.Add(param, new List<int>());
                    }
                    superBoostShopDic[param].Add(item.Value.BoostID);
                    break;
                case ShopBoostType.Limit:
                    totalLimitBoostList.Add(item.Key);
                    break;
            }
        }

        // Sorting ascending by probability fixes the order in which GetRandomBoost's subtraction
        // walk visits buckets. This relies on the rebuilt dictionary enumerating in insertion
        // order.
        boostShopDic = boostShopDic.OrderBy(d => d.Key).ToDictionary(d => d.Key, d => d.Value);
        superBoostShopDic = superBoostShopDic.OrderBy(d => d.Key).ToDictionary(d => d.Key, d => d.Value);
    }

    public void GetRandomBoost(ShopBoostType type)
    {
        // Roll in 0.01..1 in hundredths, given that RangeWithMax includes 100.
        float randomBoostRate = ToolMgr.RangeWithMax(1, 100) / 100f;

        float tmpBoostRate = 1f;
        int boostID = 0;

        switch (type)
        {
            case ShopBoostType.Boost:
                // While the tutorial is at its BuyBoost step, the draw is fixed to boost 102.
                if (Singleton<TutorialMgr>.Instance.GetCurType() == TutorialType.BuyBoost)
                {
                    boostID = 102;
                }
                else
                {
                    // Subtracts each probability from 1 in turn; the first bucket whose remainder the
                    // roll exceeds is taken. E.g. keys 0.1, 0.3, 0.6 with roll 0.95: 1−0.1 = 0.9 <
                    // 0.95 picks 0.1. Keys that sum to 1 leave no roll without a bucket.
                    foreach (var item in boostShopDic)
                    {
                        tmpBoostRate -= item.Key;
                        if (randomBoostRate > tmpBoostRate)
                        {
                            tmpBoostRate = item.Key;
                            break;
                        }
                    }
                    // After the walk, tmpBoostRate holds the chosen key, and a boost ID is picked
                    // uniformly from that bucket's list.
                    boostID = boostShopDic[tmpBoostRate][UnityEngine.Random.Range(0, boostShopDic[tmpBoostRate].Count)];
                }
                break;
            case ShopBoostType.SuperBoost:
                // Same bucket walk over the super table; no tutorial override applies here.
                foreach (var item in superBoostShopDic)
                {
                    tmpBoostRate -= item.Key;
                    if (randomBoostRate > tmpBoostRate)
                    {
                        tmpBoostRate = item.Key;
                        break;
                    }
                }
                boostID = superBoostShopDic[tmpBoostRate][UnityEngine.Random.Range(0, superBoostShopDic[tmpBoostRate].Count)];
                break;
        }

        // A type other than Boost or SuperBoost leaves boostID at 0. An ID with no BoostInfo logs
        // an error and grants nothing.
        BoostInfo info = Singleton<BoostMgr>.Instance.GetInfo(boostID);
        if (info != null)
        {
            info.Add(false);
            // ShopBoostType.Boost is labelled the plain Mystery Boost.
            BaseWindowWrapper<RandomTipWindow>.Instance.ShowTip(RandomWindowType.Boost, "You Get:", string.Format(RefLanguage.GetValue("{0}x Income Boost"), info.refBoost.Multiple), info.refBoost.IconStr, "x" + info.refBoost.Multiple, type == ShopBoostType.Boost ? "Mystery Boost" : "Super Mystery Boost");
        }
        else
        {
            Debug.LogError("BoostID:" + boostID + " is Null");
        }
    }

    public void RefreshLimitBoostTime()
    {
        // Counts whole days between the stored date string and today, both at midnight; e.g. a
        // date stored yesterday gives 1 and triggers a reroll.
        int passedDays = DateTime.Now.Date.Subtract(Convert.ToDateTime(LastRefreshBoostTime)).Days;
        if (passedDays >= 1)
        {
            LastRefreshBoostTime = DateTime.Now.Date.ToString();
            RandomLimitBoost();
        }
    }

    /// <summary>
    /// Fills each slot with a random Limit row and redraws while the boost ID matches any slot's
    /// current BoostIndex. That check covers the slot being filled and slots not yet overwritten,
    /// so a slot never gets its own previous boost back. The price comes from the row's Param, and
    /// the sold-out flag resets.
    /// </summary>
    public void RandomLimitBoost()
    {
        int boostID;
        RefShopBoost refShopBoost = null;
        for (int i = 0; i < limitBoostList.Count; i++)
        {
            bool repeated;
            do
            {
                refShopBoost = RefShopBoost.GetRef(totalLimitBoostList[UnityEngine.Random.Range(0, totalLimitBoostList.Count)]);
                boostID = refShopBoost.BoostID;

                repeated = false;
                for (int j = 0; j < limitBoostList.Count; j++)
                {
                    if (boostID == limitBoostList[j].BoostIndex)
                    {
                        repeated = true;
                        break;
                    }
                }
            } while (repeated);

            limitBoostList[i].BoostIndex = boostID;
            limitBoostList[i].Cost = (int)refShopBoost.Param;
            limitBoostList[i].SellOut = false;
        }
    }

    /// <summary>
    /// Finds the slot currently offering the given boost ID, or returns null.
    /// </summary>
    public ShopLimitTimeBoost GetLimitBoost(int index)
    {
        ShopLimitTimeBoost boost = null;
        for (int i = 0; i < limitBoostList.Count; i++)
        {
            if (limitBoostList[i].BoostIndex == index)
            {
                boost = limitBoostList[i];
                break;
            }
        }
        return boost;
    }

    /// <summary>
    /// Returns the stored refresh date plus one day, as seconds since the Unix epoch, with no
    /// time-zone conversion applied.
    /// </summary>
    public long GetRefreshTime()
    {
        TimeSpan ts = Convert.ToDateTime(LastRefreshBoostTime).AddDays(1) - new DateTime(1970, 1, 1);
        return Convert.ToInt64(ts.TotalSeconds);
    }
}
