using System;
using System.Linq;
using Lambda;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What each scene holds, as Unity's scene files would: the scene's Main component on a root object, beside the
/// scene's main camera, and the objects the code finds by name or tag or that register themselves at their start.
/// Their serialized fields get the engine's blank placeholders, unless a Part says otherwise; no art is written here.
/// </summary>
public static class Scenes
{
	static Part Object(string path, params Type[] components) { return new Part(path, components); }

	static readonly Part Camera = Object("Main Camera", typeof(Camera)).Tag("MainCamera");
	// The battle and map scenes look their camera controller up on the main camera.
	static readonly Part ControlledCamera = Object("Main Camera", typeof(Camera), typeof(CameraController)).Tag("MainCamera");

	// The canvases that screens are put on, found by their names in the layer set tagged LayerSet, drawn by their sort
	// order over the scene's other objects: the screens, the home's popups, the popups over the screens, and on top the
	// cover that takes the taps while a popup opens or closes.
	static readonly Part[] Layers =
	{
		Object("LayerSet", typeof(LayerSet)).Tag(GameTagName.LayerSet),
		Object("LayerSet/UIFrontCanvas", typeof(Canvas)).Set("sortingOrder", 3), Object("LayerSet/FrontCanvas", typeof(Canvas)).Set("sortingOrder", 2),
		Object("LayerSet/TopCanvas", typeof(Canvas)).Set("sortingOrder", 4), Object("LayerSet/UICanvas", typeof(Canvas)).Set("sortingOrder", 1),
		Object("LayerSet/UICanvas/UIPanel"),
	};

	// The battle's HUD canvas holds the footer and the header menu that the code finds by name in HUDManager's list.
	static readonly Part[] Battle = new[]
	{
		ControlledCamera, Object("Base", typeof(BattleMain)).Set("m_3DCamera", Host.Ref("Main Camera")).Set("m_HUDTransform", Host.Ref("HUD")).Set("m_hudManager", Host.Ref("HUD")),
		Object("DamageTextGenerator", typeof(DamageTextGenerator)), Object("SkillNameGenerator", typeof(SkillNameGenerator)),
		Object("BattleActorManager", typeof(BattleActorManager)), Object("TouchManager", typeof(TouchManager)),
		Object("DragDummySoldierSystem", typeof(DragDummySoldierSystem)),
		Object("HUD", typeof(Canvas), typeof(CanvasScaler), typeof(HUDManager)).Set("m_uiList", new object[]
		{
			new System.Collections.Generic.Dictionary<string, object> { ["name"] = "Footer", ["ui"] = Host.Ref("HUD/UIBattleFooter"), ["anchor"] = TextAnchor.LowerCenter },
			new System.Collections.Generic.Dictionary<string, object> { ["name"] = "Menu", ["ui"] = Host.Ref("HUD/UIBattleHeader/Menu"), ["anchor"] = TextAnchor.UpperCenter },
		}),
		Object("HUD/UIBattleHeader", typeof(UIBattleHeader)), Object("HUD/UIBattleHeader/Menu", typeof(UIBattleHeaderMenu)),
		Object("HUD/UIBattleFooter", typeof(UIBattleFooter)).Set("_costIcons", Enumerable.Range(0, 10).Select(i => Host.Ref("HUD/UIBattleFooter/Cost/" + i)).ToArray())
			.Set("_canvasRect", Host.Ref("HUD")).Set("_myHandObject", Host.Ref("HUD/UIBattleFooter/Hand")),
		Object("HUD/UIBattleFooter/Hand", typeof(UIBattleMyHand)).Set("_iconPositions", new object[]
		{
			new Vector3(-240f, 70f, 0f), new Vector3(-150f, 100f, 0f), new Vector3(-50f, 100f, 0f), new Vector3(50f, 100f, 0f), new Vector3(150f, 100f, 0f),
		}),
		Object("UIActorSquadInfo", typeof(UIActorSquadInfo)),
	}.Concat(Enumerable.Range(0, 10).Select(i => Object("HUD/UIBattleFooter/Cost/" + i, typeof(Image)))).ToArray();

	// The debug menu's buttons, each wired in the Inspector to change to its scene.
	static Part SceneButton(string scene)
	{
		return Object("DebugMenu/" + scene, typeof(Button), typeof(DebugMenuButton)).Set("m_sceneName", scene).OnClick("DebugMenu/" + scene, "pushButton");
	}

