/*
 * Base class for the screen controls. It maps each TYPE to a prefab path, loads and instantiates
 * the control prefab, and initialises it with a MainBase. createControl also registers the new
 * control as that MainBase's UIBase before handing it to the caller. The virtual openUI, closeUI
 * and closeAnyUI only set m_inAction. Subclasses call them first and clear the flag when their
 * asynchronous work completes, so inAction tells callers whether a transition is still running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda{
	///<summary>
	///各UIマウント用画面の親クラス
	///</summary>
	public class UIControlBase : MonoBehaviour{

		/// <summary>
		/// Every TYPE value has an entry, so the lookup in createControl cannot miss for a declared
		/// value.
		/// </summary>
		private static Dictionary<TYPE, string> m_dicUIPrefabPath = new Dictionary<TYPE, string>(){
			{TYPE.CHARACTER, "Prefabs/UI/Control/UIHeroControl"},
			{TYPE.SCENARIO, "Prefabs/UI/Control/UIScenarioControl"},
			{TYPE.BATTLE, "Prefabs/UI/Control/UIBattleControl"},
			{TYPE.BRIEFING, "Prefabs/UI/Control/UIBriefingControl"},
			{TYPE.BATTLERESULT, "Prefabs/UI/Control/UIBattleResultControl"},
			{TYPE.NEWS, "Prefabs/UI/Control/UINewsControl"},
			{TYPE.GIFT, "Prefabs/UI/Control/UIGiftControl"},
			{TYPE.SHOP, "Prefabs/UI/Control/UIShopControl"},
			{TYPE.BLACKSMITH, "Prefabs/UI/Control/UIBlackSmithControl"},
			{TYPE.FACILITY, "Prefabs/UI/Control/UIFacilityControl"},
			{TYPE.MENU, "Prefabs/UI/Control/UIMenuControl"},
			{TYPE.GACHA, "Prefabs/HUD/commonUi/UIGachaTop"},
		};

		public enum TYPE{
			CHARACTER,
			SCENARIO,
			BATTLE,
			BRIEFING,
			BATTLERESULT,
			NEWS,
			GIFT,
			SHOP,
			BLACKSMITH,
			FACILITY,
			MENU,
			GACHA
		}

		[SerializeField]
		private TYPE m_type;
		[SerializeField]
		protected bool m_isOpen;
		[SerializeField]
		protected bool m_isClose;
		/// <summary>
		/// Set by openUI, closeUI and closeAnyUI and cleared by the subclasses' completion
		/// callbacks; init leaves it untouched.
		/// </summary>
		[SerializeField]
		protected bool m_inAction;

		[SerializeField]
		protected MainBase m_mainBase;

		/// <summary>
		/// Assigned by UIHeroControl.openUI to the transition's root object; GetMainUIScript reads
		/// it.
		/// </summary>
		[SerializeField]
		protected GameObject m_uiInstance;
		public GameObject uiInstance{get{return m_uiInstance;}}

		/// <summary>
		/// Returns component T from the first entry of controllerOrManagerObj on uiInstance's
		/// UIController. A missing instance or controller, a null or empty array, or a null first
		/// entry all give null, as does GetComponent when T is absent.
		/// </summary>
		public T GetMainUIScript<T>() where T : MonoBehaviour{
			if (uiInstance != null) {
				var uiController = uiInstance.GetComponent<UIController> ();
				if (uiController == null || uiController.controllerOrManagerObj == null || uiController.controllerOrManagerObj.Length == 0) {
					return null;
				}
				if (uiController.controllerOrManagerObj [0] != null) {
					return uiController.controllerOrManagerObj [0].GetComponent<T> ();
				}
			}
			return null;
		}


		public virtual void init(TYPE t,MainBase mainBase){
			m_type = t;
			m_isOpen = false;
			m_isClose = false;
			m_mainBase = mainBase;
		}

		public virtual void closeAnyUI(GameObject main, System.Action endCallback = null){
			m_inAction = true;
		}


		public virtual void openUI(System.Action fadeinfunc = null){
			m_inAction = true;
		}


		///<summary>
		///UI終了処理
		///</summary>
		public virtual void closeUI(System.Action endCallback = null){
			m_inAction = true;
		}


		/// <summary>
		/// Loads, instantiates and parents the prefab, then passes its UIControlBase to
		/// createCallback without calling init or registering it on MainBase; the subclass
		/// factories call init inside their callbacks.
		/// </summary>
		public static void create(string path, GameObject parent, System.Action<UIControlBase> createCallback){

			GameObject go = (GameObject)LoadManager.load(path);
			GameObject instance = UnityEngine.GameObject.Instantiate(go);
			instance.transform.SetParent (parent.transform, false);
			instance.name = go.name;
			UIControlBase baseClass = instance.GetComponent<UIControlBase>();
			createCallback (baseClass);

		}
		/// <summary>
		/// Without a mainBase object, the control uses parent's MainBase and is parented under
		/// parent. With one, that object's MainBase is used and the instance is left unparented,
		/// because setParent is passed as false.
		/// </summary>
		public static void createControl(TYPE type, GameObject parent, System.Action<UIControlBase> createCallback, GameObject mainBase = null){
			if (mainBase == null) {
				var mainBaseClass = parent.GetComponent<MainBase> ();
				createControl (type, parent, createCallback, mainBaseClass);
			} else {
				var mainBaseClass = mainBase.GetComponent<MainBase> ();
				createControl (type, parent, createCallback, mainBaseClass, false);
			}
		}
			
		public static void createControl(TYPE type, GameObject parent, System.Action<UIControlBase> createCallback, MainBase mainBase, bool setParent = true){

			string path = m_dicUIPrefabPath [type];
			GameObject go = (GameObject)LoadManager.load(path);
			GameObject instance = UnityEngine.GameObject.Instantiate(go);
			if (setParent) {
				instance.transform.SetParent (parent.transform, false);
			}
			instance.name = go.name;
			UIControlBase baseClass = instance.GetComponent<UIControlBase> ();
			baseClass.init (type, mainBase);
			// Registers the new control as the MainBase's current UIBase, which the subclasses'
			// closeAnyUI later closes. createCallback is called without a null check, so it must
			// be supplied.
			mainBase.UIBase = baseClass;
			createCallback (baseClass);
		}


		/// <summary>
		/// Returns false for a null control; otherwise the answer comes from the class tested in
		/// the case for type, not from the control's stored m_type.
		/// </summary>
		public static bool isSameTypeUI(TYPE type, UIControlBase controlBase){
			if (controlBase == null) {
				return false;
			}
			switch (type) {
			case TYPE.CHARACTER:
				return (controlBase is UICharacterControl);
			case TYPE.SCENARIO:
				return (controlBase is UIScenarioControl);
			case TYPE.BATTLE:
				return (controlBase is UIBattleControl);
			case TYPE.BRIEFING:
				return (controlBase is UIBriefingControl);
			case TYPE.BATTLERESULT:
				return (controlBase is UIBattleResultControl);
			case TYPE.NEWS:
				return (controlBase is UINewsControl);
			case TYPE.GIFT:
				return (controlBase is UIGiftControl);
			case TYPE.SHOP:
				return (controlBase is UIShopControl);
			case TYPE.BLACKSMITH:
				return (controlBase is UIBlackSmithControl);
			case TYPE.FACILITY:
				return (controlBase is UIFacilityControl);
			case TYPE.MENU:
				return (controlBase is UIMenuControl);
			case TYPE.GACHA:
				return (controlBase is UIGachaTopController);
			}
			return false;
		}


		///<summary>
		///UI破棄
		///</summary>
		public void destory(){
			UnityEngine.GameObject.Destroy (gameObject);
		}


		public TYPE type{
			set{ m_type = value; }
			get{ return m_type; }
		}

		public bool isOpen{
			set{ m_isOpen = value; }
			get{ return m_isOpen; }
		}

		public bool isClose{
			set{ m_isClose = value; }
			get{ return m_isClose; }
		}

		public bool inAction{
			set{ m_inAction = value; }
			get{ return m_inAction; }
		}
	}
}
