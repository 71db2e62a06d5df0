using System.Collections.Generic;

/// <summary>
/// Daily sign-in row keyed by Day (1 is the first day); the day's reward is SuperCash.
/// </summary>
public class RefSign : RefBase
{
    public static Dictionary<int, RefSign> cacheMap = new Dictionary<int, RefSign>();
    public int Day;
    public int SuperCash;

    public override string GetFirstKeyName()
    {
        return "Day";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        Day = GetInt("Day");
        SuperCash = GetInt("SuperCash");
    }
}
