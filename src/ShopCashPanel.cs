/*
 * Shop tab that lists one instant-cash offer for each ShopCashType value. On each enable,
 * RefreshList walks the enum in order and reuses pooled views by index. When the pool is short, it
 * clones the hidden "panel/Cash" template, binding the new view to that enum value. Each shown
 * view gets the current area id, and pooled views past the enum count are hidden.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopCashPanel : MonoBehaviour
{
    GameObject cashPrefab;

    private void Awake()
    {
        cashPrefab = Util.GetChildControl<Transform>(this.gameObject, "panel/Cash").gameObject;
        // The template stays hidden, and only its clones are shown.
        cashPrefab.SetActive(false);
    }
    /// <summary>
    /// 初始化消息
    /// </summary>
    private void InitMsg()
    {

    }
    /// <summary>
    /// 清除消息
    /// </summary>
    private void ClearMsg()
    {

    }

    private void OnEnable()
    {
        RefreshList();
        InitMsg();
    }
    private void OnDisable()
    {
        ClearMsg();
    }

    List<ShopCashView> viewList = new List<ShopCashView>();

    private void RefreshList()
    {
        int index = 0;
        ShopCashView view = null;
        foreach (ShopCashType item in Enum.GetValues(typeof(ShopCashType)))
        {
            if (viewList.Count > index)
            {
                view = viewList[index];
            }
            else
            {
                // A view's type is fixed at creation, so view i keeps the type of the i-th enum
                // value.
                view = new ShopCashView(GameObject.Instantiate(cashPrefab, cashPrefab.transform.parent), item);
                viewList.Add(view);
            }
            view.SetData(AreaMgr.Instance.CurAreaID);
            index++;
        }

        // Hides any pooled views beyond the number of enum values.
        for (int i = index; i < viewList.Count; i++)
        {
            viewList[i].ClearData();
        }

    }
}
