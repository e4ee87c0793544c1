/*
 * Creates and drives a screen control tied to the "MenuBase" transition. createMenuControl
 * instantiates it and initialises it from the parent's MainBase, and openUI starts the
 * transition's fade-in. closeUI hands closing to removePrevUI, then onCloseUI calls endCallback
 * and destroys this object. m_inAction is raised at the start of each step and lowered when it
 * completes.
 */
using System.Collections;
using UnityEngine;

namespace Lambda{
	///<summary>
	///メニュー画面親
	///</summary>
	public class UIMenuControl : UIControlBase {

		public static void createMenuControl(GameObject parent, System.Action<UIControlBase> createCallback){
			UIControlBase.create("Prefabs/UI/Control/UIMenuControl", parent, (b) => {
				MainBase mainBase = parent.GetComponent<MainBase>();
				b.init(TYPE.CHARACTER, mainBase);
				if (createCallback != null) {
					createCallback(b);
				}
			});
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
			// The busy flag is cleared only inside this callback, so inAction stays true until the
			// transition object exists.
			GameManager.getInstance.UI.setTransion ("MenuBase", (GameObject g) => {
				g.GetComponent<UIController>().startFadein();
				m_inAction = false;
				return;
			}, null, parent);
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

		IEnumerator onCloseUI(System.Action endCallback){
			m_isClose = true;
			// The flag was set just above, so this loop does not wait.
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
