/*
 * Creates and drives a screen control tied to the "GachaTopBase" transition. createGachaTopControl
 * loads the UIGachaTopControl prefab and initialises it with the parent's MainBase, and openUI
 * starts the transition's fade-in. closeUI hands closing to removePrevUI, and onCloseUI then runs
 * endCallback and destroys this object. m_inAction is set during each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda{
	public class UIGachaTopControl : UIControlBase {
		
		public static void createGachaTopControl(GameObject parent, System.Action<UIControlBase> createCallback){
			// Unlike createControl, this path does not register the control as MainBase.UIBase.
			UIControlBase.create("Prefabs/UI/Control/UIGachaTopControl", parent, (b) => {
				MainBase mainBase = parent.GetComponent<MainBase>();
				b.init(TYPE.CHARACTER, mainBase);
				if (createCallback != null) {
					createCallback(b);
				}
			});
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
				return;
			}
			if(endCallback != null){
				endCallback();
			}
			m_inAction = false;
		}

		public override void openUI(System.Action fadeinfunc = null){
			
			base.openUI ();
			LayerSet parent = m_mainBase.myPageLayerSet;
			GameManager.getInstance.UI.setTransion ("GachaTopBase", (GameObject g) => {
				g.GetComponent<UIController>().startFadein();
				m_inAction = false;
				return;
			}, null ,parent);
		}
			

		///<summary>
		///UI破棄
		///</summary>
		public override void closeUI(System.Action endCallback = null){

			base.closeUI(endCallback);
			bool result = GameManager.getInstance.UI.removePrevUI(() => {
				StartCoroutine (onCloseUI (endCallback));
			});
			// If the UI manager reports false, the busy flag is cleared immediately.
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
			// endCallback has already run; destroying the GameObject also ends this coroutine.
			destory ();
			yield return null;
		}
	}
}
