/*
 * Static helpers shared across the game. They cover string parsers that fall back to a
 * caller-given default, Unix-time conversion with a server-adjusted clock, and layout values that
 * compare the screen with a 540x960 base. They also provide a name/chat filter driven by master
 * data, mailto links, color unpacking and a serialization-based deep copy. The numeric parsers go
 * through TryParseOrDefault, while the date parsers catch exceptions from DateTime.Parse instead.
 * Now, UtcNow and UnixNow all start from now(), so they share one server offset.
 */
using System.IO;
using UnityEngine;
using TMPro;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.Linq;

namespace Lambda {
    public class Util {

        #region パース関連

        /// <summary>
        /// Matches the signature of the framework's static TryParse methods, so int.TryParse and
        /// the like can be passed as method groups.
        /// </summary>
        public delegate bool TryParse<T, TValue>( T _in, out TValue _out);

        /// <summary>
        /// Try系の汎用メソッド 失敗した場合はデフォルト値を返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="_tp"></param>
        /// <param name="_in"></param>
        /// <param name="_def"></param>
        /// <returns></returns>
        public static TValue TryParseOrDefault<T, TValue>(TryParse<T, TValue> _tp, T _in, TValue _def)
        {
            if (_tp == null)
            {
                throw new System.ArgumentNullException(); // 引数が null かどうか調べる
            }

            // Whatever the parser writes into _out is dropped on failure; for example,
            // TryParseToInt("abc", 7) returns 7.
            TValue _out;

            // Try後に返す
            return _tp(_in, out _out) ? _out : _def;
        }

        /// <summary>
        /// stringからintに変換するだけ
        /// 失敗時は_defの値が返ってくる
        /// </summary>
        /// <param name="_in"></param>
        /// <param name="_def"></param>
        /// <returns></returns>
        public static int TryParseToInt(string _in, int _def = 0)
        {
            // "12" gives 12. "12.5", an empty string, null, or a number too large for int all give
            // _def.
            return TryParseOrDefault<string, int>(int.TryParse, _in, _def);
        }
        public static uint TryParseToUInt(string _in, uint _def = 0)
        {
            return TryParseOrDefault<string, uint>(uint.TryParse, _in, _def);
        }
        public static long TryParseToLong(string _in, long _def = 0)
        {
            return TryParseOrDefault<string, long>(long.TryParse, _in, _def);
        }
        public static ulong TryParseToULong(string _in, ulong _def = 0)
        {
            return TryParseOrDefault<string, ulong>(ulong.TryParse, _in, _def);
        }
        public static float TryParseToFloat(string _in, float _def = 0)
        {
            return TryParseOrDefault<string, float>(float.TryParse, _in, _def);
        }
        public static double TryParseToDouble(string _in, double _def = 0)
        {
            return TryParseOrDefault<string, double>(double.TryParse, _in, _def);
        }

