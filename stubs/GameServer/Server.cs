// Stands in for the game's server (a plain in-process stand-in): one HTTP + WebSocket listener on
// 127.0.0.1. GET /servers answers GetURL; /ws takes the client's {Kind, ID, Body} requests and
// answers each in the {Kind, ID, Body, ErrorCD, SystemMessage} envelope.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    public sealed class Received
    {
        public string Kind { get; }
        public string ID { get; }
        public string Body { get; }

        internal Received(string kind, string id, string body)
        {
            Kind = kind;
            ID = id;
            Body = body;
        }
    }

    public sealed class Server : IDisposable
    {
        internal const string UrlKind = "GetURL";

        // Empty Version: the client shows an update dialog for any non-empty version, critical or not.
        private static readonly object NoNotice = new
        {
            AppVersion = new { Version = string.Empty, IsCritical = false, DownloadURL = string.Empty },
            MaintenanceInfo = new { IsMaintenance = false, StartTime = string.Empty, EndTime = string.Empty, Message = string.Empty },
        };

        private readonly object gate = new object();
        private readonly List<Received> received = new List<Received>();
        private readonly Dictionary<string, string> failNext = new Dictionary<string, string>();
        private readonly GameApi api;
        private HttpServer http;

        public Server(string masterDir)
        {
            var masters = new Masters(masterDir);
            Player = Player.Create(masters);
            api = new GameApi(Player, masters, UrlMessage);
        }

        public int Port { get; private set; }

        public string BaseUrl => string.Format("http://127.0.0.1:{0}/servers", Port);

        public Player Player { get; }

        /// <summary>What every reply says in its SystemMessage (AppVersion, MaintenanceInfo): by default no notice.</summary>
        public object SystemMessage { get; set; } = NoNotice;

        public IReadOnlyList<Received> Received
        {
            get
            {
                lock (gate)
                {
                    return received.ToArray();
                }
            }
        }

        public void Start(int port = 0)
        {
            if (http != null)
            {
                return;
            }
            Port = port > 0 ? port : FreePort();
            http = new HttpServer(IPAddress.Loopback, Port);
            http.OnGet += OnGet;
            http.AddWebSocketService<ApiSession>("/ws", session => session.Server = this);
            http.Start();
        }

        public void Stop()
        {
            if (http == null)
            {
                return;
            }
            http.Stop();
            http = null;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>The next request of this kind is answered with this ErrorCD and no body.</summary>
        public void FailNext(string kind, string errorCD)
        {
            lock (gate)
            {
                failNext[kind] = errorCD;
            }
        }

        internal string Answer(string message)
        {
            JObject envelope;
            try
            {
                envelope = JObject.Parse(message);
            }
            catch (JsonException)
            {
                return null;
            }
            string kind = (string)envelope["Kind"] ?? string.Empty;
            string id = (string)envelope["ID"] ?? string.Empty;
            JToken bodyToken = envelope["Body"];
            string body = bodyToken == null || bodyToken.Type == JTokenType.Null ? string.Empty
                : bodyToken.Type == JTokenType.String ? (string)bodyToken : bodyToken.ToString(Formatting.None);

            lock (gate)
            {
                received.Add(new Received(kind, id, body));
                string errorCD;
                if (TakeFailure(kind, out errorCD))
                {
                    return Envelope(kind, id, string.Empty, errorCD);
                }
                string reply = api.Handle(kind, body, out errorCD);
                return Envelope(kind, id, reply, errorCD);
            }
        }

        private void OnGet(object sender, HttpRequestEventArgs e)
        {
            string path = e.Request.Url.AbsolutePath.TrimEnd('/');
            if (path != "/servers")
            {
                e.Response.StatusCode = 404;
                return;
            }

            string query = e.Request.Url.Query.TrimStart('?');
            string reply;
            lock (gate)
            {
                received.Add(new Received(UrlKind, string.Empty, query));
                string errorCD;
                reply = TakeFailure(UrlKind, out errorCD)
                    ? Envelope(UrlKind, string.Empty, string.Empty, errorCD)
                    : Envelope(UrlKind, string.Empty, JsonConvert.SerializeObject(UrlMessage()), string.Empty);
            }
            e.Response.ContentType = "application/json";
            e.Response.ContentEncoding = Encoding.UTF8;
            e.Response.WriteContent(Encoding.UTF8.GetBytes(reply));
        }

        private object UrlMessage()
        {
            string root = string.Format("http://127.0.0.1:{0}", Port);
            return new
            {
                APIURLBase = root + "/api",
                CriticalURLBase = root + "/critical",
                AssetURLBase = root + "/assets",
                WebURLBase = root + "/web",
                MapURLBase = root + "/map",
                WSURLBase = string.Format("ws://127.0.0.1:{0}/ws", Port),
            };
        }

        private bool TakeFailure(string kind, out string errorCD)
        {
            if (failNext.TryGetValue(kind, out errorCD))
            {
                failNext.Remove(kind);
                return true;
            }
            return false;
        }

        private string Envelope(string kind, string id, string body, string errorCD)
        {
            return JsonConvert.SerializeObject(new
            {
                Kind = kind,
                ID = id,
                Body = body,
                ErrorCD = errorCD ?? string.Empty,
                SystemMessage = JsonConvert.SerializeObject(SystemMessage),
            });
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    internal sealed class ApiSession : WebSocketBehavior
    {
        internal Server Server { get; set; }

        protected override void OnMessage(MessageEventArgs e)
        {
            string message = e.IsBinary ? Encoding.UTF8.GetString(e.RawData) : e.Data;
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            string reply = Server.Answer(message);
            if (reply != null)
            {
                Send(reply);
            }
        }
    }
}
