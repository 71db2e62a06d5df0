using System;

/// <summary>
/// Real-clock stamps in seconds. Without the flag the local wall clock is counted as if it were
/// UTC, the same reckoning as BoostShopMgr.GetRefreshTime; with it, true UTC.
/// </summary>
public static class TimeMgr
{
    private static DateTime epoch = new DateTime(1970, 1, 1);

    public static long GetTimeStamp(bool utc = false)
    {
        return (long)((utc ? DateTime.UtcNow : DateTime.Now) - epoch).TotalSeconds;
    }

    /// <summary>
    /// Today's local midnight, in the same reckoning as GetTimeStamp().
    /// </summary>
    public static long GetDateTimeStamp()
    {
        return (long)(DateTime.Now.Date - epoch).TotalSeconds;
    }
}
