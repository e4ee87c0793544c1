/*
 * Builds a two-level help menu from master data: category buttons open a list of detail buttons,
 * and each detail button opens a scrolling popup. Both levels share one pool of buttons under
 * m_btnPosParent, which is emptied and refilled on every list rebuild. Opening a detail list binds
 * the back button to rebuild the categories.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
namespace Lambda
{
	public class UIMenuHelp : MonoBehaviour 
	{
		[SerializeField] GameObject m_btnPosParent;
		[SerializeField] GameObject m_btnObj;
		[SerializeField] Scrollbar m_scrollbar;
		List<CustomButton> m_btnList;

		public static UIMenuHelp createInstance(GameObject parent)
		{
			// プレハブのパス
			string prefabPath = "Prefabs/UI/Menu/UIMenuHelp";

			// Load
			// ロード
			UIMenuHelp prefab = LoadManager.load<UIMenuHelp>( prefabPath );
			// A failed load returns null before instantiating, so callers must check the result.
			if( prefab == null )
			{
				// 読込失敗
				return null;
			}

			// Instantiate
			UIMenuHelp menuHelp = Instantiate< UIMenuHelp >( prefab );

			// コンテンツサイズ設定
			menuHelp.transform.SetParent( parent.transform, false );
			menuHelp.transform.localPosition = Vector3.zero;

			// 初期設定
			menuHelp.setHelpCategory();

			return menuHelp;
		}
		/// <summary>
		/// Lists only open categories, ordered by disp_order; each button opens that category's
		/// details and, when a common header exists, shows the category text as the navigation
		/// message.
		/// </summary>
		public void setHelpCategory() {
			initBtns();
			// 設定
			m_scrollbar.value = 1f;
			// タイトル変更
			UIPageTitleUtility.setPage("指南","戦国クロニクルの遊び方");

			// -------------------------
			// リスト生成
			// -------------------------
			List<MasterHelpCategoryInfo> list = GameManager.getInstance.master.dicHelpCategoryInfo.Select(info => info.Value).Where(info => info.isOpen()).OrderBy(info => info.disp_order).ToList();
			list.ForEach(info=>{
				addBtn(info.desc, () => {
					setHelpDetail(info.help_category_no);
					// Header表示変更
					UICommonHeader uiHeader = GameManager.getInstance.UI.uiCommonHeader;
					if( uiHeader != null )
					{
						uiHeader.setNaviMessage(info.desc);
					}
				});
			});

			//生成完了
		}
		private void setHelpDetail(int helpCategory) {
			initBtns();
			setBackCategory();
			// 設定
			m_scrollbar.value = 1f;

			// -------------------------
			// リスト生成
			// -------------------------
			List<MasterHelpDetailInfo> list = GameManager.getInstance.master.GetHelpDetailInfo(helpCategory).Where(info => info.isOpen()).OrderBy(info => info.disp_order).ToList();
			list.ForEach(info=>{
				addBtn(info.desc, () => {
					// Contents are wrapped in a TMP align tag so the popup text is left-aligned.
					this.showHelpDialog(info.desc,"<align=\"left\">"+info.contents+"</align>");
				});
			});

			//生成完了

		}

		private void showHelpDialog(string title, string contents)
		{
			// The popup goes under the canvas named UIFrontCanvas; if none is found, an error
			// dialog is shown instead and the demo UI is left enabled.
			GameObject frontCanvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
			if (frontCanvas != null) {
				DemoController.changeActiveUI (false);
				StartCoroutine(PopupScrollCommon.loadAndCreatePopup( frontCanvas.transform, title, contents, "閉じる", (_) => {
					DemoController.changeActiveUI(true);
				}));
			}
			else {
				DialogUtility.ShowErrorDialogBackTitle();
			}
		}
		/// <summary>
		/// Pooled buttons are hidden and stripped of listeners rather than destroyed, so closures
		/// from the previous list can't fire; the first call only creates the empty pool.
		/// </summary>
		private void initBtns() {
			if( m_btnList == null )
			{
				m_btnList = new List<CustomButton>();
			}
			else {
				// リスト初期化
				m_btnList.ForEach(btn=>{
					btn.gameObject.SetActive(false);
					btn.onClick.RemoveAllListeners();
				});
			}

		}
		private void addBtn(string text,UnityAction listener) {
			// Any hidden pooled button can be reused: showing 3 items after a 5-item list reuses
			// three of the five and leaves two hidden.
			CustomButton btn = m_btnList.FirstOrDefault(x => !x.gameObject.activeSelf);
			if (btn == null) {
				// なければ作成
				btn = genBtn();

			}
			// genBtn gives null when the template has no CustomButton, and the item is then
			// skipped.
			if(btn == null) {
				return;
			}

			{
				// テキストは書き換え
				if (text != null) {
					TextMeshProUGUI textObj = btn.GetComponentInChildren<TextMeshProUGUI>();
					if (textObj != null) {
						textObj.text = text;
					}
				}
				// Listener追加
				btn.onClick.AddListener(listener);
				btn.gameObject.SetActive(true);
			}
		}
		private CustomButton genBtn() {
			GameObject btnObjRoot = Instantiate(m_btnObj);
			CustomButton btn = btnObjRoot.GetComponent<CustomButton>();
			if (btn == null) {
				return null;
			}

			btn.transform.SetParent(m_btnPosParent.transform,false);
			// 配列に保存するのを忘れずに
			m_btnList.Add(btn);
			return btn;
		}
		private void setBackCategory()
		{
			// 戻るボタン追加
			UIBackButton backButton = GameManager.getInstance.UI.uiBackButton;
			if( backButton == null )
			{
				return;
			}
			backButton.setBackButtonFunction(()=>{
				setHelpCategory();
				return UIBackButton.FunctionState.Success;
			});
		}

	}
}
