/*
 * Dialog for choosing how many of one item to use, from 0 up to the smaller of the owned count and
 * 99. The max, reset, plus and minus buttons and the slider all change _itemValue, and
 * previewUpdate copies that value to the text and the slider. Closing passes the chosen value to
 * the callback given to initialize. A bonus mark shows when the item's area matches the
 * character's area.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	public class SpecialityValueSelectDialog : BGManagedPopup
	{
		[Header("Set Obj")]
		[SerializeField] private Image _itemImage;
		[SerializeField] private TextMeshProUGUI _itemName;
		[SerializeField] private TextMeshProUGUI _selectItemValue;
		[SerializeField] private TextMeshProUGUI _itemRemaining;
		[SerializeField] private Slider _itemValueGauge;
		[SerializeField] private GameObject _bonusMark;

		//ボタンはCustomButton
		[SerializeField] private CustomButton _maxButton;
		[SerializeField] private CustomButton _resetButton;
		[SerializeField] private CustomButton _closeButton;
		[SerializeField] private CustomButton _plusButton;
		[SerializeField] private CustomButton _minusButton;

		/// <summary>
		/// Upper limit for the choice; 99 until initialize lowers it to the owned count.
		/// </summary>
		private int _maxValue = 99;
		private int _itemValue;

        public const string Prefab_Path_SpecialityValueSelectDialog = "Prefabs/UI/Hero/SpecialityValueSelectDialog";
		
        public static SpecialityValueSelectDialog create (
            Transform popupParent,
			Vector3 localPos,
			int siblingIndex = 0,
			bool autoSetSiblingIndex = true,
			bool setParentLayer = false
        )
		{
			var Obj = CreatePopup<SpecialityValueSelectDialog>(Prefab_Path_SpecialityValueSelectDialog, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
			Obj.isAutoDestroy = true;
			Obj.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

			return Obj;

		}

		void Awake()
		{
			_maxButton.onClick.AddListener(() =>
			{
				_itemValue = _maxValue;
				previewUpdate();
			});

			_resetButton.onClick.AddListener(() =>
			{
				_itemValue = 0;
				previewUpdate();
			});

			_closeButton.onClick.AddListener(() =>
			{
				callBack?.Invoke(_itemValue);
				OnClose(gameObject);
			});

			_plusButton.onClick.AddListener(() =>
			{
                onClickPlusButton();
				previewUpdate();
			});

			_minusButton.onClick.AddListener(() =>
			{
                onClickMinusButton();
				previewUpdate();
			});

			// The float is cut to an int; writing it back in previewUpdate snaps a drag, e.g. 3.7
			// becomes 3.
			_itemValueGauge.onValueChanged.AddListener((float value) =>
			{
				_itemValue = (int)value;
				previewUpdate();
			});
		}

        private System.Action<int> callBack = null;

		public void initialize(ItemInfo itemInfo, string characterID,System.Action<int> callBack)
		{
			this.callBack = callBack;


			// Caps against the current _maxValue: on the first call, owning 150 gives 99 and
			// owning 12 gives 12.
			_maxValue = itemInfo.num > _maxValue ? _maxValue : itemInfo.num;
			// The slider's range follows the same cap, so it cannot go past what the buttons
			// allow.
			_itemValueGauge.maxValue = _maxValue;


			var resource = UIResourceStorage.getInstance();
			var items = GameManager.getInstance.master.dicItemInfo;




			var i = resource.getImageWithLoad(itemInfo.itemId, UIResourceStorage.ImageResourceCategory.ItemIcon, () =>
			{
				if (_itemImage == null)
				{
					return;
				}
				var j = resource.getImage(itemInfo.itemId, UIResourceStorage.ImageResourceCategory.ItemIcon);
				if (j != null)
				{
					_itemImage.sprite = j.sprite;
					_itemImage.material = j.material;
				}
			});
			if (i != null)
			{
				_itemImage.sprite = i.sprite;
				_itemImage.material = i.material;
			}

			_itemName.text = items[itemInfo.itemId.ToString()].ItemName;
			_itemRemaining.text = itemInfo.num + "個所有";


			MasterCharacterInfo chara = GameManager.getInstance.master.dicCharacterInfo[characterID];
			MasterItemInfo item = GameManager.getInstance.master.dicItemInfo[itemInfo.itemId];

			// The item's Value2 is parsed as an area, with AREAID.OTHER passed as the default, and
			// compared with the character's area.
			_bonusMark.SetActive(chara.area == Util.TryParseToEnum(item.Value2, AREAID.OTHER));

			// Shows the starting value, 0 on a fresh dialog, before the user touches anything.
			previewUpdate();
			

		}

		private void previewUpdate()
		{
			_selectItemValue.text = _itemValue.ToString();
			_itemValueGauge.value = _itemValue;
		}

		private void onClickPlusButton()
		{
			// Stops at the cap, so repeated taps at 12 of 12 leave the value at 12.
			if (_itemValue < _maxValue)
			{
				_itemValue += 1;
			}
			else
			{
				return;
			}
		}

		private void onClickMinusButton()
		{
			// Stops at 0; the value never goes negative.
			if (_itemValue > 0)
			{
				_itemValue -= 1;
			}
		}


	}

}
