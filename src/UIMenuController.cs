/*
 * Drives the function-menu screen: Start sets the page title and attaches a click handler to each
 * banner this code uses on the serialized menu view. Banners that open a sub-screen create it
 * under this object's parent, hide this menu, and register a back-button function. That function
 * destroys the sub-screen, restores the menu title and reactivates this menu. The terms, privacy,
 * license and inquiry banners instead load text and show popups on the canvas named UIFrontCanvas;
 * when that canvas is missing they show an error dialog that returns to the title. Network work
 * runs as coroutines, and the shared m_isCommunication flag stops cancel, close and no controls
 * from dismissing dialogs while a support-info or password request is running.
 */
namespace Lambda
{
	using System.Linq;
	using System.Collections;
	using System.Text.RegularExpressions;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using Lambda.Net;
	using Lambda.UGUILibrary;
	using TMPro;
	using System;

	/// <summary>
	/// メニュー機能コントローラ.
	/// </summary>
	public class UIMenuController : MonoBehaviour
	{

		/// <summary>
		/// Menu view assigned in the Inspector; initialize reads every banner button from it, so it
		/// must be set before Start runs.
		/// </summary>
		[Header("SetObj")]
		[SerializeField]
		private UIMenuView _menuView;

		/// <summary>
		/// True while a support-info or password request is in flight; close and cancel handlers
		/// read it so a dialog stays open mid-request, and startInquiryCommunication uses it to
		/// drop repeated requests.
		/// </summary>
		private bool m_isCommunication;//通信中フラグ

		/// <summary>
		/// 初期処理
		/// </summary>
		void Start()
		{
			this.m_isCommunication = false;
			// The back-button function restores this same title and subtitle, so changing one of
			// them means changing both.
			UIPageTitleUtility.setPage("機能", "持ち物の確認や設定変更など");
			this.initialize();
		}

		/// <summary>
		/// バックボタン機能の設定
		/// </summary>
		/// <param name="DestroyObj">消すオブジェクト</param>
		private void setBackButtonToBackMenu(GameObject DestroyObj)
		{
			// Replaces the back button's function with one that tears down DestroyObj and brings
			// this menu back; every sub-screen opener calls this right after creating its screen.
			GameManager.getInstance.UI.uiBackButton.setBackButtonFunction(() =>
			{
				var POST_GAME = GameManager.getInstance.UI.uiCommonHeader;
				// Unity reports a destroyed component as equal to null; in that case the function
				// returns NextCall without touching DestroyObj or this object.
				if (this == null)
				{
					return UIBackButton.FunctionState.NextCall;
				}
				// Destroys the sub-screen passed in, then restores the title and reactivates the
				// menu that the opener hid.
				Destroy(DestroyObj);
				UIPageTitleUtility.setPage("機能", "持ち物の確認や設定変更など");
				gameObject.SetActive(true);
				return UIBackButton.FunctionState.Success;
			});
		}

		/// <summary>
		/// ミュート切り替え
		/// </summary>
		/// <param name="flg">ON or OFF</param>
		private void onChangeMuteValue(bool flg)
		{
			// The setting is written before checkMasterVolume is called, so that call sees the new
			// mute value if it reads the settings.
			GameManager.getInstance.user.userSettingInfo.muteflg = flg;
			SoundManager.getInstance.checkMasterVolume();
		}

		/// <summary>
		/// BGMの音量の変更
		/// </summary>
		/// <param name="volume">音量</param>
		private void onChangeBGMVolumeValue(float volume)
		{
			GameManager.getInstance.user.userSettingInfo.bgmVolume = volume;
			SoundManager.getInstance.checkMasterVolume();
		}

		/// <summary>
		/// SEの音量の変更
		/// </summary>
		/// <param name="volume">音量</param>
		private void onChangeSEVolumeValue(float volume)
		{
			// Only stores the SE volume; unlike the BGM and mute handlers it makes no SoundManager
			// call.
			GameManager.getInstance.user.userSettingInfo.seVolume = volume;
		}
		//戦友
		IEnumerator onTransitionFriendMenu()
		{
			// Set by the API callback on failure and checked after the yield, so the coroutine can
			// choose between leaving the menu shown and going back to My Page.
			bool cancelOpenMenu = false;
			UnityAction<APIResult> _finishCallback = _result =>
			{
				// On error every UI is faded out and no friends screen is created.
				if (_result.isError)
				{
					UIController.fadeoutAllUI();
					cancelOpenMenu = true;
					return;
				}
				UIPageTitleUtility.setPage("戦友", "戦友申請や申請中リストなど");
				UserFriendListInfo friend = GameManager.getInstance.user.friends;
				// The friends screen is created as a sibling of this menu and filled from the
				// user's friend, applying and approval lists.
				UIMenuFriendsController friendsMenu = UIMenuFriendsController.createInstance(transform.parent.gameObject);
				friendsMenu.initialize(friend.userFriendList, friend.userFriendApplyingList, friend.userFriendApprovalList);

				// バックボタンコールバック
				setBackButtonToBackMenu(friendsMenu.gameObject);
			};

			// API実行
			yield return APICall.GetFriendList(_finishCallback);

			//通信に失敗していたらマイページに遷移して値を返す
			if (cancelOpenMenu)
			{
				// Failure path: backMyPage is called and this menu is never hidden.
				GameManager.getInstance.UI.uiBackButton.backMyPage();
				yield break;
			}
			// Reached only when the callback saw no error, so the menu is hidden only after the
			// friends screen exists.
			gameObject.SetActive(false);
			yield return null;
		}

