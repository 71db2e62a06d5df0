/*
 * Builds the views for one world. It creates an AreaView for each area that has a child under
 * "Area" named by its ID, and an AreaButtonView for each area that has a "btn_" child under
 * "Buttons". Both lists come from AreaMgr's areas for this world, and the constructor builds both
 * before the first Refresh. Refresh toggles the world lock overlay and refreshes every AreaView.
 * ShowBtn passes one area ID to every button view.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldView
{
    private GameObject go;
    private Transform Lock;
    private Image imgCoin;
    private Text txtCost;
    private Transform Area;
    private Transform Buttons;

    private WorldInfo info;
    private List<AreaView> areaList = new List<AreaView>();
    private List<AreaButtonView> areaBtnList = new List<AreaButtonView>();

    public WorldView(GameObject _go, WorldInfo _info)
    {
        go = _go;
        info = _info;
        Lock = Util.GetChildControl<Transform>(go, "Lock");
        imgCoin = Util.GetChildControl<Image>(go, "Lock/imgLock/imgCoin");
        txtCost = Util.GetChildControl<Text>(go, "Lock/imgLock/txtCost");
        Area = Util.GetChildControl<Transform>(go, "Area");
        Buttons = Util.GetChildControl<Transform>(go, "Buttons");
        InitArea();
        InitAreaBtn();
        Refresh();
    }

    private void InitArea()
    {
        // Areas without a matching child get no view, but their position in infoList still counts
        // when choosing the next area's predecessor.
        List<AreaInfo> infoList = AreaMgr.Instance.GetWorldAreas(info.refWorld.WorldID);
        AreaInfo preinfo = null;
        for (int i = 0; i < infoList.Count; i++)
        {
            int areaID = infoList[i].refArea.AreaID;
            Transform childTrans = Area.Find(areaID.ToString());
            GameObject child = childTrans != null ? childTrans.gameObject : null;
            if (child != null)
            {
                if (i != 0)
                {
                    // The predecessor is simply the previous entry in infoList, even if that entry
                    // got no view. For example, with areas 3 and 4 where only 4 has a child, area
                    // 4 still gets area 3 as its predecessor.
                    preinfo = infoList[i - 1];
                }
                areaList.Add(new AreaView(child, infoList[i], preinfo, this));
                // Cleared after each view is built, so the area at index 0 always gets a null
                // predecessor.
                preinfo = null;
            }
        }
    }

    private void InitAreaBtn()
    {
        List<AreaInfo> infoList = AreaMgr.Instance.GetWorldAreas(info.refWorld.WorldID);
        for (int i = 0; i < infoList.Count; i++)
        {
            int areaID = infoList[i].refArea.AreaID;
            Transform childTrans = Buttons.Find("btn_" + areaID);
            GameObject child = childTrans != null ? childTrans.gameObject : null;
            if (child != null)
            {
                areaBtnList.Add(new AreaButtonView(child, infoList[i]));
            }
        }
    }

    public void ShowBtn(int areaID)
    {
        for (int i = 0; i < areaBtnList.Count; i++)
        {
            // Every button view receives the same area ID. AreaView calls ShowBtn when an unlocked
            // area is tapped.
            areaBtnList[i].Show(areaID);
        }
    }

    public void Refresh()
    {
        Lock.gameObject.SetActive(!info.IsUnlock);
        RefreshArea();
    }

    public void RefreshArea()
    {
        for (int i = 0; i < areaList.Count; i++)
        {
            areaList[i].Refresh();
        }
    }
}
