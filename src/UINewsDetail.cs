/*
 * Shows one news item as a popup. create builds it from a prefab and marks it to destroy itself.
 * initialize fills the category, title and date at once, adjusts the layout when there is no head
 * banner, and requests the detail. The detail callback shows the first text entry and, for unread
 * news, sends a read request that updates isReaded on the caller's UserNewsInfo. The close button
 * closes the popup, then runs the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Lambda.Net;
using Lambda.UGUILibrary;

namespace Lambda {
	public class UINewsDetail : BGManagedPopup {

		[Header("<Set Obj>")]
		[SerializeField] private TextMeshProUGUI _categoryText;
		[SerializeField] private TextMeshProUGUI _titleText;
		[SerializeField] private TextMeshProUGUI _dateText;
		[SerializeField] private TextMeshProUGUI _detailText;

		[SerializeField] private Image _headBanner;

		[SerializeField] private RectTransform _headObj;
		[SerializeField] private RectTransform _scrollView;

		[Header("<Set Btn>")]
		[SerializeField] private CustomButton _closeButton;

		private Action callBack;
		private Dictionary<NEWSCATEGORY, string> _newsCategoryName;
		private const string Prefab_Path_NewsDetail   = "Prefabs/UI/News/UINewsDetail";

		private List<UserNewsDetailInfo> _userNewsDetailInfoList;

		/// <summary>
		/// Compared with each detail entry's integer kind; only text is used here.
		/// </summary>
		private enum DetailKind {
			text = 1,
			image = 2,
			link = 3,
		}

		public static UINewsDetail create (Transform popupParent, Vector3 localPos, int siblingIndex = 0,
			bool autoSetSiblingIndex = true, bool setParentLayer = false) {
			UINewsDetail popup = CreatePopup<UINewsDetail> (Prefab_Path_NewsDetail, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
			popup.isAutoDestroy = true;
			// With a zero sizeDelta the rect's size equals the span of its anchors.
			popup.gameObject.GetComponent<RectTransform> ().sizeDelta = Vector3.zero;

			UIManager uim = GameManager.getInstance.UI;
			
			return popup;
		}

		private void Awake () {
			_closeButton.onClick.AddListener ((() => {
				// OnClose runs before the callback, so the caller's refresh comes after the popup
				// starts closing.
				OnClose (null);
				UIManager uim = GameManager.getInstance.UI;
				if (callBack != null) {
					callBack ();
				}
			}));
		}

		private IEnumerator startGetNewsDetails (UserNewsInfo userNewsInfo) {
			UnityAction<APIResult> _finishCallback = (_result) => {
				if (_result.isError) {
					DialogUtility.ShowCommonDialog ("エラー", "お知らせの詳細が取得できませんでした", "閉じる", () => {
						GameManager.getInstance.UI.uiBackButton.backMyPage ();
					}, DialogCommon.Style.Mini);
				} else {
					_userNewsDetailInfoList = ((GetNewsDetailRcvMessage) _result.ResultMessage).NewsDetail.Select (news => news.toUserNewsDetailInfo ()).ToList ();
					
					// Only the first text entry is shown; with none, the scroll view stays hidden
					// and the news is not marked read.
					var bodyDetailInfo = _userNewsDetailInfoList.FirstOrDefault (n => n.kind == (int) DetailKind.text);
					if (bodyDetailInfo != null) {
						_detailText.text = bodyDetailInfo.content;
						_scrollView.gameObject.SetActive (true);
						if (!userNewsInfo.isReaded) {
							StartCoroutine (startReadNews (userNewsInfo));
						}
					}
				}
			};
			yield return APICall.GetNewsDetail (_finishCallback, userNewsInfo.newsID);
		}

		private IEnumerator startReadNews (UserNewsInfo userNewsInfo) {
			UnityAction<APIResult> _finishCallback = (_result) => {
				if (_result.isError) {
				} else {
					ReadNewsRcvMessage rcvMessage = (ReadNewsRcvMessage) _result.ResultMessage;
					// Writes to the UserNewsInfo the caller passed in, which is the list plate's
					// object, so its setNewIcon sees the change. An error leaves the item unread
					// without any message.
					userNewsInfo.isReaded = rcvMessage.NewsData.IsReaded;
				}
			};
			yield return APICall.ReadNews (_finishCallback, userNewsInfo.newsID);
		}

		public void initialize (UserNewsInfo userNewsInfo, Action callBack, bool isExistHeadBunner = false) {
			// Hidden until the detail text arrives.
			_scrollView.gameObject.SetActive (false);

			if(!isExistHeadBunner) {
				_headBanner.gameObject.SetActive (false);
				// Without a head banner the header moves up to y 275, and the scroll view to y -63
				// with height 558, to take the freed space.
				_headObj.localPosition = new Vector3(_headObj.localPosition.x, 275, _headObj.localPosition.z);

				_scrollView.localPosition = new Vector2(_scrollView.localPosition.x, -63);
				_scrollView.sizeDelta = new Vector2(_scrollView.sizeDelta.x, 558);
			}

			this.callBack = callBack;

			_newsCategoryName = new Dictionary<NEWSCATEGORY, string> () {
				{ NEWSCATEGORY.NEWS, "お知らせ" },
				{ NEWSCATEGORY.MAINTENANCE, "メンテナンス" },
				{ NEWSCATEGORY.UPDATE, "アップデート" }
			};

			// The category lookup below throws KeyNotFoundException for any category other than
			// the three mapped.
			StartCoroutine (startGetNewsDetails (userNewsInfo));
			_categoryText.text = _newsCategoryName[userNewsInfo.category];
			_titleText.text = userNewsInfo.title;
			_dateText.text = userNewsInfo.dispFrom;
		}

	}
}
