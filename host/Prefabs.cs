using System;
using System.Linq;
using Lambda;
using UnityEngine;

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

	public static void Register()
	{
		Menu();
		Home();
	}
}
