/*
 * Creates and drives a screen control tied to the "NewsBase" transition. createNewsControl
 * instantiates it and initialises it from the parent's MainBase, and openUI starts the
 * transition's fade-in. closeUI has removePrevUI handle closing before onCloseUI runs endCallback
 * and destroys this object. Every step keeps m_inAction set until its callback completes.
 */
using System.Collections;
using UnityEngine;

namespace Lambda{
	///<summary>
	///ニュース画面親
	///</summary>
	public class UINewsControl : UIControlBase {
		
		public static void createNewsControl(GameObject parent, System.Action<UIControlBase> createCallback){
			UIControlBase.create("Prefabs/UI/Control/UINewsControl", parent, (b) => {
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
				// The registered screen's close finishes first; then endCallback runs and this
				// control becomes idle.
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
			GameManager.getInstance.UI.setTransion ("NewsBase", (GameObject g) => {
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
			// A false result leaves endCallback uncalled by this method and clears the busy flag
			// at once.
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
