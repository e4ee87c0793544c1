// Stand-in for the Repro analytics/push SDK (class Repro): accepts the calls and logs them.
using UnityEngine;

public static class Repro
{
	public static void Setup(string token) { Debug.Log("[Repro] Setup"); }
	public static void StartRecording() { Debug.Log("[Repro] StartRecording"); }
	public static void SetUserID(string id) { Debug.Log("[Repro] SetUserID " + id); }
	public static void Track(string name) { Debug.Log("[Repro] Track " + name); }
	public static void EnablePushNotification() { Debug.Log("[Repro] EnablePushNotification"); }
	public static void SetPushRegistrationID(string id) { Debug.Log("[Repro] SetPushRegistrationID " + id); }
}
