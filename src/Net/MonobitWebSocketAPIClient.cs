/*
 * Keeps one WebSocket connection to the game server through the native mrs_ functions inherited
 * from Mrs, on a GameObject that survives scene loads. Open connects with mrs_connect_wss to port
 * 443 and path /ws, and it registers static callbacks that reach the single instance through
 * _instance. Update pumps mrs_update while a connection is pending or up. Received records are
 * decoded as UTF-8 JSON and passed to Receive, which runs the WebSocketServerMessageProc handler
 * and routes the result to AppManager dialogs or APIManager. checkConnection, called from outside,
 * sends pings after silence and reports a lost link.
 */
using System;
using System.Runtime.InteropServices;// Marshal
using System.Text;
using UnityEngine;

namespace Lambda.Net {
	public class MonobitWebSocketAPIClient : Mrs {
		/// <summary>
		/// Serializes Receive so two records are never handled at the same time.
		/// </summary>
		private readonly object locker = new object();

		/********************************************/
		/* インスタンス                             */
		/********************************************/
		private static MonobitWebSocketAPIClient _instance;
		/// <summary>
		/// The first access creates the GameObject, and Awake sets _instance during that creation,
		/// so the getter can return it at once. If a GameObject with this name already exists while
		/// _instance is null, Initialize creates nothing and the getter returns null.
		/// </summary>
		public static MonobitWebSocketAPIClient getInstance {
			get {
				if(_instance == null)
					Initialize();
				return _instance;
			}
		}

		private WebSocketServerMessageProc m_ServerMessageProc;
		private bool m_bOccuredError;
		private bool m_bConnecting;
		private long m_lastRecievedTime;
		private int m_pingedTimes;
		private long m_pingSendTime;

		public static bool Initialize() {
			// The name lookup stops a second client object from being created when one is already
			// in the scene.
			if(GameObject.Find("MonobitWebSocketAPIClient") != null) {
				return false;
			}
			GameObject go = new GameObject("MonobitWebSocketAPIClient", typeof(MonobitWebSocketAPIClient));
			DontDestroyOnLoad(go);
			return true;
		}

		public long PingSendTime {
			get {
				return m_pingSendTime;
			}
			set {
				m_pingSendTime = value;
			}
		}

		/// <summary>
		/// Runs when Initialize adds the component. Setting m_lastRecievedTime to now gives
		/// checkConnection a full interval before the first ping.
		/// </summary>
		private void Awake() {
			m_bOccuredError = false;
			m_ServerMessageProc = new WebSocketServerMessageProc();
			m_lastRecievedTime = Util.UnixNow;
			m_pingedTimes = 0;
			m_pingSendTime = 0;

			_instance = this;
		}

		public bool waitForOpen {
			get {
				// True from Open until the native connect callback fires, unless an error was
				// reported; Update relies on it to keep pumping before the link is up.
				return m_bConnecting && !connected && !m_bOccuredError;
			}
		}

		public bool connected {
			get {
				return mrs_connection_is_connected(connection);
			}
		}

		public bool occuredError {
			get {
				return m_bOccuredError;
			}
		}

        private const int TIME_CHECK_INTERVAL = 30;

        private const int DISCONNECT_PING_TIME = 3;

        /// <summary>
        /// Returns false once the link has stayed silent through three pings. Each ping moves the
        /// next deadline one TIME_CHECK_INTERVAL later. With no records, pings go out once the last
        /// receive is older than 30, 60 and 90. Past 120, m_pingedTimes is 3, so both counters
        /// reset and false is returned. Any received record resets m_pingedTimes to 0 in
        /// on_read_record.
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

		//--------------------------------------------------

		public bool Open(string domain="") {
			if(string.IsNullOrEmpty(domain)) {
				domain = NetEnv.instance.WSURLBase;
			}
			if(string.IsNullOrEmpty(domain)) {
				return false;
			}
			if(domain.StartsWith("ws://")  ||  domain.StartsWith("wss://")) {
                domain = domain.Replace("//", "/").Split('/')[1];
            }

			// Port and path are fixed here, so any port or path in a given URL is dropped. The
			// read buffer may grow to 1024 * 1024 bytes.
			mrs_initialize();
			connection = mrs_connect_wss(domain, 443, "/ws", 5000);
			mrs_connection_set_readbuf_max_size(connection, 1024 * 1024);
			mrs_set_connect_callback(connection,    (MrsConnectCallback)on_connected);
			mrs_set_disconnect_callback(connection, (MrsDisconnectCallback)on_disconnected);
			mrs_set_error_callback(connection,      (MrsErrorCallback)on_error);
			mrs_set_read_record_callback(connection,(MrsReadRecordCallback)on_read_record);

			// Open returns true as soon as the attempt starts; success or failure arrives later
			// through on_connected, on_error or on_disconnected.
			m_bOccuredError = false;
			m_bConnecting = true;

			return true;
		}

