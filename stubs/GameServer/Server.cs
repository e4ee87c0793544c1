// Stands in for the game's server (a plain in-process stand-in): one HTTP + WebSocket listener on
// 127.0.0.1 (.NET's HttpListener). GET /servers answers GetURL; /ws takes the client's {Kind, ID, Body}
// requests and answers each in the {Kind, ID, Body, ErrorCD, SystemMessage} envelope; GET /assets/... is the
// asset host (AssetHost.cs), GET /mapservice/... the map service (MapService.cs). The player is kept in a file of the
// data folder it is given (its public state as JSON), read at start and written when a reply has changed it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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

        private readonly object gate = new object();
        private readonly List<Received> received = new List<Received>();
        private readonly Dictionary<string, string> failNext = new Dictionary<string, string>();
        private readonly GameApi api;
        private readonly string playerFile;
        private string saved;
        private HttpListener http;
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();

        /// <summary>A server whose player is kept in dataDir (none: in memory only); a new one if the folder holds none.</summary>
        public Server(string masterDir, string dataDir = null)
        {
            var masters = new Masters(masterDir);
            playerFile = dataDir != null ? Path.Combine(dataDir, "server-player.json") : null;
            if (playerFile != null && File.Exists(playerFile))
            {
                saved = File.ReadAllText(playerFile);
                Player = JsonConvert.DeserializeObject<Player>(saved, Keeping);
            }
            else
            {
                Player = Player.Create(masters);
                IsNewPlayer = true;
            }
            api = new GameApi(Player, masters, UrlMessage);
            Assets = new AssetHost(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(masterDir)), "Resources", "Assets"));
        }

        // Every public field of the player (and what it holds) is kept; lists and sets replace the new player's.
        private static readonly JsonSerializerSettings Keeping = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Formatting = Formatting.Indented,
        };

        /// <summary>The player was made at this start: the data folder held none.</summary>
        public bool IsNewPlayer { get; }

        public int Port { get; private set; }

        public string BaseUrl => string.Format("http://127.0.0.1:{0}/servers", Port);

        /// <summary>The map service's base URL (LAMBDA_MAP_URL): MapService.cs.</summary>
        public string MapUrl => string.Format("http://127.0.0.1:{0}/mapservice", Port);

        public Player Player { get; }

        /// <summary>The asset host: the bundles of the project's Resources/Assets/ beside the master folder.</summary>
        public AssetHost Assets { get; }

        /// <summary>What every reply says in its SystemMessage (AppVersion, MaintenanceInfo): by default no notice.</summary>
        public object SystemMessage { get; set; } = Notice(null, null, false);

        /// <summary>
        /// A SystemMessage: maintenance with this message (none if empty), and a new app version (none if empty),
        /// critical (the update is forced) or not, at this store address. The client shows an update dialog for any
        /// non-empty version.
        /// </summary>
        public static object Notice(string maintenance, string version, bool critical, string storeUrl = null)
        {
            return new
            {
                AppVersion = new { Version = version ?? string.Empty, IsCritical = critical, DownloadURL = storeUrl ?? string.Empty },
                MaintenanceInfo = new { IsMaintenance = !string.IsNullOrEmpty(maintenance), StartTime = string.Empty, EndTime = string.Empty, Message = maintenance ?? string.Empty },
            };
        }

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
            http = new HttpListener();
            http.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", Port));
            http.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            if (http == null)
            {
                return;
            }
            stopping.Cancel();
            http.Close();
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
                Save();
                return Envelope(kind, id, reply, errorCD);
            }
        }

        private async Task Listen()
        {
            HttpListener listener = http;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (path == "/ws" && context.Request.IsWebSocketRequest)
                {
                    WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
                    await Session(socket);
                }
                else if (path == "/servers" && context.Request.HttpMethod == "GET")
                {
                    OnGet(context.Request.Url.Query.TrimStart('?'), context.Response);
                }
                else if (path.StartsWith("/assets/") && context.Request.HttpMethod == "GET")
                {
                    Assets.Serve(path.Substring("/assets/".Length), context.Response);
                }
                else if (path.StartsWith("/mapservice/") && context.Request.HttpMethod == "GET")
                {
                    MapService.Serve(path.Substring("/mapservice/".Length), context.Request, context.Response);
                }
                else
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }
            catch (Exception e) when (e is WebSocketException || e is HttpListenerException || e is IOException || e is ObjectDisposedException || e is OperationCanceledException)
            {
                // The client went away or the server stopped.
            }
        }

        /// <summary>One client's socket: each message is answered in turn.</summary>
        private async Task Session(WebSocket socket)
        {
            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            using (socket)
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult part = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), stopping.Token);
                    if (part.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        return;
                    }
                    message.Write(buffer, 0, part.Count);
                    if (!part.EndOfMessage)
                    {
                        continue;
                    }
                    string text = Encoding.UTF8.GetString(message.ToArray());
                    message.SetLength(0);
                    string reply = string.IsNullOrEmpty(text) ? null : Answer(text);
                    if (reply != null)
                    {
                        await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(reply)), WebSocketMessageType.Text, true, stopping.Token);
                    }
                }
            }
        }

        private void OnGet(string query, HttpListenerResponse response)
        {
            string reply;
            lock (gate)
            {
                received.Add(new Received(UrlKind, string.Empty, query));
                string errorCD;
                reply = TakeFailure(UrlKind, out errorCD)
                    ? Envelope(UrlKind, string.Empty, string.Empty, errorCD)
                    : Envelope(UrlKind, string.Empty, JsonConvert.SerializeObject(UrlMessage()), string.Empty);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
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

        /// <summary>Writes the player to its file if it has changed since it was last written or read.</summary>
        private void Save()
        {
            if (playerFile == null)
            {
                return;
            }
            string json = JsonConvert.SerializeObject(Player, Keeping);
            if (json != saved)
            {
                File.WriteAllText(playerFile, json);
                saved = json;
            }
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
}
