/*
 * Creates and drives a screen control tied to the "StoryBase" transition, initialised as
 * TYPE.SCENARIO with the parent's MainBase. When the transition object arrives, openUI starts its
 * fade-in and passes the UIStoryManager on its first controller object to the callback stored by
 * setManagerCreateCallback. closeUI hands closing to removePrevUI before onCloseUI destroys this
 * object. The manager callback is used only if it is set before the transition completes.
 */
using System.Collections;
using UnityEngine;

namespace Lambda{
	///<summary>
	///シナリオ画面親
	///</summary>
	public class UIScenarioControl : UIControlBase {

		/// <summary>
		/// Stays null until setManagerCreateCallback is called; it is read when the transition
		/// completes.
		/// </summary>
		System.Action<UIStoryManager> m_managerCreateCallback;

		public static void createScenarioControl(GameObject parent, System.Action<UIControlBase> createCallback){

			UIControlBase.create("Prefabs/UI/Control/UIScenarioControl", parent, (b) => {
				MainBase mainBase = parent.GetComponent<MainBase>();
				b.init(TYPE.SCENARIO, mainBase);
				if (createCallback != null) {
					createCallback(b);
				}
			});
		}

		public override void closeAnyUI(GameObject main, System.Action endCallback = null){

			// Sets busy. Each branch below clears m_inAction before endCallback runs.
			base.closeAnyUI(main);
			if (m_mainBase.UIBase != null) {
				m_mainBase.UIBase.closeUI (() => {
					m_inAction = false;
					if(endCallback != null){
						endCallback();
					}
				});
				return;
			}
			m_inAction = false;
			if(endCallback != null){
				endCallback();
			}

		}

		public void setManagerCreateCallback(System.Action<UIStoryManager> callback){
			m_managerCreateCallback = callback;
		}

		public override void openUI(System.Action fadeinfunc = null){

			base.openUI();
			LayerSet parent = m_mainBase.myPageLayerSet;
			GameManager.getInstance.UI.setTransion ("StoryBase", (GameObject g) => {
				UIController b = g.GetComponent<UIController>();
				b.startFadein();
				GameObject[] controllerOrManagerObj = b.controllerOrManagerObj;
				// The manager callback is skipped when the controller lists no objects.
				if(controllerOrManagerObj != null && controllerOrManagerObj.Length > 0){
					callManagerCreateCallback(controllerOrManagerObj[0]);
				}
				m_inAction = false;
				return;
			}, null, parent);
		}
		/// <summary>
		/// Does nothing without a stored callback; otherwise it passes the UIStoryManager
		/// component, which is null when the object has none.
		/// </summary>
		void callManagerCreateCallback(GameObject managerObj){

			if(m_managerCreateCallback == null){
				return;
			}
			var storyManager = managerObj.GetComponent<UIStoryManager> ();
			m_managerCreateCallback (storyManager);

		}
		///<summary>
		///UI破棄
		///</summary>
		public override void closeUI(System.Action endCallback = null){

			base.closeUI(endCallback);
			bool result = GameManager.getInstance.UI.removePrevUI(() => {
				StartCoroutine (onCloseUI (endCallback));
			});
			if (result == false) {
				m_inAction = false;
			}
		}

		/// <summary>
		/// Checks m_isClose directly; since it is set just above, the loop does not wait before
		/// endCallback and destory.
		/// </summary>
		IEnumerator onCloseUI(System.Action endCallback){
			m_isClose = true;
			while (!m_isClose) {
				yield return null;
			}

			m_inAction = false;
			if (endCallback != null) {
				endCallback ();
			}
			destory ();
			yield return null;
		}
	}
}
