/*
 * Hidden debug overlay toggled by a long press in a strip at the top-left of the screen. Update
 * tracks the press, flips bDispDebug, calls dispPanel, and while the overlay is visible redraws
 * the page 0 system info every frame. The left panel hosts one instantiated page prefab at a time.
 * Pages stay limited to initPageMax until the start-tool button raises the limit to truePageMax.
 * Other buttons either wipe local user data and restart from Logo, or log in and load data before
 * opening DebugMenu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Lambda
{
	public class DebugView : MonoBehaviour
	{
		[System.Serializable]
		public class DebugItem
		{
			public GameObject itemPrefab;
			public GameObject item;

			public DebugItem()
			{
				itemPrefab = null;
				item = null;
			}
		}

		[SerializeField, Header("UI Part")]
		public GameObject panelL;
		public Button startToolButton;

		public GameObject panelR;
		public Button arrowLButton;
		public Button arrowRButton;
		public Text pageText;
		public Button resetButton;
		public Button debugMenuButton;

		public bool bStartTool;
		private Vector2 m_basisPos = Vector2.zero;
		/// <summary>
		/// Long-press hit area: its width is a third of the screen height, and it reaches 80 pixels
		/// down from the top, below the safe-area offset.
		/// </summary>
		private Vector2 m_hitSize = Vector2.zero;

		public float LongPressTime = 0.5f;

		public List<GameObject> m_prefab;
		public GameObject m_obj;

		private float lastDeltaTime;

		public bool bDispDebug;

		public bool bPress;
		public float pressTime;
		public float pressStartTime;

		[SerializeField, Header("Page")]
		public int initPageMax = 1;
		public int truePageMax = 2;
		public int pageMax;
		public int nowPage = 0;

		[Header("Project Setting")]
		public ProjectStringObject m_setting;

		private void Start()
		{
			setBasisPosition();
			updatePosition();

			dispPanel(bDispDebug);

			pageMax = initPageMax;
			nowPage = 0;
			addView();
			setEvent();
		}

		private void Update()
		{
			if (bPress)
			{
				pressTime = Time.realtimeSinceStartup - pressStartTime;
			}

			// A press counts only if it starts inside the hit area. For example, with ScreenHeight
			// 1920, no safe-area offset and hitSize (640, 80), the pointer needs x < 640 and y >
			// 1840.
			if (Input.GetMouseButtonDown(0))
			{
				if (Input.mousePosition.x < m_hitSize.x)
				{
					if ((AppManager.getInstance.ScreenHeight - m_hitSize.y) - AppManager.getInstance.ScreenSafeArea.y < Input.mousePosition.y)
					{
						bPress = true;
						pressStartTime = Time.realtimeSinceStartup;
					}
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				// The release must come at least LongPressTime seconds after the press and still
				// lie inside the area. bPress rejects releases whose press began elsewhere,
				// because pressStartTime is never cleared.
				if (Time.realtimeSinceStartup - pressStartTime >= LongPressTime)
				{
					if (Input.mousePosition.x < m_hitSize.x)
					{
						if ((AppManager.getInstance.ScreenHeight - m_hitSize.y) - AppManager.getInstance.ScreenSafeArea.y < Input.mousePosition.y && bPress)
						{
							if (bDispDebug)
							{
								bDispDebug = false;
							}
							else
							{
								bDispDebug = true;
							}
							dispPanel(bDispDebug);
						}
					}
				}

				bPress = false;
			}
			if (bDispDebug) { onUpdate(); }
		}

		public void resetView()
		{
			bDispDebug = false;
			dispPanel(bDispDebug);
			bPress = false;
		}

		/// <summary>
		/// Destroys the previous page view and parents the prefab for nowPage to panelL without
		/// keeping its world position, so it takes the panel's layout. The panel background image
		/// is shown only on page 0.
		/// </summary>
		private int addView()
		{
			if (m_obj != null)
			{
				Destroy(m_obj);
			}
			GameObject newObj = Instantiate(m_prefab[nowPage]);
			newObj.transform.SetParent(panelL.transform, false);
			m_obj = newObj;
			
			bool flag = false;
			if (nowPage == 0) { flag = true; }
			panelL.GetComponent<Image>().enabled = flag;

			return 0;
		}

		private void viewText(int idx, string str)
		{
		}

		private void onUpdate()
		{
			switch (nowPage)
			{
				case 0:
					drawDebugSystem();
					break;
			}
		}

		private void createDebugSystem()
		{
		}

		/// <summary>
		/// The frame rate comes from the last frame alone, as timeScale / deltaTime: timeScale 1
		/// and deltaTime 0.0167 give 59.9 fps. The page 0 prefab must carry a Text component.
		/// </summary>
		private void drawDebugSystem()
		{
			if (!bDispDebug) { return; }

			string msg = "システム情報";

			lastDeltaTime = Time.deltaTime;
			msg = msg + "\n" + (Time.timeScale / lastDeltaTime).ToString("0.0") + " fps" + " (" + Screen.width + "," + Screen.height + ")";

			string text = string.Empty;
			if (m_setting != null) { text = m_setting.appVersion; }

			msg = msg + "\n" + text;

			m_obj.GetComponent<Text>().text = msg;
		}

		private void removeDebugSystem()
		{
		}

		/// <summary>
		/// Both panels follow bDisp. The start-tool button shows only before the tool is started,
		/// and the arrows are clickable only after it; disabling a Button component blocks clicks
		/// without hiding the button.
		/// </summary>
		private void dispPanel(bool bDisp)
		{
			panelL.SetActive(bDisp);
			panelR.SetActive(bDisp);

			bool flag = bDisp;
			bool flagTool = bDisp;
			if (!bStartTool)
			{
				flag = false;
			}
			else
			{
				flagTool = false;
			}
			startToolButton.gameObject.SetActive(flagTool);
			arrowLButton.enabled = flag;
			arrowRButton.enabled = flag;
		}

		private void updatePosition()
		{
			Vector2 sizeDelta = startToolButton.GetComponent<RectTransform>().sizeDelta;
			Vector3 localPosition = startToolButton.transform.localPosition;
			localPosition.y = m_basisPos.y - (sizeDelta.y / 2);
			startToolButton.transform.localPosition = localPosition;
		}

		/// <summary>
		/// In portrait, 1080x1920 gives rate 0.5625, x 540 and basis (-270, 480). In landscape,
		/// 1920x1080 gives a basis y of about 151.9. The hit width uses integer division, so 1920 /
		/// 3 gives 640.
		/// </summary>
		private void setBasisPosition()
		{
			int width = AppManager.getInstance.ScreenWidth;
			int Height = AppManager.getInstance.ScreenHeight;

			float rate = (float)width / (float)Height;
			float viewRate = 9f / 16f;
			float x, y;

			if (Height > width)
			{
				x = rate / viewRate * 540;
				m_basisPos.x = -(x / 2);
				m_basisPos.y = 480;
			}
			else
			{
				y = viewRate / rate * 960;
				m_basisPos.x = -270;
				m_basisPos.y = y / 2;
			}

			m_hitSize.x = Height / 3;
			m_hitSize.y = 80.0f;
			gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		}

		private void setEvent()
		{
			startToolButton.onClick.AddListener(() =>
			{
				bStartTool = true;
				pageMax = truePageMax;
				dispPanel(bDispDebug);
			}
			);

			debugMenuButton.onClick.AddListener(() =>
			{
				StartCoroutine(toDebugMenu());
			});

			arrowLButton.onClick.AddListener(() =>
			{
				nowPage--;
				if (nowPage < 0)
				{
					nowPage = pageMax - 1;
				}
				string nowPageStr = (nowPage + 1).ToString();
				pageText.text = nowPageStr;
				addView();
			}
			);
			arrowRButton.onClick.AddListener(() =>
			{
				nowPage++;
				if (nowPage >= pageMax)
				{
					nowPage = 0;
				}
				string nowPageStr = (nowPage + 1).ToString();
				pageText.text = nowPageStr;
				addView();
			}
			);

			// The user is deleted with the stored uuid before PlayerPrefs are wiped and the UUID
			// is reset. After that, game and API state are reinitialised and the Logo scene is
			// loaded.
			resetButton.onClick.AddListener(() =>
			{
				GameInfoUtility.deleteUser(GameManager.getInstance.user.userInfo.uuid);
				PlayerPrefs.DeleteAll();

				UserInfo.resetUUID();
				GameManager.getInstance.initGame();
				APIManager.instance.clear();

				resetView();
				AppManager.getInstance.changeScene("Logo");
			}
			);
		}

		/// <summary>
		/// The while (true) loop runs at most once and serves as a breakable block. Any failed step
		/// breaks out, and DebugMenu is loaded in every case. Setup runs only from the Title scene.
		/// </summary>
		private IEnumerator toDebugMenu()
		{
			bDispDebug = false;
			dispPanel(bDispDebug);

			while (true)
			{
				if (AppManager.getInstance.getActiveScene() != "Title") { break; }

				if (string.IsNullOrEmpty(Net.NetEnv.instance.WSURLBase))
				{
					Net.APIResult result = null;
					yield return Net.APICall.GetURL((Net.APIResult _result) =>
					{
						result = _result;
					});

					if (result.isError)
					{
						break;
					}
				}

				if (string.IsNullOrEmpty(Net.NetEnv.instance.WSURLBase)) { break; }

				if (!Net.WebSocketAPIClient.getInstance.connected)
				{
					Net.WebSocketAPIClient client = Net.WebSocketAPIClient.getInstance;
					client.Open(Net.NetEnv.instance.WSURLBase);
					while (client.waitForOpen)
					{
						yield return null;
					}
					if (client.occuredError)
					{
						break;
					}
				}

				string uuid = UserInfo.GetUUID();
				if (string.IsNullOrEmpty(uuid))
				{
					Net.APIResult result = null;
					yield return Net.APICall.CreateUser((Net.APIResult _result) =>
					{
						result = _result;
					});
					if (result.isError)
					{
						break;
					}

					UserInfo info = GameManager.getInstance.user.userInfo;
					UserInfo.saveUUID(info);
					PlayerPrefs.Save();
				}

				{
					Net.APIResult result = null;
					yield return Net.APICall.Login((Net.APIResult _result) =>
					{
						result = _result;
					});
					if (result.isError)
					{
						break;
					}
				}

				// Each load increments _loading and its callback decrements it. The results are
				// not checked, and the wait below continues only after every callback has fired.
				int _loading = 0;

				//ゲームオプション設定読み込み
				_loading++;
				yield return Net.APICall.GetGameOption((Net.APIResult _) => { _loading--; });

				_loading++;
				yield return Net.APICall.GetUserData((Net.APIResult _) => { _loading--; });

				_loading++;
				yield return Net.APICall.GetUserEquipmentList((Net.APIResult _) => { _loading--; });

				_loading++;
				yield return Net.APICall.GetUserHeroList((Net.APIResult _) => { _loading--; });

				_loading++;
				yield return Net.APICall.GetUserItemList((Net.APIResult _) => { _loading--; });

				_loading++;
				yield return Net.APICall.GetUserHeroSoulList((Net.APIResult _) => { _loading--; });

				//施設データ
				_loading++;
				yield return Net.APICall.GetFacilityData((Net.APIResult _) => { _loading--; });

				//ユーザー編成情報
				_loading++;
				yield return Net.APICall.GetDeck((Net.APIResult _) => { _loading--; });

				//モンスター図鑑
				_loading++;
				yield return Net.APICall.GetHeroSummary((Net.APIResult _) => { _loading--; });

				//アセットバンドルマニフェスト再読み込み
				ResourceManager.instance.reloadAssetBundleManifest();

				while (GameManager.getInstance.master.dicAssetBundleManifestInfo == null)
				{
					yield return null;
				}

				while (_loading > 0)
				{
					yield return null;
				}

				//初期化PO前にWSを切断しておく
				Net.WebSocketAPIClient.getInstance.Close();

				break;
			}
			AppManager.getInstance.changeScene("DebugMenu");
		}
	}
}
