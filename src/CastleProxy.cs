/*
 * Binds one castle model in the scene to its CastleInfo record and keeps the model's labels,
 * flags, wall and ruler figures in step with that data. SetModel caches child transforms by path
 * and hides the tip, arrow and wall. It then runs SetData, which loads the info for the current
 * area and calls every Refresh method, followed by SetMgr and SetEnemyMgr, and finally sends
 * SetCastleUI with the castle's ID and position. The data-driven methods return early while
 * castleInfo is null, so they do nothing until SetData has found an info record. Power and HP
 * share the txtPower label.
 */
using UnityEngine;
using DG.Tweening;
using PathCreation;

public class CastleProxy {
    public int castleID;
    Transform castleModel;
    PathCreator path;

    TextMesh txtLv;
    BigNumAnimTextMesh txtPower;
    
    Animator m_anim;
    Transform soldierTip;
    Transform upgradeArrow;
    CastleInfo castleInfo;

    Transform enemyFlag;
    Transform neutralFlag;
    Transform oursFlag;

    Transform lvFlag;

    Transform mgrPost;//经理Post
    Transform mgrModel;//经理模型
    /// <summary>
    /// Manager sid last applied by SetMgr, starting at 0. When the castle's CurManagerSID differs
    /// from it, the shown manager model is dropped so a fresh one is fetched.
    /// </summary>
    int curMgrSid = 0;
    
    GameObject mgrSkillEffect;//经理技能特效
    Animator animMgr;
    
    Transform enemyMgr;//敌方 经理模型
    Animator animEnemyMgr;

    Transform wall;//封锁的时候出现的墙

    Vector3 tipOffsetPos = new Vector3(0, 4, 0);

    public CastleProxy(int _castleID) {
        castleID = _castleID;
    }

    public void SetModel(Transform _castle, PathCreator _path)
    {
        castleModel = _castle;
        path = _path;
        // Returns before SetData, so castleInfo is not loaded here and the Refresh and click
        // methods stay no-ops.
        if (castleModel == null) {
            Debug.Log("Not Found Model :" + castleID);
            return;
        }

        // A click on the model is routed as a CastleClick message that carries this castle's ID.
        Util.AddMissingComponent<ModelClickProxy>(castleModel).Set(SendType.CastleClick, castleID);
        txtLv = Util.GetChildControl<TextMesh>(castleModel.gameObject, "Info/txtLv");
        txtPower = Util.GetChildControl<BigNumAnimTextMesh>(castleModel.gameObject, "Info/txtPower");
        m_anim = castleModel.GetComponent<Animator>();
        // Rebind resets the animator to its default pose, and disabling it keeps it still until
        // SoldierRemove turns it on.
        m_anim.Rebind();
        m_anim.enabled = false;

        soldierTip = Util.GetChildControl<Transform>(castleModel.gameObject, "Info/Tip");
        soldierTip.gameObject.SetActive(false);

        upgradeArrow = Util.GetChildControl<Transform>(castleModel.gameObject, "upgradeArrow");
        upgradeArrow.gameObject.SetActive(false);

        enemyFlag = Util.GetChildControl<Transform>(castleModel.gameObject, "owner/enemy");
        neutralFlag = Util.GetChildControl<Transform>(castleModel.gameObject, "owner/neutral");
        oursFlag = Util.GetChildControl<Transform>(castleModel.gameObject, "owner/ours");
        lvFlag = Util.GetChildControl<Transform>(castleModel.gameObject, "flag");

        mgrPost = Util.GetChildControl<Transform>(castleModel.gameObject, "Info/MgrPost");
        wall = Util.GetChildControl<Transform>(castleModel.gameObject, "wall");
        // Some models have no wall child, so it is null-checked here and again in RefreshWall.
        if (wall != null) {
            wall.gameObject.SetActive(false);
        }
        // SetData must run first, because SetMgr and SetEnemyMgr both read castleInfo.
        SetData();
        SetMgr();
        SetEnemyMgr();
        
        Send.SendMsg(SendType.SetCastleUI, new object[2] { castleID, castleModel.position });
    }

