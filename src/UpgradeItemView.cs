using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stat row of an upgrade window: icon, name, current value and what the selected step adds.
/// </summary>
public class UpgradeItemView
{
    public GameObject go;
    private Image imgIcon;
    private Text txtName;
    private Text txtValue;
    private Text txtAdded;

    public UpgradeItemView(GameObject _go)
    {
        go = _go;
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        txtName = Util.GetChildControl<Text>(go, "txtName");
        txtValue = Util.GetChildControl<Text>(go, "txtValue");
        txtAdded = Util.GetChildControl<Text>(go, "txtAdded");
    }

    /// <summary>
    /// showAdded is set for the big-number stats; the others show no gain.
    /// </summary>
    public void SetData(string icon, string name, string value, string added, bool showAdded)
    {
        ToolMgr.SetSprite(imgIcon, icon);
        Util.SetText(txtName, name);
        txtValue.text = value;
        txtAdded.text = added;
        txtAdded.gameObject.SetActive(showAdded);
    }
}
