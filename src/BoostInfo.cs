/*
 * Tracks how many copies of one boost item are held and persists that count per boost index. Every
 * change through BoostBackpack saves it and broadcasts BoostBackpackChange. Use spends copies and
 * adds the boost's duration, times the count, to BoostMgr's timer for that boost type.
 */
using UnityEngine;

public class BoostInfo
{
    public RefBoost refBoost;
    public int index;

    private const string BOOST_BACKPACK_KEY = "BoostBackpack_";
    private int m_boostBackpack;
    public int BoostBackpack
    {
        get { return m_boostBackpack; }
        set
        {
            m_boostBackpack = value;
            LocalSave.SetInt(BOOST_BACKPACK_KEY + index, value);
            Send.SendMsg(SendType.BoostBackpackChange);
        }
    }

    public BoostInfo(RefBoost _ref)
    {
        refBoost = _ref;
        index = refBoost.Index;

        m_boostBackpack = LocalSave.GetInt(BOOST_BACKPACK_KEY + index, 0);
    }

    public void Use(int count = 1)
    {
        // Asking to use more than is held only logs an error and changes nothing.
        if (BoostBackpack < count)
        {
            Debug.LogError("Not much boost_" + index);
        }
        else
        {
            BoostBackpack -= count;

            Singleton<BoostMgr>.Instance.AddTime(refBoost.BoostType, refBoost.Time * count);


            SingletonMonoBehavior<TipCtrl>.Instance.SaveTip("You Use:", string.Format(RefLanguage.GetValue("{0}x Income Boost"), refBoost.Multiple), refBoost.IconStr, "x" + refBoost.Multiple);

        }
    }

    /// <summary>
    /// Adds one copy; GetRandomBoost passes false here because it shows its own tip window instead.
    /// </summary>
    public void Add(bool showTip = true)
    {
        BoostBackpack++;
        if (showTip)
        {
            SingletonMonoBehavior<TipCtrl>.Instance.SaveTip("You Get:", string.Format(RefLanguage.GetValue("{0}x Income Boost"), refBoost.Multiple), refBoost.IconStr, "x" + refBoost.Multiple);
        }
    }
}
