/*
 * Drives the game's network layer end to end against a local Server, which serves master data from
 * the masterfiles folder and records every request it receives. The constructor gives each test a
 * fresh engine, server and set of game singletons, reached through LAMBDA_SERVER_URL. Dispose
 * tears the client connection down before the server goes away. Tests wait on Run or Host.RunUntil
 * returning true, then read server.Received in arrival order.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;
using Xunit;
using static GameFixture;

/// <summary>The game's requests and its start-up sequence against the game server stand-in on 127.0.0.1.</summary>
public class NetworkTests : IDisposable
{
	readonly Server server;

	/// <summary>
	/// Engine.Reset comes first so nothing from an earlier test's scene survives. The server's
	/// BaseUrl is published only after Start, and the game singletons are created after that.
	/// </summary>
	public NetworkTests()
	{
		Engine.Reset();
		Host.frameRate = 200;
		server = new Server(MasterDir());
		server.Start();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", server.BaseUrl);
		// Forget the hosts an earlier test's server gave.
		NetEnv.instance.registsHosts(new GetURLMessage());
		GameController.Initialize();
		IAPManager.createIAPManager();
		GameManager.getInstance.initGame();
	}

	/// <summary>
	/// Queued requests are cleared and the socket is closed before the server is disposed.
	/// Unsetting the variable keeps a later test from reaching this server's address.
	/// </summary>
	public void Dispose()
	{
		APIManager.instance.clear();
		APIManager.instance.disconnect();
		server.Dispose();
		Environment.SetEnvironmentVariable("LAMBDA_SERVER_URL", null);
	}

	[Fact]
	public void NewUserStartUpCreatesTheAccountAndLoadsMasterAndUserData()
	{
		server.Player.Name = "Hideyoshi";

		Assert.True(Run(InitialAPIs.call(true, true)));
		// Start-up finishes asynchronously, so the test waits until IAP is initialised and exactly
		// 16 requests have arrived, which is the length of the list asserted below.
		Assert.True(Host.RunUntil(() => IAPManager.getInstance.isInitialized() && server.Received.Count == 16, 100000));

		// This is the exact order in which the server received the requests, CreateUser and Login
		// first.
		Assert.Equal(new[] { "GetURL", "CreateUser", "Login", "UpdateMaster", "GetTutorialStatus", "GetGameOption", "GetUserData",
			"GetUserEquipmentList", "GetUserHeroList", "GetUserItemList", "GetUserHeroSoulList", "GetFacilityData", "GetDeck", "GetHeroSummary",
			"GetShopItem", "GetCurrentPurchaseTransaction" },
			server.Received.Select(r => r.Kind));
		// The client keeps the UUID the server assigned to the player.
		Assert.Equal(server.Player.UUID, UserInfo.GetUUID());
		Assert.False(string.IsNullOrEmpty(GameManager.getInstance.master.Version));
		Assert.NotEmpty(GameManager.getInstance.master.dicItemInfo);
		Assert.Equal("Hideyoshi", GameManager.getInstance.user.userInfo.userName);
	}

	[Fact]
	public void RequestGoesOutInTheEnvelopeAndTheReplyFillsTheUserData()
	{
		// GetURL runs first and becomes Received[0], which makes SetTutorialStatus index 1 below.
		Assert.True(Run(APICall.GetURL(null)));

		Assert.True(Run(APICall.SetTutorialStatus(null, TUTORIAL.MAIN, 300)));
		// Resetting the local status to 0 means the 300 asserted at the end can only come from the
		// GetTutorialStatus reply.
		GameManager.getInstance.user.setTutorialStatus(TUTORIAL.MAIN, 0);
		Assert.True(Run(APICall.GetTutorialStatus(null)));

		Received sent = server.Received[1];
		Assert.Equal("SetTutorialStatus", sent.Kind);
		// IDs are C followed by digits, and two consecutive requests never share one.
		Assert.Matches("^C[0-9]+$", sent.ID);
		// The body is the payload alone, with the tutorial enum written by name.
		Assert.Equal("{\"TutorialID\":\"MAIN\",\"Status\":300}", sent.Body);
		Assert.NotEqual(sent.ID, server.Received[2].ID);
		Assert.Equal(300, GameManager.getInstance.user.TutorialStatus(TUTORIAL.MAIN));
	}

	[Fact]
	public void ReplyWithAnErrorCodeComesBackAsThatError()
	{
		Assert.True(Run(APICall.GetURL(null)));
		// The next GetDeck reply carries error code 9. The callback still runs and sees that code
		// in errorCode.
		server.FailNext("GetDeck", "9");
		APIResult result = null;

		Assert.True(Run(APICall.GetDeck(r => result = r)));

		Assert.Equal("9", result.errorCode);
	}

	[Fact]
	public void MyPageListsSentTogetherBeyondTheConcurrencyLimitAllComplete()
	{
		// The server and PlayerPrefs share one UUID, so start-up uses an account the server
		// already knows.
		server.Player.UUID = "known-uuid";
		PlayerPrefs.SetString("UUID", "known-uuid");
		Assert.True(Run(InitialAPIs.call(false)));
		// This is the baseline count, so only the seven list requests are counted below.
		int sent = server.Received.Count;
		int loading = 0;
		int errors = 0;
		// Every callback decrements loading, error or not, so zero means all seven have reported.
		UnityEngine.Events.UnityAction<APIResult> done = r => { loading--; if (r.isError) errors++; };

		// All seven coroutines start in the same frame, none waiting for another.
		foreach (IEnumerator call in new[] { APICall.GetUserEquipmentList(done), APICall.GetUserHeroList(done), APICall.GetUserItemList(done),
			APICall.GetUserHeroSoulList(done), APICall.GetFacilityData(done), APICall.GetDeck(done), APICall.GetHeroSummary(done) })
		{
			loading++;
			APIManager.instance.StartCoroutine(call);
		}

		Assert.True(Host.RunUntil(() => loading == 0, 2000));
		Assert.Equal(0, errors);
		// Each request reached the server exactly once.
		Assert.Equal(sent + 7, server.Received.Count);
	}

	[Fact]
	public void ClosedSocketFailsThePendingRequest()
	{
		// These first calls leave the socket open before the server goes away.
		Assert.True(Run(APICall.GetURL(null)));
		Assert.True(Run(APICall.GetDeck(null)));
		APIResult result = null;

		// GetUserData is left pending while the server stops and closes the socket under it.
		APIManager.instance.StartCoroutine(APICall.GetUserData(r => result = r));
		server.Stop();
		// This blocks the test thread itself, not frames, until the client sees the disconnect or
		// five seconds pass.
		SpinWait.SpinUntil(() => !APIManager.instance.wsclient.connected, 5000);

		Assert.True(Host.RunUntil(() => result != null, 2000));
		// The pending callback is completed with error code 1 rather than left waiting.
		Assert.Equal("1", result.errorCode);
	}

	[Fact]
	public void LoadingOverlayStaysUntilEachShowIsClosed()
	{
		new GameObject("DialogManager", typeof(DialogManager));
		// Callers close more often than they show; a surplus close must not hold a later overlay open.
		APIManager.instance.CloseLoading();
		APIManager.instance.ShowLoading();
		APIManager.instance.ShowLoading();
		APIManager.instance.CloseLoading();
		// The opening close has nothing to close. Show, show, close then leaves one show open, so
		// exactly one DialogLoading must remain.
		Host.Run(10);

		Assert.Single(UnityEngine.Object.FindObjectsOfType<DialogLoading>());
		APIManager.instance.CloseLoading();
		// The final close lets the overlay go within 400 frames.
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<DialogLoading>().Length == 0, 400));
	}

	/// <summary>
	/// Walks up from the test binary folder to the first ancestor holding masterfiles. If there is
	/// none, GetDirectoryName eventually returns null and Path.Combine throws.
	/// </summary>
	static string MasterDir()
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "masterfiles")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return Path.Combine(dir, "masterfiles");
	}
}
