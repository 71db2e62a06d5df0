using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prestige row of one area, keyed by Index and found by restart count and area. Row 0 of an area
/// prices its unlock; row n+1 prices restart n+1 and gives its factor and super cash.
/// </summary>
public class RefRespawn : RefBase
{
    public static Dictionary<int, RefRespawn> cacheMap = new Dictionary<int, RefRespawn>();
    /// <summary>
    /// RespawnCount to AreaID to Index; its Count less one is the highest restart count.
    /// </summary>
    public static Dictionary<int, Dictionary<int, int>> dic = new Dictionary<int, Dictionary<int, int>>();
    public int Index;
    public int RespawnCount;
    public int AreaID;
    public float Factor;
    public float CostNum;
    public int CostUnits;
    public int SuperCashGained;

    public override string GetFirstKeyName()
    {
        return "Index";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        Index = GetInt("Index");
        RespawnCount = GetInt("RespawnCount");
        AreaID = GetInt("AreaID");
        Factor = GetFloat("Factor");
        CostNum = GetFloat("CostNum");
        CostUnits = GetInt("CostUnits");
        SuperCashGained = GetInt("SuperCashGained");
        if (!dic.ContainsKey(RespawnCount))
        {
            dic.Add(RespawnCount, new Dictionary<int, int>());
        }
        dic[RespawnCount].Add(AreaID, Index);
    }

    /// <summary>
    /// Null without a log when there is no such row, e.g. the row after the last restart.
    /// </summary>
    public static RefRespawn GetRef(int respawnCount, int areaID)
    {
        Dictionary<int, int> areaDic;
        int index;
        RefRespawn data = null;
        if (dic.TryGetValue(respawnCount, out areaDic) && areaDic.TryGetValue(areaID, out index))
        {
            cacheMap.TryGetValue(index, out data);
        }
        return data;
    }
}
