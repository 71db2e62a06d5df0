/*
 * Grants shop gifts: a boost with ID 100, a random amount of super cash, or, for the Random type,
 * one of cash, super cash or boost picked by chance. A tip window is shown for every reward except
 * the direct Boost gift.
 */
using UnityEngine;

public class ShopGiftMgr : Singleton<ShopGiftMgr>
{
    int boostID = 100;
    int incomeTime = 300;
    int minSuperCash = 1, maxSuperCash = 15;

    #region 核心游戏方法

    public void Init() {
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

    public BoostInfo GetBoostInfo()
    {
        return Singleton<BoostMgr>.Instance.GetInfo(boostID);
    }

    /// <summary>
    /// 领取商店礼包
    /// </summary>
    /// <param name="type"></param>
    public void GetRewardGift(ShopGiftType type) {
        switch (type)
        {
            case ShopGiftType.Boost:
                var tBoost = GetBoostInfo();
                // If no boost exists for boostID, the gift is skipped silently.
                if(tBoost != null)
                {
                    tBoost.Add();
                }
                break;
            case ShopGiftType.SuperCash:
                GetSuperCashReward(RandomWindowType.SuperCash);
                break;
            case ShopGiftType.Random:
                // The inner switch handles 1, 2 and 3, and any other value grants nothing; every
                // branch passes RandomWindowType.Total to the tip window.
                int rType = ToolMgr.RangeWithMax(1, 3);
                RandomWindowType tipType = RandomWindowType.Total;
                switch (rType)
                {
                    case 1:
                        GetCashReward(tipType);
                        break;
                    case 2:
                        GetSuperCashReward(tipType);
                        break;
                    case 3:
                        GetBoostReward(tipType);
                        break;
                }
                break;
        }
    }

    void GetCashReward(RandomWindowType tipType) {
        // Cash is the per-second base income times incomeTime (300): a base income of 5 gives
        // 1500, credited to the current world.
        BigNumber num = Singleton<CashItemMgr>.Instance.GetBaseIncome() *incomeTime;
        Singleton<CurrencyMgr>.Instance.AddCoin(Singleton<WorldMgr>.Instance.CurWorldID, num);
        BaseWindowWrapper<RandomTipWindow>.Instance.ShowTip(tipType, "You Get:", "+"+num.To3LengthString(), "Icon_gold02", "", "Mystery Boost");
    }

    void GetSuperCashReward(RandomWindowType tipType)
    {
        // The amount is drawn from minSuperCash 1 to maxSuperCash 15 and shown as a plain integer.
        int num = ToolMgr.RangeWithMax(minSuperCash, maxSuperCash);
        Singleton<CurrencyMgr>.Instance.AddSuperCash(new BigNumber(num));
        BaseWindowWrapper<RandomTipWindow>.Instance.ShowTip(tipType, "You Get:", "+" + num, "Icon_gold03", "", "Mystery Boost");
    }

    public void GetBoostReward(RandomWindowType tipType)
    {
        var tBoost = GetBoostInfo();
        if (tBoost != null)
        {
            tBoost.Add(false);
            // The tip text fills the localized format string with the boost's Multiple; the icon
            // and caption also come from refBoost.
            BaseWindowWrapper<RandomTipWindow>.Instance.ShowTip(tipType, "You Get:", string.Format(RefLanguage.GetValue("{0}x Income Boost"), tBoost.refBoost.Multiple), tBoost.refBoost.IconStr, "x" + tBoost.refBoost.Multiple, "Mystery Boost");
        }
    }
}