		//一括ダウンロード開始
		private IEnumerator onDownloadResources(Action onDownloadResourcesEnd = null)
		{
			// Starts the bulk download loader, then waits on WaitDownloadAllAssetBundles; the
			// optional completion callback runs only after that wait ends.
			var loader = ResourceManager.instance.DownloadAllAssetBundles(true);
			loader.startDownload();

			// 一括ダウンロード開始
			yield return ResourceManager.instance.WaitDownloadAllAssetBundles(true);
			// A null callback is allowed; the data-management screen passes one that shows the
			// completion dialog.
			if (onDownloadResourcesEnd != null)
				onDownloadResourcesEnd();
		}

		//キャッシュクリア開始
		private IEnumerator onCacheClear(Action onCacheClearEnd = null)
		{
			// The map image cache is deleted synchronously before the coroutine waits on the
			// resource cache deletion; the callback runs only after both.
			MapImageLoader.deleteCacheMapImage();

			yield return ResourceCacheManager.instance.deleteUpdate(false);

			if (onCacheClearEnd != null)
				onCacheClearEnd();
		}

		/// <summary>
		///     引き継ぎの設定で署名・再署名で使用するポップアップ生成処理
		/// </summary>
		/// <param name="popup">ポップアップ</param>
		/// <param name="title">ポップアップタイトル</param>
		void settingInheritingPasswordPopup(UICommentEditingPopup popup, string title)
		{
			popup.title.text = title;
			// Decide starts disabled and is enabled only by onEndEdit with non-empty text, so the
			// placeholder text can never be submitted as a password.
			popup.decideButton.interactable = false;
			popup.changeDecideButtonTextColor(popup.decideButton.interactable);
			// The hint shown here matches the rule the input handler enforces with its regular
			// expression.
			popup.limitText.text = "英字大小、数字の3種を含む12文字以上20文字以内";

			// ポップアップ閉じる
			popup.cancelButton.onClick.AddListener(() =>
			{
				// While a request is running, cancel and close are ignored, so the popup stays
				// open until the request callback deals with it.
				if (!m_isCommunication)
				{
					popup.OnClose(null);
				}
			});
			popup.closeButton.onClick.AddListener(() =>
			{
				if (!m_isCommunication)
				{
					popup.OnClose(null);
				}
			});

			// インプットフィールドのタップイベント
			popup.tapField.onClick.AddListener(() =>
			{
				// Tapping clears the displayed text and focuses the input field; the decide
				// handlers read this displayed text, not the input field itself.
				popup.inputText.text = string.Empty;
				popup.inputField.ActivateInputField();
			});

			// キーボードそ隠してインプットフィールドのの編集を終了したときのイベント
			popup.inputField.onEndEdit.AddListener((inputFieldText) =>
			{
				// Empty input restores the tap-to-enter placeholder and disables decide; any other
				// text is copied to the display label and enables decide, and the button's text
				// color is then synced to its state.
				if (inputFieldText == string.Empty)
				{
					popup.inputText.text = "タップで入力";
					popup.decideButton.interactable = false;
				}
				else
				{
					popup.inputText.text = inputFieldText;
					popup.decideButton.interactable = true;
				}
				popup.changeDecideButtonTextColor(popup.decideButton.interactable);
			});
		}

		//引き継ぎ処理
		IEnumerator onInherit(GameObject dataConnectionView)
		{
			// Requests a takeover with an empty string argument; on error it fades out each
			// UIController found on objects tagged UI, points the back button at
			// dataConnectionView and then calls backMyPage, and on success shows the ID-copied
			// dialog.
			UnityAction<APIResult> _finishCallback = _result =>
			{
				//失敗の場合終了
				if (_result.isError)
				{
					GameObject[] sceneObj = GameObject.FindGameObjectsWithTag("UI");
					foreach (GameObject obj in sceneObj)
					{
						UIController uc = obj.GetComponent<UIController>();
						if (uc != null)
						{
							uc.startFadeout();
						}
					}
					UIBackButton backButton = GameManager.getInstance.UI.uiBackButton;
					setBackButtonToBackMenu(dataConnectionView);
					backButton.backMyPage();
				}
				else
				{
					DialogUtility.ShowCommonDialog("引継ぎ", "引継ぎIDをコピーしました", "閉じる", null, DialogCommon.Style.Mini);
				}
			};
			yield return APICall.TakeOver(_finishCallback, string.Empty);
		}

		/// <summary>
		/// 問い合わせ通信開始
		/// </summary>
		/// <param name="go"></param>
		/// <param name="dlg"></param>
		private void startInquiryCommunication(GameObject go, DialogCommon dlg)
		{
			// The signature matches the dialog's yes callback; a second press while a request runs
			// is dropped, and the dialog stays open because it was created without auto close.
			if (m_isCommunication)
				return;

			StartCoroutine(onInquiryCommunication(dlg));
		}

