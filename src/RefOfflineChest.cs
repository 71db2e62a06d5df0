/*
 * A row of the offline chest table, keyed by IdleTime, giving a chest number and an added chance.
 * GetRef needs an exact IdleTime key. Any other value logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefOfflineChest : RefBase
{
    static public Dictionary<int, RefOfflineChest> cacheMap = new Dictionary<int, RefOfflineChest>();

    public int IdleTime;
    public int ChestNumber;
    public int ChanceAdd;

    public override string GetFirstKeyName()
    {
        return "IdleTime";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        IdleTime = GetInt("IdleTime");
        ChestNumber = GetInt("ChestNumber");
        ChanceAdd = GetInt("ChanceAdd");
    }

    public static RefOfflineChest GetRef(int idleTime)
    {
        RefOfflineChest data = null;
        if (cacheMap.TryGetValue(idleTime, out data))
        {
            return data;
        }
        if (data == null)
        {
            Debug.LogError("error RefOfflineChest key:" + idleTime);
        }
        return data;
    }
}
