using System;
using System.Globalization;

/// <summary>
/// Idle-game number. Tables give it as Num x 1000^Units (unit 1 is K, 2 M, 3 B, 4 T, then aa, ab,
/// ...). With a save key it starts from the value saved there, or the default, and saves itself on
/// every change. Operators return new numbers without a key; dividing by zero gives 0.
/// </summary>
public class BigNumber
{
    private string saveKey;
    private double value;

    public BigNumber()
    {
    }

    public BigNumber(double _value)
    {
        value = _value;
    }

    public BigNumber(BigNumber other)
    {
        value = other.value;
    }

    public BigNumber(string _saveKey, double defaultValue)
    {
        saveKey = _saveKey;
        value = defaultValue;
        if (saveKey != null)
        {
            string saved = LocalSave.GetString(saveKey, "");
            if (saved != "")
            {
                value = double.Parse(saved, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// The whole value, not only the mantissa.
    /// </summary>
    public double Number => value;

    public double ToDouble()
    {
        return value;
    }

    public void SetNumber(double _value)
    {
        value = _value;
        if (saveKey != null)
        {
            LocalSave.SetString(saveKey, value.ToString("R", CultureInfo.InvariantCulture));
        }
    }

    public void SetNumber(BigNumber other)
    {
        SetNumber(other.value);
    }

    /// <summary>
    /// The tables' form. The float goes through decimal so 1.15 stays 1.15 and not 1.1499999.
    /// </summary>
    public void SetNumber(float num, int units)
    {
        SetNumber((double)(decimal)num * Math.Pow(1000, units));
    }

    public void Add(BigNumber other)
    {
        SetNumber(value + other.value);
    }

    public void Minus(BigNumber other)
    {
        SetNumber(value - other.value);
    }

    public void Times(float factor)
    {
        SetNumber(value * factor);
    }

    public void ResetBigNum()
    {
        SetNumber(0);
    }

    /// <summary>
    /// Three significant digits and the unit, rounded: 1234 is "1.23K", 12345 "12.3K", 999999 "1M",
    /// 5 "5", 0.5 "0.5".
    /// </summary>
    public string To3LengthString()
    {
        double abs = Math.Abs(value);
        int unit = 0;
        while (abs >= 1000)
        {
            abs /= 1000;
            unit++;
        }
        abs = Math.Round(abs, abs >= 100 ? 0 : abs >= 10 ? 1 : 2, MidpointRounding.AwayFromZero);
        if (abs >= 1000)
        {
            abs = 1;
            unit++;
        }
        return (value < 0 ? "-" : "") + abs.ToString("0.##", CultureInfo.InvariantCulture) + UnitName(unit);
    }

    private static string UnitName(int unit)
    {
        if (unit < 5)
        {
            return new[] { "", "K", "M", "B", "T" }[unit];
        }
        unit -= 5;
        return "" + (char)('a' + unit / 26) + (char)('a' + unit % 26);
    }

    private static double Divide(double a, double b)
    {
        return b == 0 ? 0 : a / b;
    }

    public static BigNumber operator +(BigNumber a, BigNumber b) => new BigNumber(a.value + b.value);
    public static BigNumber operator +(BigNumber a, double b) => new BigNumber(a.value + b);
    public static BigNumber operator -(BigNumber a, BigNumber b) => new BigNumber(a.value - b.value);
    public static BigNumber operator *(BigNumber a, double b) => new BigNumber(a.value * b);
    public static BigNumber operator /(BigNumber a, BigNumber b) => new BigNumber(Divide(a.value, b.value));
    public static BigNumber operator /(BigNumber a, double b) => new BigNumber(Divide(a.value, b));
    public static bool operator >(BigNumber a, BigNumber b) => a.value > b.value;
    public static bool operator <(BigNumber a, BigNumber b) => a.value < b.value;
    public static bool operator >=(BigNumber a, BigNumber b) => a.value >= b.value;
    public static bool operator <=(BigNumber a, BigNumber b) => a.value <= b.value;
    public static bool operator >(BigNumber a, double b) => a.value > b;
    public static bool operator <(BigNumber a, double b) => a.value < b;
    public static bool operator >=(BigNumber a, double b) => a.value >= b;
    public static bool operator <=(BigNumber a, double b) => a.value <= b;
}
