/*
 * Holds expedition tiers keyed by Rarity, each with a display name, a color string, reward entries
 * and a probability. LoadByLine copies one row's columns into the fields, and GetRef looks a
 * rarity up in cacheMap.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefExpedition : RefBase
{
    public static Dictionary<int, RefExpedition> cacheMap = new Dictionary<int, RefExpedition>();
    public int Rarity;
    public string ExpeditionName;
    public string ColorStr;    // 颜色字符串
    public int GenericRewards; // 1级通用奖项
    public int HiddenRewards;  // 1级隐藏奖项
    public float Probability; // 概率

    public override string GetFirstKeyName()
    {
        return "Rarity";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        Rarity = GetInt("Rarity");
        ExpeditionName = GetString("ExpeditionName");
        ColorStr = GetString("ColorStr");
        GenericRewards = GetInt("GenericRewards");
        HiddenRewards = GetInt("HiddenRewards");
        Probability = GetFloat("Probability");
    }

    public static RefExpedition GetRef(int rarity)
    {
        RefExpedition refCard = null;
        // If the rarity is absent, TryGetValue sets refCard to null, so the method logs the key
        // and returns null instead of throwing.
        if (cacheMap.TryGetValue(rarity, out refCard))
        {
            return refCard;
        }
        else
        {
            if (refCard == null)
            {
                Debug.LogError("error RefExpedition key:" + rarity);
            }

            return refCard;
        }
    }
}
