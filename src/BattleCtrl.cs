/*
 * Waits for a BattleStart message, then spawns the scene canvas and elevator objects, initialises
 * the castle, fight and castle-array controllers, and from then on ticks the gameplay managers
 * every frame. The subscription made in Awake is removed in OnDestroy.
 */
using UnityEngine;

public class BattleCtrl : SingletonMonoBehavior<BattleCtrl>
{
    public bool battleStart = false;

    protected override void Awake()
    {
        base.Awake();

        InitMsg();
    }
    
    private void OnDestroy()
    {
        ClearMsg();
    }

    private void InitMsg()
    {
        Send.RegisterMsg(SendType.BattleStart, BattleStart);
    }

    private void ClearMsg()
    {
        Send.UnregisterMsg(SendType.BattleStart, BattleStart);
    }

    private void BattleStart(params object[] objs)
    {
        // Setting the flag first opens the gate in Update; the loading below runs within this same
        // message call.
        battleStart = true;

        LoadPrefab();

        Singleton<OfflineMgr>.Instance.OnFocus(true);
    }

    private void LoadPrefab()
    {
        GameObject sceneCanvasPrefab = Singleton<LocalAssetMgr>.Instance.Load_Prefab("SceneCanvas");
        GameObject sceneCanvas = Instantiate(sceneCanvasPrefab);
        sceneCanvas.AddComponent<SceneCanvas>();

        // CastleCtrl is set up after the scene canvas is created and before the fight and
        // castle-array controllers.
        SingletonMonoBehavior<CastleCtrl>.Instance.InitCtrl();

        GameObject elevatorCtrlPrefab = Singleton<LocalAssetMgr>.Instance.Load_Prefab("ElevatorCtrl");
        GameObject elevatorCtrl = Instantiate(elevatorCtrlPrefab);
        elevatorCtrl.AddComponent<ElevatorCtrl>();

        SingletonMonoBehavior<FightCtrl>.Instance.InitCtrl();
        SingletonMonoBehavior<CastleArrayCtrl>.Instance.InitCtrl();
    }

    private void Update()
    {
        // Until BattleStart has been received, no manager is ticked.
        if (!battleStart)
            return;

        Singleton<BuildTimeMgr>.Instance.Update();
        Singleton<AdRewardMgr>.Instance.Update();
        Singleton<ManagerMgr>.Instance.Update();
        Singleton<BoostMgr>.Instance.Update();
        Singleton<CastleMgr>.Instance.Update();
        Singleton<ElevatorMgr>.Instance.Update();

        // Fly rewards and VIP rewards stay paused until the HireManager tutorial step has been
        // shown.
        if (Singleton<TutorialMgr>.Instance.HasShow(TutorialType.HireManager))
        {
            Singleton<FlyRewardMgr>.Instance.Update();
            Singleton<VipRewardMgr>.Instance.Update();
        }
    }
}
