using System;
using System.Collections.Generic;
using System.Linq;
using Lambda;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The home's and the map's jobs of a returning player: each screen opens from the buttons of the scene's and the
/// prefabs' compositions (host/Scenes.cs, host/Prefabs.Home.cs), tapped as the start program's click command does.
/// </summary>
public class HomeJobTests : ScreenJobTests
{
	public override void Dispose()
	{
		base.Dispose();
		Environment.SetEnvironmentVariable("LAMBDA_DEVICE_LOCATION", null);
	}

	/// <summary>The player, whose device gives its location (the map needs one past its tutorial), goes from MyPage to the map.</summary>
	void StartOnTheMap()
	{
		Environment.SetEnvironmentVariable("LAMBDA_DEVICE_LOCATION", "35.6812,139.7671");
		Engine.Reset();
		StartAtMyPage();
		Tap("m_toMapButton");
		Assert.True(Host.RunUntil(() => GameManager.getInstance.state.state == StateManager.STATE.MAP, Frames));
	}

	/// <summary>Pages through the tutorial's slides on top and closes them, as a player does.</summary>
	static void CloseSlides()
	{
		Transform tutorial = TutorialController.instance.transform;
		bool OnTutorial(Transform t) => t != null && (t == tutorial || OnTutorial(t.parent));
		Assert.True(Host.RunUntil(() =>
		{
			var arrows = Program.Shown().Where(go => OnTutorial(go.transform)).Select(go => go.GetComponent<CustomButton>()).ToList();
			CustomButton exit = arrows.FirstOrDefault(b => b?.name == "_exitButton");
			(exit ?? arrows.FirstOrDefault(b => b?.name == "_nextArrow"))?.OnPointerClick(null);
			return exit != null;
		}, Frames));
	}

	/// <summary>Waits until the tutorial masks shown are these (each named after its tutorial and step).</summary>
	static void Masks(params string[] names)
	{
		Transform tutorial = TutorialController.instance.transform;
		string[] Shown() => Enumerable.Range(0, tutorial.childCount).Select(i => tutorial.GetChild(i).name.Replace("(Clone)", ""))
			.Where(name => name != "TutorialImageObject").ToArray();
		Assert.True(Host.RunUntil(() => Shown().SequenceEqual(names), Frames), string.Join(", ", Shown()));
	}

	/// <summary>The player, at that step of the main tutorial (the tutorials it has passed done), starts the game.</summary>
	void StartAt(TUTORIAL_MAIN_STEP step)
	{
		KnownPlayer((int)step);
		server.Player.FinishTutorialsBefore((int)step);
		StartTests.StartAndTapNext();
	}

	/// <summary>The tutorial steps the game has saved, in order.</summary>
	string[] SavedSteps()
	{
		return server.Received.Where(r => r.Kind == "SetTutorialStatus").Select(r => r.Body).ToArray();
	}

	static string Step(TUTORIAL tutorial, int step)
	{
		return "{\"TutorialID\":\"" + tutorial + "\",\"Status\":" + step + "}";
	}

	[Fact]
	public void HeroTutorialLeadsTheWarriorButtonToItsSlidesInsteadOfTheHeroList()
	{
		StartAtMyPage(screenTutorials: true);

		// The home's slides take every tap until they are closed; then the mask over the warrior button, whose step the game keeps.
		Assert.True(Enabled("_nextArrow"));
		Assert.Equal("_warriorButton is not clicked: the tap lands on TutorialController/TutorialImageObject(Clone), over it", Program.Click("_warriorButton", 0));
		CloseSlides();
		Assert.True(Host.RunUntil(() => User.TutorialStatus(TUTORIAL.MYPAGE_HERO) == (int)TUTORIAL_MYPAGE_HERO_STEP.to_hero, Frames));

		Tap("_warriorButton");
		Assert.True(Enabled("_nextArrow"));
		Host.Run(60);
		Assert.Equal(StateManager.STATE.MYPAGE, GameManager.getInstance.state.state);
		Assert.Null(GameObject.Find("UIHeroBase(Clone)"));

		// The hero slides are the tutorial's last step: once closed, it is over and the button opens the hero list.
		CloseSlides();
		Assert.True(Host.RunUntil(() => server.Player.Tutorial["MYPAGE_HERO"] == (int)TUTORIAL_MYPAGE_HERO_STEP.finished_v1, Frames));
		Tap("_warriorButton");
		Assert.True(Host.RunUntil(() => GameObject.Find("UIHeroBase(Clone)") != null, Frames));
	}

