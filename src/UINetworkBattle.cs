/*
 * Drives the battle lobby screen. Start attaches the room, deck, battle, ranking, description,
 * rank and explain button handlers, then InitUI fills the user name, rank title, points gauge and
 * squad icons from GameManager's user and master data. The online start runs as a coroutine
 * guarded by a flag. It counts the click, checks the squad's heroes and rebuilds the arena open
 * windows from master data. It changes to the NetBattle scene unless the current time is judged to
 * be outside the battle hours. The explain button loads text and a sprite asset before it opens a
 * scroll popup, and the popup's links load a text and open it as a URL.
 */
namespace Lambda
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Lambda.UGUILibrary;
	using TMPro;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	public class UINetworkBattle : MonoBehaviour
	{
		[SerializeField] private Canvas _canvas;

		[SerializeField] private TextMeshProUGUI _roomNomber;
		/// <summary>
		/// Room buttons. Start gives each one a listener that stores its array index in
		/// _selectIndex and shows that index in _roomNomber.
		/// </summary>
		[SerializeField] private Button[] _buttons;
		[SerializeField] private Button _DeckEditButton;
		[SerializeField] private Button _BattleStartButton;
		[SerializeField] private Button _OfflineBattleStartButton;
		[SerializeField] private Button _RankingButton;
		[SerializeField] private Button _BattleDescriptionButton;
		[SerializeField] private Button _ArenaRankButton;
		[SerializeField] private CustomButton _MirrativeExplainButton;

		/// <summary>
		/// Room index chosen by the room buttons. The online start writes it into the battle
		/// manager as the room ID string.
		/// </summary>
		[SerializeField]
		private int _selectIndex;


		[SerializeField] private TextMeshProUGUI _text_user_name; // ユーザ名.
		[SerializeField] private TextMeshProUGUI _text_user_title; // 武勲.
		[SerializeField] private TextMeshProUGUI _text_trophy_current; // 武士ポイント.
		[SerializeField] private TextMeshProUGUI _text_trophy_toNextLevel; // 次の階級までの武士ポイント.
		[SerializeField] private TextMeshProUGUI _text_trophy_toNextLevel_start; // 武士ポイントこれのスライドバーのデフォルト表記.
		[SerializeField] private TextMeshProUGUI _text_trophy_toNextLevel_end; // 武士ポイントこれのスライドバーの上限.
		[SerializeField] private Slider _slider_trophy_toNextLevel; // 次の階級までの武士ポイント（スライドバー）.
		[Header("ユーザデッキ　キャラ")]
		[SerializeField] private Image[] _charaUnitIcons; // ユーザデッキ キャラ
		[Header("ユーザデッキ　総大将")]
		[SerializeField] private GameObject[] _charaGeneralIconObj; // ユーザデッキ 総大将
		[Header("残り時間　今季決戦終了まで")]
		[SerializeField] private TextMeshProUGUI _text_time_until_season_end; // 残り時間 今季決戦終了まで

		/// <summary>
		/// Caps how many time windows ShowBattleTimeDialog_BetaTest lists. Entries after the fourth
		/// are skipped.
		/// </summary>
		private const int BattleTime_ShowCount_Max = 4;
		/// <summary>
		/// Windows that contain the current time, rebuilt by UpdateBattleTimes on each online start
		/// attempt.
		/// </summary>
		private List<MasterArenaOpenInfo> battleDayTimes_Valid;
		/// <summary>
		/// Windows that start at or after the current time, sorted by start time and then end time.
		/// Windows that have already ended go into neither list.
		/// </summary>
		private List<MasterArenaOpenInfo> battleDayTimes_Invalid;

		private string dialogTitle_BattleDescription = "決戦";
		private string dialogMsg_BattleDescription = "決戦では、全国の猛者と\nリアルタイムで対戦する事ができます。\n\n対戦の勝利、または敗北によって\n「武勲」が増減し、\n「武勲」を一定以上獲得すると\n階級が上がります。\n\nお気に入りの武将を育てて\n対戦に勝利し\n上位の階級を目指しましょう！";
		/// <summary>
		/// Message text set by the ShowBattleTimeDialog methods just before they show it. Each call
		/// resets it first.
		/// </summary>
		private string dialogMsg_NotInBattleTime;
		/// <summary>
		/// Set while the online start coroutine runs, so repeated taps exit at once. Each later
		/// exit of that coroutine clears it.
		/// </summary>
		private bool isProcessBattleStart_Online;
		/// <summary>
		/// Set while the rank image dialog is being created. The success callback and the failure
		/// callback both clear it.
		/// </summary>
		private bool isProcessing_OnClickBattlePVPArenaRank;

		private void Start()
		{
			StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.PVP, 20));
			StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.PVP, 50));
			for (int i = 0; i < _buttons.Length; i++)
			{
				// Copies the loop counter so that each lambda captures its own index instead of
				// the final value of i.
				int index = i;
				_buttons[index].onClick.AddListener(() =>
				{
					_roomNomber.text = "Room : " + index;
					_selectIndex = index;
				});
			}

			_DeckEditButton.onClick.AddListener(() =>
			{
				OnClickDeckEdit();
			});
			_BattleStartButton.onClick.AddListener(OnClickBattleStart_Online);
			_OfflineBattleStartButton.onClick.AddListener(OnClickBattleStart_Offline);
			_RankingButton.onClick.AddListener(OnClickBattleRanking);
			_BattleDescriptionButton.onClick.AddListener(OnClickBattleDescription);
			_ArenaRankButton.onClick.AddListener(OnClickBattlePVPArenaRank);
			// The explain button is hidden when the user's flag equals 1 and shown for any other
			// value.
			_MirrativeExplainButton.gameObject.SetActive(GameManager.getInstance.user.userInfo.dontShowMillativeIcon != 1);
			_MirrativeExplainButton.onClick.AddListener(OnClickMirrativBtn);

			// Runs after all listeners are attached, so the display is filled once when the screen
			// starts.
			InitUI();
		}

		/// <summary>
		/// Without a user, this skips the name, points and deck. In every case it hides the
		/// season-end timer.
		/// </summary>
		public void InitUI()
		{
			// 次の階級までの武士ポイント（スライドバー）の非有効化.
			_slider_trophy_toNextLevel.interactable = false;

			// 表示系初期化.
			UserGameInfo user_game_info = GameManager.getInstance.user;
			if (GameManager.getInstance.user != null)
			{
				// ユーザ名
				_text_user_name.text = string.IsNullOrEmpty(GameManager.getInstance.user.name) ? "-" : GameManager.getInstance.user.name; // ユーザー名.
			}

			if (GameManager.getInstance.user != null)
			{
				// 武士ポイント用意.
				int bushiPoint = GameManager.getInstance.user.userBaseInfo.arenaRate; // 武士ポイント.

				// 武士ポイントから現在の階級情報取得.
				int arena_season_id = 100;
				// Rank data uses a fixed season id. The current rank record and the next rank
				// record can each be null.
				UserArenaInfo arena_info = GameManager.getInstance.user.userBaseInfo.arenaInfo(arena_season_id);
				MasterArenaRankInfo mei_info = GameManager.getInstance.master.GetArenaRankInfoByRank(arena_info.ArenaRank); // 武勲名情報.
				MasterArenaRankInfo next_mei_info = GameManager.getInstance.master.GetArenaRankInfoByRank(arena_info.ArenaRank + 1); // 次の武勲情報.

				// UI表示系初期化.
				_text_user_title.text = (mei_info == null ? string.Empty : mei_info.name); // 武勲名.
				_text_trophy_current.text = string.Empty + string.Format("{0:#,0}", bushiPoint); // 達成.
				int bushiSliderMin = 0; // 武士ポイントスライダーの表示下限.
				int bushiSliderMax = 0; // 武士ポイントスライダーの表示上限.
				int bushiLeaveNumber = 1; // 武士ポイントスライダーの余り.
				// 異常値のケース錯綜.
				if (mei_info == null && next_mei_info == null)
				{
					bushiSliderMin = 0;
					bushiSliderMax = 1;
					Debug.LogError("アリーナの情報が取得できません. User AreanRank = " + arena_info.ArenaRank);
				}
				// 通常ケース.
				else if (mei_info != null && next_mei_info == null)
				{
					bushiSliderMin = mei_info.min_rate;
					bushiSliderMax = mei_info.max_rate;
				}
				else if (mei_info == null && next_mei_info != null)
				{
					bushiSliderMin = next_mei_info.min_rate;
					bushiSliderMax = next_mei_info.max_rate;
				}
				else
				{
					bushiSliderMin = mei_info.min_rate;
					bushiSliderMax = next_mei_info.min_rate;
				}
				// Example: a current min of 1000, a next min of 1500 and 1200 points give a width
				// of 500, 300 left, 200 done and a gauge of 0.4.
				bushiLeaveNumber = bushiSliderMax - bushiSliderMin; // 武勲の幅.

				// 次の段階までの武勲.
				int toNextLevel_Number = Mathf.Clamp(bushiSliderMax - bushiPoint, 0, bushiLeaveNumber);
				int current_Number = Mathf.Clamp(bushiPoint - bushiSliderMin, 0, bushiLeaveNumber);

				// ゲージ値設定.
				float gauge_Current = (1.0f * current_Number) / bushiLeaveNumber;
				_slider_trophy_toNextLevel.value = gauge_Current;

				// 武勲ゲージ最大・最小値設定.
				_text_trophy_toNextLevel_start.text = string.Empty + bushiSliderMin; // 最小値.
				_text_trophy_toNextLevel_end.text = string.Empty + bushiSliderMax; // 最大値.
				_text_trophy_toNextLevel.text = string.Empty + string.Format("{0:#,0}", toNextLevel_Number);
				// The deck icons are drawn only inside the user branch, because InitUI_MyDeck
				// reads the user's selected squad directly.
				InitUI_MyDeck();
			}

			// 残り時間 今季決戦終了まで初期値.
			UpdateTime_UtilSeasonEnd(_text_time_until_season_end, false);
		}

		/// <summary>
		/// Squad slot i maps to icon i and general marker i, so both arrays must be at least as
		/// long as the squad's hero list, or the indexing throws.
		/// </summary>
		public void InitUI_MyDeck()
		{
			SquadInfo squadInfo = GameManager.getInstance.user.userSquadInfo.getSelectSquad();
			for (int i = 0; i < squadInfo.heros.Count; i++)
			{
				// A hero missing from the owned list leaves its icon unchanged, but the general
				// marker for that slot is still updated.
				HeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo.heros.FirstOrDefault(x => x.guid == squadInfo.heros[i]);
				if (heroInfo != null)
				{
					// 左詰めで設定.
					var place = i;
					// 武将画像のエイリアス引っ張って来る
					UIResourceStorage.ImageResourceCategory resourceCategory = heroInfo.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaIcon : UIResourceStorage.ImageResourceCategory.CharaIcon;
					// A non-null return is applied at once. The callback fetches the image from
					// storage again and applies it to the captured slot.
					ImageContainer heroImage = UIResourceStorage.getInstance().getImageWithLoad(heroInfo.characterID, resourceCategory, () =>
					{
						if (_charaUnitIcons != null)
						{
							ImageContainer ic = UIResourceStorage.getInstance().getImage(heroInfo.characterID, resourceCategory);
							_charaUnitIcons[place].sprite = ic.sprite;
							_charaUnitIcons[place].material = ic.material;
						}
					});
					if (heroImage != null)
					{
						_charaUnitIcons[i].sprite = heroImage.sprite;
						_charaUnitIcons[i].material = heroImage.material;
					}
				}
				// Only the slot whose index equals generalIndex shows the general marker. Every
				// other slot is switched off.
				_charaGeneralIconObj[i].SetActive(i == squadInfo.generalIndex);
			}
		}

		/// <summary>
		/// 残り時間　今季決戦終了まで
		/// </summary>
		/// <param name="pText"></param>
		public static void UpdateTime_UtilSeasonEnd(TextMeshProUGUI pText, bool isShow = true)
		{
			// Visibility is toggled on the text's parent object, not on the text, both here and at
			// the end.
			if (!isShow)
			{
				pText.transform.parent.gameObject.SetActive(false);
				return;
			}

			// 残り時間計算.
			var now = Util.Now;
			int arena_season_id = 100;
			// Without a current season record the end time stays at now, so the remaining time is
			// about zero, the text is empty and the parent is hidden.
			var fix_end_time = now;
			MasterArenaSeasonInfo masterInfo = GameManager.getInstance.master.GetCurrentMasterArenaSeasonByCategory(arena_season_id, now);
			if (masterInfo != null)
			{
				fix_end_time = masterInfo.end_time;
			}
			// Measured against a fresh Util.Now. The band checks below are strict, so exactly ten
			// days falls into the hours band and reads 240時間.
			var timeLeft = fix_end_time - Util.Now;
			// These are component parts, not totals. The lower bands use TotalHours and
			// TotalMinutes, floored, for their leading unit.
			double days = timeLeft.Days;
			double hours = timeLeft.Hours;
			double minutes = timeLeft.Minutes;
			double seconds = timeLeft.Seconds;
			string stringTime = string.Empty;
			// Each band shows its unit in total and the next unit. For example, 12 days and 5 hours
			// shows days and hours, while 9 hours and 30 minutes shows 570 minutes. A second or
			// less yields an empty string, which hides the parent.
			if (timeLeft.Ticks > TimeSpan.TicksPerDay * 10) // 10日以上ある場合
			{
				// 時間が0の場合は表示しない.
				if (hours > 0)
				{
					stringTime += string.Format("{0}日{1}時間", days, hours);
				}
				else
				{
					// The hours argument is not referenced by this format string, so only days
					// appear.
					stringTime += string.Format("{0}日", days, hours);
				}
			}
			else if (timeLeft.Ticks > TimeSpan.TicksPerHour * 10) // 10時間以上ある場合
			{
				// 分が0の場合は表示しない.
				if (minutes > 0)
				{
					stringTime += string.Format("{0}時間{1}分", Math.Floor(timeLeft.TotalHours), minutes);
				}
				else
				{
					stringTime += string.Format("{0}時間", Math.Floor(timeLeft.TotalHours));
				}
			}
			else if (timeLeft.Ticks > TimeSpan.TicksPerMinute * 10) // 10分以上ある場合.
			{
				// 秒数が0の場合は表示しない.
				if (seconds > 0)
				{
					stringTime += string.Format("{0}分{1}秒", Math.Floor(timeLeft.TotalMinutes), seconds);
				}
				else
				{
					stringTime += string.Format("{0}分", Math.Floor(timeLeft.TotalMinutes));
				}
			}
			else if (timeLeft.Ticks > TimeSpan.TicksPerSecond) // 1秒以上ある場合.
			{
				// Under ten minutes only whole seconds are shown. For example, 9 minutes 5 seconds
				// reads 545秒.
				stringTime = string.Format("{0}秒", Math.Floor(timeLeft.TotalSeconds));
			}
			else
			{
				stringTime = string.Empty;
			}

			// テキストに残り時間反映.
			pText.text = stringTime;
			// テキスト非表示コンポーネントをアクティブにする/しないの切り替え.
			pText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(stringTime));
		}

		/// <summary>
		/// ミラティブICON押下時イベント.
		/// </summary>
		private void OnClickMirrativBtn()
		{
			// The popup is parented to the canvas named UIFrontCanvas among the my-page common
			// layer canvases. If no canvas matches, the dialog that returns to the title is shown
			// instead.
			var btn = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas")
														  .FirstOrDefault();
			if (btn != null)
			{
				// The explanation text loads first. The sprite coroutine starts only after that
				// succeeds, and a load failure shows a mini popup on the same canvas.
				UIResourceStorage.getInstance().loadText("mirrativ_explain", (text) =>
				  {
					  this.StartCoroutine(this.loadMirrativSpriteAssetAndOpenPopup(btn, text));
				  }, () =>
				  {
					  DialogUtility.ShowCommmonMiniPopup(btn.transform, "Mirrativの説明が読み込めませんでした。");
				  });
			}
			else
			{
				DialogUtility.ShowErrorDialogBackTitle();
			}
		}

		/// <summary>
		/// UI input is switched off through DemoController for the whole load. The error exits and
		/// the popup callback each switch it back on.
		/// </summary>
		private IEnumerator loadMirrativSpriteAssetAndOpenPopup(GameObject canvas, string text)
		{
			DemoController.changeActiveUI(false);
			// ミラティブのSpriteを読み込む
			var ro = ResourceManager.load<TMPro.TMP_SpriteAsset>("ui/dialog/mirrativ", "mirrativ_sprite_asset");
			// Polls once per frame until the resource request finishes.
			while (!ro.isDone)
			{
				yield return null;
			}
			if (ro == null || ro.isError)
			{
				DialogUtility.ShowCommmonMiniPopup(canvas.transform, "Mirrativの説明が読み込めませんでした。");
				DemoController.changeActiveUI(true);
				yield break;
			}
			var mirrativSpriteAsset = ro.asset<TMP_SpriteAsset>();
			if (mirrativSpriteAsset == null)
			{
				DialogUtility.ShowCommmonMiniPopup(canvas.transform, "Mirrativの説明が読み込めませんでした。");
				DemoController.changeActiveUI(true);
				yield break;
			}

			// Assetが取得できていたらポップアップを生成
			yield return PopupScrollCommon.loadAndCreatePopup(canvas.transform, "<sprite=0>", text, "閉じる", (popup) =>
			{
				if (popup != null)
				{
					popup.setTitleTMProSpriteAsset(mirrativSpriteAsset);
					popup.setContentTMProSpriteAsset(mirrativSpriteAsset);
					// onClickMirrativLink becomes the popup's sequence handler, and it receives
					// its parameters as a string array.
					popup.setOriginalSequenceFunction(this.onClickMirrativLink);

				}
				else
				{
					DialogUtility.ShowCommmonMiniPopup(canvas.transform, "Mirrativの説明が読み込めませんでした。");
				}
				DemoController.changeActiveUI(true);
			});
		}
		private void onClickMirrativLink(string[] param)
		{
			// With fewer than two parameters nothing happens. Otherwise param[1] chooses the text
			// to load: "0" picks the watch text and any other value picks the broadcast text. The
			// loaded content is opened as a URL.
			if (param.Length < 2)
			{
				return;
			}
			string loadFileName = param[1] == "0" ? "mirrativ_watch" : "mirrativ_broadcast";
			UIResourceStorage.getInstance().loadText(loadFileName, (text) =>
			{
				Application.OpenURL(text);
			}, () =>
			{
				// On failure, the canvas is looked up again by name so the mini popup has a
				// parent.
				var btn = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas")
															  .FirstOrDefault();
				DialogUtility.ShowCommmonMiniPopup(btn.transform, "リンクが読み込めませんでした。");
			});
		}

		private void OnClickBattleStart_Online()
		{
			// The tutorial mask is hidden before the coroutine starts, even when an earlier run is
			// still in progress.
			TutorialController.instance.hideTutorialMask();
			this.StartCoroutine(OnClickBattleStart_OnlineCR());
		}

		private IEnumerator OnClickBattleStart_OnlineCR()
		{
			// 多重起動対策.
			if (isProcessBattleStart_Online)
			{
				yield break;
			}
			isProcessBattleStart_Online = true;

			// At tutorial step 30, the step is saved and the coroutine waits on the description
			// dialog before it continues.
			if(GameManager.getInstance.user.TutorialStatus(TUTORIAL.PVP) == 30)
			{
				TutorialController.instance.saveTutorialStep(TUTORIAL.PVP, 30);
				DialogCommon dlg = ShowFirstBattleDescriptionDialog();
				while (dlg != null)
				{
					yield return null;
				}
			}
			// ボタン押下回数.
			UserSaveDataManager.getInstance.savaData_UIHistory.pvpBattle.clickBattleBtnCount++;
			UserSaveDataManager.getInstance.Save(UserSaveDataType.UIHistory);

			// User情報は取れているか？.
			bool isValidUserData = IsUserHerosDataValid();
			if (!isValidUserData)
			{
				// User情報が壊れていたらこの部屋は進めない.
				isProcessBattleStart_Online = false;
				yield break;
			}

			// アリーナ開催時間に入っているかチェック.
			UpdateBattleTimes();
			bool isInBattleTime = IsInPvPBattleTimeValid();
			if (!isInBattleTime)
			{
				// Passing true selects the out-of-hours title.
				ShowBattleTimeDialog(true);
				isProcessBattleStart_Online = false;
				yield break;
			}

			// ここまで来たら進行OKの判定しているのでこのまま進める.
			GameManager.getInstance.battleManager.roomID = string.Empty + _selectIndex;
			GameManager.getInstance.battleManager.battleType = BATTLETYPE.ONLINE;
			AppManager.getInstance.changeScene("NetBattle", true);

			// 多重起動抑止フラグ解除.
			isProcessBattleStart_Online = false;
			yield break;
		}

		/// <summary>
		/// この端末のUserの武将情報がおかしくないか確認する.
		/// </summary>
		/// <returns></returns>
		private bool IsUserHerosDataValid()
		{
			// Looking up the id of each squad hero is the check. Any exception while reading the
			// squad or the heroes counts as invalid data.
			try
			{
				SquadInfo squadInfo = GameManager.getInstance.user.userSquadInfo.getSelectSquad();
				List<long> heroGuids = squadInfo.heros;
				string[] battleHeroIds = new string[heroGuids.Count];
				for (int i = 0; i < heroGuids.Count; i++)
				{
					battleHeroIds[i] = GameManager.getInstance.user.userHeroInfo.getHero(heroGuids[i]).id;
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.StackTrace);
				// Invalid data shows a dialog, and closing it returns to the Title scene.
				DialogUtility.ShowBattleCommonDialog_Close("エラー", "ユーザの武将情報が取得できませんでした\nタイトルにも戻ります。", () =>
				{
					AppManager.getInstance.changeScene("Title", true);
				});
				return false;
			}
			return true;
		}

		/// <summary>
		/// 対戦時間の情報更新.
		/// </summary>
		private void UpdateBattleTimes()
		{
			// The lists are created on first use and cleared on every call, so results never carry
			// over between attempts.
			if (battleDayTimes_Valid == null)
			{
				battleDayTimes_Valid = new List<MasterArenaOpenInfo>();
			}
			if (battleDayTimes_Invalid == null)
			{
				battleDayTimes_Invalid = new List<MasterArenaOpenInfo>();
			}
			battleDayTimes_Valid.Clear();
			battleDayTimes_Invalid.Clear();

			DateTime now = Util.Now;
			List<MasterArenaOpenInfo> arenaOpenList = new List<MasterArenaOpenInfo>();
			arenaOpenList.AddRange(GameManager.getInstance.master.listArenaOpenInfo);
			if (arenaOpenList != null)
			{
				// Scans from the last entry to the first. The pending list is sorted afterwards.
				for (int i = arenaOpenList.Count - 1; i >= 0; i--)
				{
					// 現在日付が対戦時間内ならValidに追加.
					if (now.Ticks >= arenaOpenList[i].start_time.Ticks && now.Ticks <= arenaOpenList[i].end_time.Ticks)
					{
						battleDayTimes_Valid.Add(arenaOpenList[i]);
					}
					// 現在日付が開場時間より前の際はInvalidに追加.
					else if (now.Ticks <= arenaOpenList[i].start_time.Ticks)
					{
						battleDayTimes_Invalid.Add(arenaOpenList[i]);
					}
				}
				// time順にする.
				battleDayTimes_Invalid.Sort((a, b) =>
				{
					if (a.start_time.Ticks == b.start_time.Ticks)
					{
						if (a.end_time.Ticks == b.end_time.Ticks)
						{
							return 0;
						}
						else if (a.end_time.Ticks > b.end_time.Ticks)
						{
							return 1;
						}
						else
						{
							return -1;
						}
					}
					else if (a.start_time.Ticks > b.start_time.Ticks)
					{
						return 1;
					}
					else
					{
						return -1;
					}
				});
			}
		}

		/// <summary>
		/// Returns false only when no window is open and at least one is still to come. With no
		/// windows at all, or only ended ones, it returns true and the battle goes ahead.
		/// </summary>
		private bool IsInPvPBattleTimeValid()
		{
			if (battleDayTimes_Valid != null && battleDayTimes_Invalid != null)
			{
				// 現在対戦時間外
				if (battleDayTimes_Valid.Count <= 0 && battleDayTimes_Invalid.Count > 0)
				{
					return false;
				}
			}
			return true;
		}

		// 対戦時間中かどうか(未開催か現在開催中かどうか)を示すダイアログを表示する.
		private DialogCommon ShowBattleTimeDialog(bool isInvalid)
		{
			// The message is fixed, and isInvalid changes only the title. The close callback does
			// nothing.
			dialogMsg_NotInBattleTime = "現在開催期間外のため\n決戦を行うことができません。\n次回の決戦開催までお待ち下さい。\n";
			string dialogTitle = isInvalid ? "対戦時間外" : "対戦時間中";
			DialogCommon dlg = DialogUtility.ShowBattleCommonDialog_Close(dialogTitle, dialogMsg_NotInBattleTime, () => { });
			dlg.SetMessageAlign(TMPro.TextAlignmentOptions.MidlineGeoAligned);
			return dlg;
		}
		// 対戦時間中かどうか(未開催か現在開催中かどうか)を示すダイアログを表示する.
		private DialogCommon ShowBattleTimeDialog_BetaTest(bool isInvalid)
		{
			// When isInvalid is true, it lists up to four windows from the pending list, otherwise
			// from the open list. Each window shows its start and end in month, day, hour and
			// minute form.
			dialogMsg_NotInBattleTime = "クローズドβテスト期間中の決戦は\n以下の時間帯で開催されます\n";
			if (isInvalid)
			{
				for (int j = 0; j < battleDayTimes_Invalid.Count; j++)
				{
					if (j < BattleTime_ShowCount_Max)
					{
						dialogMsg_NotInBattleTime += "\n" + battleDayTimes_Invalid[j].start_time.ToString("MM月dd日 HH:mm") + "　～　" + battleDayTimes_Invalid[j].end_time.ToString("MM月dd日 HH:mm");
					}
				}
			}
			else
			{
				for (int j = 0; j < battleDayTimes_Valid.Count; j++)
				{
					if (j < BattleTime_ShowCount_Max)
					{
						dialogMsg_NotInBattleTime += "\n" + battleDayTimes_Valid[j].start_time.ToString("MM月dd日 HH:mm") + "　～　" + battleDayTimes_Valid[j].end_time.ToString("MM月dd日 HH:mm");
					}
				}
			}
			string dialogTitle = isInvalid ? "対戦時間外" : "対戦時間中";
			DialogCommon dlg = DialogUtility.ShowBattleCommonDialog_Close(dialogTitle, dialogMsg_NotInBattleTime, () => { });
			dlg.SetMessageAlign(TMPro.TextAlignmentOptions.MidlineGeoAligned);
			return dlg;
		}

		private DialogCommon ShowFirstBattleDescriptionDialog()
		{
			// Returns the dialog so that a caller can wait on it. The description button ignores
			// the result.
			DialogCommon dlg = DialogUtility.ShowBattleCommonDialog_Close(dialogTitle_BattleDescription, dialogMsg_BattleDescription, () => { });
			dlg.SetMessageAlign(TMPro.TextAlignmentOptions.MidlineGeoAligned);
			return dlg;
		}

		private void OnClickDeckEdit()
		{
			MyPageMapMain main = GameManager.getInstance.UI.uiMyPageFooter.main;
			// Switches the my-page main view to the character UI. Once its controller is ready, it
			// opens the hero manager's edit tab.
			main.changeUI(UIControlBase.TYPE.CHARACTER, null, null, false, (ctr) =>
			{
				UIHeroManager heroManager = ctr.GetMainUIScript<UIHeroManager>();
				if (heroManager != null)
				{
					heroManager.changeTab(UIHeroManager.tabState.edit);
				}
			});
		}

		private void OnClickBattleStart_Offline()
		{
			// Offline battles use an empty room ID and load the BattleMain scene instead of
			// NetBattle.
			GameManager.getInstance.battleManager.roomID = string.Empty;
			GameManager.getInstance.battleManager.battleType = BATTLETYPE.OFFLINE;
			AppManager.getInstance.changeScene("BattleMain", true);
		}

		private void OnClickBattleRanking()
		{
			DialogUtility.ShowBattleCommonDialog_Close("全国格付", "全国格付（ランキング）の詳細説明", null);
		}

		private void OnClickBattleDescription()
		{
			ShowFirstBattleDescriptionDialog();
		}

		private void OnClickBattlePVPArenaRank()
		{
			this.StartCoroutine(LoadAndShowBattlePVPArenaRank());
		}

		private IEnumerator LoadAndShowBattlePVPArenaRank()
		{
			// 多重起動対策.
			if (isProcessing_OnClickBattlePVPArenaRank)
			{
				yield break;
			}
			isProcessing_OnClickBattlePVPArenaRank = true;

			// Waits for the dialog to be created. Its single button closes it, and either callback
			// clears the guard flag so the next tap works.
			yield return DialogManager.Instance.CreateDialog<DialogCommon>("BattlePVPArenaRankImageDialog",
				"BattlePVPArenaRankImageDialog",
				(dialog) =>
				{
					DialogCommon dlg = dialog as DialogCommon;
					dlg.SetOneButton("", (btn) =>
					{
						dlg.OnClose();
					});
					// 多重起動解除フラグ.
					isProcessing_OnClickBattlePVPArenaRank = false;
				}, () =>
				{
					// 多重起動解除フラグ.
					isProcessing_OnClickBattlePVPArenaRank = false;
				});
			yield return null;
		}
	}
}
