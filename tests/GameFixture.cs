using System;
using System.Collections;
using System.IO;
using Lambda;
using Lambda.Net;
using UnityEngine;

/// <summary>
/// For the job tests: a fresh engine, the game server stand-in on 127.0.0.1 with a known player whose prologue is done
/// (PlayerPrefs hold its UUID), and Run to drive one of the game's coroutines to its end.
/// </summary>
public class GameFixture : IDisposable
{
	protected readonly GameServer.Server server;

	public GameFixture()
	{
		Engine.Reset();
		Host.frameRate = 0;
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "masterfiles"))) dir = Path.GetDirectoryName(dir);
		server = new GameServer.Server(Path.Combine(dir, "masterfiles"));
		server.Start();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", server.BaseUrl);
		NetEnv.instance.registsHosts(new GetURLMessage());
		server.Player.UUID = "job-test-uuid";
		server.Player.UID = 100000001;
		server.Player.Tutorial["MAIN"] = (int)TUTORIAL_MAIN_STEP.pvp_tutorial_finished;
		PlayerPrefs.SetString("UUID", "job-test-uuid");
	}

	public void Dispose()
	{
		APIManager.instance.clear();
		APIManager.instance.disconnect();
		// The game stops first, so that no request of its own (map tiles ...) reaches the server while it stops.
		Host.Reset();
		System.Threading.Thread.Sleep(100);
		server.Dispose();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", null);
	}

	/// <summary>Runs the routine on the API manager until it ends (false if it has not ended within 200000 frames).</summary>
	protected static bool Run(IEnumerator routine)
	{
		bool done = false;
		APIManager.instance.StartCoroutine(Then(routine, () => done = true));
		return Host.RunUntil(() => done, 200000);
	}

	static IEnumerator Then(IEnumerator routine, Action after)
	{
		yield return routine;
		after();
	}
}
