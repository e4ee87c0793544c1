/*
 * Wraps Unity's Input.location service: it starts and stops the service, waits for it to leave
 * Initializing, and reports a latitude/longitude pair through a callback. CurrentLocationUpdate is
 * the main entry. It checks fake-location detection and the user's GPS setting, then either uses
 * the last reading at once when the service is running or runs LocationUpdateStart with a timeout.
 * Each path passes m_location through LocationUpdate, which writes it into m_currentLocation and
 * substitutes default coordinates for zero values, then hands GetLocation to the callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;

namespace Lambda
{
    public class LocationManager : MonoBehaviour
    {

        public delegate void GetLocationCallBack(bool ret, LocationInfo location, LocationServiceStatus status);

        /** シングルトンパターン */
        static LocationManager m_instance;

        /** 座標*/
        LocationInfo m_location;

        /** 座標取得ステータス */
        LocationServiceStatus m_status;
        
        /**
         * コンストラクタ
         */
        public LocationManager()
        {
        }

        /// <summary>
        /// Returns null until some LocationManager has run Awake; Initialize creates one.
        /// </summary>
        public static LocationManager getInstance {
            get {
                if (m_instance == null) {
                    return null;
                }
                return m_instance;
            }
        }

        public MapUtility.LatLon GetLocation {
            // Callers get the result of Util.Clone on m_currentLocation, while DebugFakeLocation
            // returns the field itself.
            get { return Util.Clone(m_currentLocation);  }
        }

        /// <summary>
        /// Starts at 0,0, which LocationUpdate treats as missing and replaces with the default
        /// pair.
        /// </summary>
        private MapUtility.LatLon m_currentLocation = new MapUtility.LatLon(0, 0);
        
        const float InitializeTimeOut = 5f;
        FakeLocationCheck FakeLocationCheck = new FakeLocationCheckByPlatform();
        CallNativeScreen NativeScreen = new CallNativeScreenByPlatform();

        private bool m_isFakeLocationDebugModeEnabled = false;

        /// <summary>
        /// 疑似ロケーションデバッグモードで起動するか調査する
        /// True指定で、疑似ロケーションを利用する
        /// </summary>
        public bool IsFakeLocationDebugModeEnabled
        {
            get
            {
                return this.m_isFakeLocationDebugModeEnabled;
            }
            set
            {
                this.m_isFakeLocationDebugModeEnabled = value;
            }
        }

        /// <summary>
        /// As a double this float widens to 35.681236267089844, the same default latitude that
        /// LocationUpdate writes; the longitude default below likewise widens to
        /// 139.76712036132812.
        /// </summary>
        private float debugLatitude = 35.681236f;

        public float DebugLatitude
        {
            get
            {
                return this.debugLatitude;
            }
            set
            {
                this.debugLatitude = value;
            }
        }

        private float debugLongitude = 139.76712f;

        public float DebugLongitude
        {
            get
            {
                return this.debugLongitude;
            }
            set
            {
                this.debugLongitude = value;
            }
        }

        private bool m_isFakeLocationConfirmationEnabled = true;

        public bool IsFakeLocationConfirmationEnabled
        {
            get
            {
                return this.m_isFakeLocationConfirmationEnabled;
            }
            set
            {
                this.m_isFakeLocationConfirmationEnabled = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // True only when the user has GPS turned on and IsFakeLocationDisabled holds.
                return this.IsGPSEnabled && this.IsFakeLocationDisabled;
            }
        }

        public bool IsGPSEnabled
        {
            get
            {
                return Input.location.isEnabledByUser;
            }
        }

        public bool IsFakeLocationDisabled
        {
            get
            {
                // With confirmation turned off this is true without consulting the check; with it
                // on, which is the default, the platform check decides.
                return !this.IsFakeLocationConfirmationEnabled || this.FakeLocationCheck.IsFakeLocationDisabled;
            }
        }


        private void Awake()
        {
            m_instance = this;
        }


        /// <summary>
        /// インスタンス生成
        /// </summary>
        public static bool Initialize()
        {
            // Looks up by object name, as LoadManager.Initialize does, and returns false if such
            // an object already exists.
            if (GameObject.Find("LocationManager") == null)
            {
                var g = new GameObject("LocationManager", new System.Type[] { typeof(LocationManager) });
                DontDestroyOnLoad(g);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ロケーション取得機能を起動させる
        /// OSの起動している場合はステータスをRUNNINGにする
        /// </summary>
        /// <returns></returns>
        public bool StartLoaction()
        {
            bool ret = false;
            //ユーザのGPS設定が「有効」か
            bool enable = Input.location.isEnabledByUser;
            // The status is read before the enabled check, so m_status is refreshed even when this
            // returns false.
            m_status = Input.location.status;

            if (!enable)
            {
                return ret;
            }

            switch (m_status)
            {
                //0:OS側にてロケーションサービスが止まっている状態
                case LocationServiceStatus.Stopped:

                    float desiredAccuracyInMeters = 10;
                    float updateDistanceInMeters = 10;
                    // Requests 10 m accuracy and a 10 m update distance; true is returned as soon
                    // as the start is requested, without waiting for Running.
                    Input.location.Start(desiredAccuracyInMeters, updateDistanceInMeters);
                    m_status = Input.location.status;

                    ret = true;
                    break;

                //2:ロケーション情報を取得できた場合
                case LocationServiceStatus.Running:
                    ret = true;
                    break;

                //1:OS側にてロケーションサービスが起動中の状態
                case LocationServiceStatus.Initializing:
                    ret = true;
                    break;

                //3:なんからの問題が発生している状態
                case LocationServiceStatus.Failed:
                    // Once GPS is enabled, Failed is the only status that gives false.
                    ret = false;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// OS側のロケーション取得機能を停止する
        /// ユーザーアクションが必要なことに使用する。
        /// </summary>
        public void StopLocation()
        {
            Input.location.Stop();
        }

        /// <summary>
        /// ステータスを取得する
        /// StartLoaction()より前に取得するとStoppedを返し
        /// StartLoactionの結果によりRunningまたはInitializingを返す
        /// 何らかの問題が発生した場合にFailedを返す
        /// </summary>
        /// <returns></returns>
        public LocationServiceStatus GetStatus()
        {
            m_status = Input.location.status;

            return m_status;
        }

        /// <summary>
        /// GPSがオンになっているかを確認
        /// GPSがオンになっているかだけを取得＝GPSが取得可能かではない
        /// </summary>
        /// <returns></returns>
        public bool GetIsEnableByUser()
        {
            return Input.location.isEnabledByUser;
        }

        /// <summary>
        /// ロケーション情報更新
        /// このメソッド内でcallbackを実行する
        /// ステータスが「Running（2を返す）」ならLocationServiceStatusの値と現GPS座標をcallbackへ渡す
        /// ステータスが「Running（以外）」ならタイムアウト付きで複数回（デフォルト5秒）呼び出し、タイムアウトを迎えた場合、最終GPS情報＋最終ステータスをcallbackへ渡す
        /// StopLocationを実施するとステータスは必ずStoppedになり、最終GPS情報はInitializing状態のものを返す
        /// </summary>
        /// <param name="callback">コールバック</param>
        public void CurrentLocationUpdate(Action<bool, MapUtility.LatLon, LocationServiceStatus> callback, bool onCompleteStopGPS = false)
        {
            // A detected fake location is reported before the GPS setting is looked at, and both
            // of these branches report false with the stored m_location rather than a fresh
            // reading.
            if(!this.IsFakeLocationDisabled)
            {
                this.m_status = Input.location.status;
                // Before any reading, m_location holds zero coordinates, so the callback then
                // receives the default position.
                this.LocationUpdate(this.m_location.latitude, this.m_location.longitude);
                callback(false, GetLocation, m_status);

                if (onCompleteStopGPS)
                {
                    this.StopLocation();
                }
                return;
            }

            if (!this.IsGPSEnabled)
            {
                this.m_status = Input.location.status;
                this.LocationUpdate(this.m_location.latitude, this.m_location.longitude);
                callback(false, GetLocation, this.m_status);

                if (onCompleteStopGPS)
                {
                    this.StopLocation();
                }
                return;
            }
            
            // A running service gives its last reading at once; the callback runs synchronously in
            // these three branches and otherwise runs later from the coroutine.
            if (Input.location.status == LocationServiceStatus.Running)
            {
                this.m_location = LocationLastData();
                this.LocationUpdate(this.m_location.latitude, this.m_location.longitude);
                // The flag is true here, while the status passed is the m_status last stored,
                // which this branch does not refresh.
                callback(true, GetLocation, this.m_status);

                if (onCompleteStopGPS)
                {
                    this.StopLocation();
                }
                return;
            }
            
            StartCoroutine(LocationUpdateStart(callback, onCompleteStopGPS));
        }

        public void OpenGPSSettings()
        {
            this.NativeScreen.OpenGPSSettings();
        }

        public void LocationUpdate(double latitude, double longitude)
        {
            // Reads m_location rather than the arguments; every caller here passes m_location's
            // own fields.
            m_currentLocation.lat = this.m_location.latitude;
            m_currentLocation.lon = this.m_location.longitude;

            // A latitude or longitude of exactly 0 counts as missing and the default coordinates
            // are used.
            if(GetLocation.lat == 0 || GetLocation.lon == 0)
            {
                // Both coordinates are replaced together, so a reading with latitude 35.6 and
                // longitude 0 becomes the full default pair.
                m_currentLocation.lat = 35.681236267089844;
                m_currentLocation.lon = 139.76712036132812;
            }
        }

        /// <summary>
        /// 最終取得情報をとりあえず返す
        /// </summary>
        /// <returns></returns>
        LocationInfo LocationLastData()
        {
            // Also overwrites m_location, so the caller's return value and the stored reading are
            // the same.
            this.m_location = Input.location.lastData;
            return this.m_location;
        }

        /// <summary>
        /// タイムアウト付きでロケーション情報を取得する
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        IEnumerator LocationUpdateStart(Action<bool, MapUtility.LatLon, LocationServiceStatus> callback, bool onCompleteStopGPS)
        {
            float interval = 1f;
            float timeOut = 5f;

            // Only a stopped service is started here; a service still Initializing goes straight
            // to the wait loop.
            if (Input.location.status == LocationServiceStatus.Stopped)
            {
                bool ret = StartLoaction();

                if (!ret)
                {
                    this.m_location = LocationLastData();
                    this.LocationUpdate(this.m_location.latitude, this.m_location.longitude);

                    m_status = Input.location.status;
                    // The start was refused, so the last data is reported with false.
                    callback(false, GetLocation, m_status);

                    if (onCompleteStopGPS)
                    {
                        this.StopLocation();
                    }

                    yield break;
                }
            }

            float elapsedTime = 0;

            while (true)
            {
                //ロケーションサービスが初期化中でなければ、ループを抜ける
                if (Input.location.status != LocationServiceStatus.Initializing)
                {
                    break;
                }

                // Checked before each wait: the waits run at elapsed 0, 1 and so on up to 5, and
                // the check at 6 breaks, so the loop waits six seconds at most.
                if (timeOut < elapsedTime)
                {
                    break;
                }

                // Real-time waits ignore Time.timeScale, so the timeout still runs while the game
                // is paused.
                yield return new WaitForSecondsRealtime(interval);
                elapsedTime += interval;
            }

            this.m_location = LocationLastData();
            this.LocationUpdate(this.m_location.latitude, this.m_location.longitude);

            m_status = Input.location.status;
            // Only Running counts as success; a timeout still in Initializing, or a Failed status,
            // reports false with whatever lastData holds.
            callback((m_status == LocationServiceStatus.Running), GetLocation, m_status);

            if (onCompleteStopGPS)
            {
                this.StopLocation();
            }
        }

        public MapUtility.LatLon DebugFakeLocation()
        {
            // Returns the stored field itself rather than the Util.Clone result that GetLocation
            // gives.
            return this.m_currentLocation;
        }
    }
}
