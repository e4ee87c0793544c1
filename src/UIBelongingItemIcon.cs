/*
 * Shows one owned item as a cell in the belongings scroll list, with an icon image, a count and a
 * selection marker. The list controller hands the cell its handlers through the base class, and
 * setItemIcon, refreshIcon and onClickItemIcon only forward to those handlers, so how the cell
 * looks depends on the handler that is registered. setIconInfo fills the cell directly instead,
 * and setSelectedObj compares item ids to show or hide the marker.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
    public class UIBelongingItemIcon : UIBaseInfo
	{
		#region SerializeField

		[Header ("SetObj")]
		[SerializeField] private Image _itemIcon;
		[SerializeField] private GameObject _selectedObj;
		[SerializeField] private TextMeshProUGUI _itemAmountText;
		[SerializeField] private CustomButton _button;

		#endregion

		private DataInfoBase _itemData;

		#region property

		public Image itemicon
		{
			get
			{
				return _itemIcon;
			}
			set
			{
				_itemIcon = value;
			}
		}

		public GameObject selectedObj
		{
			get
			{
				return _selectedObj;
			}
			set
			{
				_selectedObj = value;
			}
		}

		public TextMeshProUGUI itemAmountText
		{
			get
			{
				return _itemAmountText;
			}
			set
			{
				_itemAmountText = value;
			}
		}

		public CustomButton button
		{
			get
			{
				return _button;
			}
			set
			{
				_button = value;
			}
		}

		public DataInfoBase itemData
		{
			get
			{
				return _itemData;
			}
			set
			{
				_itemData = value;
			}
		}

		#endregion


		public override void initialize ()
		{
			if (initializeAction != null)
			{
				initializeAction.Invoke (this);

				// Setup runs only when an initialize action exists. In that case the marker starts
				// hidden and a button click is routed to onClickItemIcon.
				_selectedObj.SetActive (false);
				_button.onClick.AddListener (() => onClickItemIcon ());
			}
		}

		public override void refreshIcon ()
		{
			_stateChangeAction?.Invoke (this);
		}

		public override void setItemIcon (DataInfoBase itemData)
		{
			_initIconAction (this, itemData);
		}

		public void setSelectedObj (BelongingItemData selectedData)
		{
			// _itemData must already hold a BelongingItemData. Example: if this cell holds item id
			// 5, selecting id 5 shows the marker and selecting id 7 hides it.
			BelongingItemData itemTarget = (BelongingItemData)this._itemData;
			
			this._selectedObj.SetActive( itemTarget.itemId == selectedData.itemId);
		}

		public void setIconInfo (DataInfoBase itemData)
		{
			this._itemData = itemData;

			#region itemIcon
			BelongingItemData materialData = (BelongingItemData)itemData;

			// Resourcesの中の画像をDefaultに設定しているので、一回Defaultになるタイミングがあるので実装
			var imageContainer = UIResourceStorage.getInstance ().getImageWithLoad (materialData.itemId, UIResourceStorage.ImageResourceCategory.ItemIcon,
			() =>
			{
				// The image may arrive after this cell has been given another item, so the
				// callback applies it only if the cell's current item id still matches the id
				// captured here.
				BelongingItemData itemDataCheck = (BelongingItemData)this._itemData;
				if(this._itemIcon != null && materialData.itemId == itemDataCheck.itemId)
				{
					var infoRefresh = UIResourceStorage.getInstance ().getImage (materialData.itemId, UIResourceStorage.ImageResourceCategory.ItemIcon);
					if(infoRefresh != null)
					{
						this._itemIcon.sprite = infoRefresh.sprite;
						this._itemIcon.material = infoRefresh.material;
					}
				}
			});

			// When no image comes back right away, the sprite and material stay as they were until
			// the callback applies them.
			if(imageContainer != null)
			{
				this._itemIcon.sprite = imageContainer.sprite;
				this._itemIcon.material = imageContainer.material;
			}

			#endregion

			this._itemAmountText.text = materialData.num.ToString();
		}

		public void setClickAction (bool isActive)
		{
			setUpdateAction (isActive);
		}

		public void setUpdateAction (bool isActive=false)
		{
			_selectedObj.SetActive (isActive);
		}

		/// <summary>
		/// アイコンがクリックされた時の処理
		/// </summary>
		public void onClickItemIcon ()
		{
			callBack?.Invoke(this);
		}
	}
}
