/*
 * Holds one sign-in day's config and derives its state from SignMgr: days up to SignDay are
 * signed, the next day is signable only when dayInterval is positive, and later days stay locked.
 */
using UnityEngine;

/// <summary>
/// 签到数据
/// </summary>
public class SignInfo
{
    public RefSign refSign;
    public SignState signState; //部分数据不固定时实时变化的

    public SignInfo(RefSign _refSign)
    {
        refSign = _refSign;
        Refresh();
    }

    public void Refresh()
    {
        //已签到
        if (refSign.Day <= Singleton<SignMgr>.Instance.SignDay)
        {
            signState = SignState.Signed;
        }
        else if (refSign.Day == Singleton<SignMgr>.Instance.SignDay + 1 && Singleton<SignMgr>.Instance.dayInterval > 0)//可签到
        {
            signState = SignState.CanSign;
        }
        else //未解锁状态
        {
            signState = SignState.SignLock;
        }
    }
}
