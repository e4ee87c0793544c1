using System;
using System.Linq;
using GameServer;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The battle jobs of a returning player (the story's list and briefing: HomeJobTests): a story battle from its briefing
/// to its result, the practice battle and the arena, opened from MyPage's buttons and fought on the start program's
/// stage, actors and HUD (host/Prefabs.Battle.cs, host/Scenes.cs), the player dragging the hand's cards onto the field.
/// </summary>
public class StoryBattleJobTests : ScreenJobTests
{
	/// <summary>Waits for the battle to start; from there the enemy's draws are the same in every run.</summary>
	static void BattleStarted()
	{
		Assert.True(Host.RunUntil(() => BattleMain.getInstance != null && BattleMain.getInstance.isBattleStart, Frames));
		UnityEngine.Random.InitState(1);
	}

	[Fact]
	public void StoryBattleFromTheBriefingIsWonWithTheDraggedCardsAndItsResultClearsTheEpisode()
	{
		// 80 of level 1's 100 exp: the episode's 40 take the player to level 2.
		server.Player.CurrentEXP = 80;
		StartAtMyPage();
		int stamina = User.userBaseInfo.stamina;
		int money = server.Player.Money, koban = server.Player.FreeKoban, iron = server.Player.Items.Single(i => i.ItemID == "60001").Num;

		// The story's first section, its third episode, whose scenario the player taps through to the briefing.
		Tap("m_scenarioButton"); Tap("_button"); Tap("_button"); Settle();
		Tap(Shown<UIEpisodeBunner>(b => b.getEpisodeData()?.userStoryInfo.episodeId == "EP_01000103").GetComponentsInChildren<CustomButton>().Single(b => b.name == "_button"));
		ReadScenarioUntil(() => Program.Shown().Any(go => go.name == "_goBattleBtn" && go.GetComponent<CustomButton>().interactable));
		Tap("_goBattleBtn");
		BattleStarted();
		Assert.Equal(stamina - 5, User.userBaseInfo.stamina);
		string battleId = GameManager.getInstance.battleManager.nowBattleServerID;
		PrologueBattleTests.DragCardsUntilTheEnd(SceneName.BattleMain);

		Assert.Equal(BattleManager.ResultType.Win, GameManager.getInstance.battleManager.resultType);
		Assert.StartsWith("{\"BattleID\":\"" + battleId + "\",\"BattleResult\":true,\"DeckNo\":0,", server.Received.Single(r => r.Kind == "BattleEnd").Body);
		Assert.True(Host.RunUntil(() => After("EpisodeClear").Count() >= 7, Frames));
		Assert.Equal(new[] { "EpisodeClear", "GetUserData", "GetUserEquipmentList", "GetUserItemList", "GetUserHeroList", "GetUserHeroSoulList", "GetHeroSummary" },
			After("EpisodeClear").Take(7).Select(r => r.Kind));
		Assert.StartsWith("{\"EpisodeID\":\"EP_01000103\",\"BattleID\":\"" + battleId + "\",", After("EpisodeClear").First().Body);
		// The episode's missions as the battle met them (won within 180 seconds, a fort taken, no special move), kept by the server.
		StoryProgress progress = server.Player.Story.Single(p => p.EpisodeID == "EP_01000103");
		Assert.True(progress.IsCleared);
		Assert.Equal(new[] { true, true, false }, progress.MissionStatus);
		// The episode's set (500 money, 5 spirit iron), the first clear's (50 koban) and its 40 exp, as the result and the
		// header show them.
		Assert.Equal((money + 500, iron + 5, koban + 50), (server.Player.Money, server.Player.Items.Single(i => i.ItemID == "60001").Num, server.Player.FreeKoban));
		Assert.Subset(Texts("_itemCountText").ToHashSet(), new[] { "×500", "×5", "×50" }.ToHashSet());
		// The level-up demo, with the timeline it plays, tapped away.
		Shows("m_beforeText", "段位 1");
		Shows("m_afterText", "2");
		Assert.NotNull(Object.FindObjectOfType<RankUpDemo>().m_director);
		Tap("m_Button");
		Shows("Get", "+40");
		// The result's stars mark the same missions.
		Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => GameObject.Find("UIBattleResultBase(Clone)").transform.Find("Mission/" + i + "/Star").gameObject.activeSelf));
		Shows("Level", "2");
		Shows("_levelText", "2");
		Shows("_nextExpText", "180");

		PrologueBattleTests.TapNextUntil(() => User.userBriefingInfo.onProgressStoryInfo.onProgress == OnProgressStoryInfo.OnProgress.AfterResult);
		Assert.True(Host.RunUntil(() => GameObject.Find("UIBattleResultBase(Clone)") == null && GameObject.Find("UIStoryBase(Clone)") != null, Frames));
		// The clear opens the next episode in the story's list.
		Tap("_button");
		Assert.True(Shown<UIEpisodeBunner>(b => b.getEpisodeData()?.userStoryInfo.episodeId == "EP_01000104").getEpisodeData().isOpen);

		// A second clear gives the episode's set again, and no first clear.
		APIResult again = null;
		Assert.True(Run(APICall.EpisodeClear(r => again = r, "EP_01000103", battleId, new System.Collections.Generic.List<bool>())));
		Assert.DoesNotContain(((EpisodeClearRcvMessage)again.ResultMessage).RewardInfo, r => r.RewardType == (int)UIBattleResultController.ResultRewardType.FirstClear);
		Assert.Equal((money + 1000, koban + 50), (server.Player.Money, server.Player.FreeKoban));
	}

	// The only way out of a story battle is to leave the app and come back, which asks to retire.
	[Fact]
	public void LeavingTheAppInAStoryBattleAsksToRetireWhoseYesLosesIt()
	{
		StartAtMyPage();
		Tap("m_scenarioButton"); Tap("_button"); Tap("_button"); Tap("_button", 3);
		ReadScenarioUntil(() => Program.Shown().Any(go => go.name == "_goBattleBtn" && go.GetComponent<CustomButton>().interactable));
		Tap("_goBattleBtn");
		BattleStarted();
		Assert.Equal("EP_01000103", User.userBriefingInfo.onProgressStoryInfo.episodeId);
		// Once the battle has run its first step: before it, a pause does nothing.
		Assert.True(Host.RunUntil(() => BattleMain.timeLastViewUpdate_MillSeconds > 0, Frames));

		Program.Background(true);
		Program.Background(false);
		Shows("title", "リタイア確認");
		Tap("btn1");
		Assert.False(BattleMain.getInstance.IsSuspended);
		Program.Background(true);
		Program.Background(false);
		Tap("btn3");

		Assert.True(Host.RunUntil(() => GameObject.Find("UIStoryBase(Clone)") != null, Frames));
		Assert.Equal(BattleManager.ResultType.Lose, GameManager.getInstance.battleManager.resultType);
		Assert.DoesNotContain("BattleEnd", Kinds());
		Assert.DoesNotContain(server.Player.Story, p => p.EpisodeID == "EP_01000103" && p.IsCleared);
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

	/// <summary>The battle screen (決戦) of a player past the arena tutorial.</summary>
	void OpenBattleScreen()
	{
		StartAtMyPage();
		Tap("m_battleButton");
	}

	[Fact]
	public void PracticeBattleRunsOfflineWithoutAnEpisodeAndReturnsToMyPage()
	{
		OpenBattleScreen();
		// The episode of a story battle fought before in the session, as its end leaves it.
		User.userBriefingInfo.onProgressStoryInfo.episodeId = "EP_01000103";

		Tap("_OfflineBattleStartButton");
		BattleStarted();
		Assert.Equal((BATTLETYPE.OFFLINE, ""), (GameManager.getInstance.battleManager.battleType, GameManager.getInstance.battleManager.roomID));
		PrologueBattleTests.DragCardsUntilTheEnd(SceneName.BattleMain);

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage && GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
		Assert.Equal(BattleManager.ResultType.Win, GameManager.getInstance.battleManager.resultType);
		Assert.StartsWith("{\"BattleID\":\"\",\"BattleResult\":true,", server.Received.Single(r => r.Kind == "BattleEnd").Body);
		// No story result follows a practice: MyPage stays, with neither the result screen nor the episode's clear.
		Settle();
		Assert.Null(GameObject.Find("UIBattleResultBase(Clone)"));
		Assert.Null(GameObject.Find("UIStoryBase(Clone)"));
		Assert.DoesNotContain("EpisodeClear", Kinds());
	}

	[Fact]
	public void ArenaMatchesTheNPCWhenNobodyJoinsAndTheEndTakesTheServersRate()
	{
		OpenBattleScreen();

		Tap("_BattleStartButton");
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.NetWorkBattle, Frames));
		float matching = Time.time;
		Assert.True(Host.RunUntil(() => BattleNetworkSystem.instance.pvpBattleStartRcvMessage != null, Frames));
		Assert.True(Time.time - matching >= BattleNetworkSystem.instance.battleMatchingManager.TIMEOUT_WAIT_RIVAL_JOIN);
		Assert.True(BattleNetworkSystem.instance.battleMatchingManager.isBattleWithNPC);
		string room = server.Received.Single(r => r.Kind == "CreateRoom").Body;
		Assert.Matches("^{\"RoomID\":\"U100000001_[0-9]+\",\"ArenaCategory\":100,\"MatchType\":0}$", room);
		Assert.EndsWith(",\"IsNPCBattle\":true}", server.Received.Single(r => r.Kind == "PvPBattleStart").Body);

		// The card dragged onto the field goes out as a sortie through the room and comes back as the player's squad.
		BattleStarted();
		PrologueBattleTests.DragCardsUntil(() => GameManager.getInstance.battleActorManager.allyActors.OfType<ActorAlly>().Any());
		// The battle's clock (the server's time) keeps to the frames' time, as on a device that plays at their pace, until
		// a fort taken puts the player ahead. An online battle keeps the clock's time: it then runs past its time.
		float frames = Time.time;
		DateTime now = DateTime.Now;
		long delta = GameController.getInstance.ServerTimeDelta;
		PrologueBattleTests.DragCardsUntil(() =>
		{
			GameController.getInstance.ServerTimeDelta = delta + (long)(Time.time - frames - (DateTime.Now - now).TotalSeconds);
			return GameManager.getInstance.battleManager.allyGetPoint > 0;
		});
		server.Player.Arenas.Single(a => a.ArenaCategory == 100).ArenaRate = 990;
		GameController.getInstance.ServerTimeDelta += 300;

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<BattleResultPVPDialog>() != null, Frames));
		Assert.True(GameManager.getInstance.battleManager.isTimeOut);
		Assert.Matches("^{\"RoomID\":\"U100000001_[0-9]+\",\"Result\":1,", server.Received.Single(r => r.Kind == "PvPBattleEnd").Body);
		// The win adds rank 1's 20 points (m_arena_rank): the rate of 990 passes 999, into the second rank.
		Shows("m_text_self_rankpoint_changed", "+20");
		Shows("m_text_self_rank_name", "物頭");
		Assert.Equal((1010, 2), (User.userBaseInfo.arenaInfo(100).ArenaRate, User.userBaseInfo.arenaInfo(100).ArenaRank));
		Tap("m_btn_goNext");
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage, Frames));
	}

	[Fact]
	public void ArenaOutsideItsOpenPeriodsIsRefused()
	{
		OpenBattleScreen();
		GameController.getInstance.ServerTimeDelta = (long)(new DateTime(2025, 12, 31) - DateTime.Now).TotalSeconds;

		Tap("_BattleStartButton");

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<DialogCommon>() != null, Frames));
		Host.Run(10);
		Assert.Equal(SceneName.MyPage, SceneManager.GetActiveScene().name);
		Assert.DoesNotContain("GetRoom", Kinds());
	}
}
