/*
 * Shows a popup where the player chooses owned specialty items for one hero and previews the
 * hero's new friendship level before a confirm dialog hands them over. `create` builds the popup
 * and sets the page title. `initialize` stores the hero and callback, loads the cut-in image,
 * draws the current level through `initInfo`, wires the buttons, then fills the scroll through
 * `setData` and `scrollInit`. Clicking an icon opens a quantity dialog, and its result edits
 * `_selectedDataCountDic`. `updateInfo` then recomputes the summed experience with `getSumExp` and
 * redraws the gauge and levels. `resetAction` clears the selection and, after items were handed
 * over, rebuilds the item list and scroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
	/// <summary>
	/// 武将側の、絆レベルを上げるためのポップアップ
	/// </summary>
	public class UIHeroConcededView : BGManagedPopup
	{
		[SerializeField] UIHeroInfomationsViewer _infomationsViewer;

		[SerializeField] Image _charaCutIn;

		/// <summary>
		/// Its width, not its fill amount, shows progress: it is set from the in-level ratio times
		/// MAXWIDTH.
		/// </summary>
		[SerializeField] Image _friendshipGauge;       // 今の経験値
		[SerializeField] TextMeshProUGUI _nowFriendshipExp;
		[SerializeField] TextMeshProUGUI _needFriendshipExp;
		[SerializeField] TextMeshProUGUI _friendshipRemaining;

		[SerializeField] TextMeshProUGUI _beforeFriendshipLevel;
		[SerializeField] TextMeshProUGUI _afterFriendshipLevel;
		[SerializeField] GameObject _upIcon;

		[SerializeField] CustomButton _concededBtn;
		[SerializeField] CustomButton _resetBtn;

		[SerializeField] TextMeshProUGUI _concededBtnText;

		[SerializeField] InfiniteScroll _infiniteScroll;
		[SerializeField] ItemControllerLimited _itemControllerLimited;
		[SerializeField] ScrollRect _scrollRect;

		public const string Prefab_Path_HeroConceded = "Prefabs/UI/Hero/HeroConceded";

		/// <summary>
		/// Pairs an id that is fixed at construction with a count that can be changed later.
		/// </summary>
		public class SelectedCountData
		{
			private int m_id;
			private int m_count;

			public SelectedCountData(int id , int count)
			{
				m_id = id;
				m_count = count;
			}

			public int id {
				get{
					return m_id;
				}
			}

			public int count {
				get{
					return m_count;
				}
				set{
					m_count = value;
				}				
			}
		}

		/// <summary>
		/// Holds the same entries as `_userEquipLocalSpecialityList`, typed as the base class the
		/// infinite scroll takes. It is refilled in `scrollInit`.
		/// </summary>
		private List<DataInfoBase> _userEquiplocalSpecialityBaseList = new List<DataInfoBase>();
		private List<EquipMaterialInfo> _selectedMaterialList = new List<EquipMaterialInfo>();
		/// <summary>
		/// Keyed by item id. The values are new EquipMaterialInfo objects that hold the chosen
		/// amount, not the inventory entries. Its Count decides whether the conceded button is
		/// enabled, whether the after-level text shows and whether more items may be picked.
		/// </summary>
		private Dictionary<int, EquipMaterialInfo> _selectedDataCountDic = new Dictionary<int, EquipMaterialInfo>();
		/// <summary>
		/// Icons per scroll row.
		/// </summary>
		private const int ROWCOUNT = 4;
		/// <summary>
		/// The most distinct item types that can be selected at once.
		/// </summary>
		private const int MAXCOUNT = 10;
		/// <summary>
		/// Width of a full gauge; computed widths are capped at this value.
		/// </summary>
		private const int MAXWIDTH = 240;

		/// <summary>
		/// Experience multiplier for an item whose area differs from the hero's; SAMEAREA applies
		/// when they match.
		/// </summary>
		private const float OTHERAREA = 0.4f;
		private const float SAMEAREA = 1.0f;

		/// <summary>
		/// In-level experience and that level's maximum. They are passed on to the confirm dialog.
		/// </summary>
		private int _nowSumExp;
		private int _nextLvExp;
		private System.Action callBack;
		private UserEquipCharacterInfo _heroInfo;
		/// <summary>
		/// Rebuilt from zero by each `getSumExp` call.
		/// </summary>
		private int _sum;        // 合計経験値

		private List<EquipMaterialInfo> _userEquipLocalSpecialityList;

		void Awake()
		{
			// The handler first checks `this == null`, which catches a destroyed popup through
			// Unity's object equality, and then returns NextCall so the next registered handler
			// runs. Otherwise it closes the popup, restores the hero list title and runs the
			// callback given to `initialize`.
			var uiBackButton = GameManager.getInstance.UI.uiBackButton;
			uiBackButton.setBackButtonFunction
			(
				// View生成時に設定した関数を実行致します。
				() =>
				{
					if (this == null) {
						return UIBackButton.FunctionState.NextCall;
					}

					OnClose( null );

					UIPageTitleUtility.setPage("武将一覧", "所持している武将を確認");

					if(callBack != null) callBack();

					return UIBackButton.FunctionState.Success;
				}
			);
		}

		public static UIHeroConcededView create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
		{
			// `isAutoDestroy` is set, and `sizeDelta` is zeroed so the rect follows its anchors.
			var newPopup = CreatePopup<UIHeroConcededView>(Prefab_Path_HeroConceded, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
			
			newPopup.isAutoDestroy = true;
			newPopup.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

			UICommonHeader uiCommonHeader = GameManager.getInstance.UI.uiCommonHeader;

			UIPageTitleUtility.setPage("武将献上", "特産品を消費して武将との絆を強化");


			return newPopup;
		}

		/// <summary>
		/// Reads `_heroInfo`, so it can only run after `initialize`. When the hero's friendship
		/// level is 5, the label text is replaced with the max-level text.
		/// </summary>
		public void setBtnState(CustomButton btn, TextMeshProUGUI btnText, bool isActive)
		{
			btn.interactable = isActive;
			btnText.color = (isActive) ? new Color32(255, 247, 205, 255) : new Color32(200, 200, 200, 128);
			UserHeroInfo userHeroInfo = GameManager.getInstance.user.userHeroInfo;
			HeroInfo hData = userHeroInfo.getHero(_heroInfo.guid);
			if(hData.friendshipLevel == 5)
			{
				btnText.text = "最大Lv";
			}
		}


		/// <summary>
		/// 情報更新
		/// </summary>
		private void updateInfo()
		{
			// Shows the projected state: the stored friendship exp plus `_sum` goes through
			// `getFriendshipLevelInfoFromExp`. For example, 150 of 200 in-level exp gives 0.75 ×
			// 240 = 180 width. The hero must be in the list, because `result` is dereferenced
			// right away.
			List<HeroInfo> heros = GameManager.getInstance.user.userHeroInfo.heros;
			var result = heros.FirstOrDefault(n => n.guid == _heroInfo.guid);

			// 選択した素材の合計の取得
			getSumExp();

			var levelInfo = result.getFriendshipLevelInfoFromExp(result.friendshipExp + _sum);
			_nowSumExp = levelInfo.in_level_exp;
			_nextLvExp = levelInfo.in_level_exp_max;

			// 現在の絆レベルからグレージのサイズ設定		
			_friendshipGauge.rectTransform.sizeDelta = new Vector2((hasGauge(_nowSumExp, _nextLvExp) * MAXWIDTH) > MAXWIDTH ? MAXWIDTH : hasGauge(_nowSumExp, _nextLvExp) * MAXWIDTH, _friendshipGauge.rectTransform.sizeDelta.y);
			
			// あと XXX 絆で次のレベルになれる
			_friendshipRemaining.text = "あと" + levelInfo.next_level_exp_need;

			// 選択中の時だけ変化させる
			bool isSelect = (_selectedDataCountDic.Count == 0) ? false : true;

			// The after-level appears only while at least one item is selected.
			_afterFriendshipLevel.text = (isSelect) ? "絆Lv." + levelInfo.level : string.Empty;

			// 絆レベルの矢印 , レベルアップした時だけ表示させます。
			_upIcon.SetActive(levelInfo.level > result.friendshipLevel);
		}

		/// <summary>
		/// Draws the hero with no selection. It uses only the stored exp, sets the before-level
		/// text, clears the after-level text and the up arrow, and disables the conceded button.
		/// `initialize` and `resetAction` both call it.
		/// </summary>
		private void initInfo()
		{
			List<HeroInfo> heros = GameManager.getInstance.user.userHeroInfo.heros;
			var result = heros.FirstOrDefault(n => n.guid == _heroInfo.guid);
			var levelInfo = result.getFriendshipLevelInfoFromExp(result.friendshipExp);
			_nowSumExp = levelInfo.in_level_exp;
			// 現在の絆レベルから作成・・・現在の経験値から
			_nextLvExp = levelInfo.in_level_exp_max;
			
			// 現在の絆レベルからグレージのサイズ設定
			
			_friendshipGauge.rectTransform.sizeDelta = new Vector2((hasGauge(_nowSumExp, _nextLvExp) * MAXWIDTH) > MAXWIDTH ? MAXWIDTH : hasGauge(_nowSumExp, _nextLvExp) * MAXWIDTH, _friendshipGauge.rectTransform.sizeDelta.y);

			// 現在の絆レベルから
			_friendshipRemaining.text = "あと" + levelInfo.next_level_exp_need;
			// 特産品レベルアップ できる基準のLvを表示
			_beforeFriendshipLevel.text = "絆Lv." + result.friendshipLevel;	// 今の絆
			// 以降の表示
			_afterFriendshipLevel.text = string.Empty;						// 上がった後の絆レベル

			// 絆レベルの矢印
			_upIcon.SetActive(false);

			// 献上ボタン
			setBtnState(_concededBtn, _concededBtnText, false);

			// Refreshes the visible icons so they drop any selection marks.
			_infiniteScroll.UpdateColumn();
		}

		/// <summary>
		/// The order of steps matters. `_heroInfo` must be set before `initInfo`, because
		/// `setBtnState` reads it. `setData` must run before `scrollInit`, which reads the list it
		/// builds.
		/// </summary>
		public void initialize(UserEquipCharacterInfo heroInfo, System.Action callBack)
		{
			this._heroInfo = heroInfo;
			this.callBack = callBack;

			UIResourceStorage resourceStorage = UIResourceStorage.getInstance();
			var jobInfoList = GameManager.getInstance.master.dicJobInfo;
			var characterInfoList = GameManager.getInstance.master.dicCharacterInfo;


			var hero =  GameManager.getInstance.user.userHeroInfo.getHero(_heroInfo.guid);

			_infomationsViewer.setCharacterInfo(hero.guid);

			UIResourceStorage.ImageResourceCategory resourceCategory = (hero.isAwaken) ? UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn : UIResourceStorage.ImageResourceCategory.CharaCutIn;
			// A cached image comes back right away. Otherwise the load callback sets the sprite
			// later, and it skips the assignment if the Image has been destroyed.
			var cacheImage = resourceStorage.getImageWithLoad(hero.characterID, resourceCategory, () =>
			{
				if(_charaCutIn == null) {
					return;
				}
				ImageContainer image = resourceStorage.getImage(hero.characterID, resourceCategory);
				if(image != null) {
					_charaCutIn.sprite = image.sprite;
				}
				return;
			});
			if(cacheImage != null) {
				_charaCutIn.sprite = cacheImage.sprite;
			}
			
			initInfo();

			// 献上ボタンをクリックした時、献上確認のダイアログを開く
			_concededBtn.onClick.AddListener(() =>
				{
					// The dialog gets the selection collections themselves, the current gauge
					// values, `_sum`, and `resetAction` to call when it finishes. If no canvas
					// named UIFrontCanvas exists, an error dialog is shown instead.
					var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
					if( canvas != null )
					{
						var confirm = UIHeroConcededDialog.create(canvas.transform, Vector3.zero, 0, true);
						confirm.initialize(_heroInfo, _nowSumExp, _nextLvExp, _selectedMaterialList, _selectedDataCountDic, _sum, resetAction);
					}
					else
					{
						DialogUtility.ShowErrorDialogBackTitle();
					}
				}
			);

			_resetBtn.onClick.AddListener(() =>
				{
					// A reset without handing over clears the selection only; the item list and
					// scroll stay as they are.
					resetAction(false);
				}
			);
			
			setData();

			scrollInit();
		}

		/// <summary>
		/// データの初期化
		/// </summary>
		private void setData()
		{
			// Sorting by userItemId keeps the icon order stable. Only SPECIALITY items with num >
			// 0 are kept, each as a new EquipMaterialInfo whose id is parsed from the string
			// itemId.
			List<ItemInfo> local = GameManager.getInstance.user.userItemInfo.itemList;

			local = local.OrderBy(n => n.userItemId).ToList();
			// 絆レベルを上げるためのUIに移行するデータの取得
			_userEquipLocalSpecialityList = new List<EquipMaterialInfo>();
			foreach( ItemInfo info in local )
			{
				bool isSpecality = (info.itemCategory == ITEMCATEGORY.SPECIALITY) ? true : false;
				bool hasItem = (info.num > 0) ? true : false;
				if( isSpecality && hasItem )
				{
					var materialSpecialtyInfo = new EquipMaterialInfo();
					materialSpecialtyInfo.id 			= Util.TryParseToInt(info.itemId, 0);
					materialSpecialtyInfo.itemAmount 	= info.num;
					_userEquipLocalSpecialityList.Add(materialSpecialtyInfo);
				}
			}
		}

		/// <summary>
		/// When isConceded is true, the inventory amounts have changed. The list is rebuilt from
		/// the inventory, and the old columns are destroyed before the scroll is rebuilt.
		/// </summary>
		private void resetAction(bool isConceded)
		{
			_selectedDataCountDic.Clear();
			_selectedMaterialList.Clear();

			initInfo();

			if(isConceded)
			{
				setData();

				_infiniteScroll.OnDestroyColumn();
				scrollInit();
			}
		}

		/// <summary>
		/// スクロールビューの初期化
		/// </summary>
		private void scrollInit()
		{
			_userEquiplocalSpecialityBaseList.Clear();

			foreach(EquipMaterialInfo data in _userEquipLocalSpecialityList)
			{
				_userEquiplocalSpecialityBaseList.Add(data);
			}

			// Rows are the item count divided by ROWCOUNT, rounded up, with at least one. For
			// example, 9 items gives 2 + 1 = 3 rows, and 0 items gives 1 row.
			int maxRow = _userEquipLocalSpecialityList.Count / ROWCOUNT;
			if(_userEquipLocalSpecialityList.Count % ROWCOUNT != 0)
			{
				maxRow ++;
			}

			if(maxRow == 0)
			{
				maxRow = 1;
			}
			// 武将特産品最大行数
			_itemControllerLimited.setMax(maxRow);

			string path = "Prefabs/UI/Hero/UISpecialityIcon";


			var orig = (GameObject)LoadManager.load(path);

			// `setItemIconInit` runs for each icon the scroll creates.
			_infiniteScroll.initialize(orig.GetComponent<UIBaseInfo>(), _userEquiplocalSpecialityBaseList, ROWCOUNT, setItemIconInit);

			initScrollPosition();
		}

		/// <summary>
		/// 武将特産品アイコン初期化
		/// </summary>
		/// <param name="icon"></param>
		private void setItemIconInit(UIBaseInfo icon)
		{
			//アイコンをクリックした時
			UISpecialityIcon iconConv = (UISpecialityIcon)icon;
            // Each icon gets three callbacks: click selects amounts, init binds data through
            // `setCharaIconInfo`, and state change lets `onUpdate` pass on the selection.
            iconConv.setOnClick(onClickIcon);
			//自前Initイベントの登録
			iconConv.setInitIconAction(setCharaIconInfo);
			iconConv.setStateChangeAction(onUpdate);
		}

		private void setCharaIconInfo(UIBaseInfo icon, DataInfoBase data)
		{
			EquipMaterialInfo itemData = (EquipMaterialInfo)data;
			UISpecialityIcon conv = (UISpecialityIcon)icon;
			conv.setIcon(itemData, _heroInfo);
		}

		/// <summary>
		/// 武将特産品アイコンをクリックした時
		/// </summary>
		/// <param name="icon"></param>
		private void onClickIcon(UIBaseInfo icon)
		{
			// Nothing opens at friendship level 5. Nothing opens either once MAXCOUNT distinct
			// items are selected, and that includes changing an item that is already selected.
			var iconConv = (UISpecialityIcon)icon;
			var itemData = (EquipMaterialInfo)iconConv.itemData;

			var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(_heroInfo.guid);
			if(heroInfo.friendshipLevel != 5 && _selectedDataCountDic.Count < MAXCOUNT)
			{
				//量を決めるダイアログ
				var specialityNumber = SpecialityValueSelectDialog.create(this.transform, Vector3.zero, 0, true);
				List<ItemInfo> iteninfoList = GameManager.getInstance.user.userItemInfo.itemList;
				// The inventory entry is matched by the item id as a string, because itemId is
				// stored as text.
				ItemInfo itemInfo = iteninfoList.FirstOrDefault( n => n.itemId == itemData.id.ToString());
				specialityNumber.initialize(itemInfo, _heroInfo.characterId ,
				(num) =>
				{
					//数を設定し直します。
					if(num == 0)
					{
						//すでに選択されている場合は、リストから消します。
						if(_selectedDataCountDic.ContainsKey(itemData.id))
						{
							_selectedDataCountDic.Remove(itemData.id);
							_selectedMaterialList.Remove(itemData);
						}
					}
					else
					{
						if(_selectedDataCountDic.ContainsKey(itemData.id))
						{
							//すでに選択されているものの場合。数を変更してください。
							_selectedDataCountDic[itemData.id].itemAmount = num;
						}
						else
						{
							//選択されていないものの場合は、数を追加してください。
							EquipMaterialInfo materialSpecialtyInfo = new EquipMaterialInfo();
							materialSpecialtyInfo.id 			= itemData.id;
							materialSpecialtyInfo.itemAmount 	= num;
							_selectedDataCountDic.Add(itemData.id, materialSpecialtyInfo);
						}
					}

					// 情報更新
					updateInfo();
					// ボタンの状態更新
					setBtnState(_concededBtn, _concededBtnText, (_selectedDataCountDic.Count > 0) ? true : false);
					_infiniteScroll.UpdateColumn();
				});
			}
		}

		/// <summary>
		/// 選択中の絆経験値量の取得
		/// </summary>
		private void getSumExp()
		{
			// Each selected item adds master Value1 × amount × area factor, truncated to int per
			// item. The factor is SAMEAREA when the hero's master area equals the item's Value2
			// read as an AREAID, with OTHER given as the fallback. For example, Value1 50, amount
			// 3 and another area give 150 × 0.4 = 60.
			_sum = 0;

			var myCharaData = GameManager.getInstance.master.dicCharacterInfo[_heroInfo.characterId];
			var itemInfoList = GameManager.getInstance.master.dicItemInfo;

			foreach( KeyValuePair<int, EquipMaterialInfo> data in _selectedDataCountDic )
			{
				float area = (myCharaData.area == Util.TryParseToEnum(itemInfoList[data.Value.id.ToString()].Value2, AREAID.OTHER)) ? SAMEAREA : OTHERAREA;
				float itemExp = GameManager.getInstance.master.dicItemInfo[data.Value.id.ToString()].Value1 * data.Value.itemAmount * area;
				_sum += (int)itemExp;

			}
		}

		private void onUpdate(UIBaseInfo icon)
		{
			var iconConv = (UISpecialityIcon)icon;
			EquipMaterialInfo selectItemData = (EquipMaterialInfo)iconConv.itemData;

			// A selected item's icon receives the whole dictionary, and any other icon gets null.
			// The icon decides what to display from that.
			if(_selectedDataCountDic.ContainsKey(selectItemData.id) == true)
			{
				iconConv.setUpdateAction( _selectedDataCountDic );
			}
			else
			{
				iconConv.setUpdateAction( null );
			}
		}

		/// <summary>
		/// ゲージを持っているか判定
		/// </summary>
		/// <param name="amount">現在値</param>
		/// <param name="maxAmount">完遂時の値</param>
		public float hasGauge(int amount, int maxAmount)
		{
			// Returns 0 for zero or negative amounts. A positive amount with maxAmount 0 gives
			// float infinity, which the width cap in the callers turns into MAXWIDTH.
			return (amount > 0) ? ((float)amount / maxAmount) : 0f;
		}

		/// <summary>
		/// スクロールバーを一番上へ移動させます。
		/// </summary>
		public void initScrollPosition()
		{
			// In a Unity ScrollRect, a vertical normalized position of 1 is the top.
			_scrollRect.verticalNormalizedPosition = 1.0f;
		}
	}
}
