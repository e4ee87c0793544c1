/*
 * Holds one WebSocket connection to the game server through websocket-sharp, as a plain singleton
 * created on first access. Open builds the URI and Origin, attaches event handlers and connects on
 * a thread-pool thread. The websocket-sharp events then update the open and error flags and feed
 * text or binary messages into Receive. Receive runs WebSocketServerMessageProc and routes the
 * result to AppManager dialogs or APIManager. The connect thread and the event handlers share
 * state under one lock, and checkConnection pings after silence and reports when the link should
 * count as lost.
 */
using System;

using UnityEngine;
using WebSocketSharp;

namespace Lambda.Net
{
	public class WebSocketAPIClient
	{
		/// <summary>
		/// Guards the flags and handler shared by the connect thread and the websocket-sharp event
		/// threads. Receive takes it again from inside webSocket_OnMessage, which works because C#
		/// locks are reentrant on the same thread.
		/// </summary>
		private readonly object locker = new object();

		//--------------------------------------------------------------------------
		#region 単一インスタンスパターンのコード

		private WebSocketAPIClient()
		{
			m_webSocket = null;
			m_bOpenConnection = false;
			m_bOccuredError = false;
			m_ServerMessageProc = new WebSocketServerMessageProc();
			m_lastRecievedTime = Util.UnixNow;
			m_pingedTimes = 0;
			m_pingSendTime = 0;
		}

		private static WebSocketAPIClient _instance;

		public long PingSendTime
		{
			get
			{
				return m_pingSendTime;
			}
			set
			{
				m_pingSendTime = value;
			}
		}

