// Stands in for UnityEngine.PlayerPrefs: kept in a text file (key, type, value a line), written on each change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, object> data;

        /// <summary>Stand-in only: the file where the prefs are kept.</summary>
        public static string FilePath { get => path; set { path = value; data = null; } }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new();
                if (File.Exists(path))
                    foreach (var p in File.ReadAllLines(path).Select(l => l.Split('\t')))
                        data[Unesc(p[0])] = p[1] == "i" ? int.Parse(p[2], Inv) : p[1] == "f" ? float.Parse(p[2], Inv) : Unesc(p[2]);
                return data;
            }
        }

        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unesc(string s) => Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value switch { "t" => "\t", "n" => "\n", "r" => "\r", var c => c });

        public static void Save()
        {
            File.WriteAllLines(path + ".tmp", Data.Select(kv => Esc(kv.Key) + kv.Value switch
            {
                int i => "\ti\t" + i.ToString(Inv),
                float f => "\tf\t" + f.ToString("R", Inv),
                var s => "\ts\t" + Esc((string)s)
            }));
            File.Move(path + ".tmp", path, true);
        }

        /// <summary>
        /// Unity keeps changes in memory until Save() is called or the application quits. Here
        /// every set rewrites the whole file at once, as DeleteKey and DeleteAll also do.
        /// </summary>
        static void Put(string key, object value) { Data[key] = value; Save(); }
        public static void SetInt(string key, int value) => Put(key, value);
        public static void SetFloat(string key, float value) => Put(key, value);
        public static void SetString(string key, string value) => Put(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
    }
}
