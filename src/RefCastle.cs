/*
 * Describes castle upgrade levels, one row per Index, and builds two static side indexes as rows
 * load: dic maps CastleID to a Level-to-Index table, and bigUpdateDic lists the levels flagged
 * BigUpdate for each castle. GetRefWithID resolves a castle and level through dic and then fetches
 * the row from cacheMap with GetRef, so both must hold the same Index values for the lookup to
 * succeed.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefCastle : RefBase
{
    public static Dictionary<int, RefCastle> cacheMap = new Dictionary<int, RefCastle>();
    public static Dictionary<int, Dictionary<int, int>> dic = new Dictionary<int, Dictionary<int, int>>();
    public static Dictionary<int, List<int>> bigUpdateDic = new Dictionary<int, List<int>>();
    public int Index; // Index
    public int CastleID; // 城堡ID
    public int Level;//等级
    public float CostNum; //升级花费的货币数量
    public int CostUnits;  //升级花费的货币单位
    public int NumOfSoldier;  //Number of soldiers can be hired from one castle
    public float GainNum;    // 每秒增加的货币数量
    public int GainUnits; // 每秒增加的货币单位
    public float PowerNum; //  出战战力
    public int PowerUnits; // 出站战力单位
    public int Speed;//加速秒数
    public int BigUpdate; //城池大规模更新标记

    public override string GetFirstKeyName()
    {
        return "Index";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        Index = GetInt("Index");
        CastleID = GetInt("CastleID");
        Level = GetInt("Level");

        CostNum = GetFloat("CostNum");
        CostUnits = GetInt("CostUnits");
        NumOfSoldier = GetInt("NumOfSoldier");
        GainNum = GetFloat("GainNum");
        GainUnits = GetInt("GainUnits");
        PowerNum = GetFloat("PowerNum");
        PowerUnits = GetInt("PowerUnits");
        Speed = GetInt("Speed");
        BigUpdate = GetInt("BigUpdate");

        // The inner table is created on a castle's first row, so rows of one castle need not be
        // adjacent; a second row with the same CastleID and Level makes the Add below throw
        // ArgumentException.
        if (!dic.ContainsKey(CastleID))
        {
            dic.Add(CastleID, new Dictionary<int, int>());
        }
        
        //字典套字典, <城堡ID, <等级，Index>> 
        dic[CastleID].Add(Level, Index);

        // Only rows with BigUpdate exactly 1 count, and their levels are appended in load order
        // without sorting or duplicate checks.
        if (BigUpdate == 1)
        {
            if (!bigUpdateDic.ContainsKey(CastleID))
            {
                bigUpdateDic.Add(CastleID, new List<int>());
            }

            bigUpdateDic[CastleID].Add(Level);
        }
    }

    public static RefCastle GetRef(int index)
    {
        RefCastle refCard = null;
        if (cacheMap.TryGetValue(index, out refCard))
        {
            return refCard;
        }
        else
        {
            if (refCard == null)
            {
                Debug.LogError("error RefCastle key:" + index);
            }

            return refCard;
        }
    }

    public static RefCastle GetRefWithID(int castleID, int level)
    {
        RefCastle refCard = null;
       
        Dictionary<int, int> levelToIndex;
        // For example, a row with CastleID 3, Level 5 and Index 42 gives dic[3][5] = 42, so
        // GetRefWithID(3, 5) calls GetRef(42); an unknown castle or level returns null without
        // logging, and only a missing Index logs.
        if (dic.TryGetValue(castleID, out levelToIndex))
        {
            if (levelToIndex.ContainsKey(level))
            {
                refCard = GetRef(levelToIndex[level]);
            }
        }

        return refCard;
    }
}
