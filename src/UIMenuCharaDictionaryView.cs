/*
 * Holds the dictionary screen's widget references, assigned in the inspector, and exposes them as
 * properties that the controller reads and drives; it contains no logic of its own.
 */
using UnityEngine;

namespace Lambda
{
	public class UIMenuCharaDictionaryView : MonoBehaviour
	{
		/// <summary>
		/// Cut-in of the selected character, hidden until the first selection.
		/// </summary>
		[SerializeField, Header("[Set Obj]")] private UnityEngine.UI.Image _selectingCharaCutIn = null;

		/// <summary>
		/// Mask and text shown together for unknown or soul-only selections.
		/// </summary>
		[SerializeField] private GameObject _yetMask = null;
		[SerializeField] private GameObject _yetText = null;

		/// <summary>
		/// Read-only property, since the controller only calls setUnknown or setCharacterInfo on
		/// it.
		/// </summary>
		[SerializeField] private UIHeroInfomationsViewer _selectingCharaInfomations = null;
		/// <summary>
		/// The property name differs from this field's spelling; renaming the field would drop its
		/// inspector assignment, because Unity serializes by field name.
		/// </summary>
		[SerializeField] private TMPro.TextMeshProUGUI _seletingCharaNameText = null;

		[SerializeField, Header("[奥義]")] private CustomButton _infoBtn = null;
		[SerializeField] private TMPro.TextMeshProUGUI _infoBtnText = null;

		/// <summary>
		/// Grid scroll and the row limiter that the controller sets to the computed row count.
		/// </summary>
		[SerializeField, Header("[Scroll]")] private InfiniteScroll _infiniteScroll = null;
		[SerializeField] private ItemControllerLimited _itemControllerLimited = null;

		[SerializeField, Header("[Sort Obj]")] private CustomButton _sortPopUpBtn = null;
		[SerializeField] private TMPro.TextMeshProUGUI _sortText = null;
		[SerializeField] private UnityEngine.UI.Toggle _orderToggle = null;
		/// <summary>
		/// Shown only while the order is descending, in step with orderText.
		/// </summary>
		[SerializeField] private GameObject _descObj = null;
		[SerializeField] private TMPro.TextMeshProUGUI _orderText = null;

		public UnityEngine.UI.Image selectingCharaCutIn
		{
			get
			{
				return _selectingCharaCutIn;
			}
			set
			{
				_selectingCharaCutIn = value;
			}
		}

		public GameObject yetMask
		{
			get
			{
				return _yetMask;
			}
			set
			{
				_yetMask = value;
			}
		}

		public GameObject yetText
		{
			get
			{
				return _yetText;
			}
			set
			{
				_yetText = value;
			}
		}

		public UIHeroInfomationsViewer selectingCharaInfomations
		{
			get
			{
				return _selectingCharaInfomations;
			}
		}

		public TMPro.TextMeshProUGUI selectingCharaNameText
		{
			get
			{
				return _seletingCharaNameText;
			}
			set
			{
				_seletingCharaNameText = value;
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

		public TMPro.TextMeshProUGUI infoBtnText
		{
			get
			{
				return _infoBtnText;
			}
			set
			{
				_infoBtnText = value;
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

		public CustomButton sortPopUpBtn
		{
			get
			{
				return _sortPopUpBtn;
			}
			set
			{
				_sortPopUpBtn = value;
			}
		}

		public TMPro.TextMeshProUGUI sortText
		{
			get
			{
				return _sortText;
			}
			set
			{
				_sortText = value;
			}
		}

		public UnityEngine.UI.Toggle orderToggle
		{
			get
			{
				return _orderToggle;
			}
			set
			{
				_orderToggle = value;
			}
		}

		public GameObject descObj
		{
			get
			{
				return _descObj;
			}
			set
			{
				_descObj = value;
			}
		}

		public TMPro.TextMeshProUGUI orderText
		{
			get
			{
				return _orderText;
			}
			set
			{
				_orderText = value;
			}
		}
	}
}
