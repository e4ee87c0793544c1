using Lambda;
using UnityEngine;

/// <summary>The footer menu's screens.</summary>
public static partial class Prefabs
{
	static void Menu()
	{
		Host.RegisterPrefab("Prefabs/UI/Menu/UIMenuBase", Screen(),
			Object("UIMenuController", typeof(UIMenuController), typeof(UIMenuView)));
		// The belongings' four tabs; three share a controller type, so each field finds the object of its name.
		Host.RegisterPrefab("Prefabs/UI/Menu/UIMenuBelongings", Object("", typeof(UIMenuBelongingsController)),
			Object("_belongingsView", typeof(UIMenuBelongingsView)),
			Object("_belongingsView/_equipmentController", typeof(UIMenuEquipmentController)),
			Object("_belongingsView/_localSpecialityController", typeof(UIMenuBelongingItemController)),
			Object("_belongingsView/_materialController", typeof(UIMenuBelongingItemController)),
			Object("_belongingsView/_belongingItemController", typeof(UIMenuBelongingItemController)));
	}
}
