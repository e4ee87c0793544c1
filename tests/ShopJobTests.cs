using System;
using System.Linq;
using Lambda;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The home page's facility, shop, gift box and news jobs.</summary>
public class ShopJobTests : ScreenJobTests
{
	[Fact]
	public void FacilityUpgradeWaitsForItsConditionsThenFinishesAtOnceForKoban()
	{
		// At Lv.2 the rice field waits for the market to reach Lv.2 (m_facility).
		server.Player.Facilities.First(f => f.FacilityID == "2").FacilityLevel = 2;
		int money = server.Player.Money, koban = server.Player.FreeKoban;
		StartAtMyPage();
		Tap("_facilityButton");
		Shows("_needZeniText", "1,000");

		// The market's execution button comes first, the rice field's second.
		Tap("_executionBtn", 2);
		Shows("m_condition2", "市の施設Lvが2に到達");
		Assert.False(Enabled("m_executionButton"));
		Tap("m_closeButton");
		Tap("_executionBtn", 1);
		Shows("m_condition1", "必要資源 銭：1,000");
		Tap("m_executionButton");
		Tap("m_closeBtn");
		// One koban for each started five minutes of the minute left; the market's figures of a start hide meanwhile.
		Shows("_needKobanText", "1");
		Assert.Single(Texts("_needZeniText"));
		Tap("_completeProductionBtn", 1);
		Tap("m_completionBtn");
		Shows("m_newFacilityLevel", "2");
		Tap("m_closeButton");

		Shows("_nowFacilityLevelText", "Lv.2");
		Assert.Contains("\"UseKobanFlg\":true", server.Received.Single(r => r.Kind == "CompleteResearch").Body);
		Assert.Equal((money - 1000, koban - 1), (server.Player.Money, server.Player.FreeKoban));
		Tap("_executionBtn", 2);
		Assert.True(Enabled("m_executionButton"));

		// The rice field's five minutes: on a device whose clock runs ahead, the game asks to finish without koban
		// before the server's time, which refuses it.
		Tap("m_executionButton");
		Tap("m_closeBtn");
		GameController.getInstance.ServerTimeDelta = 600;
		Shows("m_contentText", "拡張を実行できませんでした");
		Assert.Contains("\"UseKobanFlg\":false", server.Received.Last(r => r.Kind == "CompleteResearch").Body);
		Assert.Equal(2, server.Player.Facilities.First(f => f.FacilityID == "2").FacilityLevel);
	}

	static ShopItemIcon Icon(string id) => Shown<ShopItemIcon>(i => i.shopData is ShopItemInfo item && item.shopItemId == id && i.GetComponentInParent<ShopPopUpWindow>() == null);

	[Fact]
	public void ShopSellsForZeniAndSaysSoWhenTheServerRefuses()
	{
		// The market made 10 銭 a minute for an hour, up to its limit of 5,000, which the header shows and the buy spends.
		(server.Player.Money, server.Player.MoneyLastUpdate) = (4500, DateTime.Now.AddHours(-1));
		StartAtMyPage();
		Tap("_shopButton", 1);

		// The second item has a stock of 3, which its icon shows and the server counts down.
		Assert.Contains("3個", Texts("m_buyNumLimitText"));
		Tap(Icon("S2").buyButton);
		Tap("_plusBtn");
		Shows("_totalPriceText", "200");
		Tap("_buyBtn");
		Answer("購入しました");
		Shows("m_buyNumLimitText", "1個");
		Assert.True(Host.RunUntil(() => User.money == 5000 - 200 && User.userItemInfo.getUserItemInfo("20302").num == 3 + 2, Frames));
		Assert.Equal((2, 5000 - 200), (server.Player.ShopBought["S2"], server.Player.Money));

		// The server holds less than the game shows: it refuses (ErrorCD 7) and the game says the purchase failed.
		server.Player.Money = 50;
		Tap(Icon("S1").buyButton);
		Tap("_buyBtn");
		Answer("購入に失敗しました");
		Assert.Equal(2, Kinds().Count(k => k == "SendItemBuy"));
	}

