/**
 * @file MapImageLoader.cs
 * @brief MapImageLoader
 */
namespace Lambda
{
    using UnityEngine;
    using UnityEngine.Networking;
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using System.IO;

    public class MapImageLoader : MonoBehaviour {

        /// <summary>
        /// Selects which of the two independent tile lists a call works on: CURRENT uses
        /// m_currentMapTextures and BASE uses m_baseMapTextures.
        /// </summary>
        public enum PLACE {
            CURRENT,
            BASE
        }
        /// <summary>
        /// Load record for one tile. isDone is set once a texture is read from the cache or
        /// downloaded. isError marks a failed download, a payload under FILE_MIN_SIZE, or a cache
        /// file that disappeared. isExsit marks a tile already held in the list during the current
        /// request, and isDelete marks entries for DestroyOlddMapImage. isLocal means the tile came
        /// from the cache file, and isCache is set when a successfully loaded entry is appended.
        /// </summary>
        [System.Serializable]
        public class MapTexInfo {
            public bool isDone;
            public bool isError;
            public int tileX;
            public int tileY;
            public Texture2D texture;
            public bool isLocal;
            public bool isCache;
            public bool isDelete;
            public bool isExsit;
            public MapTexInfo(int size) {
                this.isDone  = false;
                this.isError = false;
                this.tileX   = 0;
                this.tileY   = 0;
                this.isLocal = false;
                this.isCache = false;
                this.isDelete = false;
                this.isExsit = false;
            }
        }


        [SerializeField]
        private List<MapTexInfo> m_currentMapTextures = null;
        [SerializeField]
        private List<MapTexInfo> m_baseMapTextures    = null;

        /// <summary>
        /// Request generation counter. Each loadMapImage call increments it, and every coroutine
        /// captures the value when it starts. A coroutine stops through isNowCreateCount once a
        /// newer call has raised the counter, so only the latest request changes the lists or
        /// invokes its callback.
        /// </summary>
        private int m_createCount = 0;

        /// <summary>
        /// requestコルーチンのタイムアウト時間。
        /// </summary>
        private const float m_requestTimeOut = 20f;

        /// <summary>
        /// request失敗時のリトライ回数。
        /// </summary>
        private const int m_requestRetryCount = 2;
        private DateTime m_startCreateTime;

        public DateTime startCreateTime {
            get {
                return m_startCreateTime;
            }
            set {
                m_startCreateTime = value;
            }
        }

        //元ファイル サイズ600byte、サイズ600byteのペラ地図。
        private int m_texSize = 256;
        /// <summary>
        /// Payloads smaller than this many bytes are flagged as errors and are never written to the
        /// cache folder.
        /// </summary>
        private int FILE_MIN_SIZE = 600;
        /// <summary>
        ///  地図画像の読み込みを開始する
        /// </summary>
        public bool loadMapImage( PLACE place, int[,] tiles, Action<bool> complete ) {
            // tiles is an N×2 array: tiles[i,0] is the tile X and tiles[i,1] the tile Y, at the
            // zoom fixed in createMapImage.
            int tileNum = tiles.GetLength(0);
            // Incremented before any early return, so even an empty request cancels a load still
            // running for an earlier call.
            m_createCount++;

            List<MapTexInfo> newlist = new List<MapTexInfo>();
            List<MapTexInfo> exsitList = getMapTexInfoList(place);
            bool isLoadMapDataExsit = false;

            for (int i = 0; i < tileNum; i++) {
                // A tile already in the list is flagged on both sides. The old entry gets isExsit
                // so the sweep at the end keeps it, and the new entry gets isExsit so
                // createMapImage neither loads nor appends it. Duplicate coordinates in tiles each
                // get their own new entry.
                MapTexInfo getInfo = exsitList.FirstOrDefault(a => {
                    return a.tileX == tiles[i, 0] && a.tileY == tiles[i, 1];
                });
                isLoadMapDataExsit = (getInfo != null);
                if (isLoadMapDataExsit) getInfo.isExsit = isLoadMapDataExsit;

                MapTexInfo mapInfo = new MapTexInfo(m_texSize);
                mapInfo.tileX = tiles[i, 0];
                mapInfo.tileY = tiles[i, 1];
                mapInfo.isExsit = isLoadMapDataExsit;
                newlist.Add(mapInfo);
            }
            // Empty input completes synchronously with true and starts no coroutine. The method
            // returns true in every case.
            if(newlist.Count == 0) {
                if (complete != null) complete(true);
                return true;
            }

            StartCoroutine(createMapImage(newlist, exsitList, tiles, complete));
            return true;
        }

