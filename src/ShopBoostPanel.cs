/*
 * Boost shop tab: sells Mystery and Super Mystery boosts for super cash and lists limited-time
 * boosts with a countdown. OnEnable refreshes the prices, the countdown and the limited list, then
 * adds the button listeners and the RefreshShopBoostPanel handler. OnDisable removes them, so
 * clicks and messages are handled only while the tab is active. Update recomputes the countdown
 * once per refreshTime seconds. When it has run out, it has BoostShopMgr roll a new limited list
 * and reads the new deadline. Each purchase opens ShopWindow's confirm tip, whose callback takes
 * the super cash and grants a random boost.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopBoostPanel : MonoBehaviour
{
	Button btnMystery;
	Text txtMysteryCost;
	Button btnSuperMystery;
	Text txtSuperMysteryCost;
	GameObject limitBoost;
	Text txtTime;
	/// <summary>
	/// Deadline on the same clock as TimeMgr.GetTimeStamp, read in seconds by RefreshTime.
	/// </summary>
	long nextRefreshTime;
	TimeSpan ts;
	Transform finger;

	private void Awake()
	{
		btnMystery = Util.GetChildControl<Button>(this.gameObject, "Mystery Boost/btnBuy");
		txtMysteryCost = Util.GetChildControl<Text>(this.gameObject, "Mystery Boost/btnBuy/txtCost");
		btnSuperMystery = Util.GetChildControl<Button>(this.gameObject, "Super Mystery Boost/btnBuy");
		txtSuperMysteryCost = Util.GetChildControl<Text>(this.gameObject, "Super Mystery Boost/btnBuy/txtCost");
		// Hidden template cloned by RefreshLimitList for each limited offer.
		limitBoost = Util.GetChildControl<Transform>(this.gameObject, "LimitBoost/Boost").gameObject;
		limitBoost.SetActive(false);
		txtTime = Util.GetChildControl<Text>(this.gameObject, "LimitTime/txtTime");
	}

	private void OnEnable()
	{
		RefreshCost();
		nextRefreshTime = BoostShopMgr.Instance.GetRefreshTime();
		RefreshTime();
		RefreshList();
		InitMsg();
	}
	private void OnDisable()
	{
		ClearMsg();
	}

	/// <summary>
	/// 初始化消息
	/// </summary>
	private void InitMsg()
    {
		btnMystery.onClick.AddListener(OnMysteryClick);
		btnSuperMystery.onClick.AddListener(OnSuperMysteryClick);

		Send.RegisterMsg(SendType.RefreshShopBoostPanel, RefreshShopBoostPanel);
	}
	/// <summary>
	/// 清除消息
	/// </summary>
	private void ClearMsg()
    {
		btnMystery.onClick.RemoveListener(OnMysteryClick);
		btnSuperMystery.onClick.RemoveListener(OnSuperMysteryClick);

		Send.UnregisterMsg(SendType.RefreshShopBoostPanel, RefreshShopBoostPanel);
	}
	/// <summary>
	/// 刷新购买列表
	/// </summary>
	/// <param name="objs"></param>
	private void RefreshShopBoostPanel(object[] objs)
	{
		RefreshList();
	}

	/// <summary>
	/// 神秘按钮
	/// </summary>
	private void OnMysteryClick()
	{
		//是否在新手引导
		bool isNewBie = TutorialMgr.Instance.CanShow(TutorialType.BuyBoost);
		// While the BuyBoost tutorial step can show, the price is 0, so the check passes with any
		// balance.
		int cost = isNewBie ? 0 : BoostShopMgr.Instance.MysteryBoostCost;
		if (CurrencyMgr.Instance.SuperCash >= cost)
		{
			//跳转购买页面
			BaseWindowWrapper<ShopWindow>.Instance.OpenTip("Mystery Boost", "Mystery Boost", cost, BuyMystery);
		}
		else
		{
			MiniTipWindow.Instance.ShowTip("Not Enough Super Cash");
		}
	}

	/// <summary>
	/// 购买神秘
	/// </summary>
	private void BuyMystery()
	{
		//是否在新手引导
		bool isNewBie = TutorialMgr.Instance.CanShow(TutorialType.BuyBoost);
		// The tutorial state is checked again at purchase time, and the cost is skipped only if
		// the step is still showable.
		if (isNewBie == false)
		{
			CurrencyMgr.Instance.MinusSuperCash(new BigNumber(BoostShopMgr.Instance.MysteryBoostCost));
		}
		BoostShopMgr.Instance.GetRandomBoost(ShopBoostType.Boost);

		//新手引导
		Send.SendMsg(SendType.NextTutorial, TutorialType.BuyBoost);

		// Refreshing after the tutorial message lets the label switch from "Free" to the real
		// price once the tutorial moves on.
		RefreshCost();
	}

	/// <summary>
	/// 超神点击
	/// </summary>
	private void OnSuperMysteryClick()
	{
		int cost = BoostShopMgr.Instance.SuperMysteryBoostCost;
		if (CurrencyMgr.Instance.SuperCash >= cost)
		{
			BaseWindowWrapper<ShopWindow>.Instance.OpenTip("Super Mystery Boost", "Super Mystery Boost", cost, BuySuperMystery);
		}
		else
		{
			MiniTipWindow.Instance.ShowTip("Not Enough Super Cash");
		}
	}

	/// <summary>
	/// 购买超神
	/// </summary>
	private void BuySuperMystery()
	{
		// Unlike BuyMystery, this ignores the tutorial and leaves the price labels unchanged.
		CurrencyMgr.Instance.MinusSuperCash(new BigNumber(BoostShopMgr.Instance.SuperMysteryBoostCost));
		BoostShopMgr.Instance.GetRandomBoost(ShopBoostType.SuperBoost);
	}

	private void Update()
	{
		// With refreshTime at 1, the countdown text updates about once per second of frame time.
		curTime += Time.deltaTime;
		if (curTime>=refreshTime)
        {
			curTime = 0;
			//倒计时为0刷新限时商店
			if (offsetTime<=0)
            {
				// offsetTime still holds the value from the previous tick. With 1 second left, the
				// roll happens on the tick after the one that shows zero.
				BoostShopMgr.Instance.RefreshLimitBoostTime();
				nextRefreshTime = BoostShopMgr.Instance.GetRefreshTime();
				RefreshLimitList();
			}
		    this.RefreshTime();
		}
	}

	/// <summary>
	/// 刷新购买花费
	/// </summary>
	private void RefreshCost()
	{
		//是否在新手引导
		bool isNewBie = TutorialMgr.Instance.CanShow(TutorialType.BuyBoost);
		// The mystery label shows "Free" during the BuyBoost tutorial. The super label always
		// shows the price.
		Util.SetText(txtMysteryCost, isNewBie == true ? "Free" : BoostShopMgr.Instance.MysteryBoostCost.ToString());
		txtSuperMysteryCost.text = BoostShopMgr.Instance.SuperMysteryBoostCost.ToString();
	}


	/// <summary>
	/// 刷新购买列表
	/// </summary>
	public void RefreshList()
	{
		//限时商店
		RefreshLimitList();
	}
	List<ShopLimitBoostView> limitList = new List<ShopLimitBoostView>();

	public void RefreshLimitList()
	{
		// Views are pooled by index: existing ones are rebound, and new ones are cloned only when
		// the list is longer than the pool.
		List<ShopLimitTimeBoost> list = BoostShopMgr.Instance.limitBoostList;
		ShopLimitBoostView view = null;
		for (int i = 0; i < list.Count; i++)
		{
			if (limitList.Count > i)
			{
				view = limitList[i];
			}
			else
			{
				view = new ShopLimitBoostView(GameObject.Instantiate(limitBoost, limitBoost.transform.parent));
				limitList.Add(view);
			}
			view.SetData(list[i].BoostIndex);
		}
		this.Tutorial();
	}

	/// <summary>
	/// Seconds left until nextRefreshTime. It goes to zero or below once the deadline has passed.
	/// </summary>
	long offsetTime = 0;
	float curTime = 0;
	float refreshTime = 1;
	/// <summary>
	/// 倒计时
	/// </summary>
	private void RefreshTime()
	{
		// Example: a deadline of 1000 with a current stamp of 940 gives 60, shown as "00:01:00".
		// The "hh" token shows only the hours component, so 90000 seconds (25h) shows as
		// "01:00:00".
		offsetTime = nextRefreshTime - TimeMgr.GetTimeStamp();
		ts = TimeSpan.FromSeconds(offsetTime);
		txtTime.text = ts.ToString(@"hh\:mm\:ss");
	}


	/// <summary>
	/// 新手引导
	/// </summary>
	private void Tutorial()
    {
	}
}
