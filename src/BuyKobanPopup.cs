/*
 * Runs the koban shop popup. It fetches shop products from the server, sorts them into an infinite
 * scroll list, and switches between the item list and four purchase subpanels by mode. createPopup
 * stores the open callback and starts the fetch, while OnStartReadyCR wires the close button and
 * hands this popup to each subpanel. The canvas group is made non-interactable during fetches and
 * purchases, and is re-enabled when a list arrives or a purchase finishes. The header text showing
 * paid and free koban is refreshed after purchases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lambda.Net;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using IEnumerator = System.Collections.IEnumerator;

namespace Lambda
{
	public class BuyKobanPopup : BGManagedPopup
	{
		const string Prefab_path = "Prefabs/UI/Shop/BuyKobanPopup";

		/// <summary>
		/// Each value matches exactly one child panel shown by setActiveDialogMode.
		/// </summary>
		public enum BuyKobanPopupMode
		{
			ItemList = 0,
			KobanBuyConfirm,
			SelectAge,
			ConfirmAge,
			CantBuyBecauseAge,
		}

		[SerializeField] TextMeshProUGUI m_kobanDetailText = null;
		[SerializeField] CustomButton m_closeBtn = null;
		[SerializeField] GameObject m_noItemsMessageObj = null;
		[SerializeField] ItemControllerLimited _itemControllerLimited = null;
		[SerializeField] InfiniteScroll _infinityScroll = null;
		[SerializeField] CanvasGroup m_popupCanvasGroup = null;
		[SerializeField] private ShopItemIcon m_buyKobanIconPref = null;
		List<DataInfoBase> _scrollBuyKobanList = null;
		Action _onOpenCallback = null;
		
		[SerializeField] private GameObject m_itemList = null;
		[SerializeField] private BuyKobanConfirm m_buyKobanConfirm = null;
		[SerializeField] private SelectAge m_selectAge = null;
		[SerializeField] private ConfirmAge m_confirmAge = null;
		[SerializeField] private CantBuyBecauseAge m_cantBuyBecauseAge = null;
		
		private bool m_isUpdate = false;

		public static BuyKobanPopup createPopup(Transform parent, Action onOpenCallback = null)
		{
			var popup = CreatePopup<BuyKobanPopup>(Prefab_path, parent, 0, Vector3.zero, true, false);
			popup.setOnOpenCallback(onOpenCallback);
			popup.initialize();
			return popup;
		}
		
		public BuyKobanConfirm buyKobanConfirm => m_buyKobanConfirm;
		public SelectAge selectAge => m_selectAge;
		public ConfirmAge confirmAge => m_confirmAge;
		public CantBuyBecauseAge cantBuyBecauseAge => m_cantBuyBecauseAge;

		public void setActiveDialogMode(BuyKobanPopupMode mode)
		{
			// Exactly one of the five panels ends up active; a value outside the enum turns them
			// all off.
			m_itemList.SetActive(mode == BuyKobanPopupMode.ItemList);
			m_buyKobanConfirm.gameObject.SetActive(mode == BuyKobanPopupMode.KobanBuyConfirm);
			m_selectAge.gameObject.SetActive(mode == BuyKobanPopupMode.SelectAge);
			m_confirmAge.gameObject.SetActive(mode == BuyKobanPopupMode.ConfirmAge);
			m_cantBuyBecauseAge.gameObject.SetActive(mode == BuyKobanPopupMode.CantBuyBecauseAge);
		}
		
		public override IEnumerator OnStartReadyCR()
		{
			yield return base.OnStartReadyCR();

			// close
			m_closeBtn.onClick.AddListener(() =>
			{
				OnClose(null);
			});

			// Subpanels get this popup reference here, so their buttons work only after
			// OnStartReadyCR has run.
			m_buyKobanConfirm.initialize(this);
			m_selectAge.initialize(this);
			m_confirmAge.initialize(this);
			m_cantBuyBecauseAge.initialize(this);
		}
		
		protected override void OnShowFinished_Default()
		{
			base.OnShowFinished_Default();
			if (_onOpenCallback != null)
			{
				_onOpenCallback();
			}
		}
		
		void initialize()
		{
			setKobanDetailText();
			// Input stays blocked until OnSuccessGetShopProduct re-enables it; on a fetch error
			// the popup is closed instead.
			setPopupInteractable(false);
			StartCoroutine(GetShopProduct());
		}

		IEnumerator GetShopProduct()
		{
			yield return APICall.GetShopItem(OnGetShopProductFinished);
		}

		void OnGetShopProductFinished(APIResult result)
		{
			if (result.isError)
			{
				DialogUtility.ShowCommonDialog("小判商店", "取り扱いアイテムを取得できませんでした", "閉じる", (Action)(() =>
				{
					OnClose(null);
				}), DialogCommon.Style.Mini);
				return;
			}

			var message = (GetShopItemRcvMessage)result.ResultMessage;
			OnSuccessGetShopProduct(message);
		}

		private void OnSuccessGetShopProduct(GetShopItemRcvMessage message)
		{
			// Sorts by dispPriority descending, then by shopProductID ascending; priorities 10, 5,
			// 10 with IDs b, a, a come out as (10, a), (10, b), (5, a).
			var priorityOrderList = message.ShopProduct.Select(product => product.ToBuyKobanData())
				.OrderByDescending(product => product.dispPriority)
				.ThenBy(product => product.shopProductID)
				.ToList();

			_scrollBuyKobanList = new List<DataInfoBase>();
			priorityOrderList.ForEach(product => { _scrollBuyKobanList.Add(product); });
			var noItem = _scrollBuyKobanList.Count == 0;
			// An empty list shows the no-items message and hides the list panel.
			m_noItemsMessageObj.SetActive(noItem);
			m_itemList.SetActive(!noItem);
			_itemControllerLimited.setMax(_scrollBuyKobanList.Count);
			// Old columns are destroyed before the scroll is rebuilt with the new data.
			_infinityScroll.OnDestroyColumn();
			_infinityScroll.initialize(m_buyKobanIconPref, _scrollBuyKobanList, 1, initBuyKobanIcon);
			setPopupInteractable(true);
		}

		private void initBuyKobanIcon(UIBaseInfo icon)
		{
			var animalIcon = (ShopItemIcon) icon;
			// Gives each spawned icon this popup so that its buy button can reach the confirm
			// panel.
			animalIcon.setBuyKobanPopup(this);
		}
		
		void setOnOpenCallback(Action onOpenCallback)
		{
			_onOpenCallback = onOpenCallback;
		}
		
		public void updateItemList()
		{
			setPopupInteractable(false);
			_infinityScroll.OnDestroyColumn();
			StartCoroutine(GetShopProduct());
		}
		
		public void showUpdateItemListPopup()
		{
			// m_isUpdate is set here and not cleared in this class, so the update prompt shows at
			// most once per popup instance.
			if (m_isUpdate)
			{
				return;
			}

			m_isUpdate = true;
			DialogUtility.ShowCommmonMiniPopup(transform, "商店情報の更新をします", () =>
			{
				updateItemList();
			});
		}
		
		public void setKobanDetailText()
		{
			var userBaseInfo = GameManager.getInstance.user.userBaseInfo;
			m_kobanDetailText.text = $"有償小判:{userBaseInfo.chargedKoban}枚 / 無償小判:{userBaseInfo.freeKoban}枚";
		}

		public void setPopupInteractable(bool isActive)
		{
			m_popupCanvasGroup.interactable = isActive;
		}
	}
}
