using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shop boost row keyed by Index. Param is the draw probability of a Boost or SuperBoost row and the
/// super cash price of a Limit row.
/// </summary>
public class RefShopBoost : RefBase
{
    public static Dictionary<int, RefShopBoost> cacheMap = new Dictionary<int, RefShopBoost>();
    public int Index;
    public ShopBoostType ShopBoostType;
    public float Param;
    public int BoostID;

    public override string GetFirstKeyName()
    {
        return "Index";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        Index = GetInt("Index");
        ShopBoostType = (ShopBoostType)GetEnum("ShopBoostType", typeof(ShopBoostType));
        Param = GetFloat("Param");
        BoostID = GetInt("BoostID");
    }

    /// <summary>
    /// Logs an error and returns null for an unknown Index.
    /// </summary>
    public static RefShopBoost GetRef(int index)
    {
        RefShopBoost data = null;
        if (!cacheMap.TryGetValue(index, out data))
        {
            Debug.LogError("error RefShopBoost key:" + index);
        }
        return data;
    }
}
