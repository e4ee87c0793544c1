// Stand-in for Monobit's MRS client (the native mrs_* library behind the Mrs base class): WebSocket connections are made
// with websocket-sharp. Connection handles are ids; events from websocket-sharp's threads are queued and the callbacks
// fire from mrs_update() on the caller's thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using WebSocketSharp;

public delegate void MrsConnectCallback(IntPtr connection, IntPtr connection_data);

public delegate void MrsDisconnectCallback(IntPtr connection, IntPtr connection_data);

public delegate void MrsErrorCallback(IntPtr connection, IntPtr connection_data, MrsConnectionError status);

public delegate void MrsReadRecordCallback(IntPtr connection, IntPtr connection_data, uint seqnum, ushort options, ushort payload_type, IntPtr payload, uint payload_len);

public enum MrsConnectionError
{
	MRS_ERROR_CONNECT_TIMEOUT,
	MRS_ERROR_UNKNOWN_CONNECT_ERROR,
	MRS_ERROR_UNKNOWN_RECEIVE_ERROR,
	MRS_ERROR_UNKNOWN_SEND_ERROR,
}

public enum MrsConnectionMode
{
	MRS_CONNECTION_MODE_DEFAULT,
}

public enum MrsPayloadType
{
	MRS_PAYLOAD_TYPE_BINARY,
	MRS_PAYLOAD_TYPE_TEXT,
}

public class Mrs : MonoBehaviour
{
	public const string MRS_VERSION_KEY = "MRS_VERSION";
	const uint Version = 0x00010000;

	enum EventKind { Connect, Record, Error, Disconnect }

	struct Event
	{
		public EventKind Kind;
		public byte[] Data;
		public bool IsText;
		public MrsConnectionError Error;
	}

	sealed class Connection
	{
		public IntPtr Handle;
		public WebSocket Socket;
		public DateTime Deadline;
		public volatile bool Opened;
		public volatile bool Failed;
		public bool Connected;
		public bool Ended;
		public uint Seqnum;
		public MrsConnectCallback OnConnect;
		public MrsDisconnectCallback OnDisconnect;
		public MrsErrorCallback OnError;
		public MrsReadRecordCallback OnReadRecord;
		public readonly ConcurrentQueue<Event> Events = new ConcurrentQueue<Event>();
	}

	static readonly Dictionary<IntPtr, Connection> s_connections = new Dictionary<IntPtr, Connection>();
	static readonly Dictionary<MrsConnectionError, IntPtr> s_errorStrings = new Dictionary<MrsConnectionError, IntPtr>();
	static int s_lastHandle;

	public static bool mrs_initialize() { return true; }

	public static void mrs_finalize()
	{
		foreach (IntPtr handle in new List<IntPtr>(s_connections.Keys)) mrs_close(handle);
	}

	public static uint mrs_get_version(string key) { return Version; }

	public static uint mrs_connection_get_remote_version(IntPtr connection, string key)
	{
		return s_connections.ContainsKey(connection) ? Version : 0;
	}

	// A host that already holds a scheme (ws://127.0.0.1:1234/ws) is used as given; a host:port form keeps its own port.
	// A loopback host, which no certificate is issued for, is reached over plain ws.
	public static IntPtr mrs_connect_wss(string addr, int port, string path, int timeout_msec)
	{
		string url = addr;
		if (!addr.Contains("://"))
		{
			string host = addr.Split(':')[0];
			bool loopback = host == "localhost" || host == "127.0.0.1";
			url = (loopback ? "ws://" : "wss://") + (addr.Contains(":") ? addr : addr + ":" + port) + path;
		}

		var c = new Connection
		{
			Handle = new IntPtr(++s_lastHandle),
			Deadline = DateTime.UtcNow.AddMilliseconds(timeout_msec > 0 ? timeout_msec : 30000),
		};
		s_connections[c.Handle] = c;
		try
		{
			c.Socket = new WebSocket(url);
		}
		catch (Exception e)
		{
			Debug.LogError("[MRS] " + url + ": " + e.Message);
			c.Events.Enqueue(new Event { Kind = EventKind.Error, Error = MrsConnectionError.MRS_ERROR_UNKNOWN_CONNECT_ERROR });
			c.Events.Enqueue(new Event { Kind = EventKind.Disconnect });
			return c.Handle;
		}
		c.Socket.OnOpen += (sender, e) =>
		{
			c.Opened = true;
			c.Events.Enqueue(new Event { Kind = EventKind.Connect });
		};
		c.Socket.OnMessage += (sender, e) =>
		{
			c.Events.Enqueue(new Event { Kind = EventKind.Record, Data = e.RawData, IsText = e.IsText });
		};
		c.Socket.Log.Output = (data, file) => Debug.Log("[MRS] " + data.Message);
		c.Socket.OnError += (sender, e) =>
		{
			c.Failed = true;
			MrsConnectionError error = c.Opened ? MrsConnectionError.MRS_ERROR_UNKNOWN_RECEIVE_ERROR : MrsConnectionError.MRS_ERROR_UNKNOWN_CONNECT_ERROR;
			c.Events.Enqueue(new Event { Kind = EventKind.Error, Error = error });
		};
		c.Socket.OnClose += (sender, e) =>
		{
			if (!c.Opened && !c.Failed) c.Events.Enqueue(new Event { Kind = EventKind.Error, Error = MrsConnectionError.MRS_ERROR_UNKNOWN_CONNECT_ERROR });
			c.Opened = false;
			c.Events.Enqueue(new Event { Kind = EventKind.Disconnect });
		};
		// websocket-sharp's ConnectAsync/CloseAsync use Delegate.BeginInvoke, which .NET does not support.
		Task.Run(() => c.Socket.Connect());
		return c.Handle;
	}

