/*
 * Timed tip popup in three styles chosen by RandomWindowType. ShowTip stores the type, fills in
 * the title, description, icons and icon text, then opens the window. OnPreOpen resets the timer,
 * and OnOpen plays the animator state that matches the stored type. Update closes the window after
 * 5 seconds, and the close button moves the timer to that limit at once.
 */
using UnityEngine;
using UnityEngine.UI;

public enum RandomWindowType
{
    Total,
    Boost,
    SuperCash
}

public class RandomTipWindow : BaseWindowWrapper<RandomTipWindow>
{
    Animator m_anim;
    private Image imgIcon;
    private Text txtIconDesc;
    private Text txtTitle;
    private Text txtDesc;
    private Button btnClose;
    float curTime;
    float closeTime = 5f;
    /// <summary>
    /// Set by ShowTip and read by OnOpen to choose the animation, so it must be assigned before the
    /// window opens.
    /// </summary>
    RandomWindowType randomWindowType;
    private Image imgRandomBoost;
    protected override void InitCtrl()
    {
        m_anim = gameObject.GetComponent<Animator>();
        txtTitle = Util.GetChildControl<Text>(gameObject, "imgBG/imgTitle/txtTitle");
        txtDesc = Util.GetChildControl<Text>(gameObject, "imgBG/imgDesc/txtDesc");
        imgIcon = Util.GetChildControl<Image>(gameObject, "imgBG/imgIcon");
        txtIconDesc = Util.GetChildControl<Text>(gameObject, "imgBG/imgIcon/txtDesc");
        btnClose = Util.GetChildControl<Button>(gameObject, "btnClose");
        imgRandomBoost = Util.GetChildControl<Image>(gameObject, "imgRandomBG/imgParent/imgIcon_2");
    }

    protected override void OnPreOpen()
    {
        curTime = 0.0f;
    }

    protected override void OnOpen()
    {
        // Total plays "OnOpen", Boost plays "OnOpen2" and SuperCash plays "OnOpen3".
        switch (randomWindowType)
        {
            case RandomWindowType.Total:
                m_anim.Play("OnOpen");
                break;
            case RandomWindowType.Boost:
                m_anim.Play("OnOpen2");
                break;
            case RandomWindowType.SuperCash:
                m_anim.Play("OnOpen3");
                break;
        }
    }

    protected override void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
    }
    protected override void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
    }

    /// <summary>
    /// The defaults put an empty icon text and the "Mystery Boost" sprite on the second icon, which
    /// overwrites whatever a previous tip left there.
    /// </summary>
    public void ShowTip(RandomWindowType _randomWindowType, string titleStr, string desc, string iconStr, string iconDesc = "" , string icon2Str = "Mystery Boost")
    {
        // The type is stored before OpenWindow so that it is in place when OnOpen reads it.
        randomWindowType = _randomWindowType;
        //设置UI数据
        Util.SetText(txtTitle, titleStr);
        Util.SetText(txtDesc, desc);
        ToolMgr.SetSprite(imgIcon, iconStr, "UI");
        ToolMgr.SetSprite(imgRandomBoost, icon2Str, "UI");
        txtIconDesc.text = iconDesc;

        //打开窗口
        WindowMgr.Instance.OpenWindow<RandomTipWindow>();
    }

    void OnCloseClick()
    {
        SoundMgr.Instance.PlaySound("click");
        // Moving the timer to the limit lets the next Update close the window. Unlike
        // MiniTipWindow, a click sound is played.
        curTime = closeTime;
    }
    void Update()
    {
        curTime += Time.deltaTime;
        if (curTime >= closeTime)
        {
            // The timer is zeroed before closing, so leftover time does not carry into the next
            // count.
            curTime = 0;
            WindowMgr.Instance.CloseWindow<RandomTipWindow>();
        }
    }
}
