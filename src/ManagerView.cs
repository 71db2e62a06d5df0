/*
 * Shows one manager card with name, rarity, skill description and skill timer, and passes button
 * presses on to the ManagerInfo. Init must run before SetData: it caches child controls and adds
 * listeners. SetData stores the info and runs RefreshInfo and RefreshTime, and RefreshTime can be
 * called again to move the timer. isCurManager is fixed at Init and decides whether the skill
 * button acts and which id the assign button sends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ManagerView : MonoBehaviour
{
    private Image imgIcon;      //图标
    private Image imgBorder;    //边框
    private Text txtName;       //人名
    private Text txtRarity;       //稀有度
    private Image imgSkill;
    private Text txtTime;       //技能时间
    private Text txtDesc;       //技能描述
    private Slider sliderFill;  //滚动条
    private Image imgSlider;    //滚动条

    private Button btnAssign;   //分配按钮
    private Button btnSkill;    //技能按钮
    private Button btnSale;    //出售按钮


    private ManagerInfo info;   //数据
    private ManagerState state;

    private int timeNum = 0;
    private string timeUnits = "";
    private System.TimeSpan ts;
    private float progress = 0;
    /// <summary>
    /// Set only in Init. It decides both the id sent on assign and whether a skill click does
    /// anything.
    /// </summary>
    private bool isCurManager = false;      //是否是当前员工显示

    private ManagerPanel managerPanel;

    private void OnDestroy()
    {
        // Removes the listeners that Init added. It relies on Init having found the buttons.
        ClearData();
    }

    public void Init(ManagerPanel _managerPanel,  bool _isCurManager = false)
    {
        // imgIcon acts as the "already initialised" check, so a second call neither adds listeners
        // again nor changes managerPanel or isCurManager.
        if (imgIcon != null)
            return;
        managerPanel = _managerPanel;
        isCurManager = _isCurManager;
        imgIcon = Util.GetChildControl<Image>(gameObject, "imgIcon");
        imgBorder = Util.GetChildControl<Image>(gameObject, "imgBorder");
        txtName = Util.GetChildControl<Text>(gameObject, "txtName");
        txtRarity = Util.GetChildControl<Text>(gameObject, "txtRarity");
        imgSkill = Util.GetChildControl<Image>(gameObject, "Skill");
        txtTime = Util.GetChildControl<Text>(gameObject, "Skill/panel/txtTime");
        txtDesc = Util.GetChildControl<Text>(gameObject, "Skill/panel/txtDesc");
        sliderFill = Util.GetChildControl<Slider>(gameObject, "Skill/panel/Slider");
        imgSlider = Util.GetChildControl<Image>(gameObject, "Skill/panel/Slider/Fill Area/Fill");

        btnAssign = Util.GetChildControl<Button>(gameObject, "btnAssign");
        btnSkill = Util.GetChildControl<Button>(gameObject, "Skill");
        btnSale = Util.GetChildControl<Button>(gameObject, "btnSale");

        btnAssign.onClick.AddListener(OnAssignClick);
        btnSkill.onClick.AddListener(OnSkillClick);
        btnSale.onClick.AddListener(OnSaleClick);
    }

    public void SetData(ManagerInfo _info)
    {
        info = _info;
        txtName.text = info.GetName();
        txtRarity.text = info.refManager.RarityID.ToString();
        ToolMgr.SetSprite(imgBorder, string.Concat("border", info.refManager.RarityID), "UI", false);
        RefreshInfo();
        RefreshTime();
    }

    public void ClearData()
    {
        btnAssign.onClick.RemoveListener(OnAssignClick);
        btnSkill.onClick.RemoveListener(OnSkillClick);
        btnSale.onClick.RemoveListener(OnSaleClick);
    }

    /// <summary>
    /// 分配按钮
    /// </summary>
    private void OnAssignClick()
    {
        SoundMgr.Instance.PlaySound("click");
        // The current-manager card sends 0 instead of its Sid, together with the panel's
        // curCastleID.
        int id = isCurManager ? 0 : info.Sid;
        info.postInfo.AssignManager(id, managerPanel.curCastleID);
    }

    /// <summary>
    /// 技能按钮
    /// </summary>
    private void OnSkillClick()
    {
        if (isCurManager)
        {
            SoundMgr.Instance.PlaySound("click");
            info.UseSkill();
            // RefreshTime runs right after UseSkill, so the button greys out and the timer shows
            // the new state at once.
            RefreshTime();
        }
    }

    private void OnSaleClick()
    {
        if(info != null)
        {
            SaleManagerWindow.Instance.Open(info);
        }
    }

    public void RefreshInfo()
    {
        // The description is formatted with percent. For the three upgrade cost reduction skills,
        // ValueX becomes the reduction shown; for example, ValueX 0.8 gives (1 - 0.8) * 100 = 20.
        // Every other skill shows ValueX unchanged.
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
        Util.SetText(txtDesc, info.strDesc, percent);
        // This starting colour stays for any rarity ID outside the three listed cases; Executive
        // sets the same value explicitly.
        string color = "FF904C";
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
    }

    public void RefreshTime()
    {
        state = info.state;
        progress = info.GetProgress();
        // The slider is hidden while the skill is idle; in the other states it shows GetProgress.
        sliderFill.gameObject.SetActive(info.state != ManagerState.Idle);
        sliderFill.value = progress;
        switch (state)
        {

            case ManagerState.Idle:
                ToolMgr.TimeFormat(info.refManager.ActiveTime, out timeNum, out timeUnits, false);
                Util.SetText(txtTime, "Effect: {0}", timeNum + timeUnits);
                break;
            case ManagerState.Use:
                // The time shown is ActiveTime scaled by progress. For example, ActiveTime 300
                // with progress 0.4 gives 120 s, shown as "0:02:00".
                ts = System.TimeSpan.FromSeconds(info.refManager.ActiveTime * progress);
                // Days are added into the hour count so spans over a day do not wrap; for example,
                // 90000 s is 1 day and 1 hour and prints "25:00:00".
                Util.SetText(txtTime, "Effect: {0}", ts.Hours + 24 * ts.Days + ":" + ts.ToString(@"mm\:ss"));
                break;
            case ManagerState.CoolDown:
                // The cooldown counts down as progress rises. For example, Cooldown 600 with
                // progress 0.25 leaves 450 s, shown as "0:07:30".
                ts = System.TimeSpan.FromSeconds(info.refManager.Cooldown * (1 - progress));
                Util.SetText(txtTime, "Ready in {0}", ts.Hours + 24 * ts.Days + ":" + ts.ToString(@"mm\:ss"));
                break;
        }
        imgSlider.color = ToolMgr.HtmlToColor(state == ManagerState.CoolDown ? "9D9D9D" : "00E50E");  //进度条颜色
        btnSkill.GetComponent<Image>().color = state == ManagerState.Idle ? Color.white : Color.gray;
        // Only an idle skill can be pressed. Disabling the Button component stops OnSkillClick
        // from firing, and the image is greyed to match.
        btnSkill.enabled = state == ManagerState.Idle; 
    }
}
