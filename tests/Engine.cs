using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test as a new process would start the game: an empty engine (no objects, time at zero, a fresh data
/// folder, frames back to back) and none of the game's singletons (static fields holding an instance of their class) or
/// the services handed to them (static fields of an interface type, such as the store's controller).
/// </summary>
static class Engine
{
	public static void Reset()
	{
		foreach (Type type in typeof(Lambda.GameManager).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if ((field.FieldType == type || field.FieldType.IsInterface) && !field.IsInitOnly && !field.IsLiteral && !type.ContainsGenericParameters) field.SetValue(null, null);
		Host.Reset();
		// Photon's one client, connected or not, lives as long as the process: each test is a new one.
		const BindingFlags photon = BindingFlags.Static | BindingFlags.NonPublic;
		typeof(PhotonNetwork).GetField("s_state", photon).SetValue(null, ClientState.Disconnected);
		((System.Collections.IList)typeof(PhotonNetwork).GetField("s_rooms", photon).GetValue(null)).Clear();
		Host.frameRate = 0;
		Host.log = null;
		string dir = Path.Combine(Path.GetTempPath(), "lambda-tests", Path.GetRandomFileName());
		Host.persistentDataPath = dir;
	}
}
