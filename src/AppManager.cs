/*
 * Holds app-wide services behind one lazily created instance. Scene changes run from loadScene's
 * fade-out into changeScene, which asks GameController to unload, clears front UI and registers a
 * post-load callback before Unity loads the scene. The three system dialogs (maintenance, version
 * up, account switched) share the inMaintenance, inVersionUp and inSwitched flags, so while one is
 * pending the others are skipped. They are posted through MainThreadDispatcher and most end by
 * returning to the "Logo" scene. Android JNI helpers check for installed packages and launch view
 * intents for the external map app. A resolution section sets up CanvasScaler settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using UniRx;

namespace Lambda
{
	/// <summary>
	/// アプリケーションマネージャクラス
	/// </summary>
	public class AppManager {
        /// <summary>
        /// Created on the first getInstance read and never replaced after that.
        /// </summary>
        private static AppManager _instance ;
		/// <summary>
		/// Sets the 540x960 reference resolution and a 960 height base. It also gives the static
		/// CRC dictionary a new empty instance.
		/// </summary>
		private AppManager() {
            m_ResolutionSize = new Vector2( 540f , 960f );
            m_CRCListDic     = new Dictionary<string, string>();
            m_screenHeightMachSize = 960f;
        }

        public static AppManager getInstance
        {
            get {
                if ( _instance == null ) {
                    _instance = new AppManager();
                }
                return _instance;
            }
        }

        //入力をリセットします
        public void resetInput() {
            Input.ResetInputAxes();
        }

		// マイページへシーンを変え、遷移後にフッターのボタンを押す
		public void changeScene_MyPage(UIMyPageFooter.FooterButtonType footerBtnType) {
			// Runs only after MyPageMap has finished initialising, so the footer UI exists by the
			// time it is looked up.
			Action onLoaded = () => {
				UIMyPageFooter footer = GameManager.getInstance.UI.uiMyPageFooter;
				if (footer == null) {
					Debug.LogError("フッターが取れませんでした。");
					return;
				}
			
				// Clicks the requested footer tab through code, so the scene opens on that tab.
				footer.InvokeButtonClick(footerBtnType);

			};
			changeScene("MyPageMap", true, onLoaded);
		}

		// シーンを変える 第三引数はシーン遷移後に起動させるメソッド
		public void changeScene(string name, bool change = true, Action onSceneInitFinished = null) {
			// The name is stored even when change is false, so sceneName reflects the requested
			// scene without a load.
			_sceneName = name;
			if (change) {
				// GameController.getInstance is tested as a Unity object, so the unload request is
				// sent only when a controller currently exists.
				if (GameController.getInstance) {
					GameController.getInstance.requestUnload();
				}
				GameManager.getInstance.UI.checkFrontSideUIDestroy();
				// The callback is keyed by the scene name and registered before LoadScene, so it
				// is in place when the new scene finishes initialising.
				GameManager.getInstance.UI.SetSceneInitFinished(name, onSceneInitFinished);
				// Loads in the default single mode, so every currently loaded scene is replaced.
				SceneManager.LoadScene(_sceneName);
			}
		}

		// シーンを上書き(ADV, CRE)
		public void addScene(string name, bool change = true) {
			_sceneName = name;
			if(change) {
				// Scans every loaded scene by name, so a second additive load of the same scene is
				// never started.
				for (int i = 0; i < SceneManager.sceneCount; i++) {
					if (SceneManager.GetSceneAt(i).name.Equals(_sceneName)) {
						//既にシーンがロードされている場合はロードしない
						return;
					}
				}
				SceneManager.LoadScene(_sceneName, LoadSceneMode.Additive);
			}
		}


		// シーンの解放(ADV, CRE)
		public void unLoadScene(string name) {
			_sceneName = name;
			// The unload is asynchronous, so the scene may still be loaded when requestUnload runs
			// on the next lines.
			SceneManager.UnloadSceneAsync(_sceneName);
            if (GameController.getInstance)
            {
                GameController.getInstance.requestUnload();
            }
        }

		// アクティブなシーンの取得(デバッグ用)
		public string getActiveScene() {
			return SceneManager.GetActiveScene().name;
		}

		public int getActiveSceneCount() {
			return SceneManager.sceneCount;
		}

		// タイトル(ロゴ)シーンへ
		public void changeTitleScene() {
			// Returns early when already on "Logo", so the title scene is not reloaded on top of
			// itself.
			string name = SceneManager.GetActiveScene().name;
			if (name == "Logo") {
				return;
			}
			changeScene("Logo");
		}

		public void loadScene(string sceneName) {
			// -1 is passed to fadeout unless the tutorial check below replaces it with 5.
			float outTime = -1f;
			string name = SceneManager.GetActiveScene().name;
			if (name != "Logo" && name != "Title") {
				UserGameInfo user = GameManager.getInstance.user;
				if(user != null) {
					Dictionary<TUTORIAL, int> tutorial = user.userTutorialStatus;
					if (tutorial != null) {
						int TutorialStatus_10 = user.TutorialStatus(TUTORIAL.MAIN);
						// A main tutorial status from 0 to 320 inclusive gives the 5-second fade.
						// For example, status 150 gives 5f, and status 400 or a missing user keeps
						// -1f.
						if (TutorialStatus_10 >= 0 && TutorialStatus_10 <= 320) {
							outTime = 5f;
						}
					}
				}
			}

			// The scene change runs only when the fade-out completes, after endScene has closed
			// the current scene's UI.
			GameManager.getInstance.UI.fade.fadeout(() => {
                GameManager.getInstance.UI.endScene();
                changeScene(sceneName);
			}, outTime);
		}

		public void openURL(string url = "https://www.yahoo.co.jp/") {
			Application.OpenURL(url);
		}

        public bool CheckInstalledPackage(string packageName)
        {
            bool result = false;

            // The thread is attached to the JVM, and a local reference frame is pushed so that
            // every Java reference made inside the try is freed by PopLocalFrame in finally.
            AndroidJNI.AttachCurrentThread();
            AndroidJNI.PushLocalFrame(0);

            try
            {
                using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        using (AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
                        {
                            using (AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledApplications", 0))
                            {
                                int size = appList.Call<int>("size");
                                // Walks the installed application list one item at a time and
                                // stops at the first exact package-name match.
                                for (int i = 0; i < size; i++)
                                {
                                    string name = GetPackageName(appList, i);
                                    if (string.IsNullOrEmpty(name) == false && packageName.Equals(name))
                                    {
                                        result = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                AndroidJNI.PopLocalFrame(IntPtr.Zero);
            }

            return result;
        }

        private string GetPackageName(AndroidJavaObject joApplicationInfoList, int index)
        {
            string resultName = string.Empty;

            AndroidJNI.AttachCurrentThread();
            // Each call pushes its own frame, so the reference made for each list item is freed
            // per iteration rather than piling up across a long list.
            AndroidJNI.PushLocalFrame(0);

            try
            {
                using (AndroidJavaObject joApplication = joApplicationInfoList.Call<AndroidJavaObject>("get", index))
                {
                    resultName = joApplication.Get<string>("packageName");
                }
            }
            catch
            {
                // The finally block still pops the frame before this empty result is returned.
                return string.Empty;
            }
            finally
            {
                AndroidJNI.PopLocalFrame(IntPtr.Zero);
            }

            return resultName;
        }

        /// <summary>
        /// アプリ起動
        /// </summary>
        /// <param name="url">開くURL</param>
        /// <param name="packagename">アプリのパッケージ名</param>
        public void launchApp(string url, string packagename)
        {

            // アプリ起動
            using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent"))
                    {
                        using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
                        {
                            // Builds an ACTION_VIEW intent for the parsed URL, so Android picks
                            // whichever app handles that URL.
                            using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", url))
                            {
                                String intentAction = intentClass.GetStatic<string>("ACTION_VIEW");
                                using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", intentAction, uriObject))
                                {
                                    try
                                    {
                                        // If no activity can handle the intent, the exception
                                        // sends control to the fallback, which opens the store
                                        // details page for packagename with the same view action.
                                        currentActivity.Call("startActivity", intentObject);
                                    }
                                    catch
                                    {
                                        // 見つからなければURLを開く形でマーケットを開く
                                        string market = "market://details?id=" + packagename;
                                        using (AndroidJavaClass uriClassMarket = new AndroidJavaClass("android.net.Uri"))
                                        {

                                            using (AndroidJavaObject uriObjectMarket = uriClassMarket.CallStatic<AndroidJavaObject>("parse", market))
                                            {
                                                using (AndroidJavaObject intentObjectMarket = new AndroidJavaObject("android.content.Intent", intentAction, uriObjectMarket))
                                                {
                                                    currentActivity.Call("startActivity", intentObjectMarket);
                                                }

                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// The {0} and {1} placeholders receive latitude and longitude in LaunchYMAP.
        /// </summary>
        private string YMAPURL = "yjmap://search/?lat={0}&lon={1}&zoom=18&query=%e6%88%a6%e5%9b%bd%e3%82%af%e3%83%ad%e3%83%8b%e3%82%af%e3%83%ab%e3%81%ae%e5%b0%86%e9%ad%82%e3%83%9e%e3%83%83%e3%83%97&client=bigbang";
        private string YMAPAPPID = "jp.co.yahoo.android.apps.map";
        private string YMAPDLURL = "https://c1.app-adforce.jp/ad/p/r?_site=62262&_article=369180&_link=10562507";

        public void LaunchYMAP(double lat, double lon)
        {
            // string.Format uses the current culture, so the decimal separator in the coordinates
            // depends on device locale.
            string appUrl = string.Format(YMAPURL, lat, lon );
            // Checked once before the dialog opens, and the result is captured by onOk, so the
            // choice of URL follows the state at dialog time.
            bool isInstall = CheckInstalledPackage(YMAPAPPID);
            string message = string.Empty;
            if (isInstall)
            {
                message = "Yahoo! MAP で\n将魂を探しますか？";
            }
            else
            {
                message = "Yahoo! MAP がインストールされていません\nGoogle Play で入手しますか？";
            }

            // If installed, it opens the app with the coordinate URL. Otherwise it opens the
            // download URL, and launchApp falls back to the store page if that URL cannot be
            // handled.
            System.Action<bool> onOk = (_) =>
            {
                if (isInstall)
                {
                    launchApp(appUrl, YMAPAPPID);
                }
                else
                {
                    launchApp(YMAPDLURL, YMAPAPPID );
                }
            };

            DialogUtility.ShowSystemErrorDialog("Yahoo! MAP 連携", message, "はい", onOk,"いいえ",null, DialogCommon.Style.Mini );

        }

        public IEnumerator sendMapClickEvent() {
            UnityWebRequest request = UnityWebRequest.Get("https://map.yahooapis.jp/sdk/v3/mapInfo?v=1&type=general&appid=YOUR_APP_ID");
            yield return request.SendWebRequest();
        }

        /// <summary>
        /// Flags set while their dialogs are pending. Each show method checks them to avoid
        /// stacking dialogs.
        /// </summary>
        public bool inMaintenance;
		public bool inVersionUp;
		public bool inSwitched;
		public bool isAppQuitDialog;
		public void showMaintenance(string message) {
			if (inMaintenance) return;
			if (inVersionUp) return;
			// No maintenance dialog is shown during the "BattleMain" scene.
			if (sceneName == "BattleMain") return;

			// 中央寄せ
			if (string.IsNullOrEmpty(message)) {
				// An empty or null message is replaced with a default centred text.
				message = "<align=center>ただいまメンテナンス中です</align>";
			}

			// The flag is set before the post, so repeated calls arriving before the dialog
			// appears return early.
			inMaintenance = true;
			APIManager.instance.clear();
			// スレッド制御（ここから）
			MainThreadDispatcher.Post(_ => {
				DialogUtility.ShowSystemErrorDialog("メンテナンス中", message, "タイトルへ", (__) => {
					getInstance.inMaintenance = false;
					SoundManager.getInstance.stopBGM(false);
					// After confirming, the flag is cleared, BGM stopped and the app sent back to
					// "Logo".
					getInstance.changeScene("Logo");
				} , DialogCommon.Style.Medium );
			}, null);
			// スレッド制御（ここまで）
		}
		/// <summary>
		/// Starts from SystemInfo.AppVersion and is overwritten with each optional version shown,
		/// so the same version does not prompt twice.
		/// </summary>
		public string versionNo = SystemInfo.AppVersion;
		public void showVersionUp(string version, string url, bool must) {
			if (inMaintenance) return;
			if (inVersionUp) return;
			if (sceneName == "BattleMain") return;

			// 中央寄せ
			string message = string.Format("<align=center>新しいバージョンのアプリがリリースされました\nストアから更新をお願いいたします\n\nVer.{0}\n</align>", version );

			inVersionUp = true;
			// A required update clears pending API work and offers only the store button, which
			// opens the URL and returns to "Logo".
			if (must) {
				//---必須アップデート
				APIManager.instance.clear();
				// スレッド制御（ここから）
				MainThreadDispatcher.Post(_ => {
					DialogUtility.ShowSystemErrorDialog("バージョンアップ", message, "ストアへ", (__) => {
						getInstance.inVersionUp = false;
						SoundManager.getInstance.stopBGM(false);
						openURL(url);
						getInstance.changeScene("Logo");
					} , DialogCommon.Style.Medium );
				}, null);
				// スレッド制御（ここまで）
			} else {
				//---任意アップデート
                // バージョン違いの場合のみ表示
				if (version == versionNo) {
					// A matching version shows nothing and just releases the flag that was set
					// above.
					inVersionUp = false;
				}
				if (version != versionNo) {
					// For example, versionNo "1.1" with version "1.2" shows the dialog and stores
					// "1.2". A later call with "1.2" then only clears the flag.
					versionNo = version;
					// API traffic is disabled while the optional dialog is open. "Not now" clears
					// the flag and turns it back on.
					APIManager.instance.disable();
					// スレッド制御（ここから）
					MainThreadDispatcher.Post(_ => {
						DialogUtility.ShowSystemErrorDialog("バージョンアップ", message, "ストアへ", (__) => {
							getInstance.inVersionUp = false;
							SoundManager.getInstance.stopBGM(false);
							openURL(url);
							getInstance.changeScene("Logo");
						}, "今はしない", (__) => {
							getInstance.inVersionUp = false;
							APIManager.instance.enable();
						} , DialogCommon.Style.Medium );
					}, null);
					// スレッド制御（ここまで）
				}
			}
		}

		public void showUserSwitched() {
			if (inMaintenance) return;
			if (inVersionUp) return;
			if (inSwitched) return;
			if (sceneName == "BattleMain") return;

			// Unlike the other dialogs, this one also guards on its own inSwitched flag.
			inSwitched = true;
			APIManager.instance.disable();
			MainThreadDispatcher.Post(_ => {
				DialogUtility.ShowSystemErrorDialog("引き継ぎ済", "現在お使いのプレイ情報は\n別の端末に引き継がれたため\n利用することはできません。\n\n初期化後、新規に始めるか\n引き継ぎを利用してプレイを続けてください。", "初期化", (__) => {
					getInstance.inSwitched = false;
					// The user is deleted with the current uuid before PlayerPrefs are wiped and
					// the UUID reset, because afterwards that uuid would no longer be the stored
					// one.
					GameInfoUtility.deleteUser(GameManager.getInstance.user.userInfo.uuid);
					PlayerPrefs.DeleteAll();
					UserInfo.resetUUID();
					PlayerPrefs.Save();
					// Game state is reinitialised and the API queue cleared before returning to
					// "Logo", so the new session starts empty.
					GameManager.getInstance.initGame();
					APIManager.instance.clear();
					SoundManager.getInstance.stopBGM(false);
					getInstance.changeScene("Logo");
				} , DialogCommon.Style.Medium );
			}, null);
		}

		#region Game解像度まわり
		/// <summary>
		/// 画面幅を取得する
		/// </summary>
		public int ScreenWidth { get { return Screen.width; } }
		/// <summary>
		/// 画面高さを取得する
		/// </summary>
		public int ScreenHeight { get { return Screen.height; } }
		/// <summary>
		/// ScreenのSafeAreaを取得
		/// </summary>
		public Rect ScreenSafeArea { get { return Screen.safeArea; } }

		/// <summary>
		/// 画面相対幅を格納する
		/// </summary>
		private Vector2 m_ResolutionSize ;
		public Vector2 resolutionSize {get{ return m_ResolutionSize; } set{ m_ResolutionSize = value; } }

		/// <summary>
		/// 端末解像度を取得する
		/// </summary>
		private Vector2 m_DeviceResolutionSize;
		public Vector2 deviceResolutionSize { get { return m_DeviceResolutionSize; } set { m_DeviceResolutionSize = value; } }

		/// <summary>
		/// 画面高さの基準サイズ
		/// </summary>
		private float m_screenHeightMachSize;
		public float screenHeightMachSize { get { return m_screenHeightMachSize; } }

		/// <summary>
		/// 現在の解像度が横長か調べる
		/// Screen.Width > Screen.Height なら横長解像度
		/// </summary>
		public bool screenIsLandscape { get { return ScreenWidth > ScreenHeight; } }

		/// <summary>
		/// SafeAreaの縦横比が基準比より大きいか調べる
		/// </summary>
		private bool isWideScreen() {
			//基準比
			float defAreaRatio = 0f;

			//SafeArea比
			float saferArea = ScreenSafeArea.width / ScreenSafeArea.height;
			return defAreaRatio < saferArea;
		}
		/// <summary>
		/// Returns quietly on a null canvas. A canvas without a CanvasScaler still has the child
		/// loop applied.
		/// </summary>
		public void setCanvasResolution(Canvas canvas) {
			if (canvas == null) {
				return;
			}
			//シーン内CanvasにCanvasResolutionを適用させたい場合はCanvasScalerを追加してください
			CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();
			checkCanvasScalerResolution(canvasScaler);

			// Only direct children are moved. Each one keeps its x and z and gets a local y of 0.
			foreach (Transform child in canvas.transform) {
				Vector3 pos = child.localPosition;
				pos.y = 0;
				child.localPosition = pos;
			}
		}
		public void checkCanvasScalerResolution(CanvasScaler canvasScaler) {
			if (canvasScaler == null) {
				return;
			}
			Vector2 resolution = canvasScaler.referenceResolution;
			// The reference is fixed at 540x960 here, not read from resolutionSize.
			resolution.x = 540f;
			resolution.y = 960f;
			canvasScaler.referenceResolution = resolution;

			canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
			// Expand mode with match 1 favours height and match 0 favours width, depending on
			// isWideScreen.
			canvasScaler.matchWidthOrHeight = isWideScreen() ? 1.0f : 0.0f;
		}
		/// <summary>
		/// セーフエリアが存在するか判定
		/// </summary>
		public bool isUseSafeAreaDevice() {
			// Safe-area sizes are truncated to int before comparison. For example, a 1080x2340
			// screen with a safe-area height of 2260 returns true.
			var w = (int)Screen.safeArea.width;
			var h = (int)Screen.safeArea.height;

			if (Screen.width != w) {
				return true;
			}
			if (Screen.height != h) {
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// アプリケーション終了ダイアログを起動する
		/// </summary>
		public void createAppExitDialog() {
			// The flag blocks a second dialog. Only cancel clears it, because OK quits the app.
			if (isAppQuitDialog) return;
			isAppQuitDialog = true;
			UIDialog dialog = GameManager.getInstance.UI.uiDialog;
			dialog.setHeadString("アプリケーション終了");
			dialog.setMainString("Sengokuを終了します。よろしいですか？");
			dialog.setMainStringAlignment(TextAlignmentOptions.Center);
			dialog.setOKButtonString("はい");
			dialog.setActionOK( () => {
				Application.Quit();
			} );
			dialog.setActionCancel(() => {
				isAppQuitDialog = false;
			});
			dialog.fadein();
		}
		/// <summary>
		/// 時間を設定する
		/// </summary>
		public void setTimeScale(float t = 1f) {
			// Defaults to 1, which is normal speed. 0 pauses anything driven by scaled time.
			Time.timeScale = t;
		}

		public string lang {
			get { return "jpn"; }
		}

		private string _sceneName;
		public string sceneName {
			get { return _sceneName; }
			set { _sceneName = value; }
		}

		/// <summary>
		/// 参照しているCRCの変更。※消さずに置いておいてください
		/// </summary>
		public static Dictionary<string, string> m_CRCListDic;
		/// <summary>
		/// Reads and writes the static dictionary, so every accessor shares one map, and the setter
		/// replaces it for all of them.
		/// </summary>
		public Dictionary<string, string> DicCRCList {
			get { return m_CRCListDic; }
			set { m_CRCListDic = value; }
		}
	}
}
