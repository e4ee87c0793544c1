using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Lambda.UGUILibrary;

namespace Lambda
{
/// <summary>
/// マップのエフェクト
/// </summary>
public class UIMapEffect : MonoBehaviour {
    /// <summary>
    /// Title and body texts for the two GPS error dialogs.
    /// </summary>
    private const string GPS_ERROR_TITLE = "位置情報エラー";
    private const string FAKE_GPS_ERROR_MESSAGE = "位置情報を正確に取得できませんでした\n疑似ロケーション等を利用している場合には\nオフにしてください";
    private const string GPS_ERROR_MESSAGE = "位置情報を取得できませんでした\n位置情報の取得を許可してください";


    [SerializeField]
    private TextMeshProUGUI m_Info_Message;
    [SerializeField]
    private GameObject m_Base_Change_Button;
    [SerializeField]
    private GameObject m_location_Change_Button;
    [SerializeField]
    private GameObject m_Base_Move_Button;
    [SerializeField]
    private GameObject m_Area_Info;
    [SerializeField]
    public GameObject m_mapReloadButton;
    [SerializeField]
    private GameObject m_baseIcon;
    [SerializeField]
    private GameObject m_MapActiveObject;
    [SerializeField]
    public MapDataSetting m_MapDate = null;

    [SerializeField]
    public GachaDataSetting m_GachaDate = null;

    /// <summary>
    /// Looked up in Start from the "Landscape" object. Its centerLatLon is the reference point for
    /// movement checks, effect placement and area lookups.
    /// </summary>
    private GenerateMapInfinite m_mapInfinite = null;

    // 1分ごとに位置情報更新
    private float m_NextTime = 60f;
    // 30秒ごとに位置情報更新
    private float m_NextUpdateTime = 30;

    /// <summary>
    /// Seconds counted only while the conditions in RegularUpdate hold; reset whenever a refresh
    /// completes or fails.
    /// </summary>
    [SerializeField]
    private float m_Timer = 0.0f;
    [SerializeField]
    private Button m_showMapButton = null;
    [SerializeField]
    private MyPageMapMain m_main = null;

    // 現在地のアップデート
    private bool m_UpdateLocation = false;

    /// <summary>
    /// Set when the 30-second movement check starts and cleared only by the 60-second forced
    /// refresh. This limits the code to one movement check per forced-refresh cycle.
    /// </summary>
    private bool m_DistanceFlag = false;

    // ダイアログ表示中か
    private bool m_showDialog = false;

    [SerializeField]
    private TextMeshProUGUI m_CopyRight = null;

    // スクロールだけ行われたアイコン表示等を行うオブジェクト
    [SerializeField]
    private GameObject m_ScrollInfo = null;

    /// <summary>
    /// Runs the lookup first, because the reload handler and the timer logic both use
    /// m_mapInfinite.
    /// </summary>
    void Start ()
    {
        GameObject landscape = GameObject.Find("Landscape");
        m_mapInfinite = landscape.GetComponent<GenerateMapInfinite>();

        // Ignored while the base is displayed. Otherwise it opens a confirmation dialog whose
        // button, found by a fixed child path, triggers UpdateMap and closes the dialog; renaming
        // those prefab children breaks the lookup.
        m_mapReloadButton.GetComponent<CustomButton>().onClick.AddListener(() => {
            if (m_MapDate.DisplayAreaInfo.isBase) {
                return;
            }
            SearchDialog dialog = DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/UpdateLocationDialog");
            var btn = dialog.transform.Find("animParent").Find("baseFlm").Find("baseWindow").Find("btn").Find("BtnRBuy").Find("btnR").GetComponent<CustomButton>();

            btn.onClick.AddListener(() => {
                var component = dialog.GetComponent<SearchDialog>();
                component.UpdateMap();
                component.CloseAction();
            });
        }); 

        ViewActiveSetting();
	}
	
	void Update ()
    {
        RegularUpdate ();
	}

    public void InfoActive(bool isActive)
    {
        this.m_Info_Message.gameObject.SetActive (isActive);
    }
        
