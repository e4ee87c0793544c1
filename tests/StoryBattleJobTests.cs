using System;
using System.Linq;
using GameServer;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The battle and arena jobs of a known player (the map, gacha and story ones: HomeJobTests), started as the start
/// program starts the game (Logo, Title, MyPage) against the game server stand-in. Screens whose content lives in
/// prefabs are opened by the game and given their script as the prefab would hold it (a placeholder answers
/// GetComponent with it).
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
