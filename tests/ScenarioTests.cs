/*
 * Plays scenarios through AdventureController, with Host driving the frames and direct
 * OnPointerClick calls standing in for a player's taps. Play resets the engine, makes fresh game,
 * controller and sound singletons, then starts a scenario by id under the Etc chapter CH_9999 with
 * a callback for its end. The first test follows a shipped script: the speaker's name, the typed
 * text, the background, the music, the tap that finishes the typing, the next group's sound
 * effect, and the end. The second registers a script with two Select commands and label jumps,
 * then picks options through buttons named by their index.
 */
using System.Linq;
using Lambda;
using UnityEngine;
using Xunit;

/// <summary>A scenario played through AdventureController from its bundle path, tap by tap.</summary>
public class ScenarioTests
{
	/// <summary>
	/// Scenario ids resolve under this chapter's folder, as the registered path
	/// Assets/scenario/etc/CH_9999/CHOICE_TEST shows, so every id here must live there.
	/// </summary>
	static AdventureController Play(string id, System.Action end)
	{
		Engine.Reset();
		GameController.Initialize();
		GameManager.getInstance.initGame();
		SoundManager.Initialize();
		var chapter = new MasterAdvChapterInfo();
		chapter.category_no = MasterAdvChapterInfo.StoryCategoryNo.Etc;
		chapter.chapter_id = "CH_9999";
		AdventureController adventure = AdventureController.CreateAdventur();
		adventure.InitStart(chapter, id, end, false);
		return adventure;
	}

	[Fact]
	public void ScriptPlaysEachCommandThroughItsListenerAndEnds()
	{
		bool ended = false;
		AdventureController adventure = Play("TEST_01_01_01_01_04", () => ended = true);
		MessageListener message = adventure.GetComponentInChildren<MessageListener>();

		// The init group loads, the first group starts typing its text.
		Assert.True(Host.RunUntil(() => message.m_nameText.text == "Narrator" && message.m_messageText.maxVisibleCharacters > 0, 600));
		Assert.Equal("Sample scenario.", message.m_messageText.text);
		// A count below the text's length proves it was still typing when checked.
		Assert.True(message.m_messageText.maxVisibleCharacters < "Sample scenario.".Length);
		Assert.Equal("10005_01", adventure.GetComponentInChildren<BackgroundListener>().m_bg.sprite.name);
		Assert.True(Host.RunUntil(() => SoundManager.getInstance.m_sourceBGM.name == "BGM_Story" && SoundManager.getInstance.isBGMPlaying(), 60));

		// A tap while the text is typing shows it whole and stays on the group.
		adventure.OnPointerClick();
		Host.Run(3);
		Assert.Equal("Sample scenario.".Length, message.m_messageText.maxVisibleCharacters);
		// A false here means the group now waits for a tap instead of moving on.
		Assert.False(adventure.IsRunningListener());

		adventure.OnPointerClick();
		Assert.True(Host.RunUntil(() => message.m_messageText.text == "Placeholder scenario text.", 10));
		Assert.Equal("", message.m_nameText.text);
		Assert.True(Host.RunUntil(() => SoundManager.getInstance.m_clipSEList.Exists(c => c.name == "SE_OK" && c.count > 0), 60));

		Assert.True(Host.RunUntil(() => !adventure.IsRunningListener(), 600));
		adventure.OnPointerClick();
		Assert.True(Host.RunUntil(() => ended, 10));
		// The controller is gone once the end callback has run.
		Assert.False(AdventureController.isAlive);
	}

	// No shipped scenario has a Select, so this one is given as text, played on the start program's prefab.
	[Fact]
	public void SelectShowsItsChoicesAndATapPlaysOnlyThatBranch()
	{
		Prefabs.Register();
		// Each braced group is one step. Choosing "left" shows "Left path.", then Jump Door skips
		// the right group; choosing "up" jumps to End past "down".
		Host.RegisterAsset("Assets/scenario/etc/CH_9999/CHOICE_TEST", new TextAsset("{\nLabel Init\n}\n{\nMessage Text Which way?\nSelect Choice left:Left,right:Right\n}\n"
			+ "{\nLabel Set left\nMessage Text Left path.\nLabel Jump Door\n}\n{\nLabel Set right\nMessage Text Right path.\n}\n"
			+ "{\nLabel Set Door\nMessage Text Which door?\nSelect Choice up:Up,down:Down\n}\n{\nLabel Set up\nMessage Text Up path.\nLabel Jump End\n}\n"
			+ "{\nLabel Set down\nMessage Text Down path.\n}\n{\nLabel End\n}\n"));
		bool ended = false, left = false, right = false;
		AdventureController adventure = Play("CHOICE_TEST", () => ended = true);
		TMPro.TMP_Text text = adventure.GetComponentInChildren<MessageListener>().m_messageText;

		// Tapping every frame until a button named "1" shows means both choices are up.
		Assert.True(Host.RunUntil(() => { adventure.OnPointerClick(); return Program.Shown().Any(go => go.name == "1"); }, 600));
		Assert.Equal(new[] { "Left", "Right" }, adventure.GetComponentInChildren<SelectListener>().m_choiceTexts.Where(t => t.gameObject.activeInHierarchy).Select(t => t.text));
		Assert.Equal("clicked 0", Program.Click("0", 0));
		// The flags gather over every frame, so a "Right path." shown only briefly is still
		// caught.
		Assert.True(Host.RunUntil(() => { adventure.OnPointerClick(); left |= text.text == "Left path."; right |= text.text == "Right path."; return text.text == "Which door?" && Program.Shown().Any(go => go.name == "1"); }, 600));
		Assert.True(left && !right);
		// The second choice's first option too: the log shows both picks.
		Assert.Equal("clicked 0", Program.Click("0", 0));
		Assert.True(Host.RunUntil(() => { adventure.OnPointerClick(); return text.text == "Up path."; }, 600));
		Program.Click("m_logButton", 0);
		Assert.Subset(Program.Shown().Where(go => go.name == "m_text").Select(go => go.GetComponent<TMPro.TMP_Text>().text).ToHashSet(), new[] { "Left", "Up" }.ToHashSet());
		Program.Click("m_closeButton", 0);
		Assert.True(Host.RunUntil(() => { adventure.OnPointerClick(); return ended; }, 600));
	}
}