    /// <summary>
    /// 位置情報更新
    /// </summary>
    private void RegularUpdate()
    {
        // 表示していない場合処理を行わない
        if (!m_main.isShowMap) {
            return;
        }
        if (m_MapDate == null) {
            return;
        }

        if (m_MapDate.DisplayAreaInfo.isBase) {
            return;
        }

        // 位置情報オフの場合は終了
        if (!GameManager.getInstance.user.m_userSettingInfo.autoUpdateCurrentLocationFlg) {
            return;
        }

        // デモ中は行わない
        if (GameManager.getInstance.state.isDemo) {
            return;
        }

        // ロケーション情報取得中なら行わない
        if(m_UpdateLocation) {
            return;
        }

        // The timer only advances while the location service reports Running, so a stopped service
        // freezes it.
        LocationServiceStatus status = LocationManager.getInstance.GetStatus();

        if (status == LocationServiceStatus.Running) {
            m_Timer += Time.deltaTime;
            // 30秒ごとに移動率を測定
            if (m_Timer > m_NextUpdateTime && !m_DistanceFlag) {
                m_DistanceFlag = true;
                m_UpdateLocation = true;
                GPSAction((MapUtility.LatLon info) => {
                    MapUtility.LatLon latLon = new MapUtility.LatLon(info.lat, info.lon);
                    // Compares the current map centre with the new fix; only a true result causes
                    // a recentre.
                    bool updated = MapUtility.MoveNormDistance(m_mapInfinite.centerLatLon, latLon);
                    
                    // 移動していたら地図の更新
                    if (updated) {
                        double lat = latLon.lat;
                        double lon = latLon.lon;
                        m_mapInfinite.initMap(lat, lon, MapImageLoader.PLACE.CURRENT);
                        AreaInfoUpdate();
                        m_Timer = 0;
                    }
                    m_UpdateLocation = false;
                }, ()=> {
                    m_Timer = 0;
                    m_UpdateLocation = false;
                });
            }
            // 1分で強制的に更新
            if (m_Timer > m_NextTime) {
                m_UpdateLocation = true;
                GPSAction((MapUtility.LatLon info) => {
                    AreaInfoUpdate();
                    m_Timer = 0;
                    m_DistanceFlag = false;
                    m_UpdateLocation = false;
                },()=> {
                    m_Timer = 0;
                    m_DistanceFlag = false;
                    m_UpdateLocation = false;
                });
            }
        }
    }

    /// <summary>
    /// 移動情報の描画
    /// </summary>
    public void DrawInfoMessage()
    {
        if (m_MapDate != null)  {
            m_mapInfinite.DrawMapSoul (m_MapDate, m_Info_Message);
        }
    }

	/// <summary>
	/// 与えられた場所にエフェクトを生成する
	/// </summary>
	public void CreateEffect (GameObject prefab , double lat , double lng , DateTime deleteTime )
	{
        TimeSpan deleteSpan = DateTime.Now - deleteTime;
        var sec = deleteSpan.TotalSeconds;

		// エフェクトを格納するための変数
		GameObject effect;

		// エフェクトを表示する位置
		Vector3 pos = new Vector3 (0, 0, 0);

		//生成する座標を中心位置からのズレ分で設定する
        pos = MapUtility.simpleLatLontoXY (lat , lng , m_mapInfinite.centerLatLon.lat, m_mapInfinite.centerLatLon.lon);
        effect = GameObject.Instantiate (prefab, pos, Quaternion.identity, this.transform);
	}

    /// <summary>
    /// 拠点の描画
    /// </summary>
    public void BaseChange() {
        // Picks the base or current-location area from displayArea, then draws according to that
        // area's isBase.
        var area = m_MapDate.displayArea == MapDataSetting.AreaType.Base ? m_MapDate.baseAreaInfo : m_MapDate.nowAreaInfo;
        
        // ロケーション情報を更新したか
        bool isFromCache = (Util.Now - area.lastUpdateTime).TotalMinutes < 1;

        if (area.isBase) {
            DrawBase(isFromCache);
        } else {
            DrawLocation(isFromCache);
        }

        // サーバーから取得していた場合は更新時間更新
        if (!isFromCache) {
            // Stamps whichever area DrawBase or DrawLocation has just made the displayed one.
            m_MapDate.DisplayAreaInfo.lastUpdateTime = Util.Now;
        }
    }

    /// <summary>
    /// 最後に描画した地図を再描画
    /// </summary>
    public void MoveLastDrawMap() {
        var area = m_MapDate.DisplayAreaInfo;

        if (area.isBase) {
            DrawBase(false);
        } else {
            DrawLocation(false);
        }
    }