		/// <summary>
		/// Clearing both flags makes waitForOpen false, so Update stops pumping unless the native
		/// side still reports a connection.
		/// </summary>
		public bool Close() {
			mrs_close(connection);
			m_bOccuredError = false;
			m_bConnecting = false;

			return true;
		}

		public void Send(string message) {
			// Messages sent while not connected are dropped without notice.
			if(!connected) {
				return;
			}

			// Ping messages are found in the serialized JSON so their send time can be recorded.
			// The match must lie past index 0, which any JSON object meets because it starts with
			// '{'.
			if(message.IndexOf(string.Format("\"Kind\":\"{0}\"", APIConst.API.Ping.ToString()))>0) {
				PingSendTime = Util.UnixNow;
			}

			byte[] bin = Encoding.UTF8.GetBytes(message);
			// The UTF-8 bytes go out as one text-payload record.
			mrs_write_record(connection, (ushort)MrsConnectionMode.MRS_CONNECTION_MODE_DEFAULT, (ushort)MrsPayloadType.MRS_PAYLOAD_TYPE_TEXT, bin, (uint) bin.Length);
		}

		/// <summary>
		/// Wraps the kind name, ID and body in a SendMessage envelope and serializes it with
		/// JsonUtility before sending.
		/// </summary>
		public void SendReply(APIConst.API kind, string id = "", string body = "") {
			SendMessage communicationSendMessage = new SendMessage();
			communicationSendMessage.Kind = kind.ToString();
			communicationSendMessage.ID = id;
			communicationSendMessage.Body = body;
			string message = JsonUtility.ToJson(communicationSendMessage);
			Send(message);
		}

		private void Receive(string responseMessage) {
			lock (locker) {
				RcvMessage reply = JsonUtility.FromJson<RcvMessage>(responseMessage);

				//各ハンドラに処理を任せる
				APIResult returnValue = null;
				// The handler is null after a close, so a record arriving then falls back to the
				// NotFound result.
				if(m_ServerMessageProc != null) {
					returnValue = m_ServerMessageProc.Process(null, reply);
				}

				//エラー処理
				if(returnValue == null) {
					returnValue = new APIResult("NotFound");
				}

				//バージョンアップを促すダイアログを表示(レスポンス処理と並行しても問題ない。)
				if(returnValue.needUpdate) {
					// Order matters here. A required update or maintenance ends handling before
					// APIManager sees the reply. An optional update only shows its dialog and goes
					// on. A user switch then ends handling as well.
					AppManager.getInstance.showVersionUp(returnValue.upVersion, returnValue.storeURL, returnValue.needUpdate);
					return;
				} else if(returnValue.inMaintenance) {
					AppManager.getInstance.showMaintenance(returnValue.MaintenanceMessage);
					return;
				} else {
					if(returnValue.canUpdate) {
						AppManager.getInstance.showVersionUp(returnValue.upVersion, returnValue.storeURL, returnValue.needUpdate);
					}
				}

				if(returnValue.switched) {
					AppManager.getInstance.showUserSwitched();
					return;
				}

				//サーバーから自発的に投げられてくるメッセージSID=0000000000000000000は完全に別処理
				if(APIManager.isServerPushedAPI(reply.ID)) {
					return;    //サーバーから自発的に投げられてくるメッセージはこの先に流さない。
				}

				//各ハンドラが処理に失敗したときは、エラー処理に飛ばす
				APIManager.instance.onWSResponse(reply.ID, returnValue);
			}
		}

		private void Update() {
			// The native library is pumped only while a connection is pending or open.
			if( ! waitForOpen && ! connected) {
				return;
			}
			mrs_update();
		}
		private void End() {
			// Pairs with the mrs_initialize call in Open and runs when the object is destroyed.
			mrs_finalize();
		}
		private void OnDestroy() {
			End();
		}
		//--------------------------------------------------
		private IntPtr connection;

		void OnApplicationPause(bool pause){
			if( pause ){
				// Keep-alive is refreshed only when the app goes into the background, not when it
				// resumes.
				mrs_update_keep_alive();
			}
		}
		//--------------------------------------------------
		private static MrsConnectCallback    connectCallback;
		private static MrsDisconnectCallback disconnectCallback;
		private static MrsErrorCallback      errorCallback;
		private static MrsReadRecordCallback readRecordCallback;

		private static void OnOpen() {
			_instance.m_bConnecting = false;
			_instance.m_bOccuredError = false;
			// A new handler for each connection, so no handler state carries over from an earlier
			// link.
			_instance.m_ServerMessageProc = new WebSocketServerMessageProc();
		}

