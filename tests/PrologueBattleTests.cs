using System;
using System.Linq;
using Lambda;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The prologue's two battles as the tutorial hub starts them, on the stage, actor prefabs and animator controllers
/// of the start program's tables; the player deploys by dragging the hand's cards onto the field, as the start program's
/// drag does.
/// </summary>
public class PrologueBattleTests : ScreenJobTests
{
	// The hand's four cards (host/Scenes.cs lays them out along the bottom of the screen) and a point of the ground in the
	// ally's spawn area.
	static readonly Vector2 Field = new Vector2(270f, 300f);
	static Vector2 Card(int i) { return new Vector2(120f + 100f * (i % 4), 100f); }

	/// <summary>Drags the hand's cards onto the field one after another until the condition holds.</summary>
	internal static void DragCardsUntil(Func<bool> done)
	{
		for (int i = 0; i < 1000 && !done(); i++)
		{
			Host.Drag(Card(i), Field);
			Host.RunUntil(done, 75);
		}
		Assert.True(done());
	}

	/// <summary>Taps the result screen's next button, once the screen has settled each time, until the condition holds.</summary>
	internal static void TapNextUntil(Func<bool> done)
	{
		for (int i = 0; i < 20 && !done(); i++)
		{
			Settle();
			Program.Click("_nextButton", 0);
		}
		Assert.True(Host.RunUntil(done, Frames));
	}

	/// <summary>Drags the hand's cards onto the field until the battle scene is left.</summary>
	internal static void DragCardsUntilTheEnd(string scene)
	{
		DragCardsUntil(() => SceneManager.GetActiveScene().name != scene);
	}

	/// <summary>The castle of that army, whose state outlives the battle scene.</summary>
	internal static BattleActorInfo Castle(ARMY army)
	{
		return GameManager.getInstance.battleActorManager.actors.Single(a => a is ActorCastle && a.army == army).actorInfo;
	}

	/// <summary>Starts the game of a player at that step of the main tutorial and waits for the hub's battle to start.</summary>
	void StartBattleAt(int step, BATTLETYPE type)
	{
		KnownPlayer(step);
		StartTests.StartAndTapNext();
		Assert.True(Host.RunUntil(() => BattleMain.getInstance != null && BattleMain.getInstance.isBattleStart, Frames));
		Assert.Equal(type, BattleMain.getInstance.tempBattleType);
	}

	[Fact]
	public void FirstBattlePlaysItsScriptedSortiesUntilTheCastleFallsAndGoesOnToTheNameEntry()
	{
		StartBattleAt(100, BATTLETYPE.PROLOGUE_1);

		Assert.True(Host.RunUntil(() => GameManager.getInstance.state.isBattleEnd(), Frames));
		Assert.True(Castle(ARMY.ALLY).isDead);
		Assert.Empty(GameManager.getInstance.battleActorManager.allyActors.OfType<ActorAlly>());
		Assert.True(GameManager.getInstance.battleActorManager.enemyActors.OfType<ActorEnemy>().Count() > 3);

		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<UINameEntryPopup>() != null, Frames));
		Assert.Equal(110, GameManager.getInstance.user.TutorialStatus(TUTORIAL.MAIN));
		Assert.DoesNotContain(server.Received, r => r.Kind == "BattleEnd");
	}

	[Fact]
	public void SecondBattleIsWonWithTheDraggedCardsAndTheTutorialEndsOnMyPage()
	{
		StartBattleAt(300, BATTLETYPE.PROLOGUE_2);
		BattleActorInfo enemyCastle = Castle(ARMY.ENEMY);

		DragCardsUntil(() => GameManager.getInstance.battleActorManager.allyActors.OfType<ActorAlly>().Any());
		ActorAlly first = GameManager.getInstance.battleActorManager.allyActors.OfType<ActorAlly>().First();
		Assert.Contains(GameManager.getInstance.battleActorManager.spawnAreaActors, area => area.HitSpawnArea(first.transform.position));
		Assert.True(Host.RunUntil(() => first.animatorState == "Move" || first.animatorState == "Attack", 600));
		DragCardsUntilTheEnd(SceneName.BattleMain);
		Assert.True(enemyCastle.isDead);
		Assert.StartsWith("{\"BattleID\":\"\",\"BattleResult\":true,", server.Received.Single(r => r.Kind == "BattleEnd").Body);

		// The scenario after the battle, then the result screen, whose next button the player taps through.
		ReadScenarioUntil(() => GameObject.Find("_nextButton") != null);
		TapNextUntil(() => server.Player.Tutorial["MAIN"] == 320);
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<DialogCommon>() != null, Frames));
		Tap("btn2");
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage, Frames));
		// The scenario came in its bundle from the asset host into the bundle cache, where the download the prologue
		// ends with found it and fetched only the other scenario bundle.
		Assert.True(Host.RunUntil(() => ResourceManager.instance.bulkOperation.isDone, Frames));
		Assert.Equal(new[] { "scenario^story^ch_0100", "scenario^etc^ch_9999" }, server.Assets.Served.Where(n => n != "manifest"));
	}
}
