using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Lambda.Net;
using Lambda.UGUILibrary;

namespace Lambda
{
	/// <summary>
	/// The API hub. Puts the requests of APICall in the SendMessage envelope, sends them on the
	/// WebSocket client (opening it when needed), keeps them by ID until their reply comes back
	/// through onWSResponse, and shows the loading and download overlays.
	/// The client calls onWSResponse and onWSClose on websocket-sharp's threads, and the reply
	/// handlers call APIRequestForUpdate there, so the request lists are locked; sending and
	/// opening happen in Update on the main thread.
	/// </summary>
	public class APIManager : MonoBehaviour
	{
		/// <summary>
		/// State of one request: APICall polls isCompleted every frame, then reads result.
		/// </summary>
		public class APIInfo
		{
			public volatile bool isCompleted;
			public APIResult result;
		}

		private class Request
		{
			public APIConst.API api;
			public string id;
			public string message;
			public APIInfo info;
			public int retryCount;
			public float sendTime;
			public float timeoutTime;
		}

		// ID of the messages the server sends of its own accord.
		private const string SERVER_PUSHED_ID = "0000000000000000000";

		// Result of a request that got no reply: the protocol's ErrorCD 1, No Connection.
		private const string NO_CONNECTION = "1";

		private static APIManager _instance;

		private readonly object locker = new object();
		private List<Request> m_waiting = new List<Request>();
		private Dictionary<string, Request> m_sending = new Dictionary<string, Request>();
		private List<Request> m_sends = new List<Request>();
		private int m_lastID = 0;
		private volatile bool m_enabled = true;
		private bool m_opening = false;
		private int m_openFailedCount = 0;

		private int m_loadingCount = 0;
		private DialogLoading m_loading;
		private DialogDownload m_download;

