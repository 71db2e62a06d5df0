/*
 * One row of the prestige list. It shows an area's factor and base offline income per second, and
 * opens RespawnWindow for that area when its button is clicked. SetData must run before a click,
 * because the area ID is read from the stored area info.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrestigeView
{
    //控件
    GameObject go;
    Image imgIcon;
    Text txtFactor;
    Text txtIdle;
    Button btnPrestige;
    AreaInfo areaInfo;
    public PrestigeView(GameObject _go)
    {
        go = _go;
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon/Image");
        txtFactor = Util.GetChildControl<Text>(go, "imgFactor/txtFactor");
        txtIdle = Util.GetChildControl<Text>(go, "imgIdle/txtIdle");
        btnPrestige = Util.GetChildControl<Button>(go, "btnPrestige");
        btnPrestige.onClick.AddListener(OnPrestigeClick);
    }

    public void SetData(AreaInfo _info)
    {
        areaInfo = _info;
        // A factor of 2 displays as "2x".
        txtFactor.text = areaInfo.factor + "x";
        // The income is shown with the To3LengthString form and a "/s" suffix.
        txtIdle.text = OfflineMgr.Instance.GetBaseOfflineIncome(areaInfo.refArea.AreaID, false).To3LengthString() + "/s";

        go.SetActive(true);
    }

    public void ClearData()
    {
        // The row is only hidden, so it can be reused by a later SetData.
        go.SetActive(false);
    }

    void OnPrestigeClick()
    {
        SoundMgr.Instance.PlaySound("click");
        //打开重生弹窗
        BaseWindowWrapper<RespawnWindow>.Instance.OpenWindow(areaInfo.refArea.AreaID);
    }
}
