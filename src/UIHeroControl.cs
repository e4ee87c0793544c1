/*
 * Creates and drives a screen control tied to the "HeroBase" transition. createHeroControl
 * instantiates it, initialises it from the parent's MainBase and hides the tutorial mask. openUI
 * runs the transition and records its object in m_uiInstance so GetMainUIScript can reach it.
 * closeUI hands closing to removePrevUI, and onCloseUI destroys this object. m_inAction is held
 * during each step.
 */
using System.Collections;

using UnityEngine;

namespace Lambda{

	///<summary>
	///キャラクターリスト画面親
	///</summary>
	public class UIHeroControl : UIControlBase {

		public static void createHeroControl(GameObject parent, System.Action<UIControlBase> createCallback){
			UIControlBase.create("Prefabs/UI/Control/UIHeroControl", parent, (b) => {
				MainBase mainBase = parent.GetComponent<MainBase>();
				b.init(TYPE.CHARACTER, mainBase);
				if (createCallback != null) {
					createCallback(b);
				}
			});
			// create finishes synchronously, so the mask is hidden after createCallback has run.
			TutorialController.instance.hideTutorialMask();
		}

		public override void closeAnyUI(GameObject main, System.Action endCallback = null){

			base.closeAnyUI(main);
			if (m_mainBase.UIBase != null) {
				m_mainBase.UIBase.closeUI (() => {
					if(endCallback != null){
						endCallback();
					}
					m_inAction = false;
				});
			} else {
				if (endCallback != null) {
					endCallback ();
				}
				m_inAction = false;
			}
		}

		public override void openUI(System.Action fadeinfunc = null){
			
			base.openUI ();
			LayerSet parent = m_mainBase.myPageLayerSet;
			// fadeinfunc is forwarded to setTransion here; the transition callback starts the
			// fade, clears the busy flag and stores the root object.
			GameManager.getInstance.UI.setTransion ("HeroBase",  (GameObject g) => {
				UIController controller = g.GetComponent<UIController>();
				controller.startFadein();
				m_inAction = false;
				m_uiInstance = g;
				return;
			}, fadeinfunc, parent);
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
