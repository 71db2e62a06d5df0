/*
 * Shows the manager assigned to one post and castle, a scrolling list of managers that can be used
 * there, and a hire button priced from the post's info. SetPost must follow InitCtrl: it loads the
 * post info for the current area, finds the current manager by post type, then runs OnPreOpen to
 * fill the list and cost and re-register listeners. Messages keep the view current: an assignment
 * to this post and castle swaps the shown manager, gold changes re-check affordability, and a
 * change in usable managers resizes the list. Timers are redrawn about once per second.
 */
using CircularScrollView;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ManagerPanel : MonoBehaviour
{
    #region 属性字段

    /// <summary>
    /// Null until SetPost runs; the list callback, hire click and cost refresh return early while
    /// it is null.
    /// </summary>
    MgrPostInfo curPostInfo;
    public int curCastleID = 0;
    /// <summary>
    /// OnHireClick passes whether this is 0 to Hire.
    /// </summary>
    public int curManagerSid = 0;
    ManagerInfo curManagerInfo;
    ManagerView curView;
    GameObject managerPrefab;
    Button btnHire;
    Image imgBtnLock;
    Text txtCost;
    Transform curManager;
    UICircularScrollView circularScrollView;
    /// <summary>
    /// Selects how SetPost finds the current manager; a post other than Castle or Elevator leaves
    /// curManagerSid as it was.
    /// </summary>
    public ManagerPost curPost = ManagerPost.Castle;
    #endregion

    #region 公开方法
    public void InitCtrl()
    {
        managerPrefab = Util.GetChildControl<Transform>(gameObject, "scroll/panel/list/manager").gameObject;
        managerPrefab.SetActive(false);
        btnHire = Util.GetChildControl<Button>(gameObject, "btnHire");
        imgBtnLock = Util.GetChildControl<Image>(gameObject, "btnHire/imgLock");
        txtCost = Util.GetChildControl<Text>(gameObject, "btnHire/txtCost");
        curManager = Util.GetChildControl<Transform>(gameObject, "scroll/panel/Cur/curManager");
        curView = Util.AddMissingComponent<ManagerView>(curManager.gameObject);
        // The current-manager view is set up with true, while list cells use false.
        curView.Init(this, true);
        circularScrollView = Util.GetChildControl<UICircularScrollView>(gameObject, "scroll");
        circularScrollView.m_Direction = e_Direction.Vertical;
        circularScrollView.m_Spacing = 10;
        circularScrollView.outRanageOffsetY = 350;
        circularScrollView.panelSizeOffsetY = 350;
        circularScrollView.m_CellGameObject = managerPrefab;
        circularScrollView.m_IsShowArrow = false;
        circularScrollView.Init(NormalCallBack);
    }

    /// <summary>
    /// The scroll view calls this to fill each cell, and index is treated as starting at 1: index 1
    /// shows canUseList[0]. An empty list leaves the cell untouched.
    /// </summary>
    void NormalCallBack(GameObject cell, int index)
    {
        if (curPostInfo == null)
            return;
        List<ManagerInfo> infos = curPostInfo.canUseList;
        if (infos.Count > 0)
        {
            ManagerInfo info = infos[index - 1];
            ManagerView manager = Util.AddMissingComponent<ManagerView>(cell);
            manager.Init(this, false);
            manager.SetData(info);
        }
    }

    /// <summary>
    /// Called from SetPost rather than by Unity, so it runs again for each post or castle shown.
    /// </summary>
    void OnPreOpen()
    {
        if (curPostInfo != null)
        {
            circularScrollView.ShowList(curPostInfo.canUseList.Count);
            circularScrollView.UpdateList();
        }
        RefreshList();
        RefreshCost();
        // Listeners are added on every SetPost and removed in OnDisable; the ones of an earlier
        // SetPost while the panel stays enabled are removed first.
        ClearMsg();
        InitMsg();
    }

    void OnDisable()
    {
        ClearMsg();
    }
    #region Msg

    void InitMsg()
    {
        Send.RegisterMsg(SendType.AssignedManager, AssignedManager);
        Send.RegisterMsg(SendType.GoldChange, GoldChange);
        Send.RegisterMsg(SendType.CanUseManagerChange, CanUseManagerChange);
        btnHire.onClick.AddListener(OnHireClick);
    }

    void ClearMsg()
    {
        Send.UnregisterMsg(SendType.AssignedManager, AssignedManager);
        Send.UnregisterMsg(SendType.GoldChange, GoldChange);
        Send.UnregisterMsg(SendType.CanUseManagerChange, CanUseManagerChange);
        btnHire.onClick.RemoveListener(OnHireClick);
    }


    private void AssignedManager(object[] objs)
    {
        // The payload is the post, the new manager SID and the castle ID (0 for the carrier);
        // only an assignment to this panel's post and castle is shown.
        ManagerPost post =(ManagerPost)objs[0];
        int newSid = (int)objs[1];
        int castleID = (int)objs[2];
        if (post == curPost && castleID == curCastleID)
            RefreshCurInfo(newSid);
    }


    private void GoldChange(object[] objs)
    {
        RefreshCost();
    }
    private void CanUseManagerChange(object[] objs)
    {
        // Resizes the list to the current number of usable managers.
        circularScrollView.ShowList(curPostInfo.canUseList.Count);
    }
    #endregion

    private void OnHireClick()
    {
        if (curPostInfo == null)
            return;
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        // After hiring, the list and cost are redrawn at once, since the cost and the set of
        // managers may have changed.
        curPostInfo.Hire(curManagerSid == 0, curCastleID);
        RefreshList();
        RefreshCost();
    }

    void RefreshList()
    {
        curManager.gameObject.SetActive(curManagerInfo != null);
        if (curManagerInfo != null)
        {
            curView.SetData(curManagerInfo);
        }
        if(curPostInfo != null)
        circularScrollView.UpdateList();
    }
    float curTime = 0;
    float refreshTime = 1;
    void Update()
    {
        // Once a second the current manager's timer and the list are redrawn.
        curTime += Time.deltaTime;
        if (curTime >= refreshTime)
        {
            curTime = 0;
            RefreshTime();
        }
    }
    void RefreshTime()
    {
        if (curManagerInfo != null)
        {
            curView.RefreshTime();
        }
        circularScrollView.UpdateList();
    }
    void RefreshCost()
    {
        if (curPostInfo == null) return;
        bool enough = curPostInfo.CanHire();
        imgBtnLock.gameObject.SetActive(!enough);
        // Disabling the Button component blocks clicks while the lock icon and red price show that
        // the cost cannot be paid.
        btnHire.enabled = enough;
        txtCost.color = enough ? Color.white : Color.red;
        txtCost.text = curPostInfo.cost.To3LengthString();
    }
    /// <summary>
    /// Castle ID 0 is the default; the post info comes from the current area, so it is read again
    /// on each call.
    /// </summary>
    public void SetPost(int _castleID = 0)
    {
        curCastleID = _castleID;
        int areaID = Singleton<AreaMgr>.Instance.CurAreaID;
        curPostInfo = Singleton<ManagerMgr>.Instance.GetPostInfo(areaID, curPost);
        switch (curPost)
        {
            case ManagerPost.Castle:
                curManagerSid = Singleton<CastleMgr>.Instance.GetCastleInfo(areaID, curCastleID).CurManagerSID;
                break;
            case ManagerPost.Elevator:
                curManagerSid = Singleton<ElevatorMgr>.Instance.GetInfo(areaID).CurManagerSID;
                break;
        }
        // A manager SID matching no manager gives a null curManagerInfo, which hides the
        // current-manager view in RefreshList.
        curManagerInfo = curPostInfo.GetManagerInfo(curManagerSid);
        OnPreOpen();
    }
    public void RefreshCurInfo(int sid)
    {
        // Swaps the shown manager without reloading the post info, then redraws the view and its
        // timer at once.
        curManagerSid = sid;
        curManagerInfo = curPostInfo.GetManagerInfo(curManagerSid);
        RefreshList();
        RefreshTime();
    }
    #endregion
}
