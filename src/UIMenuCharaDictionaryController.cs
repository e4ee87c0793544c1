/*
 * Builds a character dictionary screen from the user's hero summaries. It shows them in an
 * infinite-scroll grid of four icons per row, and fills a detail pane for whichever icon was last
 * clicked. Start runs initialize, which turns each summary into a DictionaryCharacterInfo and
 * wires the info, sort and order controls. It then calls scrollInit, which filters, refines and
 * sorts that list by the stored hero-dictionary sort condition and hands it to the scroll with
 * per-icon callbacks. Clicks change the shared _refineCharaList selection flags and _selectedData.
 * Late image loads compare captured ids before applying, so they don't overwrite newer content.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	public class UIMenuCharaDictionaryController : MonoBehaviour
	{
		/// <summary>
		/// Inspector-assigned view; every method dereferences it without a null check, so the
		/// prefab must have it set.
		/// </summary>
		[SerializeField, Header("[Set Obj]")] private UIMenuCharaDictionaryView _charaDictionaryView = null;
		/// <summary>
		/// Every hero entry, built once in initialize; scrollInit derives each displayed list from
		/// it.
		/// </summary>
		private List<DictionaryCharacterInfo> _charaDictionaryList = null;
		/// <summary>
		/// The same entries as _refineCharaList typed as DataInfoBase for the scroll; it is cleared
		/// and refilled on every scrollInit, not replaced.
		/// </summary>
		private List<DataInfoBase> _charaDictionaryInfoBaseList = new List<DataInfoBase>();
		/// <summary>
		/// Currently displayed, filtered and sorted list; selection flags are cleared across it on
		/// each click.
		/// </summary>
		private List<DictionaryCharacterInfo> _refineCharaList = null;
		/// <summary>
		/// Last clicked entry, null until the first click; async cut-in callbacks compare its id to
		/// decide whether a finished load still applies.
		/// </summary>
		private DictionaryCharacterInfo _selectedData = null;

		/// <summary>
		/// Display labels keyed by enum value.
		/// </summary>
		private Dictionary<SORTTYPE, string> sortTypeList = new Dictionary<SORTTYPE, string>()
		{
				{ SORTTYPE.RARITY, "レアリティ順" },
				{ SORTTYPE.COST, "指揮値順" },
				{ SORTTYPE.NAME, "名前（よみ）順" },
		};

		private Dictionary<HEROSEXTYPE, string> sexList = new Dictionary<HEROSEXTYPE, string>()
		{
				{ HEROSEXTYPE.MAN, "男性" },
				{ HEROSEXTYPE.WOMAN, "女性" },
		};

		private Dictionary<AREAID, string> localityList = new Dictionary<AREAID, string>()
		{
				{ AREAID.HOKKAIDO, "北海道" },
				{ AREAID.TOHOKU, "東北" },
				{ AREAID.KANTO, "関東" },
				{ AREAID.KOSINETSU_HOKURIKU, "甲信越・北陸" },
				{ AREAID.CHUBU, "中部" },
				{ AREAID.KINKI, "近畿" },
				{ AREAID.CHUGOKU, "中国" },
				{ AREAID.SIKOKU, "四国" },
				{ AREAID.KYUSHU_OKINAWA, "九州・沖縄" },
				{ AREAID.OTHER, "ほか" },
		};
		/// <summary>
		/// Icons per row, used both for the scroll's column count and for the row count computed in
		/// scrollInit.
		/// </summary>
		private const int ROWCOUNT = 4;
		private const string ASCENDING = "昇順";
		private const string DESCENDING = "降順";

		private Action _callBack = null;

		// 状態
		public enum CHARASTATE
		{
			/// <summary>
			/// Fallback when HeroStatus does not parse; such entries show the shared unknown image
			/// and no type or cost.
			/// </summary>
			UNK,
			SOUL,
			COMMANDER,
			AWAKEN,
		}

		/// <summary>完了を通知するコールバック</summary>
		public Action callBack
		{
			get
			{
				return _callBack;
			}
			set
			{
				_callBack = value;
			}
		}

		/// <summary>
		/// Runs initialize once, before the first frame this component is active, so callers of
		/// createInstance get the controller before it fills itself.
		/// </summary>
		private void Start()
		{
			initialize();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void initialize()
		{
			// If the summary dictionary is null the list stays empty, and scrollInit still sets
			// one empty row.
			_charaDictionaryList = new List<DictionaryCharacterInfo>();

			Dictionary<string, UserHeroSummaryInfo> summaryInfo = GameManager.getInstance.user.dicUserHeroSummaryInfo;
			if (summaryInfo != null)
			{
				foreach (KeyValuePair<string, UserHeroSummaryInfo> info in summaryInfo)
				{
					DictionaryCharacterInfo charaInfo = new DictionaryCharacterInfo();
					charaInfo.characterID = info.Value.HeroID;
					// HeroStatus text is parsed to a CHARASTATE, with UNK when parsing fails.
					charaInfo.charaState = Util.TryParseToEnum(info.Value.HeroStatus, CHARASTATE.UNK);
					_charaDictionaryList.Add(charaInfo);
				}
			}

			// Opens the detail popup for _selectedData on the front canvas, or shows the
			// back-to-title error dialog if that canvas is missing; resetInfo keeps the button
			// disabled until an owned character is selected.
			_charaDictionaryView.infoBtn.onClick.AddListener(() =>
			{
				GameObject canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
				if (canvas != null)
				{
					DictionaryInfoPopup.createPopup(canvas.transform, _selectedData);
				}
				else
				{
					DialogUtility.ShowErrorDialogBackTitle();
				}
			});

			// Puts the detail pane into its no-selection state before the grid is first filled.
			resetInfo();

			_charaDictionaryView.sortPopUpBtn.onClick.AddListener(onClickSortPopUpBtn);

			UserSortInfo.SortCondition cond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.heroDictionary);

			_charaDictionaryView.orderText.text = cond.isAsc ? ASCENDING : DESCENDING;
			_charaDictionaryView.descObj.SetActive(!cond.isAsc);

			// isOn is set before the listener is added, so this initial assignment does not run
			// the handler and rebuild the scroll twice.
			_charaDictionaryView.orderToggle.isOn = cond.isAsc;
			_charaDictionaryView.orderToggle.onValueChanged.AddListener((isAsc) =>
			{
				if (isAsc)
				{
					_charaDictionaryView.orderText.text = ASCENDING;
					_charaDictionaryView.descObj.SetActive(false);
				}
				else
				{
					_charaDictionaryView.orderText.text = DESCENDING;
					_charaDictionaryView.descObj.SetActive(true);
				}

				// The handler writes isAsc to the condition that scrollInit reads back, so that
				// write must reach the stored condition for the new order to show.
				UserSortInfo.SortCondition c = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.heroDictionary);
				c.isAsc = isAsc;

				scrollInit();
			});

			scrollInit();
		}

		/// <summary>
		/// スクロールの初期設定
		/// </summary>
		private void scrollInit()
		{
			// Drops entries whose master record has book_flg false; the indexer expects every
			// characterID to exist in dicCharacterInfo.
			List<DictionaryCharacterInfo> charaList = Util.Clone(_charaDictionaryList).Where(x => GameManager.getInstance.master.dicCharacterInfo[x.characterID].book_flg).ToList();

			UserSortInfo.SortCondition cond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.heroDictionary);

			_charaDictionaryView.sortText.text = UISortUtility.sortTypeDic[cond.sortType];

			// Refine filters by the condition first, and the sort then orders only the remaining
			// entries.
			charaList = UISortUtility.refineDicHero(charaList, cond);
			charaList = UISortUtility.sortDicHero(charaList, cond.sortType, cond.isAsc);

			_refineCharaList = charaList;

			// Refilled in the same order as _refineCharaList so scroll indexes match the sorted
			// order.
			_charaDictionaryInfoBaseList.Clear();
			_refineCharaList.ForEach((chara) =>
			{
				_charaDictionaryInfoBaseList.Add(chara);
			});

			// Rounds up to whole rows of ROWCOUNT: 9 entries gives 9/4 = 2 plus 1 for the
			// remainder, so 3 rows; 8 gives 2; 0 to 3 entries give 0, forced to 1.
			int rowCount = _refineCharaList.Count / ROWCOUNT;

			if (rowCount == 0)
			{
				rowCount = 1;
			}
			else if (_refineCharaList.Count % ROWCOUNT > 0)
			{
				rowCount += 1;
			}

			_charaDictionaryView.itemControllerLimited.setMax(rowCount);

			string prefabName = "Prefabs/UI/Menu/UICharaDictionaryIcon";
			GameObject prefab = (GameObject)LoadManager.load(prefabName);

			// Existing columns are torn down before initialize rebuilds them with ROWCOUNT columns
			// and setCharaIconInit as the per-icon setup.
			_charaDictionaryView.infiniteScroll.OnDestroyColumn();
			_charaDictionaryView.infiniteScroll.initialize(prefab.GetComponent<UIBaseInfo>(), _charaDictionaryInfoBaseList, ROWCOUNT, setCharaIconInit);
		}

		/// <summary>
		/// コンテンツアイコンの表示設定
		/// </summary>
		/// <param name="icon">コンテンツアイコン</param>
		private void setCharaIconInit(UIBaseInfo icon)
		{
			// Casts assume the prefab's UIBaseInfo component is a UICharaDictionaryIcon holding a
			// DictionaryCharacterInfo.
			UICharaDictionaryIcon charaIcon = (UICharaDictionaryIcon)icon;
			DictionaryCharacterInfo chara = (DictionaryCharacterInfo)charaIcon.charaData;

			// Click goes to setOnClickItemIcon, drawing to charaIconSet and state changes to
			// onUpdate.
			charaIcon.setOnClick(setOnClickItemIcon);
			charaIcon.setInitIconAction(charaIconSet);
			charaIcon.setStateChangeAction(onUpdate);

			charaIcon.button.onClick.AddListener(() =>
			{
				charaIcon.onClickItemIcon();
			});
		}

		/// <summary>
		/// 状態更新
		/// </summary>
		private void onUpdate(UIBaseInfo icon)
		{
			List<DictionaryCharacterInfo> charaList = _refineCharaList.Where(n => !n.isSelected).ToList();

			//枠解除表示チェンジ
			foreach (DictionaryCharacterInfo butt in charaList)
			{
				butt.isSelected = false;
			}

			UICharaDictionaryIcon charaIcon = (UICharaDictionaryIcon)icon;
			DictionaryCharacterInfo charaData = (DictionaryCharacterInfo)charaIcon.charaData;

			// The selection frame mirrors the entry's isSelected flag.
			charaIcon.selectObj.SetActive(charaData.isSelected);
		}

		/// <summary>
		/// コンテンツアイコンの設定
		/// </summary>
		/// <param name="icon">コンテンツアイコン</param>
		/// <param name="data">コンテンツのデータ</param>
		private void charaIconSet(UIBaseInfo icon, DataInfoBase data)
		{
			UICharaDictionaryIcon charaIcon = (UICharaDictionaryIcon)icon;
			DictionaryCharacterInfo charaData = (DictionaryCharacterInfo)data;
			// Stored first because the load callbacks below compare charaIcon.charaData's id with
			// the captured charaId, skipping loads that finish after the icon shows another
			// character.
			charaIcon.charaData = charaData;

			// Unknown entries use the shared unknown icon and hide type and cost.
			if (charaData.charaState == CHARASTATE.UNK)
			{
				ImageContainer image = UIResourceStorage.getInstance().getImageWithLoad("unknown", UIResourceStorage.ImageResourceCategory.CharaIcon,
				() =>
				{
					if (charaIcon.charaIcon != null)
					{
						ImageContainer _image = UIResourceStorage.getInstance().getImage("unknown", UIResourceStorage.ImageResourceCategory.CharaIcon);
						charaIcon.charaIcon.sprite = _image.sprite;
						charaIcon.charaIcon.material = _image.material;
					}
				});
				// The image returned now is applied at once, and the callback re-reads it with
				// getImage when loading completes.
				charaIcon.charaIcon.sprite = image.sprite;
				charaIcon.charaIcon.material = image.material;
				charaIcon.selectFrameObj.SetActive(true);
				charaIcon.selectSoulFrameObj.SetActive(false);
				charaIcon.charaTypeObj.SetActive(false);
				charaIcon.costObj.SetActive(false);
			}
			else if (charaData.charaState == CHARASTATE.SOUL)
			{
				// Captured for the stale-load check in the callback.
				string charaId = charaData.characterID;
				ImageContainer image = UIResourceStorage.getInstance().getImageWithLoad(charaData.characterID, UIResourceStorage.ImageResourceCategory.CharaSoulIcon,
				() =>
				{
					if (charaIcon.charaIcon != null && ((DictionaryCharacterInfo)charaIcon.charaData).characterID == charaId)
					{
						ImageContainer _image = UIResourceStorage.getInstance().getImage(charaData.characterID, UIResourceStorage.ImageResourceCategory.CharaSoulIcon);
						charaIcon.charaIcon.sprite = _image.sprite;
						charaIcon.charaIcon.material = _image.material;
					}
				});
				charaIcon.charaIcon.sprite = image.sprite;
				charaIcon.charaIcon.material = image.material;
				charaIcon.selectFrameObj.SetActive(false);
				charaIcon.selectSoulFrameObj.SetActive(true);
				charaIcon.charaTypeObj.SetActive(false);
				charaIcon.costObj.SetActive(false);
			}
			else
			{
				// COMMANDER and AWAKEN share this path, and AWAKEN only switches the icon category
				// to the awakened art.
				string charaId = charaData.characterID;
				UIResourceStorage.ImageResourceCategory resourceCategory = UIResourceStorage.ImageResourceCategory.CharaIcon;
				if (charaData.charaState == CHARASTATE.AWAKEN)
				{
					resourceCategory = UIResourceStorage.ImageResourceCategory.AwakenCharaIcon;
				}
				ImageContainer image = UIResourceStorage.getInstance().getImageWithLoad(charaData.characterID, resourceCategory,
				() =>
				{
					if (charaIcon != null && ((DictionaryCharacterInfo)charaIcon.charaData).characterID == charaId)
					{
						ImageContainer _image = UIResourceStorage.getInstance().getImage(charaData.characterID, resourceCategory);
						if (_image != null)
						{
							charaIcon.charaIcon.sprite = _image.sprite;
							charaIcon.charaIcon.material = _image.material;
						}
					}
				});
				if (image != null)
				{
					charaIcon.charaIcon.sprite = image.sprite;
					charaIcon.charaIcon.material = image.material;
				}
				charaIcon.selectFrameObj.SetActive(true);
				charaIcon.selectSoulFrameObj.SetActive(false);
				charaIcon.charaTypeObj.SetActive(true);
				charaIcon.costObj.SetActive(true);

				// The job icon is keyed by the job type's integer value as a string.
				ImageContainer ijmage = UIResourceStorage.getInstance().getImageWithLoad(((int)charaData.jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconLarge,
				() =>
				{
					if (charaIcon != null && ((DictionaryCharacterInfo)charaIcon.charaData).characterID == charaId)
					{
						ImageContainer _ijmage = UIResourceStorage.getInstance().getImage(((int)charaData.jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconLarge);
						if (_ijmage != null)
						{
							charaIcon.charaTypeIcon.sprite = _ijmage.sprite;
						}
					}
				});
				if (ijmage != null)
				{
					charaIcon.charaTypeIcon.sprite = ijmage.sprite;
				}
			}

			charaIcon.selectObj.SetActive(charaData.isSelected);

			// 指揮値が1〜10以外の場合は表示しない
			if ((charaData.cost >= 1) && (charaData.cost <= 10))
			{
				charaIcon.costText.text = charaData.cost.ToString();
			}
			else
			{
				charaIcon.costText.text = "-";
			}
		}

		/// <summary>
		/// アイテムアイコンがクリックされた時の処理
		/// </summary>
		/// <param name="icon">アイテムアイコン</param>
		private void setOnClickItemIcon(UIBaseInfo icon)
		{
			UICharaDictionaryIcon charaIcon = (UICharaDictionaryIcon)icon;
			DictionaryCharacterInfo charaData = (DictionaryCharacterInfo)charaIcon.charaData;
			// Clicking the same icon again keeps it selected: every flag, including this one, is
			// cleared and then toggled, so the result is always true.
			_selectedData = charaData;

			//枠解除表示チェンジ
			foreach (DictionaryCharacterInfo butt in _refineCharaList)
			{
				butt.isSelected = false;
			}
			_selectedData.isSelected = !_selectedData.isSelected;

			// Redraws visible icons so their frames reflect the new flags.
			_charaDictionaryView.infiniteScroll.UpdateColumn();

			// キャラクター情報の取得
			if (_selectedData.charaState == CHARASTATE.UNK || _selectedData.charaState == CHARASTATE.SOUL)
			{
				_charaDictionaryView.selectingCharaInfomations.setUnknown();
				if (_selectedData.charaState == CHARASTATE.SOUL)
				{
					string charaId = _selectedData.characterID;
					ImageContainer image = UIResourceStorage.getInstance().getImageWithLoad(_selectedData.characterID, UIResourceStorage.ImageResourceCategory.CharaCutIn,
					() =>
					{
						// Applies the late cut-in only if the selection has not changed since the
						// load began.
						if (_charaDictionaryView != null && _selectedData.characterID == charaId)
						{
							ImageContainer _image = UIResourceStorage.getInstance().getImage(_selectedData.characterID, UIResourceStorage.ImageResourceCategory.CharaCutIn);
							if (_image != null)
							{
								_charaDictionaryView.selectingCharaCutIn.sprite = _image.sprite;
							}
						}
					});
					if (image != null)
					{
						_charaDictionaryView.selectingCharaCutIn.sprite = image.sprite;
					}
				}
				else
				{
					string charaId = _selectedData.characterID;
					ImageContainer image = UIResourceStorage.getInstance().getImageWithLoad("unknown", UIResourceStorage.ImageResourceCategory.CharaCutIn,
					() =>
					{
						if (_charaDictionaryView != null && _selectedData.characterID == charaId)
						{
							ImageContainer _image = UIResourceStorage.getInstance().getImage("unknown", UIResourceStorage.ImageResourceCategory.CharaCutIn);
							if (_image != null)
							{
								_charaDictionaryView.selectingCharaCutIn.sprite = _image.sprite;
							}
						}
					});
					if (image != null)
					{
						_charaDictionaryView.selectingCharaCutIn.sprite = image.sprite;
					}
				}
				_charaDictionaryView.yetText.SetActive(true);
				_charaDictionaryView.yetMask.SetActive(true);
				_charaDictionaryView.infoBtn.interactable = false;
				_charaDictionaryView.infoBtnText.color = new Color32(200, 200, 200, 128);
			}
			else
			{
				// Owned entries get full info and an enabled info button; awakened ones use the
				// awakened cut-in art.
				_charaDictionaryView.selectingCharaInfomations.setCharacterInfo(_selectedData.character);
				string charaId = _selectedData.characterID;
				UIResourceStorage.ImageResourceCategory resourceCategory = UIResourceStorage.ImageResourceCategory.CharaCutIn;
				if (_selectedData.charaState == CHARASTATE.AWAKEN)
				{
					resourceCategory = UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn;
				}
				ImageContainer image = UIResourceStorage.getInstance().getImageWithLoad(_selectedData.characterID, resourceCategory,
				() =>
				{
					if (_charaDictionaryView != null && _selectedData.characterID == charaId)
					{
						ImageContainer _image = UIResourceStorage.getInstance().getImage(_selectedData.characterID, resourceCategory);
						if (_image != null)
						{
							_charaDictionaryView.selectingCharaCutIn.sprite = _image.sprite;
						}
					}
				});
				if (image != null)
				{
					_charaDictionaryView.selectingCharaCutIn.sprite = image.sprite;
				}
				_charaDictionaryView.infoBtn.interactable = true;
				_charaDictionaryView.infoBtnText.color = new Color32(255, 247, 205, 255);
				_charaDictionaryView.yetMask.SetActive(false);
				_charaDictionaryView.yetText.SetActive(false);
			}
			// Cut-in stays hidden from resetInfo until the first click.
			_charaDictionaryView.selectingCharaCutIn.gameObject.SetActive(true);
		}

		/// <summary>
		/// Sets the pane to the nothing-selected state: unknown info, hidden cut-in and mask, and a
		/// dimmed, disabled info button.
		/// </summary>
		private void resetInfo()
		{
			_charaDictionaryView.selectingCharaInfomations.setUnknown();
			_charaDictionaryView.selectingCharaNameText.text = "武将を選択";
			_charaDictionaryView.selectingCharaCutIn.gameObject.SetActive(false);
			_charaDictionaryView.yetMask.SetActive(false);
			_charaDictionaryView.yetText.SetActive(false);
			_charaDictionaryView.infoBtn.interactable = false;
			_charaDictionaryView.infoBtnText.color = new Color32(200, 200, 200, 128);
		}

		/// <summary>
		/// Opens the sort popup on the front canvas; its completion callback reruns scrollInit,
		/// which rereads the stored condition.
		/// </summary>
		private void onClickSortPopUpBtn()
		{
			//親を取得
			GameObject canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
			if (canvas != null)
			{
				UISortPopUp info = UISortPopUp.create(canvas.transform, Vector3.zero, 0, true, false);
				info.initialize("武将ソート", UserSortInfo.SORT_SCENE.heroDictionary, () => scrollInit(), UISortUtility.decimateHeroSortTypeList, null);
			}
			else
			{
				DialogUtility.ShowErrorDialogBackTitle();
			}
		}

		/// <summary>
		/// 破棄時に呼ばれる
		/// </summary>
		private void OnDestroy()
		{
			// Unloads card images in both normal and awakened categories for every hero id in the
			// user summaries.
			foreach (string heroId in GameManager.getInstance.user.dicUserHeroSummaryInfo.Keys)
			{
				UIResourceStorage.instance.unloadImage(heroId, UIResourceStorage.ImageResourceCategory.CharaCard);
				UIResourceStorage.instance.unloadImage(heroId, UIResourceStorage.ImageResourceCategory.AwakenCharaCard);
			}
		}


		/// <summary>
		///
		/// インスタンス生成
		///
		/// </summary>
		public static UIMenuCharaDictionaryController createInstance(GameObject parent)
		{
			// Loads the prefab, instantiates it under parent with its local transform kept, and
			// returns its controller, or null if the prefab root lacks one.
			string prefabName = "Prefabs/UI/Menu/UIMenuCharaDictionary";
			GameObject prefab = (GameObject)LoadManager.load(prefabName);

			GameObject instance = GameObject.Instantiate(prefab);
			instance.transform.SetParent(parent.transform, false);
			instance.transform.localPosition = Vector3.zero;

			UIMenuCharaDictionaryController dataController = instance.GetComponent<UIMenuCharaDictionaryController>();
			return dataController;
		}
	}
}
