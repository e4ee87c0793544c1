/*
 * Creates and drives a screen control tied to the "ShopBase" transition. createShopControl
 * instantiates it and initialises it from the parent's MainBase. openUI starts the transition's
 * fade-in and passes the UIShopManager on its first controller object to the callback from
 * setManagerCreateCallback. closeUI hands closing to removePrevUI before onCloseUI calls
 * endCallback and destroys this object. m_inAction is held during each step.
 */
using System.Collections;
using UnityEngine;

namespace Lambda{
	
	public class UIShopControl : UIControlBase {

		/// <summary>
		/// Set through setManagerCreateCallback; it takes effect only if assigned before openUI's
		/// transition callback fires.
		/// </summary>
		System.Action<UIShopManager> m_onManagerCreateCallback;
		
		public static void createShopControl(GameObject parent, System.Action<UIControlBase> createCallback){

			UIControlBase.create("Prefabs/UI/Control/UIShopControl", parent, (b) => {
				MainBase mainBase = parent.GetComponent<MainBase>();
				b.init(TYPE.CHARACTER, mainBase);
				if (createCallback != null) {
					createCallback(b);
				}
			});
		}

		public void setManagerCreateCallback(System.Action<UIShopManager> callback){
			m_onManagerCreateCallback = callback;
		}

		public override void closeAnyUI(GameObject main, System.Action endCallback = null){

			base.closeAnyUI(main);
			if(m_mainBase.UIBase != null){
				m_mainBase.UIBase.closeUI(() => {
					if(endCallback != null){
						endCallback();
					}
					m_inAction = false;
				});
				return;        
			}
			if(endCallback != null){
				endCallback();
			}
			m_inAction = false;
		}

		public override void openUI(System.Action fadeinfunc = null){

			base.openUI();
			LayerSet parent = m_mainBase.myPageLayerSet;
			GameManager.getInstance.UI.setTransion ("ShopBase", (GameObject go) => {
				UIController g = go.GetComponent<UIController>();
				g.startFadein();
				// The manager callback runs only with a stored callback, a non-empty controller
				// array and a UIShopManager component, and it runs before the busy flag clears.
				if(m_onManagerCreateCallback != null 
					&& g.controllerOrManagerObj != null 
					&& g.controllerOrManagerObj.Length > 0){
					var ui = g.controllerOrManagerObj[0].GetComponent<UIShopManager>();
					if(ui != null){
						m_onManagerCreateCallback(ui);
					}
				}
				m_inAction = false;
				return;
			}, null, parent);
		}

		public override void closeUI(System.Action endCallback = null){

			base.closeUI(endCallback);
			bool result = GameManager.getInstance.UI.removePrevUI(() => {
				StartCoroutine (onCloseUI (endCallback));
			});
			if (result == false) {
				m_inAction = false;
			}
		}

		IEnumerator onCloseUI(System.Action endCallback){
			m_isClose = true;
			while (!isClose) {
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
