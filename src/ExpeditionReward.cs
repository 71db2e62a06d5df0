/*
 * Holds one saved reward slot of an expedition. The slot's reward row index is loaded from
 * LocalSave under a key built from the expedition ID and slot index. When none is stored, it is
 * drawn at random from the RefExpeditionReward table and written back through the Reward setter.
 * The constructor then looks up the reference row and fills the display strings desc and num, and
 * GetReward pays the reward out through the currency, cash-item or boost managers. Reset stores 0,
 * so the next instance built for the same slot draws a new reward.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExpeditionReward
{
    /// <summary>
    /// Prefix of the save key; expedition 4, slot 2 is stored under ExpeditionReward_4_2.
    /// </summary>
    private string REWARD_KEY = "ExpeditionReward_";

    private int expeditionID;
    public int index;
    private int rarity;
    private int m_reward;
    private bool isGenericReward = false;

    public RefExpeditionReward refReward;

    public string desc = "";
    public string num = "";

    public int Reward
    {
        get
        {
            return m_reward;
        }
        set
        {
            m_reward = value;
            LocalSave.SetInt(REWARD_KEY + expeditionID + "_" + index, value);
        }
    }

    public ExpeditionReward(int _expeditionID, int _index, int _rarity, bool _isGenericReward = false)
    {
        expeditionID = _expeditionID;
        index = _index;
        rarity = _rarity;
        isGenericReward = _isGenericReward;

        // Reads into the backing field directly so loading does not write the same value back; 0
        // marks a slot with no reward drawn yet.
        m_reward = LocalSave.GetInt(REWARD_KEY + expeditionID + "_" + index, 0);

        if (Reward == 0)
        {
            RandomReward();
        }

        refReward = RefExpeditionReward.GetRef(Reward);

        int timeNum = 0;
        string timeUnit = "";
        int time = 0;

        if (refReward != null)
        {
            switch (refReward.ExpeditionRewardType)
            {
                case ExpeditionRewardType.SuperCash:
                    desc = RefLanguage.GetValue("Up to 20");
                    break;
                case ExpeditionRewardType.Cash:
                    time = Singleton<CashItemMgr>.Instance.GetCashInfo(refReward.RewardNum).refCashItem.RewardTime;
                    // Splits the reward time in seconds into a number and a unit, which desc joins
                    // into one string.
                    ToolMgr.TimeFormat(time, out timeNum, out timeUnit, true);
                    desc = timeNum + timeUnit;
                    break;
                case ExpeditionRewardType.Boost:
                    BoostInfo boostInfo = Singleton<BoostMgr>.Instance.GetInfo(refReward.RewardNum);
                    time = boostInfo.refBoost.Time;
                    ToolMgr.TimeFormat(time, out timeNum, out timeUnit, true);
                    desc = timeNum + timeUnit;
                    num = "x" + boostInfo.refBoost.Multiple;
                    break;
                case ExpeditionRewardType.Chest:
                    break;
            }
        }
    }

    public void RandomReward()
    {
        // Non-generic slots draw from weights 1 to rarity minus 1, generic ones from rarity minus
        // 1 to rarity, both floored at 1: rarity 3 gives 1..2 or 2..3, and rarity 1 gives weight 1
        // either way.
        int selectWeight = isGenericReward ? rarity : Mathf.Clamp(rarity - 1, 1, rarity);
        int minWeight = isGenericReward ? Mathf.Clamp(rarity - 1, 1, rarity) : 1;

        List<int> rewardList = RefExpeditionReward.cacheMap
            .Where(item => item.Value.Weight <= selectWeight && item.Value.Weight >= minWeight)
            .Select(item => item.Value.Index)
            .ToList();

        // Picks uniformly among the matching rows; the Reward setter saves the choice at once.
        int rand = Random.Range(0, rewardList.Count);
        Reward = rewardList[rand];
    }

    public void Reset()
    {
        Reward = 0;
    }

    public void GetReward()
    {
        switch (refReward.ExpeditionRewardType)
        {
            case ExpeditionRewardType.SuperCash:
                // The 10 and 20 bounds pair with the Up to 20 text that the constructor puts in
                // desc for this type.
                int superCash = ToolMgr.RangeWithMax(10, 20);
                Singleton<CurrencyMgr>.Instance.AddSuperCash(new BigNumber(superCash));
                SingletonMonoBehavior<TipCtrl>.Instance.SaveTip("You Get:", "+" + superCash, "Icon_gold03", "");
                break;
            case ExpeditionRewardType.Cash:
                Singleton<CashItemMgr>.Instance.GetCashInfo(refReward.RewardNum).Add();
                break;
            case ExpeditionRewardType.Boost:
                Singleton<BoostMgr>.Instance.AddBoost(refReward.RewardNum);
                break;
            case ExpeditionRewardType.Chest:
                break;
        }
    }
}
