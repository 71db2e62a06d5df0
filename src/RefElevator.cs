/*
 * Defines elevator upgrade rows keyed by Level, each pairing a float value with an integer units
 * column for capacity, cost and loading speed. LoadByLine fills these fields and records each
 * level flagged BigUpdate in bigUpdateList, and GetRef returns the row for a level, or null with
 * an error log.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefElevator : RefBase
{
    public static Dictionary<int, RefElevator> cacheMap = new Dictionary<int, RefElevator>();
    /// <summary>
    /// Levels whose BigUpdate is 1, in the order rows were loaded; nothing here sorts them or skips
    /// repeats.
    /// </summary>
    public static List<int> bigUpdateList = new List<int>();
    public int Level;   //电梯等级
    public float CapacityNum;   //电梯的容纳人数(可搭载的军队数量)
    public int CapacityUnits;
    public float CostNum; //升级花费的货币数量
    public int CostUnits;  // 升级花费的货币单位
    public float LoadingSpeedNum;   //电梯搭载的速度(人/s)
    public int LoadingSpeedUnits;   //电梯搭载的速度单位
    public float Speed; // 电梯的移动速度(m/s)
    public int BigUpdate; //电梯大规模更新(几级为一个大版本)

    public override string GetFirstKeyName()
    {
        return "Level";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        Level = GetInt("Level");
        CapacityNum = GetFloat("CapacityNum");
        CapacityUnits = GetInt("CapacityUnits");
        CostNum = GetFloat("CostNum");
        CostUnits = GetInt("CostUnits");
        LoadingSpeedNum = GetFloat("LoadingSpeedNum");
        LoadingSpeedUnits = GetInt("LoadingSpeedUnits");
        Speed = GetFloat("Speed");
        BigUpdate = GetInt("BigUpdate");

        if (BigUpdate == 1)
        {
            bigUpdateList.Add(Level);
        }
    }

    public static RefElevator GetRef(int level)
    {
        RefElevator refCard = null;
        // A missing level is logged and returns null rather than throwing.
        if (cacheMap.TryGetValue(level, out refCard))
        {
            return refCard;
        }
        else
        {
            if (refCard == null)
            {
                Debug.LogError("error RefElevator key:" + level);
            }

            return refCard;
        }
    }
}