		/// <summary>
		/// The first use creates the manager on an object that survives scene loads.
		/// </summary>
		public static APIManager instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject apiManager = new GameObject("APIManager", typeof(APIManager));
					DontDestroyOnLoad(apiManager);
				}
				return _instance;
			}
		}

		public WebSocketAPIClient wsclient
		{
			get
			{
				return WebSocketAPIClient.getInstance;
			}
		}

		void Awake()
		{
			_instance = this;
		}

		public static bool isServerPushedAPI(string id)
		{
			return id == SERVER_PUSHED_ID;
		}

		/// <summary>
		/// Queues one request; it goes out in the next Update. The callback stays the caller's:
		/// APICall runs it once isCompleted is set (every caller passes false for the last
		/// argument, which nothing here reads).
		/// </summary>
		public APIInfo APIRequest(APIConst.API _api, BaseMessageDto _message, UnityAction<APIResult> _callBack, bool _flag)
		{
			Request request = new Request();
			request.api = _api;
			request.info = new APIInfo();
			request.id = string.Format(APIConst.ACCESS_TOKEN_FORMAT, System.Threading.Interlocked.Increment(ref m_lastID));

			SendMessage sendMessage = new SendMessage();
			sendMessage.Kind = _api.ToString();
			sendMessage.ID = request.id;
			sendMessage.Body = _message == null ? string.Empty : JsonUtility.ToJson(_message);
			request.message = JsonUtility.ToJson(sendMessage);

			lock (locker)
			{
				m_waiting.Add(request);
			}
			return request.info;
		}

		/// <summary>
		/// Asks the server again for cached user data; the reply handler stores it. As APICall's own requests of them, the
		/// user data and the hero summary put the demos that wait on their replies in communication.
		/// </summary>
		public void APIRequestForUpdate(APIConst.API _api)
		{
			DemoInvokeUtility demo = GameManager.getInstance.demo;
			if (demo != null && _api == APIConst.API.GetUserData)
			{
				demo.setCommunication(DemoInvokeUtility.DemoKind.RankUp);
				demo.setCommunication(DemoInvokeUtility.DemoKind.BlacksmithLevelUp);
			}
			if (demo != null && _api == APIConst.API.GetHeroSummary)
			{
				demo.setCommunication(DemoInvokeUtility.DemoKind.NewHero);
			}
			APIRequest(_api, null, null, false);
		}

		public void Ping()
		{
			APIRequest(APIConst.API.Ping, null, null, false);
		}

		public void onWSResponse(string id, APIResult result)
		{
			lock (locker)
			{
				Request request;
				// Late replies of requests that already failed, and server pings, match nothing.
				if (m_sending.TryGetValue(id, out request))
				{
					m_sending.Remove(id);
					complete(request, result);
				}
			}
		}

		/// <summary>
		/// The socket closed: every request not yet answered fails. A close while this manager is
		/// opening the socket is a failed attempt, which Update counts.
		/// </summary>
		public void onWSClose()
		{
			lock (locker)
			{
				if (m_opening)
				{
					return;
				}
				failAll();
			}
		}

		/// <summary>
		/// Allows opening the socket when a request needs it (the default).
		/// </summary>
		public void enable()
		{
			m_enabled = true;
		}

		/// <summary>
		/// The socket is not opened any more: while it is closed, requests fail at once.
		/// </summary>
		public void disable()
		{
			m_enabled = false;
		}

		/// <summary>
		/// Forgets every queued and unanswered request; none of them completes.
		/// </summary>
		public void clear()
		{
			lock (locker)
			{
				m_waiting.Clear();
				m_sending.Clear();
			}
		}

		public void disconnect()
		{
			wsclient.Close();
		}

		void Update()
		{
			WebSocketAPIClient client = wsclient;
			bool connected = client.connected;
			float now = Time.realtimeSinceStartup;
			bool open = false;

			lock (locker)
			{
				if (m_opening)
				{
					if (connected)
					{
						m_opening = false;
						m_openFailedCount = 0;
					}
					else if (client.occuredError)
					{
						m_opening = false;
						m_openFailedCount++;
						// An open that fails is tried again RECONNECT_COUNT times.
						if (m_openFailedCount > APIConst.RECONNECT_COUNT)
						{
							m_openFailedCount = 0;
							failAll();
						}
					}
				}

				if (connected)
				{
					checkTimeout(now);
					while (m_sending.Count < APIConst.WS_CONCURRENCY && m_waiting.Count > 0 && m_waiting[0].sendTime <= now)
					{
						Request request = m_waiting[0];
						m_waiting.RemoveAt(0);
						m_sends.Add(request);
						if (APIConst.APIWithResult(request.api))
						{
							request.timeoutTime = now + APIConst.WEBSOCKET_WAIT_TIME;
							m_sending.Add(request.id, request);
						}
						else
						{
							complete(request, new APIResult());
						}
					}
				}
				else if (!m_opening && m_waiting.Count > 0)
				{
					if (m_enabled)
					{
						m_opening = true;
						open = true;
					}
					else
					{
						failAll();
					}
				}
			}

			if (open)
			{
				StartCoroutine(openSocket(client));
			}

			foreach (Request request in m_sends)
			{
				client.Send(request.message);
			}
			m_sends.Clear();

			if (connected && !client.checkConnection())
			{
				// The server went silent: closing fails the unanswered requests through onWSClose.
				client.Close();
			}
		}

		/// <summary>
		/// Opens the socket, asking for the hosts first when the start-up has not yet (the title's
		/// account switch is sent before it).
		/// </summary>
		private IEnumerator openSocket(WebSocketAPIClient client)
		{
			if (string.IsNullOrEmpty(NetEnv.instance.WSURLBase))
			{
				yield return APICall.GetURL(null);
			}
			if (!client.Open(NetEnv.instance.WSURLBase))
			{
				lock (locker)
				{
					m_opening = false;
					failAll();
				}
			}
		}

		/// <summary>
		/// A request unanswered for WEBSOCKET_WAIT_TIME is sent again RETRY_INTERVAL later, up to
		/// RETRY_COUNT times; then it fails.
		/// </summary>
		private void checkTimeout(float now)
		{
			List<Request> timeouts = m_sending.Values.Where(request => request.timeoutTime <= now).ToList();
			foreach (Request request in timeouts)
			{
				m_sending.Remove(request.id);
				if (request.retryCount < APIConst.RETRY_COUNT)
				{
					request.retryCount++;
					request.sendTime = now + APIConst.RETRY_INTERVAL;
					m_waiting.Insert(0, request);
				}
				else
				{
					complete(request, new APIResult(NO_CONNECTION));
				}
			}
		}

		private void failAll()
		{
			foreach (Request request in m_sending.Values)
			{
				complete(request, new APIResult(NO_CONNECTION));
			}
			foreach (Request request in m_waiting)
			{
				complete(request, new APIResult(NO_CONNECTION));
			}
			m_sending.Clear();
			m_waiting.Clear();
		}

		private void complete(Request request, APIResult result)
		{
			request.info.result = result;
			request.info.isCompleted = true;
		}

		//--------------------------------------------------------------------------
		// The loading overlay is counted: it goes when every ShowLoading has been closed.

		public void ShowLoading()
		{
			m_loadingCount++;
			if (m_loading == null)
			{
				m_loading = DialogUtility.ShowDialogLoading();
			}
		}

		public void CloseLoading()
		{
			if (m_loadingCount > 0)
			{
				m_loadingCount--;
			}
			if (m_loadingCount == 0)
			{
				ResetLoading();
			}
		}

		public void ResetLoading()
		{
			m_loadingCount = 0;
			if (m_loading != null)
			{
				m_loading.Close();
			}
			m_loading = null;
		}

		public void ShowDownloading()
		{
			if (m_download == null)
			{
				m_download = DialogUtility.ShowDialogDownload();
			}
		}

		public void UpdateDownloadProgress(long current, long total)
		{
			if (m_download != null)
			{
				m_download.UpdateTaskCountInfo(current, total);
			}
		}

		public void CloseDownloading()
		{
			if (m_download != null)
			{
				m_download.Close();
			}
			m_download = null;
		}
	}
}
