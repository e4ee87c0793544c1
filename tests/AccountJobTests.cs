using System.IO;
using System.Linq;
using Lambda;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The account jobs: switching accounts and clearing the cache at the title, the tutorials, the app's system
/// notices and the debug tools.</summary>
public class AccountJobTests : GameFixture
{
	const int Frames = 100000;

	static TitleMain Title()
	{
		Host.LoadFirstScene(SceneName.Logo);
		TitleMain title = null;
		Assert.True(Host.RunUntil(() => (title = Object.FindObjectOfType<TitleMain>()) != null, Frames));
		return title;
	}

	/// <summary>Taps the button until the title takes the tap (it waits for its intro) and what it opens is there.</summary>
	static void TapUntil(Button button, System.Func<bool> opened)
	{
		Assert.True(Host.RunUntil(() =>
		{
			button.OnPointerClick(null);
			return opened();
		}, 2000));
		Host.Run(60);
	}

	static T Child<T>(Component parent, string name) where T : Component
	{
		return parent.GetComponentsInChildren<T>(true).Single(c => c.name == name);
	}

	/// <summary>Waits for the dialog that shows this message and taps its one button, or its confirm button of two.</summary>
	static void Confirm(string message)
	{
		DialogCommon dialog = null;
		Assert.True(Host.RunUntil(() => (dialog = Object.FindObjectsOfType<DialogCommon>().FirstOrDefault(d => d.text_message.text.Contains(message))) != null, Frames));
		Host.Run(60);
		(dialog.btn2.gameObject.activeSelf ? dialog.btn2 : dialog.btn3).OnPointerClick(null);
	}

