/*
 * Builds two kinds of popup. The first is a scrollable text dialog whose TextMeshPro links jump to
 * game screens. The second is a stamina-heal flow. StaminaHealPopup keeps the user's stamina-heal
 * items whose count is above zero, wraps each in HealItemData and shows them as HealItemIcon cells
 * in an infinite scroll. Tapping a cell opens UseHealItemConfirmPopup and passes it the heal
 * popup's own initialize method as the use callback. After each use attempt, the confirm popup
 * calls the UseItem API, updates the local item count and stamina, and calls that callback so the
 * list is rebuilt from the updated items. Link clicks read a comma-separated link ID whose first
 * field names a SEQUENCE_ID; the remaining fields are arguments for that target.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using Lambda.UGUILibrary;
using Lambda.Net;
using TimeSpan = System.TimeSpan;

namespace Lambda
{
	/// <summary>
	/// Needs a TextMeshProUGUI on the same object, because OnPointerClick looks up links in that
	/// component's text info.
	/// </summary>
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class OpenSequenceLinkOnTextMeshProUGUI : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// Set only through setOriginalSequenceFunction, and receives the whole split link ID.
		/// While it is null, ORIGINAL links do nothing.
		/// </summary>
		private Action<string[]> m_originSequenceFunction;

		/// <summary>
		/// Finds the link under touch 0 using the canvas's world camera, then splits the link ID on
		/// commas. For example, "SHOP,tab" gives ["SHOP","tab"]: the shop UI opens and the array
		/// goes to setTransitionShop. A touch on no link returns -1 and nothing happens.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
			Vector3 touchPosition = GameManager.getInstance.touchUtility.touchPosition(0);
			Camera camera = text.canvas.worldCamera;
			int nLinkIndex = TMP_TextUtilities.FindIntersectingLink(text, touchPosition, camera);
			if (nLinkIndex != -1)
			{
				TMP_LinkInfo linkInfo = text.textInfo.linkInfo[nLinkIndex];
				string[] infoes = linkInfo.GetLinkID().Split(',');

				if (infoes.Length == 0)
				{
					return;
				}
				// A first field that does not parse falls back to NONE, which returns without
				// doing anything.
				SEQUENCE_ID sequenceId = Util.TryParseToEnum<SEQUENCE_ID>(infoes[0], SEQUENCE_ID.NONE);
				switch (sequenceId)
				{
					case SEQUENCE_ID.NONE:
						return;
					case SEQUENCE_ID.INFO:
						// Each screen case does nothing when the map main UI is absent.
						MyPageMapMain myMapMain = GameManager.getInstance.UI.myPageMapMain;
						if (myMapMain != null)
						{
							myMapMain.changeUI(UIControlBase.TYPE.NEWS);
						}
						return;
					case SEQUENCE_ID.GACHA:
						myMapMain = GameManager.getInstance.UI.myPageMapMain;
						if (myMapMain != null)
						{
							myMapMain.changeUI(UIControlBase.TYPE.GACHA);
						}
						return;
					case SEQUENCE_ID.SHOP:
						myMapMain = GameManager.getInstance.UI.myPageMapMain;
						if (myMapMain != null)
						{
							// The tab choice is attached in the callback that receives the created
							// control, and only when that control is a UIShopControl.
							myMapMain.changeUI(UIControlBase.TYPE.SHOP, control =>
							{
								if (control is UIShopControl)
								{
									setTransitionShop(infoes, (UIShopControl)control);
								}
							});
						}
						return;
					case SEQUENCE_ID.SCENARIO:
						myMapMain = GameManager.getInstance.UI.myPageMapMain;
						if (myMapMain != null)
						{
							// Same pattern as the shop case: the story target is applied only when
							// the created control is a UIScenarioControl.
							myMapMain.changeUI(UIControlBase.TYPE.SCENARIO, control =>
							{
								if (control is UIScenarioControl)
								{
									setTransitionScenario(infoes, (UIScenarioControl)control);
								}
							});
						}
						return;
					case SEQUENCE_ID.MAP:
						myMapMain = GameManager.getInstance.UI.myPageMapMain;
						if (myMapMain != null)
						{
							myMapMain.changeMap(null);
						}
						return;
					case SEQUENCE_ID.BLACKSMITH:
						myMapMain = GameManager.getInstance.UI.myPageMapMain;
						if (myMapMain != null)
						{
							myMapMain.changeUI(UIControlBase.TYPE.BLACKSMITH);
						}
						return;
					// Only the second field is opened, so text after a further comma in the link
					// ID is not part of the URL.
					case SEQUENCE_ID.URL:
						if (infoes.Length < 2)
						{
							return;
						}
						UnityEngine.Application.OpenURL(infoes[1]);
						return;
					case SEQUENCE_ID.ORIGINAL:
						if (m_originSequenceFunction != null)
						{
							m_originSequenceFunction(infoes);
						}
						return;
				}
			}
		}

		/// <summary>
		/// Only an ID with exactly two fields sets a tab. The tab parses with fallback none and is
		/// applied once the shop manager is created; IDs with three or more fields set nothing.
		/// </summary>
		private void setTransitionShop(string[] infoes, UIShopControl control)
		{
			if (infoes.Length <= 1)
			{
				return;
			}
			if (infoes.Length == 2)
			{
				UIShopManager.menuTab menuTab = Util.TryParseToEnum<UIShopManager.menuTab>(infoes[1], UIShopManager.menuTab.none);
				control.setManagerCreateCallback((UIShopManager _controller) => _controller.setTargetTransitionMenuTab(menuTab));
			}
		}

		/// <summary>
		/// Two fields select a story category. Three or more fields give a section ID in field 2
		/// and an optional episode in field 3. For example, "SCENARIO,x,s,e" targets section "s",
		/// episode "e", and ignores field 1.
		/// </summary>
		private void setTransitionScenario(string[] infoes, UIScenarioControl control)
		{
			if (infoes.Length <= 1)
			{
				return;
			}
			if (infoes.Length == 2)
			{
				MasterAdvChapterInfo.StoryCategoryNo categoryNo = Util.TryParseToEnum<MasterAdvChapterInfo.StoryCategoryNo>(infoes[1], MasterAdvChapterInfo.StoryCategoryNo.None);
				control.setManagerCreateCallback((UIStoryManager _controller) => _controller.setTransitionTarget(categoryNo));
			}
			else
			{
				string section_id = infoes[2];
				string episode_id = null;
				if (infoes.Length > 3)
				{
					episode_id = infoes[3];
				}
				control.setManagerCreateCallback((UIStoryManager _controller) => _controller.setTransitionTarget(section_id, episode_id));
			}
		}

		public void setOriginalSequenceFunction(Action<string[]> function)
		{
			m_originSequenceFunction = function;
		}
	}

	/// <summary>
	/// A titled scrolling text dialog with a close button, an optional second action button and
	/// optional sub text. Its content text carries the link component.
	/// </summary>
	public class PopupScrollCommon : BGManagedPopup
	{
		[SerializeField] private TextMeshProUGUI m_title = null;
		[SerializeField] private TextMeshProUGUI m_content = null;
		[SerializeField] private OpenSequenceLinkOnTextMeshProUGUI m_sequenceLink = null;
		[SerializeField] private TextMeshProUGUI m_btnText = null;
		[SerializeField] private CustomButton m_closeBtn = null;
		[SerializeField] private CustomButton m_agreeBtn = null;
		[SerializeField] private TextMeshProUGUI m_agreeBtnText = null;
		[SerializeField] private Image m_dialogImage = null;
		[SerializeField] private TextMeshProUGUI m_subText = null;

		/// <summary>
		/// Runs before OnClose when the close button is pressed.
		/// </summary>
		private Action m_onCloseCallback = null;

		[Header("Setting")]
		private float _normalDialogSize = 700.0f;
		/// <summary>
		/// Height that ChangeLayout_MiddleText applies to the dialog image.
		/// </summary>
		private float _middleDialogSize = 800.0f;

		/// <summary>
		/// Waits for BGManagedPopup to load the popup, then sets the texts and close callback
		/// before handing it to onCreateCallback, so the caller receives an initialized dialog.
		/// </summary>
		public static IEnumerator loadAndCreatePopup(
			Transform parent,
			string title,
			string content,
			string btnText = "閉じる",
			Action<PopupScrollCommon> onCreateCallback = null,
			Action onCloseCallback = null
			)
		{
			Action<PopupScrollCommon> createCallback = popup =>
			{
				popup.initialize(title, content, btnText, onCloseCallback);
				if (onCreateCallback != null) onCreateCallback(popup);
			};
			yield return BGManagedPopup.loadAndCreatePopup<PopupScrollCommon>(BGManagedPopup.PopupType.PopupScrollCommon, parent, 0, Vector3.zero, createCallback);
		}

		/// <summary>
		/// Synchronous variant. It loads the prefab from Resources, parents it without keeping
		/// world position, and initializes it the same way as the asynchronous path.
		/// </summary>
		public static void createDialog_LocalPath(
			Transform parent,
			string title,
			string content,
			string btnText = "閉じる",
			Action<PopupScrollCommon> onCreateCallback = null,
			Action onCloseCallback = null
			)
		{
			GameObject Prefab = UnityEngine.Resources.Load<GameObject>("Prefabs/Popup/PopupScrollCommon");
			GameObject instance = GameObject.Instantiate<GameObject>(Prefab);
			instance.transform.SetParent(parent, false);
			PopupScrollCommon popup = instance.GetComponent<PopupScrollCommon>();
			popup.initialize(title, content, btnText, onCloseCallback);
			if (onCreateCallback != null) onCreateCallback(popup);
		}

		/// <summary>
		/// Reuses the agree button as a second action. Earlier listeners are removed first, so
		/// repeated calls replace the action instead of stacking it. Does nothing when the button
		/// is unassigned.
		/// </summary>
		public void ChangeDialogType_2Button(Action action, string buttonText)
		{
			if (m_agreeBtn == null)
			{
				return;
			}
			m_agreeBtnText.text = buttonText;

			m_agreeBtn.gameObject.SetActive(true);
			m_agreeBtn.onClick.RemoveAllListeners();
			m_agreeBtn.onClick.AddListener(() => action());
		}

		/// <summary>
		/// Keeps the dialog width, raises the height to _middleDialogSize, and shows the sub text.
		/// </summary>
		public void ChangeLayout_MiddleText(string text)
		{
			m_dialogImage.rectTransform.sizeDelta = new Vector2(m_dialogImage.rectTransform.sizeDelta.x, _middleDialogSize);
			m_subText.gameObject.SetActive(true);
			m_subText.text = text;
		}

		/// <summary>
		/// Adds one close listener per call and does not clear earlier ones.
		/// </summary>
		private void initialize(string title, string content, string btnText, Action onCloseCallback)
		{
			m_title.text = title;
			m_content.text = content;
			m_btnText.text = btnText;
			m_onCloseCallback = onCloseCallback;
			m_closeBtn.onClick.AddListener(() =>
			{
				if (m_onCloseCallback != null) m_onCloseCallback();
				OnClose();
			});
		}

		/// <summary>
		/// Forwards to the link component on the content text, so ORIGINAL links in the content
		/// reach this function.
		/// </summary>
		public void setOriginalSequenceFunction(Action<string[]> function)
		{
			m_sequenceLink.setOriginalSequenceFunction(function);
		}

		public void setTitleTMProSpriteAsset(TMP_SpriteAsset spriteAsset)
		{
			m_title.spriteAsset = spriteAsset;
		}

		public void setContentTMProSpriteAsset(TMP_SpriteAsset spriteAsset)
		{
			m_content.spriteAsset = spriteAsset;
		}
	}

	/// <summary>
	/// Wraps an ItemInfo and adds a requested use count that starts at 1. The read-only properties
	/// all read from the wrapped ItemInfo.
	/// </summary>
	[Serializable]
	public class HealItemData : DataInfoBase
	{
		private ItemInfo m_userItemInfo;
		private int m_useNum;

		public HealItemData()
		{
			m_useNum = 1;
		}

		public string itemId
		{
			get { return m_userItemInfo.itemId; }
		}

		public ITEMCATEGORY itemCategory
		{
			get { return m_userItemInfo.itemCategory; }
		}

		public int num
		{
			get { return m_userItemInfo.num; }
		}

		public long userItemId
		{
			get { return m_userItemInfo.userItemId; }
		}

		public int useNum
		{
			get { return m_useNum; }
			set { m_useNum = value; }
		}

		/// <summary>
		/// The only shown way to set the wrapped item; an instance from the plain constructor has
		/// none.
		/// </summary>
		public static HealItemData ConvertItemInfo2HealItemData(ItemInfo info)
		{
			HealItemData healItemData = new HealItemData();
			healItemData.m_userItemInfo = info;
			return healItemData;
		}
	}

	/// <summary>
	/// A scroll cell whose behaviour comes from actions held by the base class. The owning popup
	/// wires these in initItemIcon and setItemIcon.
	/// </summary>
	public class HealItemIcon : UIBaseInfo
	{
		[SerializeField] private Image m_itemIcon = null;
		[SerializeField] private TextMeshProUGUI m_nameText = null;
		[SerializeField] private TextMeshProUGUI m_useNumText = null;
		[SerializeField] private TextMeshProUGUI m_numText = null;
		[SerializeField] private CustomButton m_useBtn = null;
		private DataInfoBase m_healItemInfo = null;

		public Image itemIcon
		{
			get { return m_itemIcon; }
			set { m_itemIcon = value; }
		}

		public TextMeshProUGUI nameText
		{
			get { return m_nameText; }
			set { m_nameText = value; }
		}

		public TextMeshProUGUI useNumText
		{
			get { return m_useNumText; }
			set { m_useNumText = value; }
		}

		public TextMeshProUGUI numText
		{
			get { return m_numText; }
			set { m_numText = value; }
		}

		public CustomButton useBtn
		{
			get { return m_useBtn; }
			set { m_useBtn = value; }
		}

		/// <summary>
		/// The cast throws if the bound data is not a HealItemData.
		/// </summary>
		public HealItemData healItemData
		{
			get { return (HealItemData)m_healItemInfo; }
		}

		/// <summary>
		/// Hooked to useBtn by StaminaHealPopup.initItemIcon, and runs the base click callback with
		/// this cell.
		/// </summary>
		public void onClickUseBtn()
		{
			if (callBack != null) callBack(this);
		}

		public override void initialize()
		{
			if (initializeAction != null) initializeAction(this);
		}

		public override void refreshIcon()
		{
			if (_stateChangeAction != null) _stateChangeAction(this);
		}

		/// <summary>
		/// Stores the data before running the init action, so healItemData is readable inside it.
		/// _initIconAction is called without a null check and must be assigned before any data is
		/// bound.
		/// </summary>
		public override void setItemIcon(DataInfoBase itemData)
		{
			m_healItemInfo = itemData;
			_initIconAction(this, itemData);
		}
	}

	/// <summary>
	/// Shows current and maximum stamina with live recovery timers, plus a scroll list of usable
	/// stamina-heal items.
	/// </summary>
	public class StaminaHealPopup : BGManagedPopup
	{
		private const string Prefab_path = "Prefabs/UI/HealStamina/StaminaHealPopup";

		[SerializeField] private TextMeshProUGUI m_nowStaminaText = null;
		[SerializeField] private TextMeshProUGUI m_maxStaminaText = null;
		[SerializeField] private TextMeshProUGUI m_showDuringStaminaHealText = null;
		[SerializeField] private CustomButton m_closeBtn = null;
		[SerializeField] private ItemControllerLimited _itemControllerLimited = null;
		[SerializeField] private InfiniteScroll _infinityScroll = null;
		private List<DataInfoBase> _scrollHealItemList = null;
		private Action _onOpenCallback = null;

		/// <summary>
		/// Synchronous creation from Prefab_path. It follows the same order as the coroutine path:
		/// store the open callback, then initialize.
		/// </summary>
		public static StaminaHealPopup createPopup(Transform parent, Action onOpenCallback = null)
		{
			StaminaHealPopup popup = UIPopupBase.CreatePopup<StaminaHealPopup>(Prefab_path, parent);
			popup.setOnOpenCallback(onOpenCallback);
			popup.initialize();
			return popup;
		}

		public static IEnumerator loadAndCreatePopup(Transform parent, Action<StaminaHealPopup> onCreateCallback = null, Action onOpenCallback = null)
		{
			Action<StaminaHealPopup> createCallback = _popup =>
			{
				_popup.setOnOpenCallback(onOpenCallback);
				_popup.initialize();
				if (onCreateCallback != null) onCreateCallback(_popup);
			};
			yield return BGManagedPopup.loadAndCreatePopup<StaminaHealPopup>(BGManagedPopup.PopupType.StaminaHeal, parent, 0, Vector3.zero, createCallback);
		}

		/// <summary>
		/// The close listener is added only after the base ready coroutine has finished.
		/// </summary>
		public override IEnumerator OnStartReadyCR()
		{
			yield return base.OnStartReadyCR();

			m_closeBtn.onClick.AddListener(() => OnClose());
		}

		/// <summary>
		/// The open callback runs after the base show-finished handling.
		/// </summary>
		protected override void OnShowFinished_Default()
		{
			base.OnShowFinished_Default();

			if (_onOpenCallback != null) _onOpenCallback();
		}

		/// <summary>
		/// Also runs as the confirm popup's use callback, so it executes again after every use
		/// attempt. It destroys existing columns and rebuilds the list from the current user items.
		/// Items used up to zero drop out through the num &gt; 0 filter. The lazy query is
		/// evaluated separately by Any, the loop and Count.
		/// </summary>
		private void initialize()
		{
			_infinityScroll.OnDestroyColumn();
			_scrollHealItemList = new List<DataInfoBase>();
			_scrollHealItemList.Clear();
			IEnumerable<ItemInfo> itemInfoList =
				GameManager.getInstance.user.userItemInfo.itemList.Where(x => x.itemCategory == ITEMCATEGORY.STAMINA_HEAL && x.num > 0);
			if (itemInfoList.Any())
			{
				foreach (ItemInfo ITEM in itemInfoList)
				{
					var healItemData = HealItemData.ConvertItemInfo2HealItemData(ITEM);
					_scrollHealItemList.Add(healItemData);
				}
			}
			UpdateStaminaText();
			_itemControllerLimited.setMax(itemInfoList.Count());
			var path = "Prefabs/UI/HealStamina/HealItemIcon";
			var template = (GameObject)LoadManager.load(path);
			_infinityScroll.initialize(template.GetComponent<UIBaseInfo>(), _scrollHealItemList, 1, initItemIcon);
		}

		private void setOnOpenCallback(Action onOpenCallback)
		{
			_onOpenCallback = onOpenCallback;
		}

		/// <summary>
		/// Refreshes every frame so the countdown text keeps ticking.
		/// </summary>
		private void Update()
		{
			UpdateStaminaText();
		}

		/// <summary>
		/// Below full stamina, shows the time to the next point and to full recovery. Only the
		/// hour, minute and second components are printed; for example, 1 h 5 min 30 s to full
		/// reads "1:05:30". The literal 1 is the amount named in the first phrase.
		/// </summary>
		private void UpdateStaminaText()
		{
			UserGameInfo user = GameManager.getInstance.user;
			if (user != null)
			{
				m_nowStaminaText.text = user.stamina.ToString();
				m_maxStaminaText.text = user.staminaMax.ToString();
				if (user.staminaHasRate < 1.0f)
				{
					TimeSpan timeToUpdateStamina = user.userBaseInfo.getTimeToUpdateStamina();
					TimeSpan timeToAllHeal = user.userBaseInfo.getTimeToAllStaminaHeal();

					m_showDuringStaminaHealText.text = string.Format(
						"あと {0}:{1:00} で{2}回復 / あと {3}:{4:00}:{5:00} で全回復",
						timeToUpdateStamina.Minutes, timeToUpdateStamina.Seconds,
						1,
						timeToAllHeal.Hours, timeToAllHeal.Minutes, timeToAllHeal.Seconds
					);
				}
				else
				{
					m_showDuringStaminaHealText.text = "体力は全回復しています";
				}
			}
			else
			{
				m_nowStaminaText.text = "0";
				m_maxStaminaText.text = "0";
				m_showDuringStaminaHealText.text = string.Empty;
			}
		}

		/// <summary>
		/// Wires each created cell: the bind action, the click callback, and the use button, which
		/// forwards to that click callback.
		/// </summary>
		private void initItemIcon(UIBaseInfo icon)
		{
			HealItemIcon itemIcon = (HealItemIcon)icon;
			icon.setInitIconAction(setItemIcon);
			icon.setOnClick(onClickIcon);
			itemIcon.useBtn.onClick.AddListener(() => itemIcon.onClickUseBtn());
		}

		/// <summary>
		/// Sets the icon from whatever is already available, and sets it again when loading
		/// finishes. The use button is enabled only while stamina is below full and the count
		/// covers useNum; for example, num 3 with useNum 1 is enabled.
		/// </summary>
		private void setItemIcon(UIBaseInfo icon, DataInfoBase data)
		{
			HealItemIcon healIcon = (HealItemIcon)icon;
			HealItemData healData = (HealItemData)data;

			ImageContainer imageContainer = UIResourceUtility.getIconWithLoad(healData.itemCategory, healData.itemId, () =>
			{
				if (healIcon.itemIcon != null)
				{
					ImageContainer loadedContainer = UIResourceUtility.getIcon(healData.itemCategory, healData.itemId);
					healIcon.itemIcon.sprite = loadedContainer.sprite;
					healIcon.itemIcon.material = loadedContainer.material;
				}
			});
			healIcon.itemIcon.sprite = imageContainer.sprite;
			healIcon.itemIcon.material = imageContainer.material;

			UserGameInfo user = GameManager.getInstance.user;
			if (user != null) healIcon.useBtn.interactable = user.staminaHasRate < 1.0f && healData.num >= healData.useNum;
			else healIcon.useBtn.interactable = false;

			healIcon.numText.text = healData.num.ToString();
			healIcon.useNumText.text = healData.useNum.ToString();

			MasterItemInfo masterItemInfo = GameManager.getInstance.master.GetItemInfo(healData.itemId);
			if (masterItemInfo != null)
			{
				healIcon.nameText.text = masterItemInfo.ItemNamePrintable;
			}
			else
			{
				healIcon.nameText.text = string.Empty;
			}
		}

		/// <summary>
		/// Opens the confirm popup under this popup and passes initialize, so the list rebuilds
		/// after the attempt.
		/// </summary>
		private void onClickIcon(UIBaseInfo icon)
		{
			HealItemIcon healIcon = (HealItemIcon)icon;
			StartCoroutine(UseHealItemConfirmPopup.loadAndCreatePopup(transform, healIcon.healItemData, initialize));
		}
	}

	/// <summary>
	/// Confirms using one heal item, shows counts and stamina before and after, and performs the
	/// UseItem request.
	/// </summary>
	public class UseHealItemConfirmPopup : BGManagedPopup
	{
		[SerializeField] private TextMeshProUGUI m_useItemText = null;
		[SerializeField] private TextMeshProUGUI m_beforeUseNumText = null;
		[SerializeField] private TextMeshProUGUI m_afterUseNumText = null;
		[SerializeField] private TextMeshProUGUI m_beforeStaminaText = null;
		[SerializeField] private TextMeshProUGUI m_afterStaminaText = null;
		[SerializeField] private CustomButton m_cancelBtn = null;
		[SerializeField] private CustomButton m_confirmBtn = null;
		[SerializeField] private Image m_itemIcon = null;
		private Action m_onUseCallback = null;
		/// <summary>
		/// Set when the request starts and reset only by initialize. While set, cancel and further
		/// confirms are ignored until the popup closes.
		/// </summary>
		private bool m_isUseItemAction = false;
		private HealItemData m_healItemData = null;
		/// <summary>
		/// Computed in initialize and added to the stamina recorded before the request when the
		/// request succeeds.
		/// </summary>
		private int m_healPoint = 0;

		public static IEnumerator loadAndCreatePopup(Transform parent, HealItemData healItemData, Action onUseCallback)
		{
			Action<UseHealItemConfirmPopup> createCallback = _popup =>
			{
				_popup.initialize(healItemData, onUseCallback);
			};
			yield return BGManagedPopup.loadAndCreatePopup<UseHealItemConfirmPopup>(BGManagedPopup.PopupType.UseHealItemConfirm, parent, 0, Vector3.zero, createCallback);
		}

		/// <summary>
		/// Listeners are added first, then the base coroutine is returned directly rather than
		/// yielded.
		/// </summary>
		public override IEnumerator OnStartReadyCR()
		{
			m_cancelBtn.onClick.AddListener(onClickCancelBtn);
			m_confirmBtn.onClick.AddListener(onClickConfirmBtn);
			return base.OnStartReadyCR();
		}

		private void initialize(HealItemData healItemData, Action onUseCallback)
		{
			m_isUseItemAction = false;
			m_onUseCallback = onUseCallback;
			m_healItemData = healItemData;

			ImageContainer imageContainer = UIResourceUtility.getIconWithLoad(healItemData.itemCategory, healItemData.itemId, () =>
			{
				ImageContainer loadedContainer = UIResourceUtility.getIcon(healItemData.itemCategory, healItemData.itemId);
				if (loadedContainer != null)
				{
					m_itemIcon.sprite = loadedContainer.sprite;
					m_itemIcon.material = loadedContainer.material;
				}
			});
			if (imageContainer != null)
			{
				m_itemIcon.sprite = imageContainer.sprite;
				m_itemIcon.material = imageContainer.material;
			}

			MasterItemInfo masterItemInfo = GameManager.getInstance.master.GetItemInfo(healItemData.itemId);
			UserGameInfo user = GameManager.getInstance.user;
			if (masterItemInfo != null && user != null)
			{
				m_useItemText.text = masterItemInfo.ItemNamePrintable + "を使って体力を回復します\nよろしいですか";

				// VALUE items heal Value1 points. RATIO items heal Value1 percent of max, rounded
				// up; for example, max 135 and Value1 30 gives 40.5, which becomes 41. For any
				// other type, m_healPoint keeps its previous value.
				if (masterItemInfo.ValueType == ITEMVALUETYPE.STAMINA_HEAL_VALUE)
				{
					m_healPoint = masterItemInfo.Value1;
				}
				else if (masterItemInfo.ValueType == ITEMVALUETYPE.STAMINA_HEAL_RATIO)
				{
					m_healPoint = (int)Math.Ceiling((double)(user.staminaMax * (masterItemInfo.Value1 / 100.0D)));
				}

				m_beforeStaminaText.text = user.stamina.ToString();
				// The after value is not capped at staminaMax here; for example, 120 + 41 shows
				// 161 even with a max of 135.
				m_afterStaminaText.text = (user.stamina + m_healPoint).ToString();
			}
			else
			{
				// With master data or user missing, the stamina texts are left as they were.
				m_useItemText.text = (masterItemInfo != null ? masterItemInfo.ItemNamePrintable : string.Empty) + "不明な回復饅頭を使って体力を回復します\nよろしいですか";
			}

			m_beforeUseNumText.text = healItemData.num + "個";
			// Shows the count remaining after spending useNum items.
			m_afterUseNumText.text = healItemData.num - healItemData.useNum + "個";
		}

		private void onClickCancelBtn()
		{
			if (m_isUseItemAction == false) OnClose();
		}

		/// <summary>
		/// Checks again at confirm time. Both rejections still run the use callback, so the heal
		/// list refreshes, and then close this popup.
		/// </summary>
		private void onClickConfirmBtn()
		{
			if (m_isUseItemAction == false)
			{
				if (GameManager.getInstance.user.userBaseInfo.staminaHasRate >= 1.0f)
				{
					DialogUtility.ShowCommmonMiniPopup(transform.parent, "体力が上限値を超えています");
					if (m_onUseCallback != null) m_onUseCallback();
					OnClose();
					return;
				}
				if (m_healItemData.num < m_healItemData.useNum)
				{
					DialogUtility.ShowCommmonMiniPopup(transform.parent, "数が足りません");
					if (m_onUseCallback != null) m_onUseCallback();
					OnClose();
					return;
				}
				m_isUseItemAction = true;
				StartCoroutine(onStartUseItemCommunication());
			}
		}

		/// <summary>
		/// Records stamina before the request. On success the item count comes from the server
		/// reply, but stamina is set to the recorded value plus m_healPoint. The callback and close
		/// run on both success and error.
		/// </summary>
		private IEnumerator onStartUseItemCommunication()
		{
			var nowStaminaPoint = GameManager.getInstance.user.userBaseInfo.stamina;

			yield return APICall.UseItem(itemResult =>
			{
				if (itemResult.isError)
				{
					DialogUtility.ShowCommmonMiniPopup(transform.parent, "体力の回復に失敗しました");
				}
				else
				{
					DialogUtility.ShowCommmonMiniPopup(transform.parent, "体力を回復しました");
					UseItemRcvMessage message = (UseItemRcvMessage)itemResult.ResultMessage;
					ItemInfo itemInfo = GameManager.getInstance.user.userItemInfo.getUserItemInfo(message.UserItem.ItemID);
					if (itemInfo != null) itemInfo.num = message.UserItem.Num;
					GameManager.getInstance.user.userBaseInfo.stamina = nowStaminaPoint + m_healPoint;
					UICommonHeader header = GameManager.getInstance.UI.uiCommonHeader;
					if (header != null) header.requestUpdate();
				}
				if (m_onUseCallback != null) m_onUseCallback();
				OnClose();
			}, m_healItemData.userItemId, 0);
		}
	}
}