    /// <summary>
    /// 拠点を描画
    /// </summary>
    public void DrawBase(bool isFromCache = false) {
        // Set first so that DisplayAreaInfo refers to the base area for the rest of the draw.
        m_MapDate.displayArea = MapDataSetting.AreaType.Base;

        // テキストの表示、移動ボタンの表示等設定
        BaseMoveButttonActive(false);
                
        MapUtility.LatLon basePos = GameManager.getInstance.user.userHeadQuarters.basePosition;

        var area = m_MapDate.DisplayAreaInfo;

        //表示場所の住所、地図の移動を行う
        // もし場所情報が空なら現在地扱い
        if (basePos.isInit) {
            double lat = basePos.lat;
            double lng = basePos.lon;
            m_mapInfinite.initMap(lat, lng, MapImageLoader.PLACE.CURRENT);
            BaseIconActive(true);

            if (isFromCache) {
                DrawAreaInfo();
            } else {
                AreaInfoUpdate();
            }
        } else {
            // もし拠点位置が決まっていないなら現在地から仮決定
            InitBaseInfo();
        }
    }

    /// <summary>
    /// 現在位置の描画
    /// </summary>
    public void DrawLocation(bool isFromCache = false) {
        m_MapDate.displayArea = MapDataSetting.AreaType.Now;

        // テキストの表示、移動ボタンの表示等設定
        BaseMoveButttonActive(true);       

        MapDataSetting.AreaInfo area = m_MapDate.DisplayAreaInfo;

        // The cached path reuses LocationManager's last known fix without a new GPS request.
        if (isFromCache) {
            // 表示場所の住所、地図の移動を行う
            var info = LocationManager.getInstance.GetLocation;
            area.lat = info.lat;
            area.lon = info.lon;
            m_mapInfinite.initMap(info.lat,info.lon, MapImageLoader.PLACE.CURRENT);
            DrawCopyRight(area.lat, area.lon);
            DrawAreaInfo();
        } else {
            LocationDateUpdate();
        }

        BaseIconActive(false);
    }

    /// <summary>
    /// 現在位置の更新
    /// 成功したらsucessActionを実行する
    /// </summary>
    public void LocationDateUpdate(UnityAction sucessAction = null) {
        MapDataSetting.AreaInfo area = m_MapDate.DisplayAreaInfo;
        GPSAction((MapUtility.LatLon location) => {
            area.lat = location.lat;
            area.lon = location.lon;
            m_mapInfinite.initMap (location.lat, location.lon, MapImageLoader.PLACE.CURRENT);
            DrawCopyRight(area.lat, area.lon); ;

            GameManager.getInstance.user.userHeadQuarters.setMove(location, 0f);
            AreaInfoUpdate();

            if (sucessAction != null) {
                sucessAction();
            }
        },()=> {
            // 拠点中は拠点アイコンを表示する
            if (area.isBase) {
                BaseIconActive(true);
            } else {
                // 場所情報が取れなかったら仮の位置にする
                area.lat = 35.6812362670898f;
                area.lon = 139.767120361328f;
                m_mapInfinite.initMap(area.lat, area.lon, MapImageLoader.PLACE.CURRENT);
            }
            DrawCopyRight(area.lat, area.lon);
        });
    }

    /// <summary>
    /// GPSが取れなかったらダイアログ、取れたらアクション
    /// </summary>
    private void GPSAction(UnityAction<MapUtility.LatLon> successAction = null, UnityAction errorAction = null) {
        // 位置情報の更新
        LocationManager.getInstance.CurrentLocationUpdate((bool ret, MapUtility.LatLon location, LocationServiceStatus status) => {
            // 失敗
            if (!ret) {
                // ガチャ前は取得した位置をそのまま表示にしておく
                if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0)
                {
                    double lat = location.lat;
                    double lng = location.lon;
                    m_mapInfinite.initMap(lat, lng, MapImageLoader.PLACE.CURRENT);
                    if (successAction != null)
                    {
                        successAction(location);
                    }
                }
                else if (!LocationManager.getInstance.IsFakeLocationDisabled)
                {
                    // 疑似ロケの場合はエラーダイアログ
                    FakeGPSErrorDialog(errorAction);
                }
                else if (!LocationManager.getInstance.IsGPSEnabled)
                {
                    GPSErrorDialog(errorAction);
                }
                else if (errorAction != null)
                {
                    errorAction();
                }
            } else if(successAction != null) {
                successAction(location);
            }
        });
    }

    /// <summary>
    /// 疑似ロケのエラー
    /// </summary>
    public void FakeGPSErrorDialog(UnityAction endAction = null) {
        // Setting m_UpdateLocation pauses RegularUpdate until the dialog is dismissed. Closing it
        // also leaves the map page.
        m_showDialog = true;
        m_UpdateLocation = true;
        DialogUtility.ShowCommonDialog(GPS_ERROR_TITLE, 
            FAKE_GPS_ERROR_MESSAGE, 
            "OK" , 
            () => {
                m_UpdateLocation = false;
                m_showDialog = false;
                if (endAction != null) {
                    endAction();
                }
                m_main.changeMyPage(false, null);    

            }, DialogCommon.Style.Mini);
    }

