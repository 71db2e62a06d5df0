/// <summary>
/// Message handler for Send; objs is the payload given to SendMsg.
/// </summary>
public delegate void BroadcastCallBack(params object[] objs);
