/*
 * Holds the Inspector references for one item-list tab of the belongings menu and exposes them
 * through plain get/set properties with no logic. UIMenuBelongingItemController fills the
 * selected-item fields when an icon is clicked and clears them on initialize. It drives the list
 * through infiniteScroll and itemControllerLimited.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
	/// <summary>
	/// 所持品メニューのView
	/// </summary>
	public class UIMenuBelongingItemView : MonoBehaviour
	{
		#region SerializeField

		[Header ("SetObj")]
		[Header ("Btn Obj")]
		[SerializeField]private CustomButton _equipmentBtn;
		[SerializeField]private CustomButton _localSpecialityBtn;
		[SerializeField]private CustomButton _materialBtn;
		[SerializeField]private CustomButton _belongingItemBtn;
		/// <summary>
		/// Hidden by UIMenuBelongingItemController.initialize.
		/// </summary>
		[SerializeField]private CustomButton _infoBtn;

		/// <summary>
		/// Disabled while no item is selected. On selection it is enabled and given the clicked
		/// icon's sprite and material.
		/// </summary>
		[SerializeField]private Image _selectedItemIcon;
		[SerializeField]private TextMeshProUGUI _selectedItemNameText;
		[SerializeField]private TextMeshProUGUI _selectedItemFlavorText;
		[SerializeField]private TextMeshProUGUI _selectedItemStatusText;

		[Header ("Scroll Obj")]
		[SerializeField] private InfiniteScroll _infiniteScroll;
		/// <summary>
		/// Receives the row count computed in scrollInit through setMax.
		/// </summary>
		[SerializeField] private ItemControllerLimited _itemControllerLimited;

		#endregion

		#region property

		public CustomButton equipmentBtn
		{
			get
			{
				return _equipmentBtn;
			}
			set
			{
				_equipmentBtn = value;
			}
		}

		public CustomButton localSpecialityBtn
		{
			get
			{
				return _localSpecialityBtn;
			}
			set
			{
				_localSpecialityBtn = value;
			}
		}

		public CustomButton materialBtn
		{
			get
			{
				return _materialBtn;
			}
			set
			{
				_materialBtn = value;
			}
		}

		public CustomButton belongingItemBtn
		{
			get
			{
				return _belongingItemBtn;
			}
			set
			{
				_belongingItemBtn = value;
			}
		}

		public CustomButton infoBtn
		{
			get
			{
				return _infoBtn;
			}
			set
			{
				_infoBtn = value;
			}
		}

		public Image selectedItemIcon
		{
			get
			{
				return _selectedItemIcon;
			}
			set
			{
				_selectedItemIcon = value;
			}
		}

		public TextMeshProUGUI selectedItemNameText
		{
			get
			{
				return _selectedItemNameText;
			}
			set
			{
				_selectedItemNameText = value;
			}
		}

		public TextMeshProUGUI selectedItemFlavorText
		{
			get
			{
				return _selectedItemFlavorText;
			}
			set
			{
				_selectedItemFlavorText = value;
			}
		}

		public TextMeshProUGUI selectedItemStatusText
		{
			get
			{
				return _selectedItemStatusText;
			}
			set
			{
				_selectedItemStatusText = value;
			}
		}

		public InfiniteScroll infiniteScroll
		{
			get
			{
				return _infiniteScroll;
			}
			set
			{
				_infiniteScroll = value;
			}
		}

		public ItemControllerLimited itemControllerLimited
		{
			get
			{
				return _itemControllerLimited;
			}
			set
			{
				_itemControllerLimited = value;
			}
		}

		#endregion
	}
}
