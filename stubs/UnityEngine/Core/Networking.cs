// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest): requests are handed on to System.Net.Http, so a
// request reaches a real server; the operation is done when the response has been read. LAMBDA_MAP_URL, when set,
// takes the place of the map service's host (MapHost) in the game's requests.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_data;
		internal bool m_done;

		public byte[] data { get { return m_data; } }
		public string text { get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); } }
		public bool isDone { get { return m_done; } }
		public void Dispose() { }

		internal virtual void Received(byte[] bytes) { m_data = bytes; m_done = true; }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		public Texture2D texture { get; private set; }

		internal override void Received(byte[] bytes)
		{
			texture = new Texture2D(2, 2);
			texture.LoadImage(bytes);
			base.Received(bytes);
		}
	}

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
		public override bool isDone { get { return webRequest.isDone; } }
	}

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		const string MapHost = "https://map.yahooapis.jp";

		readonly string m_method;
		readonly byte[] m_body;
		Task m_task;
		volatile bool m_done;

		public UnityWebRequest(string url) : this(url, "GET", null) { }
		UnityWebRequest(string url, string method, byte[] body)
		{
			this.url = url;
			m_method = method;
			m_body = body;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() }; }
		public static UnityWebRequest Post(string uri, string postData)
		{
			return new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(WWWFormEncode(postData))) { downloadHandler = new DownloadHandlerBuffer() };
		}

		static string WWWFormEncode(string data) { return Uri.EscapeDataString(data ?? ""); }

		public string url { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return m_done; } }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get { return responseCode >= 400; } }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			m_task = Task.Run(Send);
			return op;
		}

		async Task Send()
		{
			try
			{
				string map = Environment.GetEnvironmentVariable("LAMBDA_MAP_URL");
				string target = !string.IsNullOrEmpty(map) && url.StartsWith(MapHost + "/") ? map + url.Substring(MapHost.Length) : url;
				var message = new HttpRequestMessage(new HttpMethod(m_method), target);
				if (m_body != null) message.Content = new ByteArrayContent(m_body) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
				// A timeout of 0 means five minutes here, where in Unity 0 means the request never
				// times out.
				using var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromMinutes(5));
				HttpResponseMessage response = await s_client.SendAsync(message, cts.Token);
				responseCode = (long)response.StatusCode;
				byte[] bytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode;
				downloadHandler?.Received(bytes);
			}
			catch (Exception e)
			{
				isNetworkError = true;
				error = e is TaskCanceledException ? "Request timeout" : e.Message;
			}
			finally
			{
				m_done = true;
			}
		}

		/// <summary>
		/// Only records the error here: the HTTP call keeps running and isDone waits for it to end,
		/// whereas Unity stops the transfer.
		/// </summary>
		public void Abort() { isNetworkError = true; error = "Request aborted"; }
		public void Dispose() { }
	}
}
