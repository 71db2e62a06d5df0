/*
 * Holds one SuperCash balance and one CoinInfo per world, keyed by world ID. Init must run first,
 * since it creates SuperCash and fills coinDic from RefWorld.cacheMap. Coin methods check the
 * world key and report failure as false, while SuperCash changes broadcast SuperCashChange once
 * applied.
 */
using System.Collections.Generic;
using UnityEngine;

public class CurrencyMgr : Singleton<CurrencyMgr>
{
    #region SuperCash
    private string SUPER_CASH_KEY = "SuperCash";
    public BigNumber SuperCash;
    #endregion



    public Dictionary<int, CoinInfo> coinDic = new Dictionary<int, CoinInfo>();


    public void Init()
    {
        SuperCash = new BigNumber(SUPER_CASH_KEY, 0d);
        int worldID;
        foreach (RefWorld refWorld in RefWorld.cacheMap.Values)
        {
            worldID = refWorld.WorldID;
            // Dictionary.Add throws on a duplicate key, so calling Init a second time, or two
            // worlds sharing a WorldID, fails here.
            coinDic.Add(worldID,new CoinInfo(worldID));
        }
   
    }

    public void Clear()
    {
    }

    private void InitMsg()
    {
    }

    #region Coin
    /// <summary>
    /// 尝试增加金币量
    /// </summary>
    public bool AddCoin(int worldID,BigNumber value)
    {        
        if(!coinDic.ContainsKey(worldID))
        {
            return false;
        }
        CoinInfo coinInfo = GetCoinInfo(worldID);
        coinInfo.Add(value);
        return true;
    }
    /// <summary>
    /// 尝试减少金币量
    /// 若金币数不够减，返回false
    /// </summary>
    public bool MinusCoin(int worldID,BigNumber value)
    {
        if (!coinDic.ContainsKey(worldID))
        {
            return false;
        }
        CoinInfo coinInfo = GetCoinInfo(worldID);
        // An equal balance passes, so 100 minus 100 leaves 0; only a strictly smaller balance is
        // refused, and nothing changes.
        if (coinInfo.curCoin < value)
        {
            Debug.LogError("World_"+worldID + ": NotMuchCoin!");
            return false;
        }

        coinInfo.Minus(value);
        return true;
    }
    #endregion

    #region SuperCash
    public void AddSuperCash(BigNumber value)
    {
        SuperCash.Add(value);
        Send.SendMsg(SendType.SuperCashChange);
    }
    public void MinusSuperCash(BigNumber value)
    {
        if (SuperCash < value)
        {
            Debug.LogError("Not enough supercash!");         
        }else
        {
            SuperCash.Minus(value);
            Send.SendMsg(SendType.SuperCashChange);
        }
    }
    #endregion

    public CoinInfo GetCoinInfo(int worldID)
    {
        // The indexer throws KeyNotFoundException for an unknown world; AddCoin and MinusCoin
        // check the key before calling here.
        return coinDic[worldID];
    }
}
