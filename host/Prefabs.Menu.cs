using Lambda;
using UnityEngine;

/// <summary>The footer menu's screens.</summary>
public static partial class Prefabs
{
	static void Menu()
	{
		Host.RegisterPrefab("Prefabs/UI/Menu/UIMenuBase", Screen(),
			Object("UIMenuController", typeof(UIMenuController), typeof(UIMenuView)));
	}
}
