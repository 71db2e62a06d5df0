/*
 * Queues tips and shows the oldest one in TipWindow whenever that window is inactive. CloseTip
 * drops the shown tip and shows the next one.
 */
using System.Collections.Generic;
using UnityEngine;

public class TipCtrl : SingletonMonoBehavior<TipCtrl>
{
    List<TipShow> list = new List<TipShow>();

    public void SaveTip(string titleStr, string desc, string iconStr, string iconDesc = "")
    {
        list.Add(new TipShow(titleStr, desc, iconStr, iconDesc));
        ShowTip();
    }

    public void ShowTip()
    {
        if (list.Count > 0 && !BaseWindowWrapper<TipWindow>.Instance.gameObject.activeSelf)
        {
            // The shown tip stays at the head of the list until CloseTip removes it.
            TipShow tip = list[0];
            BaseWindowWrapper<TipWindow>.Instance.ShowTip(tip.title, tip.desc, tip.iconStr, tip.iconDesc);
        }
    }

    public void CloseTip()
    {
        // Call this once per shown tip. On an empty list, RemoveAt throws.
        list.RemoveAt(0);
        ShowTip();
    }
}

public class TipShow
{
    public string title;
    public string desc;
    public string iconStr;
    public string iconDesc;
    public TipShow(string _title, string _desc, string _iconStr, string _iconDesc)
    {
        title = _title;
        desc = _desc;
        iconStr = _iconStr;
        iconDesc = _iconDesc;
    }
}
