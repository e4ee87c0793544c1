using System;
using System.Collections;
using System.IO;
using GameServer;
using Lambda;
using Lambda.Net;
using UnityEngine;

/// <summary>
/// A fresh engine and the game server stand-in on 127.0.0.1, whose player is known to this device and past the
/// prologue (tutorial MAIN 600), as a returning player starts the game.
/// </summary>
public abstract class GameFixture : IDisposable
{
	protected readonly Server server;

	protected GameFixture()
	{
		Engine.Reset();
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "masterfiles"))) dir = Path.GetDirectoryName(dir);
		server = new Server(Path.Combine(dir, "masterfiles"));
		server.Start();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", server.BaseUrl);
		// Forget the hosts an earlier test's server gave.
		NetEnv.instance.registsHosts(new GetURLMessage());
		server.Player.UUID = "job-test-uuid";
		server.Player.UID = 100000001;
		server.Player.Tutorial["MAIN"] = 600;
		PlayerPrefs.SetString("UUID", server.Player.UUID);
	}

	public virtual void Dispose()
	{
		APIManager.instance.clear();
		APIManager.instance.disconnect();
		server.Dispose();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", null);
	}

	/// <summary>Runs a request's coroutine on the API manager until it ends.</summary>
	protected static bool Run(IEnumerator routine, int maxFrames = 100000)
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
