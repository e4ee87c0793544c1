/*
 * Runs the belongings menu, which has one equipment tab and three item-list tabs, with exactly one
 * active at a time. createInstance loads and places the prefab, and Unity's Start then calls
 * initialize. initialize wires the tab buttons, initializes each tab's controller with its
 * category and opens the equipment tab. Every tab button sets _nowTabType and calls tabChange,
 * which activates the matching controller's GameObject and deactivates the other three.
 */
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 所持品のController
	/// </summary>
	public class UIMenuBelongingsController : MonoBehaviour
	{
		#region enum

		/// <summary>
		/// Each value corresponds to one of the four controllers in UIMenuBelongingsView, and
		/// tabChange tests each one.
		/// </summary>
		private enum tabType
		{
			equip		= 0,
			localSpeciality = 1,
			material	= 2,
			belongingItem	= 3
		}

		#endregion
		
		#region SerializeField

		[Header ("SetObj")]
		[SerializeField]private UIMenuBelongingsView _belongingsView;

		#endregion

		/// <summary>
		/// The only tab state. It is written just before every tabChange call.
		/// </summary>
		private tabType _nowTabType;

		private void Start()
		{
			initialize();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void initialize()
		{
			// ButtonInit adds listeners and removes none, so each call of initialize adds one more
			// listener to every tab button.
			ButtonInit();

			//装備品
			_belongingsView.equipmentController.initialize();

			//地味スキー
			_belongingsView.localSpecialityController.initialize(UIMenuBelongingItemController.MenuBelongingCategory.Speciality);

			//素材
			_belongingsView.materialController.initialize(UIMenuBelongingItemController.MenuBelongingCategory.Material);

			//その他
			_belongingsView.belongingItemController.initialize(UIMenuBelongingItemController.MenuBelongingCategory.Other);

			// The equipment tab is opened only after all four controllers are set up, so the
			// hidden tabs already hold their lists.
			_nowTabType = tabType.equip;
			tabChange();
		}

		

		/// <summary>
		/// ボタン初期化
		/// </summary>
		private void ButtonInit()
		{
			//装備ダヨ
			this._belongingsView.equipmentController.equipmentView.equipmentBtn.onClick.AddListener(
			() =>
			{
				// Each of the four views has the same four buttons, and pressing any of them
				// selects the same tab. The sixteen handlers differ only in which view they belong
				// to and which tab value they set.
				_nowTabType = tabType.equip;
				tabChange();
			});
			this._belongingsView.equipmentController.equipmentView.localSpecialityBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.localSpeciality;
				tabChange();
			});
			this._belongingsView.equipmentController.equipmentView.materialBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.material;
				tabChange();
			});
			this._belongingsView.equipmentController.equipmentView.belongingItemBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.belongingItem;
				tabChange();
			});

			//地味スキーダヨ
			this._belongingsView.localSpecialityController.belongingItemView.equipmentBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.equip;
				tabChange();
			});
			this._belongingsView.localSpecialityController.belongingItemView.localSpecialityBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.localSpeciality;
				tabChange();
			});
			this._belongingsView.localSpecialityController.belongingItemView.materialBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.material;
				tabChange();
			});
			this._belongingsView.localSpecialityController.belongingItemView.belongingItemBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.belongingItem;
				tabChange();
			});

			//素材ダヨ
			this._belongingsView.materialController.belongingItemView.equipmentBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.equip;
				tabChange();
			});
			this._belongingsView.materialController.belongingItemView.localSpecialityBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.localSpeciality;
				tabChange();
			});
			this._belongingsView.materialController.belongingItemView.materialBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.material;
				tabChange();
			});
			this._belongingsView.materialController.belongingItemView.belongingItemBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.belongingItem;
				tabChange();
			});

			//その他ダヨ
			this._belongingsView.belongingItemController.belongingItemView.equipmentBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.equip;
				tabChange();
			});
			this._belongingsView.belongingItemController.belongingItemView.localSpecialityBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.localSpeciality;
				tabChange();
			});
			this._belongingsView.belongingItemController.belongingItemView.materialBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.material;
				tabChange();
			});
			this._belongingsView.belongingItemController.belongingItemView.belongingItemBtn.onClick.AddListener(
			() =>
			{
				_nowTabType = tabType.belongingItem;
				tabChange();
			});
		}

		/// <summary>
		/// タブの切り替え
		/// </summary>
		private void tabChange()
		{
			// Exactly one of the four conditions is true for any tab value, so one controller is
			// shown and the others are hidden. A deactivated controller keeps the list it already
			// built.
			this._belongingsView.equipmentController.gameObject.SetActive(_nowTabType == tabType.equip);
			this._belongingsView.localSpecialityController.gameObject.SetActive(_nowTabType == tabType.localSpeciality);
			this._belongingsView.materialController.gameObject.SetActive(_nowTabType == tabType.material);
			this._belongingsView.belongingItemController.gameObject.SetActive(_nowTabType == tabType.belongingItem);
		}

		/// <summary>
		/// 生成処理
		/// </summary>
		/// <returns>The instance.</returns>
		/// <param name="parent">Parent.</param>
		public static UIMenuBelongingsController createInstance(GameObject parent)
		{
			var path = "Prefabs/UI/Menu/UIMenuBelongings";
			var loadPrefub = (GameObject)LoadManager.load(path);

			var loadObj = GameObject.Instantiate(loadPrefub);
			// Passing false keeps the prefab's local transform under the new parent instead of
			// preserving its world position. The local position is then set to zero.
			loadObj.transform.SetParent(parent.transform, false);
    		loadObj.transform.localPosition = Vector3.zero;

    		// GetComponent returns null if the prefab root lacks this component, and the caller
    		// then receives that null.
    		var controller = loadObj.GetComponent<UIMenuBelongingsController> ();
			return controller;
		}

		private void Update()
		{
		}

		private void OnDestroy()
		{
			Debug.Log("OnDestroy");
		}
	}
}
