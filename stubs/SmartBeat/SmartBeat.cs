// Stand-in for the SmartBeat crash/log SDK (SmartBeat.SmartBeat): accepts the calls and logs them.
using UnityEngine;

namespace SmartBeat
{
	public static class SmartBeat
	{
		public static void HandleLog(string logString, string stackTrace, LogType type)
		{
			Debug.Log("[SmartBeat] " + type + ": " + logString);
		}
	}
}
