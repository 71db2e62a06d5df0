using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes each window once from the prefab "Window/Win_" + its class name, as an object of that name
/// under UIRootTwoD, and opens and closes windows by class. An opened window is drawn above the
/// others and below the tip canvas.
/// </summary>
public class WindowMgr : Singleton<WindowMgr>
{
    Dictionary<string, BaseWindow> windowDic = new Dictionary<string, BaseWindow>();

    /// <summary>
    /// The window of that class, made closed on first use and again after its scene is gone.
    /// </summary>
    public BaseWindow GetWindow(string name)
    {
        BaseWindow win;
        if (!windowDic.TryGetValue(name, out win) || win == null)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Window/Win_" + name),
                UIRootTwoD.Instance.transform);
            go.name = "Win_" + name;
            go.SetActive(false);
            Type type = Type.GetType(name);
            win = (BaseWindow)(go.GetComponent(type) ?? go.AddComponent(type));
            windowDic[name] = win;
            win.Init();
        }
        return win;
    }

    public void OpenWindow<T>() where T : BaseWindow
    {
        BaseWindow win = GetWindow(typeof(T).Name);
        Transform root = win.transform.parent;
        win.transform.SetSiblingIndex(root.childCount - 1);
        UIRootTwoD.Instance.tipCanvas.transform.SetSiblingIndex(root.childCount - 1);
        win.Open();
    }

    public void CloseWindow<T>() where T : BaseWindow
    {
        BaseWindow win;
        if (windowDic.TryGetValue(typeof(T).Name, out win) && win != null)
            win.Close();
    }

    /// <summary>
    /// Closes every open window whose WindowInfo.group is group.
    /// </summary>
    public void CloseGroupWindow(int group)
    {
        foreach (BaseWindow win in new List<BaseWindow>(windowDic.Values))
        {
            if (win != null && win.windowInfo.group == group)
                win.Close();
        }
    }
}
