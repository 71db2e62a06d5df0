/*
 * A row of the super cash table, keyed by PrestigeLevel, giving reward amounts for transport,
 * lessor and store. LoadByLine reads the columns by name. GetRef needs an exact level key and
 * otherwise logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefSuperCash : RefBase
{
    static public Dictionary<int, RefSuperCash> cacheMap = new Dictionary<int, RefSuperCash>();

    public int PrestigeLevel;
    public int TransportReward;
    public int LessorReward;
    public int StoreReward;
    public override string GetFirstKeyName()
    {
        return "PrestigeLevel";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        PrestigeLevel = GetInt("PrestigeLevel");
        TransportReward = GetInt("TransportReward");
        LessorReward = GetInt("LessorReward");
        StoreReward = GetInt("StoreReward");
    }

    public static RefSuperCash GetRef(int level)
    {
        RefSuperCash data = null;
        if (cacheMap.TryGetValue(level, out data))
        {
            return data;
        }
        if (data == null)
        {
            Debug.LogError("error RefSuperCash key:" + level);
        }
        return data;
    }
}
