/*
 * Holds one row of boost config, parsing Index, BoostType as an enum, Multiple, Time and IconStr
 * from a named-column row. Rows are looked up by Index through a static cacheMap that this code
 * does not fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary> 初始加速</summary>
public class RefBoost : RefBase {
    public static Dictionary<int, RefBoost> cacheMap = new Dictionary<int, RefBoost>();

    public int Index;
    public BoostType BoostType;
    /// <summary>倍率 </summary>
    public float Multiple;
    public int Time;
    /// <summary> /// 图标前缀，作用于 A21+Star0；其中0代表永久生效，1代表一次性立刻生效，2代表观看广告后生效。 /// </summary>
    public string IconStr;

    /// <summary>
    /// Index is named as the row's first key column.
    /// </summary>
    public override string GetFirstKeyName() {
        return "Index";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line) {
        base.LoadByLine(_value, _line);

        Index = this.GetInt("Index");
        BoostType = (BoostType)this.GetEnum("BoostType", typeof(BoostType));
        Multiple = this.GetFloat("Multiple");
        Time = this.GetInt("Time");
        IconStr = this.GetString("IconStr");
    }

    public static RefBoost GetRef(int index) {
        RefBoost retObj = null;
        // An unknown index logs an error and returns null, so callers must check the result.
        if (cacheMap.TryGetValue(index, out retObj)) {
            return retObj;
        } else {
            if (retObj == null) Debug.LogError("error RefBoost key:" + index);
            return retObj;
        }
    }
}