        /// <summary>
        /// デフォルト_defはfalse
        /// </summary>
        /// <param name="_in"></param>
        /// <param name="_def"></param>
        /// <returns></returns>
        public static bool TryParseToBool(string _in, bool _def = false)
        {
            // Only null or empty input gives _def. Any other text that is not "1" or "true" (in
            // any letter case) gives false, even when _def is true.
            if (string.IsNullOrEmpty(_in))
                return _def;

            if (_in == "1")
            {
                return true;
            }
            else if (_in.ToLower() == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 日時文字列をUT(unixtime)に変換する
        /// </summary>
        /// <param name="_in"></param>
        /// <param name="_def"></param>
        /// <returns></returns>
        public static long TryParseToUnixTime(string _in, long _def = 0)
        {
            // DateTime.Parse throws on null or unreadable text, and the catch turns that into
            // _def. Text without a zone offset has Unspecified kind, which DTtoUT converts as
            // local time.
            try
            {
                return DTtoUT(DateTime.Parse(_in));
            }
            catch (Exception)
            {
                return _def;
            }


        }

        public static DateTime TryParseToDateTime(string _in, DateTime _def = new DateTime())
        {
            try
            {
                return DateTime.Parse(_in);
            }
            catch (Exception)
            {
                return _def;
            }
        }

        /// <summary>
        /// Passing null as the default lets callers tell a failed parse apart from a real date.
        /// </summary>
        public static DateTime? TryParseToDateTimeNullable(string _in, DateTime? _def = null)
        {
            try
            {
                return (DateTime?)DateTime.Parse(_in);
            }
            catch (Exception)
            {
                return _def;
            }
        }

        /// <summary>
        /// stringからenumに変換する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_in"></param>
        /// <param name="_def"></param>
        /// <returns></returns>
        public static T TryParseToEnum<T>(string _in, T _def = default(T)) where T : struct
        {
            Type enumType = typeof(T);
            // A struct type that is not an enum, such as int, returns _def instead of throwing.
            if (!enumType.IsEnum) return _def;
            if (string.IsNullOrEmpty(_in)) return _def;

            // Only numeric text is read. Non-numeric text, including member names, gives _def,
            // and numbers with no matching member pass through.
            int value;
            if (!int.TryParse(_in, out value)) return _def;
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// intからenumに変換する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_in"></param>
        /// <param name="_def"></param>
        /// <returns></returns>
        public static T TryParseToEnum<T>(int _in, T _def = default(T)) where T : struct
        {
            Type enumType = typeof(T);
            if (!enumType.IsEnum) return _def;

            // Enum.ToObject accepts numbers with no matching member, so 99 comes back as an
            // unnamed value of T rather than as _def.
            try
            {
                return (T)Enum.ToObject(typeof(T), _in);
            }
            catch (Exception)
            {
                return _def;

            }

        }
        #endregion

        /// <summary>
        /// 文字列が空か否かを判定する。
        /// string -> 文字列の中身が0の場合 -> null -> "" 
        /// </summary>
        /// <param name="s">文字列</param>
        /// <returns>
        /// nullまたは空ならtrue
        /// </returns>
        public static bool isNullOrEmpty(string s)
        {
            if (s == null || s.Length == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool floatSafeEquals(float a, float b)
        {
            // The tolerance is absolute, not scaled by the size of a and b.
            return floatSafeEquals(a, b, 1.192093e-07);
        }

        /// <summary>
        /// 浮動小数点の誤差が出る可能性があるので、
        /// 指定のEPSILONの数値未満なら一致しているとみなして一致するとtrue
        /// EPSILON指定版
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool floatSafeEquals(float a, float b, double epsilon)
        {
            // The comparison is strict, so a difference exactly equal to epsilon counts as
            // unequal.
            if (Mathf.Abs(a - b) < epsilon)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static DateTime EPOCH_TIME_dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// DateTime型のローカルタイムをUT(unixtime)に変換して返す
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static long DTtoUT(DateTime dt)
        {
            // The cast truncates toward zero, so a time 100.9 seconds after EPOCH_TIME_dt gives
            // 100.
            return (long)(dt.ToUniversalTime() - EPOCH_TIME_dt).TotalSeconds;

        }
        /// <summary>
        /// UT(unixtime)をローカルDateTimeに変換して返す
        /// </summary>
        /// <param name="ut"></param>
        public static DateTime UTtoDT(long ut)
        {
            // Reverses DTtoUT, apart from the fraction of a second it dropped. The result has
            // Local kind.
            return (EPOCH_TIME_dt.AddSeconds(ut)).ToLocalTime();
        }

        /// <summary>
        /// ローカル現在時刻 + サーバー時間差分
        /// </summary>
        /// <returns></returns>
        static DateTime now() {
            // ServerTimeDelta is read on every call; for example, a delta of -30 puts Now 30
            // seconds behind DateTime.Now.
            DateTime n = DateTime.Now;
            n = n.AddSeconds(GameController.getInstance.ServerTimeDelta);
            return n;
        }

        /// <summary>
        /// サーバー同期された時間
        /// </summary>
        /// <returns></returns>
        public static DateTime Now {
            get {
                return now();
            }
        }

        /// <summary>
        /// サーバー同期された時間(UTC)
        /// </summary>
        public static DateTime UtcNow {
            get {
                return Now.ToUniversalTime();
            }
        }

        /// <summary>
        /// サーバー同期された時刻のUTを変換
        /// </summary>
        /// <returns></returns>
        public static long UnixNow {
            get {
                return DTtoUT(Now);
            }
        }

        /// <summary>
        /// 時間の値を文字列に変換して返す
        /// </summary>
        /// <returns></returns>
        public static string getTimetoString(int days, int hours, int minutes, int seconds) {
            // Days are folded into hours: 1 day, 2 hours, 3 minutes and 4 seconds gives
            // "26時間03分04秒". The "00" format pads to at least two digits, so 125 hours prints all
            // three.
            const int motomeruKanousei = 24;
            return string.Format("{0}時間{1}分{2}秒"
                , (hours + (days * motomeruKanousei)).ToString("00")
                , minutes.ToString("00")
                , seconds.ToString("00"));
        }

        /// <summary>
        /// 横についてのアスペクト値
        /// </summary>
        /// <returns></returns>
        public static float AspectWidth() {
            // The result reduces to 960 / Screen.height. On 1080x1920 the screen ratio equals
            // 9/16, giving 0.5. On 1080x2160 the ratio is 0.5, giving 0.5 × 0.5 / 0.5625 ≈ 0.444.
            float screenRate = (float)Screen.width / (float)Screen.height;

            float baseRate = 9f / 16f;

            float baseWScale = 540f / Screen.width;

            float aspect = baseWScale * (screenRate / baseRate);

            return aspect;
        }

        /// <summary>
        /// 縦についてのアスペクト値
        /// </summary>
        /// <returns></returns>
        public static float AspectHeight() {
            // Starts from 960 / Screen.height instead. On 1080x2160 that is 0.444, then × 0.5 /
            // 0.5625 ≈ 0.395.
            float screenRate = (float)Screen.width / (float)Screen.height;

            float baseRate = 9f / 16f;

            float baseHScale = 960f / Screen.height;

            float aspect = baseHScale * (screenRate / baseRate);

            return aspect;
        }

        /// <summary>
        /// 余白のサイズが使える画面
        /// </summary>
        /// <returns></returns>
        public static Vector2 AspectSpace() {
            // x is the side margin when a 540x960 frame is fitted to the screen height. y is the
            // negated top/bottom margin when it is fitted to the width. On 1200x1920 this gives
            // (60, about 106.7).
            float aspectH = Screen.height / 960f;
            float aspectW = Screen.width / 540f;

            Vector2 returnV = new Vector2(
                (Screen.width - (540f * aspectH)) / 2,
                -(Screen.height - (960f * aspectW)) / 2
            );

            return returnV;
        }

        /// <summary>
        /// 余白のサイズが使える画面
        /// 横のみ
        /// </summary>
        /// <returns></returns>
        public static float AspectWidthSpace() {
            float aspectH = Screen.height / 960f;
            // Same as the x part of AspectSpace. A screen narrower than 9:16 gives a negative
            // value.
            return (Screen.width - (540f * aspectH)) / 2;
        }

        /// <summary>
        /// 余白のサイズが使える画面
        /// 縦のみ
        /// </summary>
        /// <returns></returns>
        public static float AspectHeightSpace() {
            float aspectW = Screen.width / 540f;
            // Same as the y part of AspectSpace without the sign flip: 1080x2400 scales 960 by 2
            // to 1920, giving 240.
            return (Screen.height - (960f * aspectW)) / 2;
        }

        /// <summary>
        /// ネーム/チャットにNGワードが含まれていたらtrue
        /// 含まれていなかったらfalse
        /// </summary>
        /// <returns>パラメータ</returns>
        public static bool checkNGWord(string text, bool isName = true) {
            // --------------------------------------
            // まず文字数判定
            // --------------------------------------
            if (isName) {
                // Length limits apply to names only and are checked before spaces are removed. An
                // empty name, or one over 10 UTF-16 units, is rejected.
                if (text.Length <= 0) return true;

                int N = 10;
                if (text.Length > N) return true;
            }
            // ---------------------------------
            // 文字数判定終了
            //  ここから　絵文字判定
            // ---------------------------------

            // 絵文字の文字数 = 1文字だが、サロゲートペアで表現される。
                        //文章の文字列から\u3000と半角文字を取り除く
            text = text.Replace(" ", string.Empty).Replace("　", string.Empty);
            // Because spaces are stripped first, the word checks below see "ab c" as "abc". Any
            // surrogate unit, as used by emoji outside the Basic Multilingual Plane, rejects the
            // text.
            foreach (char c in text) {
                if (char.IsSurrogate(c)) {
                    return true;
                }
            }

            // ---------------------------------
            // 絵文字判定終了
            //  ここから NGワード判定
            //  サーバーから取得したDBをもとに判定を行う。
            // ---------------------------------

            // 添字は行わずに、先に絞り込み
            var q = GameManager.getInstance.master.dicNgWordInfo.Where(x => isName ? x.Value.name : x.Value.chat);

            // q keeps only entries flagged for the current mode and is enumerated again by each
            // Any call. Type 0 needs an exact match, 1 a prefix, 2 a suffix and 3 a substring, all
            // ordinal and ignoring case. Any other type never matches.
            if (q.Any()) {
                // 完全一致
                if (q.Any(x => x.Value.type == 0 && text.Equals(x.Value.word, StringComparison.OrdinalIgnoreCase))) {
                    return true;
                }
                // 前方一致
                else if (q.Any(x => x.Value.type == 1 && text.StartsWith(x.Value.word, StringComparison.OrdinalIgnoreCase))) {
                    return true;
                }
                // 後方一致
                else if (q.Any(x => x.Value.type == 2 && text.EndsWith(x.Value.word, StringComparison.OrdinalIgnoreCase))) {
                    return true;
                }
                // 部分一致
                else if (q.Any(x => x.Value.type == 3 && text.IndexOf(x.Value.word, StringComparison.OrdinalIgnoreCase) >= 0)) {
                    return true;
                }
            }

            // いずれかのNGワードにあった場合、trueを返す
            // 無い場合、false
            return false;
        }

        /// <summary>
        /// メーラー送信用リンク
        /// </summary>
        /// <param name="to"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static string makeMailerLink(string to, string subject, string body) {
            // Each part is escaped separately, so characters such as & or ? in the subject or body
            // do not split the query string.
            var safeTo = WWW.EscapeURL(to);
            var safeSubject = WWW.EscapeURL(subject);
            var safeBody = WWW.EscapeURL(body);

            return string.Format(
                "mailto:{0}?subject={1}&body={2}",
                safeTo,
                safeSubject,
                safeBody
            );
        }

        /// <summary>
        /// メーラーを起動してお問い合わせメールを送付する
        /// </summary>
        /// <param name="to"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        public static void openMailer(string to, string subject, string body) {
            Application.OpenURL(
                makeMailerLink(to, subject, body)
            );
        }

        /// <summary>
        /// 2点AとBの間の中心ベクトルを返す
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static Vector3 centerVector3(Vector3 a, Vector3 b) {
            return new Vector3((a.x + b.x) * 0.5f, (a.y + b.y) * 0.5f, (a.z + b.z) * 0.5f);
        }

        /// <summary>
        /// ex) 0xb66748ff を アルファチャンネル付きのUnityのColorに変換する
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static Color GetRGBAColor(uint val) {
            float r, g, b, a;
            const float INV_UINT_8_MAX_MINUS_1 = 1.0f / 255.0f;
            // Values above 0x00ffffff are read as RRGGBBAA; anything else is read as RRGGBB with
            // alpha 1. An RGBA value with a zero red byte, such as 0x00ff00ff, therefore lands in
            // the RGB branch and gives opaque magenta.
            if (val > 0x00ffffff) {
                // RGBA
                r = (float)((val >> 24) & 0x000000ff) * INV_UINT_8_MAX_MINUS_1;
                g = (float)((val >> 16) & 0x000000ff) * INV_UINT_8_MAX_MINUS_1;
                b = (float)((val >> 8) & 0x000000ff) * INV_UINT_8_MAX_MINUS_1;
                a = (float)((val) & 0x000000ff) * INV_UINT_8_MAX_MINUS_1;
            }
            else {
                // RGB
                r = (float)((val >> 16) & 0x000000ff) * INV_UINT_8_MAX_MINUS_1;
                g = (float)((val >> 8) & 0x000000ff) * INV_UINT_8_MAX_MINUS_1;
                b = (float)((val) & 0x000000ff) * INV_UINT_8_MAX_MINUS_1;
                a = 1;
            }
            return new Color(r, g, b, a);
        }

        public static int getIOSVersion() {
            return 1;
        }

        #region Clone

        /// <summary>
        /// Deep Clone
        /// メモリストリーム経由なので若干遅いかも
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T Clone<T>(T source) {
            try {
                // T and everything it references must be serializable by BinaryFormatter; any
                // exception returns default(T).
                using (var stream = new MemoryStream()) {
                    BinaryFormatter formatter = new BinaryFormatter();//　BinaryFormatterの作成
                    formatter.Serialize(stream, source);//Binary Serialize -> Memory State
                    // Deserialize reads from the current position, which after Serialize sits at
                    // the end of the written data.
                    stream.Position = 0;//MemoryStreamInit
                    var sh = (T)formatter.Deserialize(stream);//Deserialize -> Memory State -> Binary
                    return sh;
                }
            }
            catch (Exception) {
                return default(T);
            }
        }

        #endregion Clone

        #region Material 

        /// <summary>
        /// GameObjectに設定されたマテリアルをプロジェクトに存在するマテリアルと差し替える処理
        /// Clone()などされて動的生成されたオブジェクトに使用する
        /// </summary>
        /// <param name="go"></param>
        public static void findAndSetMaterial( GameObject go ) {

            // iphone4をサポートしない意向になり、SharderVariantで足りなくなる事態がまずいのでしない処理。       
        }

        /// <summary>
        /// Materialに設定されたマテリアルをプロジェクトに存在するマテリアルと差し替える処理
        /// </summary>
        /// <param name="mat"></param>
        public static void findAndSetMaterial( Material mat ) {
            // iphone4をサポートしない意向になり、SharderVariantで足りなくなる事態がまずいのでしない処理。            
        }

        /// <summary>
        /// TextMeshのマテリアルを設定
        /// </summary>
        /// <param name="tm"></param>
        public static void findAndSetMaterial( TextMeshProUGUI tm ) {
            // iphone4をサポートしない意向になり、SharderVariantで足りなくなる事態がまずいのでしない処理。      

        }

        #endregion Material
    }

}
