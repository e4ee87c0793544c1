using System;
using System.Collections;
using System.IO;
using GameServer;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;
using Xunit;

/// <summary>A known player whose prologue is done, logged in against the game server stand-in as the title does.</summary>
public abstract class GameFixture : IDisposable
{
	protected readonly Server server;

	protected GameFixture()
	{
		Engine.Reset();
		Host.frameRate = 200;
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "masterfiles"))) dir = Path.GetDirectoryName(dir);
		server = new Server(Path.Combine(dir, "masterfiles"));
		server.Start();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", server.BaseUrl);
		server.Player.UUID = "known-uuid";
		server.Player.Tutorial["MAIN"] = (int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished;
		PlayerPrefs.SetString("UUID", "known-uuid");
		NetEnv.instance.registsHosts(new GetURLMessage());
		// The managers the Logo and Front scenes start.
		GameController.Initialize();
		LoadManager.Initialize();
		UIResourceStorage.Initialize();
		new GameObject("DialogManager", typeof(DialogManager));
		GameManager.getInstance.initGame();
		Assert.True(Run(InitialAPIs.call(true)));
		// As the my page does on its start: the shared icons the hero screens show.
		Assert.True(Run(UIResourceStorage.getInstance().firstLoad()));
	}

	public void Dispose()
	{
		APIManager.instance.clear();
		APIManager.instance.disconnect();
		server.Dispose();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", null);
	}

	/// <summary>Runs a coroutine on the API manager to its end, at most 2000 frames.</summary>
	internal static bool Run(IEnumerator routine)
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