	public static void Register()
	{
		Host.RegisterScene(SceneName.Logo, Camera, Object("LogoMain", typeof(LogoMain)), Object("logo"));
		// The debug overlay lives in the front scene that each screen loads (its debug menu button leaves the title alone:
		// DebugView.toDebugMenu), over every canvas. It opens on a long press in the top-left corner; its first page is the
		// system page, the second the one its started tool's arrows turn to (truePageMax); the page's number between them
		// takes no tap.
		Host.RegisterScene(SceneName.Front, Object("FrontMain", typeof(FrontMain)), Object("DialogManager", typeof(DialogManager)),
			Object("DebugView", typeof(DebugView), typeof(Canvas)).Set("sortingOrder", 5).Set("m_prefab", new object[] { Host.Asset("DebugSystemPage"), Host.Asset("DebugToolPage") }),
			Object("DebugView/panelL", typeof(Image)), Object("DebugView/panelL/startToolButton", typeof(Button)), Object("DebugView/panelR/arrowLButton", typeof(Button)),
			Object("DebugView/panelR/arrowRButton", typeof(Button)), Object("DebugView/panelR/pageText", typeof(Text)).Set("raycastTarget", false),
			Object("DebugView/panelR/resetButton", typeof(Button)), Object("DebugView/panelR/debugMenuButton", typeof(Button)));
		Host.RegisterScene(SceneName.Title, Camera, Object("TitleMain", typeof(TitleMain)));
		Host.RegisterScene(SceneName.TutorialHub, Layers.Prepend(Object("TutorialHub", typeof(TutorialHub))).Prepend(Camera).ToArray());
		Host.RegisterScene(SceneName.MyPage, Layers.Concat(new[]
		{
			ControlledCamera, Object("Base", typeof(MyPageMapMain)), Object("Landscape", typeof(GenerateMapInfinite)).Set("m_SoulEffect", new object[] { Host.Asset("MapShareSoul") }), Object("Map"),
			Object("UIMapFooter", typeof(UIMapFooter), typeof(MapDataSetting), typeof(BannerDataSetting), typeof(GachaDataSetting), typeof(UIMapEffect), typeof(UIGachaTopController), typeof(CanvasGroup))
				.Set("m_Base_Move_Button", Host.Ref("UIMapFooter/m_baseMoveButton")).Set("m_baseIcon", Host.Ref("UIMapFooter/Base_Icon")),
			Object("UIMyPageFooter", typeof(UIMyPageFooter), typeof(CanvasGroup)), Object("UICommonHeader", typeof(UICommonHeader), typeof(CanvasGroup)),
			Object("UIBackButton", typeof(UIBackButton), typeof(CanvasGroup)),
			// The home page: the favourite hero's holder, the persona's faces, and the banners in a frame of their own (hidden
			// while there are none), as is the map's banner.
			Object("Base/m_myPageParent/MyPageHero").Tag("MyPageHero"),
			Object("Base/m_myPageParent/m_Banner", typeof(UIMyPageBunner), typeof(CanvasGroup))
				.Set("_faceIndex", Enumerable.Range(1, 3).Select(i => Host.Asset("persona_face" + i)).ToArray()),
			Object("Base/m_myPageParent/m_Banner/Banner").Set("anchoredPosition", new Vector2(270f, 160f)),
			Object("Base/m_myPageParent/m_Banner/Banner/_gachaBunnerButton", typeof(CustomButton), typeof(Image)),
			Object("UIMapFooter/Banner").Set("anchoredPosition", new Vector2(270f, 260f)),
			Object("UIMapFooter/Banner/m_bannarButton", typeof(CustomButton), typeof(Image)),
			// The map's HQ controls: the move button (UIMapEffect's m_Base_Move_Button, its label the child it hides in the
			// base view), the buttons between the base and the current location, and the base's icon.
			Object("UIMapFooter/m_baseMoveButton", typeof(CustomButton)).OnClick("UIMapFooter", "BaseMove"), Object("UIMapFooter/m_baseMoveButton/label"),
			Object("UIMapFooter/m_Base_Change_Button", typeof(CustomButton)).OnClick("UIMapFooter", "DrawLocation", false),
			Object("UIMapFooter/m_location_Change_Button", typeof(CustomButton)).OnClick("UIMapFooter", "DrawBase", false),
			Object("UIMapFooter/Base_Icon", typeof(BaseIcon)),
		}).Concat(Prefabs.LoginBonus("Base/m_LoginBonus"))
			// The home's badges: the count shows on the badge, which shows while there is something to count.
			.Concat(new[] { "_completeResearchBadge", "_unopenGiftCountBadge", "_unreadNewsCountBadge" }.SelectMany(badge => new[]
			{
				Object("Base/m_myPageParent/m_Banner/" + badge, typeof(UIMyPageBadge)),
				Object("Base/m_myPageParent/m_Banner/" + badge + "/m_badge/m_count", typeof(TextMeshProUGUI)).Set("raycastTarget", false),
			})).ToArray());
		Host.RegisterScene(SceneName.BattleMain, Battle);
		Host.RegisterScene(SceneName.NetWorkBattle, Battle.Append(Object("BattleNetworkSystem", typeof(BattleNetworkSystem))).ToArray());
		Host.RegisterScene(SceneName.Adventure, Camera, Object("AdventureMain", typeof(AdventureMain)));
		Host.RegisterScene(SceneName.DebugMenu, Camera, Object("DebugMenu", typeof(DebugMenu)), SceneButton(SceneName.MyPage),
			SceneButton(SceneName.BattleMain), SceneButton(SceneName.NetWorkBattle));
		Host.RegisterScene(SceneName.Download, Camera, Object("DownloadMain", typeof(DownloadMain)));
	}
}