		/// <summary>
		/// Created on first access; the constructor only sets fields, so no connection exists until
		/// Open is called.
		/// </summary>
		public static WebSocketAPIClient getInstance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new WebSocketAPIClient();
				}
				return _instance;
			}
		}
		#endregion

		//--------------------------------------------------------------------------
		#region メンバ変数の定義
		private WebSocketSharp.WebSocket m_webSocket;
		private WebSocketServerMessageProc m_ServerMessageProc;
		private bool m_bOpenConnection;
		private bool m_bOccuredError;
		private long m_lastRecievedTime;
		private int m_pingedTimes;
		private long m_pingSendTime;
		#endregion

		//--------------------------------------------------------------------------

		public bool waitForOpen
		{
			get
			{
				// Also true before Open is ever called, because it only checks that the link is
				// not up and no error is set.
				return !connected && !occuredError;
			}
		}

		public bool connected
		{
			get
			{
				// Close nulls m_webSocket, so this turns false at once, even before
				// webSocket_OnClose clears m_bOpenConnection.
				return m_webSocket != null && m_bOpenConnection;
			}
		}

		public bool occuredError
		{
			get
			{
				return m_bOccuredError;
			}
		}

		private const int TIME_CHECK_INTERVAL = 30;

		private const int DISCONNECT_PING_TIME = 3;

		/// <summary>
		/// Uses the same silence rule as the native client. With no messages, pings go out once the
		/// last receive is older than 30, 60 and 90, and past 120 the counters reset and false is
		/// returned. webSocket_OnMessage resets m_pingedTimes.
		/// </summary>
		public bool checkConnection()
		{
			long now = Util.DTtoUT(DateTime.Now);

			if (m_lastRecievedTime < now - (m_pingedTimes + 1) * TIME_CHECK_INTERVAL)
			{
				if (m_pingedTimes >= DISCONNECT_PING_TIME)
				{
					m_lastRecievedTime = now;
					m_pingedTimes = 0;
					return false;
				}

				APIManager.instance.Ping();
				m_pingedTimes++;
			}

			return true;
		}

		//--------------------------------------------------------------------------
		// パブリック メソッド

		/// <summary>
		/// WebSocket に接続するメソッド
		/// 非同期で接続を試みます。
		/// </summary>
		/// <param name="domain">デフォルト有り</param>
		/// <returns>インスタンス生成に成功した場合は true、失敗した場合は false</returns>
		public bool Open(string domain = "")
		{
			if (string.IsNullOrEmpty(domain))
			{
				domain = NetEnv.instance.WSURLBase;
			}

			if (string.IsNullOrEmpty(domain))
			{
				return false;
			}

			string serverURI = string.Empty;
			string requestOrigin = string.Empty;

			if (domain.StartsWith("ws://") || domain.StartsWith("wss://"))
			{
				serverURI = "" + domain;
				requestOrigin = string.Format("https://{0}", domain.Replace("//", "/").Split('/')[1]);
			}
			else
			{
				serverURI = string.Format("wss://{0}/ws", domain);
				requestOrigin = string.Format("https://{0}", domain);
			}

			m_webSocket = new WebSocketSharp.WebSocket(serverURI);
			m_webSocket.Origin = requestOrigin;
			m_webSocket.WaitTime = TimeSpan.FromSeconds(5);
			// Handlers are attached before connecting so no event from the attempt is missed.
			m_webSocket.OnOpen += new EventHandler(webSocket_OnOpen);
			m_webSocket.OnClose += new EventHandler<WebSocketSharp.CloseEventArgs>(webSocket_OnClose);
			m_webSocket.OnMessage += new EventHandler<WebSocketSharp.MessageEventArgs>(webSocket_OnMessage);
			m_webSocket.OnError += new EventHandler<WebSocketSharp.ErrorEventArgs>(webSocket_OnError);
			m_bOccuredError = false;
			// Returns true right away: the result of the connection comes later through OnOpen,
			// OnError or OnClose. The connect runs on a worker thread, as ConnectAsync would
			// (websocket-sharp's ConnectAsync uses delegate BeginInvoke, which .NET does not have).
			// websocket-sharp hands a message that arrives before Connect has returned to BeginInvoke
			// too, so the socket counts as open, and is sent on, only once Connect has returned.
			WebSocketSharp.WebSocket webSocket = m_webSocket;
			System.Threading.ThreadPool.QueueUserWorkItem(_ =>
			{
				webSocket.Connect();
				lock (locker)
				{
					// If Close or another Open replaced m_webSocket while Connect ran, this older
					// socket is not marked open; a failed connect leaves the flag false.
					if (m_webSocket == webSocket && webSocket.ReadyState == WebSocketSharp.WebSocketState.Open)
					{
						m_bOpenConnection = true;
					}
				}
			});
			return true;
		}

		/// <summary>
		/// WebSocket との接続を切断するメソッド
		/// </summary>
		/// <returns>切断に成功した場合は true、失敗した場合は false</returns>
		public bool Close()
		{
			// WebSocket との接続が確立していない場合
			if (m_webSocket == null)
			{
				// With no socket there is nothing to close; the flag is still cleared, and false
				// tells the caller.
				m_bOpenConnection = false;
				return false;
			}

			// m_bOpenConnection is left for webSocket_OnClose to clear. Clearing the error flag
			// makes waitForOpen read true again.
			m_webSocket.Close();
			m_webSocket = null;
			m_bOccuredError = false;

			return true;
		}

		/// <summary>
		/// WebSocket 経由でサーバへデータを送信するメソッド
		/// </summary>
		/// <param name="message"></param>
		public void Send(string message)
		{
			// WebSocket との接続が確立していない場合
			if (m_webSocket == null || !m_bOpenConnection)
			{
				// Sends made before the connect thread marks the socket open, or after it closes,
				// are dropped.
				return;
			}

			//Ping記録
			if (message.IndexOf(string.Format("\"Kind\":\"{0}\"", APIConst.API.Ping.ToString())) > 0)
			{
				PingSendTime = Util.UnixNow;
			}

			// 送信データを Encode する
			byte[] data = System.Text.Encoding.UTF8.GetBytes(message);

			// データを送信する
			m_webSocket.Send(data);
		}

		/// <summary>
		/// サーバーにメッセージを返信するためのメソッド
		///     他のクライアントにもメッセージを送信する場合には、返信である旨を明記する
		///     他のクライアントにメッセージを送信する場合には、APCommunicationServiceで送信処理を記述する
		/// </summary>
		/// <param name="kind">メッセージ種別</param>
		/// <param name="id">サーバ上でメッセージを管理するためのID</param>
		/// <param name="body">メッセージの中身</param>
		public void SendReply(APIConst.API kind, string id = "", string body = "")
		{
			// Envelope holding the kind name, ID and body, serialized with JsonUtility.
			SendMessage communicationSendMessage = new SendMessage();
			communicationSendMessage.Kind = kind.ToString();
			communicationSendMessage.ID = id;
			communicationSendMessage.Body = body;
			string message = JsonUtility.ToJson(communicationSendMessage);
			Send(message);
		}

		/// <summary>
		/// メッセージ受信処理
		/// </summary>
		/// <param name="responseMessage"></param>
		private void Receive(string responseMessage)
		{
			lock (locker)
			{
				// Routes replies the same way as the native client, but passes this client to the
				// handler as the sender. A required update or maintenance ends handling before
				// APIManager sees the reply, an optional update only shows a dialog and goes on,
				// and a switched user also ends handling.
				RcvMessage reply = JsonUtility.FromJson<RcvMessage>(responseMessage);

				//各ハンドラに処理を任せる
				APIResult returnValue = null;
				if (m_ServerMessageProc != null)
				{
					returnValue = m_ServerMessageProc.Process(this, reply);
				}

				//エラー処理
				if (returnValue == null)
				{
					// A closed link has no handler, so replies then become NotFound results.
					returnValue = new APIResult("NotFound");
				}

				//バージョンアップを促すダイアログを表示(レスポンス処理と並行しても問題ない。)
				if (returnValue.needUpdate)
				{
					AppManager.getInstance.showVersionUp(returnValue.upVersion, returnValue.storeURL, returnValue.needUpdate);
					return;
				}
				else if (returnValue.inMaintenance)
				{
					AppManager.getInstance.showMaintenance(returnValue.MaintenanceMessage);
					return;
				}
				else
				{
					if (returnValue.canUpdate)
					{
						AppManager.getInstance.showVersionUp(returnValue.upVersion, returnValue.storeURL, returnValue.needUpdate);
					}
				}

				if (returnValue.switched)
				{
					AppManager.getInstance.showUserSwitched();
					return;
				}

				//サーバーから自発的に投げられてくるメッセージSID=0000000000000000000は完全に別処理
				if (APIManager.isServerPushedAPI(reply.ID))
				{
					return;    //サーバーから自発的に投げられてくるメッセージはこの先に流さない。
				}

				//各ハンドラが処理に失敗したときは、エラー処理に飛ばす
				APIManager.instance.onWSResponse(reply.ID, returnValue);
			}
		}

		/// <summary>
		/// WebSocket 接続が確立した場合に呼ばれるコールバック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void webSocket_OnOpen(object sender, System.EventArgs e)
		{
			lock (locker)
			{
				m_bOccuredError = false;
				// A fresh handler for each connection; m_bOpenConnection is set by the connect
				// thread, not here.
				m_ServerMessageProc = new WebSocketServerMessageProc();
			}
		}

		/// <summary>
		/// WebSocket の接続が切断した場合に呼ばれるコールバック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void webSocket_OnClose(object sender, WebSocketSharp.CloseEventArgs e)
		{
			lock (locker)
			{
				var closeCode = (WebSocketSharp.CloseStatusCode)e.Code;
				m_bOpenConnection = false;
				m_ServerMessageProc = null;

				// Only Normal (1000) and NoStatus (1005) closes count as clean. Any other code,
				// such as 1006, sets the error flag, so waitForOpen turns false after an abnormal
				// close.
				m_bOccuredError = !(WebSocketSharp.CloseStatusCode.Normal == closeCode || WebSocketSharp.CloseStatusCode.NoStatus == closeCode);

				APIManager.instance.onWSClose();
			}
		}

		/// <summary>
		/// サーバからデータを受信した場合に呼ばれるコールバック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void webSocket_OnMessage(object sender, MessageEventArgs e)
		{
			lock (locker)
			{
				// Every message, even an empty one, resets the silence counters before its content
				// is checked.
				m_lastRecievedTime = Util.DTtoUT(DateTime.Now);
				m_pingedTimes = 0;

				if (e.IsText)
				{
					if (!string.IsNullOrEmpty(e.Data))
					{
						Receive(e.Data);
					}
				}
				else if (e.IsBinary)
				{
					// Empty binary frames are ignored; non-empty ones are decoded as UTF-8 and
					// handled like text.
					if (e.RawData.Length == 0)
					{
						return;
					}
					string responseMessage = System.Text.Encoding.UTF8.GetString(e.RawData);
					Receive(responseMessage);
				}
			}
		}

		/// <summary>
		/// WebSocket の通信途中にエラーが起こった場合に呼ばれるコールバック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void webSocket_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
		{
			lock (locker)
			{
				m_bOccuredError = true;
			}

			// Called after the lock is released. webSocket_OnClose also calls it if a close
			// follows the error.
			APIManager.instance.onWSClose();
		}
	}
}
