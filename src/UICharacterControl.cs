/*
 * Creates and drives a screen control that opens the "HeroBase" transition. createCharacterControl
 * loads the UICharacterControl prefab and initialises it with the parent's MainBase, openUI starts
 * the transition's fade-in, and closeUI hands closing to removePrevUI, after which onCloseUI runs
 * endCallback and destroys this object. m_inAction marks each step as running.
 */
using System.Collections;

using UnityEngine;

namespace Lambda{

	///<summary>
	///キャラクターリスト画面親
	///</summary>
	public class UICharacterControl : UIControlBase {

		public static void createCharacterControl(GameObject parent, System.Action<UIControlBase> createCallback){
			UIControlBase.create("Prefabs/UI/Control/UICharacterControl", parent, (b) => {
				MainBase mainBase = parent.GetComponent<MainBase>();
				b.init(TYPE.CHARACTER, mainBase);
				if (createCallback != null) {
					createCallback(b);
				}
			});
		}

		public override void closeAnyUI(GameObject main, System.Action endCallback = null){

			base.closeAnyUI(main);
			// Closing is delegated to the screen currently registered on MainBase; endCallback and
			// the idle flag both wait for its completion callback.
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
			GameManager.getInstance.UI.setTransion ("HeroBase",  (GameObject g) => {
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
			// onCloseUI is started only when removePrevUI invokes this callback.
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
