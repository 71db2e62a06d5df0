/*
 * Drives one list row for a cash item: SetData shows its name, stock and income per use, and a
 * click opens the boost popup with the stock as the maximum. The count chosen there goes to the
 * item's Use.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashItemView
{
    private GameObject go;
    private Text txtTitle;
    private Image imgIcon;
    private Text txtCount;
    private Button btnUse;
    private Text txtGain;
    private CashItemInfo info;


    public CashItemView(GameObject _go)
    {
        go = _go;
        txtTitle = Util.GetChildControl<Text>(go, "txtTitle");
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        txtCount = Util.GetChildControl<Text>(go, "txtCount");
        btnUse = go.GetComponent<Button>();
        txtGain = Util.GetChildControl<Text>(go, "txtGet");
        // info is read only when clicked, so SetData must run before the row can be used.
        btnUse.onClick.AddListener(OnClick);
    }


    public void SetData(CashItemInfo _info)
    {
        info = _info;
        txtTitle.text = info.refCashItem.Name;
        txtCount.text = "x" + info.CashBackpack;
        ToolMgr.SetSprite(imgIcon, "Icon_gold02", "UI");
        txtGain.text = "+" + info.GetIncome().To3LengthString();
        go.SetActive(true);
    }


    public void ClearData()
    {
        go.SetActive(false);
    }


    private void OnClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        BaseWindowWrapper<BoostWindow>.Instance.boostTip.OpenTip(info.GetDesc(), "Icon_gold02", "", info.CashBackpack,
            Use);
    }


    private void Use(int count)
    {
        info.Use(count);
    }
}
