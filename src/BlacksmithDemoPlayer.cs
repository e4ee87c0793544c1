/*
 * Plays the blacksmith demo on its own object and tears itself down after a tap. create
 * instantiates the player prefab and stores the arguments through initialize and the finish
 * callback through setCallback. Unity calls Start later, before the first frame update, so those
 * values are already set when Start launches startDemo. startDemo hides the my-page UI, waits for
 * the demo's finish callback and then for a touch, destroys the demo, restores the UI, runs the
 * finish callback once and destroys this object.
 */
namespace Lambda {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// 装備封印演出再生 シーン外
	/// </summary>
	public class BlacksmithDemoPlayer : MonoBehaviour {
		private System.Action m_finishCallBack;
		private bool m_isTouch;
		private bool m_isRare;
		private ImageContainer m_itemID;
		private bool m_useItem1;
		private bool m_useItem2;
		private bool m_useItem3;
		private bool m_useItem4;
		private void Start() {

			StartCoroutine(startDemo( m_isRare, m_itemID, m_useItem1, m_useItem2, m_useItem3, m_useItem4));
		}
		public void initialize(bool isRare, ImageContainer itemID, bool useItem1, bool useItem2, bool useItem3, bool useItem4){
			this.m_isRare = isRare;
			this.m_itemID = itemID;
			this.m_useItem1 = useItem1;
			this.m_useItem2 = useItem2;
			this.m_useItem3 = useItem3;
			this.m_useItem4 = useItem4;
		}
		/// <summary>
		/// デモ再生
		/// </summary>
		/// <returns>The demo.</returns>
		/// <param name="isRare">レアかどうか</param>
		/// <param name="itemID">アイコンの画像</param>
		/// <param name="useItem1">使用アイテムかどうか</param>
		/// <param name="useItem2">使用アイテムかどうか</param>
		/// <param name="useItem3">使用アイテムかどうか</param>
		/// <param name="useItem4">使用アイテムかどうか</param>
		private IEnumerator startDemo(bool isRare, ImageContainer itemID, bool useItem1, bool useItem2, bool useItem3, bool useItem4) {
			// Set before loading, so the demo state also covers the load time; it is cleared only
			// after the demo is destroyed and the UI restored.
			GameManager.getInstance.state.isDemo = true;
			DemoController.changeMypageSceneView (false);

			// Stays true until the demo's finish callback clears it, so the loop below waits for
			// the demo to finish, not just for it to load.
			bool isDemoEnd = true;
			BlacksmithDemo demo = null;
			// itemID must be non-null, since its sprite and material are read here.
			yield return BlacksmithDemo.loadAndCreate (isRare, itemID.sprite, itemID.material, useItem1, useItem2, useItem3, useItem4, (_demo) => {
				demo = _demo;
			}, () => {
				isDemoEnd = false;
			});

			while (isDemoEnd) {
				yield return null;
			}

			// The touch wait starts only after the demo has finished, so taps during playback do
			// not end it.
			m_isTouch = false;
			StartCoroutine(onWaitTouch ());

			while(!m_isTouch) {
				yield return null;
			}

			demo.destroy();
			DemoController.changeMypageSceneView (true);

			GameManager.getInstance.state.isDemo = false;
			// Cleared after the call, so the callback runs at most once.
			if (m_finishCallBack != null) {
				m_finishCallBack ();
				m_finishCallBack = null;
			}
			Destroy(gameObject);
		}
		/// <summary>
		/// タッチを待つ
		/// </summary>
		/// <returns>The wait touch.</returns>
		private IEnumerator onWaitTouch(){
			bool isTap = false;
			while(!isTap){
				TouchUtility touch = GameManager.getInstance.touchUtility;
				var tinfo = touch.GetPhase ();
				if (tinfo.state == TouchUtility.TouchState.Ended || tinfo.state == TouchUtility.TouchState.Canceled) {
					isTap = true;
					m_isTouch = true;
				}else{
					yield return null;
				}
			}
		} 

		private void setCallback(System.Action finishCallBack) {
			m_finishCallBack = finishCallBack;
		}

		/// <summary>
		/// デモ生成
		/// </summary>
		/// <returns>The create.</returns>
		/// <param name="isRare">レアかどうか</param>
		/// <param name="itemID">アイコンの画像</param>
		/// <param name="useItem1">使用アイテムかどうか</param>
		/// <param name="useItem2">使用アイテムかどうか</param>
		/// <param name="useItem3">使用アイテムかどうか</param>
		/// <param name="useItem4">使用アイテムかどうか</param>
		/// <param name="finishCallback">Finish callback.</param>
		public static BlacksmithDemoPlayer create(bool isRare, ImageContainer itemID, bool useItem1, bool useItem2, bool useItem3, bool useItem4, System.Action finishCallback) {
			GameObject prefab = (GameObject)LoadManager.load ("CutIn/Prefabs/BlacksmithDemoPlayer");

			GameObject gm = Instantiate(prefab);
			gm.name = prefab.name;

			BlacksmithDemoPlayer component = gm.GetComponent<BlacksmithDemoPlayer>();
			component.initialize( isRare, itemID,useItem1, useItem2, useItem3, useItem4);

			component.setCallback (finishCallback);

			return component;
		}
	}
}