    void SetData()
    {
        // The lookup uses the area that is active now, so Reset calls this again to pick up the
        // record for a new area.
        castleInfo = CastleMgr.Instance.GetCastleInfo(AreaMgr.Instance.CurAreaID, castleID);
        if (castleInfo == null) {
            Debug.Log("【Castle】Not Found Info :" + castleID);
            return;
        }
        // RefreshHP runs after RefreshPower. For a castle that is not unlocked, the HP value,
        // written without animation, overwrites the power value on the same label.
        RefreshInfo();
        RefreshPower();
        RefreshHP(true);
        RefreshOwner();
        RefreshWall();
        
    }

    

    public void CastleClick()
    {
        if (castleInfo == null) return;
        // The window opens only for a neutral castle that can be unlocked and is not time-locked.
        if (castleInfo.CanUnlock() && !castleInfo.TimeLock && castleInfo.IsNeutral) {
            UpgradeWindow<CastleWindow>.Instance.OpenWindow(castleID);
        }
        
    }
    public void SoldierClick()
    {
        if (castleInfo == null) return;
        castleInfo.SoldierClick();
    }

    public void SetProgress(float progress)
    {
        if (castleModel == null) {
            return;
        }
    }
    public void SoldierMove(int index, CastleSoldierState state, float progress, bool showTip)
    {
    }
    //敌方工厂士兵离开时执行
    public void SoldierRemove() {
        // Disabling, rebinding and re-enabling restarts the castle animator from its default
        // state, so the animation plays again from the start.
        m_anim.enabled = false;
        m_anim.Rebind();
        m_anim.enabled = true;
    }
    public void RefreshPower() {
        if (castleInfo != null) {
            // The second argument is the skip-animation flag that RefreshHP forwards, so power
            // changes always animate.
            txtPower.SetTarget(castleInfo.CastlePower, false);
        }
    }
    public void RefreshInfo() {
        if (castleInfo != null) {
            bool isUnlock = castleInfo.IsUnlock();

            txtLv.text = RefLanguage.GetValue("Lv") + castleInfo.Level;
            // The arrow shows only on an unlocked castle that CanLvUp(1) accepts.
            upgradeArrow.gameObject.SetActive(isUnlock && castleInfo.CanLvUp(1));

            txtLv.gameObject.SetActive(isUnlock);
            lvFlag.gameObject.SetActive(isUnlock);
        }
    }
    public void RefreshHP(bool skipAnim = false) {
        if (castleInfo != null) {
            if (!castleInfo.IsUnlock()) {
                txtPower.SetTarget(castleInfo.CastleHP, skipAnim);
                
            }
        }
    }
    public void RefreshOwner() {
        if (castleInfo != null) {
            // The enemy flag follows non-neutral status and the ours flag follows unlock status.
            // The neutral flag needs both neutral and not unlocked.
            enemyFlag.gameObject.SetActive(!castleInfo.IsNeutral);
            neutralFlag.gameObject.SetActive(castleInfo.IsNeutral && !castleInfo.IsUnlock());
            oursFlag.gameObject.SetActive(castleInfo.IsUnlock());
        }
        // This call runs even when castleInfo is null, since SetEnemyMgr makes its own check. An
        // ownership change can spawn or remove the enemy ruler.
        SetEnemyMgr();
    }


