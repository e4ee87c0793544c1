/*
 * Drives the news screen. Start sets the page title, requests the news list and selects the NEWS
 * tab, and the tab buttons wired in Awake also call changeTab. changeTab toggles the tab masks,
 * clears the scroll columns and rebuilds the list through initialize. Until the request returns,
 * _userNewsInfoList is null and initialize only clears the item list; the callback stores the
 * list, collapses the banner layout and rebuilds. Each plate gets three callbacks from
 * initNewsPlate, for filling, clicking and refreshing its new icon.
 */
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
	public class NewsController : MonoBehaviour {

		//リストの各行に表示するアイテムの数
		private const int ROWCOUNT = 1;

		[Header ("Set Obj")]
		[Header ("<banner Obj>")]
		[SerializeField] private GameObject _bannerObj;
		[Space (3), SerializeField] private TextMeshProUGUI _noNewsMessage;

		[Space (3)]
		[Header ("Scroll Obj")]
		[SerializeField] private InfiniteScroll _infiniteScroll;

		[SerializeField] private ItemControllerLimited _itemControllerLimited;
		[SerializeField] private ScrollRect _scrollRect;
		[SerializeField] private RectTransform _scrollFrame;
		[SerializeField] private RectTransform _newsScrollView;

		[Space (3)]
		[Header ("Tab Obj")]
		[SerializeField] private CustomButton _newsButton;
		[SerializeField] private CustomButton _maintenanceButton;
		[SerializeField] private CustomButton _updateButton;
		[SerializeField] private GameObject _newsButtonMaskObj;
		[SerializeField] private GameObject _maintenanceButtonMaskObj;
		[SerializeField] private GameObject _updateMaskObj;

		private List<UserNewsInfo> _userNewsInfoList;
		private List<UserNewsInfo> _refineUserNewsInfoList;

		private List<DataInfoBase> _userNewsInfoBaseList = new List<DataInfoBase> ();

		/// <summary>
		/// In a ScrollRect a verticalNormalizedPosition of 1 is the top, so each rebuild starts the
		/// list scrolled to the top.
		/// </summary>
		private const float NORMALIZEDPOSITIONVALUE = 1.0f;

		private NEWSCATEGORY _nowTabType;

		/// <summary>
		/// While false, the list callback hides _bannerObj and stretches the scroll frame and view
		/// into its space.
		/// </summary>
		private bool _isExistBanner = false;

		// Use this for initialization
		void Start () {
			UIPageTitleUtility.setPage ("お知らせ", "運営からのお知らせ");
			StartCoroutine (startGetNews ());
			// The request only starts above, so this first changeTab sets the tab masks but finds
			// no list yet; the callback's initialize fills it later.
			changeTab (NEWSCATEGORY.NEWS);
		}

		void Awake () {
			_newsButton.onClick.AddListener ((() => {
				changeTab (NEWSCATEGORY.NEWS);
            }));
			_maintenanceButton.onClick.AddListener ((() => {
				changeTab (NEWSCATEGORY.MAINTENANCE);
            }));
			_updateButton.onClick.AddListener ((() => {
				changeTab (NEWSCATEGORY.UPDATE);
            }));
		}

		private void changeTab (NEWSCATEGORY tabType) {
			_newsButtonMaskObj.SetActive (tabType == NEWSCATEGORY.NEWS);
			_maintenanceButtonMaskObj.SetActive (tabType == NEWSCATEGORY.MAINTENANCE);
			_updateMaskObj.SetActive (tabType == NEWSCATEGORY.UPDATE);

			_nowTabType = tabType;
			// Old plates are removed before initialize builds the newly filtered set.
			_infiniteScroll.OnDestroyColumn ();
			initialize ();
		}

		private void initialize () {
			_userNewsInfoBaseList.Clear ();

			// Null until startGetNews succeeds; after an error it stays null and tab changes only
			// clear the list.
			if (_userNewsInfoList != null) {
				switch (_nowTabType) {
					case NEWSCATEGORY.NEWS:
						{
							// Each tab keeps only items of its category with isIncludeList set,
							// highest priority first; priorities 1, 5, 3 are shown as 5, 3, 1.
							_refineUserNewsInfoList = _userNewsInfoList.Where (n => n.category == NEWSCATEGORY.NEWS && n.isIncludeList)
								.OrderByDescending (n => n.priority).ToList ();
							_noNewsMessage.text = "お知らせはありません";
							break;
						}

					case NEWSCATEGORY.MAINTENANCE:
						{
							_refineUserNewsInfoList = _userNewsInfoList.Where (n => n.category == NEWSCATEGORY.MAINTENANCE && n.isIncludeList)
								.OrderByDescending (n => n.priority).ToList ();
							_noNewsMessage.text = "メンテナンス情報はありません";
							break;
						}

					case NEWSCATEGORY.UPDATE:
						{
							_refineUserNewsInfoList = _userNewsInfoList.Where (n => n.category == NEWSCATEGORY.UPDATE && n.isIncludeList)
								.OrderByDescending (n => n.priority).ToList ();
							_noNewsMessage.text = "アップデート情報はありません";
							break;
						}

					default:
						{
							// Any other category gives an empty list and leaves the previous
							// no-news message text in place.
							_refineUserNewsInfoList = new List<UserNewsInfo> ();
							break;
						}
				}

				int newsCnt = _refineUserNewsInfoList.Count;
				// The no-news message shows only when the filtered list is empty.
				_noNewsMessage.gameObject.SetActive (newsCnt == 0);

				foreach (var userNewsInfo in _refineUserNewsInfoList) {
					_userNewsInfoBaseList.Add (userNewsInfo);
				}

				int itemCount = _refineUserNewsInfoList.Count;
				_itemControllerLimited.setMax (itemCount);

				string prefabName = "Prefabs/UI/News/UINewsPlate";
				// The plate prefab is loaded on each rebuild, and its UIBaseInfo component is
				// handed to InfiniteScroll with the data list and initNewsPlate.
				GameObject itemPrefab = (GameObject) LoadManager.load (prefabName);
				_infiniteScroll.initialize (itemPrefab.GetComponent<UIBaseInfo> (), _userNewsInfoBaseList, ROWCOUNT, initNewsPlate);
				_scrollRect.verticalNormalizedPosition = NORMALIZEDPOSITIONVALUE;
			}
		}

		private void initNewsPlate (UIBaseInfo plate) {
			UINewsPlate plateInfo = (UINewsPlate) plate;
			plateInfo.setInitIconAction (setNewsPlate);
			plateInfo.setOnClick (onClickNewsPlate);
			plateInfo.setStateChangeAction (updateNewsPlate);
		}

		private void setNewsPlate (UIBaseInfo plate, DataInfoBase data) {
			UINewsPlate newsPlate = (UINewsPlate) plate;
			UserNewsInfo setInfo = (UserNewsInfo) data;
			newsPlate.setPlate (setInfo);
		}

		private void onClickNewsPlate (UIBaseInfo plate) {
			UINewsPlate newsPlate = (UINewsPlate) plate;
			// The canvas is only checked for presence; the detail popup itself is parented to this
			// controller's parent.
			UnityEngine.GameObject uiFrontCanvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases
				.Where (x => x.name == "UIFrontCanvas").FirstOrDefault ();

			if (uiFrontCanvas != null) {
				UINewsDetail tNewsDetail = UINewsDetail.create (transform.parent, Vector3.zero);
				tNewsDetail.initialize (newsPlate.getUserNewsInfo,
					() => {
						// Runs when the detail's close button is pressed, after the read request
						// may have set isReaded on this same UserNewsInfo, so refreshed columns
						// can reflect it.
						_infiniteScroll.UpdateColumn ();
					});
			} else {
				DialogUtility.ShowErrorDialogBackTitle ();
			}
		}

		private void updateNewsPlate (UIBaseInfo plate) {
			UINewsPlate newsPlate = (UINewsPlate) plate;
			newsPlate.setNewIcon ();
		}

		private IEnumerator startGetNews () {
			UnityAction<APIResult> _finishCallback = (_result) => {
				// On error the dialog sends the user back to my page and the list stays null.
				if (_result.isError) {
					DialogUtility.ShowCommonDialog ("エラー", "お知らせが取得できませんでした", "閉じる", () => {
						GameManager.getInstance.UI.uiBackButton.backMyPage ();
					}, DialogCommon.Style.Mini);
				} else {
					_userNewsInfoList = ((GetNewsListRcvMessage) _result.ResultMessage).NewsList.Select (news => news.toUserNewsInfo ()).ToList ();
					if(!_isExistBanner) {
						_bannerObj.SetActive (false);
						// Without the banner the frame moves to y -43 with height 720, and the
						// view to y 0 with height 704.
						_scrollFrame.localPosition = new Vector2(_scrollFrame.localPosition.x, -43);
						_scrollFrame.sizeDelta = new Vector2(_scrollFrame.sizeDelta.x, 720);

						_newsScrollView.localPosition = new Vector2(_newsScrollView.localPosition.x, 0);
						_newsScrollView.sizeDelta = new Vector2(_newsScrollView.sizeDelta.x, 704);
					}
					initialize ();
				}
			};
			yield return APICall.GetNewsList (_finishCallback);
		}

	}
}
