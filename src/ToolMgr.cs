using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers: colours, sprites, time labels and random numbers.
/// </summary>
public class ToolMgr : Singleton<ToolMgr>
{
    static int[] unitSeconds = { 86400, 3600, 60, 1 };
    static string[] shortUnits = { "d", "h", "min", "s" };
    static string[] longUnits = { " Day", " Hour", " Minute", " Second" };

    /// <summary>
    /// Colour from hex digits without "#": RRGGBB, or RRGGBBAA.
    /// </summary>
    public static Color HtmlToColor(string hex)
    {
        uint v = Convert.ToUInt32(hex, 16);
        if (hex.Length == 6)
            v = v << 8 | 0xFF;
        return new Color((v >> 24) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
    }

    /// <summary>
    /// Shows the sprite of that name from the atlas folder in Resources.
    /// </summary>
    public static void SetSprite(Image img, string sprite, string atlas = "UI", bool nativeSize = false)
    {
        img.sprite = Resources.Load<Sprite>(atlas + "/" + sprite);
        if (nativeSize)
            img.SetNativeSize();
    }

    /// <summary>
    /// Splits seconds into a whole count of the largest unit that fits (day, hour, minute, second)
    /// and its label: a word, such as " Hours", when longUnit is set, else a letter, such as "h".
    /// </summary>
    public static void TimeFormat(int seconds, out int num, out string unit, bool longUnit = false)
    {
        int i = 0;
        while (i < unitSeconds.Length - 1 && seconds < unitSeconds[i])
            i++;
        num = seconds / unitSeconds[i];
        unit = longUnit ? longUnits[i] + (num == 1 ? "" : "s") : shortUnits[i];
    }

    public static string GetTimeFormatDesc(int seconds, bool longUnit)
    {
        int num;
        string unit;
        TimeFormat(seconds, out num, out unit, longUnit);
        return num + unit;
    }

    /// <summary>
    /// Random int from min up to but not including max.
    /// </summary>
    public static int Range(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// Random int from min to max, both included.
    /// </summary>
    public static int RangeWithMax(int min, int max)
    {
        return UnityEngine.Random.Range(min, max + 1);
    }

    /// <summary>
    /// The value moved by a random amount of up to 10% either way.
    /// </summary>
    public BigNumber RandomOffset(BigNumber value)
    {
        return value * (RangeWithMax(90, 110) / 100f);
    }
}
