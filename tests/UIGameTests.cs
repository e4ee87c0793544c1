/*
 * Checks game rules that depend on server time and user state: shop restock boundaries, unlock and
 * currency checks, how a story run is folded into the user's stories, and the common, system-error
 * and tutorial dialogs. setNow offsets the game clock to a chosen moment. shopItem builds a
 * one-item row through ToShopItemInfo, so each test varies only the fields it needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;

public class UIGameTests
{

	/// <summary>
	/// The delta is the rounded whole seconds between the wanted moment and the machine clock. For
	/// example, 90.4 s ahead is stored as 90.
	/// </summary>
	static void setNow(DateTime now)
	{
		GameController.Initialize();
		GameController.getInstance.ServerTimeDelta = (long)Math.Round((now - DateTime.Now).TotalSeconds);
	}

	/// <summary>
	/// The restock test treats ResetType 0, 1, 2 and 3 as none, daily, weekly and monthly.
	/// </summary>
	static ShopItemInfo shopItem(int resetType, int unlockType = 0, int unlockValue = 0, int currency = 0, int price = 0)
	{
		var row = new GetShopItemRcvMessage.ShopItemSubMessage
		{
			ShopItemID = "1", ShopID = 1, ResetType = resetType, LimitNum = 1, CanBuyNum = 1,
			UnlockType = unlockType, UnlockValue = unlockValue, CurrencyItemID = currency, Price = price,
		};
		return row.ToShopItemInfo();
	}

	[Fact]
	public void ShopItemRestocksAtTheNextDayWeekOrMonth()
	{
		Engine.Reset();
		setNow(new DateTime(2024, 1, 31, 12, 0, 0));
		ShopItemInfo none = shopItem(0), day = shopItem(1), week = shopItem(2), month = shopItem(3);

		var lastSecond = new DateTime(2024, 1, 31, 23, 59, 59);
		// At the last second of the current day none of the three has restocked.
		Assert.False(day.requestRestock(lastSecond) || week.requestRestock(lastSecond) || month.requestRestock(lastSecond));
		Assert.True(day.requestRestock(new DateTime(2024, 2, 1)));
		// Day and month both turn at midnight, which here also starts a new month.
		Assert.True(month.requestRestock(new DateTime(2024, 2, 1)));
		Assert.False(week.requestRestock(new DateTime(2024, 2, 4, 23, 59, 59)));
		// The weekly reset falls at the start of the following Monday, not seven days on; the
		// second before it is still false.
		Assert.True(week.requestRestock(new DateTime(2024, 2, 5)));
		// ResetType 0 never restocks, even years later.
		Assert.False(none.requestRestock(new DateTime(2030, 1, 1)));

		setNow(new DateTime(2024, 2, 5, 12, 0, 0));
		// With the clock at Monday noon, the next weekly reset is a week later, so the end of the
		// coming Sunday is still false.
		Assert.False(shopItem(2).requestRestock(new DateTime(2024, 2, 11, 23, 59, 59)));
	}

	[Fact]
	public void ShopItemUnlocksAfterEnoughClearedEpisodesAndChecksTheRightCurrency()
	{
		Engine.Reset();
		setNow(new DateTime(2024, 1, 31, 12, 0, 0));
		GameManager.getInstance.initGame();
		UserGameInfo user = GameManager.getInstance.user;
		user.userStoryList.Clear();
		user.userStoryList.Add(new UserStoryInfo { episodeId = "1", isClear = true });
		user.userStoryList.Add(new UserStoryInfo { episodeId = "2", isClear = false });

		// UnlockType 1 with value 2 needs two cleared episodes. It is false with one cleared and
		// true once the second is cleared.
		ShopItemInfo locked = shopItem(0, unlockType: 1, unlockValue: 2);
		Assert.False(locked.isUnlock());
		Assert.NotEmpty(locked.unlockRequirementText());
		user.userStoryList[1].isClear = true;
		Assert.True(locked.isUnlock());
		// With UnlockType 0 the item is open regardless of stories.
		Assert.True(shopItem(0).isUnlock());

		user.userBaseInfo.chargedKoban = 200;
		user.userBaseInfo.freeKoban = 50;
		user.money = 99;
		ShopItemInfo forKoban = shopItem(0, currency: 0, price: 100);
		// Currency 0 draws on charged plus free koban, 250 here. Two at 100 cost 200 and pass,
		// while three cost 300 and fail.
		Assert.True(forKoban.isEnoughCurrency(2));
		Assert.False(forKoban.isEnoughCurrency(3));
		// Currency 1 fails even for one unit at 100 while 250 koban are held, so it is not checked
		// against koban.
		Assert.False(shopItem(0, currency: 1, price: 100).isEnoughCurrency(1));

		forKoban.bargainFrom = new DateTime(2024, 1, 1);
		forKoban.bargainTo = new DateTime(2024, 3, 1);
		forKoban.bargainPrice = 50;
		// Inside the bargain window the price drops to 50, so five cost 250 and pass.
		Assert.True(forKoban.isEnoughCurrency(5));
	}

	[Fact]
	public void StoryRunResultsGoIntoTheUserStoriesAndClearsStay()
	{
		Engine.Reset();
		GameController.Initialize();
		GameManager.getInstance.initGame();
		UserGameInfo user = GameManager.getInstance.user;
		user.userStoryList.Clear();
		OnProgressStoryInfo run = user.userBriefingInfo.onProgressStoryInfo;
		run.episodeId = "EP_1";

		run.listMissionClear = new List<bool> { true, false, true };
		// A cleared run adds the episode's story with the run's mission flags.
		run.updateUserStoryProgress(true);
		UserStoryInfo story = user.userStoryList.Single(x => x.episodeId == "EP_1");
		Assert.True(story.isClear);
		Assert.Equal(new[] { true, false, true }, story.GetClears());

		run.listMissionClear = new List<bool> { false, true, false };
		// A failed run resets the run's flags to all false and leaves the stored clears untouched.
		run.updateUserStoryProgress(false);
		Assert.Equal(new[] { false, false, false }, run.listMissionClear);
		Assert.Equal(new[] { true, false, true }, story.GetClears());

		run.listMissionClear = new List<bool> { false, true, false };
		// A later cleared run merges true, false, true with false, true, false into all three
		// cleared. It updates the same story rather than adding a second one.
		run.updateUserStoryProgress(true);
		Assert.True(story.isAllMissionClear());
		Assert.Single(user.userStoryList);
	}

	[Fact]
	public void CommonDialogClosesThroughItsButtonAndLeavesTheManager()
	{
		Engine.Reset();
		var manager = new GameObject("DialogManager").AddComponent<DialogManager>();
		bool closed = false;
		DialogCommon dialog = DialogUtility.ShowCommonDialog("title", "message", "OK", () => closed = true);
		bool completed = false;
		dialog.OnCloseCompleteCallback = () => completed = true;
		Assert.Equal(1, manager.openDialogCount);

		// This close call leaves the dialog open at full scale, and the completion callback does
		// not fire.
		dialog.OnClose(null, false);
		Host.Run(30);
		Assert.False(completed);
		Assert.Equal(Vector3.one, dialog.transform.localScale);

		// The button closes it for real: both callbacks fire and the manager's open count returns
		// to 0.
		dialog.btn2.onClick.Invoke();
		Host.Run(30);
		Assert.True(closed);
		Assert.True(completed);
		// Unity's overloaded equality makes a destroyed component compare equal to null.
		Assert.True(dialog == null);
		Assert.Equal(0, manager.openDialogCount);
	}

	[Fact]
	public void SystemErrorDialogTakesItsFixedLayerUntilClosed()
	{
		Engine.Reset();
		var manager = new GameObject("DialogManager").AddComponent<DialogManager>();
		bool confirmed = false;
		DialogSystemError dialog = DialogUtility.ShowSystemErrorDialog("title", "message", "OK", ok => confirmed = ok);
		Host.Run(30);
		// The system error dialog is not counted among open dialogs. It sits in staticLayerDialogs
		// as the last child of its parent, drawn above its siblings.
		Assert.Equal(0, manager.openDialogCount);
		Assert.Contains(dialog, manager.staticLayerDialogs);
		Assert.Equal(dialog.transform.parent.childCount - 1, dialog.transform.GetSiblingIndex());

		dialog.btn2.onClick.Invoke();
		Host.Run(30);
		Assert.True(confirmed);
		// Confirming passes true to the callback and removes the dialog from the static layer.
		Assert.Empty(manager.staticLayerDialogs);
	}

	[Fact]
	public void TutorialSlideWaitsForThePlayerOnlyWhileTheTutorialRuns()
	{
		Engine.Reset();
		var runner = new GameObject("Runner").AddComponent<UIBaseInfo>();
		// At status -1 the slide ends within one frame without waiting for input.
		GameManager.getInstance.user.setTutorialStatus(TUTORIAL.FACILITY, -1);
		bool ended = false;
		runner.StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.FACILITY, 0, () => ended = true));
		Host.Run(1);
		Assert.True(ended);

		// At status 0 the slide waits, and only the exit button found under TutorialController
		// ends it.
		GameManager.getInstance.user.setTutorialStatus(TUTORIAL.FACILITY, 0);
		ended = false;
		runner.StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.FACILITY, 0, () => ended = true));
		Host.Run(10);
		Assert.False(ended);
		TutorialController.instance.GetComponentsInChildren<CustomButton>(true).Single(b => b.name == "_exitButton").onClick.Invoke();
		Host.Run(2);
		Assert.True(ended);
	}
}
