/*
 * Builds a story chapter list on InfiniteScroll, with ItemControllerLimited capping it at the data
 * count. It checks that banners show their row's chapter id, redraw from changed rows and are
 * reused as the list scrolls, and also checks the common popup and the fade.
 */
using System.Collections.Generic;
using System.Linq;
using Lambda;
using Lambda.UGUILibrary;
using UnityEngine;
using Xunit;

public class UITests
{
	static List<DataInfoBase> chapters(params string[] ids)
	{
		return ids.Select(id => (DataInfoBase)new StoryChapterData { chapterId = id }).ToList();
	}

	/// <summary>
	/// Each banner's init action copies its row's chapterId into the title, so titles reads back
	/// which row each banner shows.
	/// </summary>
	static InfiniteScroll storyList(List<DataInfoBase> data)
	{
		var content = new GameObject("Content");
		content.AddComponent<ItemControllerLimited>().setMax(data.Count);
		var scroll = content.GetComponent<InfiniteScroll>();
		var prefab = Resources.Load<GameObject>("Prefabs/UI/Story/UIChapterBunner").GetComponent<UIStoryBunner>();
		scroll.initialize(prefab, data, 1, icon => icon.setInitIconAction((bunner, row) =>
			((UIStoryBunner)bunner).chapterTitleText.text = ((StoryChapterData)row).chapterId));
		return scroll;
	}

	static string[] titles(InfiniteScroll scroll)
	{
		return scroll.GetComponentsInChildren<UIStoryBunner>().Select(bunner => bunner.chapterTitleText.text).ToArray();
	}

	[Fact]
	public void StoryListShowsOneBannerPerRowAndRedrawsThemFromTheRows()
	{
		Engine.Reset();
		var data = chapters("1", "2", "3");
		InfiniteScroll scroll = storyList(data);

		Assert.Equal(new[] { "1", "2", "3" }, titles(scroll));

		((StoryChapterData)data[1]).chapterId = "9";
		// UpdateColumn reruns the init action on the visible banners, so the change to row 1
		// appears.
		scroll.UpdateColumn();
		Assert.Equal(new[] { "1", "9", "3" }, titles(scroll));
	}

	[Fact]
	public void ScrolledOutColumnMovesToTheOtherEndWithTheRowThere()
	{
		Engine.Reset();
		InfiniteScroll scroll = storyList(chapters(Enumerable.Range(0, 20).Select(i => i.ToString()).ToArray()));
		scroll.itemScale = 100f;
		// At itemScale 100 only nine banners exist for the 20 rows.
		Assert.Equal(9, titles(scroll).Length);

		((RectTransform)scroll.transform).anchoredPosition = new Vector2(0f, 250f);
		Host.Run(1);

		string[] shown = titles(scroll);
		Assert.Contains("9", shown);
		Assert.DoesNotContain("0", shown);
	}

	[Fact]
	public void CommonPopupClosedThroughItsButtonCallsBackAndHides()
	{
		Engine.Reset();
		bool closed = false;
		PopupCommon popup = DialogUtility.ShowCommonPopup(new GameObject("FrontCanvas").transform, Vector3.zero, "title", "message", "OK", () => closed = true);
		Host.Run(30);
		Assert.Equal(Vector3.one, popup.transform.localScale);

		popup.btn2.onClick.Invoke();
		// The callback runs on the click itself, before any frame; the popup hides over the frames
		// that follow.
		Assert.True(closed);
		Host.Run(30);

		Assert.False(popup.gameObject.activeInHierarchy);
	}

	[Fact]
	public void FadeRunsOverItsTimeThenCallsBack()
	{
		Engine.Reset();
		Fade fade = Fade.init(null);
		bool done = false;
		fade.fadein(() => done = true, 1f);

		// The one-second fade is still running after 30 frames and done by 70, leaving the image
		// alpha at 0.
		Host.Run(30);
		Assert.False(done);
		Host.Run(40);
		Assert.True(done);
		Assert.Equal(0f, fade.GetComponent<UnityEngine.UI.Image>().color.a);
	}
}
