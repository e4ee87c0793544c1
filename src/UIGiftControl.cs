/*
 * Creates and drives a screen control tied to the "GiftBase" transition. createGiftControl
 * instantiates it and initialises it from the parent's MainBase, and openUI starts the
 * transition's fade-in. closeUI hands closing to removePrevUI and finishes in onCloseUI, which
 * calls endCallback and destroys this object. Each step holds m_inAction until it completes.
 */
using System.Collections;
using UnityEngine;

namespace Lambda{
	///<summary>
	///プレゼントボックス
	///</summary>
	public class UIGiftControl : UIControlBase {

		public static void createGiftControl(GameObject parent, System.Action<UIControlBase> createCallback){
			UIControlBase.create("Prefabs/UI/Control/UIGiftControl", parent, (b) => {
				MainBase mainBase = parent.GetComponent<MainBase>();
				b.init(TYPE.CHARACTER, mainBase);
				if (createCallback != null) {
					createCallback(b);
				}
			});
		}

		public override void closeAnyUI(GameObject main, System.Action endCallback = null){

			base.closeAnyUI(main);
			// With no screen registered on MainBase, endCallback runs synchronously before
			// closeAnyUI returns.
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
			GameManager.getInstance.UI.setTransion ("GiftBase", (GameObject g) => {
				g.GetComponent<UIController>().startFadein();
				m_inAction = false;
				return;
			} ,null, parent);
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
		/// Started from removePrevUI's callback; it sets m_isClose, clears the busy flag, then
		/// notifies the caller and destroys this object.
		/// </summary>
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
