using System;

/// <summary>
/// Daily sign-in: the RefSign days are claimed in order, at most one a calendar day.
/// </summary>
public class SignMgr : Singleton<SignMgr>
{
    string SIGN_DAY_KEY = "SignDay";
    string LAST_SIGN_DATE_KEY = "LastSignDate";

    int m_signDay = 0;
    /// <summary>
    /// Days already claimed.
    /// </summary>
    public int SignDay {
        get {
            return m_signDay;
        }
        set {
            m_signDay = value;
            LocalSave.SetInt(SIGN_DAY_KEY, value);
        }
    }
    DateTime lastSignDate;
    /// <summary>
    /// Whole days since the last claim; the next day can be signed only when this is above 0.
    /// </summary>
    public int dayInterval {
        get {
            return (DateTime.Today - lastSignDate).Days;
        }
    }

    #region 核心游戏方法

    public void Init() {
        m_signDay = LocalSave.GetInt(SIGN_DAY_KEY, 0);
        // Never signed: the date stays DateTime.MinValue, so the first day can be signed at once.
        DateTime.TryParse(LocalSave.GetString(LAST_SIGN_DATE_KEY, ""), out lastSignDate);
    }

    #endregion

    public bool HasCanSign() {
        return dayInterval > 0 && RefSign.cacheMap.ContainsKey(SignDay + 1);
    }

    /// <summary>
    /// Claims the next day: pays its super cash and makes today the last sign date.
    /// </summary>
    public void Sign() {
        if (!HasCanSign()) return;
        Singleton<CurrencyMgr>.Instance.AddSuperCash(new BigNumber(RefSign.cacheMap[SignDay + 1].SuperCash));
        SignDay++;
        lastSignDate = DateTime.Today;
        LocalSave.SetString(LAST_SIGN_DATE_KEY, lastSignDate.ToString("yyyy-MM-dd"));
        Send.SendMsg(SendType.SignDayChange);
    }
}