		/// <summary>
		/// 問い合わせ処理
		/// </summary>
		/// <param name="dlg"></param>
		/// <returns></returns>
		private IEnumerator onInquiryCommunication(DialogCommon dlg)
		{
			// This method has no yield, so its body runs as soon as it is called and the flag is
			// set before StartCoroutine starts the returned API coroutine.
			this.m_isCommunication = true;
			return APICall.GetSupportInfo(_result =>
			 {
				//リザルトがエラーの場合終了
				if (_result.isError)
				 {
					// Both branches close the confirmation dialog first; the flag is cleared at
					// the end of the callback in either case.
					dlg.OnClose(null, false);
					DialogUtility.ShowCommmonMiniPopup(this.transform, "お問い合わせコードの取得に失敗しました");
				 }
				else
				 {
					dlg.OnClose(null, false);
					GetSupportInfoRcvMessage result = (GetSupportInfoRcvMessage)_result.ResultMessage;

					string inquiryCode = result.SupportInfo.SupportID;
					//@の前までをカットして@から最後までを取得する
					string inquiryMailAddress = result.SupportInfo.MailAddress;
					// Keeps the address from its @ onward, the @ included, as the domain part; the
					// code expects the address to contain an @.
					string inquiryMailAddressDomain = inquiryMailAddress.Substring(inquiryMailAddress.IndexOf("@"));
					// Takes the first canvas named UIFrontCanvas from the common layer set, or
					// null if none has that name; the data-connection and document banners repeat
					// the same lookup.
					var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
					if (canvas != null)
					{
						UIResourceStorage.getInstance().loadText("inquiry", (inquiry) =>
						{
							// Mail body for the mailer: an entry area, a do-not-edit separator,
							// the app name and the inquiry code.
							var inquiryMailBody = "■ご記入ください" + "\n→" + "\n\n\n\n\n\n\n" + "---------以下編集不要---------" + "\n\nアプリ名:【" + "戦国クロニクル" + "】" + "\nお問い合わせコード:" + inquiryCode;
							//文章に変数を格納
							var resultText = string.Format(inquiry, inquiryCode, inquiryMailAddressDomain, inquiryMailAddress);
							StartCoroutine(PopupScrollCommon.loadAndCreatePopup(canvas.transform, "お問い合わせ", resultText, "閉じる", del =>
							{
								// The popup's original sequence function opens the device mailer
								// to the support address with the prepared subject and body.
								del.setOriginalSequenceFunction(
									_ =>
									{
										Util.openMailer(inquiryMailAddress, "お問い合わせ【" + "戦国クロニクル" + "】", inquiryMailBody);
									});
							}));
						}, () =>
						{
							DialogUtility.ShowCommmonMiniPopup(canvas.transform, "お問い合わせ注意文言の読み込みに失敗しました");
						});
					}
					else
					{
						// Without the front canvas no popup can be shown, so the error dialog that
						// returns to the title is used instead.
						DialogUtility.ShowErrorDialogBackTitle();
					}
				 }

				// Cleared inside the callback so the flag covers the whole request; the text load
				// and popup creation started above are not covered by it.
				this.m_isCommunication = false;
			 });
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		private void initialize()
		{
			this._menuView.friendBunner.onClick.AddListener(() =>
			{
				// The friend transition is a coroutine because it must wait for the friend-list
				// API before it builds the screen.
				IEnumerator coroutine = onTransitionFriendMenu();
				StartCoroutine(coroutine);
			});

			// Profile, belongings, dictionary and help follow one pattern: create the sub-screen
			// under the parent, register the back function for it, then hide this menu.
			this._menuView.profileBunner.onClick.AddListener(() =>
			{
				UIPageTitleUtility.setPage("プロフィール", "設定やユーザーID確認など");

				// プロフィールメニュー生成
				UIMenuProfileController profileMenu = UIMenuProfileController.createInstance(this.transform.parent.gameObject);

				// バックボタンコールバック
				this.setBackButtonToBackMenu(profileMenu.gameObject);

				this.gameObject.SetActive(false);
			});

			// Builds the settings screen, sets each ON/OFF button pair from the stored flags, and
			// wires listeners that write the flags back; the view is new on each opening, so
			// listeners do not pile up.
			this._menuView.gameSettingsBunner.onClick.AddListener(() =>
			{
				UIPageTitleUtility.setPage("設定", "GPSや音量設定など");

				UIMenuSettingsView settingView = UIMenuSettingsView.createInstance(this.transform.parent.gameObject);

				var settingInfo = GameManager.getInstance.user.userSettingInfo;

				// Each setting has two buttons, and one of each pair is active: ON when the flag
				// is true, OFF when it is false.
				settingView.autoSellItemBtnStar1_ON.gameObject.SetActive(settingInfo.autoSellStar1ItemFlg);
				settingView.autoSellItemBtnStar1_OFF.gameObject.SetActive(!settingInfo.autoSellStar1ItemFlg);
				settingView.autoSellItemBtnStar2_ON.gameObject.SetActive(settingInfo.autoSellStar2ItemFlg);
				settingView.autoSellItemBtnStar2_OFF.gameObject.SetActive(!settingInfo.autoSellStar2ItemFlg);
				settingView.autoSellItemBtnStar3_ON.gameObject.SetActive(settingInfo.autoSellStar3ItemFlg);
				settingView.autoSellItemBtnStar3_OFF.gameObject.SetActive(!settingInfo.autoSellStar3ItemFlg);
				settingView.autoSellCharaBtnStar1_ON.gameObject.SetActive(settingInfo.autoSellStar1CharaFlg);
				settingView.autoSellCharaBtnStar1_OFF.gameObject.SetActive(!settingInfo.autoSellStar1CharaFlg);
				settingView.autoSellCharaBtnStar2_ON.gameObject.SetActive(settingInfo.autoSellStar2CharaFlg);
				settingView.autoSellCharaBtnStar2_OFF.gameObject.SetActive(!settingInfo.autoSellStar2CharaFlg);
				settingView.autoSellCharaBtnStar3_ON.gameObject.SetActive(settingInfo.autoSellStar3CharaFlg);
				settingView.autoSellCharaBtnStar3_OFF.gameObject.SetActive(!settingInfo.autoSellStar3CharaFlg);
				settingView.nowPlaceUpdateBtn_ON.gameObject.SetActive(settingInfo.autoUpdateCurrentLocationFlg);
				settingView.nowPlaceUpdateBtn_OFF.gameObject.SetActive(!settingInfo.autoUpdateCurrentLocationFlg);
				settingView.maxMoneyNotificationBtn_ON.gameObject.SetActive(settingInfo.maxMoneyNotificationFlg);
				settingView.maxMoneyNotificationBtn_OFF.gameObject.SetActive(!settingInfo.maxMoneyNotificationFlg);
				settingView.maxFoodNotificationBtn_ON.gameObject.SetActive(settingInfo.maxFoodNotificationFlg);
				settingView.maxFoodNotificationBtn_OFF.gameObject.SetActive(!settingInfo.maxFoodNotificationFlg);
				settingView.facilityCompleteNotificationBtn_ON.gameObject.SetActive(settingInfo.facilityCompleteNotificationFlg);
				settingView.facilityCompleteNotificationBtn_OFF.gameObject.SetActive(!settingInfo.facilityCompleteNotificationFlg);
				settingView.eventStartNotificationBtn_ON.gameObject.SetActive(settingInfo.eventStartNotificationFlg);
				settingView.eventStartNotificationBtn_OFF.gameObject.SetActive(!settingInfo.eventStartNotificationFlg);
				settingView.dailyEventNotificationBtn_ON.gameObject.SetActive(settingInfo.dailyEventStartNotificationFlg);
				settingView.dailyEventNotificationBtn_OFF.gameObject.SetActive(!settingInfo.dailyEventStartNotificationFlg);

				// Clicking the visible OFF button sets the flag true and swaps which button is
				// shown; the matching ON listener does the reverse, and every toggle below repeats
				// this pattern.
				settingView.autoSellItemBtnStar1_OFF.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar1ItemFlg = true;
					settingView.autoSellItemBtnStar1_ON.gameObject.SetActive(settingInfo.autoSellStar1ItemFlg);
					settingView.autoSellItemBtnStar1_OFF.gameObject.SetActive(!settingInfo.autoSellStar1ItemFlg);
				});

				settingView.autoSellItemBtnStar1_ON.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar1ItemFlg = false;
					settingView.autoSellItemBtnStar1_OFF.gameObject.SetActive(!settingInfo.autoSellStar1ItemFlg);
					settingView.autoSellItemBtnStar1_ON.gameObject.SetActive(settingInfo.autoSellStar1ItemFlg);
				});

