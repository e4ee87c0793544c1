/*
 * Builds the soul list screen from every soul the user holds at least one of, filters and sorts it
 * with the stored soul sort condition, and hands the result to the view's infinite scroll four
 * icons per row. Each scroll icon is wired back to this controller through three callbacks: click
 * selects a soul and shows its details, init fills the icon with its data, and state change
 * redraws the selection highlight. The sort popup's decide action re-filters from the full list,
 * while the order toggle only re-sorts the current filtered list. Both paths destroy the scroll
 * columns and rebuild them from the top.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lambda {
	/// <summary>
	/// 魂一覧画面のコントローラー.
	/// </summary>
	public class UISoulListController : MonoBehaviour {
		/// <summary>
		/// 表示用ユーザーデータ.
		/// </summary>
		private List<UserEquipCharacterInfo> _userEquipSoulList;

		/// <summary>
		/// 武将リスト向けbaseinfoリスト.
		/// </summary>
		private List<DataInfoBase> _userEquipSoulBaseList = new List<DataInfoBase>();

		/// <summary>
		/// リファイン用配列.
		/// </summary>
		private List<UserEquipCharacterInfo> _refineList = new List<UserEquipCharacterInfo>();

		[Header("SetObj")]
		[SerializeField]
		private UISoulListView _soulListView;
		public UISoulListView soulListView{
			get{ return _soulListView; }
			set { _soulListView = value; }
		}

		/// <summary>
		/// 1行に表示する魂アイコンの数.
		/// </summary>
		private const int ROWCOUNT = 4;

		/// <summary>
		/// 必要なデータが詰め終わったか.
		/// </summary>
		private bool _isFilledData;

		/// <summary>
		/// 魂アイコンで選択されたデータ.
		/// </summary>
		private UserEquipCharacterInfo _selectedData;

		/// <summary>
		/// Awake.
		/// </summary>
		private void Awake() {
			// Hooks the sort controls in Awake, which runs before Start's coroutine builds the
			// list.
			_soulListView.sortButton.onClick.AddListener(() => {
				showSortPopUp();
			});
			_soulListView.sortToggle.onValueChanged.AddListener((bool isAsc) => {
				onClickSortToggle(isAsc);
			});
		}

		/// <summary>
		/// Start.
		/// </summary>
		private void Start() {
			StartCoroutine(startMain());
		}

		/// <summary>
		/// コルーチンStartMain.
		/// </summary>
		/// <returns>The main.</returns>
		private IEnumerator startMain() {
			// Runs synchronously on the coroutine's first step; the yield only ends the coroutine
			// a frame later.
			initialize();
			_isFilledData = true;
			yield return null;
		}

		/// <summary>
		/// ソートポップアップを表示.
		/// </summary>
		private void showSortPopUp() {
			// Picks the front canvas by name from the common layer canvases so the popup is
			// parented above the list.
			GameObject canvasFront = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
			UISortPopUp popUp = UISortPopUp.create(canvasFront.transform, Vector3.zero, 0, true, false);
			popUp.initialize("武将ソート", UserSortInfo.SORT_SCENE.soul, () => {
				onClickDecide();
			}, UISortUtility.decimateHeroSortTypeList, UISortUtility.decimateJobTypeList);


		}

        /// <summary>
        /// Toggle on means ascending; the toggle graphic and the descending label are shown only
        /// for descending, matching initSortUI.
        /// </summary>
        private void onClickSortToggle(bool isAsc) {
			UserSortInfo.SortCondition sortCond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.soul);
            if (isAsc) {
                _soulListView.sortToggle.targetGraphic.enabled = false;
                _soulListView.descTextObj.SetActive(false);
            }
            else {
                _soulListView.sortToggle.targetGraphic.enabled = true;
                _soulListView.descTextObj.SetActive(true);
            }
            // Writes the choice onto the condition object returned for the soul scene.
            sortCond.isAsc = isAsc;

            // Re-sorts the already filtered list without re-filtering, so the filter in effect is
            // kept.
            _refineList = UISortUtility.sortHero(_refineList, sortCond.sortType, sortCond.isAsc);
            _soulListView.sortText.text = UISortUtility.sortTypeDic[sortCond.sortType];

            // Existing columns are destroyed before scrollInit builds new ones for the re-sorted
            // list.
            _soulListView.infiniteScroll.OnDestroyColumn();
            scrollInit();
        }

        /// <summary>
        /// 画面全体の初期化.
        /// </summary>
        private void initialize() {
            UserSortInfo.SortCondition sortCond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.soul);
            // Must run before refineHero, which clones the list that dataSet fills.
            dataSet();

            _refineList = UISortUtility.refineHero(_userEquipSoulList.Clone(), sortCond);
            _refineList = UISortUtility.sortHero(_refineList, sortCond.sortType, sortCond.isAsc);

            _soulListView.initSortUI(sortCond);
            _soulListView.initSelectedCharaInfo();
            scrollInit();
            _soulListView.initialize();
        }

		/// <summary>
		/// 絞り込み・ソートの決定時.
		/// </summary>
		private void onClickDecide() {
            UserSortInfo.SortCondition sortCond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.soul);
            // The selection is dropped because the new filter may exclude the selected soul; the
            // detail panel returns to its unknown state.
            _selectedData = null;
			_soulListView.initSelectedCharaInfo();

			_refineList = UISortUtility.refineHero(_userEquipSoulList.Clone(), sortCond);
			_refineList = UISortUtility.sortHero(_refineList, sortCond.sortType, sortCond.isAsc);
			_soulListView.sortText.text = UISortUtility.sortTypeDic[sortCond.sortType];

			_soulListView.infiniteScroll.OnDestroyColumn();
			scrollInit();
		}

		/// <summary>
		/// 魂一覧のスクロール初期化.
		/// </summary>
		private void scrollInit() {
			
			// Cleared first so stale items from the previous list don't remain.
			_userEquipSoulBaseList.Clear();
			for(int i = 0;i< _refineList.Count;i++) {
				_userEquipSoulBaseList.Add(_refineList[i]);
			}

			// Ceiling division: 10 souls give 10 / 4 = 2 with remainder 2, so 3 columns; 8 souls
			// give exactly 2.
			int column = _refineList.Count / ROWCOUNT;
			if(_refineList.Count % ROWCOUNT != 0) {
				column++;
			}
            // An empty list gives 0 columns, which is raised to 1.
            if (column == 0) {
                column = 1;
            }
			_soulListView.setMaxColumn(column);

			string prefab = "Prefabs/UI/Hero/UISoulIcon";
			GameObject go = (GameObject)LoadManager.load(prefab);
			// setCharaIconInit is applied to each icon the scroll creates.
			_soulListView.scrollInit(go, _userEquipSoulBaseList, ROWCOUNT, setCharaIconInit);

			_soulListView.initScrollPosition();
		}	

		/// <summary>
		/// アイコンのセット.
		/// </summary>
		/// <param name="icon">UIBaseInfo.</param>
		private void setCharaIconInit(UIBaseInfo icon) {
			// Casts assume the loaded prefab's UIBaseInfo component is a UISoulIcon.
			UISoulIcon charaIcon = (UISoulIcon)icon;
			charaIcon.setOnClick(onClickIcon);
			charaIcon.setInitIconAction(setCharaIconInfo);
			charaIcon.setStateChangeAction(onUpdate);
		}

		/// <summary>
		/// アイコンのクリック.
		/// </summary>
		/// <param name="icon">Icon.</param>
		private void onClickIcon(UIBaseInfo icon) {
			UISoulIcon charaIcon = (UISoulIcon)icon;
			UserEquipCharacterInfo data = (UserEquipCharacterInfo)charaIcon.soulData;

			_selectedData = data;
			// The clicked soul is passed as both arguments, so the view's late-image check
			// compares it with itself.
			_soulListView.setSelectedCharaInfo(_selectedData, data);
		}

		/// <summary>
		/// キャラクターアイコン情報.
		/// </summary>
		/// <param name="icon">Icon.</param>
		/// <param name="data">Data.</param>
		private void setCharaIconInfo(UIBaseInfo icon, DataInfoBase data) {
			UISoulIcon charaIcon = (UISoulIcon)icon;
			charaIcon.soulIconSetting(data);

			// Column refresh follows each icon fill.
			_soulListView.infiniteScroll.UpdateColumn();
		}

		/// <summary>
		/// 状態更新.
		/// </summary>
		/// <param name="icon">Icon.</param>
		private void onUpdate(UIBaseInfo icon) {
			UISoulIcon charaIcon = (UISoulIcon)icon;
			UserEquipCharacterInfo data = (UserEquipCharacterInfo)charaIcon.soulData;
			// The icon compares its own data with the current selection to decide its highlight.
			charaIcon.setSelectedObj(_selectedData);
		}

		/// <summary>
		/// 画面に表示するデータを配列に詰める.
		/// </summary>
		private void dataSet() {

			// Rebuilt from scratch each call.
			_userEquipSoulList = new List<UserEquipCharacterInfo>();

			UserHeroSoulInfo data = GameManager.getInstance.user.userHeroSoulInfo;
			foreach(var soul in data.Souls) {
				// Souls with a count of zero or below are skipped.
				bool isFind = soul.Value.num > 0;
				if (!isFind) continue;
				UserEquipCharacterInfo userCharaInfo = new UserEquipCharacterInfo();
				// Only the hero id and soul count are copied into the display entry.
				userCharaInfo.characterId = soul.Value.heroID;
				userCharaInfo.soulAmount = soul.Value.num;
				_userEquipSoulList.Add(userCharaInfo);
 			}
		}
	}
}
