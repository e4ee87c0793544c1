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
/// The jobs that spend or gain, from MyPage as a returning player reaches it: login bonus, koban purchase and stamina heal.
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
}
