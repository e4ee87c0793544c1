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

	// J14, J17, J18
	[Fact]
	public void StoryBattleFromTheBriefingIsWonWithTheDraggedCardsAndItsResultClearsTheEpisode()
	{
		StartAtMyPage();
		int stamina = User.userBaseInfo.stamina;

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
		Assert.True(server.Player.Story.Single(p => p.EpisodeID == "EP_01000103").IsCleared);

		PrologueBattleTests.TapNextUntil(() => User.userBriefingInfo.onProgressStoryInfo.onProgress == OnProgressStoryInfo.OnProgress.AfterResult);
		Assert.True(Host.RunUntil(() => GameObject.Find("UIBattleResultBase(Clone)") == null && GameObject.Find("UIStoryBase(Clone)") != null, Frames));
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

	// J19
	[Fact]
	public void PracticeBattleRunsOfflineWithoutAnEpisodeAndReturnsToMyPage()
	{
		OpenBattleScreen();

		Tap("_OfflineBattleStartButton");
		BattleStarted();
		Assert.Equal((BATTLETYPE.OFFLINE, ""), (GameManager.getInstance.battleManager.battleType, GameManager.getInstance.battleManager.roomID));
		PrologueBattleTests.DragCardsUntilTheEnd(SceneName.BattleMain);

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage && GameManager.getInstance.state.state != StateManager.STATE.NONE, Frames));
		Assert.StartsWith("{\"BattleID\":\"\",\"BattleResult\":true,", server.Received.Single(r => r.Kind == "BattleEnd").Body);
	}

	// J20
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
		// An online battle keeps the clock's time: it runs past its time and its sudden death.
		server.Player.Arenas.Single(a => a.ArenaCategory == 100).ArenaRate = 1234;
		GameController.getInstance.ServerTimeDelta += 300;

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<BattleResultPVPDialog>() != null, Frames));
		Assert.True(GameManager.getInstance.battleManager.isTimeOut);
		Assert.StartsWith("{\"RoomID\":\"U100000001_", server.Received.Single(r => r.Kind == "PvPBattleEnd").Body);
		Assert.Equal(1234, User.userBaseInfo.arenaInfo(100).ArenaRate);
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
