/*
 * Shows a summary of the current area's managers: the barn manager view plus one view per castle,
 * with per-second gain totals for each. Views are filled when the window is about to open, and
 * castle views are created from a hidden template only when the list grows beyond what already
 * exists. Update counts elapsed time and refreshes every view's timer and the activate button once
 * per refreshTime. The activate button triggers every view's skill at once and is enabled only
 * while at least one manager is idle.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OverViewWindow : BaseWindowWrapper<OverViewWindow>
{
    private OverView barnManagerView;
    private Text txtBarnTotal;
    private Text txtCastleTotal;
    private GameObject castleView;
    private List<OverView> viewList = new List<OverView>();

    private Button btnClose;
    private Button btnActivate;

    private float curTime = 0.0f;
    private float refreshTime = 1.0f;

    protected override void InitCtrl()
    {
        txtBarnTotal = Util.GetChildControl<Text>(this.gameObject, "scroll/panel/Barn/Top/Total/Text");
        txtCastleTotal = Util.GetChildControl<Text>(this.gameObject, "scroll/panel/Castle/Top/Total/Text");
        castleView = Util.GetChildControl<Transform>(this.gameObject, "scroll/panel/Castle/list/manager").gameObject;
        // The hidden row serves only as the clone source for castle views.
        castleView.SetActive(false);
        // The barn view is given ID 0 rather than a castle ID.
        barnManagerView = new OverView(Util.GetChildControl<Transform>(this.gameObject, "scroll/panel/Barn/manager").gameObject, 0);

        btnClose = Util.GetChildControl<Button>(this.gameObject, "btnClose");
        btnActivate = Util.GetChildControl<Button>(this.gameObject, "btnActivate");
    }

    protected override void OnPreOpen()
    {
        RefreshTotal();
        RefreshList();
        RefreshBtn();
    }

    protected override void OnOpen()
    {
       
    }
   


    protected override void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
        btnActivate.onClick.AddListener(OnActivateClick);
    }
    protected override void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
        btnActivate.onClick.RemoveListener(OnActivateClick);
    }

    private void OnCloseClick()
    {
        SoundMgr.Instance.PlaySound("click");
        WindowMgr.Instance.CloseWindow<OverViewWindow>();

        BattleMgr.Instance.ShowInterAD();
    }

    private void OnActivateClick()
    {
        SoundMgr.Instance.PlaySound("click");
        btnActivate.transform.localScale = Vector3.one;
        btnActivate.transform.DOScale(Vector3.one * 1.1f, 0.25f).OnComplete(() =>
        {
            btnActivate.transform.DOScale(Vector3.one, 0.25f);
        });

        barnManagerView.OnSkillClick();
        for (int i = 0; i < viewList.Count; i++)
        {
            viewList[i].OnSkillClick();
        }
        // Setting the timer to refreshTime makes the next Update refresh timers and the button at
        // once, instead of up to a second later.
        curTime = refreshTime;
    }



    private void RefreshList()
    {
        int curAreaID = AreaMgr.Instance.CurAreaID;
        barnManagerView.SetData(ManagerMgr.Instance.GetPostInfo(curAreaID, ManagerPost.Elevator)
            .GetManagerInfo(ElevatorMgr.Instance.GetInfo(curAreaID).CurManagerSID));
        List<int> list = CastleMgr.Instance.GetCastleList(curAreaID);
        OverView view = null;
        CastleInfo info;
        for (int i = 0; i < list.Count; i++)
        {
            info = CastleMgr.Instance.GetCastleInfo(curAreaID, list[i]);
            // Existing views are reused by index, so reopening only instantiates rows for castles
            // beyond the current count. For example, 3 views and 5 castles reuse 3 and clone 2.
            if (viewList.Count > i)
            {
                view = viewList[i];
            }
            else
            {
                // The clone is parented beside the template, and its castle ID is set only at
                // creation.
                view = new OverView(Object.Instantiate(castleView, castleView.transform.parent), info.castleID);
                viewList.Add(view);
            }
            view.SetData(ManagerMgr.Instance.GetPostInfo(curAreaID, ManagerPost.Castle).GetManagerInfo(info.CurManagerSID));
        }

        // Leftover views from a larger earlier list are cleared rather than destroyed, so they can
        // be reused later.
        for (int i = list.Count; i < viewList.Count; i++)
        {
            viewList[i].ClearData();
        }
    }

    private void RefreshTotal()
    {
        int curAreaID = AreaMgr.Instance.CurAreaID;
        txtBarnTotal.text = ElevatorMgr.Instance.GetInfo(curAreaID).totalGain.To3LengthString() + "/s";
        txtCastleTotal.text = CastleMgr.Instance.GetTotalGain(curAreaID, false).To3LengthString() + "/s";
    }

    private void Update()
    {
        curTime += Time.deltaTime;
        // Throttles view refreshes to once per refreshTime seconds rather than every frame.
        if(curTime >= refreshTime)
        {
            curTime = 0.0f;
            barnManagerView.RefreshTime();
            for (int i = 0; i < viewList.Count; i++)
            {
                viewList[i].RefreshTime();
            }
            RefreshBtn();
        }
    }


    private void RefreshBtn()
    {
        bool anyIdle = false;
        for (int i = 0; i < viewList.Count; i++)
        {
            if(viewList[i].state == ManagerState.Idle)
            {
                anyIdle = true;
                break;
            }
        }

        // The barn manager counts too, so an idle barn alone enables the button.
        if(barnManagerView.state == ManagerState.Idle)
        {
            anyIdle = true;
        }

        btnActivate.GetComponent<Image>().color = anyIdle ? Color.white: Color.gray;
        // Disabling the component blocks clicks, while the gray color shows that state.
        btnActivate.enabled = anyIdle;
    }


}
