using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each test starts with a fresh PlayerPrefs file, an empty engine, empty tables,
/// no game singletons and no message handlers.
/// </summary>
public abstract class GameTest
{
    /// <summary>
    /// Errors logged since the test began.
    /// </summary>
    protected List<string> errors = new List<string>();

    protected GameTest()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        Engine.Reset();
        const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (Type type in typeof(RefBase).Assembly.GetTypes())
        {
            if (type.IsSubclassOf(typeof(RefBase)))
            {
                foreach (FieldInfo field in type.GetFields(statics))
                {
                    (field.GetValue(null) as IDictionary)?.Clear();
                    (field.GetValue(null) as IList)?.Clear();
                }
            }
            Type baseType = type.BaseType;
            if (baseType != null && baseType.IsGenericType && !type.IsGenericType
                && (baseType.GetGenericTypeDefinition() == typeof(Singleton<>) || baseType.GetGenericTypeDefinition() == typeof(SingletonMonoBehavior<>)))
            {
                baseType.GetField("m_instance", statics).SetValue(null, null);
            }
        }
        ((IDictionary)typeof(Send).GetField("msgDic", statics).GetValue(null)).Clear();
        Debug.Sink = s => { if (s.StartsWith("Error")) errors.Add(s); };
    }

    /// <summary>
    /// Loads the game's scene as the host does and runs it for the given game time.
    /// </summary>
    protected void StartGame(float seconds = 1)
    {
        SceneManager.SceneBuilder = Program.BuildScene;
        SceneManager.LoadScene(1);
        Engine.Run(seconds);
    }
}
