/*
 * Runs one castle's world-space widget: a progress bar, a manual click button, a manager skill
 * button with timer, and an unlock panel. The constructor looks up child controls by path and
 * wires the buttons, and Init binds the widget to a castle ID and loads its CastleInfo for the
 * current area. The cached info, mgrInfo and buildTimeInfo are shared by every refresh and click
 * handler, so Init must run before any of them can act. The unlock panel has two modes: a cost
 * purchase (level-up or super cash), or a time lock whose button changes with the BuildTimeInfo
 * state (Idle, CountTime, Complete).
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CastleUI
{
    public int castleID;
    public GameObject go;
    /// <summary>
    /// Offset is all zeros, so Init places the widget exactly at the given position; changing it
    /// shifts every castle widget by the same amount.
    /// </summary>
    Vector3 offset = new Vector3(0, 0, 0);

    Transform imgProgress;
    Image imgFill;
    Button btnClick;

    Image imgMgrIcon;
    Button btnMgrClick;
    Image imgMgrTime;
    Text txtMgrTime;

    Transform unlock;
    Button btnNormal;
    Image imgNormal;
    Text txtNormal;
    Button btnSuperCash;
    Image imgSuperCash;
    Text txtSuperCash;
    Text txtBuildTime;
    Image imgBuildFill;

    CastleInfo info;
    ManagerInfo mgrInfo;
    BuildTimeInfo buildTimeInfo;

    /// <summary>
    /// Every child path must exist under the root. Listeners are added here, once per instance, so
    /// later Init calls that reuse the widget do not stack handlers.
    /// </summary>
    public CastleUI(GameObject _go)
    {
        go = _go;
        imgProgress = Util.GetChildControl<Transform>(go, "Progress");
        imgFill = Util.GetChildControl<Image>(go, "Progress/imgFill");
        btnClick = Util.GetChildControl<Button>(go, "btnClick");
        imgMgrIcon = Util.GetChildControl<Image>(go, "btnMgrClick/imgIcon");
        btnMgrClick = Util.GetChildControl<Button>(go, "btnMgrClick");
        imgMgrTime = Util.GetChildControl<Image>(go, "MgrTime");
        txtMgrTime = Util.GetChildControl<Text>(go, "MgrTime/Text");
        unlock = Util.GetChildControl<Transform>(go, "Unlock");
        btnNormal = Util.GetChildControl<Button>(go, "Unlock/Button/btn_1");
        imgNormal = Util.GetChildControl<Image>(go, "Unlock/Button/btn_1/imgIcon");
        txtNormal = Util.GetChildControl<Text>(go, "Unlock/Button/btn_1/Text");
        btnSuperCash = Util.GetChildControl<Button>(go, "Unlock/Button/btn_2");
        imgSuperCash = Util.GetChildControl<Image>(go, "Unlock/Button/btn_2/imgIcon");
        txtSuperCash = Util.GetChildControl<Text>(go, "Unlock/Button/btn_2/Text");
        txtBuildTime = Util.GetChildControl<Text>(go, "Unlock/imgBG/txtBuildTime");
        imgBuildFill = Util.GetChildControl<Image>(go, "Unlock/imgBG/imgFill");

        btnClick.onClick.AddListener(OnBtnClick);
        btnMgrClick.onClick.AddListener(OnBtnMgrClick);
        btnNormal.onClick.AddListener(OnNormalClick);
        btnSuperCash.onClick.AddListener(OnSuperClick);
    }

    /// <summary>
    /// info is fetched first because Reset, SetMgr, SetProgress and RefreshUnlock all check it.
    /// Reset hides everything, and then SetProgress(0) shows the click button again if the castle
    /// is unlocked and has no manager.
    /// </summary>
    public void Init(int _castleID, Vector3 pos)
    {
        castleID = _castleID;
        go.transform.position = pos + offset;
        info = CastleMgr.Instance.GetCastleInfo(AreaMgr.Instance.CurAreaID, castleID);
        Reset();
        SetMgr();
        SetProgress(0);
        RefreshUnlock();
        go.SetActive(true);

        // Castle 1 gets pooled finger markers on the unlock button, the click button and the
        // castle root, each tagged with the tutorial steps it belongs to.
        if (castleID == 1)
        {
            Vector2 size = new Vector2(5, 5);
            Vector3 pos_1 = new Vector3(0.5f, -3f, 0f);
            AddTutorialFinger(size, pos_1, btnNormal.transform, new List<TutorialType>() { TutorialType.UnlockCastle });
            AddTutorialFinger(size, pos_1, btnClick.transform, new List<TutorialType>() { TutorialType.StartTraining });
            AddTutorialFinger(size, new Vector3(0, -1f, -5.5f), go.transform, new List<TutorialType>() { TutorialType.CastleLvUp, TutorialType.HireManager });
        }
    }
    void AddTutorialFinger(Vector2 _size, Vector3 _pos, Transform _parent, List<TutorialType> typeList)
    {
        FingerProxy pro = SingletonMonoBehavior<ObjectPool>.Instance.GetObj("Finger").GetComponent<FingerProxy>();
        pro.GetComponent<RectTransform>().sizeDelta = _size;
        // Setting parent keeps the world position, so localPosition is assigned afterwards to make
        // the offset relative to the new parent.
        pro.transform.parent = _parent;
        pro.transform.localPosition = _pos;
        pro.transform.localEulerAngles = Vector3.zero;
        pro.typeList = typeList;
        pro.Show();
    }

    /// <summary>
    /// progress is a 0–1 fill amount, and the bar hides at 0 or below. The fill takes one of two
    /// colours, depending on whether mgrLoadingSpeedFactor differs from 1. The manual click button
    /// shows only with no manager and no progress, so SetProgress(0.4) hides it.
    /// </summary>
    public void SetProgress(float progress)
    {
        imgFill.fillAmount = progress;
        imgProgress.gameObject.SetActive(progress > 0);
        if (info != null && info.IsUnlock())
        {
            imgFill.color = ToolMgr.HtmlToColor(info.mgrLoadingSpeedFactor != 1f ? "FFE11E" : "1EFF7D");
            btnClick.gameObject.SetActive(mgrInfo == null && progress <= 0);
            btnMgrClick.gameObject.SetActive(mgrInfo != null && mgrInfo.state == ManagerState.Idle);
        }
    }

    void OnBtnClick()
    {
        if (info != null)
        {
            // The castle ID is the only element of the payload.
            Send.SendMsg(SendType.CastleSoldierClick, new object[] { castleID });
        }
    }

    void OnBtnMgrClick()
    {
        if (mgrInfo != null)
        {
            mgrInfo.UseSkill();
        }
    }

    /// <summary>
    /// The bounce plays on every click. Time-locked castles advance by state: Idle starts the
    /// timer, CountTime requests a rewarded video, and Complete unlocks. RefreshUnlock then redraws
    /// the panel. Castles without a time lock level up by 1 when affordable.
    /// </summary>
    void OnNormalClick()
    {
        BtnAnim(btnNormal);
        if (info != null)
        {
            if (info.TimeLock)
            {
                if (buildTimeInfo != null)
                {
                    switch (buildTimeInfo.timeLockState)
                    {
                        case TimeLockState.Idle:
                            buildTimeInfo.StartTimeLock();
                            break;
                        case TimeLockState.CountTime:
                            // A finished video is picked up in Update through the SDK's unlock
                            // flag, which then calls SuccessAD.
                            if (buildTimeInfo.CanWatchRv() && AdManager.Instance.IsRewardADReady(true))
                            {
                                SDKManager.GetInstance().VideoSta = "解锁";
                                SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
                            }
                            else
                            {
                                //视屏未准备
                                MiniTipWindow.Instance.ShowTip("AD Not Ready");
                            }
                            break;
                        case TimeLockState.Complete:
                            buildTimeInfo.TimeUnLock();
                            break;
                    }
                    RefreshUnlock();
                }
            }
            else if (info.CanLvUp(1))
            {
                info.LevelUp(1);
            }
        }
    }

    /// <summary>
    /// Calls RvReduce on the current build timer, then redraws the time-lock button for its new
    /// state.
    /// </summary>
    public void SuccessAD()
    {
        SoundMgr.Instance.PlaySound("up");
        if (buildTimeInfo != null)
        {
            buildTimeInfo.RvReduce();
        }
        RefreshTimeLock();
    }

    /// <summary>
    /// Under a time lock the super-cash button calls SuperCashReduce on the build timer. Otherwise
    /// it performs the super-cash unlock when allowed.
    /// </summary>
    void OnSuperClick()
    {
        BtnAnim(btnSuperCash);
        if (info != null)
        {
            if (info.TimeLock)
            {
                if (buildTimeInfo != null)
                {
                    buildTimeInfo.SuperCashReduce();
                }
            }
            else if (info.CanSuperCashUnlock())
            {
                info.SuperCashUnlock();
            }
        }
    }

    /// <summary>
    /// Scales up to 1.25 over 0.25 s and back to 1 over another 0.25 s, so one bounce lasts 0.5 s
    /// with the defaults.
    /// </summary>
    public void BtnAnim(Button btn, float time = 0.25f, float scale = 1.25f)
    {
        btn.transform.DOScale(new Vector3(scale, scale, scale), time).OnComplete(() =>
        {
            btn.transform.DOScale(Vector3.one, time);
        });
    }

    /// <summary>
    /// Picks the manager whose SID matches CurManagerSID from the area's castle post. If the post
    /// info is missing, mgrInfo keeps its previous value. The timer is hidden here, and Update
    /// shows it again once the manager leaves Idle.
    /// </summary>
    public void SetMgr()
    {
        if (info != null)
        {
            MgrPostInfo postInfo = ManagerMgr.Instance.GetPostInfo(info.areaID, ManagerPost.Castle);
            if (postInfo != null)
            {
                mgrInfo = postInfo.GetManagerInfo(info.CurManagerSID);
                if (mgrInfo != null)
                {
                    ToolMgr.SetSprite(imgMgrIcon, mgrInfo.strSkillIcon, "UI", false);
                }
            }
            imgMgrTime.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the five sub-elements but leaves the root GameObject's active state unchanged.
    /// </summary>
    public void Reset()
    {
        imgProgress.gameObject.SetActive(false);
        btnClick.gameObject.SetActive(false);
        btnMgrClick.gameObject.SetActive(false);
        imgMgrTime.gameObject.SetActive(false);
        unlock.gameObject.SetActive(false);
    }

    public void Refresh()
    {
        if (info != null)
        {
            // Unlike SetProgress, this reads the progress from info itself instead of taking it as
            // a parameter.
            btnClick.gameObject.SetActive(mgrInfo == null && info.GetProgress() <= 0);
            btnMgrClick.gameObject.SetActive(mgrInfo != null && mgrInfo.state == ManagerState.Idle);
        }
        RefreshUnlock();
    }

    public void RefreshUnlock()
    {
        if (info != null)
        {
            // The panel is shown only for a neutral castle that is not yet unlocked.
            bool isUnlock = !info.IsUnlock() && info.IsNeutral;
            unlock.gameObject.SetActive(isUnlock);
            if (isUnlock)
            {
                buildTimeInfo = BuildTimeMgr.Instance.GetCurInfo(AreaMgr.Instance.CurAreaID);
                // The build-timer bar shows only on the castle that the area's current timer
                // belongs to. buildTimeInfo is read without a null check, so GetCurInfo must
                // return an entry whenever a locked neutral castle is displayed.
                imgBuildFill.transform.parent.gameObject.SetActive(info.TimeLock && buildTimeInfo.castleID == castleID);
                if (info.TimeLock)
                {
                    RefreshTimeLock();
                }
                else
                {
                    bool can = info.CanLvUp(1);
                    // Red text and a disabled button mark an unaffordable cost.
                    txtNormal.color = can ? Color.white : Color.red;
                    txtNormal.text = info.CountCost(1).To3LengthString();
                    btnNormal.enabled = can;
                    BigNumber superCost = info.GetUnlockSuperCost();
                    bool canSuperCashUnlock = info.CanSuperCashUnlock();
                    txtSuperCash.color = canSuperCashUnlock ? Color.white : Color.red;
                    txtSuperCash.text = superCost.To3LengthString();
                    btnSuperCash.enabled = canSuperCashUnlock;
                    // The super-cash option is hidden when its cost is zero or less.
                    btnSuperCash.gameObject.SetActive(superCost.Number > 0);
                    ToolMgr.SetSprite(imgNormal, "Icon_gold02", "UI", false);
                }
            }
        }
    }

    /// <summary>
    /// The class is not a MonoBehaviour, so its owner must call this each frame. The manager timer
    /// is visible whenever the manager is not Idle.
    /// </summary>
    public void Update()
    {
        if (mgrInfo != null)
        {
            imgMgrTime.gameObject.SetActive(mgrInfo.state != ManagerState.Idle);
            txtMgrTime.text = mgrInfo.GetTimeDesc();
        }
        // Only the widget of the castle that owns the build timer takes the flag and clears it.
        if (SDKManager.GetInstance().unlock && buildTimeInfo != null && buildTimeInfo.castleID == castleID)
        {
            SuccessAD();
            SDKManager.GetInstance().unlock = false;
        }
    }

    void RefreshTimeLock()
    {
        if (buildTimeInfo == null) return;
        TimeLockState state = buildTimeInfo.timeLockState;
        // The CountTime and Complete states always enable the button, so the red text appears only
        // in Idle when CanTimeUnlock is false.
        bool enable = true;
        string normalText = "";
        string spriteStr = "Icon_gold02";
        switch (state)
        {
            case TimeLockState.Idle:
                normalText = buildTimeInfo.timeLockCost.To3LengthString();
                spriteStr = "Icon_gold02";
                enable = buildTimeInfo.CanTimeUnlock();
                break;
            case TimeLockState.CountTime:
                // Shows how much time one video removes, prefixed with a minus sign.
                normalText = "-" + ToolMgr.GetTimeFormatDesc(buildTimeInfo.reducedPerRv, true);
                spriteStr = "Icon_video";
                enable = true;
                break;
            case TimeLockState.Complete:
                normalText = "Unlock";
                spriteStr = "OK@2x";
                enable = true;
                break;
        }
        Util.SetText(txtNormal, normalText);
        txtNormal.color = !enable && state != TimeLockState.CountTime ? Color.red : Color.white;
        ToolMgr.SetSprite(imgNormal, spriteStr, "UI", false);
        btnNormal.enabled = enable;
        bool canCash = buildTimeInfo.CanCashReduce();
        // The cost is wrapped in a BigNumber to reuse the shared three-digit formatting.
        txtSuperCash.text = new BigNumber((double)buildTimeInfo.GetSuperCashCost()).To3LengthString();
        txtSuperCash.color = canCash ? Color.white : Color.red;
        btnSuperCash.enabled = canCash;
        // Reducing the timer with super cash is offered only while the countdown runs.
        btnSuperCash.gameObject.SetActive(state == TimeLockState.CountTime);
    }

    /// <summary>
    /// Remaining seconds equal buildTime × (1 − progress); for example, 7200 with progress 0.25
    /// gives 5400, shown as "1:30:00". Hours include whole days, so 90000 s shows "25:00:00". The
    /// fill shows the remaining fraction, 0.75 in this example. Once progress reaches 1, the button
    /// switches to its next state.
    /// </summary>
    public void TimeLock(long buildTime, float progress)
    {
        TimeSpan ts = TimeSpan.FromSeconds((float)(buildTime * (1f - progress)));
        txtBuildTime.text = (ts.Hours + 24 * ts.Days) + ":" + ts.ToString(@"mm\:ss");
        imgBuildFill.fillAmount = 1f - progress;
        if (progress >= 1f)
        {
            RefreshTimeLock();
        }
    }
}
