/*
 * Shows a confirmation popup for presenting selected materials to a hero to raise its friendship
 * level, and sends the request when the user confirms. create instantiates the prefab. initialize
 * fills the cut-in, the gauge, the predicted level and one slot per selected material, records
 * user item ids and amounts in _items, and builds onSuccess. The present button disables both
 * buttons and runs startConceded, which queues demo requests when a demo utility exists and then
 * calls SendHeroPresent. Success runs onSuccess, which opens UIHeroConcededSuccess over this
 * dialog, and an error re-enables the buttons. initialize must run before the present button is
 * pressed, because startConceded reads _hero and onSuccess from it.
 */
#pragma warning disable 0219
using Lambda.Net;
using Lambda.UGUILibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	public class UIHeroConcededDialog : BGManagedPopup
	{
		[Header("Set Obj")]
		[SerializeField]
		private UIHeroInfomationsViewer _infomationViewer;

		[SerializeField]
		private Image _charaCutIn;

		[SerializeField]
		private Image _friendshipGauge;

		[SerializeField]
		private TextMeshProUGUI _nowExp;

		[SerializeField]
		private TextMeshProUGUI _needExp;

		[SerializeField]
		private TextMeshProUGUI _remainingExp;

		[SerializeField]
		private TextMeshProUGUI _beforeLv;

		[SerializeField]
		private TextMeshProUGUI _afterLv;

		[SerializeField]
		private GameObject _upIcon;

		[SerializeField]
		private List<GameObject> _selectedItemObjList;

		[SerializeField]
		private List<Image> _selectedItemImageList;

		[SerializeField]
		private List<TextMeshProUGUI> _selectedItemCountList;

		[SerializeField]
		private List<GameObject> _selectedItemBonusMark;

		[SerializeField]
		private CustomButton _presentBtn;

		[SerializeField]
		private TextMeshProUGUI _presentBtnText;

		[SerializeField]
		private CustomButton _cancelBtn;

		[SerializeField]
		private TextMeshProUGUI _cancelBtnText;

		/// <summary>
		/// Full gauge width in pixels; initialize scales it by the exp ratio and never sets a width
		/// above it.
		/// </summary>
		private const int MAXWIDTH = 240;

		public const string Prefab_Path_HeroConcededDialog = "Prefabs/UI/Hero/HeroConcededDialog";

		/// <summary>
		/// Built in initialize and run by startConceded only after a non-error API result; if
		/// initialize never ran it stays null and success does nothing.
		/// </summary>
		private Action onSuccess;

		/// <summary>
		/// Friendship level before the present, captured in initialize and handed to the success
		/// popup as its before level.
		/// </summary>
		private int _nowHeroFriendShipLv;

		/// <summary>
		/// User item id to amount, sent with the request; filled with Add, so two selected
		/// materials that resolve to the same user item id throw ArgumentException.
		/// </summary>
		private Dictionary<long, int> _items = new Dictionary<long, int>();

		/// <summary>
		/// Slot index to that slot's UI parts, built by setDic from the serialized lists.
		/// </summary>
		private Dictionary<int, ItemStruct> _itemStructDic = new Dictionary<int, ItemStruct>();

		/// <summary>
		/// Hero receiving the present; assigned only inside initialize's material loop, so it stays
		/// null when no material is passed in.
		/// </summary>
		private HeroInfo _hero;

		/// <summary>
		/// Groups one material slot's object, icon, count text and bonus mark so the whole slot can
		/// be reached by a single index.
		/// </summary>
		public struct ItemStruct
		{
			public GameObject selectedItemObj;

			public Image selectedItemImage;

			public TextMeshProUGUI selectedItemCount;

			public GameObject selectedItemBonusMark;

			public ItemStruct(GameObject selectedItemObj, Image selectedItemImage, TextMeshProUGUI selectedItemCount, GameObject selectedItemBonusMark)
			{
				this.selectedItemObj = selectedItemObj;
				this.selectedItemImage = selectedItemImage;
				this.selectedItemCount = selectedItemCount;
				this.selectedItemBonusMark = selectedItemBonusMark;
			}
		}

		/// <summary>
		/// Loads the prefab under popupParent, marks it for auto-destroy on close and zeroes its
		/// RectTransform size delta.
		/// </summary>
		public static UIHeroConcededDialog create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
		{
			UIHeroConcededDialog uIHeroConcededDialog = UIPopupBase.CreatePopup<UIHeroConcededDialog>("Prefabs/UI/Hero/HeroConcededDialog", popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
			uIHeroConcededDialog.isAutoDestroy = true;
			uIHeroConcededDialog.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
			return uIHeroConcededDialog;
		}

		/// <summary>
		/// Both buttons always share one state. Enabled shows their text in the normal colour and
		/// disabled in a translucent grey; only the error path of the request turns them back on.
		/// </summary>
		private void changeButtonInteractable(bool isIntaractable)
		{
			Color32 color = new Color32(byte.MaxValue, 247, 205, byte.MaxValue);
			Color32 color2 = new Color32(200, 200, 200, 128);
			_presentBtn.interactable = isIntaractable;
			_cancelBtn.interactable = isIntaractable;
			_presentBtnText.color = ((!isIntaractable) ? color2 : color);
			_cancelBtnText.color = ((!isIntaractable) ? color2 : color);
		}

		/// <summary>
		/// Hides or shows the popup through its CanvasGroup instead of deactivating the object, so
		/// it and its coroutines keep running, and switches the my-page scene view to match. A
		/// CanvasGroup must be on the same object.
		/// </summary>
		private void setCanvasGroup(bool isView)
		{
			float alpha = 1f;
			if (!isView)
			{
				alpha = 0f;
			}
			CanvasGroup component = base.gameObject.GetComponent<CanvasGroup>();
			component.alpha = alpha;
			component.interactable = isView;
			DemoController.changeMypageSceneView(isView);
		}

		private void Awake()
		{
			_cancelBtn.onClick.AddListener(delegate
			{
				OnClose(null);
			});
			// Disabling the buttons first keeps a second tap from sending another request while
			// the coroutine waits.
			_presentBtn.onClick.AddListener(delegate
			{
				changeButtonInteractable(false);
				StartCoroutine(startConceded());
			});
		}

		/// <summary>
		/// Pairs the four serialized lists by index, so each list needs at least as many entries as
		/// _selectedItemObjList. Uses Add, so a second call on the same instance throws on key 0.
		/// </summary>
		public void setDic()
		{
			for (int i = 0; i < _selectedItemObjList.Count; i++)
			{
				ItemStruct value = new ItemStruct(_selectedItemObjList[i], _selectedItemImageList[i], _selectedItemCountList[i], _selectedItemBonusMark[i]);
				_itemStructDic.Add(i, value);
			}
		}

		public void initialize(UserEquipCharacterInfo heroData, int sumExp, int nextLvExp, List<EquipMaterialInfo> selectedMaterialList, Dictionary<int, EquipMaterialInfo> selectedDataCountDic, int increase, Action<bool> callBack)
		{
			HeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(heroData.guid);
			_nowHeroFriendShipLv = heroInfo.friendshipLevel;
			UIResourceStorage instance = UIResourceStorage.getInstance();
			// setDic runs here, so initialize can run only once per dialog instance.
			setDic();
			_infomationViewer.setCharacterInfo(heroInfo.guid);
			UIResourceStorage.ImageResourceCategory resourceCategory = (!heroInfo.isAwaken) ? UIResourceStorage.ImageResourceCategory.CharaCutIn : UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn;
			// A cached cut-in is returned now and set below. Otherwise the callback sets it after
			// loading, and skips it if the Image has been destroyed by then.
			ImageContainer imageWithLoad = instance.getImageWithLoad(heroInfo.characterID, resourceCategory, delegate
			{
				if (!(_charaCutIn == null))
				{
					ImageContainer image = instance.getImage(heroInfo.characterID, resourceCategory);
					if (image != null)
					{
						_charaCutIn.sprite = image.sprite;
					}
				}
			});
			if (imageWithLoad != null)
			{
				_charaCutIn.sprite = imageWithLoad.sprite;
			}
			// Width is the ratio times 240, capped at 240. For example, sumExp 60 of nextLvExp 120
			// gives 120, and 300 of 120 gives 600, which is capped to 240. A zero nextLvExp with a
			// positive sumExp yields infinity, which the cap also turns into 240.
			_friendshipGauge.rectTransform.sizeDelta = new Vector2((!(hasGauge(sumExp, nextLvExp) * MAXWIDTH > MAXWIDTH)) ? (hasGauge(sumExp, nextLvExp) * MAXWIDTH) : MAXWIDTH, _friendshipGauge.rectTransform.sizeDelta.y);
			// Predicts the level after the present by adding increase to the current exp. The up
			// icon shows only when this prediction is above the current level.
			LevelCalcInfo levelCalcInfo = heroInfo.getFriendshipLevelInfoFromExp(heroInfo.friendshipExp + increase);
			_remainingExp.text = "あと" + levelCalcInfo.next_level_exp_need;
			_beforeLv.text = "絆Lv." + heroInfo.friendshipLevel;
			_afterLv.text = "絆Lv." + levelCalcInfo.level;
			_upIcon.SetActive(levelCalcInfo.level > heroInfo.friendshipLevel);
			// Hides every slot first, so slots beyond the selection stay hidden.
			foreach (GameObject selectedItemObj in _selectedItemObjList)
			{
				selectedItemObj.SetActive(false);
			}
			// Copies the dictionary so entries can be read by position: slot i shows the i-th
			// entry in enumeration order, not the entry keyed i. More entries than slots throw
			// KeyNotFoundException on _itemStructDic.
			List<KeyValuePair<int, EquipMaterialInfo>> items = new List<KeyValuePair<int, EquipMaterialInfo>>(selectedDataCountDic);
			for (int i = 0; i < selectedDataCountDic.Count; i++)
			{
				_itemStructDic[i].selectedItemObj.SetActive(true);
				UIResourceStorage instance2 = UIResourceStorage.getInstance();
				ImageContainer image = instance2.getImage(items[i].Value.id.ToString(), UIResourceStorage.ImageResourceCategory.ItemIcon);
				_itemStructDic[i].selectedItemImage.sprite = image.sprite;
				_itemStructDic[i].selectedItemImage.material = image.material;
				_itemStructDic[i].selectedItemCount.text = items[i].Value.itemAmount.ToString();
				Dictionary<string, MasterItemInfo> dicItemInfo = GameManager.getInstance.master.dicItemInfo;
				MasterItemInfo masterItemInfo = dicItemInfo[items[i].Value.id.ToString()];
				Dictionary<string, MasterCharacterInfo> dicCharacterInfo = GameManager.getInstance.master.dicCharacterInfo;
				MasterCharacterInfo masterCharacterInfo = dicCharacterInfo[heroInfo.characterID];
				// The bonus mark shows when the item's Value2, parsed as an AREAID with OTHER as
				// the fallback, equals the hero's area.
				_itemStructDic[i].selectedItemBonusMark.SetActive(Util.TryParseToEnum(masterItemInfo.Value2, AREAID.OTHER) == masterCharacterInfo.area);
				ItemInfo userItemInfo = GameManager.getInstance.user.userItemInfo.getUserItemInfo(items[i].Value.id.ToString());
				// Materials with no user item record are still displayed but left out of the
				// request.
				if (userItemInfo != null)
				{
					_items.Add(userItemInfo.userItemId, items[i].Value.itemAmount);
				}
				_hero = heroInfo;
			}
			// The success popup is parented to this dialog. Closing it reports true to callBack
			// and then closes this dialog too. With a demo utility, the demo run wraps this: one
			// callback hides the dialog, and the other shows it again and opens the success popup.
			onSuccess = delegate
			{
				DemoInvokeUtility demo2 = GameManager.getInstance.demo;
				if (demo2 != null)
				{
					StartCoroutine(demo2.invokeDemoes(delegate
					{
						setCanvasGroup(isView: true);
						UIHeroConcededSuccess uIHeroConcededSuccess = UIHeroConcededSuccess.create(base.transform, Vector3.zero);
						uIHeroConcededSuccess.initialize(heroData, _nowHeroFriendShipLv, delegate
						{
							callBack(obj: true);
							OnClose(null);
						});
					}, delegate
					{
						setCanvasGroup(isView: false);
					}));
				}
				else
				{
					UIHeroConcededSuccess uIHeroConcededSuccess2 = UIHeroConcededSuccess.create(base.transform, Vector3.zero);
					uIHeroConcededSuccess2.initialize(heroData, _nowHeroFriendShipLv, delegate
					{
						callBack(obj: true);
						OnClose(null);
					});
				}
			};
		}

		private IEnumerator startConceded()
		{
			DemoInvokeUtility demoInvokeUtil = GameManager.getInstance.demo;
			// Clears old demo requests, queues one for this hero and takes a snapshot, all before
			// the API call.
			if (demoInvokeUtil != null)
			{
				demoInvokeUtil.clearRequests();
				demoInvokeUtil.requestHeroPresent(_hero.guid);
				demoInvokeUtil.takeSnapshot();
			}
			// An error shows a common dialog whose close action re-enables the buttons so the user
			// can retry. A successful result runs onSuccess.
			UnityAction<APIResult> _finishCallback = delegate(APIResult _result)
			{
				if (_result.isError)
				{
					DialogUtility.ShowCommonDialog("エラー", "献上に失敗しました", "閉じる", delegate
					{
						changeButtonInteractable(true);
					}, DialogCommon.Style.Default);
				}
				else if (onSuccess != null)
				{
					onSuccess();
				}
			};
			// Sends the hero's character id together with the user item id to amount map built in
			// initialize.
			yield return APICall.SendHeroPresent(_finishCallback, _hero.characterID, _items);
		}

		/// <summary>
		/// Returns amount divided by maxAmount as a fraction, or 0 when amount is zero or negative.
		/// The result is not clamped, so callers cap the width.
		/// </summary>
		public float hasGauge(int amount, int maxAmount)
		{
			return (amount <= 0) ? 0f : ((float)amount / (float)maxAmount);
		}
	}
}
