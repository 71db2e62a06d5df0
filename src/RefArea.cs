/*
 * Holds one row of area config, filled by LoadByLine from a column-name-to-value map. Rows are
 * looked up by AreaID in a static cacheMap that this code reads but does not fill.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> 章节 </summary>
public class RefArea : RefBase {
    public static Dictionary<int, RefArea> cacheMap = new Dictionary<int, RefArea>();

    /// <summary> 章节id </summary>
    public int AreaID;
    /// <summary> 名称 </summary>
    public string AreaName;
    /// <summary> 属于的世界id </summary>
    public int WorldID;
    /// <summary> 难度系数 </summary>
    public float Difficulty;
    /// <summary> 时间差 </summary>
    public float TimeDiff;

    /// <summary>
    /// AreaID is named as the row's first key column.
    /// </summary>
    public override string GetFirstKeyName() {
        return "AreaID";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line) {
        base.LoadByLine(_value, _line);

        AreaID = this.GetInt("AreaID");
        AreaName = this.GetString("AreaName");
        WorldID = this.GetInt("WorldID");
        Difficulty = this.GetFloat("Difficulty");
        TimeDiff = this.GetFloat("TimeDiff");
    }

    public static RefArea GetRef(int areaID) {
        RefArea retObj = null;
        // A missing id logs an error and returns null, since retObj is still null in this branch.
        if (cacheMap.TryGetValue(areaID, out retObj)) {
            return retObj;
        } else {
            if (retObj == null) Debug.LogError("error RefArea key:" + areaID);
            return retObj;
        }
    }
}
