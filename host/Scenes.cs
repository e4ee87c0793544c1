using System;
using Lambda;
using Lambda.UGUILibrary;
using UnityEngine;

/// <summary>
/// What each scene holds, as Unity's scene files would: the scene's Main component on a root object, beside the
/// scene's main camera. Their serialized fields get the engine's blank placeholders; no scene content is written here.
/// </summary>
public static class Scenes
{
	static readonly (string, Type[]) Camera = ("Main Camera", new[] { typeof(Camera) });

	public static void Register()
	{
		Host.RegisterScene(SceneName.Logo, Camera, ("LogoMain", new[] { typeof(LogoMain) }), ("logo", Type.EmptyTypes));
		Host.RegisterScene(SceneName.Front, ("FrontMain", new[] { typeof(FrontMain) }), ("DialogManager", new[] { typeof(DialogManager) }));
		Host.RegisterScene(SceneName.Title, Camera, ("TitleMain", new[] { typeof(TitleMain) }));
		Host.RegisterScene(SceneName.TutorialHub, Camera, ("TutorialHub", new[] { typeof(TutorialHub) }));
		Host.RegisterScene(SceneName.MyPage, Camera, ("MyPageMapMain", new[] { typeof(MyPageMapMain) }));
		Host.RegisterScene(SceneName.BattleMain, Camera, ("BattleMain", new[] { typeof(BattleMain) }));
		Host.RegisterScene(SceneName.NetWorkBattle, Camera, ("BattleMain", new[] { typeof(BattleMain) }), ("BattleNetworkSystem", new[] { typeof(BattleNetworkSystem) }));
		Host.RegisterScene(SceneName.Adventure, Camera, ("AdventureMain", new[] { typeof(AdventureMain) }));
		Host.RegisterScene(SceneName.DebugMenu, Camera, ("DebugMenu", new[] { typeof(DebugMenu) }));
		Host.RegisterScene(SceneName.Download, Camera, ("DownloadMain", new[] { typeof(DownloadMain) }));
	}
}