	[Fact]
	public void GachaTutorialLeadsThroughItsMasksToTheStoryTutorialWhichSavesItsStepAtTheBattle()
	{
		StartAt(TUTORIAL_MAIN_STEP.prologue_2_post_finished);

		// A mask shows at its tutorial's step alone (the map asks for the summon's and the search's at once); the tap on
		// what it points at, or the close of a slide, moves the step on, and the game saves the steps it marks.
		Masks("GACHA_0");
		Tap("m_toMapButton");
		CloseSlides();
		Masks("GACHA_20");
		Tap("m_bannarButton");
		Masks("GACHA_30");
		Tap("btnR", 2);
		Tap("btnY");
		CloseSlides();
		Masks("GACHA_50");
		Tap("m_searchButton");
		CloseSlides();
		Masks("GACHA_70");
		Tap("searchButton");
		Tap("nextButton");
		Tap("nextButton");
		CloseSlides();
		Masks("GACHA_90");
		// Its last mask, over the story's button, ends the gacha tutorial: the server gives the main one the story's turn.
		Tap("m_scenarioButton");
		Masks("STORY1_0");
		Assert.Equal(new[] { Step(TUTORIAL.GACHA, 40), Step(TUTORIAL.GACHA, 40), Step(TUTORIAL.GACHA, 80), Step(TUTORIAL.GACHA, -1) }, SavedSteps());
		Assert.Equal((int)TUTORIAL_MAIN_STEP.gacha_tutorial_finished, server.Player.Tutorial["MAIN"]);

		Tap("_button");
		Masks("STORY1_10");
		Tap("_button");
		Masks("STORY1_20");
		TapEpisode("EP_01000103");
		Tap("m_skipButton");
		Tap("m_okButton");
		CloseSlides();
		Masks("STORY1_40");
		Tap("_goBattleBtn");
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.BattleMain, Frames));
		Assert.Equal(Step(TUTORIAL.STORY1, (int)TUTORIAL_STORY1_STEP.in_battle), SavedSteps().Last());
		Assert.Equal((int)TUTORIAL_MAIN_STEP.story_tutorial_finished, server.Player.Tutorial["MAIN"]);
	}

	[Fact]
	public void ArenaTutorialMasksTheBattleStartAloneThenItsBattleAndMyPageEndIt()
	{
		StartAt(TUTORIAL_MAIN_STEP.story_tutorial_finished);

		Masks("PVP_0");
		Tap("m_battleButton");
		CloseSlides();
		// The battle screen asks for the masks of the battle start and of the way back at once: the step's alone shows.
		Masks("PVP_20");
		Tap("_BattleStartButton");
		Shows("title", "決戦");
		Tap("btn2");
		Assert.True(Host.RunUntil(() => BattleMain.getInstance != null && BattleMain.getInstance.isBattleStart, Frames));
		GameController.getInstance.ServerTimeDelta += 300;
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<BattleResultPVPDialog>() != null, Frames));
		Tap("m_btn_goNext");

		// Back on MyPage, the game ends the arena tutorial and moves the main one on.
		Assert.True(Host.RunUntil(() => server.Player.Tutorial["MAIN"] == (int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished, Frames));
		Assert.Equal(new[] { Step(TUTORIAL.PVP, 30), Step(TUTORIAL.PVP, 50), Step(TUTORIAL.PVP, -1), Step(TUTORIAL.MAIN, 600) }, SavedSteps());
		Assert.Equal((600, -1), (User.TutorialStatus(TUTORIAL.MAIN), User.TutorialStatus(TUTORIAL.PVP)));
	}

	[Fact]
	public void MyPageHoldsTheFavouriteHeroAndItsBannerLeadsToTheStory()
	{
		StartAtMyPage();

		Transform hero = GameObject.FindWithTag("MyPageHero").transform;
		Assert.True(Host.RunUntil(() => hero.childCount == 1, Frames));
		// The persona button turns the face to the next of the three, round to the first.
		Image face = Object.FindObjectsOfType<Image>().Single(i => i.name == "_personaFace");
		Tap("_personaButton");
		Assert.Equal("persona_face2", face.sprite.name);
		Tap("_personaButton");
		Tap("_personaButton");
		Assert.Equal("persona_face1", face.sprite.name);
		// The first banner of m_banner for MyPage leads to the story (sequence 3).
		TapBanner(0);
		Assert.True(Host.RunUntil(() => GameObject.Find("UIStoryBase(Clone)") != null, Frames));
	}

	[Fact]
	public void LoginBonusShowsTodaysRewardUntilClosedAndIsAskedForOnceADay()
	{
		KnownPlayer((int)TUTORIAL_MAIN_STEP.finished_v1);
		server.Player.FinishTutorialsBefore((int)TUTORIAL_MAIN_STEP.finished_v1);
		StartTests.StartAndTapNext();

		// The campaign's first day: 1,000 zeni (m_loginbonus_reward); the stamp is put before the sheet can be closed.
		Shows("m_ItemName", "銭");
		Shows("m_ItemCount", "×1000");
		LoginBonusController bonus = GameManager.getInstance.UI.myPageMapMain.m_LoginBonus;
		Assert.True(Host.RunUntil(() => Program.Click("m_exitButon", 0) != null && !bonus.gameObject.activeSelf, Frames));
		// The reward goes to the gift box, whose list the handler asks for, and the user's lists are reloaded.
		Assert.Equal(new[] { "GetLoginbonus", "GetGiftData", "GetUserData", "GetUserEquipmentList", "GetUserItemList", "GetUserHeroList" },
			Kinds().SkipWhile(k => k != "GetLoginbonus").Take(6));
		Assert.Contains(server.Player.Gifts, g => g.ItemID == "20001" && g.Num == 1000);

		// The footer asks again before the menu opens: the same day, the menu opens without a request.
		Tap("m_menuButton");
		Assert.True(Host.RunUntil(() => GameObject.Find("UIMenuBase(Clone)") != null, Frames));
		Assert.Equal(1, Kinds().Count(k => k == "GetLoginbonus"));
	}

	[Fact]
	public void HQMoveSavesTheShownAreaWithAFreeMove()
	{
		StartOnTheMap();
		// The map shows what the server placed in the area it asked about: two gacha spots' souls, with their crows and
		// the crow's message, and three others'.
		Shows("m_Info_Message", "東京都に金の八咫烏出現中");
		var area = JsonUtility.FromJson<Lambda.Net.UpdateCurrentPositionSendMessage>(After("UpdateCurrentPosition").First().Body);
		var souls = GameManager.getInstance.UI.uiMapFooter.GetComponent<MapDataSetting>().DisplayAreaInfo.friendSoul;
		Assert.All(souls, s => Assert.True(s.lat >= area.SWLat && s.lat <= area.NELat && s.lng >= area.SWLon && s.lng <= area.NELon));
		Assert.Equal((5, 2), (Object.FindObjectsOfType<Transform>().Count(t => t.name == "MapShareSoul(Clone)"), Object.FindObjectsOfType<Transform>().Count(t => t.name == "m_Bird(Clone)")));

		Tap("m_baseMoveButton");
		Shows("text", "拠点を移動させます。\nよろしいですか？（残り3回）");
		// いいえ closes the dialog, and the current location's view hides the base's icon that the dialog showed.
		GameObject icon = GameObject.Find("Base_Icon");
		Tap("noButton");
		Assert.True(Host.RunUntil(() => !icon.activeSelf, Frames));
		Tap("m_baseMoveButton");
		Tap("yesButton");
		Tap("closeButton");

		Assert.True(Host.RunUntil(() => server.Player.HQLat == User.userHeadQuarters.basePosition.lat, Frames));
		Assert.Equal((35.6812, 139.7671), (Math.Round(server.Player.HQLat, 4), Math.Round(server.Player.HQLon, 4)));
		Assert.Equal(2, User.userHeadQuarters.moveCount);
		Assert.Equal((10000, 10000), (User.userBaseInfo.money, User.userBaseInfo.provisions));
		// The server spent the free move, not money or provisions.
		Assert.Equal((2, 10000, 10000), (server.Player.FreeMoveHQ, server.Player.Money, server.Player.Provisions));
		// The map now shows the base, whose view takes no move until the player goes back to the current location.
		Settle();
		Assert.False(Enabled("m_baseMoveButton"));
		Tap("m_Base_Change_Button");
		Assert.True(Host.RunUntil(() => Enabled("m_baseMoveButton"), Frames));
	}

	[Fact]
	public void HQMoveWithoutFreeMovesCostsMoneyAndProvisionsAndNeedsBoth()
	{
		server.Player.FreeMoveHQ = 0;
		server.Player.Money = 20000;
		server.Player.Provisions = 20000;
		StartOnTheMap();
		void Move()
		{
			Settle();
			if (!Enabled("m_baseMoveButton")) Tap("m_Base_Change_Button");
			Tap("m_baseMoveButton");
			Tap("yesButton");
			Tap("closeButton");
		}

		// The first move takes 10,000 of each (then says it is done).
		Move();
		Assert.True(Host.RunUntil(() => server.Player.Money == 10000, Frames));
		Assert.Equal(10000, server.Player.Provisions);
		// The server holds fewer provisions than the game shows: it refuses the second (ErrorCD 7) and takes nothing;
		// the third finds none left as the game counts them (and says so) and is not asked.
		server.Player.Provisions = 5000;
		Move();
		Move();
		Assert.Equal(2, Kinds().Count(k => k == "UpdateHQ"));
		Assert.Equal((10000, 5000), (server.Player.Money, server.Player.Provisions));
		Assert.Equal((0, 0), (User.userBaseInfo.money, User.userBaseInfo.provisions));
	}

	[Fact]
	public void SearchSpendsAFreeSearchShowsTheFindsThenTheSoulsGauge()
	{
		StartOnTheMap();

		Tap("m_searchButton");
		Tap("searchButton");
		string[] refresh = { "GetUserData", "GetUserItemList", "GetUserEquipmentList", "GetUserHeroList", "GetUserHeroSoulList", "GetHeroSummary" };
		Assert.True(Host.RunUntil(() => refresh.All(After("Search").Select(r => r.Kind).Contains), Frames));
		Assert.StartsWith("{\"SearchID\":\"1\"", After("Search").First().Body);

		// The server finds a soul and an item: the shelf shows both, then the soul's gauge.
		Shows("m_textItemComent", "閉じる");
		Assert.Equal(2, Object.FindObjectsOfType<Image>().Count(i => i.transform.parent?.name == "m_Plate"));
		Tap("nextButton");
		Assert.Matches("^[0-9]+/[0-9]+$", Texts("m_Stock").Single());
		Tap("nextButton");
		// A free search is spent, not money. (The footer's count is the client's own copy, lowered by the search's callback
		// and overwritten by the refreshed user data, whichever comes last.)
		Assert.Equal(2, server.Player.FreeSearch);
		Assert.Equal(10000, User.userBaseInfo.money);
		// The search's demo went once played, its skip button with it.
		Assert.Empty(Object.FindObjectsOfType<SearchSub1Demo>());
	}

	[Fact]
	public void SearchWithTooLittleMoneyIsRefusedUnlessAFreeSearchCoversASingleOne()
	{
		server.Player.Money = 1999;
		server.Player.FreeSearch = 1;
		StartOnTheMap();

		Tap("m_searchButton");
		Tap("search10Button");
		Tap("closeButton");
		Assert.DoesNotContain("Search", Kinds());

		Tap("m_searchButton");
		Tap("searchButton");
		Assert.True(Host.RunUntil(() => Kinds().Contains("Search"), Frames));
	}

	[Fact]
	public void MapAppButtonOffersTheStoreWhenTheAppIsMissingAndOpensIt()
	{
		StartOnTheMap();
		var log = new System.IO.StringWriter();
		Host.log = log;

		Tap("m_yahooButton");

		Shows("message", "Yahoo! MAP がインストールされていません\nGoogle Play で入手しますか？");
		Tap("btn3");
		// Log lines come from other threads too, under a lock on the writer.
		Assert.True(Host.RunUntil(() => { lock (log) return log.ToString().Contains("[Android] startActivity android.intent.action.VIEW https://c1.app-adforce.jp/ad/p/r?"); }, Frames));
	}

	[Fact]
	public void MapSummonShowsItsPricesThenDrawsTheKobanCoversAndKeepsItForReplay()
	{
		StartOnTheMap();

		// The server offers gacha 1 for 300 koban (11) or 3,000 for ten (12); the player holds 300.
		Tap("m_bannarButton");
		Shows("count", "消費小判　300");
		Shows("count", "消費小判　3000");
		Tap("btnR", 1);
		Shows("text", "召喚召喚を1回行います\nよろしいですか？");
		Tap("btnR");

		Assert.True(Host.RunUntil(() => PlayerPrefs.GetString("GACHA_DETAIL_ID") == "11", Frames));
		Assert.Equal("1", PlayerPrefs.GetString("GACHA_ID"));
		Assert.StartsWith("{\"GachaID\":\"1\",\"GachaDetailID\":\"11\"", After("ExecGacha").First().Body);
		Tap("btnY");
		Assert.True(Host.RunUntil(() => User.userBaseInfo.freeKoban == 0, Frames));
		// The draw leaves the player's gacha tutorial finished: the summon keeps its price.
		Tap("m_bannarButton");
		Shows("count", "消費小判　300");
		Assert.DoesNotContain("SetTutorialStatus", Kinds());
	}

	/// <summary>Taps the home's banner of that page (of m_banner's, by order), paging on to it first: the banners turn by
	/// themselves every ten seconds, and a page's dot lights while it shows.</summary>
	static void TapBanner(int page)
	{
		Image Dot() => Object.FindObjectsOfType<Image>().FirstOrDefault(i => i.name == "bannerPage_" + page);
		Assert.True(Host.RunUntil(() => Dot() != null, Frames));
		while (Dot().color != new Color32(255, 248, 188, 255)) Tap("_arrowRight");
		Tap("_gachaBunnerButton");
	}

	[Fact]
	public void HomeBannerOpensTheSummonWithItsRatesAndARefusedDrawsShortfallCloses()
	{
		StartAtMyPage();
		TapBanner(1);
		Assert.True(Host.RunUntil(() => GameObject.Find("UIGachaTop(Clone)") != null, Frames));

		// The rates of gacha 1 (GetGachaRate): the nine heroes of m_hero, all as likely, by rarity from the highest.
		Assert.True(Host.RunUntil(() => Kinds().Contains("GetGachaRate"), Frames));
		Tap("m_dischargeRateButton");
		Shows("textrea", "★5\n★4\n★3\n");
		Shows("textkakuritu", "22.2222% \n33.3333% \n44.4444% \n");
		Tap("closeButton");

		// Ten draws cost 3,000 koban; the player holds 300: the shortfall shows instead, and closes.
		Tap("m_tenTimesGachaButton");
		Shows("textkoban", "消費小判　3000");
		Tap("btnR");
		Shows("text", " 小判が不足しています\n商店で購入しますか？");
		Tap("btnY");
		Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<SearchDialog>().Length == 0, Frames));
		Assert.DoesNotContain("ExecGacha", Kinds());
	}

	/// <summary>The first chapter's first section of the story, as its banners open it.</summary>
	void OpenFirstSection()
	{
		Tap("m_scenarioButton");
		Tap("_button");
		Tap("_button");
	}

	/// <summary>Taps the banner of this episode in the story's list.</summary>
	static void TapEpisode(string episodeId)
	{
		Settle();
		Tap(Shown<UIEpisodeBunner>(b => b.getEpisodeData()?.userStoryInfo.episodeId == episodeId).GetComponentsInChildren<CustomButton>().Single(b => b.name == "_button"));
	}

	[Fact]
	public void StoryScreenLoadsTheProgressAndOpensEpisodesByTheirConditions()
	{
		// The server's player has cleared the first episode, and not the second (the prologue's second battle).
		server.Player.Story.Add(new GameServer.StoryProgress { EpisodeID = "EP_01000101", IsCleared = true, MissionStatus = new List<bool> { true, false, true } });
		StartAtMyPage();
		server.Player.Story.RemoveAll(p => p.EpisodeID == "EP_01000102");

		OpenFirstSection();

		UserStoryInfo cleared = User.userStoryList.Single();
		Assert.Equal(new[] { true, false, true }, cleared.GetClears());
		StoryEpisodeData[] episodes = Object.FindObjectsOfType<UIEpisodeBunner>().Select(b => b.getEpisodeData()).OrderBy(e => e.userStoryInfo.episodeId).ToArray();
		// The second opens by the first's clear; the third is listed locked until the second's clear; the fourth, whose own
		// condition is not met, is not listed.
		Assert.Equal(new[] { "EP_01000101", "EP_01000102", "EP_01000103" }, episodes.Select(e => e.userStoryInfo.episodeId));
		Assert.Equal(new[] { true, true, false }, episodes.Select(e => e.isOpen));
		// The locked one names the episode to clear (野戦), and its lock takes the tap, which plays no scenario.
		Settle();
		Shows("_closeReasonText", "序章 初陣 野戦 をクリア");
		UIEpisodeBunner locked = Shown<UIEpisodeBunner>(b => b.getEpisodeData()?.isOpen == false);
		Assert.EndsWith("_closeObj, over it", Program.Click(locked.GetComponentsInChildren<CustomButton>().Single(b => b.name == "_button")));
		// A tap on the first episode's date (1550) shows its era, however often the list has set its banner.
		UIEpisodeBunner first = Shown<UIEpisodeBunner>(b => b.getEpisodeData()?.userStoryInfo.episodeId == "EP_01000101");
		Tap(first.GetComponentsInChildren<CustomButton>().Single(b => b.name == "_historyButton"));
		Assert.Equal("天文年間", first.GetComponentsInChildren<TMPro.TMP_Text>().Single(t => t.name == "_history").text);
	}

	[Fact]
	public void ScenarioBeforeTheBriefingLogsTheLinesReadAndCanBeSkipped()
	{
		StartAtMyPage();
		OpenFirstSection();

		TapEpisode("EP_01000101");
		Shows("m_messageText", "Welcome to the battlefield.");
		Tap("m_logButton");
		Assert.Equal(new[] { "Welcome to the battl\nefield." }, Texts("m_text"));
		Tap("m_closeButton");
		Assert.DoesNotContain(Program.Shown(), go => go.name == "m_text");

		Tap("m_skipButton");
		Shows("m_mainText", "シナリオをスキップしますか？");
		Tap("m_okButton");
		Assert.True(Host.RunUntil(() => !AdventureController.isAlive, Frames));
		Assert.True(Host.RunUntil(() => Enabled("_goBattleBtn"), Frames));
	}

	/// <summary>The briefing of an episode of the first section, after its scenario, as the story opens it.</summary>
	void OpenBriefing(string episodeId)
	{
		StartAtMyPage();
		OpenFirstSection();
		TapEpisode(episodeId);
		// The scenario plays, tap by tap, then the briefing's battle button waits for its end.
		ReadScenarioUntil(() => Program.Shown().Any(go => go.name == "_goBattleBtn"));
		Host.Run(2);
		ReadScenarioUntil(() => Enabled("_goBattleBtn"));
	}

	[Fact]
	public void BriefingStartsTheBattleWithTheServersBattleId()
	{
		OpenBriefing("EP_01000101");
		Shows("_winConditionText", "敵城の攻略");

		Tap("_goBattleBtn");

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.BattleMain, Frames));
		Assert.Equal("{\"Value\":\"EP_01000101\"}", server.Received.Single(r => r.Kind == "BattleStart").Body);
		Assert.Equal(OnProgressStoryInfo.OnProgress.InBattle, User.userBriefingInfo.onProgressStoryInfo.onProgress);
		Assert.Matches("^B[0-9]+$", GameManager.getInstance.battleManager.nowBattleServerID);
		Assert.Equal(GameManager.getInstance.battleManager.nowBattleServerID, User.userBriefingInfo.onProgressStoryInfo.battleId);
	}

	[Fact]
	public void BriefingWithLessStaminaThanTheEpisodeCostsOpensTheHealPopupInstead()
	{
		server.Player.Stamina = 4;
		OpenBriefing("EP_01000103");

		Tap("_goBattleBtn");

		Assert.NotNull(Shown<StaminaHealPopup>());
		Assert.DoesNotContain("BattleStart", Kinds());
	}

	/// <summary>The store, which the start-up sets up with the server's products, is ready.</summary>
	void InitialiseStore()
	{
		Assert.True(Host.RunUntil(() => IAPManager.getInstance.isInitialized() && Kinds().Contains("GetCurrentPurchaseTransaction"), Frames));
	}

	/// <summary>Taps the buy button of this koban pack in the shop's list.</summary>
	static void BuyPack(string shopProductId)
	{
		Tap(Shown<ShopItemIcon>(i => i.buyButton.interactable && i.shopData is BuyKobanData data && data.shopProductID == shopProductId).buyButton);
	}

	[Fact]
	public void KobanPurchaseAsksTheAgeThenReportsTheStoresRefusalAndKeepsTheMonthlyCap()
	{
		StartAtMyPage();
		InitialiseStore();
		UserBillingInfo billing = User.userBillingInfo;

		// The header's shop button, above the home's of that name.
		Tap("_shopButton");
		BuyPack("P1");
		Tap("m_confirmBuyBtn");
		Tap("Under15");
		Shows("m_limitText", SelectAge.Under15LimitText);
		Tap("m_confirmBtn");

		Shows("message", "購入できませんでした");
		Assert.Equal(new[] { "StartPurchase", "CancelPurchase", "GetUserData" }, Kinds().SkipWhile(k => k != "StartPurchase"));
		Assert.Equal(SelectAge.AgeSegment.Under15, billing.selectedAgeSegment);
		Assert.Equal(0, User.userBaseInfo.chargedKoban);

		// With ¥4,900 spent this month, the ¥120 pack passes the under-15 cap of ¥5,000: the store is not asked.
		billing.buyItem(new BuyKobanData { price = 4900 }, Util.Now);
		Tap("btn2");
		Assert.True(Host.RunUntil(() => Kinds().Count(k => k == "GetShopItem") == 3, Frames));
		BuyPack("P1");
		Tap("m_confirmBuyBtn");
		Shows("m_ageText", SelectAge.Under15AgeText);
		Assert.Single(Kinds(), "StartPurchase");
	}

	[Fact]
	public void PaidKobanIsCreditedAfterTheServerChecksTheStoresReceipt()
	{
		StartAtMyPage();
		InitialiseStore();

		// A purchase the server opened that the store then reports paid, as after a restart in mid-purchase.
		Assert.True(Run(Lambda.Net.APICall.StartPurchase(null, "P2")));
		UnityEngine.Purchasing.UnityPurchasing.SimulatePurchaseForTest("koban_300", "{\"Store\":\"AppleAppStore\",\"TransactionID\":\"1\",\"Payload\":\"receipt\"}");
		Assert.True(Host.RunUntil(() => Kinds().Contains("CommitPurchase"), Frames));
		Assert.True(Run(Lambda.Net.APICall.GetUserData(null)));

		Assert.Equal(new[] { "StartPurchase", "GetCurrentPurchaseTransaction", "CheckReceipt", "CommitPurchase", "GetUserData" },
			Kinds().SkipWhile(k => k != "StartPurchase"));
		Assert.Equal(300, User.userBaseInfo.chargedKoban);
		Assert.Equal(300 + 10, User.userBaseInfo.freeKoban);
	}

	/// <summary>Uses one heal item of the header's stamina popup, whose confirmation shows the stamina before and after.</summary>
	static void UseHealItem(string itemId, string staminaBefore, string staminaAfter)
	{
		Tap(Shown<HealItemIcon>(i => i.healItemData?.itemId == itemId).useBtn);
		Shows("m_beforeStaminaText", staminaBefore);
		Shows("m_afterStaminaText", staminaAfter);
		Tap("m_confirmBtn");
		Shows("m_contentText", "体力を回復しました");
		Tap("m_closeBtn");
	}

	[Fact]
	public void StaminaHealItemsAddTheirShareOfTheMaximumOrAFlatValue()
	{
		server.Player.Stamina = 5;
		StartAtMyPage();

		Tap("_staminaHealBtn");
		// 兵糧丸 heals 50% of the level's maximum of 20; 握り飯 heals 5.
		UseHealItem("20301", "5", "15");
		Assert.Equal(15, User.stamina);
		UseHealItem("20302", "15", "20");

		Assert.Equal(20, User.stamina);
		Assert.Equal(2, User.userItemInfo.getUserItemInfo("20301").num);
		Assert.Equal(2, User.userItemInfo.getUserItemInfo("20302").num);
	}

	[Fact]
	public void MapShowsItsCopyrightAndNamesThePrefectureOfTheDevicesLocation()
	{
		Environment.SetEnvironmentVariable("LAMBDA_DEVICE_LOCATION", "34.7025,135.4959");
		Engine.Reset();
		StartAtMyPage();
		// The map's copyright request waits 150 frames for the map service, as on a device: frames are paced (at a rate
		// that leaves the service seconds on a busy machine).
		Host.frameRate = 30;
		Tap("m_toMapButton");
		Assert.True(Host.RunUntil(() => Texts("m_CopyRight").Contains(GameServer.MapService.Copyright), 300), "m_CopyRight");
		Host.frameRate = 0;
		Shows("m_Info_Message", "大阪府に金の八咫烏出現中");
	}
}
