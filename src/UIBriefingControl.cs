/*
 * Creates and drives a screen control tied to the "BriefingBase" transition. createBriefingControl
 * instantiates it and initialises it from the parent's MainBase, openUI starts the transition and
 * its fade-in, and closeUI hands closing to the UI manager's removePrevUI, finishing in onCloseUI,
 * which destroys this object. Each step sets m_inAction and clears it when its callback completes.
 */
using System.Collections;
using UnityEngine;

namespace Lambda{
	///<summary>
	///ブリーフィング画面親
	///</summary>
	public class UIBriefingControl : UIControlBase {

		public static void createBriefingControl(GameObject parent, System.Action<UIControlBase> createCallback){
			// create runs this callback synchronously, so createCallback receives an initialised
			// control before createBriefingControl returns.
			UIControlBase.create("Prefabs/UI/Control/UIBriefingControl", parent, (b) => {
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
			GameManager.getInstance.UI.setTransion ("BriefingBase", (GameObject g) => {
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
			// On a false result the busy flag is cleared here at once instead of by onCloseUI.
			if (result == false) {
				m_inAction = false;
			}
		}

		IEnumerator onCloseUI(System.Action endCallback){
			m_isClose = true;
			// m_isClose was set on the line above, so the check passes on its first test and the
			// coroutine continues without yielding.
			while (!isClose) {
				yield return null;
			}

			m_inAction = false;
			if (endCallback != null) {
				endCallback ();
			}
			// Runs after endCallback, so the callback still sees this object alive; Unity's
			// Destroy takes effect at the end of the frame.
			destory ();
			yield return null;
		}
	}
}
