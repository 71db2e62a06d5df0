/*
 * Holds one row of build-time data per FromIndex, with a static lookup by that index through
 * cacheMap. LoadByLine reads each column into typed fields once the base class has taken the row,
 * and GetRef serves later lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefBuildTime : RefBase
{
    public static Dictionary<int, RefBuildTime> cacheMap = new Dictionary<int, RefBuildTime>();
    public int FromIndex;
    public int LockTime;
    public float CostNum;
    public int CostUnits;
    public int NumberOfRvPerHour;
    public int SecondsReducedPerRv;
    public int ToTier;

    public override string GetFirstKeyName()
    {
        return "FromIndex";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        // The base call receives the row's column map, and the Get calls below take only a column
        // name, so it must run before them.
        base.LoadByLine(_value, _line);
        FromIndex = GetInt("FromIndex");
        LockTime = GetInt("LockTime");
        CostNum = GetFloat("CostNum");
        CostUnits = GetInt("CostUntis");
        NumberOfRvPerHour = GetInt("NumberOfRvPerHour");
        SecondsReducedPerRv = GetInt("SecondsReducedPerRv");
        ToTier = GetInt("ToTier");
    }

    public static RefBuildTime GetRef(int fromIndex)
    {
        RefBuildTime refCard = null;
        // On a miss, TryGetValue leaves refCard null, so the else branch always logs the key and
        // returns null; callers must check for null.
        if (cacheMap.TryGetValue(fromIndex, out refCard))
        {
            return refCard;
        }
        else
        {
            if (refCard == null)
            {
                Debug.LogError("error RefBuildTime key:" + fromIndex);
            }

            return refCard;
        }
    }
}