        /// <summary>
        /// Destroys the textures of entries that the last successful sweep in createMapImage marked
        /// isDelete, and returns how many entries were removed. It iterates from the end so that
        /// removals do not shift entries still to be visited.
        /// </summary>
        public int DestroyOlddMapImage( PLACE place) {
            List<MapTexInfo> mapTex = getMapTexInfoList(place);
            int count = 0;
            for (int i = mapTex.Count-1; i >= 0; i--) {
                if (mapTex[i].isDelete) {
                    Destroy(mapTex[i].texture);
                    mapTex[i].texture = null;
                    mapTex.Remove(mapTex[i]);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Texture2D情報取得
        /// </summary>
        public Texture2D getMapTexture( PLACE place, int tileX, int tileY) {
            // The first matching entry wins. An errored tile gets a fresh blank texture of
            // m_texSize named "error_panel" on every call. An entry that is still loading returns
            // its null texture, and an unknown tile returns null.
            List<MapTexInfo> mapTex = getMapTexInfoList(place);
            if (mapTex == null) return null;
            for (int i = 0; i < mapTex.Count; i++) {
                if (mapTex[i].tileX == tileX && mapTex[i].tileY == tileY) {
                    if (mapTex[i].isError) return new Texture2D(m_texSize, m_texSize) { name = "error_panel" };
                    else return mapTex[i].texture;
                }
            }
            return null;
        }

        /// <summary>
        /// Destroys any textures left in the serialized lists and replaces both lists with empty
        /// ones before use.
        /// </summary>
        private void Awake() {
            TextureRemove();
        }

        public void TextureRemove() {
            foreach (var tex in m_currentMapTextures) {
                Destroy(tex.texture);
                tex.texture = null;
            }
            foreach (var tex in m_baseMapTextures) {
                Destroy(tex.texture);
                tex.texture = null;
            }
            m_currentMapTextures = new List<MapTexInfo>();
            m_baseMapTextures = new List<MapTexInfo>();
        }


        /// <summary>
        /// 地図画像を生成（コルーチン）
        /// </summary>
        private IEnumerator createMapImage(List<MapTexInfo> newlist, List<MapTexInfo> exsitList,int[,] tiles, Action<bool> complete ) {
            // The generation this load belongs to. It is compared with m_createCount every frame
            // to detect that a newer loadMapImage call has taken over.
            int nowCount = m_createCount;

            //ズーム
            int zoom = 18;

            // The zoom of 18 must match the value hard-coded in getMapUrlfromTile and passed to
            // writeMapImage, because it is part of the cache file name.
            m_startCreateTime = Util.Now;
            List<Coroutine> startedRoutines = new List<Coroutine>();

            for (int i = 0; i < newlist.Count; i++) {
                if (newlist[i].isExsit) continue;

                //キャッシュが存在した場合
                if (isFileExists(m_texSize, zoom, newlist[i].tileX, newlist[i].tileY)) {
                    // readMapImage never yields before it finishes, so a cached tile is fully
                    // loaded inside this StartCoroutine call. Downloads run across frames.
                    startedRoutines.Add(StartCoroutine(readMapImage(newlist[i], m_texSize, zoom, newlist[i].tileX, newlist[i].tileY)));
                }
                //キャッシュが無い場合
                else {
                    startedRoutines.Add(StartCoroutine(requestMapImage(newlist[i], nowCount)));
                }
            }
            //地図をすべて取得完了したら終了
            while (!isCompTex(newlist)) {
                //別のコルーチンが走ってたら終了
                if (!isNowCreateCount(nowCount)) {
                    // Stops silently: no callback runs and neither list changes, leaving the newer
                    // request to finish.
                    yield break;
                }
                // A single failed tile fails the whole request. When a callback exists, the new
                // entries are appended, failed ones included, so getMapTexture returns error
                // panels for them. Every loader started here is then stopped.
                if (isErrorTex(newlist)) {
                    if (complete != null) {
                        for (int i = 0; i < newlist.Count; i++) {
                            exsitList.Add(newlist[i]);
                        }
                        complete(false);
                    }
                    foreach (Coroutine routine in startedRoutines) {
                        if (routine != null) StopCoroutine(routine);
                    }
                    yield break;
                }
                // Polls once per frame.
                yield return null;
            }
            // Sweep after success. Existing entries not requested this time get isDelete, and
            // isExsit is reset on all of them for the next request. The sweep must run before the
            // new entries are appended; their isExsit is false, so they would otherwise be marked
            // for deletion. Example: the list holds A and B and the request is B and C. A becomes
            // isDelete, B stays, and C is appended.
            for (int i = 0; i < exsitList.Count; i++) {
                exsitList[i].isDelete = !exsitList[i].isExsit;
                exsitList[i].isExsit = false;
            }
            for (int i = 0; i < newlist.Count; i++) {
                if (!newlist[i].isExsit) {
                    newlist[i].isCache = true;
                    exsitList.Add(newlist[i]);
                }
            }
            if (complete != null) complete(true);
        }
        /// <summary>
        /// True when every entry that needed loading has isDone. Entries flagged isExsit are
        /// ignored, so an empty or all-existing list counts as complete.
        /// </summary>
        private bool isCompTex(List<MapTexInfo> list) {
            for (int i = 0; i < list.Count; i++) {
                if (!list[i].isExsit) {
                    if (!list[i].isDone) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True as soon as any entry that needed loading has isError.
        /// </summary>
        private bool isErrorTex(List<MapTexInfo> list) {
            for (int i = 0; i < list.Count; i++) {
                if (!list[i].isExsit) {
                    if (list[i].isError) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 地図画像を取得（コルーチン）
        /// </summary>
        private IEnumerator requestMapImage(MapTexInfo info ,int createCount) {
            //成功したらtrue
            bool isSuccess = false;

            string url = getMapUrlfromTile(info.tileX, info.tileY);

            //リトライ分成功するまで取得
            for (int i = 0; i < m_requestRetryCount; i++) {
                // Makes up to m_requestRetryCount attempts, each with a new request, a
                // DownloadHandlerTexture and a 20-second timeout. A network or HTTP error, or a
                // handler that has not finished, moves on to the next attempt.
                UnityWebRequest wr = new UnityWebRequest(url);
                DownloadHandlerTexture textD = new DownloadHandlerTexture();
                wr.downloadHandler = textD;
                wr.timeout = (int)m_requestTimeOut;

                // The generation is checked once the send completes. A superseded request
                // therefore leaves info untouched and makes no further attempts.
                yield return wr.SendWebRequest();
                //別のコルーチンが走ってたら終了
                if (!isNowCreateCount(createCount)) {
                    wr = null;
                    yield break;
                }
                //ネットワークエラーの場合はスキップ
                if (wr.isNetworkError || wr.isHttpError) {
                    continue;
                }
                //読み込みが終わらない場合はスキップ
                if (!textD.isDone) {
                    continue;
                }

                isSuccess = true;

                //テクスチャ取得
                info.texture = textD.texture;
                info.texture.wrapMode = TextureWrapMode.Clamp;
                info.isDone = true;

                // An undersized payload still sets the texture and isDone, but it also sets
                // isError. writeMapImage applies the same size test and will not cache it.
                if (FILE_MIN_SIZE > wr.downloadHandler.data.Length) {
                    info.isError = true;
                }
                //ファイルを書き込んで終了
                StartCoroutine(writeMapImage(wr.downloadHandler.data, m_texSize, 18, info.tileX, info.tileY));
                break;
            }
            //リトライ回数分取得できなかった場合
            if (!isSuccess) {
                // When every attempt fails, isDone stays false and isError is set, which
                // isErrorTex then detects.
                info.isError = true;
            }
        }

        private string getMapUrlfromTile(int tileX, int tileY) {
            // If MapURLBase has not been registered, getHost returns an empty string and the URL
            // is only the path. Example: base "H" and tile 232,103 give "H/18/232/103".
            string host = Net.NetEnv.instance.getHost("MapURLBase");
            int zoom = 18;
            host += "/" + zoom + "/" + tileX + "/" + tileY;
            return host;
        }

        private bool isFileExists(int size, int zoom, int tileX, int tileY) {
            string path = getPath();
            string fullpath = getFullPath(path, size, zoom, tileX, tileY);
            if (File.Exists(fullpath)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 地図画像を書き込み（コルーチン）
        /// </summary>
        private IEnumerator writeMapImage(byte[] tex, int size, int zoom, int tileX, int tileY) {

            string path = getPath();

            string fullpath = getFullPath(path, size, zoom, tileX, tileY);
            
            // Creates the cache folder on the first write.
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }

            //元ファイル サイズ600byte
            bool isError = FILE_MIN_SIZE > tex.Length;

            //取得直前まで異常が確認されていない場合に保存
            if (tex != null && !isError) {
                // The file is written synchronously. The single yield only lets the coroutine end
                // on the next frame.
                File.WriteAllBytes(fullpath, tex);
            }

            yield return null;
        }


        /// <summary>
        /// 地図画像のキャッシュ削除デバッグ用
        /// </summary>
        [ContextMenu("Map_Cash_Delete")]
        public static void deleteCacheMapImage() {

            // Deletes the same folder that getPath returns, recursively, so every tile is
            // downloaded again on its next request.
            string foldername = "m";
            string path = Application.temporaryCachePath + "/" + foldername;
            if (Directory.Exists(path)) {
                Directory.Delete(path,true);
            }
        }


        /// <summary>
        /// 地図画像を読み込み（コルーチン）
        /// </summary>
        private IEnumerator readMapImage(MapTexInfo info, int size, int zoom, int tileX, int tileY) {
            string path = getPath();
            string fullpath = getFullPath(path, size, zoom, tileX, tileY);

            // A missing file marks the tile as failed, with no download fallback.
            if (!File.Exists(fullpath)) {
                info.isError = true;
                yield break;
            }

            byte[] pngBytes = File.ReadAllBytes(fullpath);

            // LoadImage replaces the size and format with those of the stored PNG, so the initial
            // size only matters until the image is loaded.
            info.texture = new Texture2D(size, size, TextureFormat.ARGB32, false);
            info.texture.LoadImage(pngBytes);
            info.texture.wrapMode = TextureWrapMode.Clamp;
            info.isDone = true;
            info.isLocal = true;
        }

        /// <summary>
        /// 地図情報リスト取得
        /// </summary>
        private List<MapTexInfo> getMapTexInfoList(PLACE p) {
            if (p == PLACE.BASE) {
                return m_baseMapTextures;
            }
            else {
                return m_currentMapTextures;
            }
        }

        /// <summary>
        /// Stays true for the latest request. It becomes false once loadMapImage has raised
        /// m_createCount above the captured value.
        /// </summary>
        private bool isNowCreateCount(int thisCount) {
            if( thisCount < m_createCount) {
                return false;
            }
            return true;
        }


        /// <summary>
        /// map画像パス取得(保存)
        /// </summary>
        private string getPath() {

            string foldername = "m";

            return Application.temporaryCachePath + "/" + foldername ;
        }
        /// <summary>
        /// map画像フルパス取得
        /// </summary>
        private string getFullPath(string path, int size, int zoom, int tileX, int tileY ) {
            // Example: size 256, zoom 18 and tile 232,103 give
            // "<temporaryCachePath>/m/256_18_232_103.png". Size and zoom are both part of the key.
            string filename = size + "_" + zoom + "_" + tileX + "_" + tileY + ".png";
            return path + "/" + filename;
        }
    }
}
