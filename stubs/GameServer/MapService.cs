// Stands in for the map service's web API that the game asks at https://map.yahooapis.jp (MapDataSetting's copyright,
// AppManager.sendMapClickEvent), served by Server under /mapservice, where the engine stand-in's UnityWebRequest sends
// the requests for that host when LAMBDA_MAP_URL holds this base URL.
// GET /mapservice/layer/<layer>?c=lat,lng&callback=<name> answers the layer's copyrights as the game reads them,
// <name>({"indoormaps":[],"mappackages":{"photo":[rows]}}); a row ({scale, copyright}) a zoom level from 14 to 18,
// scale 1:5960 at 16, doubling a level out. Any other path: 200, empty.
using System;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace GameServer
{
    public static class MapService
    {
        /// <summary>The stand-in map's copyright, at every scale.</summary>
        public const string Copyright = "© 地図データ (stand-in)";

        public static void Serve(string path, HttpListenerRequest request, HttpListenerResponse response)
        {
            if (path.StartsWith("layer/"))
            {
                var rows = Enumerable.Range(14, 5).Select(zoom => new { scale = Math.Round(5960.458517074585 * Math.Pow(2, 16 - zoom)).ToString(), copyright = Copyright });
                string json = JsonConvert.SerializeObject(new { indoormaps = new string[0], mappackages = new { photo = rows } });
                byte[] bytes = Encoding.UTF8.GetBytes(request.QueryString["callback"] + "(" + json + ");");
                response.ContentType = "text/javascript; charset=utf-8";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }
    }
}