	[Fact]
	public void ShopPurchasePastTheStockTheServerCountedIsRefused()
	{
		StartAtMyPage();
		Tap("_shopButton", 1);

		// The server has counted the whole stock bought since the shop showed it: it refuses (ErrorCD 8) and takes nothing.
		ShopItemIcon icon = Icon("S2");
		server.Player.ShopBought["S2"] = 3;
		Tap(icon.buyButton);
		Tap("_buyBtn");
		Answer("購入に失敗しました");
		Assert.Equal((3, 10000), (server.Player.ShopBought["S2"], server.Player.Money));
	}

	[Fact]
	public void GiftBoxOpensAGiftThenAllOfATabAndDropsTheExpiredOnes()
	{
		// The new player's gifts: koban, money and stamina items in the gift tab, souls in the soul tab; and one expired.
		string past = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
		server.Player.Gifts.Add(new GameServer.UserGift { GiftID = 1, ItemCategory = 6000, ItemID = "60001", Num = 5, OpenLimit = past });
		// Nine newer gifts of money come first: the koban, the page's 12th gift, shows once the list is dragged up.
		server.Player.Gifts.AddRange(Enumerable.Range(0, 9).Select(i => new GameServer.UserGift { GiftID = 2000000000 + i, ItemCategory = 2000, ItemID = "20001", Num = 1 }));
		StartAtMyPage();
		Tap("_giftButton");
		Shows("_packageRcvBtnText", "13件一括受取");

		DragListUp();
		Tap(Shown<GiftItemIcon>(i => ((UserGiftInfo)i.data).itemCategory == ITEMCATEGORY.FREE_KOBAN).rcvBtn);
		Answer("受け取りました");
		Shows("_packageRcvBtnText", "12件一括受取");
		Assert.True(Host.RunUntil(() => User.userBaseInfo.freeKoban == 300 + 50, Frames));

		Tap("_packageRcvBtn");
		Answer("受け取りました\n一部アイテムは期限切れのため\n受け取ることができませんでした");
		Shows("_packageRcvBtnText", "0件一括受取");
		Tap("_soulBtn");
		Shows("_packageRcvBtnText", "1件一括受取");
		Tap("_packageRcvBtn");
		Answer("受け取りました");

		Tap("_historyBtn");
		// The history tab hides the bulk receipt with its frame.
		Assert.True(Host.RunUntil(() => !Program.Shown().Any(go => go.name == "_packageRcvBtn"), Frames));
		// Its list's nine rows show opened gifts.
		Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<GiftItemIcon>().Count(i => i.data is UserGiftInfo gift && gift.isOpen) == 9, Frames));
		Assert.True(Host.RunUntil(() => User.userBaseInfo.unopenGiftCount == 0 && User.userItemInfo.getUserItemInfo("20301").num == 3 + 2
			&& User.userBaseInfo.freeKoban == 300 + 50, Frames));
		Assert.Equal(10 + 5, server.Player.Souls.Single(s => s.HeroID == "500000006").Num);
	}

	[Fact]
	public void ReadingTheNewsClearsItsUnreadBadge()
	{
		StartAtMyPage();
		UIMyPageBadge badge = GameManager.getInstance.UI.uiMyPageBunner.GetComponentsInChildren<UIMyPageBadge>().Single(b => b.name == "_unreadNewsCountBadge");
		Assert.Equal("1", badge.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single(t => t.name == "m_count").text);
		Tap("_newsButton");

		UINewsPlate plate = Shown<UINewsPlate>(p => p.getUserNewsInfo != null);
		Assert.Equal("サービス開始のお知らせ", plate.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single(t => t.name == "_titleText").text);
		Tap(plate.GetComponentsInChildren<CustomButton>().Single(b => b.name == "_button"));

		Shows("_detailText", "いつも遊んでいただきありがとうございます。");
		Assert.True(Host.RunUntil(() => User.userBaseInfo.unreadNewsCount == 0, Frames));
		Tap("m_mypageButton");
		Assert.True(Host.RunUntil(() => !badge.GetComponentsInChildren<UnityEngine.Transform>(true).Single(t => t.name == "m_badge").gameObject.activeSelf, Frames));
		// Its count goes with it.
		Assert.DoesNotContain(Program.Shown(), go => go.name == "m_count" && go.GetComponentInParent<UIMyPageBadge>() == badge);
	}
}