    public void SetMgr()
    {
        if (castleInfo == null) return;
        int curAreaID = AreaMgr.Instance.CurAreaID;
        int curManagerSid = castleInfo.CurManagerSID;

        // On a sid change the old model is cleared, so the branch below fetches a new pooled model
        // for the new manager.
        if (curMgrSid != curManagerSid) {
            curMgrSid = curManagerSid;
            ClearMgr();
        }
        // A null ManagerInfo means no manager for this sid, and the else branch then hides any
        // shown model.
        ManagerInfo info = ManagerMgr.Instance.GetPostInfo(curAreaID, ManagerPost.Castle).GetManagerInfo(curManagerSid);
        if (info != null) {
            if (mgrModel == null) {
                mgrModel = ObjectPool.Instance.GetObjAuto("ruler_ours").transform;
                mgrSkillEffect = Util.GetChildControl<Transform>(mgrModel.gameObject, "Skill").gameObject;
                animMgr = mgrModel.GetComponent<Animator>();
                // The skill effect and the animator start active only when the manager's state is
                // Use. ShowManagerEffect toggles them afterwards.
                if (mgrSkillEffect != null && animMgr != null) {
                    mgrSkillEffect.gameObject.SetActive(info.state == ManagerState.Use);
                    animMgr.Rebind();
                    animMgr.enabled = info.state == ManagerState.Use;
                }
            }

            // Parenting the model to the post and zeroing its local rotation makes it follow and
            // face the same way as the post.
            mgrModel.position = mgrPost.position;
            mgrModel.transform.parent = mgrPost;
            mgrModel.localEulerAngles = new Vector3(0, 0, 0);
            mgrModel.gameObject.SetActive(true);
        } else {
            ClearMgr();
        }
    }

    void ClearMgr()
    {
        if (mgrModel != null) {
            // The model is only deactivated. Dropping the references makes the next SetMgr fetch
            // another object from the pool.
            mgrModel.gameObject.SetActive(false);
            mgrModel = null;
            mgrSkillEffect = null;
            animMgr = null;
        }
    }

    public void ShowManagerEffect(bool show)
    {
        if (mgrSkillEffect != null && animMgr != null) {
            mgrSkillEffect.gameObject.SetActive(show);
            // Rebind runs only when the enabled state actually flips, so repeated calls with the
            // same value do not restart the animation.
            if (animMgr.enabled != show) {
                animMgr.Rebind();
            }
            animMgr.enabled = show;
        }
    }

    void SetEnemyMgr()
    {
        if (castleInfo == null) return;
        // A non-neutral castle gets the enemy ruler at the same post as the manager. A neutral one
        // has any existing enemy ruler removed.
        if (!castleInfo.IsNeutral) {
            if (enemyMgr == null) {
                enemyMgr = ObjectPool.Instance.GetObjAuto("ruler_enemy").transform;
                animEnemyMgr = enemyMgr.GetComponent<Animator>();
                animEnemyMgr.Rebind();
            }
            enemyMgr.position = mgrPost.position;
            enemyMgr.transform.parent = mgrPost;
            enemyMgr.localEulerAngles = new Vector3(0, 0, 0);
            enemyMgr.gameObject.SetActive(true);
        } else {
            if (enemyMgr != null) {
                ClearEnemyMgr();
            }
        }
    }

    void ClearEnemyMgr()
    {
        if (enemyMgr != null) {
            enemyMgr.gameObject.SetActive(false);
            enemyMgr = null;
            animEnemyMgr = null;
        }
    }
    public void EnemyMgrLaugh()
    {
        if (enemyMgr != null && animEnemyMgr != null) {
            // The Play trigger fires only while an enemy ruler and its animator are present.
            animEnemyMgr.SetTrigger("Play");
        }
    }
    /// <summary>
    /// Reloads the info and replaces the rulers without repeating the child lookups or the
    /// SetCastleUI message done in SetModel.
    /// </summary>
    public void Reset()
    {
        SetData();
        SetMgr();
        SetEnemyMgr();
    }

    public void RefreshWall()
    {
        if (wall != null && castleInfo != null) {
            bool isTimeLock = castleInfo.TimeLock;
            // The destroy effect spawns only when the wall was showing and the time lock has
            // ended, that is, on the change from locked to open. It is handed back to the pool
            // with a delay of 1.
            if (wall.gameObject.activeSelf && !isTimeLock) {
                GameObject go = ObjectPool.Instance.GetObjAuto("Effect/DestoryEffect");
                go.transform.position = wall.position;
                go.gameObject.SetActive(true);
                ObjectPool.Instance.AddDelay(go, 1);

            }
            wall.gameObject.SetActive(isTimeLock);
        }
    }
    
}