	public static void mrs_connection_set_readbuf_max_size(IntPtr connection, int value) { }

	public static bool mrs_connection_is_connected(IntPtr connection)
	{
		return s_connections.TryGetValue(connection, out Connection c) && c.Connected;
	}

	public static void mrs_set_connect_callback(IntPtr connection, MrsConnectCallback callback)
	{
		if (s_connections.TryGetValue(connection, out Connection c)) c.OnConnect = callback;
	}

	public static void mrs_set_disconnect_callback(IntPtr connection, MrsDisconnectCallback callback)
	{
		if (s_connections.TryGetValue(connection, out Connection c)) c.OnDisconnect = callback;
	}

	public static void mrs_set_error_callback(IntPtr connection, MrsErrorCallback callback)
	{
		if (s_connections.TryGetValue(connection, out Connection c)) c.OnError = callback;
	}

	public static void mrs_set_read_record_callback(IntPtr connection, MrsReadRecordCallback callback)
	{
		if (s_connections.TryGetValue(connection, out Connection c)) c.OnReadRecord = callback;
	}

	// Closing drops the connection; no callback follows.
	public static void mrs_close(IntPtr connection)
	{
		if (!s_connections.TryGetValue(connection, out Connection c)) return;
		s_connections.Remove(connection);
		c.Connected = false;
		c.Ended = true;
		if (c.Socket != null) CloseQuietly(c.Socket);
	}

	static void CloseQuietly(WebSocket socket)
	{
		Task.Run(() =>
		{
			if (socket.ReadyState != WebSocketState.Closed) socket.Close();
		});
	}

	public static bool mrs_write_record(IntPtr connection, ushort options, ushort payload_type, byte[] payload, uint payload_len)
	{
		if (!s_connections.TryGetValue(connection, out Connection c) || !c.Connected || !c.Opened) return false;
		try
		{
			if (payload_type == (ushort)MrsPayloadType.MRS_PAYLOAD_TYPE_TEXT)
			{
				c.Socket.Send(Encoding.UTF8.GetString(payload, 0, (int)payload_len));
			}
			else
			{
				var data = new byte[payload_len];
				Array.Copy(payload, data, payload_len);
				c.Socket.Send(data);
			}
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("[MRS] send failed: " + e.Message);
			c.Events.Enqueue(new Event { Kind = EventKind.Error, Error = MrsConnectionError.MRS_ERROR_UNKNOWN_SEND_ERROR });
			return false;
		}
	}

	public static void mrs_update()
	{
		foreach (Connection c in new List<Connection>(s_connections.Values))
		{
			if (!c.Connected && !c.Ended && DateTime.UtcNow > c.Deadline && c.Events.IsEmpty)
			{
				c.Events.Enqueue(new Event { Kind = EventKind.Error, Error = MrsConnectionError.MRS_ERROR_CONNECT_TIMEOUT });
				c.Events.Enqueue(new Event { Kind = EventKind.Disconnect });
				if (c.Socket != null) CloseQuietly(c.Socket);
			}
			while (!c.Ended && s_connections.ContainsKey(c.Handle) && c.Events.TryDequeue(out Event e)) Deliver(c, e);
		}
	}

	public static void mrs_update_keep_alive() { }

	static void Deliver(Connection c, Event e)
	{
		switch (e.Kind)
		{
			case EventKind.Connect:
				c.Connected = true;
				c.OnConnect?.Invoke(c.Handle, IntPtr.Zero);
				break;
			case EventKind.Error:
				c.OnError?.Invoke(c.Handle, IntPtr.Zero, e.Error);
				break;
			case EventKind.Disconnect:
				c.Connected = false;
				c.Ended = true;
				c.OnDisconnect?.Invoke(c.Handle, IntPtr.Zero);
				break;
			case EventKind.Record:
				if (!c.Connected) break;
				ushort type = (ushort)(e.IsText ? MrsPayloadType.MRS_PAYLOAD_TYPE_TEXT : MrsPayloadType.MRS_PAYLOAD_TYPE_BINARY);
				IntPtr payload = Marshal.AllocHGlobal(Math.Max(1, e.Data.Length));
				try
				{
					Marshal.Copy(e.Data, 0, payload, e.Data.Length);
					c.OnReadRecord?.Invoke(c.Handle, IntPtr.Zero, ++c.Seqnum, 0, type, payload, (uint)e.Data.Length);
				}
				finally
				{
					Marshal.FreeHGlobal(payload);
				}
				break;
		}
	}

	public static IntPtr mrs_get_connection_error_string(MrsConnectionError error)
	{
		if (!s_errorStrings.TryGetValue(error, out IntPtr text))
		{
			text = Marshal.StringToHGlobalAnsi(error.ToString().Substring("MRS_ERROR_".Length).ToLowerInvariant());
			s_errorStrings[error] = text;
		}
		return text;
	}

	public static string ToString(IntPtr str)
	{
		return str == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(str);
	}

	public static byte[] ToBytes(IntPtr data, uint data_len)
	{
		var bytes = new byte[data_len];
		if (data_len > 0) Marshal.Copy(data, bytes, 0, (int)data_len);
		return bytes;
	}

	public static void MRS_LOG_DEBUG(string format, params object[] args)
	{
		Debug.Log("[MRS] " + string.Format(format, args));
	}

	public static void MRS_LOG_ERR(string format, params object[] args)
	{
		Debug.LogError("[MRS] " + string.Format(format, args));
	}
}
