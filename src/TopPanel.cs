/*
 * Top bar that shows the player's cash for the current world, super cash, and idle income per
 * second, and opens the shop from the cash plus button. Values are read fresh on enable and then
 * updated through the GoldChange, SuperCashChange, AreaChange and IdleCashChange messages. Those
 * messages are subscribed only while the panel is enabled and removed on disable. Cash and super
 * cash are passed to BigNumAnimText.SetTarget rather than written as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopPanel : MonoBehaviour
{
    BigNumAnimText txtCash;
    Button btnCash;
    BigNumAnimText txtSuperCash;
    Text txtIdleCash;

    /// <summary>
    /// Public but hidden in the inspector; the value is found by path in Awake.
    /// </summary>
    [HideInInspector]
    public Image imgCash;
    [HideInInspector]
    public Image imgSuperCash;


    private void Awake()
    {
        txtCash = Util.GetChildControl<BigNumAnimText>(this.gameObject, "Cash/Text");
        btnCash = Util.GetChildControl<Button>(this.gameObject, "Cash/Icon_+");
        txtSuperCash = Util.GetChildControl<BigNumAnimText>(this.gameObject, "SuperCash/Text");
        txtIdleCash = Util.GetChildControl<Text>(this.gameObject, "IdleCash/Text");
        imgCash = Util.GetChildControl<Image>(this.gameObject, "Cash");
        imgSuperCash = Util.GetChildControl<Image>(this.gameObject, "SuperCash");
    }

    private void OnEnable()
    {
        // Reading the values first covers changes made while the panel was disabled and its
        // messages were unsubscribed.
        RefreshCoin();
        RefreshSuperCash();
        RefreshIdleCash();
        Send.RegisterMsg(SendType.GoldChange, GoldChange);
        Send.RegisterMsg(SendType.SuperCashChange, SuperCashChange);
        Send.RegisterMsg(SendType.AreaChange, AreaChange);
        Send.RegisterMsg(SendType.IdleCashChange, IdleCashChange);
        btnCash.onClick.AddListener(OnCashClick);
    }

    private void OnDisable()
    {
        Send.UnregisterMsg(SendType.GoldChange, GoldChange);
        Send.UnregisterMsg(SendType.SuperCashChange, SuperCashChange);
        Send.UnregisterMsg(SendType.AreaChange, AreaChange);
        Send.UnregisterMsg(SendType.IdleCashChange, IdleCashChange);
        btnCash.onClick.RemoveListener(OnCashClick);
    }

    private void GoldChange(params object[] objs)
    {
        RefreshCoin();
    }

    private void SuperCashChange(params object[] objs)
    {
        RefreshSuperCash();
    }

    /// <summary>
    /// An area change updates both cash and idle income, since each is looked up from the current
    /// world or area.
    /// </summary>
    private void AreaChange(params object[] objs)
    {
        RefreshCoin();
        RefreshIdleCash();
    }

    private void IdleCashChange(params object[] objs)
    {
        RefreshIdleCash();
    }

    private void OnCashClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<ShopWindow>();
    }

    private void RefreshCoin()
    {
        txtCash.SetTarget(Singleton<CurrencyMgr>.Instance.GetCoinInfo(Singleton<WorldMgr>.Instance.CurWorldID).curCoin);
    }

    private void RefreshSuperCash()
    {
        txtSuperCash.SetTarget(Singleton<CurrencyMgr>.Instance.SuperCash);
    }

    private void RefreshIdleCash()
    {
        // Base offline income of the current area, formatted and given the "/s" suffix to read as
        // a per-second rate.
        txtIdleCash.text = Singleton<OfflineMgr>.Instance.GetBaseOfflineIncome(Singleton<AreaMgr>.Instance.CurAreaID, false).To3LengthString() + "/s";
    }
}
