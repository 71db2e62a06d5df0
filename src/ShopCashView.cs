/*
 * One instant-cash offer row. The constructor maps the type to a fixed title and CashItemMgr id,
 * caches the reward time and price, shows the price and hooks the buy button. SetData shows the
 * row with the income from that cash item. A buy click checks super cash against the cached price
 * and opens ShopWindow's confirm tip. Its Buy callback takes the price and calls cashInfo.Add.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCashView
{
    GameObject go;
    Text txtTitle;
    Text txtGain;
    Text txtCost;
    Image imgIcon;
    Button btnBuy;
    ShopCashType type;

    CashItemInfo cashInfo;

    long sec = 0;
    long cost = 0;
    BigNumber totalGain = new BigNumber();

    public ShopCashView(GameObject _go, ShopCashType _type)
    {
        go = _go;
        type = _type;
        txtTitle = Util.GetChildControl<Text>(go, "txtTitle");
        txtGain = Util.GetChildControl<Text>(go, "txtGain");
        txtCost = Util.GetChildControl<Text>(go, "btnBuy/txtCost");
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        btnBuy = Util.GetChildControl<Button>(go, "btnBuy");
        // Only the three listed types have a title and an item id. Any other type leaves cashInfo
        // null.
        switch (type)
        {
            case ShopCashType.Hour_12:
                Util.SetText(txtTitle, "12h instant cash");
                cashInfo = CashItemMgr.Instance.GetCashInfo(1001);
                break;
            case ShopCashType.Day_1:
                Util.SetText(txtTitle, "1day instant cash");
                cashInfo = CashItemMgr.Instance.GetCashInfo(1002);
                break;
            case ShopCashType.Day_3:
                Util.SetText(txtTitle, "3day instant cash");
                cashInfo = CashItemMgr.Instance.GetCashInfo(1003);
                break;
        }
        // With no cash item, sec and cost stay 0, so the row shows a price of 0.
        if (cashInfo != null)
        {
            sec = cashInfo.refCashItem.RewardTime;
            cost = cashInfo.refCashItem.Cost;
        }
        txtCost.text = cost.ToString();

        btnBuy.onClick.AddListener(OnBuyClick);
    }

    public void SetData(int areaID)
    {
        go.SetActive(true);
        // The areaID argument is not read, so the income shown comes only from cashInfo.GetIncome.
        totalGain.SetNumber(cashInfo.GetIncome());
        txtGain.text = totalGain.To3LengthString();
    }

    public void ClearData()
    {
        go.SetActive(false);
    }

    private void OnBuyClick()
    {
        SoundMgr.Instance.PlaySound("click");

        // The price was cached in the constructor and is not read again from the cash item.
        if (CurrencyMgr.Instance.SuperCash >= cost)
        {
            string title = "12 hour income cash";
            string icon = "Icon_gold02";
            // The title comes from the item's description, and the icon is always "Icon_gold02".
            title = cashInfo.GetDesc();
            BaseWindowWrapper<ShopWindow>.Instance.OpenTip(title, icon, cost, Buy);
        }
        else
        {
            MiniTipWindow.Instance.ShowTip("Not Enough Super Cash");
        }
    }

    private void Buy()
    {
        // Without a cash item, confirming does nothing and no cash is taken.
        if (cashInfo != null)
        {
            CurrencyMgr.Instance.MinusSuperCash(new BigNumber(cost));
            cashInfo.Add();
        }

    }
}
