// Stand-in for Photon PUN classic (PhotonNetwork): an in-process Photon with one client. Connecting, lobbies, rooms
// created here and property changes answer on the next frame, and PUN's callbacks (OnJoinedLobby, OnJoinedRoom ...) are
// called by name on every live MonoBehaviour that declares them. No other player ever joins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public enum ClientState
{
	Disconnected,
	ConnectingToNameServer,
	ConnectedToNameServer,
	Authenticating,
	Authenticated,
	ConnectingToMasterserver,
	ConnectedToMaster,
	JoinedLobby,
	Joining,
	ConnectingToGameserver,
	ConnectedToGameserver,
	Joined,
	Leaving,
	QueuedComingFromGameserver,
	Disconnecting,
	DisconnectingFromNameServer,
	DisconnectingFromMasterserver,
	DisconnectingFromGameserver,
}

public enum DisconnectCause
{
}

public enum PhotonTargets
{
	Others,
	AllBufferedViaServer,
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public static class PhotonNetwork
{
	static ClientState s_state = ClientState.Disconnected;
	static readonly List<Room> s_rooms = new List<Room>();
	static Room s_room;

	public static ClientState connectionStateDetailed { get { return s_state; } }
	public static bool connected { get { return s_state != ClientState.Disconnected && s_state != ClientState.ConnectingToMasterserver; } }
	public static bool connectedAndReady
	{
		get { return s_state == ClientState.ConnectedToMaster || s_state == ClientState.JoinedLobby || s_state == ClientState.Joined; }
	}
	public static bool insideLobby { get { return s_state == ClientState.JoinedLobby; } }
	public static bool inRoom { get { return s_state == ClientState.Joined; } }
	public static Room room { get { return inRoom ? s_room : null; } }
	public static PhotonPlayer player { get; } = new PhotonPlayer();
	public static PhotonPlayer masterClient { get { return inRoom ? player : null; } }
	public static bool isMasterClient { get { return inRoom; } }
	public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }
	public static PhotonPlayer[] playerList { get { return inRoom ? new[] { player } : new PhotonPlayer[0]; } }

	// Connecting joins the default lobby, as PUN's autoJoinLobby does.
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (s_state != ClientState.Disconnected) return false;
		s_state = ClientState.ConnectingToMasterserver;
		Host.Later(() =>
		{
			s_state = ClientState.ConnectedToMaster;
			Host.Broadcast("OnConnectedToPhoton");
			Host.Broadcast("OnConnectedToMaster");
			EnterLobby();
		});
		return true;
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (s_state != ClientState.ConnectedToMaster) return false;
		Host.Later(EnterLobby);
		return true;
	}

	public static bool LeaveLobby()
	{
		if (s_state != ClientState.JoinedLobby) return false;
		s_state = ClientState.ConnectedToMaster;
		Host.Later(() => Host.Broadcast("OnLeftLobby"));
		return true;
	}

	static void EnterLobby()
	{
		if (s_state != ClientState.ConnectedToMaster) return;
		s_state = ClientState.JoinedLobby;
		Host.Broadcast("OnJoinedLobby");
		Host.Broadcast("OnReceivedRoomListUpdate");
	}

	public static RoomInfo[] GetRoomList()
	{
		return s_rooms.Where(r => r.PlayerCount > 0).ToArray<RoomInfo>();
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (s_state != ClientState.JoinedLobby && s_state != ClientState.ConnectedToMaster) return false;
		ClientState before = s_state;
		s_state = ClientState.Joining;
		Host.Later(() =>
		{
			if (s_rooms.Any(r => r.Name == roomName))
			{
				s_state = before;
				Host.Broadcast("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
				return;
			}
			var created = new Room(roomName, roomOptions ?? new RoomOptions());
			s_rooms.Add(created);
			Enter(created);
			Host.Broadcast("OnCreatedRoom");
			Host.Broadcast("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (s_state != ClientState.JoinedLobby && s_state != ClientState.ConnectedToMaster) return false;
		ClientState before = s_state;
		s_state = ClientState.Joining;
		Host.Later(() =>
		{
			Room target = s_rooms.FirstOrDefault(r => r.Name == roomName && r.PlayerCount > 0);
			// This stub reports a closed or full room as a game that does not exist, whereas
			// Photon reports a closed or full game with its own error.
			if (target == null || !target.IsOpen || (target.MaxPlayers > 0 && target.PlayerCount >= target.MaxPlayers))
			{
				s_state = before;
				Host.Broadcast("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
				return;
			}
			Enter(target);
			Host.Broadcast("OnJoinedRoom");
		});
		return true;
	}

	static void Enter(Room target)
	{
		s_room = target;
		player.ID = target.NextActorNumber();
		target.Players.Add(player);
		s_state = ClientState.Joined;
	}

	// Leaving returns to the master server and the default lobby.
	public static bool LeaveRoom(bool becomeInactive = true)
	{
		// becomeInactive is ignored here, so the player always leaves for good; in PUN it lets the
		// player leave as inactive and rejoin while the room's player time-to-live allows.
		if (s_state != ClientState.Joined) return false;
		s_state = ClientState.Leaving;
		Host.Later(() =>
		{
			Exit();
			s_state = ClientState.ConnectedToMaster;
			Host.Broadcast("OnLeftRoom");
			EnterLobby();
		});
		return true;
	}

	static void Exit()
	{
		if (s_room == null) return;
		s_room.Players.Remove(player);
		if (s_room.PlayerCount == 0) s_rooms.Remove(s_room);
		s_room = null;
		player.ID = -1;
	}

	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		// Always returns false and removes no one in this stub; in PUN the master client can send
		// the request and gets true when it was sent.
		return false;
	}

	public static void Disconnect()
	{
		if (s_state == ClientState.Disconnected) return;
		bool wasInRoom = s_state == ClientState.Joined || s_state == ClientState.Leaving;
		s_state = ClientState.Disconnecting;
		Host.Later(() =>
		{
			Exit();
			s_state = ClientState.Disconnected;
			if (wasInRoom) Host.Broadcast("OnLeftRoom");
			Host.Broadcast("OnDisconnectedFromPhoton");
		});
	}
}

// Delivers RPCs to the [PunRPC] methods of a view's GameObject.
internal static class PhotonHandler
{
	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Calls the [PunRPC] methods of that name on the components of one GameObject.
	internal static void SendRpc(GameObject target, string methodName, object[] args)
	{
		if (target == null) return;
		foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
		{
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] callArgs = args ?? new object[0];
					if (ps.Length == callArgs.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
						callArgs = callArgs.Concat(new object[] { new PhotonMessageInfo() }).ToArray();
					if (ps.Length == callArgs.Length) Invoke(mb, m, callArgs);
				}
		}
	}

	static void Invoke(MonoBehaviour target, MethodInfo method, object[] args)
	{
		try
		{
			method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException ?? e);
		}
	}
}
