/*
 * Wires four koban buy buttons to the shared game dialog. Each button stores its koban amount,
 * opens an OK/Cancel confirmation with buyKoban as the action, and then calls the updateTabs
 * callback passed to initialize. buyKoban refreshes the common header from the current user and
 * replaces the dialog with an OK-only completion message.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	public class KobanBuyTabController : MonoBehaviour
	{
		[Header("Btn Obj")]
		[SerializeField] private CustomButton _buyBtn32 = null;
		[SerializeField] private CustomButton _buyBtn14 = null;
		[SerializeField] private CustomButton _buyBtn6 = null;
		[SerializeField] private CustomButton _buyBtn1 = null;

		const int koban32 = 32;
		const int koban14 = 14;
		const int koban6 = 6;
		const int koban1 = 1;

		int _selectedKoban = 0;

		public void initialize(Action updateTabs)
		{
			// 有償小判購入ボタン
			_buyBtn32.onClick.AddListener(() =>
			{
				_selectedKoban = koban32;
				dialogSet();
				// updateTabs runs right after the dialog opens, before the user answers it.
				updateTabs.Invoke();
			});
			
			// 有償小判購入ボタン
			_buyBtn14.onClick.AddListener(() =>
			{
				_selectedKoban = koban14;
				dialogSet();
				updateTabs.Invoke();
			});
			
			// 有償小判購入ボタン
			_buyBtn6.onClick.AddListener(() =>
			{
				_selectedKoban = koban6;
				dialogSet();
				updateTabs.Invoke();
			});
			
			// 無償小判購入ボタン
			_buyBtn1.onClick.AddListener(() =>
			{
				_selectedKoban = koban1;
				dialogSet();
				updateTabs.Invoke();
			});
		}

		void dialogSet()
		{
			UIDialog dialog = GameManager.getInstance.UI.uiDialog;
			dialog.setOKCancel();
			// buyKoban is passed as the first action, so it runs from the dialog rather than here.
			dialog.setActionButton(buyKoban, null, null);
			dialog.setHeadString("商店");
			dialog.setMainString("小判を購入しますか");
			// 中央揃え
			dialog.setMainStringAlignment(TextAlignmentOptions.Center);	
			dialog.setOKButtonString("小判購入");
			dialog.setCancelButtonString("キャンセル");
			dialog.fadein(null);
		}

		void buyKoban()
		{
			UserGameInfo user = GameManager.getInstance.user;
			Debug.Log(user.koban);
			// コモンヘッダー情報更新
			UICommonHeader commonHeader = GameManager.getInstance.UI.uiCommonHeader;
			commonHeader.setHeaderInfo(user, false);

			// ダイアログフェード
			UIDialog dialog = GameManager.getInstance.UI.uiDialog;
			dialog.setOnlyOK();
			dialog.setHeadString("商店");
			dialog.setMainString("購入しました");
			dialog.setOKButtonString("閉じる");
			dialog.fadein(null);
			// Actions are cleared after fadein, so the completion dialog's OK runs nothing.
			dialog.setActionButton(null, null, null);
		}
	}
}
