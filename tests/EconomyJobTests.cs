using System;
using System.Linq;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The jobs that spend or gain, from MyPage as a returning player reaches it: login bonus, koban purchase, stamina heal,
/// facility upgrade, shop, gift box and news. Screens open as in the menu job tests (their controllers from blank prefabs).
/// </summary>
public class EconomyJobTests : GameFixture
{
	const int Frames = 100000;

	/// <summary>The player, past this step of the main tutorial, starts the game and reaches MyPage.</summary>
	void StartAtMyPage(int mainStep = (int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished)
	{
		KnownPlayer(mainStep);
		StartTests.StartAndTapNext();
		Assert.True(Host.RunUntil(() => GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
	}

	string[] Kinds()
	{
		return server.Received.Select(r => r.Kind).ToArray();
	}

	/// <summary>A control the prefab held under the field's name.</summary>
	static T Named<T>(Component root, string name) where T : Component
	{
		return root.GetComponentsInChildren<T>(true).First(c => c.name == name);
	}

	static string Text(Component root, string name)
	{
		return Named<TextMeshProUGUI>(root, name).text;
	}

	/// <summary>A popup has set up its parts once its opening scale-up is over.</summary>
	static bool Shown(Component popup)
	{
		return popup.transform.localScale == Vector3.one;
	}

	/// <summary>The open common dialog (not the system error one) with its message.</summary>
	static DialogCommon Dialog(string message)
	{
		return Object.FindObjectsOfType<DialogCommon>().FirstOrDefault(d => !(d is DialogSystemError) && d.text_message.text.StartsWith(message));
	}

	[Fact]
	public void LoginBonusIsAskedForOnReachingMyPageOnceADay()
	{
		StartAtMyPage((int)TUTORIAL_MAIN_STEP.finished_v1);

		// The server grants the first day of the open campaign, into the gift box, and the rewards are reloaded; the
		// handler asks again and the server answers that today's bonus is taken.
		LoginBonusController bonus = GameManager.getInstance.UI.myPageMapMain.m_LoginBonus;
		Assert.True(Host.RunUntil(() => Kinds().SkipWhile(k => k != "GetLoginbonus").Count() == 6, Frames));
		Assert.Equal(new[] { "GetLoginbonus", "GetLoginbonus", "GetUserData", "GetUserEquipmentList", "GetUserItemList", "GetUserHeroList" },
			Kinds().SkipWhile(k => k != "GetLoginbonus"));
		Assert.Equal(("LB0001", 1), (bonus.m_LoginBonusList.Single().m_LoginBonusID, bonus.m_LoginBonusList.Single().m_CurrentLoginCnt));
		Assert.Contains(server.Player.Gifts, g => g.ItemID == "20001" && g.Num == 1000);
		bool called = false;
		// Asked again the same day (as the footer does before each menu), it calls back at once without a request.
		bonus.CheckGetBonus(() => called = true);
		Assert.True(called);
	}

	/// <summary>The store, which the start-up sets up with the server's products, is ready.</summary>
	void InitialiseStore()
	{
		Assert.True(Host.RunUntil(() => IAPManager.getInstance.isInitialized() && Kinds().Contains("GetCurrentPurchaseTransaction"), Frames));
	}

	static ShopItemIcon Pack(string shopProductId)
	{
		return Object.FindObjectsOfType<ShopItemIcon>().FirstOrDefault(i => i.buyButton.interactable && i.shopData is BuyKobanData pack && pack.shopProductID == shopProductId);
	}

	[Fact]
	public void KobanPurchaseAsksTheAgeThenReportsTheStoresRefusalAndKeepsTheMonthlyCap()
	{
		StartAtMyPage();
		InitialiseStore();
		UserBillingInfo billing = GameManager.getInstance.user.userBillingInfo;
		GameManager.getInstance.UI.uiCommonHeader.openBuyKobanPopup();
		BuyKobanPopup popup = null;
		Assert.True(Host.RunUntil(() => (popup = Object.FindObjectOfType<BuyKobanPopup>()) != null && Shown(popup) && Pack("P1") != null, Frames));

		Pack("P1").buyButton.onClick.Invoke();
		Named<CustomButton>(popup.buyKobanConfirm, "m_confirmBuyBtn").onClick.Invoke();
		Assert.True(popup.selectAge.gameObject.activeSelf);
		// What an age button of the prefab does.
		popup.confirmAge.setAgeSegment(SelectAge.AgeSegment.Under15);
		popup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.ConfirmAge);
		Named<CustomButton>(popup.confirmAge, "m_confirmBtn").onClick.Invoke();

		DialogSystemError failed = null;
		Assert.True(Host.RunUntil(() => (failed = Object.FindObjectOfType<DialogSystemError>()) != null, Frames));
		Assert.Equal("購入できませんでした", failed.text_message.text);
		Assert.Equal(new[] { "StartPurchase", "CancelPurchase", "GetUserData" }, Kinds().SkipWhile(k => k != "StartPurchase"));
		Assert.Equal(SelectAge.AgeSegment.Under15, billing.selectedAgeSegment);
		Assert.Equal(0, GameManager.getInstance.user.userBaseInfo.chargedKoban);

		// With ¥4,900 spent this month, the ¥120 pack passes the under-15 cap of ¥5,000: the store is not asked.
		billing.buyItem(new BuyKobanData { price = 4900 }, Util.Now);
		failed.btn2.onClick.Invoke();
		Assert.True(Host.RunUntil(() => Kinds().Count(k => k == "GetShopItem") == 3 && Pack("P1") != null, Frames));
		Pack("P1").buyButton.onClick.Invoke();
		Named<CustomButton>(popup.buyKobanConfirm, "m_confirmBuyBtn").onClick.Invoke();
		Host.Run(30);
		Assert.True(popup.cantBuyBecauseAge.gameObject.activeSelf);
		Assert.Single(Kinds(), "StartPurchase");
	}

	[Fact]
	public void PaidKobanIsCreditedAfterTheServerChecksTheStoresReceipt()
	{
		StartAtMyPage();
		InitialiseStore();

		// A purchase the server opened that the store then reports paid, as after a restart in mid-purchase.
		Assert.True(Run(APICall.StartPurchase(null, "P2")));
		UnityPurchasing.SimulatePurchaseForTest("koban_300", "{\"Store\":\"AppleAppStore\",\"TransactionID\":\"1\",\"Payload\":\"receipt\"}");
		Assert.True(Host.RunUntil(() => Kinds().Contains("CommitPurchase"), Frames));
		Assert.True(Run(APICall.GetUserData(null)));

		Assert.Equal(new[] { "StartPurchase", "GetCurrentPurchaseTransaction", "CheckReceipt", "CommitPurchase", "GetUserData" },
			Kinds().SkipWhile(k => k != "StartPurchase"));
		Assert.Equal(300, GameManager.getInstance.user.userBaseInfo.chargedKoban);
		Assert.Equal(300 + 10, GameManager.getInstance.user.userBaseInfo.freeKoban);
	}

	static void UseHealItem(string itemId, string staminaBefore, string staminaAfter)
	{
		HealItemIcon icon = null;
		Assert.True(Host.RunUntil(() => (icon = Object.FindObjectsOfType<HealItemIcon>().FirstOrDefault(i => i.healItemData?.itemId == itemId)) != null, Frames));
		icon.useBtn.onClick.Invoke();
		UseHealItemConfirmPopup confirm = null;
		Assert.True(Host.RunUntil(() => (confirm = Object.FindObjectOfType<UseHealItemConfirmPopup>()) != null && Shown(confirm), Frames));
		Assert.Equal(staminaBefore, Text(confirm, "m_beforeStaminaText"));
		Assert.Equal(staminaAfter, Text(confirm, "m_afterStaminaText"));
		Named<CustomButton>(confirm, "m_confirmBtn").onClick.Invoke();
		Assert.True(Host.RunUntil(() => !confirm.gameObject.activeInHierarchy, Frames));
	}

	[Fact]
	public void StaminaHealItemsAddTheirShareOfTheMaximumOrAFlatValue()
	{
		server.Player.Stamina = 5;
		StartAtMyPage();
		UserGameInfo user = GameManager.getInstance.user;

		GameManager.getInstance.UI.uiCommonHeader.openStaminaHealPopup();
		// 兵糧丸 heals 50% of the level's maximum of 20; 握り飯 heals 5.
		UseHealItem("20301", "5", "15");
		Assert.Equal(15, user.stamina);
		UseHealItem("20302", "15", "20");

		Assert.Equal(20, user.stamina);
		Assert.Equal(2, user.userItemInfo.getUserItemInfo("20301").num);
		Assert.Equal(2, user.userItemInfo.getUserItemInfo("20302").num);
	}

	static FacilityUpdateDialog OpenUpdateDialog(ContentsView facility)
	{
		Named<CustomButton>(facility, "_executionBtn").onClick.Invoke();
		return Object.FindObjectOfType<FacilityUpdateDialog>();
	}

	[Fact]
	public void FacilityUpgradeMeetsItsConditionsThenFinishesAtOnceForKoban()
	{
		server.Player.Tutorial["FACILITY"] = -1;
		// At Lv.2 the rice field waits for the market to reach Lv.2 (m_facility).
		server.Player.Facilities.First(f => f.FacilityID == "2").FacilityLevel = 2;
		StartAtMyPage();
		FacilityManager manager = MenuJobTests.Open<FacilityManager>(UIControlBase.TYPE.FACILITY, "UIFacilityUpgradeBase");
		ContentsView market = Named<ContentsView>(Named<FacilityUpdateController>(manager, "_marketController"), "_contentsView");
		ContentsView riceField = Named<ContentsView>(Named<FacilityUpdateController>(manager, "_riceFieldController"), "_contentsView");
		Assert.True(Host.RunUntil(() => Text(market, "_needZeniText") == "1,000", Frames));

		FacilityUpdateDialog dialog = OpenUpdateDialog(riceField);
		Assert.Equal("市の施設Lvが2に到達", Text(dialog, "m_condition2"));
		Assert.False(Named<CustomButton>(dialog, "m_executionButton").interactable);
		Named<CustomButton>(dialog, "m_closeButton").onClick.Invoke();
		Assert.True(Host.RunUntil(() => !dialog, Frames));

		dialog = OpenUpdateDialog(market);
		Assert.Equal("必要資源 銭：1,000", Text(dialog, "m_condition1"));
		Named<CustomButton>(dialog, "m_executionButton").onClick.Invoke();
		UIFacilityUpdateStartDialog started = null;
		Assert.True(Host.RunUntil(() => (started = Object.FindObjectOfType<UIFacilityUpdateStartDialog>()) != null, Frames));
		Named<CustomButton>(started, "m_closeBtn").onClick.Invoke();
		// One koban for each started five minutes of the minute left.
		Assert.Equal("1", Text(market, "_needKobanText"));

		Named<CustomButton>(market, "_completeProductionBtn").onClick.Invoke();
		Named<CustomButton>(Object.FindObjectOfType<UIFacilityUpdateUseMoneyDialog>(), "m_completionBtn").onClick.Invoke();
		Assert.True(Host.RunUntil(() => Text(market, "_nowFacilityLevelText") == "Lv.2", Frames));
		Assert.Contains("\"UseKobanFlg\":true", server.Received.Single(r => r.Kind == "CompleteResearch").Body);
		Assert.True(Host.RunUntil(() => !Object.FindObjectOfType<FacilityUpdateDialog>(), Frames));
		Assert.True(Named<CustomButton>(OpenUpdateDialog(riceField), "m_executionButton").interactable);
	}

	static ShopItemIcon ShopIcon(string shopItemId)
	{
		return Object.FindObjectsOfType<ShopItemIcon>().FirstOrDefault(i => i.buyButton.interactable && i.shopData is ShopItemInfo item && item.shopItemId == shopItemId);
	}

	static DialogCommon Buy(string shopItemId, string message)
	{
		ShopItemIcon icon = null;
		Assert.True(Host.RunUntil(() => (icon = ShopIcon(shopItemId)) != null, Frames));
		icon.buyButton.onClick.Invoke();
		UIShopManager.popUpWindow.buyBtn.onClick.Invoke();
		DialogCommon dialog = null;
		Assert.True(Host.RunUntil(() => (dialog = Dialog(message)) != null, Frames));
		return dialog;
	}

	[Fact]
	public void ShopSellsForZeniAndShowsWhenTheMoneyIsShort()
	{
		StartAtMyPage();
		UserGameInfo user = GameManager.getInstance.user;
		MenuJobTests.Open<UIShopManager>(UIControlBase.TYPE.SHOP, "UIShopBase");
		ShopItemIcon icon = null;
		Assert.True(Host.RunUntil(() => (icon = ShopIcon("S1")) != null, Frames));
		var item = (ShopItemInfo)icon.shopData;

		icon.buyButton.onClick.Invoke();
		UIShopManager.popUpWindow.plusBtn.onClick.Invoke();
		Assert.Equal("200", UIShopManager.popUpWindow.totalPriceText.text);
		UIShopManager.popUpWindow.buyBtn.onClick.Invoke();
		DialogCommon bought = null;
		Assert.True(Host.RunUntil(() => (bought = Dialog("購入しました")) != null, Frames));
		Assert.Equal(99 - 2, item.canBuyNum);
		Assert.True(Host.RunUntil(() => user.money == 10000 - 200 && user.userItemInfo.getUserItemInfo("20301").num == 3 + 2, Frames));
		bought.btn2.onClick.Invoke();

		// The server holds less than the game shows: it refuses (ErrorCD 7) and the game says the purchase failed.
		server.Player.Money = 50;
		Buy("S1", "購入に失敗しました");
		Assert.Equal(2, Kinds().Count(k => k == "SendItemBuy"));
		// Once the game knows the money is short it says so without asking the server.
		Assert.True(Run(APICall.GetUserData(null)));
		Buy("S1", "銭が不足してます");
		Assert.Equal(2, Kinds().Count(k => k == "SendItemBuy"));
	}

	[Fact]
	public void GiftBoxOpensTheGiftsAndDropsTheExpiredOnes()
	{
		string past = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
		server.Player.Gifts.Clear();
		server.Player.Gifts.Add(new GameServer.UserGift { GiftID = 1, ItemCategory = 2030, ItemID = "20301", Num = 2 });
		server.Player.Gifts.Add(new GameServer.UserGift { GiftID = 2, ItemCategory = 6000, ItemID = "60001", Num = 5, OpenLimit = past });
		StartAtMyPage();
		UserGameInfo user = GameManager.getInstance.user;
		Assert.Equal(2, user.userBaseInfo.unopenGiftCount);
		GiftController gifts = MenuJobTests.Open<GiftController>(UIControlBase.TYPE.GIFT, "UIGiftBase");
		Assert.True(Host.RunUntil(() => Text(gifts, "_packageRcvBtnText") == "2件一括受取", Frames));

		Named<CustomButton>(gifts, "_packageRcvBtn").onClick.Invoke();
		DialogCommon result = null;
		Assert.True(Host.RunUntil(() => (result = Dialog("受け取りました")) != null, Frames));
		Assert.Equal("受け取りました\n一部アイテムは期限切れのため\n受け取ることができませんでした", result.text_message.text);
		result.btn2.onClick.Invoke();

		Assert.Equal("0件一括受取", Text(gifts, "_packageRcvBtnText"));
		Named<CustomButton>(gifts, "_historyBtn").onClick.Invoke();
		Host.Run(1);
		Assert.Equal(new long[] { 1 }, Object.FindObjectsOfType<GiftItemIcon>().Select(i => ((UserGiftInfo)i.data).giftId));
		Assert.True(Host.RunUntil(() => user.userBaseInfo.unopenGiftCount == 0 && user.userItemInfo.getUserItemInfo("20301").num == 3 + 2, Frames));
	}

	[Fact]
	public void ReadingTheNewsClearsItsUnreadBadge()
	{
		StartAtMyPage();
		UIMyPageBadge badge = Named<UIMyPageBadge>(GameManager.getInstance.UI.uiMyPageBunner, "_unreadNewsCountBadge");
		Assert.Equal("1", Text(badge, "m_count"));
		NewsController news = MenuJobTests.Open<NewsController>(UIControlBase.TYPE.NEWS, "UINewsBase");
		UINewsPlate plate = null;
		Assert.True(Host.RunUntil(() => (plate = news.GetComponentsInChildren<UINewsPlate>().FirstOrDefault(p => p.getUserNewsInfo != null)) != null, Frames));
		Assert.Equal("サービス開始のお知らせ", Text(plate, "_titleText"));
		Host.Run(1);

		Named<CustomButton>(plate, "_button").onClick.Invoke();
		UINewsDetail detail = null;
		Assert.True(Host.RunUntil(() => (detail = Object.FindObjectOfType<UINewsDetail>()) != null && Text(detail, "_detailText").Length > 0, Frames));
		Assert.Equal("いつも遊んでいただきありがとうございます。", Text(detail, "_detailText"));
		Assert.True(Host.RunUntil(() => GameManager.getInstance.user.userBaseInfo.unreadNewsCount == 0, Frames));
		Assert.True(plate.getUserNewsInfo.isReaded);

		GameManager.getInstance.UI.myPageMapMain.showBadge();
		Assert.False(Named<Transform>(badge, "m_badge").gameObject.activeSelf);
	}
}
