using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared upgrade panel: the stat rows, the x1/x10/x50/Max level buttons, the cost with its lock,
/// the free upgrade after a rewarded video and the super cash bonus bar. A subclass sets
/// listLength, works out lvUpCount for selectType and fills the rows and the cost.
/// </summary>
public class UpgradeWindow<T> : BaseWindowWrapper<T> where T : BaseWindow
{
    protected int listLength;
    protected Text txtTitle;
    protected List<UpgradeItemView> viewList = new List<UpgradeItemView>();
    protected int lvUpCount;
    protected LevelBtnType selectType = LevelBtnType.x1;
    protected Text txtLvUpCount;
    protected Text txtCost;
    protected Button btnUpgrade;
    protected Image imgLock;
    protected Button btnFreeUpgrade;

    GameObject itemPrefab;
    Button btnClose;
    List<Button> levelBtnList = new List<Button>();
    Text txtFreeUpgrade;
    Image imgBonusFill;
    Text txtBonus;
    Text txtBonusReward;

    protected override void InitCtrl()
    {
        txtTitle = Util.GetChildControl<Text>(gameObject, "imgBG/txtTitle");
        itemPrefab = Util.GetChildControl<Transform>(gameObject, "imgBG/Info/item").gameObject;
        // The template is only a source for the rows.
        itemPrefab.SetActive(false);
        txtLvUpCount = Util.GetChildControl<Text>(gameObject, "imgBG/txtLvUpCount");
        btnUpgrade = Util.GetChildControl<Button>(gameObject, "imgBG/btnUpgrade");
        txtCost = Util.GetChildControl<Text>(gameObject, "imgBG/btnUpgrade/txtCost");
        imgLock = Util.GetChildControl<Image>(gameObject, "imgBG/btnUpgrade/imgLock");
        btnFreeUpgrade = Util.GetChildControl<Button>(gameObject, "imgBG/btnFreeUpgrade");
        txtFreeUpgrade = Util.GetChildControl<Text>(gameObject, "imgBG/btnFreeUpgrade/Text");
        btnClose = Util.GetChildControl<Button>(gameObject, "imgBG/btnClose");
        imgBonusFill = Util.GetChildControl<Image>(gameObject, "imgBG/Bonus/imgFill");
        txtBonus = Util.GetChildControl<Text>(gameObject, "imgBG/Bonus/txtProgress");
        txtBonusReward = Util.GetChildControl<Text>(gameObject, "imgBG/Bonus/txtReward");
        // The level buttons are named after LevelBtnType; their listeners last as long as the window.
        foreach (LevelBtnType type in Enum.GetValues(typeof(LevelBtnType)))
        {
            Button btn = Util.GetChildControl<Button>(gameObject, "imgBG/Level/" + type);
            btn.onClick.AddListener(() => {
                SoundMgr.Instance.PlaySound("click");
                SelectLevelBtn(type);
            });
            levelBtnList.Add(btn);
        }
        RefreshLevelBtn();
    }

    /// <summary>
    /// Makes the rows still missing. The subclass has read its info before this, for
    /// RefreshFreeUpgradeBtn.
    /// </summary>
    protected override void OnPreOpen()
    {
        for (int i = viewList.Count; i < listLength; i++)
        {
            GameObject go = Instantiate(itemPrefab, itemPrefab.transform.parent);
            go.SetActive(true);
            viewList.Add(new UpgradeItemView(go));
        }
        // No free levels are known here; a subclass that gives some overrides RefreshFreeUpgradeBtn.
        RefreshFreeUpgradeBtn(0);
    }

    protected override void InitMsg()
    {
        btnUpgrade.onClick.AddListener(OnUpgradeClick);
        btnFreeUpgrade.onClick.AddListener(OnFreeUpgradeClick);
        btnClose.onClick.AddListener(OnCloseClick);
    }

    protected override void ClearMsg()
    {
        btnUpgrade.onClick.RemoveListener(OnUpgradeClick);
        btnFreeUpgrade.onClick.RemoveListener(OnFreeUpgradeClick);
        btnClose.onClick.RemoveListener(OnCloseClick);
    }

    #region Level

    public virtual void SelectLevelBtn(LevelBtnType type)
    {
        selectType = type;
        RefreshLevelBtn();
    }

    void RefreshLevelBtn()
    {
        for (int i = 0; i < levelBtnList.Count; i++)
        {
            levelBtnList[i].GetComponent<Image>().color = i == (int)selectType ? Color.white : Color.gray;
        }
    }

    protected virtual void OnUpgradeClick()
    {
        SoundMgr.Instance.PlaySound("click");
    }

    #endregion

    #region Free Upgrade

    /// <summary>
    /// The free levels come after a rewarded video, through the ad SDK's "免费升级" callback.
    /// </summary>
    void OnFreeUpgradeClick()
    {
        SoundMgr.Instance.PlaySound("click");
        SDKManager.GetInstance().VideoSta = "免费升级";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    /// <summary>
    /// Other ad windows listening for CheckAD refresh their buttons after the ad is used.
    /// </summary>
    protected virtual void SuccessAD()
    {
        Send.SendMsg(SendType.CheckAD);
    }

    /// <summary>
    /// Shows the free upgrade button, or hides it when the budget reaches no level.
    /// </summary>
    protected virtual void RefreshFreeUpgradeBtn(int count = 1)
    {
        btnFreeUpgrade.gameObject.SetActive(count > 0);
        Util.SetText(txtFreeUpgrade, "Free Upgrade");
    }

    #endregion

    /// <summary>
    /// The bar fills with the levels gained since the last bonus level toward the next one; reward
    /// is the super cash that the selected step would earn. A maxed stat shows a full bar.
    /// </summary>
    protected void RefreshCashBonusProgress(int preBonusLv, int curCount, int nextBonusLv, int reward, bool anim,
        bool isMax)
    {
        int span = nextBonusLv - preBonusLv;
        float progress = isMax || span <= 0 ? 1 : (float)curCount / span;
        if (anim)
            imgBonusFill.DOFillAmount(progress, 0.3f);
        else
            imgBonusFill.fillAmount = progress;
        Util.SetText(txtBonus, isMax ? "Max" : "{0}/{1}", curCount, span);
        txtBonusReward.text = "+" + reward;
        txtBonusReward.gameObject.SetActive(!isMax);
    }

    void OnCloseClick()
    {
        SoundMgr.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.CloseWindow<T>();
    }
}
