/*
 * Lays out an 8 by 8 grid of map tile planes around a latitude and longitude at zoom 18. It asks
 * MapImageLoader for their textures and, once they arrive, shows the new tiles, points the camera
 * at the position and destroys the previous tile set. The grid's world-local origin corresponds to
 * centerLatLon, which is the reference for every conversion here between coordinates and positions
 * (soul effects, bird markers, GetPosition, GetLatLng), so initMap must run before any of them.
 * DrawMapSoul overlays UI soul effects, up to five bird markers and a scrolling message from
 * server map data. MapTile pairs a tile renderer with its creation time, and BattleRangeInfo holds
 * attack range settings and tests whether a target actor lies inside a circle, fan or rotated box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lambda
{
    public class GenerateMapInfinite : MonoBehaviour
    {
        [Header("Target")]
        public MeshRenderer m_createPlane;

        public GameObject m_target = null;
        public bool m_enableTargetTrans = false;
        public Transform m_targetTrans = null;

        /// <summary>
        /// Only the first element is used, as the prefab cloned once per soul in DrawMapSoul.
        /// </summary>
        [SerializeField]
        private GameObject[] m_SoulEffect = null;
        /// <summary>
        /// Grid offset in world units, reset to zero by initMap before any tile is placed.
        /// </summary>
        public Vector3 m_startPos;

        [ReadOnly]
        public Vector3 m_offset;

        /// <summary>
        /// Fractional tile coordinates of the position at zoom 18; the integer parts become
        /// baseTilePosX and baseTilePosZ, and the full value is passed to getDirectionInMapTile.
        /// </summary>
        public Vector2 baseTilePosVec;
        public int baseTilePosX;   // Xタイル座標
        public int baseTilePosZ;   // Zタイル座標
        /// <summary>
        /// Each is 0 or 1, set in initMap from the quadrant, and shifts both the loop range and the
        /// placement of every tile by one tile.
        /// </summary>
        public int offsetTileX;    // 基準タイルを中心にするための補正
        public int offsetTileZ;    // 基準タイルを中心にするための補正

        //緯度経度変換用
        [Header("緯度経度")]
        public MapUtility.LatLon baseLatLon;    //タイル左上の緯度経度
        public MapUtility.LatLon baseCenterLatLon;
        /// <summary>
        /// Latitude and longitude of the grid's world-local origin (0, 0), computed in initMap.
        /// </summary>
        public MapUtility.LatLon centerLatLon;
        public const double startLat = 35.694807;
        public const double startLon = 139.706697;

        public DIRINMAPTILE baseDirInMapTile;   // 中心座標が含まれているタイルの描画象限
        /// <summary>
        /// Counts calls to MapImageError and is reset to 0 once it passes m_ErrorMaxRetryCount.
        /// </summary>
        private int m_ErrorRetryCount;

        //ガチャを引けるポイントに表示
        [SerializeField]
        private GameObject m_Bird = null;

        [SerializeField]
        [Range(1f, 100f)]
        private float m_particleSize;

        [SerializeField]
        private GameObject m_ShareSoulParent = null;

        [SerializeField, Header("MapImageLoader")]
        private MapImageLoader m_mapImageLoder;

        /// <summary>
        /// Bird clones made in DrawMapSoul, destroyed at the start of its next call.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_BirdList = new List<GameObject>();

        /// <summary>
        /// Soul effect instances from DrawMapSoul, destroyed on the next DrawMapSoul or
        /// ReplacementMap; entries may already be destroyed, hence the null checks wherever it is
        /// walked.
        /// </summary>
        private List<GameObject> m_MpaItemList = new List<GameObject>();

        [SerializeField]
        private UIMapEffect m_Effect = null;

        [Header("タイル設定")]
        //カメラの視認範囲をタイルの数（edge:エッジ）で決める
        private int m_halfTilesX = 4;
        private int m_halfTilesZ = 4;

        /// <summary>
        /// Tiles currently on screen, keyed by GetTileName; replaced as a whole by ReplacementMap
        /// once a new set has loaded.
        /// </summary>
        public Dictionary<string, MapTile> m_tiles = new Dictionary<string, MapTile>();

        //エラー限界
        private int m_ErrorMaxRetryCount = 2;

        //-------------------------------------------------------------
        [ReadOnly]
        public double lat = startLat;
        /// <summary>
        /// lat and lon keep the position last passed to initMap; MapImageError reuses them to
        /// redraw the same place.
        /// </summary>
        [ReadOnly]
        public double lon = startLon;

        /// <summary>
        /// Resets this object and m_startPos to the world origin and converts the position to
        /// zoom-18 tile coordinates. It then picks one-tile offsets from the quadrant of the base
        /// tile that the position lies in, derives centerLatLon and builds the grid. Calling it
        /// again builds a whole new grid, while the old one stays visible until the new textures
        /// load.
        /// </summary>
        public void initMap(double initLat, double initLon,MapImageLoader.PLACE place = MapImageLoader.PLACE.CURRENT)
        {
            lat = initLat;
            lon = initLon;
            //地図の縮小度合い ズームレベル
            int zoom = 18;
            //原点追加
            this.gameObject.transform.position = Vector3.zero;

            m_startPos = Vector3.zero;

            //タイル座標取得
            baseTilePosVec = MapUtility.getLatLonToTilePos(lat, lon, zoom);

            //緯度経度取得
            baseTilePosX = (int)baseTilePosVec.x;
            baseTilePosZ = (int)baseTilePosVec.y;
            baseLatLon = MapUtility.getTilePosToLatLonPos(baseTilePosX, baseTilePosZ, zoom);  //端だけの緯度経度
            baseCenterLatLon = MapUtility.getTilePosToLatLon(baseTilePosVec.x, baseTilePosVec.y, zoom);  //中心の緯度経度

            baseDirInMapTile = MapUtility.getDirectionInMapTile(baseTilePosVec.x, baseTilePosVec.y);

            //右下
            switch (baseDirInMapTile)
            {
                case DIRINMAPTILE.RDOWN:
                    offsetTileX = 1;
                    offsetTileZ = 0;
                    break;

                    //右上
                case DIRINMAPTILE.RUP:
                    offsetTileX = 1;
                    offsetTileZ = 1;
                    break;

                    //左下
                case DIRINMAPTILE.LDOWN:
                    offsetTileX = 0;
                    offsetTileZ = 0;
                    break;

                    //左上
                case DIRINMAPTILE.LUP:
                    offsetTileX = 0;
                    offsetTileZ = 1;
                    break;
            }

            // createTileMap puts tile column baseTilePosX + offsetTileX at local x 0 to 30 and
            // tile row baseTilePosZ - offsetTileZ at local z 0 to 30. In standard tile numbering,
            // where the row index grows southward, the corner of the tile one row higher is that
            // local (0, 0); for LDOWN it is tile (baseX, baseZ + 1), the base tile's south-west
            // corner.
            centerLatLon = MapUtility.getTilePosToLatLonPos(baseTilePosX + offsetTileX, baseTilePosZ + (1 - offsetTileZ), zoom);

            createTileMap(place);
        }

        /// <summary>
        /// Instantiates one hidden plane per grid cell, 30 world units apart, records each tile's
        /// index pair and hands both to MapTextureLoad. Only once loading finishes does the
        /// callback recentre the camera, swap the new tiles into m_tiles and let the loader drop
        /// the old images, so the previous map stays visible meanwhile.
        /// </summary>
        private void createTileMap(MapImageLoader.PLACE place = MapImageLoader.PLACE.CURRENT)
        {
            Dictionary<string, MapTile> newMapTile = new Dictionary<string, MapTile>();
            // One timestamp is shared by every tile of this batch.
            float creationTime = Time.realtimeSinceStartup;
            int[,] tiles = new int[(m_halfTilesX + m_halfTilesZ) * (m_halfTilesX + m_halfTilesZ), 2];
            int tileIndex = 0;

            //タイルを生成する範囲（四角）を決めます
            for (int x = -m_halfTilesX + offsetTileX; x < m_halfTilesX + offsetTileX; x++)
            {
                for (int z = -m_halfTilesZ + offsetTileZ; z < m_halfTilesZ + offsetTileZ; z++)
                {
                    //生成位置
                    Vector3 mapPos = new Vector3(x * 30 + m_startPos.x, 0, z * 30 + m_startPos.z);
                    //地図のタイルを生成
                    MeshRenderer instantiatedTile = Instantiate(m_createPlane, mapPos, Quaternion.identity) as MeshRenderer;

                    //地図ロード完了までは非表示
                    instantiatedTile.gameObject.SetActive(false);
                    instantiatedTile.transform.rotation = Quaternion.Euler(0, 0, 0);

                    //親の設定
                    instantiatedTile.transform.SetParent(this.transform, false);
                    // After parenting in local space, the 15 unit shift centres the plane in its
                    // 30 unit cell and the offset shift pulls the grid back; e.g. offsetTileX = 1
                    // and x = 1 give 30 + 15 - 30 = 15, the middle of local 0 to 30.
                    instantiatedTile.transform.localPosition += new Vector3(15f, 0, 15f);
                    instantiatedTile.transform.localPosition += new Vector3(-30 * offsetTileX, 0, -30 * offsetTileZ);

                    float objScale = 0.3f;
                    instantiatedTile.transform.localScale = new Vector3(objScale, 1, objScale);

                    // World z grows as the tile row index falls, so z is subtracted: z = 2 is the
                    // row two above the base row.
                    string tileName = GetTileName(baseTilePosX + x, baseTilePosZ - z);
                    instantiatedTile.name = tileName;

                    if (!newMapTile.ContainsKey(tileName))
                    {
                        MapTile tile = new MapTile(instantiatedTile, creationTime);
                        newMapTile.Add(tileName, tile);
                    }
                    // Rows follow the loop order, one per grid cell, and form the list
                    // MapImageLoader is asked to fetch.
                    try
                    {
                        tiles[tileIndex, 0] = baseTilePosX + x;
                        tiles[tileIndex, 1] = baseTilePosZ - z;
                    }
                    catch
                    {
                    }
                    tileIndex++;
                }
            }

            MapTextureLoad(place, newMapTile, tiles, () =>
            {
                // The camera target is the position's world point, computed from the new
                // centerLatLon.
                GameManager.getInstance.cameraController.lookupTarget(MapUtility.simpleLatLontoXY(lat, lon, centerLatLon.lat, centerLatLon.lon), true);
                ReplacementMap(newMapTile);
                m_mapImageLoder.DestroyOlddMapImage(place);
            });
        }

        //色々表示
        public void DrawMapSoul(MapDataSetting mapData, TMPro.TextMeshProUGUI messageText)
        {
            //タイルに出ているものはリセット
            foreach (var mapInfo in m_BirdList)
            {
                // Markers from the previous call are destroyed first, so each call redraws from
                // scratch.
                GameObject.Destroy(mapInfo);
            }

            foreach (var mapInfo in m_MpaItemList)
            {
                if (mapInfo != null)
                {
                    GameObject.Destroy(mapInfo); 
                }
            }

            // With no souls the ticker is emptied and its tween stopped; bird markers are still
            // placed before the early return further down.
            if (mapData.DisplayAreaInfo.friendSoul.Count == 0)
            {
                messageText.text = string.Empty;
                LeanTween.cancel(messageText.gameObject);
            }

            int count = 0;
            Vector3 pos;
            pos = new Vector3();

            foreach (var soul in mapData.DisplayAreaInfo.friendSoul)
            {
                var lat = soul.lat;
                var lon = soul.lng;
                var message = soul.info_message;
                var rarity = soul.rarity;

                // The soul's world point goes to screen space through the main camera, then into
                // the parent rectangle's local space through the UI camera, giving the effect's
                // anchored position.
                Vector3 vec = MapUtility.simpleLatLontoXY(lat, lon, centerLatLon.lat, centerLatLon.lon);

                Vector2 ps = new Vector2();
                var rectTransform = m_ShareSoulParent.GetComponent<RectTransform>();

                var glursol = (RectTransformUtility.WorldToScreenPoint(GameManager.getInstance.MainCamera, vec));
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform , glursol, GameManager.getInstance.UICamera, out ps);

                var effect = Instantiate(m_SoulEffect.First(), m_ShareSoulParent.transform);
                effect.GetComponent<RectTransform>().anchoredPosition = ps;

                // Index 0 makes the new effect render first, behind every existing child of the
                // parent.
                effect.transform.SetSiblingIndex(0);

                // TimeSpan.Minutes is only the minutes component, 0 to 59: 30 minutes left gives
                // 0.5, 1 h 30 min also gives 0.5, and 5 minutes gives about 0.08, which is raised
                // to the 0.2 floor.
                var span = soul.deleteTime - Util.Now;
                var totalMinute = 60f;
                var minimum = 0.2f;
                var alpha = span.Minutes / totalMinute;
                if (alpha < minimum)
                {
                    alpha = minimum;
                }

                // Only alpha changes; the image's RGB values are kept.
                var newcolor = effect.transform.
                    Find("item").
                    GetComponent<UnityEngine.UI.Image>().color;
                newcolor = new Color(newcolor.r, newcolor.g, newcolor.b, alpha);

                effect.transform.
                    Find("item").
                    GetComponent<UnityEngine.UI.Image>().color = newcolor;

                m_MpaItemList.Add(effect);
            }

            // Only the first soul's message goes into the ticker.
            if (mapData.DisplayAreaInfo.friendSoul.Count > 0)
                messageText.text = mapData.DisplayAreaInfo.friendSoul[0].info_message;

            //送られてきた数だけ回転
            count = 0;
            // At most five bird markers are cloned, however many points arrive.
            int maxCount = 5;
            foreach (var points in mapData._gachaLatLon)
            {
                if (count >= maxCount)
                    break;
                // Clones share m_Bird's parent and have their yata_crow child switched on.
                GameObject bird = GameObject.Instantiate(m_Bird, m_Bird.transform.parent);
                bird.SetActive(true);
                bird.transform.Find("yata_crow").gameObject.SetActive(true);

                Vector3 pos2 = MapUtility.simpleLatLontoXY(points.lat, points.lon, centerLatLon.lat, centerLatLon.lon);
                bird.transform.position = pos2;
                m_BirdList.Add(bird);
                count++;
            }

            // pos is still the zero vector here, so the template m_Bird moves to the world origin.
            m_Bird.transform.position = pos;

            if (mapData.DisplayAreaInfo.friendSoul.Count == 0)
                return;

            //--------------------------------------------------------------
            //メッセージ流し
            var rect = messageText.gameObject.GetComponent<RectTransform>();

            // The ticker starts at x 540 and tweens to minus fontSize times the character count
            // over 30 seconds, then repeats; fontSize 36 and 20 characters end at -720, treating
            // each character as one font size wide.
            var width = 540f;
            var fontSize = messageText.fontSize;
            var speed = 30f;

            Action<Vector2> setInfoMessagePos = (val) =>
            {
                rect.anchoredPosition = val;
            };

            var setMessagePos = new Vector2(width, 0);
            rect.anchoredPosition = setMessagePos;

            // Cancelling first stops an earlier tween on the same object from also driving the
            // position.
            LeanTween.cancel(messageText.gameObject);
            LeanTween.value(messageText.gameObject, setMessagePos, new Vector2(-fontSize * messageText.text.Length, 0),
                            speed)
                .setOnUpdate(setInfoMessagePos)
                .setLoopType(LeanTweenType.linear);
            //--------------------------------------------------------------
        }

        /// <summary>
        /// Clones the scene object named Target twice under this object's parent, placing one at
        /// the current position and one at centerLatLon's own point, and builds a list of sample
        /// coordinates.
        /// </summary>
        private void sampleUnit()
        {
            var targetPrefab = GameObject.Find("Target");
            var centerTargetPrefab = GameObject.Find("Target");

            var targetObj = Instantiate(targetPrefab, this.transform.parent, false);
            var centerTargetObj = Instantiate(centerTargetPrefab, this.transform.parent, false);

            targetObj.transform.position = MapUtility.simpleLatLontoXY(lat, lon, centerLatLon.lat, centerLatLon.lon);
            centerTargetObj.transform.position = MapUtility.simpleLatLontoXY(centerLatLon.lat, centerLatLon.lon, centerLatLon.lat, centerLatLon.lon);

            targetObj.name = "targetObj";
            centerTargetObj.name = "centerObj";

            targetObj.transform.localScale = Vector3.one;
            centerTargetObj.transform.localScale = Vector3.one;

            var players = GameObject.Find("Actor");

            List<MapUtility.LatLon> places = new List<MapUtility.LatLon>
            {
                //荒川河口
                new MapUtility.LatLon(35.627721, 139.87664),
                //日比谷公園
                new MapUtility.LatLon(35.687836, 139.789782),
                //秋ヶ瀬公園
                new MapUtility.LatLon(35.829087, 139.789267),
                //川口オートレース場
                new MapUtility.LatLon(35.829644, 139.614687),
                //江戸川区（小松川第二光原端）
                new MapUtility.LatLon(35.68686, 139.614515),
                //隅田川（群衆台場小学校）
                new MapUtility.LatLon(35.7362425, 139.7071299),
            };
        }

        public void ConfirmationDialog()
        {

        }

        /// <summary>
        /// Destroys every tile in m_tiles and every soul effect, then adopts newMapTile as the
        /// displayed set; setting _MainTex to null first removes each material's reference to the
        /// loaded texture.
        /// </summary>
        public void ReplacementMap(Dictionary<string, MapTile> newMapTile)
        {
            foreach (var tile in m_tiles.Values)
            {
                tile.m_tileMesh.material.SetTexture("_MainTex", null);
                Destroy(tile.m_tileMesh.gameObject);
            }

            foreach (var mapInfo in m_MpaItemList)
            {
                if (mapInfo != null)
                {
                    GameObject.Destroy(mapInfo);
                }
            }

            m_tiles.Clear();
            m_tiles = newMapTile;
        }

        [ContextMenu("createMap")]
        public void CreateMap()
        {
            // Requests the device location and rebuilds the map there with the default CURRENT
            // place.
            LocationManager.getInstance.CurrentLocationUpdate((ret, location, status) =>
             {
                 var lat = location.lat;
                 var lon = location.lon;

                 initMap(lat, lon);
             });
        }

        [ContextMenu("testDialog")]
        public void TestDialog()
        {
            DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/SearchDialog");
        }

        void Start()
        {
        }

        /// <summary>
        /// Requests all tiles in one loader call. When the loader calls back, each tile's texture
        /// is looked up by place and index and applied to the renderer with the matching name.
        /// Tiles whose texture is null are still shown, only without a texture. The success flag is
        /// not read, and competeCallback runs after every row has been handled.
        /// </summary>
        private void MapTextureLoad(MapImageLoader.PLACE place, Dictionary<string, MapTile> newMapTiles, int[,] tiles, Action competeCallback)
        {
            m_mapImageLoder.loadMapImage(place, tiles, (success) =>
            {
                for (int i = 0; i < tiles.GetLength(0); ++i)
                {
                    string tileName = GetTileName(tiles[i, 0], tiles[i, 1]);
                    Texture2D tex2D = m_mapImageLoder.getMapTexture(place, tiles[i, 0], tiles[i, 1]);

                    //読み込みに失敗した場合
                    if (tex2D == null)
                    {
                        if (newMapTiles.ContainsKey(tileName))
                        {
                            MeshRenderer tile = newMapTiles[tileName].m_tileMesh;
                            tile.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (newMapTiles.ContainsKey(tileName))
                        {
                            MeshRenderer tile = newMapTiles[tileName].m_tileMesh;
                            tile.material.SetTexture("_MainTex", tex2D);
                            tile.gameObject.SetActive(true);
                        }
                    }
                }

                competeCallback?.Invoke();
            });
        }

        private void MapImageError(MapImageLoader.PLACE place)
        {
            // With m_ErrorMaxRetryCount = 2, the first and second calls show a retry dialog; the
            // third passes the limit, resets the count to 0 and shows nothing, so the cycle starts
            // over on the next failure.
            m_ErrorRetryCount++;

            if (m_ErrorRetryCount > m_ErrorMaxRetryCount)
            {
                m_ErrorRetryCount = 0;
                return;
            }

            DialogUtility.ShowCommonDialogWithoutAutoClose("地図の表示に失敗しました", "もう一度地図を表示する", "OK", (target, dialog) =>
            {
                // Retry rebuilds the map at the stored lat and lon for the same place, then closes
                // the dialog.
                initMap(lat, lon, place);
                dialog.OnClose();

            }, Lambda.UGUILibrary.DialogCommon.Style.Mini);
        }

        //地図の表示を削除
        public void DeleteMapPanel()
        {
            // Unlike ReplacementMap, this leaves soul effects and birds in place; it removes the
            // tiles and asks the loader to drop its textures.
            foreach (var key in m_tiles.Keys)
            {
                var obj = m_tiles[key];
                obj.m_tileMesh.material.SetTexture("_MainTex", null);
                Destroy(obj.m_tileMesh.gameObject);
            }

            m_tiles.Clear();
            m_mapImageLoder.TextureRemove();
        }

        //現在使用していない
        private void DeleteCash()
        {
            MapImageLoader.deleteCacheMapImage();
        }

        public MapUtility.LatLon GetLatLng(Vector3 targetPosition)
        {
            // Inverse of GetPosition and relative to centerLatLon, so the result depends on the
            // last initMap.
            return MapUtility.simmpleXYtoLatLon(targetPosition, centerLatLon.lat, centerLatLon.lon);
        }

        public Vector3 GetPosition(double lat, double lng)
        {
            var ret = MapUtility.simpleLatLontoXY(lat, lng, centerLatLon.lat, centerLatLon.lon);
            return ret;
        }

        //タイル生成場所の名前
        public string GetTileName(int x, int z)
        {
            // E.g. x 232830 and z 103200 give Tile_232830_103200; createTileMap and MapTextureLoad
            // both build names this way, which is what lets the texture lookup find its tile.
            string tileName = "Tile_" + x + "_" + z;

            return tileName;
        }

        public void setTargetTrans(bool enable, Transform trans)
        {
            m_enableTargetTrans = enable;
            m_targetTrans = trans;
        }
    }

    /// <summary>
    /// Pairs a tile renderer with the realtimeSinceStartup value of the batch that created it.
    /// </summary>
    public class MapTile
    {
        public MeshRenderer m_tileMesh;
        public float m_creationTime;

        public MapTile(MeshRenderer tileMesh, float ct)
        {
            m_tileMesh = tileMesh;
            m_creationTime = ct;
        }
    }

    /// <summary>
    /// Inspector-editable attack area; m_rangeType picks which of the circle, fan or box settings
    /// checkRangeActor uses.
    /// </summary>
    [Serializable]
    public class BattleRangeInfo
    {
        public RANGETYPE m_rangeType;
        /// <summary>
        /// Inner radius used only by checkFan: a target nearer than this, after its hit radius is
        /// subtracted, is missed.
        /// </summary>
        public float m_minRadius;

        [Header("BOX")]
        [SerializeField]
        private float m_boxSizeX;  //width
        [SerializeField]
        private float m_boxSizeZ;   //height
        [SerializeField]
        private float m_boxCenterX;
        [SerializeField]
        private float m_boxCenterY;
        [SerializeField]
        private float m_boxCenterZ;

        //武器を振る中心からどのくらいの距離の中のモンスターを攻撃するかです。
        [SerializeField]
        private float _attackRange = 2;

        [Header("CIRCLE")]
        public float m_radius = 2;

        [Header("FAN")]
        public float m_fanRadius = 3; //扇型の半径
        public float m_fanAngleDegree = 60;     //扇型の真ん中から左右何度攻撃するか

        /// <summary>
        /// Defaults to a fan with a zero-size box; the field initializers give radius 3 and 60
        /// degrees for the fan, and radius 2 and attackRange 2 for the circle.
        /// </summary>
        public BattleRangeInfo()
        {
            m_rangeType = RANGETYPE.FAN;
            m_boxSizeX = 0;
            m_boxSizeZ = 0;
            m_boxCenterX = 0;
            m_boxCenterY = 0;
            m_boxCenterZ = 0;
        }

        public float attackRange
        {
            set { _attackRange = value; }
            get { return _attackRange; }
        }

        public float boxWidth
        {
            get { return m_boxSizeX; }
        }

        //範囲情報初期化
        public void SetInit(RANGETYPE type, int value1, int value2, int value3 = 0)
        {
            // In each of the three cases value1 also becomes attackRange. For FAN value2 is the
            // full opening angle. For BOX value1 is the depth along the facing and value2 the
            // width, and the centre is placed half the depth ahead, so value1 4 gives m_boxCenterZ
            // 2 and a box covering 0 to 4 in front of the owner. Any other type only changes
            // m_rangeType.
            m_rangeType = type;

            switch (type)
            {
                case RANGETYPE.CIRCLE:
                    m_radius = value1;
                    this._attackRange = value1;

                    break;

                case RANGETYPE.FAN:
                    m_fanRadius = value1;
                    m_fanAngleDegree = value2;
                    this._attackRange = value1;

                    break;

                case RANGETYPE.BOX:
                    m_boxSizeZ = value1;
                    m_boxSizeX = value2;
                    m_boxCenterZ = m_boxSizeZ / 2;
                    this._attackRange = value1;
                    break;
            }
        }

        public Vector3 boxSize
        {
            get { return new Vector3(m_boxSizeX, 0, m_boxSizeZ); }
        }

        /// <summary>
        /// The y argument is not stored; the box has only width and depth.
        /// </summary>
        public void setBoxSize(float x, float y, float z)
        {
            m_boxSizeX = x;
            m_boxSizeZ = z;
        }

        public Vector3 boxCenter
        {
            get { return new Vector3(m_boxCenterX, m_boxCenterY, m_boxCenterZ); }
        }

        public void setBoxCenter(float x, float y, float z)
        {
            m_boxCenterX = x;
            m_boxCenterY = y;
            m_boxCenterZ = z;
        }

        /// <summary>
        /// Uses the owner's position and facing and the target's position and hit radius; TARGET
        /// hands the check to the range in the owner's actorInfo, and any other type returns false.
        /// </summary>
        public bool checkRangeActor(Actor ownerActor, Actor targetActor)
        {
            Transform hoge = ownerActor.transform;

            switch (m_rangeType)
            {
                case RANGETYPE.BOX:

                    return checkBox(
                      ownerActor.transform.position,
                      ownerActor.transform.forward,
                      ownerActor.transform.right,
                      ownerActor,
                      targetActor.gameObject.transform.position,
                      targetActor.hitAroundRadius
                    );

                case RANGETYPE.FAN:

                    return checkFan(
                        ownerActor.transform.position,
                        ownerActor.transform.forward,
                        targetActor.gameObject.transform.position,
                        targetActor.hitAroundRadius
                    );

                case RANGETYPE.TARGET:
                    return ownerActor.actorInfo.range.checkRangeActor(ownerActor, targetActor);
                case RANGETYPE.CIRCLE:
                    return checkCircle(
                        ownerActor.transform.position,
                        targetActor.gameObject.transform.position,
                        targetActor.hitAroundRadius);
            }

            return false;
        }

        /// <summary>
        /// For callers without an owner actor: the fan faces world +Z, only FAN and CIRCLE are
        /// handled, and other types return false.
        /// </summary>
        public bool checkRangeActor(Vector3 myPos, Actor targetActor)
        {
            switch (m_rangeType)
            {
                case RANGETYPE.FAN:
                    return checkFan(myPos, Vector3.forward, targetActor.gameObject.transform.position, targetActor.hitAroundRadius);

                case RANGETYPE.CIRCLE:
                    return checkCircle(myPos, targetActor.gameObject.transform.position, targetActor.hitAroundRadius);
            }

            return false;
        }

        /// <summary>
        /// Subtracting the target's hit radius means a hit when the two circles touch or overlap:
        /// radius 2, distance 3 and hit radius 1.5 leave 1.5, which is within 2.
        /// </summary>
        public bool checkCircle(Vector3 ownerPos, Vector3 targetPos, float targetHitAroundRadius)
        {
            float selfRadius = m_radius;      //自分自身の半径
                                              //2点間の距離を求めます
            float len = Vector3.Distance(ownerPos, targetPos);
            len -= targetHitAroundRadius;//敵の半径分は当たり判定を減らす

            return selfRadius >= len;
        }

        /// <summary>
        /// Vector3.Angle is unsigned, 0 to 180, so the half angle applies to both sides of the
        /// facing. With 60 degrees (half 30), a target 20 degrees off at distance 2.5 with hit
        /// radius 0.5 leaves 2.0, which passes for m_minRadius 0 and m_fanRadius 3. The angle uses
        /// the target's centre; the hit radius only shortens the distance.
        /// </summary>
        public bool checkFan(Vector3 ownerPos, Vector3 ownerDir, Vector3 targetPos, float targetHitAroundRadius)
        {
            float fankakudo = m_fanAngleDegree / 2;

            Vector3 grp_v = ownerDir;
            Vector3 enemy_v = (targetPos - ownerPos).normalized; //ターゲット方向のベクトル

            float kakudokansu = Vector3.Angle(enemy_v, grp_v);   //ターゲット方向とguの正面ベクトルとの角度 

            float dist = Vector3.Distance(ownerPos, targetPos);//2点間の距離を求めます
            dist -= targetHitAroundRadius;
            // Clamping keeps an overlapping target at distance 0, so it still hits when
            // m_minRadius is 0.
            if (dist < 0)
            {
                dist = 0;
            }

            if (fankakudo >= kakudokansu && dist >= m_minRadius && m_fanRadius >= dist)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Tests one point against a rectangle in the XZ plane aligned with the owner's facing,
        /// ignoring height. ctpos is the point of the target's hit circle nearest the owner. l1 and
        /// l2 are the front corners and l3 and l4 the back ones, left then right, around P2, which
        /// lies m_boxCenterZ ahead of the owner.
        /// </summary>
        public bool checkBox(Vector3 ownerPos, Vector3 ownerDirFow, Vector3 ownerDirRight, Actor ownerActor, Vector3 targetPos, float targetHitAroundRadius)
        {
            Vector3 ctorg = (ownerPos - targetPos).normalized;

            Vector3 ctpos;
            ctpos = targetPos + ctorg * targetHitAroundRadius;

            Vector3 P1 = ownerDirFow; //X
            Vector3 P2 = ownerPos + ownerActor.transform.TransformDirection(Vector3.forward) * m_boxCenterZ;
            Vector3 V = ownerDirRight * -1;     //Z
            Vector3 V2 = ownerDirRight * 1;



            //------------------------------------
            Vector3 gt = P1; //X

            Vector3 gt2 = P1 * -1;



            Vector3 l1 = P2;
            l1 += V * (m_boxSizeX / 2);
            l1 += gt * (m_boxSizeZ / 2);

            Vector3 l2 = P2;
            l2 += V2 * (m_boxSizeX / 2);
            l2 += gt * (m_boxSizeZ / 2);

            Vector3 l3 = P2;
            l3 += V * (m_boxSizeX / 2);
            l3 += gt2 * (m_boxSizeZ / 2);

            Vector3 l4 = P2;
            l4 += V2 * (m_boxSizeX / 2);
            l4 += gt2 * (m_boxSizeZ / 2);

            // Example: owner at the origin facing +Z, width 2, depth 4 and m_boxCenterZ 2 give
            // corners (-1,4), (1,4), (-1,0), (1,0). A target at (0,5) with hit radius 0.5 has
            // ctpos (0,4.5), and the front edge gives 2 × 0.5 = 1 > 0, a miss. With hit radius 1,
            // ctpos is (0,4) and the value is 0, so a point on an edge counts as inside.
            bool hitAbove = true;

            // Each 2D cross product checks which side of one edge the point lies on; a positive
            // value on any edge puts it outside. The edges are walked l1, l2, l4, l3, around
            // the rectangle's outline.
            if (((l2.x - l1.x) * (ctpos.z - l1.z) - (ctpos.x - l1.x) * (l2.z - l1.z)) > 0)
                hitAbove = false;
            if (((l4.x - l2.x) * (ctpos.z - l2.z) - (ctpos.x - l2.x) * (l4.z - l2.z)) > 0)
                hitAbove = false;
            if (((l3.x - l4.x) * (ctpos.z - l4.z) - (ctpos.x - l4.x) * (l3.z - l4.z)) > 0)
                hitAbove = false;
            if (((l1.x - l3.x) * (ctpos.z - l3.z) - (ctpos.x - l3.x) * (l1.z - l3.z)) > 0)
                hitAbove = false;

            return hitAbove;
        }

        public void SetOwnerActor(GameObject actor)
        {
        }

        /// <summary>
        /// Draws only the box outline, whatever m_rangeType is; a null owner draws nothing.
        /// </summary>
        public void drawGizmos(GameObject ownerActor)
        {
            if (ownerActor == null) return;

            OnDrawGizmos_Box(ownerActor);
        }

        //BOX
        public void OnDrawGizmos_Box(GameObject ownerActor)
        {
            Gizmos.color = Color.green;

            // The blue outline uses boxCenter as a world-axis offset and ignores the owner's
            // rotation; the yellow one below is built as in checkBox, so it is the outline that
            // matches the hit test.
            Vector3 center = ownerActor.transform.position + new Vector3(m_boxCenterX, m_boxCenterY, m_boxCenterZ);
            Vector3 l1 = new Vector3(center.x - m_boxSizeX / 2, center.y, center.z + m_boxSizeZ / 2);
            Vector3 l2 = new Vector3(center.x + m_boxSizeX / 2, center.y, center.z + m_boxSizeZ / 2);
            Vector3 l3 = new Vector3(center.x - m_boxSizeX / 2, center.y, center.z - m_boxSizeZ / 2);
            Vector3 l4 = new Vector3(center.x + m_boxSizeX / 2, center.y, center.z - m_boxSizeZ / 2);


            Gizmos.DrawLine(ownerActor.transform.position, center);//中心描画


            Gizmos.color = Color.blue;
            Gizmos.DrawLine(l1, l2);
            Gizmos.DrawLine(l2, l4);
            Gizmos.DrawLine(l4, l3);
            Gizmos.DrawLine(l3, l1);

            Gizmos.color = Color.red;
            Vector3 P1 = ownerActor.transform.forward; //X
            Vector3 P2 = ownerActor.transform.position + ownerActor.transform.TransformDirection(Vector3.forward) * m_boxCenterZ;


            Gizmos.DrawLine(ownerActor.transform.position, P2);  //攻撃判定の前

            Gizmos.color = Color.yellow;
            Vector3 V = ownerActor.transform.right * -1;     //Z
            Vector3 V2 = ownerActor.transform.right * 1;

            //------------------------------------
            Vector3 gt = P1; //X
            Vector3 gt2 = P1 * -1;

            Vector3 l1_4 = P2;
            l1_4 += V * (m_boxSizeX / 2);
            l1_4 += gt * (m_boxSizeZ / 2);

            Vector3 l2_4 = P2;
            l2_4 += V2 * (m_boxSizeX / 2);
            l2_4 += gt * (m_boxSizeZ / 2);

            Vector3 l3_4 = P2;
            l3_4 += V * (m_boxSizeX / 2);
            l3_4 += gt2 * (m_boxSizeZ / 2);

            Vector3 l4_4 = P2;
            l4_4 += V2 * (m_boxSizeX / 2);
            l4_4 += gt2 * (m_boxSizeZ / 2);

            Gizmos.DrawLine(l1_4, l2_4);
            Gizmos.DrawLine(l2_4, l4_4);
            Gizmos.DrawLine(l4_4, l3_4);
            Gizmos.DrawLine(l3_4, l1_4);
        }
    }
}
