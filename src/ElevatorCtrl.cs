/*
 * A singleton that moves the elevator's flag model (lessor) along the path of the current area and
 * mirrors its state in UI and soldier formation. Awake builds a dictionary of paths keyed by the
 * integer names of child PathCreators and broadcasts each one, selects the current area's path,
 * fetches a lessor, registers message handlers and loads eight audio clips. ElevatorMove messages
 * supply the state, path progress, loading progress, coin amount and a tip flag. When the state
 * leaves Unload, the lessor is handed to the fight and released, so a later message fetches a new
 * one. Area changes and respawns call Reset to switch paths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathCreation;
public class ElevatorCtrl : SingletonMonoBehavior<ElevatorCtrl> {
    
    Dictionary<int, PathCreator> pathDic = new Dictionary<int, PathCreator>();
    
    Transform pathParent;
    PathCreator curPath;

    float loadingProgress = 0;
    float pathProgress = 0;

    public GameObject lessor;
    Transform model;
    Animator anim;
    Transform srTip;
    ElevatorState state = ElevatorState.Idle;
    ElevatorInfo elevatorInfo;
    Transform elevatorUI;
    //加载层
    Transform infoUI;
    Image imgFill;

    // 进度条
    RectTransform imgCoinBG;
    Image imgCoinProgress;
    Image imgCoin;

    /// <summary>
    /// A single buffer that RefreshUI copies each incoming number into before formatting it.
    /// </summary>
    BigNumber curCoin = new BigNumber(null, 0);
    Text txtCoin;
    ElevatorArrayCtrl arrayCtrl;

    public AudioSource audiosource;  //获取AudioSource
    /// <summary>
    /// The eight slots are filled in Awake from mic/1 to mic/8. Battle picks from them with
    /// Random.Range(0, 8), whose upper bound is exclusive, giving indices 0 to 7.
    /// </summary>
    public AudioClip[] mic=new AudioClip[8];
    protected override void Awake()
    {
        base.Awake();
        InitCtrl();
        InitMsg();
        // The component is added and then fetched, which overwrites any AudioSource assigned to
        // the public field.
        this.gameObject.AddComponent<AudioSource>();
        audiosource= this.gameObject.GetComponent<AudioSource>();
        for (int i = 0; i < mic.Length; i++)
        {
            mic[i] = Resources.Load<AudioClip>("mic/"+(i+1));
        }
    }

    public void InitCtrl()
    {
        pathParent = Util.GetChildControl<Transform>(this.gameObject, "path");
        
        foreach (PathCreator pc in pathParent.GetComponentsInChildren<PathCreator>()) {
            // Each path object's name must parse as an integer area ID. int.Parse throws
            // otherwise, and Add throws on a duplicate ID.
            int areaID = int.Parse(pc.name);
            pathDic.Add(areaID, pc);
            Send.SendMsg(SendType.ElevatorSetPath, new object[2] { areaID, pc} );
        }
        arrayCtrl = Util.GetChildControl<ElevatorArrayCtrl>(this.gameObject, "Array");
        arrayCtrl.InitCtrl();

        // ChangePath must come first, because GetLessor places the new lessor at the start of
        // curPath.
        ChangePath();
        GetLessor();
    }

    private void OnDestroy()
    {
        ClearMsg();
    }

    void InitMsg()
    {
        // AreaRespawn and AreaChange both lead to Reset. ClearMsg removes the same three handlers
        // when the object is destroyed.
        Send.RegisterMsg(SendType.ElevatorMove, ElevatorMove);
        Send.RegisterMsg(SendType.AreaRespawn, Reset);
        Send.RegisterMsg(SendType.AreaChange, Reset);
    }

    void ClearMsg()
    {
        Send.UnregisterMsg(SendType.ElevatorMove, ElevatorMove);
        Send.UnregisterMsg(SendType.AreaRespawn, Reset);
        Send.UnregisterMsg(SendType.AreaChange, Reset);
    }

    void ElevatorMove(object[] objs)
    {
        // The message layout is state, path progress, loading progress, coin amount and tip flag.
        // These are unboxing casts, so the sender must box exactly float, BigNumber and bool.
        ElevatorState _state = (ElevatorState)objs[0];

        pathProgress = (float)objs[1];
        loadingProgress = (float)objs[2];
        BigNumber num = (BigNumber)objs[3];
        bool showTip = (bool)objs[4];

        bool isMgr = elevatorInfo.CurManagerSID != 0;
        
        if (state != _state) {
            ElevatorState last = state;
            state = _state;
            switch (state) {
                case ElevatorState.Idle:
                    break;
                case ElevatorState.Forward:
                    anim.SetBool("Run", true);
                    arrayCtrl.SetAllIdle(false);
                    break;
                case ElevatorState.Loading:
                case ElevatorState.Unload:
                    arrayCtrl.SetAllIdle(true);
                    break;
                case ElevatorState.Battle:
                    Debug.LogError("开始作战");
                    
                    int i = Random.Range(0, 8);
                    audiosource.PlayOneShot(mic[i]);
                     int j = Random.Range(0, 8);
                    audiosource.PlayOneShot(mic[j]);
                    // Requests one enemy per formation soldier plus one for the lessor if present,
                    // for example 4 soldiers and a flag give 5.
                    Send.SendMsg(SendType.ReadySpawnEnemy, new object[1] { arrayCtrl.soldierCount + (lessor != null ? 1 : 0) });
                    arrayCtrl.SetAllIdle(false);
                    break;
                case ElevatorState.Back:
                    arrayCtrl.SetAllIdle(false);
                    break;
            }
            // Leaving Unload hides the info panel and turns the lessor into a fight target for the
            // soldiers. For a non-neutral castle it also shows a dialog offset by (6, 0, 5).
            // Nulling lessor stops this class from moving that object.
            if (last == ElevatorState.Unload) {

                infoUI.gameObject.SetActive(false);
                Util.AddMissingComponent<FightFlagProxy>(lessor.transform);
                arrayCtrl.SoldierFight(lessor.transform);
                CastleInfo castleInfo = CastleMgr.Instance.GetCastleInfo(AreaMgr.Instance.CurAreaID, SingletonMonoBehavior<FightCtrl>.Instance.curCastleID);
                if (!castleInfo.IsNeutral)
                {
                    Send.SendMsg(SendType.ShowDialogUI, new object[4] { lessor.transform.position + new Vector3(6, 0, 5), RefLanguage.GetValue("Fight"), "popfight",  0f });
                }
                
                lessor = null;
            }
        }
        // Animation speed is the elevator speed times the manager factor divided by 0.5. For
        // example, speed 1 and factor 1 give 2.
        anim.speed = elevatorInfo.Speed* elevatorInfo.mgrSpeedFactor / 0.5f;
        // During Back the lessor is neither fetched nor moved, and the UI is left as it was.
        if  (state == ElevatorState.Back) return;
        if(lessor == null)
        {
            GetLessor();
        }
        // The lessor is placed at the path point, the model turns to the path rotation, and the
        // soldier array follows the model's position.
        lessor.transform.position = curPath.path.GetPoint(pathProgress, EndOfPathInstruction.Stop); 
        model.transform.eulerAngles = curPath.path.GetRotation(pathProgress, EndOfPathInstruction.Stop).eulerAngles;
        arrayCtrl.transform.position = model.transform.position;
        srTip.gameObject.SetActive(showTip);
        RefreshUI(num, loadingProgress);
    }

    void Reset(object[] objs)
    {
        ChangePath();
        // With no lessor the path still switches, but state keeps its old value.
        if (lessor == null) return;
        lessor.gameObject.SetActive(false);
        lessor = null;
        state = ElevatorState.Idle;

    }

    void GetLessor()
    {
        lessor = ObjectPool.Instance.GetObj("Elevator/flagModel");
        // The click message carries the area ID current when the lessor is fetched.
        Util.AddMissingComponent<ModelClickProxy>(lessor).Set(SendType.ElevatorClick, AreaMgr.Instance.CurAreaID);
        model = Util.GetChildControl<Transform>(lessor, "model");
        anim = Util.GetChildControl<Animator>(lessor, "model");
        anim.Rebind();
        anim.SetBool("Run", false);
        elevatorUI = Util.GetChildControl<Transform>(lessor, "elevator");
        elevatorUI.gameObject.SetActive(true);

        srTip = Util.GetChildControl<Transform>(lessor, "elevator/srTip");
        srTip.gameObject.SetActive(false);
        infoUI = Util.GetChildControl<Transform>(lessor, "elevator/Canvas/Info");
        infoUI.gameObject.SetActive(true);
        imgFill = Util.GetChildControl<Image>(lessor, "elevator/Canvas/Info/imgBG/imgFill");

        imgCoinBG = Util.GetChildControl<RectTransform>(lessor, "elevator/Canvas/Info/imgCoinBG");
        imgCoinProgress = Util.GetChildControl<Image>(lessor, "elevator/Canvas/Info/imgCoinBG/imgProgress");
        imgCoin = Util.GetChildControl<Image>(lessor, "elevator/Canvas/Info/txtCoin/imgCoin");
        txtCoin = Util.GetChildControl<Text>(lessor, "elevator/Canvas/Info/txtCoin");
        SetLessor();
    }

    void SetLessor()
    {
        lessor.transform.position = curPath.path.GetPoint(0, EndOfPathInstruction.Stop);
        lessor.gameObject.SetActive(true);
        state = ElevatorState.Idle;
        elevatorInfo = ElevatorMgr.Instance.GetInfo(AreaMgr.Instance.CurAreaID);
        // Zero coins and zero progress hide the loading bar and empty the coin progress image.
        RefreshUI(new BigNumber(null, 0), 0);
    }

    void ChangePath() {
        int areaID = AreaMgr.Instance.CurAreaID;
        // Throws if no path is named for the current area. Only the matching path object stays
        // active.
        curPath = pathDic[areaID];
        foreach (KeyValuePair<int, PathCreator> kv in pathDic) {
            kv.Value.gameObject.SetActive(kv.Key == areaID);
        }
    }

    void RefreshUI(BigNumber curNum, float _progress) {
        // The loading bar's parent is hidden while progress is 0.
        imgFill.transform.parent.gameObject.SetActive(_progress > 0);
        imgFill.fillAmount = _progress;

        curCoin.SetNumber(curNum);
        txtCoin.text = curCoin.To3LengthString();
        // The coin progress image is either full or empty, never partly filled.
        imgCoinProgress.fillAmount = curCoin.Number > 0 ? 1 : 0;
        // Background width is the text width plus the coin icon's absolute x minus the text's
        // absolute x. For example, 80 + |-40| - |10| = 110.
        imgCoinBG.sizeDelta = new Vector2(txtCoin.GetComponent<RectTransform>().sizeDelta.x + Mathf.Abs(imgCoin.transform.localPosition.x) - Mathf.Abs(txtCoin.transform.localPosition.x), imgCoinBG.sizeDelta.y);
    }
    
}
