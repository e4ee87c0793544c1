using Lambda;
using TMPro;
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
		// The menu's text popups (terms, inquiry, help ...): a title over the text, which follows its links, and the close
		// button under it; no agree button nor sub text. The text is 500 x 400 at the popup's centre: the screen's.
		Host.RegisterPrefab("Assets/ui/popup/PopupScrollCommon", Object("", typeof(PopupScrollCommon))
				.Set("m_agreeBtn", null).Set("m_agreeBtnText", null).Set("m_dialogImage", null).Set("m_subText", null),
			Object("m_title", typeof(TextMeshProUGUI)).Set("anchoredPosition", new Vector2(0f, 300f)),
			Object("m_content", typeof(TextMeshProUGUI), typeof(OpenSequenceLinkOnTextMeshProUGUI)).Set("sizeDelta", new Vector2(500f, 400f)),
			Object("m_closeBtn", typeof(CustomButton)).Set("anchoredPosition", new Vector2(0f, -300f)),
			Object("m_closeBtn/m_btnText", typeof(TextMeshProUGUI)));
	}
}
