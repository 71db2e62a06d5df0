/*
 * Tracks how many of one cash item are in the backpack, saved per item index, and turns used items
 * into coin for the current world.
 */
using UnityEngine;

public class CashItemInfo
{
    public int index;
    string CASH_BACKPACK_KEY = "CashBackpack_";
    private int m_cashBackpack;
    public int CashBackpack
    {
        get
        {
            return m_cashBackpack;
        }
        set
        {
            // Every change is saved at once and CashBackpackChange is broadcast.
            m_cashBackpack = value;
            LocalSave.SetInt(CASH_BACKPACK_KEY + index, value);
            Send.SendMsg(SendType.CashBackpackChange);
        }
    }
    public RefCashItem refCashItem;

    public CashItemInfo(RefCashItem _refCashItem)
    {
        refCashItem = _refCashItem;
        index = refCashItem.Index;
        m_cashBackpack = LocalSave.GetInt(CASH_BACKPACK_KEY + index, 0);
    }

    public void Use(int count = 1)
    {
        // Asking for more than is held logs an error and changes nothing.
        if (CashBackpack < count)
        {
            Debug.LogError("Not much cash_" + index);
            return;
        }
        CashBackpack -= count;

        // Each item pays base income times RewardTime: with a RewardTime of 3600 one item pays
        // 3600 times the base income, and the total is multiplied by count.
        CurrencyMgr.Instance.GetCoinInfo(WorldMgr.Instance.CurWorldID).Add(GetIncome() * count);
        TipCtrl.Instance.SaveTip("You Use:", GetDesc(), "Icon_gold02", "");
    }

    public void Add()
    {
        CashBackpack++;
        TipCtrl.Instance.SaveTip("You Get:", GetDesc(), "Icon_gold02", "");
    }

    public BigNumber GetIncome()
    {
        BigNumber result = new BigNumber();
        result.SetNumber(CashItemMgr.Instance.GetBaseIncome() * GetTime());
        return result;
    }

    public string GetDesc()
    {
        return string.Format(RefLanguage.GetValue(refCashItem.Desc), refCashItem.ShortTime);
    }

    long GetTime()
    {
        return refCashItem.RewardTime;
    }
}