    /// <summary>
    /// GPSのエラー
    /// </summary>
    public void GPSErrorDialog(UnityAction endAction = null) {
        // Both buttons clear the flags, run endAction and leave the map page; the first also opens
        // the device location settings.
        m_showDialog = true;
        m_UpdateLocation = true;
        DialogUtility.ShowCommonDialog(GPS_ERROR_TITLE,
                    GPS_ERROR_MESSAGE,
                    "位置情報設定", 
                    (GameObject obj) => {
                        m_UpdateLocation = false;
                        m_showDialog = false;
                        if (endAction != null) {
                            endAction();
                        }
                        LocationManager.getInstance.OpenGPSSettings();
                        m_main.changeMyPage(false, null);
                    },
                    "OK", 
                    (GameObject obj) => {
                        m_UpdateLocation = false;
                        m_showDialog = false;
                        if (endAction != null)
                        {
                            endAction();
                        }
                        m_main.changeMyPage(false, null);
                    }, DialogCommon.Style.Mini);
    }

    /// <summary>
    /// 最初に拠点情報を入れておく
    /// </summary>
    private void InitBaseInfo() {
        MapDataSetting.AreaInfo area = m_MapDate.DisplayAreaInfo;

        // Writes the fix into the user's base position, marks it initialised and sends it with
        // BaseChange. The server reply recentres the map and redraws the area, while DrawBase runs
        // immediately without waiting for that reply. A failed fix falls back to the
        // current-location view.
        GPSAction((MapUtility.LatLon location) => {
            MapUtility.LatLon latLon = GameManager.getInstance.user.userHeadQuarters.basePosition;
            latLon.lat = location.lat;
            latLon.lon = location.lon;
            latLon.isInit = true;
            m_MapDate.BaseChange(new MapUtility.LatLon(latLon.lat, latLon.lon),new UnityAction<Net.UpdateHQRcvMessage>((Net.UpdateHQRcvMessage result) =>
            {
                m_mapInfinite.initMap(location.lat, location.lon, MapImageLoader.PLACE.CURRENT);
                DrawAreaInfo();
            }));
            DrawBase();
        }, ()=> {
            DrawLocation();
        });
    }

    /// <summary>
    /// 拠点移動処理
    /// </summary>
    public void BaseMove() {
        const string DIALOG_PATH = "Prefabs/UI/Search/";
        BaseIconActive(true);
        // 移動カウントが0の場合
        if (GameManager.getInstance.user.userHeadQuarters.moveCount <= 0) {
            SearchDialog dialog = DialogUtility.ShowSearchDialogView(DIALOG_PATH + "BaseMoveCountMaxDialog");
            dialog.transform.localPosition = dialog.m_downPosition;
        } else {
            SearchDialog dialog = DialogUtility.ShowSearchDialogView(DIALOG_PATH + "BaseMoveDialog");
            dialog.transform.localPosition = dialog.m_downPosition;
            var text = dialog.transform.Find("animParent").Find("BaseMoveDialog").Find("baseFlm").Find("baseWindow").Find("text").GetComponent<TextMeshProUGUI>();
            text.text = "拠点を移動させます。\nよろしいですか？（残り" + GameManager.getInstance.user.userHeadQuarters.moveCount.ToString() + "回）";
        }
    }

    /// <summary>
    /// 拠点移動ボタンの表示
    /// </summary>
    public void BaseMoveButttonActive(bool isActive) {
        m_mapReloadButton.SetActive(isActive);
        m_Base_Move_Button.GetComponent<Button>().interactable = isActive;
        Transform btn = m_Base_Move_Button.transform.GetChild(0);
        btn.gameObject.SetActive(isActive);

        m_Base_Change_Button.SetActive(!isActive);
        m_location_Change_Button.SetActive(isActive);
    }

    /// <summary>
    /// 地域情報の更新
    /// </summary>
    public void AreaInfoUpdate() {
        // チュートリアル時プロパティ未作成対策
        if (m_GachaDate.isSkipMapInit) return;
        // Both callbacks read the map centre at the time they run, not at the time of this call.
        m_MapDate.UseGeo(m_mapInfinite.centerLatLon.lat, m_mapInfinite.centerLatLon.lon, ()=> {
            m_MapDate.GetShareItem(m_mapInfinite.centerLatLon, DrawAreaInfo);
        });
    }

