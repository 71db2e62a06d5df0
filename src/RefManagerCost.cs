/*
 * A row of the manager cost table, keyed by BuyCount. Each row holds an amount and a unit code for
 * store, lessor and transport. GetRef clamps too-large keys to the table size before looking them
 * up in the static cacheMap.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefManagerCost : RefBase
{
    static public Dictionary<int, RefManagerCost> cacheMap = new Dictionary<int, RefManagerCost>();

    public int BuyCount;
    public float StoreNum;
    public int StoreUnits;
    public float LessorNum;
    public int LessorUnits;
    public float TransportNum;
    public int TransportUnits;

    public override string GetFirstKeyName()
    {
        return "BuyCount";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        BuyCount = GetInt("BuyCount");
        StoreNum = GetFloat("StoreNum");
        StoreUnits = GetInt("StoreUnits");
        LessorNum = GetFloat("LessorNum");
        LessorUnits = GetInt("LessorUnits");
        TransportNum = GetFloat("TransportNum");
        TransportUnits = GetInt("TransportUnits");
    }

    public static RefManagerCost GetRef(int index)
    {

        // Example: with 10 rows, index 15 becomes 10. This gives the last row only when the
        // BuyCount keys run from 1 to Count. Zero or negative keys are not clamped; they log an
        // error and return null.
        if (index > cacheMap.Count)
            index = cacheMap.Count;

        RefManagerCost data = null;
        if (cacheMap.TryGetValue(index, out data))
        {
            return data;
        }
        if (data == null)
        {
            Debug.LogError("error RefManagerCost key:" + index);
        }
        return data;
    }
}
