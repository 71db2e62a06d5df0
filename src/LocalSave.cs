/*
 * Thin static wrappers over PlayerPrefs: each getter passes its default straight through, the
 * TaskType overloads use the enum name as the key, and bools are stored as ints.
 */
using UnityEngine;

/// <summary>
/// Key/value save over PlayerPrefs; a bool is kept as the int 1 or 0.
/// </summary>
public static class LocalSave
{
    public static int GetInt(string key, int def = 0)
    {
        return PlayerPrefs.GetInt(key, def);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    /// <summary>
    /// Task counters are kept under the task's name.
    /// </summary>
    public static int GetInt(TaskType key, int def = 0)
    {
        // TaskType.X is read and written under the plain key "X", so it shares the key space with
        // string keys.
        return GetInt(key.ToString(), def);
    }

    public static void SetInt(TaskType key, int value)
    {
        SetInt(key.ToString(), value);
    }

    public static float GetFloat(string key, float def = 0f)
    {
        return PlayerPrefs.GetFloat(key, def);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static string GetString(string key, string def = "")
    {
        return PlayerPrefs.GetString(key, def);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static bool GetBool(string key, bool def = false)
    {
        // The default is turned into 1 or 0 before the lookup, so a missing key returns def; a
        // stored int other than 1, such as 2, reads as false.
        return PlayerPrefs.GetInt(key, def ? 1 : 0) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
