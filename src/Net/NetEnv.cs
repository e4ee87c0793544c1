/** 
* @file		NetEnv.cs
* @brief	NetEnvの管理クラス
*/
namespace Lambda.Net
{
    using UnityEngine;
    using System.Collections.Generic;
    //======================================
    /**
    * @brief NetEnvの管理クラス
    */
	//======================================
    public class NetEnv
    {
        /**
		* @enum EnvType
		*/
        public enum EnvType
        {
            /// <summary>
            /// Selects one of three fixed server base URLs. The constructor defaults to REL.
            /// </summary>
            STG,
            CHK,
            REL
        }
        /// インスタンス
        private static NetEnv _instance = new NetEnv();
        /// base url
        private readonly Dictionary<EnvType, string> baseUrl = new Dictionary<EnvType, string>
        {
            {EnvType.STG, "https://stg-srv.game-server.example/servers"},
            {EnvType.CHK, "https://chk-srv.game-server.example/servers"},
            {EnvType.REL, "https://srv.game-server.example/servers"}
        };

        /// 暗号キー
        public static string EncriptionKeyforAssetBundle = "<ASSETBUNDLE_KEY>";

        /// 暗号ベクトル
        public static string EncriptionIVforAssetBundle = "<ASSETBUNDLE_IV>";

        /// 暗号キー
        public static string EncriptionKeyforAPI = "<API_KEY>";
        /// 暗号ベクトル
        public static string EncriptionIVforAPI = "<API_IV>";

        /// <summary>
        /// Filled only by registsHosts; until then every host lookup returns an empty string.
        /// </summary>
        Dictionary<string, string> hosts = new Dictionary<string, string>();

        /**
         * コンストラクタ
         */
        private NetEnv()
        {
            // The constructor is private, so instances come only from the static field or the
            // instance getter, and each one starts in REL.
            this.env = EnvType.REL;
        }

        /**
         * @property Instance
         * @getter NetEnvのインスタンス
         */
        public static NetEnv instance { get { return _instance ?? (_instance = new NetEnv());} }
        /**
         * @property env
         * @getter NetEnvのenv
         * @setter NetEnvのenv
         */
        public EnvType env { get; set; }

        /**
         * @brief 
         * GetBaseUrlの処理
         * @param EnvType _env 
         * @return string 
         */
        public string GetBaseUrl(EnvType _env)
        {
            // Uses the indexer, so an undefined EnvType value throws KeyNotFoundException.
            return this.baseUrl[_env];
        }
        /** 
         * @property BaseUrl 
         * @getter BaseUrl
         */
        public string BaseUrl
        {
            get
            {
                // LAMBDA_SERVER_URL points the game at a server on this machine; unset, the env's URL is used.
                string local = System.Environment.GetEnvironmentVariable("LAMBDA_SERVER_URL");
                // The variable is read on every access, so a change takes effect on the next read.
                return string.IsNullOrEmpty(local) ? this.GetBaseUrl(this.env) : local;
            }
        }

        /// <summary>
        /// レスポンス情報を登録する
        /// </summary>
        public void registsHosts(GetURLMessage _args)
        {

            // Clearing first replaces the whole set on each call, so repeated registration never
            // hits a duplicate-key error from Add. Null fields of _args are stored as null, and
            // getHost returns them as null.
            if (hosts == null)
            {
                hosts = new Dictionary<string, string>();
            }
            hosts.Clear();
            hosts.Add("APIURLBase", _args.APIURLBase);
            hosts.Add("AssetURLBase", _args.AssetURLBase);
            hosts.Add("CriticalURLBase", _args.CriticalURLBase);
            hosts.Add("MapURLBase", _args.MapURLBase);
            hosts.Add("WebURLBase", _args.WebURLBase);
            hosts.Add("WSURLBase", _args.WSURLBase);
        }

        /// <summary>
        /// ホスト情報を取得する
        /// </summary>
        public string getHost(string _type)
        {
            if (hosts == null)
            {
                hosts = new Dictionary<string, string>();
            }
            // An unknown key gives an empty string rather than an exception.
            return hosts.ContainsKey(_type) ? hosts[_type] : string.Empty;
        }

        /// <summary>
        /// Api Url取得
        /// </summary>
        public string APIURLBase
        {
            get
            {
                // Each of these properties reads the table at call time, so its value changes
                // after the next registsHosts call.
                return getHost("APIURLBase");
            }
        }
        /// <summary>
        /// アセット取得先URL取得
        /// </summary>
        public string AssetURLBase
        {
            get
            {
                return getHost("AssetURLBase");
            }
        }
        /// <summary>
        /// クリティカル対象 Api Url取得
        /// </summary>
        public string CriticalURLBase
        {
            get
            {
                return getHost("CriticalURLBase");
            }
        }
        /// <summary>
        /// 地図取得先URL取得
        /// </summary>
        public string MapURLBase
        {
            get
            {
                return getHost("MapURLBase");
            }
        }
        /// <summary>
        /// Web(P_NKF0070) Url取得
        /// </summary>
        public string WebURLBase
        {
            get
            {
                return getHost("WebURLBase");
            }
        }
        /// <summary>
        /// WebSocket Url取得
        /// </summary>
        public string WSURLBase
        {
            get
            {
                return getHost("WSURLBase");
            }
        }
    }
}
