/*
 * One row of the limited-time boost shop. SetData binds a boost id. A non-zero id fills the
 * duration title, multiplier and icon from RefBoost. The row then reads the matching
 * ShopLimitTimeBoost record to show either the sold-out lock or the buy button, and shows the
 * price or "Free". A buy click checks super cash, builds a localized title and opens ShopWindow's
 * confirm tip. Buy takes the cash, adds the boost, marks the record sold out and sends
 * RefreshShopBoostPanel, so the panel rebinds its rows and this one shows the lock.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopLimitBoostView
{
    GameObject go;
    /// <summary>
    /// 标题
    /// </summary>
    Text txtTitle;
    /// <summary>
    /// 花费价格
    /// </summary>
    Text txtCost;
    /// <summary>
    /// 倍数
    /// </summary>
    Text txtMultiple;
    /// <summary>
    /// 图标Boost
    /// </summary>
    Image imgIcon;
    /// <summary>
    /// 该购买物品是否售馨 图片锁
    /// </summary>
    Image imgLock;
    /// <summary>
    /// 按钮购买
    /// </summary>
    public Button btnBuy;
    /// <summary>
    /// BOOST枚举 和 BoostID相同
    /// </summary>
    int boostIndex;
    /// <summary>
    /// 购买数据
    /// </summary>
    ShopLimitTimeBoost limitBoost;

    public ShopLimitBoostView(GameObject _go)
    {
        go = _go;
        txtTitle = Util.GetChildControl<Text>(go, "txtTitle");
        txtCost = Util.GetChildControl<Text>(go, "btnBuy/txtCost");
        txtMultiple = Util.GetChildControl<Text>(go, "imgIcon/Text");
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        imgLock = Util.GetChildControl<Image>(go, "imgLock");
        btnBuy = Util.GetChildControl<Button>(go, "btnBuy");

        btnBuy.onClick.AddListener(OnBuyClick);
    }

    /// <summary>
    /// 初始化设置数据
    /// </summary>
    /// <param name="_index"></param>
    public void SetData(int _index = 0)
    {
        // Id 0 skips the RefBoost lookup, so the title, multiplier and icon keep whatever an
        // earlier bind set.
        boostIndex = _index;
        if (boostIndex != 0)
        {
            RefBoost refBoost = RefBoost.GetRef(boostIndex);

            int time = 0;
            string timeDesc = "";
            // TimeFormat splits the boost duration into a number and a unit text, which are joined
            // for the title.
            ToolMgr.TimeFormat(refBoost.Time, out time, out timeDesc, true);
            txtTitle.text = time + timeDesc;
            txtMultiple.text = "x" + refBoost.Multiple;
            ToolMgr.SetSprite(imgIcon, refBoost.IconStr, "UI");
        }

        limitBoost = BoostShopMgr.Instance.GetLimitBoost(boostIndex);
        // With no record, the lock and button keep their last visibility and the price becomes 0.
        if (limitBoost != null)
        {
            imgLock.gameObject.SetActive(limitBoost.SellOut);
            btnBuy.gameObject.SetActive(limitBoost.SellOut == false);
        }

        long cost = GetCost();
        // A price of 0 shows "Free", and the buy check then passes with any balance.
        Util.SetText(txtCost, cost == 0 ? "Free" : cost.ToString());
        go.SetActive(true);
    }
    /// <summary>
    /// 清空数据
    /// </summary>
    public void ClearData()
    {
        go.SetActive(false);
    }

    private void OnBuyClick()
    {
        SoundMgr.Instance.PlaySound("click");
        // GetCost uses the record from the last SetData, so the price follows the latest bind.
        if (CurrencyMgr.Instance.SuperCash >= GetCost())
        {
            string title = "Mystery Boost";
            string icon = "Mystery Boost";
            float multiple = 0;
            // If RefBoost has no entry, the tip falls back to the "Mystery Boost" title and icon
            // with a multiple of 0.
            RefBoost refBoost = RefBoost.GetRef(boostIndex);
            if (refBoost != null)
            {
                int boostTime = 0;
                string boostTimeDesc = "";
                ToolMgr.TimeFormat(refBoost.Time, out boostTime, out boostTimeDesc, true);
                string time = boostTime + boostTimeDesc;
                // The English pattern is the language key. In the returned text, {0} gets the
                // multiple and {1} the duration, so a multiple of 2 gives a text starting "2x".
                title = string.Format(RefLanguage.GetValue("{0}x time for {1} in all stores"), refBoost.Multiple, time);
                icon = refBoost.IconStr;
                multiple = refBoost.Multiple;
            }
            BaseWindowWrapper<ShopWindow>.Instance.OpenTip(title, icon, GetCost(), Buy, multiple);
        }
        else
        {
            MiniTipWindow.Instance.ShowTip("Not Enough Super Cash");
        }
    }

    /// <summary>
    /// 购买
    /// </summary>
    private void Buy()
    {
        // The price is read again here, and the cash is taken before the boost is granted.
        CurrencyMgr.Instance.MinusSuperCash(new BigNumber(GetCost()));
        BoostMgr.Instance.AddBoost(boostIndex);
        //购买限制limitBoost不为空
        if (limitBoost != null)
        {
            // Marks the shared record sold out, so the next SetData for this id shows the lock and
            // hides the button.
            limitBoost.SellOut = true;
        }
        //刷新购买面板
        Send.SendMsg(SendType.RefreshShopBoostPanel);
    }

    /// <summary>
    /// The price comes only from the shop record, and it is 0 when no record matches the boost id.
    /// </summary>
    private long GetCost()
    {
        long cost = 0;
        //购买限制limitBoost不为空
        if (limitBoost != null)
        {
            cost = limitBoost.Cost;
        }
        return cost;
    }
}
