/*
 * A row of the expedition reward table: the reward type, the amount and a weight. LoadByLine reads
 * each column by name. GetFirstKeyName names Index as the key column, and GetRef looks rows up in
 * the static cacheMap by that int.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefExpeditionReward : RefBase
{
    static public Dictionary<int, RefExpeditionReward> cacheMap = new Dictionary<int, RefExpeditionReward>();
    public int Index;
    public ExpeditionRewardType ExpeditionRewardType;
    public int RewardNum;
    public int Weight;

    public override string GetFirstKeyName()
    {
        return "Index";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        Index = GetInt("Index");
        ExpeditionRewardType = (ExpeditionRewardType)GetEnum("ExpeditionRewardType", typeof(ExpeditionRewardType));
        RewardNum = GetInt("RewardNum");
        Weight = GetInt("Weight");
    }

    /// <summary>
    /// Looks up by Index.
    /// </summary>
    public static RefExpeditionReward GetRef(int index)
    {
        RefExpeditionReward data = null;
        // A missing key logs an error and returns null. The data == null check below is always
        // true when it is reached.
        if (cacheMap.TryGetValue(index, out data))
        {
            return data;
        }
        if (data == null)
        {
            Debug.LogError("error RefExpeditionReward key:" + index);
        }
        return data;
    }
}
