using System;
using System.Collections;
using System.IO;
using Lambda;
using Lambda.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Base of the job tests: a fresh engine, the game server stand-in on 127.0.0.1 and a player it knows whose prologue is
/// done. A test starts the game through to MyPage as the player would, and sends requests of its own through Run.
/// </summary>
public abstract class GameFixture : IDisposable
{
	protected readonly GameServer.Server server;

	protected GameFixture()
	{
		Engine.Reset();
		Host.frameRate = 200;
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "masterfiles"))) dir = Path.GetDirectoryName(dir);
		server = new GameServer.Server(Path.Combine(dir, "masterfiles"));
		server.Start();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", server.BaseUrl);
		server.Player.UUID = "job-test-uuid";
		server.Player.UID = 100000001;
		server.Player.Tutorial["MAIN"] = (int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished;
		PlayerPrefs.SetString("UUID", server.Player.UUID);
	}

	public void Dispose()
	{
		server.Dispose();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", null);
	}

	/// <summary>Starts from Logo as the start program does, taps the title and waits until MyPage is shown.</summary>
	protected static void StartAtMyPage()
	{
		Scenes.Register();
		Host.LoadFirstScene(SceneName.Logo);
		TitleMain title = null;
		Assert.True(Host.RunUntil(() => (title = UnityEngine.Object.FindObjectOfType<TitleMain>()) != null, 2000));
		Assert.True(Host.RunUntil(() =>
		{
			title.m_nextButton.OnPointerClick(null);
			return !title.m_nextButton.interactable;
		}, 2000));
		Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == SceneName.MyPage
			&& GameManager.getInstance.state.state == StateManager.STATE.MYPAGE, 6000));
	}

	/// <summary>Runs a request (or any routine) on the game's API manager until it ends.</summary>
	public static bool Run(IEnumerator routine)
	{
		bool done = false;
		APIManager.instance.StartCoroutine(Then(routine, () => done = true));
		return Host.RunUntil(() => done, 2000);
	}

	static IEnumerator Then(IEnumerator routine, Action after)
	{
		yield return routine;
		after();
	}
}
