/*
 * Draws one area slot on a world map and handles taps on it. The constructor looks up child
 * controls by path under the given GameObject, wires the click, runs Refresh and then activates
 * the object. Refresh hides the area behind the unknown marker until the previous area is
 * unlocked, and shows either the unlock cost or the pending offline coins. It also marks the
 * current area. OnClick either asks the owning WorldView to show buttons for this area or tries to
 * unlock it, then asks MapWindow to refresh its list.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AreaView
{
    private GameObject go;
    private Image imgSelect;
    private Image imgUnknow;
    private Transform State;
    private Image imgIcon;
    private Text txtName;
    private Image imgLock;
    private Image imgCostCoin;
    private Text txtCost;
    private Image imgCur;
    private Image imgCurCoin;
    private Text txtCurCoin;
    private Button btnClick;

    private AreaInfo info;
    private AreaInfo preInfo;
    private AreaOffline offline;
    private WorldView worldView;
    private bool isCurArea = false;

    /// <summary>
    /// Holds the offline reward last read in Refresh. It starts at zero and is only updated while
    /// the area is unlocked, so a locked area keeps showing the old value.
    /// </summary>
    private BigNumber offlineReward = new BigNumber(null, 0);

    public AreaView(GameObject _go, AreaInfo _info, AreaInfo _preInfo, WorldView _worldView)
    {
        go = _go;
        info = _info;
        preInfo = _preInfo;
        worldView = _worldView;
        // The offline record is looked up once by area ID and reused by every Refresh.
        offline = OfflineMgr.Instance.GetAreaOffline(info.refArea.AreaID);
        imgSelect = Util.GetChildControl<Image>(go, "imgSelect");
        imgUnknow = Util.GetChildControl<Image>(go, "imgUnknow");
        State = Util.GetChildControl<Transform>(go, "State");
        imgIcon = Util.GetChildControl<Image>(State.gameObject, "imgIcon");
        txtName = Util.GetChildControl<Text>(State.gameObject, "txtName");
        imgLock = Util.GetChildControl<Image>(State.gameObject, "imgLock");
        imgCostCoin = Util.GetChildControl<Image>(imgLock.gameObject, "Image");
        txtCost = Util.GetChildControl<Text>(imgLock.gameObject, "txtCost");
        imgCur = Util.GetChildControl<Image>(State.gameObject, "imgCur");
        imgCurCoin = Util.GetChildControl<Image>(imgCur.gameObject, "imgCoin");
        txtCurCoin = Util.GetChildControl<Text>(imgCur.gameObject, "txtCoin");
        btnClick = Util.GetChildControl<Button>(go, "Button");
        btnClick.onClick.AddListener(OnClick);
        Refresh();
        go.SetActive(true);
    }

    public void Refresh()
    {
        // The first area of a world has no predecessor (null), so its unknown marker and State
        // panel keep whatever state the prefab gives them.
        if (preInfo != null)
        {
            imgUnknow.gameObject.SetActive(!preInfo.IsUnlock);
            State.gameObject.SetActive(preInfo.IsUnlock);
        }
        Util.SetText(txtName, info.refArea.AreaName);
        imgLock.gameObject.SetActive(!info.IsUnlock);
        // The cost colour follows CanUnlock at the moment of each Refresh, so it only changes when
        // Refresh runs again.
        txtCost.color = info.CanUnlock() ? Color.white : ToolMgr.HtmlToColor("EA2B2B");
        txtCost.text = info.cost.To3LengthString();

        if (info.IsUnlock)
        {
            // GetOffTime runs before OffLineReward is read, and its return value is not kept.
            offline.GetOffTime();
            offlineReward.SetNumber(offline.OffLineReward);
           
        }
        txtCurCoin.text = offlineReward.To3LengthString();
        // imgSelect marks the current area. imgCur, with its coin amount, appears only on other
        // areas that are unlocked.
        isCurArea = info.refArea.AreaID == AreaMgr.Instance.CurAreaID;
        imgSelect.gameObject.SetActive(isCurArea);
        imgCur.gameObject.SetActive(!isCurArea && info.IsUnlock);
    }

    private void OnClick()
    {
        // A tap on an area whose predecessor is still locked is ignored without playing the click
        // sound.
        if (preInfo != null)
        {
            if (!preInfo.IsUnlock)
            {//前置区域没开
                return;
            }
        }
        SoundMgr.Instance.PlaySound("click");
        if (info.IsUnlock)
        {
            worldView.ShowBtn(info.refArea.AreaID);
        }
        else
        {
            if(info.CanUnlock())
            {
                info.Unlock();
            }
            else
            {
               MiniTipWindow.Instance.ShowTip("Not Enough Cash");
            }
        }
        // The list refresh runs after every branch that gets past the predecessor check, including
        // the one that shows the not-enough-cash tip.
        MapWindow.Instance.RefreshList();
    }
}
