/*
 * Represents one cash-item row keyed by Index. LoadByLine copies the Name, Desc, timing and Cost
 * columns into fields, and GetRef returns the cached entry for an index, or null after logging an
 * error.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefCashItem : RefBase
{
    public static Dictionary<int, RefCashItem> cacheMap = new Dictionary<int, RefCashItem>();
    public int Index;
    public string Name;
    public int RewardTime;
    public string Desc;
    public int ShortTime;
    public int Cost;

    public override string GetFirstKeyName()
    {
        return "Index";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        Index = GetInt("Index");
        Name = GetString("Name");
        RewardTime = GetInt("RewardTime");
        Desc = GetString("Desc");
        ShortTime = GetInt("ShortTime");
        Cost = GetInt("Cost");
    }

    public static RefCashItem GetRef(int index)
    {
        RefCashItem refCard = null;
        // A miss returns null with an error log instead of throwing; for example, GetRef(7) with
        // no entry 7 logs "error RefCashItem key:7".
        if (cacheMap.TryGetValue(index, out refCard))
        {
            return refCard;
        }
        else
        {
            if (refCard == null)
            {
                Debug.LogError("error RefCashItem key:" + index);
            }

            return refCard;
        }
    }

}