		private static void OnClose() {
			_instance.m_bConnecting = false;
			// Dropping the handler makes any later Receive use the NotFound result.
			_instance.m_ServerMessageProc = null;
			APIManager.instance.onWSClose();
		}
		private static void OnError() {
			_instance.m_bOccuredError = true;
			// OnClose runs here only when the link is no longer connected, so onWSClose is called
			// on such an error too, and again if on_disconnected follows.
			if(!_instance.connected) {
				OnClose();
			}
		}

		[AOT.MonoPInvokeCallbackAttribute(typeof(MrsConnectCallback))]
		private static void on_connected(IntPtr connection, IntPtr connection_data) {
			// Native callbacks are static and marked for AOT so the runtime can call them from
			// native code; each one reaches the live object through _instance.
			MRS_LOG_DEBUG("on_connect local_mrs_version=0x{0:X} remote_mrs_version=0x{1:X}", mrs_get_version(MRS_VERSION_KEY), mrs_connection_get_remote_version(connection, MRS_VERSION_KEY));
			OnOpen();
		}
		[AOT.MonoPInvokeCallbackAttribute(typeof(MrsDisconnectCallback))]
		private static void on_disconnected(IntPtr connection, IntPtr connection_data) {
			MRS_LOG_DEBUG("on_disconnect local_mrs_version=0x{0:X} remote_mrs_version=0x{1:X}", mrs_get_version(MRS_VERSION_KEY), mrs_connection_get_remote_version(connection, MRS_VERSION_KEY));
			OnClose();
			// 接続中のコネクションが切断された
		}
		[AOT.MonoPInvokeCallbackAttribute(typeof(MrsErrorCallback))]
		private static void on_error(IntPtr connection, IntPtr connection_data, MrsConnectionError status) {
			MRS_LOG_ERR("on_error local_mrs_version=0x{0:X} remote_mrs_version=0x{1:X} status={2}", mrs_get_version(MRS_VERSION_KEY), mrs_connection_get_remote_version(connection, MRS_VERSION_KEY), ToString(mrs_get_connection_error_string(status)));
			OnError();
			// 例外の発生によりコネクションが切断された
			//   invalid_command                       : コネクションは切断しません
			//   connect_timeout                       : on_disconnected コールバックが呼ばれます(mrs_connect API をご確認ください)
			//   unknown_websocket_upgrade_error       : コネクションは切断しません
			//   websocket_closed_by_received_frame    : on_disconnected コールバックが呼ばれます
			//   bad_websocket_ping                    : on_disconnected コールバックが呼ばれます
			//   websocket_ping_timeout                : on_disconnected コールバックが呼ばれます(alive monitoring が有効である場合のみ)
			//   unknown_receive_error                 : on_disconnected コールバックが呼ばれます
			//   send_websocket_pong_error             : on_disconnected コールバックが呼ばれます
			//   read_buffer_overflow                  : on_disconnected コールバックが呼ばれます
			//   read_buffer_alloc_failure             : on_disconnected コールバックが呼ばれます
			//   message_too_large                     : on_disconnected コールバックが呼ばれます
			//   ssl_context_error                     : on_disconnected コールバックが呼ばれます
			//   ssl_handshake_error                   : on_disconnected コールバックが呼ばれます
			//   unknown_connect_error                 : on_disconnected コールバックが呼ばれます
			//   unknown_send_error                    : on_disconnected コールバックが呼ばれます
			//   send_queue_overflow                   : on_disconnected コールバックが呼ばれます
			//   driver_resource_allocation_error      : on_disconnected コールバックが呼ばれます
		}
		[AOT.MonoPInvokeCallbackAttribute(typeof(MrsReadRecordCallback))]
		private static void on_read_record(IntPtr connection, IntPtr connection_data, uint seqnum, ushort options, ushort payload_type, IntPtr _payload, uint payload_len) {
			// Any record counts as proof of life, so the silence counters reset before the payload
			// is parsed.
			_instance.m_lastRecievedTime = Util.DTtoUT(DateTime.Now);
            _instance.m_pingedTimes = 0;
			// The native payload is copied into a managed byte array with ToBytes and then decoded
			// as UTF-8.
			string responseMessage = Encoding.UTF8.GetString(ToBytes(_payload, payload_len));
			_instance.Receive(responseMessage);
			// サーバからメッセージが送られてきた

			// メモ
			//   mrs_get_ws_status_code API を用いて Status Code を取得することが可能.
			//   例えば、サーバー側でメッセージを送信したのちに mrs_free_connection によって disconnect された場合には
			//   on_read_record コールバックが呼ばれ、その後 on_disconnect が呼ばれます。
			//   クライアント側では、on_read_record コールバック内部で mrs_get_ws_status_code API によって Status Code を取得し、
			//   WebSocket のクローズ処理を正常に終了できたかを確認することが可能です。
			//   https://tools.ietf.org/html/rfc6455#section-7.4.1 参照
		}
	}
}
