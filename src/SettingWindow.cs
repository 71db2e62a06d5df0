/*
 * Builds a settings window that clones a hidden template row once for each SettingType value. The
 * rows are created when the controls are first looked up, and every row is refreshed before each
 * opening. A close button asks the window manager to close this window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class SettingWindow : BaseWindowWrapper<SettingWindow>
{
    // prefab
    private GameObject prefab;
    // btnClose
    private Button btnClose;
    // list
    List<SettingButton> buttonList = new List<SettingButton>();

    protected override void InitCtrl()
    {
        // 通用控件
        prefab = Util.GetChildControl<Transform>(this.gameObject, "imgBG/plane/prefab").gameObject;
        // The template stays hidden so that only its clones show as rows.
        prefab.SetActive(false);
        btnClose = Util.GetChildControl<Button>(this.gameObject, "imgBG/btnClose");

        // 初始化
        InitList();
    }
    protected override void OnPreOpen()
    {
        // Refreshing here updates the rows before the window becomes visible.
        RefreshSetting();
    }
    protected override void OnOpen()
    {
    }
    protected override void OnClose()
    {
        base.OnClose();
    }
    #region Logic
    protected override void InitMsg()
    {
        // 关闭窗口
        btnClose.onClick.AddListener(OnCloseClick);
    }
    protected override void ClearMsg()
    {
        // Removing the same handler that InitMsg added keeps repeated setup from stacking
        // duplicate listeners.
        btnClose.onClick.RemoveListener(OnCloseClick);
    }
    // 按钮-close
    private void OnCloseClick()
    {
        Singleton<WindowMgr>.Instance.CloseWindow<SettingWindow>();
    }
    private void InitList()
    {
        // Enum.GetValues returns the values sorted by their underlying numbers, so rows appear in
        // that order under the template's parent.
        foreach (SettingType type in System.Enum.GetValues(typeof(SettingType)))
        {
            GameObject obj = Instantiate(prefab, prefab.transform.parent);
            buttonList.Add(new SettingButton(obj, type));
        }
    }
    private void RefreshSetting()
    {
        for (int i = 0; i < buttonList.Count; i++)
        {
            buttonList[i].Refresh();
        }
    }
    #endregion
}
