/*
 * A popup for selling one manager, either through a rewarded ad with the full button or directly
 * with the half button. Open fills the card from a ManagerInfo, including the cost text, and then
 * asks WindowMgr to open the window. Both sale paths call info.Sale (true for the ad path, false
 * for the half button) and then close the window. The full button is enabled only while AdManager
 * reports a rewarded ad ready; while it is disabled, Update checks again once a second. sendFB
 * limits the ad-display analytics event to one per opening and is reset in OnPreOpen.
 */
using UnityEngine;
using UnityEngine.UI;


public class SaleManagerWindow : BaseWindowWrapper<SaleManagerWindow>
{
    private Image imgIcon;      //图标
    private Image imgBorder;    //边框
    private Text txtName;       //人名
    private Text txtRarity;       //稀有度
    private Image imgSkill;
    private Text txtSkillTime;       //技能时间
    private Text txtSkillDesc;       //技能描述
    private Text txtCost;       //花费

    private Button btnFull;     //全价按钮
    private Button btnHalf;     //半价按钮 
    private Button btnClose;    //关闭按钮

    private ManagerInfo info;   //数据

    /// <summary>
    /// curTime adds up frame time toward refreshTime (in seconds) for the ad-ready check in Update.
    /// </summary>
    private float curTime = 0f;
    private float refreshTime = 1f;
    /// <summary>
    /// Becomes true once the ad-display event has been logged for the current opening.
    /// </summary>
    private bool sendFB = false;

    protected override void InitCtrl()
    {
        imgIcon = Util.GetChildControl<Image>(gameObject, "imgBG/manager/imgIcon");
        imgBorder = Util.GetChildControl<Image>(gameObject, "imgBG/manager/imgBorder");
        txtName = Util.GetChildControl<Text>(gameObject, "imgBG/manager/txtName");
        txtRarity = Util.GetChildControl<Text>(gameObject, "imgBG/manager/txtRarity");
        imgSkill = Util.GetChildControl<Image>(gameObject, "imgBG/manager/Skill");
        txtSkillTime = Util.GetChildControl<Text>(gameObject, "imgBG/manager/Skill/plane/txtTime");
        txtSkillDesc = Util.GetChildControl<Text>(gameObject, "imgBG/manager/Skill/plane/txtDesc");
        txtCost = Util.GetChildControl<Text>(gameObject, "imgBG/txtCost");
        btnFull = Util.GetChildControl<Button>(gameObject, "imgBG/btnFull");
        btnHalf = Util.GetChildControl<Button>(gameObject, "imgBG/btnHalf");
        btnClose = Util.GetChildControl<Button>(gameObject, "imgBG/btnClose");
    }

    protected override void OnPreOpen()
    {
        sendFB = false;
        RefreshBtn();
    }

    protected override void InitMsg()
    {
        btnFull.onClick.AddListener(OnFullClick);
        btnHalf.onClick.AddListener(OnHalfClick);
        btnClose.onClick.AddListener(OnCloseClick);
    }

    protected override void ClearMsg()
    {
        btnFull.onClick.RemoveListener(OnFullClick);
        btnHalf.onClick.RemoveListener(OnHalfClick);
        btnClose.onClick.RemoveListener(OnCloseClick);
    }

    private void OnFullClick()
    {
        SoundMgr.Instance.PlaySound("click");
        // The full-price sale runs in SuccessAD, once the rewarded ad has been watched.
        SDKManager.GetInstance().VideoSta = "出售经理";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    /// <summary>
    /// Sells with the ad flag set, which also closes the window, and then sends SendType.CheckAD.
    /// </summary>
    public void SuccessAD()
    {
        Sale(true);
        Send.SendMsg(SendType.CheckAD);
    }

    /// <summary>
    /// Re-checks ad readiness so the full button reflects the current state after the ad did not
    /// complete.
    /// </summary>
    private void FailAD()
    {
        RefreshBtn();
    }

    private void OnHalfClick()
    {
        SoundMgr.Instance.PlaySound("click");
        Sale(false);
    }

    /// <summary>
    /// Both sale buttons end here. info must already have been set by Open, and the window closes
    /// right after the sale.
    /// </summary>
    private void Sale(bool ad)
    {
        info.Sale(ad);
        WindowMgr.Instance.CloseWindow<SaleManagerWindow>();
    }

    private void OnCloseClick()
    {
        WindowMgr.Instance.CloseWindow<SaleManagerWindow>();
    }

    public void Open(ManagerInfo _info)
    {
        info = _info;
        txtName.text = info.GetName();
        string color = "FF904C";
        // Uses the same percent rule as the manager card: the upgrade cost reduction skills show
        // (1 - ValueX) * 100, so 0.75 gives 25.
        float percent = info.refManager.ValueX;
    
        switch (info.skill)
        {
            case ManagerSkill.GroundUpgradeCostReduction:
            case ManagerSkill.CorridorUpgradeCostReduction:
            case ManagerSkill.ElevatorUpgradeCostReduction:
                percent = (1 - info.refManager.ValueX) * 100;
                break;
        }
        ToolMgr.SetSprite(imgSkill, info.strSkillIcon, "UI");
        ToolMgr.SetSprite(imgBorder, string.Concat("border", info.refManager.RarityID), "UI", false);
        Util.SetText(txtSkillDesc, info.strDesc, percent);

        int t_num = 0;
        string t_units = "";
        // Only the full ActiveTime is shown here; this card has no progress or cooldown display.
        ToolMgr.TimeFormat(info.refManager.ActiveTime, out t_num, out t_units, false);
        Util.SetText(txtSkillTime, "Effect: {0}", t_num + t_units);

        ManagerRarity mRarity = (ManagerRarity)info.refManager.RarityID;
        switch (mRarity)
        {
            case ManagerRarity.Junior:
                color = "54FF4C";
                break;
            case ManagerRarity.Senior:
                color = "C83CFD";
                break;
            case ManagerRarity.Executive:
                color = "FF904C";
                break;
        }

        Util.SetText(txtRarity, mRarity.ToString());
        txtRarity.color = ToolMgr.HtmlToColor(color);
        txtCost.text = info.Cost.To3LengthString();
        // All fields are filled before the window is opened.
        WindowMgr.Instance.OpenWindow<SaleManagerWindow>();
    }

    private void Update()
    {
        // The check runs only while the full button is disabled. Once an ad is ready and the
        // button is enabled, polling stops until the button is disabled again.
        if (!btnFull.enabled)
        {
            curTime += Time.deltaTime;
            if (curTime >= refreshTime)
            {
                curTime = 0;
                RefreshBtn();
            }
        }
    }

    public void RefreshBtn()
    {
        bool adReady = AdManager.Instance.IsRewardADReady(true);
        // Logs the display event the first time an ad is found ready during this opening; later
        // checks skip it.
        if(!sendFB && adReady)
        {
            sendFB = true;
            GameAnalytics.Instance.Log_AD_DisPlay(ADType.SaleManager);
        }
        btnFull.GetComponent<Image>().color = adReady ? Color.white : Color.gray;
        btnFull.enabled = adReady;
    }
}
