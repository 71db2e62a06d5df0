/*
 * Builds the sign-in entries once, when the controls are found, and refreshes them on every
 * opening and after each claim. infoList and signedList run in parallel: index i in each holds the
 * same RefSign day, in the order RefSign.cacheMap yields its values. Claiming and saving are left
 * to SignMgr.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily sign-in window: one entry per RefSign day, and a button that claims the day that can be
/// signed.
/// </summary>
public class SignWindow : BaseWindowWrapper<SignWindow>
{
    Button btnClose;
    Button btnSign;
    SignLayoutGroup layout;
    GameObject prefab;
    List<SignInfo> infoList = new List<SignInfo>();
    List<Image> signedList = new List<Image>();

    protected override void InitCtrl()
    {
        btnClose = Util.GetChildControl<Button>(gameObject, "imgBG/btnClose");
        btnSign = Util.GetChildControl<Button>(gameObject, "imgBG/btnSign");
        layout = Util.GetChildControl<SignLayoutGroup>(gameObject, "imgBG/list");
        prefab = Util.GetChildControl<Transform>(gameObject, "imgBG/list/prefab").gameObject;
        // The template is only a source for clones and takes no slot in the layout.
        prefab.SetActive(false);
        InitList();
    }

    protected override void OnPreOpen()
    {
        Refresh();
    }

    protected override void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
        btnSign.onClick.AddListener(OnSignClick);
    }

    protected override void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
        btnSign.onClick.RemoveListener(OnSignClick);
    }

    void InitList()
    {
        foreach (RefSign refSign in RefSign.cacheMap.Values)
        {
            GameObject obj = Instantiate(prefab, prefab.transform.parent);
            obj.SetActive(true);
            // The day label's text comes through RefLanguage, filled with the day number.
            Util.SetText(Util.GetChildControl<Text>(obj, "txtDay"), "Day {0}", refSign.Day);
            Util.GetChildControl<Text>(obj, "txtCount").text = "+" + refSign.SuperCash;
            signedList.Add(Util.GetChildControl<Image>(obj, "imgSigned"));
            // Added in the same pass as its mark image, so the two lists stay aligned by index.
            infoList.Add(new SignInfo(refSign));
        }
        // Called after every clone exists, so the layout sees the final child count.
        layout.CheckChildCount();
    }

    void Refresh()
    {
        for (int i = 0; i < infoList.Count; i++)
        {
            infoList[i].Refresh();
            // The mark shows only for Signed, so CanSign and SignLock days look alike here.
            signedList[i].gameObject.SetActive(infoList[i].signState == SignState.Signed);
        }
        // The button is hidden once today's day is claimed or no next RefSign day exists.
        btnSign.gameObject.SetActive(Singleton<SignMgr>.Instance.HasCanSign());
    }

    void OnCloseClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.CloseWindow<SignWindow>();
    }

    void OnSignClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("up");
        Singleton<SignMgr>.Instance.Sign();
        // Refreshing after Sign shows the new mark and hides the button at once. Sign returns
        // without a change when no day can be signed.
        Refresh();
    }
}
