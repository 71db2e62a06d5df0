/*
 * One settings row that toggles vibration or sound in SettingsMgr. Refresh reads the current flag,
 * sets the icon, uses the enum name as the title, colours the button green or red and slides the
 * knob to plus or minus openOffset. A click writes the inverse of the cached flag, then refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingButton
{
    public GameObject go;
    /// <summary>
    /// 设置类型
    /// </summary>
    SettingType type;

    Image imgIcon;

    Text txtTitle;

    Button button;

    Image imgToggle;
    /// <summary>
    /// 开关偏移值
    /// </summary>
    float openOffset = 30;

    /// <summary>
    /// Cached copy of the setting. It only matches SettingsMgr after Refresh has run.
    /// </summary>
    bool open = true;

    public SettingButton(GameObject _go, SettingType _type)
    {
        go = _go;
        type = _type;
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        txtTitle = Util.GetChildControl<Text>(go, "txtTitle");
        button = Util.GetChildControl<Button>(go, "button");
        imgToggle = Util.GetChildControl<Image>(go, "button/toggle");

        button.onClick.AddListener(OnClick);
        go.SetActive(true);
    }

    public void Refresh()
    {
        // Types other than Vibrate and Sound keep an empty icon name and the current open value.
        string icon = "";
        switch (type)
        {
            case SettingType.Vibrate:
                open = SettingsMgr.Instance.OpenVibrate;
                icon = "vibration";
                break;
            case SettingType.Sound:
                open = SettingsMgr.Instance.OpenMusic;
                icon = "sound";
                break;
        }
        ToolMgr.SetSprite(imgIcon, icon, "UI");
        Util.SetText(txtTitle, type.ToString());
        button.GetComponent<Image>().color= ToolMgr.HtmlToColor(open? "4EEB99FF":"FF5454FF");
        // The knob slides over 0.25s, so each refresh animates it again, even when the value is
        // unchanged.
        imgToggle.transform.DOLocalMoveX(open? openOffset : -openOffset, 0.25f);
    }

    private void OnClick()
    {
        switch (type)
        {
            case SettingType.Vibrate:
                // The new value is based on the cached open, not on a fresh read from SettingsMgr.
                SettingsMgr.Instance.OpenVibrate = !open;
                break;
            case SettingType.Sound:
                SettingsMgr.Instance.OpenMusic = !open;
                break;
        }
        this.Refresh();
    }
}