	[Fact]
	public void SwitchUserAtTitleKeepsTheMovedAccountsUUIDAndRestartsAtLogo()
	{
		server.Player.UUID = "moved-uuid";
		server.Player.UID = 100000001;
		server.Player.Password = "Abcdefghijk1";

		TapUntil(Title().m_migrationButton, () => Object.FindObjectOfType<SwitchUserDialog>() != null);
		SwitchUserDialog dialog = Object.FindObjectOfType<SwitchUserDialog>();
		void Send(string password)
		{
			Child<TMP_InputField>(dialog, "m_idInputField").text = "100000001";
			Child<TMP_InputField>(dialog, "m_passwordInputField").text = password;
			Child<CustomButton>(dialog, "m_confirmButton").OnPointerClick(null);
		}

		Send("Abcdefghijk2");
		Confirm("引継ぎIDかパスワードが間違っています");
		Send("Abcdefghijk1");
		Confirm("引継ぎが完了しました");
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Logo, Frames));
		Assert.Equal("moved-uuid", UserInfo.GetUUID());
	}

	[Fact]
	public void CacheClearAtTitleDeletesTheMapTilesAndTheDownloadedBundles()
	{
		string tiles = Path.Combine(Application.temporaryCachePath, "m");
		Directory.CreateDirectory(tiles);
		File.WriteAllBytes(Path.Combine(tiles, "16_1_1.png"), new byte[1000]);
		var bundle = new AssetBundleManifestInfo("bg^10005_01", new[] { "10005_01" }, default(Hash128), "0a1b2c", "0", null, null, 3);
		ResourceCacheManager.instance.save(bundle, new byte[] { 1 });
		TitleMain title = Title();

		TapUntil(title.m_cacheButton, () => GameManager.getInstance.UI.uiDialog.m_isActiive);
		GameManager.getInstance.UI.uiDialog.m_okButton.OnPointerClick(null);

		Assert.True(Host.RunUntil(() => title.m_cacheButton.interactable, Frames));
		Host.Run(2);
		Assert.False(Directory.Exists(tiles));
		Assert.False(ResourceCacheManager.instance.isCached(bundle));
	}

	/// <summary>Taps through the scenario that the hub plays until it ends.</summary>
	static void PlayScenario()
	{
		Assert.True(Host.RunUntil(() => AdventureController.isAlive, Frames));
		ScreenJobTests.ReadScenarioUntil(() => !AdventureController.isAlive, 3000);
	}

	[Fact]
	public void PrologueStartPlaysTheFirstScenarioThenSavesStep100AndGoesToTheFirstBattle()
	{
		KnownPlayer(0);
		StartTests.StartAndTapNext();

		PlayScenario();

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.BattleMain, Frames));
		Assert.Equal(BATTLETYPE.PROLOGUE_1, Object.FindObjectOfType<BattleMain>().tempBattleType);
		Assert.Equal(100, server.Player.Tutorial["MAIN"]);
	}

	[Fact]
	public void PrologueNameEntryTakesANameOfAtMostTenCharactersAndSavesItBeforeStep200()
	{
		KnownPlayer(110);
		StartTests.StartAndTapNext();
		UINameEntryPopup popup = null;
		Assert.True(Host.RunUntil(() => (popup = Object.FindObjectOfType<UINameEntryPopup>()) != null, Frames));
		Host.Run(10);

		void Enter(string name, string answer)
		{
			popup.inputField.text = name;
			popup.inputField.onEndEdit.Invoke(name);
			popup.decideButton.OnPointerClick(null);
			Confirm(answer);
			Host.Run(30);
		}
		Enter("あいうえおかきくけこさ", "名前が長すぎます");
		Enter("ばか殿", "不正な文字列が含まれます");
		Enter("織田信長", "この名前で設定します");
		Confirm("で設定しました");

		Assert.True(Host.RunUntil(() => server.Player.Tutorial["MAIN"] == 200, Frames));
		Assert.Equal("織田信長", server.Player.Name);
		Assert.Equal("織田信長", GameManager.getInstance.user.userInfo.userName);
	}

	[Fact]
	public void PrologueAfterTheSecondBattlePlaysTheLastScenarioAndEndsTheBattleTutorial()
	{
		KnownPlayer(310);
		StartTests.StartAndTapNext();

		PlayScenario();

		// The result screen comes next: its EpisodeClear clears the prologue's second episode.
		Assert.True(Host.RunUntil(() => server.Player.Tutorial["BATTLE"] == -1, Frames));
		Assert.True(Host.RunUntil(() => GameManager.getInstance.user.userStoryList.Any(story => story.episodeId == "EP_01000102" && story.isClear), Frames));
	}

	[Fact]
	public void BackKeyAtTheTitleAsksBeforeQuittingTheApp()
	{
		Title();
		Assert.True(Host.RunUntil(() => GameManager.getInstance.UI.isFrontInitialize, Frames));
		UIDialog dialog = GameManager.getInstance.UI.uiDialog;
		Host.Key(KeyCode.Escape);
		Assert.True(Host.RunUntil(() => dialog.m_isActiive, Frames));
		Assert.Equal("アプリケーション終了", dialog.m_headText.text);

		// Kept on cancel, asked again on the next back key; quit on yes.
		Host.Run(60);
		dialog.m_cancelButton.OnPointerClick(null);
		Assert.True(Host.RunUntil(() => !dialog.m_isActiive, Frames));
		Host.Key(KeyCode.Escape);
		Assert.True(Host.RunUntil(() => dialog.m_isActiive, Frames));
		Host.Run(60);
		dialog.m_okButton.OnPointerClick(null);
		Host.Run(60);
		int frame = Time.frameCount;
		Host.Run(1);
		Assert.Equal(frame, Time.frameCount);
	}

	[Fact]
	public void MaintenanceNoticeInAReplyShowsItsMessageThenGoesBackToLogo()
	{
		KnownPlayer(600);
		server.SystemMessage = new { MaintenanceInfo = new { IsMaintenance = true, Message = "12時に再開します" } };

		StartTests.StartAndTapNext();

		Confirm("12時に再開します");
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Logo, Frames));
		Assert.False(AppManager.getInstance.inMaintenance);
		Assert.Equal("known-uuid", UserInfo.GetUUID());
	}

	[Fact]
	public void OptionalUpdateInAReplyHoldsTheStartUpUntilTheStoreOrNotNow()
	{
		KnownPlayer(600);
		server.SystemMessage = GameServer.Server.Notice(null, "1.00.03", false, "https://store.example/app");
		var log = new System.IO.StringWriter();
		Host.log = log;

		StartTests.StartAndTapNext();

		DialogSystemError dialog = null;
		Assert.True(Host.RunUntil(() => (dialog = Object.FindObjectOfType<DialogSystemError>()) != null, Frames));
		Assert.Contains("Ver.1.00.03", dialog.text_message.text);
		// Login's reply offered the update: the start-up's next request waits for the player's answer.
		Host.Run(600);
		Assert.Equal("Login", server.Received.Last().Kind);
		Assert.Equal(SceneName.Title, SceneManager.GetActiveScene().name);

		// ストアへ opens the store and starts again at Logo; the player, back from the store once the title is up, starts
		// again, and the replies offer the next version.
		dialog.btn3.OnPointerClick(null);
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Logo, Frames));
		lock (log) Assert.Contains("Application.OpenURL: https://store.example/app", log.ToString());
		server.SystemMessage = GameServer.Server.Notice(null, "1.00.04", false);
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<TitleMain>()?.m_nextButton.interactable == true, Frames));
		Program.Background(true);
		Program.Background(false);
		StartTests.TapNextOnTheTitleBut(null);

		Assert.True(Host.RunUntil(() => (dialog = Object.FindObjectOfType<DialogSystemError>()) != null && dialog.text_message.text.Contains("Ver.1.00.04"), Frames));
		dialog.btn1.OnPointerClick(null);
		Assert.True(Host.RunUntil(() => GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
		// Offered once, and no 通信エラー: the later replies announce the same version.
		Assert.Null(Object.FindObjectOfType<DialogSystemError>());
	}

	[Fact]
	public void OptionalUpdatePutOffLeavesALaterMaintenanceNoticeShown()
	{
		KnownPlayerPastTheTutorials();
		server.SystemMessage = GameServer.Server.Notice(null, "1.00.03", false);

		StartTests.StartAndTapNext();

		DialogSystemError dialog = null;
		Assert.True(Host.RunUntil(() => (dialog = Object.FindObjectOfType<DialogSystemError>()) != null, Frames));
		Host.Run(60);
		dialog.btn1.OnPointerClick(null);
		// The start-up's later replies announce the same version again; then the story's request meets a maintenance.
		Assert.True(Host.RunUntil(() => GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, Frames));
		server.SystemMessage = GameServer.Server.Notice("12時に再開します", "1.00.03", false);
		Assert.True(Host.RunUntil(() => Program.Click("m_scenarioButton", 0).StartsWith("clicked"), Frames));

		Confirm("12時に再開します");
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Logo, Frames));
	}

	/// <summary>
	/// The debug view of the title's front scene, opened as a player opens it: a long press in the top-left corner of the
	/// screen, timed in real time, as the start program paces its frames.
	/// </summary>
	static DebugView OpenDebugView()
	{
		Title();
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<DebugView>() != null, Frames));
		DebugView view = Object.FindObjectOfType<DebugView>();
		Host.frameRate = 60;
		Host.Tap(new Vector2(10, 950), view.LongPressTime + 0.1f);
		Assert.True(Host.RunUntil(() => view.bDispDebug, 600));
		Host.frameRate = 0;
		return view;
	}

	[Fact]
	public void DebugResetWipesThePrefsAndTheUUIDThenRestartsAtLogo()
	{
		KnownPlayer(600);
		PlayerPrefs.SetString("GACHA_ID", "3");
		DebugView view = OpenDebugView();

		view.resetButton.OnPointerClick(null);

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Logo, Frames));
		Assert.Null(UserInfo.GetUUID());
		Assert.False(PlayerPrefs.HasKey("GACHA_ID"));
	}

	[Fact]
	public void DebugViewShowsTheStoredPlayerAndItsToolsThenItsMenuLogsInLoadsTheUserAndOpensTheDebugMenu()
	{
		KnownPlayer(600);
		DebugView view = OpenDebugView();
		// Its first page shows the player the device keeps; the started tool's next page, the tools of the camera, then
		// those of the battle, as the host taps them.
		Assert.True(Host.RunUntil(() => view.m_obj.GetComponentsInChildren<Text>().Any(t => t.text == "UUID: " + server.Player.UUID), Frames));
		Assert.StartsWith("clicked", Program.Click(view.startToolButton));
		Assert.StartsWith("clicked", Program.Click(view.arrowRButton));
		Host.Run(1);
		DebugTool1 tools = view.m_obj.GetComponentsInChildren<DebugTool1>().Single();
		Assert.Equal("カメラツール", tools.headText.text);
		Assert.StartsWith("clicked", Program.Click(tools.buttonR));
		Assert.Equal(("全部無敵", "無効"), (tools.texts[0].text, tools.buttonTexts[0].text));

		view.debugMenuButton.OnPointerClick(null);

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.DebugMenu, Frames));
		Assert.Equal(new[] { SceneName.BattleMain, SceneName.MyPage, SceneName.NetWorkBattle },
			Object.FindObjectsOfType<DebugMenuButton>().Select(b => b.m_sceneName).OrderBy(n => n));
		Assert.Equal("Player", GameManager.getInstance.user.userInfo.userName);
		Assert.False(APIManager.instance.wsclient.connected);
	}
}
