/*
 * Base behaviour for demo prefabs, plus static helpers that hide or block the shared game UI while
 * a demo runs. loadAndCreateView loads a prefab asynchronously, instantiates it, stores the finish
 * callback and passes the component to the caller; createView does the same synchronously and
 * keeps both callbacks. Callers then run init, which picks the camera and raises the demo state,
 * and initAfter, which fires the stored create callback once and may start play. destroy lowers
 * the state again.
 */
namespace Lambda {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using System;

	public class DemoController : MonoBehaviour {
		public enum CAMERATYPE {
			UI,
			MAIN,
			PERSONAL,
		};

		/// <summary>
		/// Read in initAfter, not in Awake, so play starts when initAfter runs.
		/// </summary>
		[SerializeField]
		[Header ("<View Control>"), Tooltip ("生成したらすぐ再生")]
		public bool m_playOnAwake;
		[Tooltip ("再生が終わればすぐ破棄")]
		public bool m_finishAfterRemove;

		/// <summary>
		/// In init, UI and MAIN take the game manager's cameras, PERSONAL keeps m_camera as
		/// assigned, and a null result falls back to Camera.main.
		/// </summary>
		[SerializeField]
		[Header ("<Camera>")]
		public CAMERATYPE m_cameraType;
		[Tooltip ("確認時だけ設定。通常はNONE")]
		public Camera m_camera;

		[SerializeField]
		[Header ("<Canvas>"), Tooltip ("独自のCanvasを使う")]
		public bool m_useInCanvas;
		public Canvas m_canvas;
		[Tooltip ("複数Canvasを使う場合はこちら")]
		public List<Canvas> m_canvasList;

		/// <summary>
		/// Set only by createView; loadAndCreateView stores null here because it calls its typed
		/// callback directly.
		/// </summary>
		protected System.Action m_createCallback;
		protected System.Action m_endCallback;

		/// <summary>
		/// When true, init sets the global demo flag and destroy clears it; when false, neither
		/// touches it.
		/// </summary>
		[Tooltip ("StateManagerへ状態を伝えるか(基本On)")]
		public bool m_stateControl = true;
		

