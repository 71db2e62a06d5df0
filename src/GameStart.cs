using System;
using UnityEngine;

/// <summary>
/// Start object of the game scene: loads the tables, starts the managers in the order their
/// constructors need, lays the scene's singletons, opens the main window and starts the battle.
/// </summary>
public class GameStart : MonoBehaviour
{
    private void Awake()
    {
        RefBase.LoadAll();
        // Areas, castles and the carrier read the managers before them; TutorialMgr reads the
        // castles, so it comes after CastleMgr.
        CurrencyMgr.Instance.Init();
        WorldMgr.Instance.Init();
        AreaMgr.Instance.Init();
        ManagerMgr.Instance.Init();
        BuildTimeMgr.Instance.Init();
        CastleMgr.Instance.Init();
        TutorialMgr.Instance.Init();
        ElevatorMgr.Instance.Init();
        TipRewardMgr.Instance.Init();
        BoostMgr.Instance.Init();
        AdRewardMgr.Instance.Init();
        CashItemMgr.Instance.Init();
        BoostShopMgr.Instance.Init();
        ExpeditionMgr.Instance.Init();
        OfflineMgr.Instance.Init();
        ShopGiftMgr.Instance.Init();
        FlyRewardMgr.Instance.Init();
        VipRewardMgr.Instance.Init();
        BattleMgr.Instance.Init();
        PlayerMgr.Instance.Init();
        ScoreMgr.Instance.Init();
        SignMgr.Instance.Init();

        foreach (Type type in new[] { typeof(BattleCtrl), typeof(CastleCtrl), typeof(FightCtrl), typeof(CastleArrayCtrl),
            typeof(GainCoinCtrl), typeof(TipCtrl), typeof(SoundMgr), typeof(ObjectPool), typeof(UIRootTwoD) })
        {
            new GameObject(type.Name).AddComponent(type);
        }
        // The camera needs its children, so it comes from a prefab.
        Instantiate(Resources.Load<GameObject>("CameraCtrl")).AddComponent<CameraCtrl>();
        // The ad channel and the back key's second-press window are set on the prefab.
        Instantiate(Resources.Load<GameObject>("SDKManager"));

        WindowMgr.Instance.OpenWindow<MainWindow>();
        BattleMgr.Instance.StartBattle();
    }

    private void OnApplicationPause(bool pause)
    {
        OfflineMgr.Instance.OnFocus(!pause);
    }

    private void OnApplicationQuit()
    {
        // The quit time is saved, so the next start counts offline earnings from it.
        OfflineMgr.Instance.OnFocus(false);
    }
}