    /// <summary>
    /// 地域情報の描画
    /// </summary>
    private void DrawAreaInfo() {
        //　地域情報
        if (!m_main.isShowMap) {
            return;
        }

        var area = m_MapDate.DisplayAreaInfo;
        this.InfoActive (true);
        this.DrawInfoMessage ();
        //　地名取得時

        m_Area_Info.GetComponent<TextMeshProUGUI> ().text = area.location;
    }

    /// <summary>
    /// Viewの表示設定
    /// </summary>
    private void ViewActiveSetting() {
        // The footer canvas is looked up once here, so it must exist when Start runs.
        var canvas = GameObject.Find("UIMyPageFooter").GetComponent<CanvasGroup>();
        m_showMapButton.onClick.AddListener(()=> {
            // ガチャを回せる前は表示しない
            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0) {
                return;
            }
            // デモ時はしない
            if (GameManager.getInstance.state.isDemo) {
                return;
            }
            // 地図を表示している時
            if (m_showMapButton.transform.parent.name == "UIMapFooter") {
                m_showMapButton.transform.SetParent(transform.parent);
                MoveMapSoulEffect(transform.parent, transform);

                // マップを見たようにする
                DemoController.changeMapSceneView(false);

                // マップを見たように メニュー類消去
                canvas.alpha = 0f;
                canvas.interactable = false;
            } else {
                // ボタンを変更
                m_showMapButton.transform.SetParent(transform);
                m_showMapButton.transform.SetSiblingIndex(0);
                MoveMapSoulEffect(transform, transform.parent);

                // マップ表示を戻す
                DemoController.changeMapSceneView(true);

                // メニュー類表示
                canvas.alpha = 1f;
                canvas.interactable = true;
            }
        });
    }

    /// <summary>
    /// 内部のマホソを移動する
    /// </summary>
    private void MoveMapSoulEffect(Transform parent,Transform nowParent) {
        GameObject scroll = null;
        // Matching children are collected first and moved afterwards, so reparenting does not
        // shift the indices being looped over.
        var list = new List<GameObject>();
        for (int i = 0; i < nowParent.GetChildCount(); i++) {
            var child = nowParent.GetChild(i);
            bool isCopyright = child.name == "copyRight";
            if (child.name == ("MapShareSoul(Clone)") || isCopyright) {
                list.Add(child.gameObject);
            }

            // スクロール情報ならアンカー変更処理用に取得
			if (isCopyright) {
                scroll = child.gameObject;
            }
        }

        foreach(var child in list) {
            child.transform.SetParent(parent);
            // Sibling index 0 draws each moved object behind its new siblings.
            child.transform.SetSiblingIndex(0);

            // 拠点用にすスクロール情報のアンカー設定
            if (scroll != null && parent.name == "offset" && child.name == "copyRight") {
                Vector2 anchoredPosition = scroll.GetComponent<RectTransform>().anchoredPosition;

                float yPosition = 960 / 2 - scroll.GetComponent<TextMeshProUGUI>().fontSize * 2;
                scroll.GetComponent<RectTransform>().anchoredPosition = new Vector2 ( anchoredPosition.x, -yPosition);
            } else if (scroll != null) {
                Vector2 anchoredPosition = scroll.GetComponent<RectTransform>().anchoredPosition;
                scroll.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPosition.x, -(836 / 2 - 22));
            }
        }
    }

    /// <summary>
    /// ソウルの詳細表示
    /// </summary>
    public void ShowMapSoulDialog() {
        SearchDialog dialog = DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/mapObj");
        var message = dialog.transform.Find("animParent").Find("PopoUp").Find("baseFlm").Find("baseWindow");
        TextMeshProUGUI text = message.Find("text").GetComponent<TextMeshProUGUI>();
        // A CustomButton is added to the back button each time the dialog opens, with CloseAction
        // as its click handler.
        text.text = m_MapDate.GetShareSoulCount();
        CustomButton btn = message.Find("btn").Find("BtnYBack").Find("btnY").gameObject.AddComponent<CustomButton>();
        btn.onClick.AddListener(dialog.GetComponent<SearchDialog>().CloseAction);
    }

    private void DrawCopyRight(double lat, double lng) {
        m_MapDate.GetCopyright(lat, lng, () => {
            if (m_CopyRight != null ) {
                m_CopyRight.text = m_MapDate.m_MapCopyright;
            }
        });
    }

    /// <summary>
    /// 家のアイコンの表示
    /// </summary>
    public void BaseIconActive(bool isActive) {
        m_baseIcon.SetActive(isActive);
    }
}
}