		private void setCallback(System.Action createCallback, System.Action endCallback)
		{
			m_createCallback = createCallback;
			m_endCallback = endCallback;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public virtual void init()
		{
			if (DemoController.CAMERATYPE.UI == m_cameraType) {
				m_camera = GameManager.getInstance.UICamera;
			} else if (DemoController.CAMERATYPE.MAIN == m_cameraType) {
				m_camera = GameManager.getInstance.MainCamera;
			}

			// Example: with CAMERATYPE.UI and no UI camera registered, m_camera becomes
			// Camera.main, which is itself null when no camera is tagged MainCamera.
			if (null == m_camera) {
				m_camera = Camera.main;
			}

			if (m_stateControl) {
				GameManager.getInstance.state.isDemo = true;
			}
		}

		public virtual void initAfter()
		{
			// Cleared after the call, so a second initAfter does not fire it again.
			if (null != m_createCallback) {
				m_createCallback();
				m_createCallback = null;
			}

			if (m_playOnAwake) {
				play();
			}
		}

		/// <summary>
		/// 演出開始
		/// </summary>
		public virtual void play()
		{

		}

		/// <summary>
		/// 演出終了開始
		/// </summary>
		public virtual void playEnd()
		{

		}

		/// <summary>
		/// 演出終了処理
		/// </summary>
		public virtual void destroy()
		{
			// The base version only resets the flag; it does not remove the GameObject.
			if (m_stateControl) {
				GameManager.getInstance.state.isDemo = false;
			}
		}

		/// <summary>
		/// コントローラービューを生成.
		/// </summary>
		/// <returns>The view.</returns>
		/// <param name="assetPath">Asset path.</param>
		/// <param name="createcallBack">Createcall back.</param>
		/// <param name="finishcallBack">Finishcall back.</param>
		public static DemoController createView(string assetPath ,System.Action createcallBack,System.Action finishcallBack)
		{
			// Synchronous load. The result of GetComponent is used without a check, so the prefab
			// must carry a DemoController.
			GameObject prefab = (GameObject)LoadManager.load ( assetPath);

			GameObject gm = Instantiate(prefab);
			gm.name = prefab.name;

			DemoController component = gm.GetComponent<DemoController>();
			component.setCallback (createcallBack,finishcallBack);
			return component;
		}

		/// <summary>
		/// デモの読み込みと生成
		/// </summary>
		/// <param name="bundle">バンドルファイル</param>
		/// <param name="resource">プレハブ名</param>
		/// <param name="createCallback">生成時に呼ばれるコールバック</param>
		/// <param name="failedCallback">ロード失敗時に呼ばれるコールバック</param>
		/// <typeparam name="T">プログラムクラス</typeparam>
		public static IEnumerator loadAndCreateView <T>(string bundle, string resource, System.Action <T> createCallback, System.Action finishCallback, System.Action failedCallback = null) where T : DemoController {
			// Polls the load once per frame until it reports done.
			ResourceOperation ro = ResourceManager.load <GameObject> (bundle, resource);
			while (!ro.isDone) {
				yield return null;
			}

			GameObject pref = ro.asset<GameObject>();
			// A load error or null asset, and below a prefab without the component, both call
			// failedCallback if given and otherwise show the error dialog. Either way the
			// coroutine stops without calling createCallback.
			if (ro.isError || null == ro.asset<GameObject>()) {
				if (null != failedCallback) {
					failedCallback ();
				} else {
					DialogUtility.ShowErrorDialogBackTitle();
				}
				yield break;
			}

			GameObject obj = GameObject.Instantiate (pref);
			Util.findAndSetMaterial (obj);

			T demo = obj.GetComponent<T>();
			if (null == demo) {
				if (null != failedCallback) {
					failedCallback ();
				} else {
					DialogUtility.ShowErrorDialogBackTitle();
				}
				yield break;
			}

			// Only the finish callback is stored, and the create slot is null, so a later
			// initAfter has nothing of its own to fire.
			demo.setCallback (null,finishCallback);

			if (null != createCallback) {
				createCallback (demo);
			}
		}

		public static void MyPageOtherActiveUI(bool interactable)
		{
			// Returns quietly when no banner exists; otherwise the banner must carry a
			// CanvasGroup.
			UIMyPageBunner uiMyPageBunner = GameManager.getInstance.UI.uiMyPageBunner;

			if (null == uiMyPageBunner)
			{
				return;
			}

			uiMyPageBunner.GetComponent<CanvasGroup>().interactable = interactable;
		}

		/// <summary>
		/// UIの制御
		/// </summary>
		/// <param name="isView">If set to <c>true</c> is view.</param>
		public static void changeActiveUI(bool isView) {
			// Only interactable changes for the header and footers, so they stay visible; the HUD
			// object is shown or hidden outright.
			GameManager instance = GameManager.getInstance;
			if (instance.UI.uiCommonHeader != null) {
				CanvasGroup canvasGroup = instance.UI.uiCommonHeader.GetComponent<CanvasGroup> ();
				canvasGroup.interactable = isView;
			}
			if (instance.UI.uiMapFooter != null) {
				CanvasGroup canvasGroup = instance.UI.uiMapFooter.GetComponent<CanvasGroup> ();
				canvasGroup.interactable = isView;
			}
			if (instance.UI.uiMyPageFooter != null) {
				CanvasGroup canvasGroup = instance.UI.uiMyPageFooter.GetComponent<CanvasGroup> ();
				canvasGroup.interactable = isView;
			}


			if (instance.HudTransform != null) {
				instance.HudTransform.gameObject.SetActive (isView);
			}
		}

		/// <summary>
		/// 対戦中のUI表示制御
		/// </summary>
		/// <param name="isView">If set to <c>true</c> is view.</param>
		public static void changeMapSceneView(bool isView) {
			// The flag maps to alpha: true gives 1 and false gives 0. For example, false leaves
			// the header and map footer invisible and non-interactable and hides the HUD.
			float val = 1;
			if (!isView) {
				val = 0;
			}
			GameManager instance = GameManager.getInstance;
			if (instance.UI.uiCommonHeader != null) {
				CanvasGroup canvasGroup = instance.UI.uiCommonHeader.GetComponent<CanvasGroup> ();
				canvasGroup.alpha = val;
				canvasGroup.interactable = isView;
			}
			if (instance.UI.uiMapFooter != null) {
				CanvasGroup canvasGroup = instance.UI.uiMapFooter.GetComponent<CanvasGroup> ();
				canvasGroup.alpha = val;
				canvasGroup.interactable = isView;
			}
			if (instance.HudTransform != null) {
				instance.HudTransform.gameObject.SetActive (isView);
			}
		}

		/// <summary>
		/// 全UIのレイキャストをブロックする
		/// </summary>
		/// <param name="isView">If set to <c>true</c> is view.</param>
		public static void changeRayCast(bool isView) {
			// Adds blocksRaycasts to the alpha and interactable changes, so hidden bars also stop
			// catching clicks; the HUD is not touched.
			float val = 1;
			if (!isView) {
				val = 0;
			}
			GameManager instance = GameManager.getInstance;
			if (instance.UI.uiCommonHeader != null) {
				CanvasGroup canvasGroup = instance.UI.uiCommonHeader.GetComponent<CanvasGroup> ();
				canvasGroup.alpha = val;
				canvasGroup.interactable = isView;
				canvasGroup.blocksRaycasts = isView;
			}
			if (instance.UI.uiMapFooter != null) {
				CanvasGroup canvasGroup = instance.UI.uiMapFooter.GetComponent<CanvasGroup> ();
				canvasGroup.alpha = val;
				canvasGroup.interactable = isView;
				canvasGroup.blocksRaycasts = isView;
			}
		}

		/// <summary>
		/// Called by BlacksmithDemoPlayer with false before loading and with true after the demo is
		/// destroyed.
		/// </summary>
		public static void changeMypageSceneView(bool isView) {
			float val = 1;
			if (!isView) {
				val = 0;
			}
			GameManager instance = GameManager.getInstance;
			if (instance.UI.uiCommonHeader != null) {
				CanvasGroup canvasGroup = instance.UI.uiCommonHeader.GetComponent<CanvasGroup> ();
				canvasGroup.alpha = val;
				canvasGroup.interactable = isView;
			}
			if (instance.UI.uiMyPageFooter != null) {
				CanvasGroup canvasGroup = instance.UI.uiMyPageFooter.GetComponent<CanvasGroup> ();
				canvasGroup.alpha = val;
				canvasGroup.interactable = isView;
			}
			if(instance.UI.myPageMapMain != null){
				if (instance.UI.myPageMapMain.myPageLayerSet != null) {
					foreach (GameObject orb in instance.UI.myPageMapMain.myPageLayerSet.m_Canvases) {
						// GetComponentsInChildren without arguments returns only groups on active
						// objects, so groups under inactive children keep their old alpha.
						foreach (CanvasGroup group in orb.GetComponentsInChildren<CanvasGroup>()) {
							group.alpha = val;
							group.interactable = isView;
						}
					}
				}
			}

			if (instance.UI.uiMyPageBunner != null) {
				CanvasGroup canvasGroup = instance.UI.uiMyPageBunner.GetComponent<CanvasGroup> ();
				canvasGroup.alpha = val;
				canvasGroup.interactable = isView;
			}

			if (instance.UI.uiBackButton != null) {
				CanvasGroup canvasGroup = instance.UI.uiBackButton.GetComponent<CanvasGroup> ();
				canvasGroup.alpha = val;
				canvasGroup.interactable = isView;
			}
		}
	}
}
