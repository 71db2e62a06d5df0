using System.Collections.Generic;

/// <summary>
/// English text of a key; a key without a row is its own text.
/// </summary>
public class RefLanguage : RefBase
{
    public static Dictionary<string, RefLanguage> cacheMap = new Dictionary<string, RefLanguage>();
    public string Key;
    public string English;

    public override string GetFirstKeyName()
    {
        return "Key";
    }

    public override void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        base.LoadByLine(_value, _line);
        Key = GetString("Key");
        English = GetString("English");
    }

    public static string GetValue(string key)
    {
        RefLanguage data;
        return cacheMap.TryGetValue(key, out data) ? data.English : key;
    }
}
