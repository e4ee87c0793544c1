using System;
using System.Linq;
using GameServer;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The map, gacha, story, battle and arena jobs of a known player, started as the start program starts the game (Logo,
/// Title, MyPage) against the game server stand-in. Screens whose content lives in prefabs are opened by the game and
/// given their script as the prefab would hold it (a placeholder answers GetComponent with it).
/// </summary>
public class StoryBattleJobTests : GameFixture
{
	const int Frames = 200000;

	public StoryBattleJobTests()
	{
		KnownPlayer((int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished);
	}

	static UserGameInfo User { get { return GameManager.getInstance.user; } }

	static void StartToMyPage()
	{
		StartTests.StartAndTapNext();
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage && GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
	}

	/// <summary>The dialog of that prefab name once it is open (its open animation done).</summary>
	static SearchDialog OpenSearchDialog(string name)
	{
		SearchDialog dialog = null;
		Assert.True(Host.RunUntil(() => (dialog = Object.FindObjectsOfType<SearchDialog>().FirstOrDefault(d => d.name == name + "(Clone)")) != null, Frames));
		Host.Run(30);
		return dialog;
	}

	/// <summary>Opens a MyPage screen and returns its base object, which the game names after the prefab.</summary>
	static GameObject OpenScreen(UIControlBase.TYPE type, string baseName)
	{
		GameManager.getInstance.UI.myPageMapMain.changeUI(type);
		GameObject screen = null;
		Assert.True(Host.RunUntil(() => (screen = GameObject.Find(baseName + "(Clone)")) != null, Frames));
		return screen;
	}

	int Sent(string kind)
	{
		return server.Received.Count(r => r.Kind == kind);
	}

	/// <summary>The requests from the first of this kind on.</summary>
	System.Collections.Generic.IEnumerable<Received> After(string kind)
	{
		return server.Received.SkipWhile(r => r.Kind != kind);
	}

	// J9
	[Fact]
	public void HQMoveSavesTheShownAreaWithAFreeMove()
	{
		StartToMyPage();
		UIMapFooter footer = GameManager.getInstance.UI.uiMapFooter;
		MapDataSetting map = footer.GetComponent<MapDataSetting>();
		map.displayArea = MapDataSetting.AreaType.Now;
		map.nowAreaInfo.lat = 34.69;
		map.nowAreaInfo.lon = 135.5;

		footer.GetComponent<UIMapEffect>().BaseMove();
		OpenSearchDialog("BaseMoveDialog").BaseMove();

		OpenSearchDialog("BaseMoveedDialog");
		Assert.True(Host.RunUntil(() => map.displayArea == MapDataSetting.AreaType.Base && map.baseAreaInfo.location == "東京都", Frames));
		Assert.Equal((34.69, 135.5), (server.Player.HQLat, server.Player.HQLon));
		Assert.Equal((34.69, 135.5), (User.userHeadQuarters.basePosition.lat, User.userHeadQuarters.basePosition.lon));
		Assert.Equal(2, User.userHeadQuarters.moveCount);
		Assert.Equal((10000, 10000), (User.userBaseInfo.money, User.userBaseInfo.provisions));
	}

	[Fact]
	public void HQMoveWithoutFreeMovesCostsMoneyAndProvisionsAndNeedsBoth()
	{
		server.Player.FreeMoveHQ = 0;
		server.Player.Money = 20000;
		StartToMyPage();
		UIMapEffect effect = GameManager.getInstance.UI.uiMapFooter.GetComponent<UIMapEffect>();

		effect.BaseMove();
		OpenSearchDialog("BaseMoveCountMaxDialog").BaseCountUp();
		Assert.True(Host.RunUntil(() => Sent("UpdateHQ") == 1, Frames));
		Assert.Equal((10000, 0), (User.userBaseInfo.money, User.userBaseInfo.provisions));

		OpenSearchDialog("BaseMoveedDialog");
		effect.BaseMove();
		OpenSearchDialog("BaseMoveCountMaxDialog").BaseCountUp();
		OpenSearchDialog("MaterialErrorDialog");
		Assert.Equal(1, Sent("UpdateHQ"));
		Assert.Equal((10000, 0), (User.userBaseInfo.money, User.userBaseInfo.provisions));
	}

	// J10
	[Fact]
	public void SearchIsSentWithAFreeSearchAndRefreshesTheLists()
	{
		StartToMyPage();
		UIMapFooter footer = GameManager.getInstance.UI.uiMapFooter;
		Assert.Equal("3/5回無料", footer.transform.Find("m_SearchCountText").GetComponent<TextMeshProUGUI>().text);

		SearchDialog dialog = DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/SearchCountDialog");
		Host.Run(30);
		dialog.SearchCheck(1);

		Assert.True(Host.RunUntil(() => After("Search").Count() >= 7, Frames));
		Assert.Equal(new[] { "Search", "GetUserData", "GetUserItemList", "GetUserEquipmentList", "GetUserHeroList", "GetUserHeroSoulList", "GetHeroSummary" },
			After("Search").Take(7).Select(r => r.Kind));
		Assert.StartsWith("{\"SearchID\":\"1\"", After("Search").First().Body);
	}

	[Fact]
	public void SearchWithTooLittleMoneyIsRefusedUnlessAFreeSearchCoversASingleOne()
	{
		server.Player.Money = 1999;
		server.Player.FreeSearch = 1;
		StartToMyPage();

		SearchDialog tenSearches = DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/SearchCountDialog");
		Host.Run(30);
		tenSearches.SearchCheck(10);
		OpenSearchDialog("MoneyErrorDialog");
		Assert.Equal(0, Sent("Search"));

		SearchDialog oneSearch = DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/SearchCountDialog");
		Host.Run(30);
		oneSearch.SearchCheck(1);
		Assert.True(Host.RunUntil(() => Sent("Search") == 1, Frames));
	}

	// J12
	[Fact]
	public void GachaListIsLoadedAndADrawTheKobanCoversIsSentAndKeptForReplay()
	{
		// The server offers gacha 1 for 300 koban (11) or 3,000 for ten (12), and the tutorial's (10).
		server.Player.Tutorial["GACHA"] = -1;
		StartToMyPage();
		UIMapFooter footer = GameManager.getInstance.UI.uiMapFooter;
		GachaDataSetting gacha = footer.GetComponent<GachaDataSetting>();

		int lists = Sent("GetGachaList");
		footer.DrawGacha();
		Assert.True(Host.RunUntil(() => Sent("GetGachaList") > lists && gacha.m_GachaList.Count == 2, Frames));
		Assert.Equal(new[] { "1" }, gacha.GachaIDList);
		Assert.True(gacha.HaveCost(1));
		Assert.False(gacha.HaveCost(10));

		footer.Gacha(1);
		Assert.True(Host.RunUntil(() => PlayerPrefs.GetString("GACHA_DETAIL_ID") == "11", Frames));
		Assert.Equal("1", PlayerPrefs.GetString("GACHA_ID"));
		Assert.StartsWith("{\"GachaID\":\"1\",\"GachaDetailID\":\"11\"", After("ExecGacha").First().Body);
		Assert.True(Host.RunUntil(() => After("ExecGacha").Count() >= 3, Frames));
		Assert.Equal(new[] { "ExecGacha", "GetUserData", "GetUserItemList" }, After("ExecGacha").Take(3).Select(r => r.Kind));
	}

	// J13
	[Fact]
	public void StoryScreenLoadsTheProgressAndOpensEpisodesByTheirConditions()
	{
		server.Player.Story.Add(new StoryProgress { EpisodeID = "EP_01000101", IsCleared = true, MissionStatus = new System.Collections.Generic.List<bool> { true, false, true } });
		StartToMyPage();

		OpenScreen(UIControlBase.TYPE.SCENARIO, "UIStoryBase").GetComponent<UIStoryManager>();
		UIChapterBunner chapter = null;
		Assert.True(Host.RunUntil(() => (chapter = Object.FindObjectOfType<UIChapterBunner>()) != null, Frames));
		chapter.onClickBunner();
		Object.FindObjectOfType<UISectionBunner>().onClickBunner();

		UserStoryInfo cleared = User.userStoryList.Single();
		Assert.Equal(("EP_01000101", true), (cleared.episodeId, cleared.isClear));
		Assert.Equal(new[] { true, false, true }, cleared.GetClears());
		StoryEpisodeData[] episodes = Object.FindObjectsOfType<UIEpisodeBunner>().Select(b => b.getEpisodeData()).OrderBy(e => e.userStoryInfo.episodeId).ToArray();
		Assert.Equal(new[] { "EP_01000101", "EP_01000102", "EP_01000103" }, episodes.Select(e => e.userStoryInfo.episodeId));
		Assert.Equal(new[] { true, true, false }, episodes.Select(e => e.isOpen));
		Assert.Equal(new[] { StoryEpisodeData.CloseReason.NotClearOneBefore }, episodes[2].listCloseReasons);
	}

	/// <summary>The briefing of the episode the player tapped, opened as the story screen opens it.</summary>
	static UIStoryBriefing OpenBriefing(string episodeId)
	{
		User.userBriefingInfo.onProgressStoryInfo.episodeId = episodeId;
		OpenScreen(UIControlBase.TYPE.BRIEFING, "UIBriefingBase").GetComponent<UIBriefingManager>();
		UIStoryBriefing view = null;
		Assert.True(Host.RunUntil(() => (view = Object.FindObjectOfType<UIStoryBriefing>()) != null && view.goBattleBtn.interactable, Frames));
		return view;
	}

	// J14
	[Fact]
	public void BriefingStartsTheBattleWithTheServersBattleId()
	{
		StartToMyPage();

		OpenBriefing("EP_01000101").goBattleBtn.OnPointerClick(null);

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.BattleMain, Frames));
		Assert.Equal("{\"Value\":\"EP_01000101\"}", server.Received.Single(r => r.Kind == "BattleStart").Body);
		Assert.Equal(OnProgressStoryInfo.OnProgress.InBattle, User.userBriefingInfo.onProgressStoryInfo.onProgress);
		Assert.Matches("^B[0-9]+$", GameManager.getInstance.battleManager.nowBattleServerID);
		Assert.Equal(GameManager.getInstance.battleManager.nowBattleServerID, User.userBriefingInfo.onProgressStoryInfo.battleId);
		Assert.Equal((BATTLETYPE.OFFLINE, "EP_01000101"), (GameManager.getInstance.battleManager.battleType, GameManager.getInstance.battleManager.nowBattleEpisodeID));
	}

	[Fact]
	public void BriefingWithLessStaminaThanTheEpisodeCostsOpensTheHealPopupInstead()
	{
		server.Player.Stamina = 4;
		StartToMyPage();

		OpenBriefing("EP_01000103").goBattleBtn.OnPointerClick(null);

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<StaminaHealPopup>() != null, Frames));
		Assert.Equal(0, Sent("BattleStart"));
		Assert.Equal(SceneName.MyPage, SceneManager.GetActiveScene().name);
	}

	// J17
	[Fact]
	public void StoryBattleWonSendsBattleEndAndReturnsToMyPageForTheResult()
	{
		StartToMyPage();
		BattleManager battle = GameManager.getInstance.battleManager;
		battle.battleType = BATTLETYPE.OFFLINE;
		battle.nowBattleEpisodeID = User.userBriefingInfo.onProgressStoryInfo.episodeId = "EP_01000101";
		battle.nowBattleServerID = "B77";
		AppManager.getInstance.changeScene(SceneName.BattleMain);
		Assert.True(Host.RunUntil(() => BattleMain.getInstance != null, Frames));

		BattleMain.getInstance.resultWinProcess();

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage, Frames));
		Assert.StartsWith("{\"BattleID\":\"B77\",\"BattleResult\":true,\"DeckNo\":0,", server.Received.Single(r => r.Kind == "BattleEnd").Body);
		Assert.True(Host.RunUntil(() => GameObject.Find("UIBattleResultBase(Clone)") != null, Frames));
	}

	[Fact]
	public void BattleEndReplyIsASuccess()
	{
		GameController.Initialize();
		GameManager.getInstance.initGame();
		Assert.True(Run(APICall.GetURL(null)));
		APIResult result = null;

		Assert.True(Run(APICall.BattleEnd(r => result = r, "B1", true, 0, new System.Collections.Generic.Dictionary<long, int> { { 0, 0 } },
			new System.Collections.Generic.Dictionary<long, int> { { 0, 0 } }, new System.Collections.Generic.Dictionary<long, int> { { 0, 0 } }, 0)));

		Assert.False(result.isError, result.errorCode);
		Assert.IsType<BattleEndRcvMessage>(result.ResultMessage);
	}

	// J18
	[Fact]
	public void BattleResultSendsEpisodeClearAndEndsTheStoryRun()
	{
		StartToMyPage();
		BattleManager battle = GameManager.getInstance.battleManager;
		battle.battleType = BATTLETYPE.OFFLINE;
		battle.resultType = BattleManager.ResultType.Win;
		battle.nowBattleServerID = "B77";
		// The result view of this episode shows no win or lose image, the one part of the view that needs its prefab.
		battle.nowBattleEpisodeID = User.userBriefingInfo.onProgressStoryInfo.episodeId = "EP_01000102";
		MyPageMapMain main = GameManager.getInstance.UI.myPageMapMain;
		UIBattleResultControl.createBattleResultControl(main.gameObject, control =>
		{
			main.UIBase = control;
			control.openUI();
		});
		GameObject resultBase = null;
		Assert.True(Host.RunUntil(() => (resultBase = GameObject.Find("UIBattleResultBase(Clone)")) != null, Frames));
		UIBattleResultController result = resultBase.GetComponent<UIBattleResultController>();

		Assert.True(Host.RunUntil(() => After("EpisodeClear").Count() >= 7, Frames));
		Assert.Equal(new[] { "EpisodeClear", "GetUserData", "GetUserEquipmentList", "GetUserItemList", "GetUserHeroList", "GetUserHeroSoulList", "GetHeroSummary" },
			After("EpisodeClear").Take(7).Select(r => r.Kind));
		Assert.Equal("{\"EpisodeID\":\"EP_01000102\",\"BattleID\":\"B77\",\"MissionResult\":[false,false,false]}", After("EpisodeClear").First().Body);
		Assert.True(server.Player.Story.Single().IsCleared);

		result.EndResult();
		Assert.Equal(OnProgressStoryInfo.OnProgress.AfterResult, User.userBriefingInfo.onProgressStoryInfo.onProgress);
	}

	// J19
	[Fact]
	public void PracticeBattleRunsOfflineWithoutAnEpisodeAndReturnsToMyPage()
	{
		StartToMyPage();
		OpenScreen(UIControlBase.TYPE.BATTLE, "UINetworkBattleBase").GetComponent<UINetworkBattle>();
		Host.Run(1);

		GameObject.Find("_OfflineBattleStartButton").GetComponent<Button>().OnPointerClick(null);
		Assert.True(Host.RunUntil(() => BattleMain.getInstance != null, Frames));
		Assert.Equal((BATTLETYPE.OFFLINE, ""), (GameManager.getInstance.battleManager.battleType, GameManager.getInstance.battleManager.roomID));
		BattleMain.getInstance.resultLoseProcess();

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage && GameManager.getInstance.state.state != StateManager.STATE.NONE, Frames));
		Assert.StartsWith("{\"BattleID\":\"\",\"BattleResult\":false,", server.Received.Single(r => r.Kind == "BattleEnd").Body);
	}

	/// <summary>The battle screen (決戦) of a player past the arena tutorial whose deck has all eight places filled.</summary>
	GameObject OpenArena()
	{
		Player player = server.Player;
		player.Tutorial["PVP"] = -1;
		for (int i = player.Decks[0].DeckHeroInfos.Count; i < 8; i++)
		{
			var hero = new UserHero { UserHeroID = 2000000000 + i, HeroID = player.Heroes[0].HeroID };
			player.Heroes.Add(hero);
			player.Decks[0].DeckHeroInfos.Add(new DeckHero { Index = i, UserHeroID = hero.UserHeroID });
		}
		StartToMyPage();
		OpenScreen(UIControlBase.TYPE.BATTLE, "UINetworkBattleBase").GetComponent<UINetworkBattle>();
		Host.Run(1);
		return GameObject.Find("_BattleStartButton");
	}

	// J20
	[Fact]
	public void ArenaMatchesTheNPCWhenNobodyJoinsAndTheEndTakesTheServersRate()
	{
		GameObject start = OpenArena();

		start.GetComponent<Button>().OnPointerClick(null);
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.NetWorkBattle, Frames));
		float matching = Time.time;
		Assert.True(Host.RunUntil(() => BattleNetworkSystem.instance.pvpBattleStartRcvMessage != null, Frames));
		Assert.True(Time.time - matching >= BattleNetworkSystem.instance.battleMatchingManager.TIMEOUT_WAIT_RIVAL_JOIN);
		Assert.True(BattleNetworkSystem.instance.battleMatchingManager.isBattleWithNPC);
		string room = server.Received.Single(r => r.Kind == "CreateRoom").Body;
		Assert.Matches("^{\"RoomID\":\"U100000001_[0-9]+\",\"ArenaCategory\":100,\"MatchType\":0}$", room);
		Assert.EndsWith(",\"IsNPCBattle\":true}", server.Received.Single(r => r.Kind == "PvPBattleStart").Body);

		server.Player.Arenas.Single(a => a.ArenaCategory == 100).ArenaRate = 1234;
		BattleMain.getInstance.resultWinProcess();

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<BattleResultPVPDialog>() != null, Frames));
		Assert.StartsWith("{\"RoomID\":\"U100000001_", server.Received.Single(r => r.Kind == "PvPBattleEnd").Body);
		Assert.Contains("\"Result\":1,", server.Received.Single(r => r.Kind == "PvPBattleEnd").Body);
		Assert.Equal(1234, User.userBaseInfo.arenaInfo(100).ArenaRate);
	}

	[Fact]
	public void ArenaOutsideItsOpenPeriodsIsRefused()
	{
		GameObject start = OpenArena();
		GameController.getInstance.ServerTimeDelta = (long)(new DateTime(2025, 12, 31) - DateTime.Now).TotalSeconds;

		start.GetComponent<Button>().OnPointerClick(null);

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<DialogCommon>() != null, Frames));
		Host.Run(10);
		Assert.Equal(SceneName.MyPage, SceneManager.GetActiveScene().name);
		Assert.Equal(0, Sent("GetRoom"));
	}
}
