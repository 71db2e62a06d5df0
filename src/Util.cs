using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Helpers for finding controls by path, localized texts, positions and screen touch listeners.
/// </summary>
public static class Util
{
    /// <summary>
    /// The T on the child at a slash-separated path below root, or null when the path is missing.
    /// </summary>
    public static T GetChildControl<T>(this GameObject root, string path) where T : Component
    {
        Transform child = root.transform.Find(path);
        return child == null ? null : child.GetComponent<T>();
    }

    public static T AddMissingComponent<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }

    public static T AddMissingComponent<T>(Component owner) where T : Component
    {
        return AddMissingComponent<T>(owner.gameObject);
    }

    /// <summary>
    /// Shows the key's text from RefLanguage, formatted with args when there are any.
    /// </summary>
    public static void SetText(this Text text, string key, params object[] args)
    {
        string value = RefLanguage.GetValue(key);
        text.text = args == null || args.Length == 0 ? value : string.Format(value, args);
    }

    public static void SetPosX(this Transform trans, float x)
    {
        Vector3 pos = trans.localPosition;
        pos.x = x;
        trans.localPosition = pos;
    }

    public static void SetPosY(this Transform trans, float y)
    {
        Vector3 pos = trans.localPosition;
        pos.y = y;
        trans.localPosition = pos;
    }

    /// <summary>
    /// Adds the callback to the trigger's entry for that event, making the entry when it has none.
    /// </summary>
    public static void AddListener(this EventTrigger trigger, EventTriggerType type, UnityAction<BaseEventData> action)
    {
        EventTrigger.Entry entry = trigger.triggers.Find(e => e.eventID == type);
        if (entry == null)
        {
            entry = new EventTrigger.Entry();
            entry.eventID = type;
            trigger.triggers.Add(entry);
        }
        entry.callback.AddListener(action);
    }

    public static void RemoveListener(this EventTrigger trigger, EventTriggerType type, UnityAction<BaseEventData> action)
    {
        EventTrigger.Entry entry = trigger.triggers.Find(e => e.eventID == type);
        if (entry != null)
            entry.callback.RemoveListener(action);
    }
}
