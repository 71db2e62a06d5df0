/*
 * Represents one saved expedition slot, with rarity and duration stored under the slot's index.
 * SetData turns a rarity into a RefExpedition row, a duration and a list of rewards. Rarity 0
 * marks an empty slot that waits for the manager to roll one. GetReward pays every reward and then
 * empties the slot through Reset.
 */
using System.Collections.Generic;
using UnityEngine;
public class ExpeditionInfo
{
    public int index;
    public string name;
    string EXPEDITION_RARITY_KEY = "ExpeditionRarity_";
    private int m_rarity;
    public int Rarity { get => m_rarity; set { m_rarity = value; LocalSave.SetInt(EXPEDITION_RARITY_KEY + index, m_rarity); } }
    string EXPEDITION_TIME_KEY = "ExpeditionTime_";
    private long m_time;
    public long Time { get => m_time; set { m_time = value; LocalSave.SetString(EXPEDITION_TIME_KEY + index, value.ToString()); } }
    public RefExpedition refExpedition;
    public List<ExpeditionReward> rewardList = new List<ExpeditionReward>();
    public ExpeditionInfo(int _index)
    {
        index = _index;
        m_rarity = LocalSave.GetInt(EXPEDITION_RARITY_KEY + index, 0);
        m_time = long.Parse(LocalSave.GetString(EXPEDITION_TIME_KEY + index, "0"));
    }

    /// <summary>
    /// Rarity 0 leaves the slot empty. A rarity with no RefExpedition row asks the manager to
    /// reroll, then turns rerolling back on. Otherwise a zero duration is drawn as 21600 seconds
    /// per rarity plus an offset of -30 to 30 whole minutes, so rarity 2 gives 43200 ± up to 1800.
    /// A saved nonzero duration is kept. Rewards are appended to rewardList without clearing it.
    /// </summary>
    public void SetData(int _rarity)
    {
        if (_rarity == 0) return;
        Rarity = _rarity;
        refExpedition = RefExpedition.GetRef(Rarity);

        if (refExpedition == null)
        {
            ExpeditionMgr.Instance.RandomExpedition();
            ExpeditionMgr.Instance.CanRandom = true;
        }
        else
        {
            if (Time == 0)
            {
                int ranSecond = ToolMgr.RangeWithMax(-30, 30) * 60;
                Time = 21600 * Rarity;
                Time += ranSecond;
            }

            int count = refExpedition.GenericRewards + refExpedition.HiddenRewards;
            for (int i = 0; i < count; i++)
            {
                // Reward indices start at 1, and only the first reward gets true as the last
                // argument.
                rewardList.Add(new ExpeditionReward(index, (i + 1), Rarity, i == 0));
            }
        }
    }

    public void GetReward()
    {
        for (int i = 0; i < rewardList.Count; i++)
        {
            rewardList[i].GetReward();
        }
        Reset();
    }

    public void Reset()
    {
        Rarity = 0;
        Time = 0;
        for (int i = 0; i < rewardList.Count; i++)
        {
            rewardList[i].Reset();
        }
        rewardList.Clear();
    }
    public void Select()
    {
        Singleton<ExpeditionMgr>.Instance.SetTime(index);
    }

    public ExpeditionReward GetRewardInfo(int index)
    {
        ExpeditionReward info = null;
        for (int i = 0; i < rewardList.Count; i++)
        {
            if (rewardList[i].index == index)
            {
                info = rewardList[i];
                break;
            }
        }
        return info;
    }
    /// <summary>
    /// The defaults hold until the reward at that index is read. Chest and unknown types keep the
    /// default icon, and Boost takes the icon of the boost named by RewardNum.
    /// </summary>
    public void GetRewardInfo(int index, out string strIcon, out string desc, out string num)
    {
        strIcon = "Icon_gold03";
        desc = "";
        num = "?";
        var info = GetRewardInfo(index);
        desc = info.desc;
        num = info.num;
        switch (info.refReward.ExpeditionRewardType)
        {
            case ExpeditionRewardType.SuperCash:
                strIcon = "Icon_gold03";
                break;
            case ExpeditionRewardType.Cash:
                strIcon = "Icon_gold02";
                break;
            case ExpeditionRewardType.Boost:
                strIcon = BoostMgr.Instance.GetInfo(info.refReward.RewardNum).refBoost.IconStr;
                break;
            case ExpeditionRewardType.Chest:
                break;
            default:
                break;
        }
    }
}
