using System.Collections.Generic;

/// <summary>
/// Message bus. SendMsg calls the handlers at once, in the order they registered; a handler that
/// registers or unregisters during a dispatch takes effect from the next one.
/// </summary>
public static class Send
{
    private static Dictionary<SendType, BroadcastCallBack> msgDic = new Dictionary<SendType, BroadcastCallBack>();

    public static void RegisterMsg(SendType type, BroadcastCallBack callBack)
    {
        BroadcastCallBack cur;
        msgDic.TryGetValue(type, out cur);
        msgDic[type] = cur + callBack;
    }

    /// <summary>
    /// A new delegate over the same method and target removes the registered one.
    /// </summary>
    public static void UnregisterMsg(SendType type, BroadcastCallBack callBack)
    {
        BroadcastCallBack cur;
        if (msgDic.TryGetValue(type, out cur))
        {
            msgDic[type] = cur - callBack;
        }
    }

    public static void SendMsg(SendType type, params object[] objs)
    {
        BroadcastCallBack cur;
        // A delegate is immutable, so the list called is a copy of the one registered now.
        if (msgDic.TryGetValue(type, out cur) && cur != null)
        {
            cur(objs);
        }
    }
}
