/*
 * Shows one selected koban product as a preview icon and drives its purchase. The confirm button
 * checks the sale window and stock first, then whether an age is selected, then the billing amount
 * limit, and sends the user to the popup's age panels when either of the last two blocks.
 * continueKobanBuy repeats the same checks without redirecting, so a purchase can resume once an
 * age is confirmed. The purchase coroutine locks the parent popup, waits on the store callback,
 * refreshes user data, shows a result dialog and finally returns to a refreshed item list.
 * initialize must run before the other members, because they use the icon and popup it stores.
 */
using System;
using System.Collections;
using Lambda.Net;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	public class BuyKobanConfirm : MonoBehaviour
	{
		[SerializeField] private GameObject m_itemPlatePos = null;
		[SerializeField] private CustomButton m_cancelBtn = null;
		[SerializeField] private CustomButton m_confirmBuyBtn = null;
		
		BuyKobanPopup m_buyKobanPopup = null;
		ShopItemIcon m_shopItemIcon = null;

		public void initialize(BuyKobanPopup buyKobanPopup)
		{
			m_buyKobanPopup = buyKobanPopup;
			// itemPlate
			string path = "Prefabs/UI/Shop/ShopItemIcon";
			// Loads the shared shop icon prefab and instantiates a copy; SetParent with false
			// keeps local coordinates, and the zeroed localPosition centers it on m_itemPlatePos.
			var obj = (GameObject)LoadManager.load(path);
			m_shopItemIcon = Instantiate(obj).GetComponent<ShopItemIcon>();
			m_shopItemIcon.transform.SetParent(m_itemPlatePos.transform, false);
			m_shopItemIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
			m_shopItemIcon.initialize();
			
			// 戻る
			m_cancelBtn.onClick.AddListener(onClickCancelBtn);
			
			// はい
			m_confirmBuyBtn.onClick.AddListener(onClickConfirmBuyBtn);
		}

		public void setBuyKobanData(BuyKobanData info)
		{
			// Guards calls made before initialize has created the icon.
			if (m_shopItemIcon == null)
			{
				return;
			}

			m_shopItemIcon.setItemIcon(info);
			// The preview reuses the list icon, so its own buy button is disabled and the confirm
			// button is the only way to purchase.
			m_shopItemIcon.buyButton.interactable = false;
		}

		void onClickCancelBtn()
		{
			m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.ItemList);
		}

		void onClickConfirmBuyBtn()
		{
			var now = Util.Now;
			// The item being bought is read back from the icon, so setBuyKobanData must have been
			// called with this product first.
			var buyItemData = (BuyKobanData)m_shopItemIcon.itemData;
			if (!checkCanBuy(buyItemData, now))
			{
				return;
			}
			
			// 年齢を選択してなかったら年齢選択に。
			if (!GameManager.getInstance.user.userBillingInfo.isAgeSelected())
			{
				m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.SelectAge);
				return;
			}
			
			// 購入制限に引っかかる時
			if (!GameManager.getInstance.user.userBillingInfo.canBuyItemByAmountLimit(buyItemData, now))
			{
				// 年齢が間違っている可能性があるので、年齢選択につなげます
				m_buyKobanPopup.cantBuyBecauseAge.setAgeSegment(GameManager.getInstance.user.userBillingInfo.selectedAgeSegment.Value);
				// Shows the current age segment and its limit so the user can change the age if it
				// was wrong.
				m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.CantBuyBecauseAge);
				return;
			}
			
			StartCoroutine(sendKobanBuy(now));
		}

		/// <summary>
		/// Called after an age is confirmed; a failing check just returns instead of opening an age
		/// panel, so the flow cannot loop between panels.
		/// </summary>
		public void continueKobanBuy()
		{
			var now = Util.Now;
			var buyItemData = (BuyKobanData)m_shopItemIcon.itemData;
			if (!checkCanBuy(buyItemData, now))
			{
				return;
			}
			
			// 年齢を選択してなかったら年齢選択もなにもある前提なので処理ストップ
			if (!GameManager.getInstance.user.userBillingInfo.isAgeSelected())
			{
				return;
			}
			
			// 購入制限に引っかかる時
			if (!GameManager.getInstance.user.userBillingInfo.canBuyItemByAmountLimit(buyItemData, now))
			{
				return;
			}
			
			StartCoroutine(sendKobanBuy(now));
		}

		bool checkCanBuy(BuyKobanData itemData, DateTime now)
		{
			// && binds tighter than ||, so this fails outside the sale window, or when limitNum is
			// zero or more and nothing is left; for example limitNum 3 with canBuyNum 0 fails,
			// while limitNum -1 skips the stock check.
			if (!itemData.isSaleTime(now) || itemData.limitNum >= 0 && itemData.canBuyNum <= 0)
			{
				DialogUtility.ShowSystemErrorDialog("購入失敗", "購入できませんでした", "確認", (_) =>
				{
					// 戻ってアイテムリストを更新
					backAndRefreshItemList();
				}, DialogCommon.Style.Mini);
				return false;
			}

			return true;
		}

		void backAndRefreshItemList()
		{
			m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.ItemList);
			m_buyKobanPopup.updateItemList();
		}

		IEnumerator sendKobanBuy(DateTime now)
		{
			// finished is used for two waits, first for the store callback and then for the result
			// dialog, and is reset in between.
			var finished = false;
			var success = false;
			m_buyKobanPopup.setPopupInteractable(false);
			var callback = new IAPManager.SuccessEvent((_success, product, _) =>
			{
				// ========購入交渉での挙動ここから========
				success = _success;
				// ========購入交渉の挙動ここまで========

				finished = true;
			});
			var productID = ((BuyKobanData)m_shopItemIcon.itemData).IABProductID;
			APIManager.instance.ShowLoading();
			IAPManager.getInstance.BuyProductID(productID, (BuyKobanData)m_shopItemIcon.itemData, callback);
			// Polls once per frame until the store callback sets finished.
			while (!finished)
			{
				yield return null;
			}

			yield return APICall.GetUserData(null);
			APIManager.instance.CloseLoading();
			finished = false;
			if (success)
			{
				// ========購入交渉に成功したときの挙動ここから========
				yield return APICall.GetUserData(null);
				var popup = m_buyKobanPopup;
				popup.setKobanDetailText();
				var buyItemData = (BuyKobanData)m_shopItemIcon.itemData;
				// Records the purchase with the time of the click, not the time it completed.
				GameManager.getInstance.user.userBillingInfo.buyItem(buyItemData, now);
				if (buyItemData.limitNum >= 0)
				{
					// Adjusts the local copy, so a capped item drops by one until the list is
					// fetched again.
					buyItemData.canBuyNum--;
				}
				
				DialogUtility.ShowSystemErrorDialog("購入成功", ((BuyKobanData)m_shopItemIcon.itemData).name + "\n購入が完了しました", "確認", (_) =>
				{
					finished = true;
				}, DialogCommon.Style.Mini);
			}
			else
			{
				DialogUtility.ShowSystemErrorDialog("購入失敗", "購入できませんでした", "確認", (_) =>
				{
					finished = true;
				}, DialogCommon.Style.Mini);
			}

			while (!finished)
			{
				yield return null;
			}

			// Runs only after the result dialog is dismissed; it unlocks the popup and reloads the
			// product list.
			m_buyKobanPopup.setPopupInteractable(true);
			backAndRefreshItemList();
		}
	}
}
