using System;
using System.Linq;
using Lambda;
using Lambda.UGUILibrary;
using UnityEngine;

/// <summary>
/// What each scene holds, as Unity's scene files would: the scene's Main component on a root object, beside the
/// scene's main camera, and the objects the code finds by name or that register themselves at their start. Their
/// serialized fields get the engine's blank placeholders; no scene content is written here.
/// </summary>
public static class Scenes
{
	static readonly (string, Type[]) Camera = ("Main Camera", new[] { typeof(Camera) });
	// The battle and map scenes look their camera controller up on the main camera.
	static readonly (string, Type[]) ControlledCamera = ("Main Camera", new[] { typeof(Camera), typeof(CameraController) });

	static readonly (string, Type[])[] Battle =
	{
		ControlledCamera, ("Base", new[] { typeof(BattleMain) }),
		("DamageTextGenerator", new[] { typeof(DamageTextGenerator) }), ("SkillNameGenerator", new[] { typeof(SkillNameGenerator) }),
		("BattleActorManager", new[] { typeof(BattleActorManager) }), ("TouchManager", new[] { typeof(TouchManager) }),
		("UIBattleHeader", new[] { typeof(UIBattleHeader) }), ("UIBattleFooter", new[] { typeof(UIBattleFooter) }),
		("UIActorSquadInfo", new[] { typeof(UIActorSquadInfo) }),
	};

	public static void Register()
	{
		Host.RegisterScene(SceneName.Logo, Camera, ("LogoMain", new[] { typeof(LogoMain) }), ("logo", Type.EmptyTypes));
		Host.RegisterScene(SceneName.Front, ("FrontMain", new[] { typeof(FrontMain) }), ("DialogManager", new[] { typeof(DialogManager) }));
		Host.RegisterScene(SceneName.Title, Camera, ("TitleMain", new[] { typeof(TitleMain) }));
		Host.RegisterScene(SceneName.TutorialHub, Camera, ("TutorialHub", new[] { typeof(TutorialHub) }));
		Host.RegisterScene(SceneName.MyPage, ControlledCamera, ("Base", new[] { typeof(MyPageMapMain) }),
			("Landscape", new[] { typeof(GenerateMapInfinite) }), ("UIMapFooter", new[] { typeof(UIMapFooter), typeof(MapDataSetting), typeof(BannerDataSetting), typeof(GachaDataSetting), typeof(UIMapEffect), typeof(CanvasGroup) }),
			("UIMyPageFooter", new[] { typeof(UIMyPageFooter), typeof(CanvasGroup) }), ("UICommonHeader", new[] { typeof(UICommonHeader), typeof(CanvasGroup) }),
			("UIBackButton", new[] { typeof(UIBackButton) }));
		Host.RegisterScene(SceneName.BattleMain, Battle);
		Host.RegisterScene(SceneName.NetWorkBattle, Battle.Append(("BattleNetworkSystem", new[] { typeof(BattleNetworkSystem) })).ToArray());
		Host.RegisterScene(SceneName.Adventure, Camera, ("AdventureMain", new[] { typeof(AdventureMain) }));
		Host.RegisterScene(SceneName.DebugMenu, Camera, ("DebugMenu", new[] { typeof(DebugMenu) }));
		Host.RegisterScene(SceneName.Download, Camera, ("DownloadMain", new[] { typeof(DownloadMain) }));
	}
}
