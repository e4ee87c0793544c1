using System;
using System.Collections;
using System.IO;
using Lambda;
using UnityEngine;

/// <summary>
/// Base of the job tests: a fresh engine, the game server stand-in on 127.0.0.1 that the game asks for its hosts,
/// keeping its player in the engine's fresh data folder, and the start program's scene and prefab tables.
/// </summary>
public abstract class GameFixture : IDisposable
{
	protected GameServer.Server server;

	protected GameFixture()
	{
		Engine.Reset();
		StartServer();
	}

	void StartServer()
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "masterfiles"))) dir = Path.GetDirectoryName(dir);
		server = new GameServer.Server(Path.Combine(dir, "masterfiles"), Application.persistentDataPath);
		server.Start();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", server.BaseUrl);
		Environment.SetEnvironmentVariable("LAMBDA_MAP_URL", server.MapUrl);
		Scenes.Register();
		Prefabs.Register();
	}

	public virtual void Dispose()
	{
		StopGameAndServer();
	}

	void StopGameAndServer()
	{
		APIManager.instance.clear();
		APIManager.instance.disconnect();
		// The game stops first, so that no request of its own (map tiles ...) reaches the server while it stops.
		Host.Reset();
		server.Dispose();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", null);
		Environment.SetEnvironmentVariable("LAMBDA_MAP_URL", null);
	}

	/// <summary>The app quits and the device starts it again: a new engine, and a new server on the same data folder.</summary>
	protected void Restart()
	{
		string data = Application.persistentDataPath;
		StopGameAndServer();
		Engine.Reset();
		Host.persistentDataPath = data;
		StartServer();
	}

	/// <summary>A player known to the server, at this step of the main tutorial, whose UUID the device keeps.</summary>
	protected void KnownPlayer(int mainStep)
	{
		server.Player.UUID = "known-uuid";
		server.Player.UID = 100000001;
		server.Player.Tutorial["MAIN"] = mainStep;
		PlayerPrefs.SetString("UUID", "known-uuid");
	}

	/// <summary>The known player past the main tutorial and, unless screenTutorials, past the screens' own tutorials.</summary>
	protected void KnownPlayerPastTheTutorials(bool screenTutorials = false)
	{
		KnownPlayer((int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished);
		server.Player.FinishTutorialsBefore(server.Player.Tutorial["MAIN"]);
		foreach (string tutorial in screenTutorials ? new string[0] : new[] { "MYPAGE_HERO", "BLACKSMITH", "FACILITY" }) server.Player.Tutorial[tutorial] = -1;
	}

	/// <summary>Runs a request's coroutine on the API manager until it ends.</summary>
	internal static bool Run(IEnumerator routine, int maxFrames = 100000)
	{
		bool done = false;
		APIManager.instance.StartCoroutine(Then(routine, () => done = true));
		return Host.RunUntil(() => done, maxFrames);
	}

	static IEnumerator Then(IEnumerator routine, Action after)
	{
		yield return routine;
		after();
	}
}
