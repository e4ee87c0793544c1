using Lambda;
using UnityEngine;
using Xunit;

/// <summary>A scenario played through AdventureController from its bundle path, tap by tap.</summary>
public class ScenarioTests
{
	[Fact]
	public void ScriptPlaysEachCommandThroughItsListenerAndEnds()
	{
		Engine.Reset();
		GameManager.getInstance.initGame();
		SoundManager.Initialize();
		var chapter = new MasterAdvChapterInfo();
		chapter.category_no = MasterAdvChapterInfo.StoryCategoryNo.Etc;
		chapter.chapter_id = "CH_9999";
		bool ended = false;

		AdventureController adventure = AdventureController.CreateAdventur();
		adventure.InitStart(chapter, "TEST_01_01_01_01_04", () => ended = true, false);
		MessageListener message = adventure.GetComponentInChildren<MessageListener>();

		// The init group loads, the first group starts typing its text.
		Assert.True(Host.RunUntil(() => message.m_nameText.text == "Narrator" && message.m_messageText.maxVisibleCharacters > 0, 600));
		Assert.Equal("Sample scenario.", message.m_messageText.text);
		Assert.True(message.m_messageText.maxVisibleCharacters < "Sample scenario.".Length);
		Assert.Equal("10005_01", adventure.GetComponentInChildren<BackgroundListener>().m_bg.sprite.name);
		Assert.True(Host.RunUntil(() => SoundManager.getInstance.m_clipBGM.name == "BGM_Story", 60));

		// A tap while the text is typing shows it whole and stays on the group.
		adventure.OnPointerClick();
		Host.Run(3);
		Assert.Equal("Sample scenario.".Length, message.m_messageText.maxVisibleCharacters);
		Assert.False(adventure.IsRunningListener());

		adventure.OnPointerClick();
		Assert.True(Host.RunUntil(() => message.m_messageText.text == "Placeholder scenario text.", 10));
		Assert.Equal("", message.m_nameText.text);
		Assert.True(Host.RunUntil(() => SoundManager.getInstance.m_clipSEList.Exists(c => c.name == "SE_OK" && c.count > 0), 60));

		Assert.True(Host.RunUntil(() => !adventure.IsRunningListener(), 600));
		adventure.OnPointerClick();
		Assert.True(Host.RunUntil(() => ended, 10));
		Assert.False(AdventureController.isAlive);
	}
}
