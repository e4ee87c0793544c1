/*
 * Builds one tab of the belongings menu. It filters the user's items to one category, keeps only
 * those with a positive count, and shows them in a four-per-row infinite scroll with a detail
 * panel for the selected item. initialize must run first: it resets the panel and calls
 * scrollInit, which hands each created icon to setItemIconInit. That method wires three handlers:
 * itemIconSet fills a cell when it is given data, onUpdate sets the selection marker, and
 * setOnClickItemIcon records the clicked item in _selectedData and fills the panel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	public class UIMenuBelongingItemController : MonoBehaviour
	{
		#region enum
		public enum MenuBelongingCategory
		{
			Speciality,
			Material,
			Other
		};
		#endregion

		/// <summary>
		/// Holds the same items as _itemList, upcast because the scroll takes DataInfoBase entries.
		/// </summary>
		private List<DataInfoBase> _belongingItemBaseList = new List<DataInfoBase> ();
		[Header ("SetObj")]
		[SerializeField] private List<BelongingItemData> _itemList;
		[SerializeField] private UIMenuBelongingItemView _belongingItemView;
		/// <summary>
		/// Icons per row. It is used both as the scroll's column count and to work out the row
		/// count in scrollInit.
		/// </summary>
		private const int ROWCOUNT = 4;

		//アイコンをクリックすると代入
		private BelongingItemData _selectedData = null;

		#region property

		public UIMenuBelongingItemView belongingItemView
		{
			get
			{
				return _belongingItemView;
			}
		}

		#endregion

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="menuBelongingCategory">Menu belonging category.</param>
		public void initialize (MenuBelongingCategory menuBelongingCategory)
		{
			if (_itemList == null)
			{
				_itemList = new List<BelongingItemData> ();
			}
			_itemList.Clear ();

			// A category value not listed in the switch falls to default and leaves every item
			// unfiltered.
			var itemInfos = GameManager.getInstance.user.userItemInfo.itemList;
			switch (menuBelongingCategory) {
			case MenuBelongingCategory.Speciality:
				itemInfos = itemInfos.Where (x => x.itemCategory == ITEMCATEGORY.SPECIALITY).ToList ();
				break;
			case MenuBelongingCategory.Material:
				itemInfos = itemInfos.Where (x => x.itemCategory == ITEMCATEGORY.SPIRIT_IRON || x.itemCategory == ITEMCATEGORY.SPIRIT_YARN || x.itemCategory == ITEMCATEGORY.SPIRIT_GEM
				|| x.itemCategory == ITEMCATEGORY.AMULET).ToList ();
				break;
			case MenuBelongingCategory.Other:
				itemInfos = itemInfos.Where (x => x.itemCategory == ITEMCATEGORY.GACHA_TICKET || x.itemCategory == ITEMCATEGORY.STAMINA_HEAL).ToList ();
				break;
			default:
				break;
			}

			if (itemInfos != null)
			{
				foreach (var item in itemInfos)
				{
					// Items with a zero or negative count are left out of the list.
					if (item.num <= 0)
					{
						continue;
					}

					_itemList.Add (BelongingItemData.ConvertItemInfo2BelongingItemData (item));
				}
			}

			resetSelectingItemInfo ();

			_belongingItemView.infoBtn.gameObject.SetActive (false);
			scrollInit ();
		}

		/// <summary>
		/// スクロール初期化
		/// </summary>
		private void scrollInit ()
		{
			_belongingItemBaseList.Clear ();
			for (int i = 0; i < _itemList.Count; i++)
			{
				_belongingItemBaseList.Add (_itemList [i]);
			}

			// The row count is the item count divided by four, rounded up, with a minimum of one.
			// Example: 9 items give 9/4 = 2 with remainder 1, so 3 rows. 0 or 3 items give 1 row,
			// and 8 items give exactly 2.
			int height = _itemList.Count / ROWCOUNT;

			//１個でも小数点切り捨てなので、最低でも１の処理を行う
			if (height == 0)
			{
				height = 1;
			}
			else if (_itemList.Count % ROWCOUNT > 0)
			{
				height++;
			}
			_belongingItemView.itemControllerLimited.setMax (height);

			string path = "Prefabs/UI/Menu/UIBelongingItemIcon";
			GameObject loadObj = (GameObject)LoadManager.load(path);

			// The loaded prefab's UIBaseInfo serves as the cell template. The scroll passes the
			// icons it creates to the callback, which wires each one through setItemIconInit.
			_belongingItemView.infiniteScroll.initialize (loadObj.GetComponent<UIBaseInfo> (), _belongingItemBaseList, ROWCOUNT,
			(icon) =>
			{
            	setItemIconInit (icon);
        	});
		}

		/// <summary>
		/// アイコン初期化
		/// </summary>
		/// <param name="icon">Icon.</param>
		private void setItemIconInit (UIBaseInfo icon)
		{
			var itemIcon = (UIBelongingItemIcon)icon;
			icon.setOnClick (setOnClickItemIcon);
			icon.setInitIconAction (itemIconSet);
			icon.setStateChangeAction (onUpdate);

            itemIcon.button.onClick.AddListener(() => itemIcon.onClickItemIcon());
		}

		/// <summary>
		/// アイコンがクリックされた時の処理
		/// </summary>
		/// <param name="icon">Icon.</param>
		private void setOnClickItemIcon (UIBaseInfo icon)
		{
			var itemIcon = (UIBelongingItemIcon)icon;
			BelongingItemData itemData = (BelongingItemData)itemIcon.itemData;
			// The selection is stored first so that later onUpdate calls mark the newly clicked
			// item.
			_selectedData = itemData;

			_belongingItemView.infiniteScroll.UpdateColumn ();
			_belongingItemView.selectedItemIcon.enabled = true;
			// The panel reuses the clicked cell's current sprite and material rather than loading
			// the image again.
			_belongingItemView.selectedItemIcon.sprite = itemIcon.itemicon.sprite;
			_belongingItemView.selectedItemIcon.material = itemIcon.itemicon.material;

			MasterItemInfo masterItemInfo = GameManager.getInstance.master.GetItemInfo ( itemData.itemId );
			// With no master entry for the id, the name and description are blanked.
			if ( masterItemInfo != null )
			{
				_belongingItemView.selectedItemNameText.text = masterItemInfo.ItemNamePrintable;
				_belongingItemView.selectedItemFlavorText.text = masterItemInfo.ItemDescription;
			}
			else
			{
				_belongingItemView.selectedItemNameText.text = string.Empty;
				_belongingItemView.selectedItemFlavorText.text = string.Empty;
			}
		}

		/// <summary>
		/// スクロールに使う処理
		/// </summary>
		/// <param name="icon">Icon.</param>
		/// <param name="data">Data.</param>
		private void itemIconSet (UIBaseInfo icon, DataInfoBase data)
		{
			var itemIcon = (UIBelongingItemIcon)icon;
			itemIcon.itemData = data;
			BelongingItemData itemData = (BelongingItemData)itemIcon.itemData;

			var imageContainer = UIResourceStorage.getInstance ().getImageWithLoad (itemData.itemId, UIResourceStorage.ImageResourceCategory.ItemIcon,
			() =>
			{
				// This compares references with the data given now. If the cell has since been
				// reassigned to other data, the late image is dropped.
				if(itemIcon != null && itemIcon.itemData == data)
				{
					var infoRefresh = UIResourceStorage.getInstance ().getImage (itemData.itemId, UIResourceStorage.ImageResourceCategory.ItemIcon);
					if(infoRefresh != null)
					{
						itemIcon.itemicon.sprite = infoRefresh.sprite;
						itemIcon.itemicon.material = infoRefresh.material;
					}
				}
			});

			if(imageContainer != null)
			{
				itemIcon.itemicon.sprite = imageContainer.sprite;
				itemIcon.itemicon.material = imageContainer.material;
			}

			itemIcon.itemAmountText.text = itemData.num.ToString();

			// これ単品だとスクロールのためにアイコンが場所によってつかまれているから起動してくれない
			itemIcon.refreshIcon ();
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		/// <param name="icon">Icon.</param>
		private void onUpdate (UIBaseInfo icon)
		{
			var itemIcon = (UIBelongingItemIcon)icon;
			BelongingItemData itemData = (BelongingItemData)itemIcon.itemData;

			// With nothing selected yet, the marker is left untouched.
			if (_selectedData != null)
			{
				itemIcon.setSelectedObj (_selectedData);
			}
		}

		/// <summary>
		/// ステータスのリセット
		/// </summary>
		private void resetSelectingItemInfo ()
		{
			// Clears the detail panel. This includes the status text, which nothing in this class
			// sets.
			_belongingItemView.selectedItemIcon.enabled = false;
			_belongingItemView.selectedItemNameText.text = string.Empty;
			_belongingItemView.selectedItemFlavorText.text = string.Empty;
			_belongingItemView.selectedItemStatusText.text = string.Empty;
		}
	}
}
