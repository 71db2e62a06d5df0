using System.Collections.Generic;

/// <summary>
/// Display name of a manager's Name key; a key without a row is its own name.
/// </summary>
public class RefLanguageName : RefBase
{
    public static Dictionary<string, RefLanguageName> cacheMap = new Dictionary<string, RefLanguageName>();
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
        RefLanguageName data;
        return cacheMap.TryGetValue(key, out data) ? data.English : key;
    }
}
