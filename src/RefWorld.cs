/*
 * A row of the world table, keyed by WorldID, with a world name and a coin key string. GetRef
 * looks up cacheMap and logs an error, returning null, for an unknown ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefWorld : RefBase
{
    static public Dictionary<int, RefWorld> cacheMap = new Dictionary<int, RefWorld>();

    public int WorldID;
    public string WorldName;
    public string CoinKey;

    public override string GetFirstKeyName()
    {
        return "WorldID";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        WorldID = GetInt("WorldID");
        WorldName = GetString("WorldName");
        CoinKey = GetString("CoinKey");
    }

    public static RefWorld GetRef(int worldID)
    {
        RefWorld data = null;
        if (cacheMap.TryGetValue(worldID, out data))
        {
            return data;
        }
        if (data == null)
        {
            Debug.LogError("error RefWorld key:" + worldID);
        }
        return data;
    }
}