				settingView.autoSellItemBtnStar2_OFF.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar2ItemFlg = true;
					settingView.autoSellItemBtnStar2_ON.gameObject.SetActive(settingInfo.autoSellStar2ItemFlg);
					settingView.autoSellItemBtnStar2_OFF.gameObject.SetActive(!settingInfo.autoSellStar2ItemFlg);
				});

				settingView.autoSellItemBtnStar2_ON.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar2ItemFlg = false;
					settingView.autoSellItemBtnStar2_ON.gameObject.SetActive(settingInfo.autoSellStar2ItemFlg);
					settingView.autoSellItemBtnStar2_OFF.gameObject.SetActive(!settingInfo.autoSellStar2ItemFlg);
				});

				settingView.autoSellItemBtnStar3_OFF.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar3ItemFlg = true;
					settingView.autoSellItemBtnStar3_ON.gameObject.SetActive(settingInfo.autoSellStar3ItemFlg);
					settingView.autoSellItemBtnStar3_OFF.gameObject.SetActive(!settingInfo.autoSellStar3ItemFlg);
				});

				settingView.autoSellItemBtnStar3_ON.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar3ItemFlg = false;
					settingView.autoSellItemBtnStar3_ON.gameObject.SetActive(settingInfo.autoSellStar3ItemFlg);
					settingView.autoSellItemBtnStar3_OFF.gameObject.SetActive(!settingInfo.autoSellStar3ItemFlg);
				});

				settingView.autoSellCharaBtnStar1_OFF.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar1CharaFlg = true;
					settingView.autoSellCharaBtnStar1_ON.gameObject.SetActive(settingInfo.autoSellStar1CharaFlg);
					settingView.autoSellCharaBtnStar1_OFF.gameObject.SetActive(!settingInfo.autoSellStar1CharaFlg);
				});

				settingView.autoSellCharaBtnStar1_ON.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar1CharaFlg = false;
					settingView.autoSellCharaBtnStar1_ON.gameObject.SetActive(settingInfo.autoSellStar1CharaFlg);
					settingView.autoSellCharaBtnStar1_OFF.gameObject.SetActive(!settingInfo.autoSellStar1CharaFlg);
				});

				settingView.autoSellCharaBtnStar2_OFF.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar2CharaFlg = true;
					settingView.autoSellCharaBtnStar2_ON.gameObject.SetActive(settingInfo.autoSellStar2CharaFlg);
					settingView.autoSellCharaBtnStar2_OFF.gameObject.SetActive(!settingInfo.autoSellStar2CharaFlg);
				});

				settingView.autoSellCharaBtnStar2_ON.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar2CharaFlg = false;
					settingView.autoSellCharaBtnStar2_ON.gameObject.SetActive(settingInfo.autoSellStar2CharaFlg);
					settingView.autoSellCharaBtnStar2_OFF.gameObject.SetActive(!settingInfo.autoSellStar2CharaFlg);
				});

				settingView.autoSellCharaBtnStar3_OFF.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar3CharaFlg = true;
					settingView.autoSellCharaBtnStar3_ON.gameObject.SetActive(settingInfo.autoSellStar3CharaFlg);
					settingView.autoSellCharaBtnStar3_OFF.gameObject.SetActive(!settingInfo.autoSellStar3CharaFlg);
				});

				settingView.autoSellCharaBtnStar3_ON.onClick.AddListener(() =>
				{
					settingInfo.autoSellStar3CharaFlg = false;
					settingView.autoSellCharaBtnStar3_ON.gameObject.SetActive(settingInfo.autoSellStar3CharaFlg);
					settingView.autoSellCharaBtnStar3_OFF.gameObject.SetActive(!settingInfo.autoSellStar3CharaFlg);
				});

				settingView.nowPlaceUpdateBtn_OFF.onClick.AddListener(() =>
				{
					settingInfo.autoUpdateCurrentLocationFlg = true;
					settingView.nowPlaceUpdateBtn_ON.gameObject.SetActive(settingInfo.autoUpdateCurrentLocationFlg);
					settingView.nowPlaceUpdateBtn_OFF.gameObject.SetActive(!settingInfo.autoUpdateCurrentLocationFlg);
				});

				settingView.nowPlaceUpdateBtn_ON.onClick.AddListener(() =>
				{
					settingInfo.autoUpdateCurrentLocationFlg = false;
					settingView.nowPlaceUpdateBtn_ON.gameObject.SetActive(settingInfo.autoUpdateCurrentLocationFlg);
					settingView.nowPlaceUpdateBtn_OFF.gameObject.SetActive(!settingInfo.autoUpdateCurrentLocationFlg);
				});

				// The range is set before the value so the value is not clamped to the slider's
				// previous range; with a 0 to 1 range, a stored 80 on a 0 to 100 scale would be
				// cut to 1.
				settingView.bgmSlider.maxValue = settingInfo.maxVolume;
				settingView.bgmSlider.minValue = settingInfo.minVolume;
				settingView.seSlider.maxValue = settingInfo.maxVolume;
				settingView.seSlider.minValue = settingInfo.minVolume;
				settingView.bgmSlider.value = settingInfo.bgmVolume;
				// Listeners are added after the initial values are set, so filling in the sliders
				// does not write the settings back.
				settingView.bgmSlider.onValueChanged.AddListener(this.onChangeBGMVolumeValue);
				settingView.seSlider.value = settingInfo.seVolume;
				settingView.seSlider.onValueChanged.AddListener(this.onChangeSEVolumeValue);
				settingView.bgmPlusBtn.onClick.AddListener(() =>
				{
					// The slider clamps the stepped value to its range, so at the maximum the plus
					// button leaves it unchanged; the explicit handler call then writes whatever
					// value the slider holds.
					settingView.bgmSlider.value = settingView.bgmSlider.value + settingInfo.variableValue;
					this.onChangeBGMVolumeValue(settingView.bgmSlider.value);
				});
				settingView.bgmMinusBtn.onClick.AddListener(() =>
				{
					settingView.bgmSlider.value = settingView.bgmSlider.value - settingInfo.variableValue;
					this.onChangeBGMVolumeValue(settingView.bgmSlider.value);
				});
				settingView.sePlusBtn.onClick.AddListener(() =>
				{
					settingView.seSlider.value = settingView.seSlider.value + settingInfo.variableValue;
					this.onChangeSEVolumeValue(settingView.seSlider.value);
				});
				settingView.seMinusBtn.onClick.AddListener(() =>
				{
					settingView.seSlider.value = settingView.seSlider.value - settingInfo.variableValue;
					this.onChangeSEVolumeValue(settingView.seSlider.value);
				});
				settingView.maxMoneyNotificationBtn_OFF.onClick.AddListener(() =>
				{
					settingInfo.maxMoneyNotificationFlg = true;
					settingView.maxMoneyNotificationBtn_ON.gameObject.SetActive(settingInfo.maxMoneyNotificationFlg);
					settingView.maxMoneyNotificationBtn_OFF.gameObject.SetActive(!settingInfo.maxMoneyNotificationFlg);
				});

				settingView.maxMoneyNotificationBtn_ON.onClick.AddListener(() =>
				{
					settingInfo.maxMoneyNotificationFlg = false;
					settingView.maxMoneyNotificationBtn_ON.gameObject.SetActive(settingInfo.maxMoneyNotificationFlg);
					settingView.maxMoneyNotificationBtn_OFF.gameObject.SetActive(!settingInfo.maxMoneyNotificationFlg);
				});

				settingView.maxFoodNotificationBtn_OFF.onClick.AddListener(() =>
				{
					settingInfo.maxFoodNotificationFlg = true;
					settingView.maxFoodNotificationBtn_ON.gameObject.SetActive(settingInfo.maxFoodNotificationFlg);
					settingView.maxFoodNotificationBtn_OFF.gameObject.SetActive(!settingInfo.maxFoodNotificationFlg);
				});

				settingView.maxFoodNotificationBtn_ON.onClick.AddListener(() =>
				{
					settingInfo.maxFoodNotificationFlg = false;
					settingView.maxFoodNotificationBtn_ON.gameObject.SetActive(settingInfo.maxFoodNotificationFlg);
					settingView.maxFoodNotificationBtn_OFF.gameObject.SetActive(!settingInfo.maxFoodNotificationFlg);
				});

				settingView.facilityCompleteNotificationBtn_OFF.onClick.AddListener(() =>
				{
					settingInfo.facilityCompleteNotificationFlg = true;
					settingView.facilityCompleteNotificationBtn_ON.gameObject.SetActive(settingInfo.facilityCompleteNotificationFlg);
					settingView.facilityCompleteNotificationBtn_OFF.gameObject.SetActive(!settingInfo.facilityCompleteNotificationFlg);
				});

				settingView.facilityCompleteNotificationBtn_ON.onClick.AddListener(() =>
				{
					settingInfo.facilityCompleteNotificationFlg = false;
					settingView.facilityCompleteNotificationBtn_ON.gameObject.SetActive(settingInfo.facilityCompleteNotificationFlg);
					settingView.facilityCompleteNotificationBtn_OFF.gameObject.SetActive(!settingInfo.facilityCompleteNotificationFlg);
				});

				settingView.eventStartNotificationBtn_OFF.onClick.AddListener(() =>
				{
					settingInfo.eventStartNotificationFlg = true;
					settingView.eventStartNotificationBtn_ON.gameObject.SetActive(settingInfo.eventStartNotificationFlg);
					settingView.eventStartNotificationBtn_OFF.gameObject.SetActive(!settingInfo.eventStartNotificationFlg);
				});

				settingView.eventStartNotificationBtn_ON.onClick.AddListener(() =>
				{
					settingInfo.eventStartNotificationFlg = false;
					settingView.eventStartNotificationBtn_ON.gameObject.SetActive(settingInfo.eventStartNotificationFlg);
					settingView.eventStartNotificationBtn_OFF.gameObject.SetActive(!settingInfo.eventStartNotificationFlg);
				});

				settingView.dailyEventNotificationBtn_OFF.onClick.AddListener(() =>
				{
					settingInfo.dailyEventStartNotificationFlg = true;
					settingView.dailyEventNotificationBtn_ON.gameObject.SetActive(settingInfo.dailyEventStartNotificationFlg);
					settingView.dailyEventNotificationBtn_OFF.gameObject.SetActive(!settingInfo.dailyEventStartNotificationFlg);
				});

				settingView.dailyEventNotificationBtn_ON.onClick.AddListener(() =>
				{
					settingInfo.dailyEventStartNotificationFlg = false;
					settingView.dailyEventNotificationBtn_ON.gameObject.SetActive(settingInfo.dailyEventStartNotificationFlg);
					settingView.dailyEventNotificationBtn_OFF.gameObject.SetActive(!settingInfo.dailyEventStartNotificationFlg);
				});

				// isOn is set before the listener is attached, so opening the screen does not call
				// onChangeMuteValue.
				settingView.muteCheck.isOn = settingInfo.muteflg;
				settingView.muteCheck.onValueChanged.AddListener(this.onChangeMuteValue);

				// The back function registered here destroys the settings view, and with it the
				// buttons that hold the listeners above.
				this.setBackButtonToBackMenu(settingView.gameObject);

				// Skip-read-story uses the same ON/OFF pair pattern, wired after the back button
				// but before the menu is hidden.
				settingView.skipReadStoryBtn_ON.gameObject.SetActive(settingInfo.skipReadStoryFlg);
				settingView.skipReadStoryBtn_OFF.gameObject.SetActive(!settingInfo.skipReadStoryFlg);

				settingView.skipReadStoryBtn_ON.onClick.AddListener(() =>
				{
					settingInfo.skipReadStoryFlg = false;
					settingView.skipReadStoryBtn_ON.gameObject.SetActive(settingInfo.skipReadStoryFlg);
					settingView.skipReadStoryBtn_OFF.gameObject.SetActive(!settingInfo.skipReadStoryFlg);
				});

				settingView.skipReadStoryBtn_OFF.onClick.AddListener(() =>
				{
					settingInfo.skipReadStoryFlg = true;
					settingView.skipReadStoryBtn_ON.gameObject.SetActive(settingInfo.skipReadStoryFlg);
					settingView.skipReadStoryBtn_OFF.gameObject.SetActive(!settingInfo.skipReadStoryFlg);
				});

				this.gameObject.SetActive(false);
			});

			this._menuView.dataConnectionBunner.onClick.AddListener(() =>
			{
				// Builds the takeover screen showing the takeover ID; the copy button later reads
				// the ID from user info, not from this label.
				UIPageTitleUtility.setPage("データ引継ぎ", "引継ぎID確認・設定など");

				// データ引継ぎ画面生成
				UIMenuDataConnectionView dataConnectionView = UIMenuDataConnectionView.createInstance(this.transform.parent.gameObject);

				// IDをテキストに反映
				dataConnectionView.dataConnectionIdText.text = GameManager.getInstance.user.userInfo.switchUserID;

				// 署名設定の状態テキストをパスワードを持っているかどうかで変更
				if (GameManager.getInstance.user.userInfo.hasPassword)
					dataConnectionView.passwordSettingStateText.text = "設定済";
				else
					dataConnectionView.passwordSettingStateText.text = "未設定";

				// コピーボタンコールバック
				dataConnectionView.copyButton.onClick.AddListener(() =>
				{
					// Unity's systemCopyBuffer puts the takeover ID on the system clipboard.
					GUIUtility.systemCopyBuffer = GameManager.getInstance.user.userInfo.switchUserID;
					DialogUtility.ShowCommmonMiniPopup(dataConnectionView.transform, "引き継ぎ用IDをコピーしました");
				});

				// 入力ボタンコールバック
				dataConnectionView.inputButton.onClick.AddListener(() =>
				{
					// Password entry needs the front canvas for its popups; without it the error
					// dialog that returns to the title is shown.
					var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
					if (canvas != null)
					{
						dataConnectionView.StartCoroutine(UICommentEditingPopup.loadAndCreatePopup(canvas, (UICommentEditingPopup popUp) =>
						{
							// キーボードそ隠してインプットフィールドのの編集を終了したときのイベント
							this.settingInheritingPasswordPopup(popUp, "パスワード設定");
							// First entry: the pattern below demands 12 to 20 ASCII letters or
							// digits with at least one lowercase letter, one uppercase letter and
							// one digit. For example, 12 lowercase letters fail for lacking an
							// uppercase letter and a digit, and any symbol fails.
							popUp.decideButton.onClick.AddListener(() =>
							{
								//最初の入力文字を取得
								string firstPassword = popUp.inputText.text;
								//正規表現でパスワードに記号が含まれていないか確認
								if (!Regex.IsMatch(firstPassword, @"^(?=.*[a-z])(?=.*[A-Z])(?=.*[0-9])[a-zA-Z0-9]{12,20}$"))
								{
									// On failure the first popup is closed, so the user starts
									// again from the input button.
									DialogUtility.ShowCommmonMiniPopup(dataConnectionView.transform, "パスワードは英字大小、数字の3種を含む12文字以上20文字以内で設定してください");
									//ポップアップを閉じる
									popUp.OnClose(null);
									return;
								}
								//もう一度確認画面を出す
								dataConnectionView.StartCoroutine(UICommentEditingPopup.loadAndCreatePopup(canvas, (UICommentEditingPopup popUp2) =>
								{
								// キーボードそ隠してインプットフィールドのの編集を終了したときのイベント
								settingInheritingPasswordPopup(popUp2, "パスワード再入力");
									// The re-entered text must equal firstPassword exactly before
									// the change confirmation appears.
									popUp2.decideButton.onClick.AddListener(() =>
									{
											//1回目の入力と一致していたら
											if (popUp2.inputText.text.Equals(firstPassword))
										{
											//変更確認処理
											DialogUtility.ShowCommonDialogWithoutAutoClose("パスワード変更確認", "パスワードを変更します。よろしいですか", "はい", (obj, dlg) =>
											{
												// Set before the request so the confirmation's no
												// button and the popup's cancel and close ignore
												// taps until the callback clears the flag.
												this.m_isCommunication = true;
												// The request runs on the confirmation dialog and
												// sends firstPassword as the value to set.
												dlg.StartCoroutine(APICall.SetPassword(_result =>
													{
														//失敗の場合リトライポップアップ
														if (_result.isError)
													{
														// On failure only the confirmation closes; the
														// re-entry popup stays open with its text, so decide
														// can be pressed again.
														DialogUtility.ShowCommmonMiniPopup(popUp2.transform, "パスワードの設定に失敗しました");
														dlg.OnClose(null, false);
													}
													else
													{
															// The result text uses TextMeshPro rich-text align
															// and size tags to center and enlarge the ID and the
															// password.
															var resultText = "パスワードの設定を完了しました" + "\n\n" +
															"引継ぎID：" +
															"\n<align=\"center\"><size=25>" + GameManager.getInstance.user.userInfo.switchUserID + "</size></align>" +
															"\n引継ぎパスワード:" + "\n<align=\"center\"><size=25>" + firstPassword + "</size></align>" + "\n\n";
															resultText += "上記の情報は、プレイデータを別端末に引き継ぐ際に必要となります" +
															"\nメモ等で控えて大切に保管してください" +
															"\nまた、他の人には知られないようにしてください";
															//テキストを表示する
															DialogUtility.ShowCommonDialog("引き継ぎ設定", resultText, "閉じる", null, DialogCommon.Style.Default);
														//値を更新
														GameManager.getInstance.user.userInfo.hasPassword = true;
														// hasPassword and the state label are updated
														// together, so the screen matches without being
														// reopened.
														dataConnectionView.passwordSettingStateText.text = "設定済";
														dlg.OnClose(null, false);
															popUp2.OnClose(null);
													}
													this.m_isCommunication = false;
												}, firstPassword));
											}, "いいえ", (obj, dlg) =>
											{
												// The no button closes the confirmation only when no
												// request is running.
												if (!this.m_isCommunication)
												{
													dlg.OnClose(null, false);
												}
											}, DialogCommon.Style.Mini);
										}
										else
										{
												//ポップアップを閉じる
												popUp2.OnClose(null);
											// On a mismatch the re-entry popup closes; the first
											// popup was already closed after this one opened, so
											// the user restarts from the input button.
											DialogUtility.ShowCommmonMiniPopup(dataConnectionView.transform, "パスワードの入力が一致しませんでした");
										}
									});
								}));
							//最初の入力項目を閉じる
							popUp.OnClose(null);
							});
						}));
					}
					else
					{
						DialogUtility.ShowErrorDialogBackTitle();
					}
				});

				// バックボタンコールバック
				this.setBackButtonToBackMenu(dataConnectionView.gameObject);

				this.gameObject.SetActive(false);
			});

			this._menuView.dataManagementBunner.onClick.AddListener(() =>
			{
				UIPageTitleUtility.setPage("データ管理", "一括DLやキャッシュクリア");

				// データ管理画面生成
				UIMenuCashDataView cashDataView = UIMenuCashDataView.createInstance(this.transform.parent.gameObject);

				// 一括ダウンロードボタンコールバック
				cashDataView.allDownLoadBtn.onClick.AddListener(() =>
				{
					// 確認窓
					string string_comfirm = "一括ダウンロードを行いますか？";
					// On a carrier data connection the prompt adds a Wi-Fi recommendation.
					if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
					{
						string_comfirm += "\nファイル容量が大きいためwi-fi環境下での実行をお勧めします";
					}

					DialogUtility.ShowCommonDialog("一括ダウンロード確認", string_comfirm,
							"はい", (go) =>
							{
								// Reachability is checked again when yes is pressed; on carrier
								// data a second confirmation must be accepted before the download
								// starts.
								if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
								{
									DialogUtility.ShowCommonDialog("一括ダウンロード確認", "現在携帯回線からのアクセスをしています\n本当に一括ダウンロードを開始しますか",
										"はい", (go2) =>
										{
											// Download coroutines run on the data-management view
											// rather than this hidden menu, so Unity stops them if
											// that view is destroyed.
											cashDataView.StartCoroutine(onDownloadResources(() =>
											{
                                            // ダイアログ
                                            DialogUtility.ShowCommonDialog("一括ダウンロード", "一括ダウンロードが完了しました", "閉じる",null,DialogCommon.Style.Mini);
											}));
										}, "いいえ", null, DialogCommon.Style.Mini);
								}
								else
								{
									cashDataView.StartCoroutine(onDownloadResources(() =>
									{
										DialogUtility.ShowCommonDialog("一括ダウンロード", "一括ダウンロードが完了しました", "閉じる", null, DialogCommon.Style.Mini);
									}));
								}
							}, "いいえ", null, DialogCommon.Style.Mini
					);
				});

				// キャッシュクリアボタンコールバック
				cashDataView.cashClearBtn.onClick.AddListener(() =>
				{
					// 確認窓
					DialogUtility.ShowCommonDialogWithoutAutoClose("キャッシュクリア確認", "画像が正常に表示されないなど、動作が不安定な場合に実行してください。\nキャッシュクリアを行いますか？",
							"はい", (obj, dlg) =>
							{
								// Both dialog buttons are disabled while clearing, so a second
								// clear or a dismissal cannot start; the dialog closes only in the
								// completion callback.
								dlg.btn1.interactable = false;
								dlg.btn2.interactable = false;
								cashDataView.StartCoroutine(onCacheClear(() =>
								{
									// ダイアログ
									dlg.OnClose(null, false);
									DialogUtility.ShowCommonDialog("キャッシュクリア", "キャッシュクリアが完了しました", "閉じる", null, DialogCommon.Style.Mini);
								}));
							}, "いいえ", (obj, dlg) =>
							{
								dlg.OnClose(null, false);
							}, DialogCommon.Style.Mini);
				});

				// バックボタンコールバック
				this.setBackButtonToBackMenu(cashDataView.gameObject);

				this.gameObject.SetActive(false);
			});

			this._menuView.belongingsBunner.onClick.AddListener(() =>
			{
				UIPageTitleUtility.setPage("持ち物", "所持しているアイテムを確認");

				// 持ち物メニュー生成
				UIMenuBelongingsController belongingsController = UIMenuBelongingsController.createInstance(this.transform.parent.gameObject);

				// バックボタンコールバック
				this.setBackButtonToBackMenu(belongingsController.gameObject);

				this.gameObject.SetActive(false);
			});

			this._menuView.dictionaryBunner.onClick.AddListener(() =>
			{
				UIPageTitleUtility.setPage("図鑑", "獲得済み武将の確認");

				// 図鑑メニュー生成
				UIMenuCharaDictionaryController dictionaryMenu = UIMenuCharaDictionaryController.createInstance(this.transform.parent.gameObject);

				// バックボタンコールバック
				this.setBackButtonToBackMenu(dictionaryMenu.gameObject);

				this.gameObject.SetActive(false);
			});

			this._menuView.termsOfUseBunner.onClick.AddListener(() =>
			{
				// Terms, privacy and license share one flow: load the named text, show it in a
				// scroll popup, show a mini popup if loading fails, and fall back to the title
				// error dialog without the front canvas. The menu stays visible.
				var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
				if (canvas != null)
				{
					UIResourceStorage.getInstance().loadText("terms_of_service", (terms) =>
					{
						StartCoroutine(PopupScrollCommon.loadAndCreatePopup(canvas.transform, "利用規約", terms, "閉じる"));
					}, () =>
					{
						DialogUtility.ShowCommmonMiniPopup(canvas.transform, "利用規約の読み込みに失敗しました");
					});
				}
				else
				{
					DialogUtility.ShowErrorDialogBackTitle();
				}
			});

			this._menuView.privacyPolicyBunner.onClick.AddListener(() =>
			{
				var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
				if (canvas != null)
				{
					UIResourceStorage.getInstance().loadText("privacy_policy", (privacy) =>
					{
						StartCoroutine(PopupScrollCommon.loadAndCreatePopup(canvas.transform, "プライバシーポリシー", privacy, "閉じる"));
					}, () =>
					{
						DialogUtility.ShowCommmonMiniPopup(canvas.transform, "プライバシーポリシーの読み込みに失敗しました");
					});
				}
				else
				{
					DialogUtility.ShowErrorDialogBackTitle();
				}
			});

			this._menuView.licenseBunner.onClick.AddListener(() =>
			{
				var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
				if (canvas != null)
				{
					UIResourceStorage.getInstance().loadText("license", (license) =>
					{
						StartCoroutine(PopupScrollCommon.loadAndCreatePopup(canvas.transform, "ライセンス表示", license, "閉じる"));
					}, () =>
					{
						DialogUtility.ShowCommmonMiniPopup(canvas.transform, "ライセンス表示の読み込みに失敗しました");
					});
				}
				else
				{
					DialogUtility.ShowErrorDialogBackTitle();
				}
			});

			this._menuView.helpBunner.onClick.AddListener(() =>
			{
				// Help opens like the other sub-screens but sets no page title, so the current
				// title remains.
				UIMenuHelp helpMenu = UIMenuHelp.createInstance(this.transform.parent.gameObject);

				this.setBackButtonToBackMenu(helpMenu.gameObject);

				this.gameObject.SetActive(false);
			});

			this._menuView.inquiryBunner.onClick.AddListener(() =>
			{

				// This dialog does not auto close: yes starts the inquiry and leaves closing to
				// the request callback, and no closes it only when no request is running.
				DialogUtility.ShowCommonDialogWithoutAutoClose("問い合わせ確認", "問い合わせを行いますか？",
						"はい", startInquiryCommunication,
						"いいえ", (obj, dlg) =>
						{
							if (!this.m_isCommunication)
							{
								dlg.OnClose(null, false);
							}
						}, DialogCommon.Style.Mini);
			});

			this._menuView.titleBunner.onClick.AddListener(() =>
			{
				DialogUtility.ShowCommonDialog("タイトルへ", "タイトルへ戻りますか",
						"はい", (go) =>
						{
							// Confirming switches to the Title scene through AppManager.
							AppManager.getInstance.changeScene("Title", true, null);
						}, "いいえ", null, DialogCommon.Style.Mini
				);
			});
		}
	}
}
