using System;
using System.Linq;
using Lambda;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What each prefab holds, as Unity's prefab files would, beside the scene table (Scenes.cs): per path that the game
/// loads, the objects its code looks up, finds, binds or needs present, with their components, and what the file sets
/// (Part). The rest of their serialized references get the engine's blank placeholders; no art is written here.
/// </summary>
public static partial class Prefabs
{
	static Part Object(string path, params Type[] components) { return new Part(path, components); }

	// The screens UIManager's menu table opens are tagged UI, so that removePrevUI closes them, and hold a UIController
	// whose fading group is the screen's own.
	static Part Screen(params Type[] components)
	{
		return Object("", components.Prepend(typeof(CanvasGroup)).Prepend(typeof(UIController)).ToArray()).Tag("UI").Set("m_mainGroup", Host.Ref(""));
	}

	/// <summary>
	/// The owner with list fields of that many slots, made under path: each (field, child, component) lists the child of
	/// every slot ("" the slot itself), holding that component.
	/// </summary>
	static Part[] Slots(Part owner, string path, int count, params (string field, string child, Type component)[] lists)
	{
		string At(int i, string child) => path + "/" + i + (child == "" ? "" : "/" + child);
		foreach (var (field, child, _) in lists) owner.Set(field, Enumerable.Range(0, count).Select(i => Host.Ref(At(i, child))).ToArray());
		return Enumerable.Range(0, count).SelectMany(i => lists.Select(l => Object(At(i, l.child), l.component))).Prepend(owner).ToArray();
	}

	/// <summary>
	/// A list in the upper part of its screen, 600 high from 400 above the screen's centre, its rows going down from there: a
	/// ScrollRect that scrolls up and down its content, the InfiniteScroll (sized by an ItemControllerLimited) at path/Scroll,
	/// whose template of a row, 100 high, is path/Scroll/Row.
	/// </summary>
	static Part[] ScrollList(string path)
	{
		var top = new Vector2(0.5f, 1f);
		return new[]
		{
			Object(path, typeof(ScrollRect)).Set("content", Host.Ref(path + "/Scroll")).Set("horizontal", false)
				.Set("anchoredPosition", new Vector2(0f, 400f)).Set("pivot", top).Set("sizeDelta", new Vector2(540f, 600f)),
			Object(path + "/Scroll", typeof(InfiniteScroll), typeof(ItemControllerLimited)).Set("m_itemBase", Host.Ref(path + "/Scroll/Row")).Set("pivot", top),
			Object(path + "/Scroll/Row", typeof(HorizontalLayoutGroup)).Set("sizeDelta", new Vector2(540f, 100f)),
		};
	}

	public static void Register()
	{
		Menu();
		Battle();
		Heroes();
		Shop();
		Home();
	}
}
