using System;
using System.IO;
using System.Linq;
using Lambda;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The game started as the start program starts it: its scene table, the server stand-in, Logo first.</summary>
public class StartTests : IDisposable
{
	readonly GameServer.Server m_server;

	public StartTests()
	{
		Engine.Reset();
		Host.frameRate = 200;
		m_server = new GameServer.Server(Path.Combine(RepoRoot(), "masterfiles"));
		m_server.Start();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", m_server.BaseUrl);
		Scenes.Register();
	}

	public void Dispose()
	{
		m_server.Dispose();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", null);
	}

	static string RepoRoot()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "masterfiles"))) dir = dir.Parent;
		return dir.FullName;
	}

	/// <summary>A player known to the server, whose prologue is done.</summary>
	void KnownPlayer()
	{
		m_server.Player.UUID = "start-test-uuid";
		m_server.Player.UID = 100000001;
		m_server.Player.Tutorial["MAIN"] = (int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished;
		PlayerPrefs.SetString("UUID", "start-test-uuid");
	}

	/// <summary>Runs from Logo to the title screen and taps next until the title takes the tap.</summary>
	internal static void StartAndTapNext()
	{
		Host.LoadFirstScene(SceneName.Logo);
		TitleMain title = null;
		Assert.True(Host.RunUntil(() => (title = Object.FindObjectOfType<TitleMain>()) != null, 2000));
		Assert.True(Host.RunUntil(() =>
		{
			title.m_nextButton.OnPointerClick(null);
			return !title.m_nextButton.interactable;
		}, 2000));
	}

	[Fact]
	public void KnownPlayerReachesMyPageWithUserDataAndMasters()
	{
		KnownPlayer();

		StartAndTapNext();

		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage
			&& GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, 6000));
		UserGameInfo user = GameManager.getInstance.user;
		Assert.Equal("Player", user.userInfo.userName);
		Assert.Equal(m_server.Player.Heroes.Count, user.userHeroInfo.heros.Count);
		Assert.NotEmpty(GameManager.getInstance.master.dicCharacterInfo);
		Assert.Equal(new[] { "GetURL", "Login", "UpdateMaster" }, m_server.Received.Select(r => r.Kind).Where(k => k == "GetURL" || k == "Login" || k == "UpdateMaster").Take(3));
	}

	[Fact]
	public void SwitchedLoginGoesBackToLogoWithTheUUIDCleared()
	{
		KnownPlayer();
		m_server.FailNext("Login", "2");

		StartAndTapNext();

		DialogSystemError dialog = null;
		Assert.True(Host.RunUntil(() => (dialog = Object.FindObjectOfType<DialogSystemError>()) != null, 3000));
		Host.Run(60);
		dialog.btn2.OnPointerClick(null);
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.Logo, 600));
		Assert.True(string.IsNullOrEmpty(UserInfo.GetUUID()));
	}
}
