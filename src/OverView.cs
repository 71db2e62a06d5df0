/*
 * Manager panel that shows either a "none" text or the manager's name, rarity, skill description
 * and skill timer. SetData switches between these two views. When the panel is built with a
 * nonzero castle ID, SetData also fills in that castle's income per second and its share of the
 * area's total income. RefreshTime reads the manager's state and progress to drive the slider, the
 * time text and the skill button. Clicking the skill calls UseSkill and refreshes the timer at
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OverView
{
    //控件
    GameObject go;
    Transform infoPlane;
    Text txtNone;
    Text txtTotal;
    Text txtRatio;
    Image imgIcon;
    Image imgBorder;
    Text txtName;
    Text txtRarity;
    Image imgSkill;
    Text txtTime;
    Text txtDesc;
    Slider slider;
    Image imgSlider;
    Button btnSkill;

    ManagerInfo info;
    //公有变量
    public ManagerState state;
    //变量
    int timeNum = 0;
    string timeUnits = "";
    float progress = 0;
    TimeSpan ts;
    /// <summary>
    /// A value of 0 turns off the castle income and ratio texts.
    /// </summary>
    int castleID = 0;

    public OverView(GameObject _go, int _castleID = 0)
    {
        go = _go;
        castleID = _castleID;
        infoPlane = Util.GetChildControl<Transform>(go, "Info");
        txtNone = Util.GetChildControl<Text>(go, "txtNone");
        txtTotal = Util.GetChildControl<Text>(go, "Total/txtTotal");
        txtRatio = Util.GetChildControl<Text>(go, "Total/txtRatio");
        imgIcon = Util.GetChildControl<Image>(go, "Info/imgIcon");
        imgBorder = Util.GetChildControl<Image>(go, "Info/imgBorder");
        txtName = Util.GetChildControl<Text>(go, "Info/txtName");
        txtRarity = Util.GetChildControl<Text>(go, "Info/txtRarity");
        imgSkill = Util.GetChildControl<Image>(go, "Info/Skill");
        txtTime = Util.GetChildControl<Text>(go, "Info/Skill/panel/txtTime");
        txtDesc = Util.GetChildControl<Text>(go, "Info/Skill/panel/txtDesc");
        slider = Util.GetChildControl<Slider>(go, "Info/Skill/panel/Slider");
        imgSlider = Util.GetChildControl<Image>(go, "Info/Skill/panel/Slider/Fill Area/Fill");
        btnSkill = Util.GetChildControl<Button>(go, "Info/Skill");

        btnSkill.onClick.AddListener(OnSkillClick);        
    }

    public void SetData(ManagerInfo _info)
    {
        info = _info;
        //UI显示
        txtNone.gameObject.SetActive(info == null);
        infoPlane.gameObject.SetActive(info != null);

        //有管理数据
        if (info != null)
        {
            //刷新UI
            txtName.text = info.GetName();
            txtRarity.text = info.refManager.RarityID.ToString();
            RefreshInfo();
            //刷新技能
            RefreshTime();
        }

        //商店管理判断
        if(castleID != 0)
        {
            RefreshStoreTotal();
        }
        //启动
        go.SetActive(true);
    }

    public void ClearData()
    {
        go.SetActive(false);
    }

    public void OnSkillClick()
    {
        if(info != null)
        {
            SoundMgr.Instance.PlaySound("click");
            info.UseSkill();
            RefreshTime();
        }
    }

    public void RefreshInfo()
    {
        if (info == null) return;

        float factor = info.refManager.ValueX;
        switch (info.skill)
        {
            case ManagerSkill.GroundUpgradeCostReduction:
            case ManagerSkill.CorridorUpgradeCostReduction:
            case ManagerSkill.ElevatorUpgradeCostReduction:
                // Cost-reduction skills store the remaining cost multiplier, which is turned into
                // a percentage off: a ValueX of 0.8 gives (1 - 0.8) * 100 = 20 for the
                // description.
                factor = (1 - factor) * 100;
                break;
        }
        ToolMgr.SetSprite(imgBorder, "border" + info.refManager.RarityID, "UI");
        ToolMgr.SetSprite(imgSkill, info.strSkillIcon, "UI");
        Util.SetText(txtDesc, info.strDesc, factor);


        //类型
        string rarityColor = "FF904C";
        ManagerRarity rarity = (ManagerRarity)info.refManager.RarityID;
        switch (rarity)
        {
            case ManagerRarity.Junior:
                rarityColor = "54FF4C";
                break;
            case ManagerRarity.Senior:
                rarityColor = "C83CFD";
                break;
            case ManagerRarity.Executive:
                rarityColor = "FF904C";
                break;
        }

        // The enum name overwrites the numeric rarity ID written in SetData.
        Util.SetText(txtRarity, rarity.ToString());
        txtRarity.color = ToolMgr.HtmlToColor(rarityColor);
    }

    public void RefreshTime()
    {
        if (info == null) return;

        state = info.state;
        progress = info.GetProgress();
        // The slider is hidden while idle, and its value is still written.
        slider.gameObject.SetActive(info.state != ManagerState.Idle);
        slider.value = progress;
        switch (state)
        {
            case ManagerState.Idle:
                ToolMgr.TimeFormat(info.refManager.ActiveTime, out timeNum, out timeUnits);
                Util.SetText(txtTime, "Effect: {0}", timeNum + timeUnits);
                break;
            case ManagerState.Use:
                // In Use, the shown time is ActiveTime * progress. For example, 600 * 0.5 = 300 s
                // displays as "0:05:00", because hours are not zero-padded.
                ts = TimeSpan.FromSeconds(info.refManager.ActiveTime * progress);
                // Days are folded into hours, so 90061 s (1 day, 1 h, 1 min, 1 s) displays as
                // "25:01:01".
                Util.SetText(txtTime, "Effect: {0}", ts.Hours + 24 * ts.Days + ":" + ts.ToString(@"mm\:ss"));
                break;
            case ManagerState.CoolDown:
                // Cooldown counts down as progress rises. With a Cooldown of 300 and progress of
                // 0.2, 240 s remain and "Ready in 0:04:00" is shown.
                ts = TimeSpan.FromSeconds(info.refManager.Cooldown * (1 - progress));
                Util.SetText(txtTime, "Ready in {0}", ts.Hours + 24 * ts.Days + ":" + ts.ToString(@"mm\:ss"));
                break;
        }

        imgSlider.color = ToolMgr.HtmlToColor(state == ManagerState.CoolDown ? "9D9D9D" : "00E50E");
        btnSkill.GetComponent<Image>().color = state == ManagerState.Idle ? Color.white : Color.gray;
        // The skill can be clicked only while idle, and the gray tint matches this.
        btnSkill.enabled = state == ManagerState.Idle;
    }

    void RefreshStoreTotal()
    {
        //数据
        int areaID = AreaMgr.Instance.CurAreaID;
        CastleInfo castleInfo = CastleMgr.Instance.GetCastleInfo(areaID, castleID);
        if (castleInfo == null) return;

        BigNumber total = new BigNumber();
        // The total stays zero while no manager is assigned (CurManagerSID is 0), which shows
        // "0/s".
        if(castleInfo.CurManagerSID != 0)
        {
            total.SetNumber(castleInfo.TotalGain(castleInfo.Level));
        }
        txtTotal.text = total.To3LengthString() + "/s";

        //比率
        BigNumber areaTotal = CastleMgr.Instance.GetTotalGain(areaID, false);
        // A zero area total gives 0% instead of a division. Otherwise the ratio is clamped to
        // 0..1, so 50/s out of 200/s gives 0.25 and shows "25.0%".
        float ratio = areaTotal.Number == 0? 0 : Mathf.Clamp((float)(total / areaTotal).Number, 0, 1);
        txtRatio.text = (ratio * 100).ToString("0.0") + "%";
    }
}
