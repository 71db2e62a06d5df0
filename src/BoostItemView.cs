/*
 * A view for one boost slot in the inventory list. The constructor finds the child controls and
 * wires the slot's own Button to OnClick. SetData fills in the duration, multiplier, owned count
 * and icon from a BoostInfo and shows the slot, and ClearData hides it. A click opens
 * BoostWindow's boost tip with a description and the owned count, and passes Use as the callback
 * that spends boosts.
 */
using UnityEngine;
using UnityEngine.UI;
public class BoostItemView
{
    public GameObject go;
    private Text txtTitle;
    private Image imgIcon;
    private Text txtMultiple;
    private Text txtCount;
    public Button btnUse;

    private BoostInfo info;

    public BoostItemView(GameObject _go)
    {
        go = _go;
        txtTitle = Util.GetChildControl<Text>(go, "txtTitle");
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        txtMultiple = Util.GetChildControl<Text>(go, "imgIcon/txtMultiple");
        txtCount = Util.GetChildControl<Text>(go, "txtCount");
        btnUse = go.GetComponent<Button>();
        btnUse.onClick.AddListener(OnClick);
    }

    public void SetData(BoostInfo _info)
    {
        info = _info;
        int time;
        string unit;
        // Splits the boost time into a number and a unit. The two are joined as the title text.
        ToolMgr.TimeFormat(info.refBoost.Time, out time, out unit, true);
        txtMultiple.text = "x" + info.refBoost.Multiple;
        txtTitle.text = time + unit;
        txtCount.text = "x" + info.BoostBackpack;
        ToolMgr.SetSprite(imgIcon, info.refBoost.IconStr, "UI", false);
        go.SetActive(true);
    }

    public void ClearData()
    {
        go.SetActive(false);
    }

    private void OnClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        // The title is read back from the label, so it reuses the text SetData built.
        string title = txtTitle.text;

        BaseWindowWrapper<BoostWindow>.Instance.boostTip.OpenTip(string.Format(RefLanguage.GetValue("{0}x time for {1} in all stores"), info.refBoost.Multiple, title),  
            info.refBoost.IconStr, title, info.BoostBackpack, Use, info.refBoost.Multiple);
    }

    /// <summary>
    /// The tip calls this with the count it picked. It spends that many and moves the UseBoost
    /// tutorial step forward.
    /// </summary>
    private void Use(int count)
    {
        info.Use(count);
        Send.SendMsg(SendType.NextTutorial, TutorialType.UseBoost);
    }
}
