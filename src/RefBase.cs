using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One row of a data table. Each table is the tab-separated text asset Data/&lt;class name&gt;, with a
/// header row of column names; LoadAll puts every row into its class's static cacheMap under the
/// cell of the GetFirstKeyName column.
/// </summary>
public class RefBase
{
    private Dictionary<string, string> m_value;

    public virtual string GetFirstKeyName()
    {
        return "";
    }

    public virtual void LoadByLine(Dictionary<string, string> _value, int _line)
    {
        m_value = _value;
    }

    /// <summary>
    /// Loads every table: each class deriving from RefBase.
    /// </summary>
    public static void LoadAll()
    {
        foreach (Type type in typeof(RefBase).Assembly.GetTypes())
        {
            if (type.IsSubclassOf(typeof(RefBase)))
            {
                Load(type);
            }
        }
    }

    private static void Load(Type type)
    {
        FieldInfo field = type.GetField("cacheMap", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
        IDictionary cacheMap = (IDictionary)field.GetValue(null);
        Type keyType = field.FieldType.GetGenericArguments()[0];
        string[] lines = Resources.Load<TextAsset>("Data/" + type.Name).text.Replace("\r", "").Split('\n');
        string[] names = lines[0].Split('\t');
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i] == "") continue;
            string[] cells = lines[i].Split('\t');
            Dictionary<string, string> row = new Dictionary<string, string>();
            for (int j = 0; j < names.Length; j++)
            {
                row[names[j]] = j < cells.Length ? cells[j] : "";
            }
            RefBase data = (RefBase)Activator.CreateInstance(type);
            data.LoadByLine(row, i);
            cacheMap[Convert.ChangeType(row[data.GetFirstKeyName()], keyType, CultureInfo.InvariantCulture)] = data;
        }
    }

    protected string GetString(string key)
    {
        string cell;
        return m_value.TryGetValue(key, out cell) ? cell : "";
    }

    /// <summary>
    /// An empty or missing cell reads as 0.
    /// </summary>
    protected int GetInt(string key)
    {
        int result;
        int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        return result;
    }

    protected float GetFloat(string key)
    {
        float result;
        float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        return result;
    }

    protected object GetEnum(string key, Type enumType)
    {
        return Enum.Parse(enumType, GetString(key));
    }
}
