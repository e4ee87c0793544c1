// Stand-in for Photon PUN classic: RoomInfo, Room, RoomOptions and PhotonPlayer of the in-process PhotonNetwork.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomOptions
{
	public Hashtable CustomRoomProperties { get; set; }
	public string[] CustomRoomPropertiesForLobby { get; set; }
	public byte MaxPlayers { get; set; }
}

public class RoomInfo
{
	protected bool m_isOpen = true;

	internal RoomInfo(string name, RoomOptions options)
	{
		Name = name;
		MaxPlayers = options.MaxPlayers;
		// All custom properties are copied and CustomRoomPropertiesForLobby is ignored, so rooms
		// from GetRoomList show every property; in PUN a room listed in the lobby carries only the
		// properties named there.
		if (options.CustomRoomProperties != null)
			foreach (KeyValuePair<object, object> p in options.CustomRoomProperties) CustomProperties[p.Key] = p.Value;
	}

	internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
	internal byte MaxPlayers { get; }

	public string Name { get; }
	public Hashtable CustomProperties { get; } = new Hashtable();
	public bool IsOpen { get { return m_isOpen; } }
	public int PlayerCount { get { return Players.Count; } }
}

public class Room : RoomInfo
{
	int m_lastActor;

	internal Room(string name, RoomOptions options) : base(name, options) { }

	internal int NextActorNumber() { return ++m_lastActor; }

	public new bool IsOpen
	{
		get { return m_isOpen; }
		set { m_isOpen = value; }
	}

	// Keys set to null are removed; the change is reported by OnPhotonCustomRoomPropertiesChanged on the next frame.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		var changed = new Hashtable();
		foreach (KeyValuePair<object, object> p in propertiesToSet)
		{
			changed[p.Key] = p.Value;
			if (p.Value == null) CustomProperties.Remove(p.Key);
			else CustomProperties[p.Key] = p.Value;
		}
		UnityEngine.Host.Later(() =>
		{
			if (PhotonNetwork.room == this) UnityEngine.Host.Broadcast("OnPhotonCustomRoomPropertiesChanged", changed);
		});
	}
}

public class PhotonPlayer
{
	internal PhotonPlayer() { }

	public int ID { get; internal set; } = -1;
	public string NickName { get; set; } = string.Empty;
	public Hashtable CustomProperties { get; } = new Hashtable();
	public bool IsMasterClient { get { return PhotonNetwork.masterClient == this; } }

	// In a room the change is reported by OnPhotonPlayerPropertiesChanged on the next frame.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		var changed = new Hashtable();
		foreach (KeyValuePair<object, object> p in propertiesToSet)
		{
			changed[p.Key] = p.Value;
			if (p.Value == null) CustomProperties.Remove(p.Key);
			else CustomProperties[p.Key] = p.Value;
		}
		if (!PhotonNetwork.inRoom) return;
		UnityEngine.Host.Later(() =>
		{
			if (PhotonNetwork.inRoom) UnityEngine.Host.Broadcast("OnPhotonPlayerPropertiesChanged", new object[] { this, changed });
		});
	}
}
