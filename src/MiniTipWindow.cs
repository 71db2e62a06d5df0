/*
 * Shows a short title tip that closes itself. ShowTip sets the text and opens the window through
 * WindowMgr, and OnPreOpen resets the timer. Update adds frame time and closes the window once 1.5
 * seconds have accumulated.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniTipWindow : BaseWindowWrapper<MiniTipWindow>
{
    Text txtTitle;
    Button btnClose;
    float curTime;
    float closeTime = 1.5f;

    protected override void InitCtrl()
    {
        txtTitle = Util.GetChildControl<Text>(gameObject, "imgBG/txtTitle");
        btnClose = Util.GetChildControl<Button>(gameObject, "btnClose");
    }

    protected override void OnPreOpen()
    {
        curTime = 0.0f;
    }

    protected override void OnOpen()
    {
    }

    protected override void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
    }
    protected override void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
    }

    public void ShowTip(string titleStr)
    {
        //设置UI数据
        Util.SetText(txtTitle, titleStr);

        //打开窗口
        WindowMgr.Instance.OpenWindow<MiniTipWindow>();
    }

    void OnCloseClick()
    {
        // Pressing close moves the timer to the limit, so the next Update closes the window.
        curTime = closeTime;
    }
    void Update()
    {
        curTime += Time.deltaTime;
        if (curTime >= closeTime)
        {
            // The timer is also zeroed here, so the count starts from 0 even before OnPreOpen runs
            // again.
            curTime = 0;
            WindowMgr.Instance.CloseWindow<MiniTipWindow>();
        }
    }
}
