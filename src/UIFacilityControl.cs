/*
 * Creates and drives a screen control tied to the "FacilityUpgradeBase" transition.
 * createFacilityControl instantiates it and initialises it from the parent's MainBase, openUI
 * starts the transition's fade-in, and closeUI hands closing to removePrevUI before onCloseUI runs
 * endCallback and destroys this object. m_inAction stays set while each step is in progress.
 */
using System.Collections;
using UnityEngine;

namespace Lambda{

	///<summary>
	///施設
	///</summary>
	public class UIFacilityControl : UIControlBase {

		public static void createFacilityControl(GameObject parent, System.Action<UIControlBase> createCallBack){
			UIControlBase.create("Prefabs/UI/Control/UIFacilityControl", parent, (b) => {
				MainBase mainBase = parent.GetComponent<MainBase>();
				b.init(TYPE.CHARACTER, mainBase);
				if (createCallBack != null) {
					createCallBack(b);
				}
			});
		}

		public override void closeAnyUI(GameObject main, System.Action endCallback = null){

			base.closeAnyUI(main);
			if (m_mainBase.UIBase != null) {
				// When the registered screen finishes closing, endCallback runs before this
				// control's busy flag is cleared.
				m_mainBase.UIBase.closeUI (() => {
					if(endCallback != null){
						endCallback();
					}
					m_inAction = false;
				});
				return;
			}
			// With no current screen, both run immediately.
			if(endCallback != null){
				endCallback();
			}
			m_inAction = false;
		}

		public override void openUI(System.Action fadeinfunc = null){
			base.openUI();
			LayerSet parent = m_mainBase.myPageLayerSet;
			GameManager.getInstance.UI.setTransion ("FacilityUpgradeBase", (GameObject g) => {
				// Runs once the transition object exists; the fade starts before the busy flag
				// clears.
				g.GetComponent<UIController>().startFadein();
				m_inAction = false;
				return;
			}, null, parent);
		}

		///<summary>
		///UI破棄
		///</summary>
		public override void closeUI(System.Action endCallBack = null){

			base.closeUI(endCallBack);

			bool result = GameManager.getInstance.UI.removePrevUI(() => {
				StartCoroutine (onCloseUI (endCallBack));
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
