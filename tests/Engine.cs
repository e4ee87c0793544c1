using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test on an empty engine: no objects, time at zero, a fresh data folder, frames back to back.</summary>
static class Engine
{
	public static void Reset()
	{
		Host.Reset();
		Host.frameRate = 0;
		Host.log = null;
		string dir = Path.Combine(Path.GetTempPath(), "lambda-tests", Path.GetRandomFileName());
		Host.persistentDataPath = dir;
	}
}
