/*
 * A view for one timed boost that shows its icon, its multiplier, and either the time left or a
 * lock. The constructor gives each multiplier type a rank from 1 to 9, from x2 up to x1000.
 * RefreshTime adds 10 to that rank while the boost is in use, so sortWeight ranks active boosts
 * above inactive ones, and within each group the larger multiplier ranks higher. RefreshTime is
 * public, so callers can update the countdown and weight over time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BoostTimeView
{
    public GameObject go;
    private Image imgIcon;
    private Image imgLock;
    private Text txtMultiple;
    private Text txtTime;

    private BoostTime boostTime;
    private TimeSpan ts;

    private int baseWeight = 0;
    public int sortWeight = 0;
    public BoostTimeView(GameObject _go, BoostTime _boostTime)
    {
        go = _go;
        boostTime = _boostTime;
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        imgLock = Util.GetChildControl<Image>(go, "imgLock");
        txtMultiple = Util.GetChildControl<Text>(go, "imgIcon/txtMultiple");
        txtTime = Util.GetChildControl<Text>(go, "txtTime");
        go.SetActive(true);
        // Any type not listed keeps baseWeight 0.
        switch (boostTime.type)
        {
            case BoostType.Boost_x2:
                baseWeight = 1;
                break;
            case BoostType.Boost_x4:
                baseWeight = 2;
                break;
            case BoostType.Boost_x5:
                baseWeight = 3;
                break;
            case BoostType.Boost_x10:
                baseWeight = 4;
                break;
            case BoostType.Boost_x20:
                baseWeight = 5;
                break;
            case BoostType.Boost_x50:
                baseWeight = 6;
                break;
            case BoostType.Boost_x100:
                baseWeight = 7;
                break;
            case BoostType.Boost_x500:
                baseWeight = 8;
                break;
            case BoostType.Boost_x1000:
                baseWeight = 9;
                break;
        }
        RefreshInfo();
    }

    private void RefreshInfo()
    {
        ToolMgr.SetSprite(imgIcon, boostTime.iconStr, "UI",false);
        txtMultiple.text = "x" + boostTime.multiple;
        RefreshTime();
    }

    public void RefreshTime()
    {
        bool isUse = boostTime.inUse;
        // Example: an active x5 gets 3 + 10 = 13, and an inactive x1000 gets 9. Every active boost
        // outranks every inactive one, since the largest base is 9.
        sortWeight = baseWeight + (isUse ? 10 : 0);
        imgLock.gameObject.SetActive(!isUse);
        if (isUse)
        {
            ts = TimeSpan.FromSeconds(boostTime.OffsetTime);
            // Whole days are folded into hours. For 1 day, 2 hours, 5 minutes and 9 seconds this
            // shows "26:05:09". Hours are not zero-padded.
            txtTime.text = ts.Hours + 24 * ts.Days + ":" + ts.ToString(@"mm\:ss");
        }
        else
        {
            Util.SetText(txtTime, "Inactive");
        }
    }
}
