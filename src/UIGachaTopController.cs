/*
 * Drives the summon screen. On Start it finds the map footer and base objects, reads the gacha,
 * map and banner components off the footer, and fills in the banner, end date, prices and location
 * for the selected offer. The arrow buttons move m_SelectIndex through m_GachaIDList. The one-draw
 * and ten-draw buttons open a confirm dialog whose buy button either moves on to the map gacha or
 * shows a cost error. GachaEffect sends the draw, executeGachaTest preloads each drawn character's
 * images through LoadSet and feeds them to the loot box effect, and when that effect finishes
 * DrawGachaResult opens. The rate button opens OutDetails only once every offer's rates have
 * arrived, which m_isDetailAcquired tracks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lambda.Net;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Lambda
{
	public class UIGachaTopController : UIControlBase
	{
		private const string	UIGACHATOP_RESOURCES_PATH = "Prefabs/HUD/commonUi/UIGachaTop";
		/// <summary>
		/// {0} takes the currency item name and {1:D} the price; the D specifier accepts only
		/// integral values, so price must stay an integer type or string.Format throws a
		/// FormatException.
		/// </summary>
		private const string	GACHA_PRICE_TEXT_FORMAT = "消費{0}　{1:D}";
		/// <summary>
		/// Shows an offer's end time to the minute on a 24-hour clock.
		/// </summary>
		private const string	DATE_TEXT_FORMAT = "yyyy/MM/dd HH:mm";
		private const string	LOCATIONUPDATE_DIALOG_TITLE = "位置情報更新";
		private const string	LOCATIONUPDATE_DIALOG_MESSAGE = "位置情報を更新します\n地図を表示しますか";

		[SerializeField]
		private CanvasGroup m_gachaTopBGCanvasGroup = null;
		[SerializeField]
		private GameObject m_eventDateObject = null;
		[SerializeField]
		private TextMeshProUGUI m_eventDateText = null;
		[SerializeField]
		private TextMeshProUGUI m_oneTimesGachaPriceText = null;
		[SerializeField]
		private TextMeshProUGUI m_tenTimesGachaPriceText = null;
		[SerializeField]
		private TextMeshProUGUI m_locationText = null;
		[SerializeField]
		private Image m_gachaTopImage = null;
		[SerializeField]
		private Image m_oneTimesGachaPriceImage = null;
		[SerializeField]
		private Image m_tenTimesGachaPriceImage = null;
		[SerializeField]
		private CustomButton m_arrowRightButton = null;
		[SerializeField]
		private CustomButton m_arrowLeftButton = null;
		[SerializeField]
		private CustomButton m_oneTimesGachaButton = null;
		[SerializeField]
		private CustomButton m_tenTimesGachaButton = null;
		[SerializeField]
		private CustomButton m_locationUpdateButton = null;
		[SerializeField]
		private CustomButton m_dischargeRateButton = null;

		/// <summary>
		/// Found by name in ReferenceResolution; Initialize reads the gacha, map and banner
		/// components from this one object.
		/// </summary>
		private GameObject m_mapFooter;

		private GachaDataSetting m_GachaData;

		private MapDataSetting m_MapData;

		private BannerDataSetting m_BannerData;

		private MyPageMapMain m_MyPageMain;

		/// <summary>
		/// Index into m_GachaIDList for the banner on screen. The arrow handlers wrap it and
		/// UpdateBannerImage resets it to 0 when out of range; it is separate from
		/// m_GachaData.m_SelectIndex, which UpdateBannerImage overwrites with the shown offer's own
		/// index.
		/// </summary>
		private	int m_SelectIndex;

		private	List<string> m_GachaIDList = new List<string>();

		private List<BannerDataSetting.BannerInfo> m_gachaTopBanners;

		/// <summary>
		/// Gates the rate button's stream; it is reset to false on each Initialize and set true
		/// only when all rate requests started there have called back.
		/// </summary>
		private	bool	m_isDetailAcquired = false;

		/// <summary>
		/// Loads the prefab at UIGACHATOP_RESOURCES_PATH under parent, initialises it as
		/// TYPE.CHARACTER with the parent's MainBase, then hands it to createCallback if one was
		/// given.
		/// </summary>
		public static void createGachaTopControl(GameObject parent, Action<UIControlBase> createCallback)
		{
			MainBase mainBase = parent.GetComponent<MainBase>();

			UIControlBase.create(UIGACHATOP_RESOURCES_PATH, parent, (UIControlBase b) =>
			{
				b.init(TYPE.CHARACTER, mainBase);
				if (createCallback != null)
				{
					createCallback(b);
				}
			});
		}

		/// <summary>
		/// GameObject.Find sees only active objects, so both UIMapFooter and Base must be active in
		/// the scene before Start runs, and Base must carry a MyPageMapMain.
		/// </summary>
		private void ReferenceResolution()
		{
			m_mapFooter = GameObject.Find("UIMapFooter");
			// Fills the inherited m_mainBase; Initialize later casts the same reference to
			// MyPageMapMain for the location dialog.
			m_mainBase = GameObject.Find("Base").GetComponent<MyPageMapMain>();
		}

		/// <summary>
		/// Wires each serialized button that is assigned; an unassigned one is simply left without
		/// a handler.
		/// </summary>
		private void EventActionReferenceResolution()
		{
			if (m_arrowRightButton != null)
			{
				m_arrowRightButton.onClick.AddListener(ArrowRightButtonAction);
			}
			if (m_arrowLeftButton != null)
			{
				m_arrowLeftButton.onClick.AddListener(ArrowLeftButtonAction);
			}
			if (m_oneTimesGachaButton != null)
			{
				m_oneTimesGachaButton.onClick.AddListener(GachaOneTimesButtonAction);
			}
			if (m_tenTimesGachaButton != null)
			{
				m_tenTimesGachaButton.onClick.AddListener(GachaTenTimesButtonAction);
			}
			if (m_locationUpdateButton != null)
			{
				m_locationUpdateButton.onClick.AddListener(LocationUpdateButtonAction);
			}
			if (m_dischargeRateButton != null)
			{
				// Clicks that arrive while m_isDetailAcquired is false are dropped by Where rather
				// than queued. AddTo(this) disposes the subscription when this GameObject is
				// destroyed.
				m_dischargeRateButton
					.OnClickAsObservable()
					.Where(_ => m_isDetailAcquired == true)
					.Subscribe(DischargeRateButtonAction)
					.AddTo(this);
			}
		}

		/// <summary>
		/// Must run after ReferenceResolution, since it reads m_mapFooter and m_mainBase. If any of
		/// the three footer components is missing it returns before wiring any button or setting
		/// the location button.
		/// </summary>
		public void Initialize()
		{
			m_GachaData = m_mapFooter.GetComponent<GachaDataSetting>();
			m_MapData = m_mapFooter.GetComponent<MapDataSetting>();
			m_BannerData = m_mapFooter.GetComponent<BannerDataSetting>();
			m_MyPageMain = m_mainBase as MyPageMapMain;
			m_isDetailAcquired = false;

			// バナー情報取得
			if (m_GachaData == null || m_MapData == null || m_BannerData == null)
			{
				return;
			}
			m_GachaIDList = m_GachaData.GachaIDList;
			MapDataSetting.AreaInfo display = m_MapData.DisplayAreaInfo;
			// Unity names an instantiated prefab "UIGachaTop(Clone)", so only an object with
			// exactly that name gets the background, page title, location and rate requests.
			// Button wiring below runs for any name.
			if (name == "UIGachaTop(Clone)")
			{
				m_gachaTopBGCanvasGroup.alpha = 1;
				UIPageTitleUtility.setPage("召喚", "特別な八咫烏召喚で武将獲得");

				// A location string that is present but empty starts a geo lookup, and the text is
				// drawn when that answers. A null or non-empty location is drawn at once.
				if (m_MapData.DisplayAreaInfo.location != null && m_MapData.DisplayAreaInfo.location.Length == 0)
				{
					m_MapData.UseGeoAPI(display.lat, display.lon, () =>
					{
						DrawLocation();
					});
				}
				else
				{
					DrawLocation();
				}

				// Once the list arrives, the banner is set up first and then one rate request goes
				// out per offer; the second argument passes no failure handler.
				m_GachaData.GetGachaList(() =>
				{
					BannerChangeButtonSetup();
					// gachaNum is fixed before any rate callback runs. With an empty list no
					// callback fires, so m_isDetailAcquired stays false and the rate button never
					// opens.
					var gachaNum = m_GachaData.m_GachaList.Count;
					var count = 0;
					foreach (var info in m_GachaData.m_GachaList)
					{
						m_GachaData.GetGachaRate(info, (GachaDataSetting.GachaInfo gachaInfo, Lambda.Net.GetGachaRateRcvMessage rate) =>
						{
							// The rate cache key joins ID and sub-ID with an underscore, e.g.
							// gachaID 12 and sub 3 give "12_3"; OutDetails looks rates up with the
							// same format.
							var key = info.gachaID + "_" + info.sub_GachaID;
							if (!m_GachaData.rateData.ContainsKey(key))
							{
								m_GachaData.rateData.Add(key, rate);
							}
							count++;

							// This turns true only once every entry of m_GachaList has answered.
							// A callback whose key is already stored still raises count, so the
							// rate button stays filtered out until each offer has answered once.
							m_isDetailAcquired = count >= gachaNum;
						});
					}
				}, null);
			}

			EventActionReferenceResolution();

			if (m_locationUpdateButton != null)
			{
				// The location update button shows only when the area on display is not a base.
				m_locationUpdateButton.gameObject.SetActive(display.isBase == false);
			}
		}

		/// <summary>
		/// Resolves references before Initialize because Initialize dereferences m_mapFooter and
		/// m_mainBase straight away.
		/// </summary>
		private void Start()
		{
			ReferenceResolution();

			// This screen takes over UIBase only when the main base already holds one.
			if (m_mainBase.UIBase != null)
			{
				m_mainBase.UIBase = this;
			}

			Initialize();
		}

		private void BannerChangeButtonSetup()
		{
			m_gachaTopBanners = m_BannerData.GetGachaBannerInfo(BANNER_PLACE.MAP);

			// 左右ボタンの有効/無効
			var isEnable = m_GachaIDList.Count >= 2;
			if (m_arrowLeftButton != null && m_arrowLeftButton.gameObject != null)
			{
				m_arrowLeftButton.gameObject.SetActive(isEnable);
			}
			if (m_arrowRightButton != null && m_arrowRightButton.gameObject != null)
			{
				m_arrowRightButton.gameObject.SetActive(isEnable);
			}

			// Starts from the offer the data component last had selected, so reopening the screen
			// shows the same banner.
			m_SelectIndex = m_GachaData.m_SelectIndex;
			UpdateBannerImage();
		}

		/// <summary>
		/// Draws everything for m_GachaIDList[m_SelectIndex] using its one-draw and ten-draw
		/// variants. With no IDs nothing changes; an index past the end falls back to 0, e.g. 3 IDs
		/// with index 5 show the first offer.
		/// </summary>
		private void UpdateBannerImage()
		{
			if (m_GachaIDList.Count == 0)
			{
				return;
			}
			if (m_GachaIDList.Count - 1 < m_SelectIndex)
			{
				m_SelectIndex = 0;
			}
			var gachaID = m_GachaIDList[m_SelectIndex];

			var gachaInfo_1 = m_GachaData.GetGachaInfo(gachaID, GachaDataSetting.Times.One);
			var gachaInfo_10 = m_GachaData.GetGachaInfo(gachaID, GachaDataSetting.Times.Ten);
			// Writing the shown offer's index back makes GetSelectGachaInfo, used by GachaCheck
			// and DrawGachaResult, return this offer.
			m_GachaData.m_SelectIndex = gachaInfo_1.index;

			// 日時
			if ((Util.Now.Year + 100) > gachaInfo_1.endTime.Year)
			{
				m_eventDateObject.SetActive(true);
				var date = gachaInfo_1.endTime.ToString(DATE_TEXT_FORMAT);
				m_eventDateText.text = date;
			}
			else
			{
				m_eventDateObject.SetActive(false);
			}

			// バナー
			if (gachaInfo_1.gachaTopSprite)
			{
				m_gachaTopImage.sprite = gachaInfo_1.gachaTopSprite;
			}
			else
			{
				m_gachaTopImage.sprite = null;
			}
			// Resets the tint so the banner sprite shows in its own colours.
			m_gachaTopImage.color = Color.white;

			// ガチャ消費アイテム/価格
			var mItemInfo_1 = GameManager.getInstance.master.GetItemInfo(gachaInfo_1.currencyItemID);
			var mItemInfo_10 = GameManager.getInstance.master.GetItemInfo(gachaInfo_10.currencyItemID);
			m_oneTimesGachaPriceText.text = string.Format(GACHA_PRICE_TEXT_FORMAT, mItemInfo_1.ItemName, gachaInfo_1.price);
			// The icon is looked up from the one-draw currency and also placed on the ten-draw
			// price, so both price rows show the same icon.
			var itemIcon = UIResourceStorage.getInstance().getImage(gachaInfo_1.currencyItemID, UIResourceStorage.ImageResourceCategory.ItemIcon);
			m_oneTimesGachaPriceImage.sprite = itemIcon.sprite;
			m_tenTimesGachaPriceText.text = string.Format(GACHA_PRICE_TEXT_FORMAT, mItemInfo_10.ItemName, gachaInfo_10.price);
			m_tenTimesGachaPriceImage.sprite = itemIcon.sprite;
		}

		public void DrawLocation()
		{
			var text = m_MapData.DisplayAreaInfo.location;
			m_locationText.text = text;
		}

		/// <summary>
		/// count comes from the buttons as 1 or 10. The dialog's parts are reached through fixed
		/// child paths, so renaming anything in the GachaCheckDialog prefab breaks these Find
		/// calls.
		/// </summary>
		private void GachaCheck(int count)
		{
			//確認ダイアログ
			SearchDialog view = DialogUtility.ShowSearchDialogView("Prefabs/HUD/commonUi/GachaCheckDialog");
			var child = view.transform.Find("animParent").Find("baseFlm").Find("baseWindow");
			var yButton = child.Find("btn").Find("BtnYBack").Find("btnY");
			yButton.GetComponent<CustomButton>().onClick.AddListener(() =>
			{
				view.GetComponent<SearchDialog>().CloseAction();
			});

			GachaDataSetting.GachaInfo currentGacha = m_GachaData.GetSelectGachaInfo();
			// Any count of 10 or more swaps in the ten-draw variant, whose price and currency then
			// fill the dialog.
			if (count >= 10)
			{
				currentGacha = m_GachaData.GetGachaInfo(currentGacha.gachaID, GachaDataSetting.Times.Ten);
			}

			// The item name comes from the selected offer's currency, and a fixed item ID is used
			// when the master has no entry for it. The icon below uses currentGacha's currency.
			var mItemInfo = GameManager.getInstance.master.GetItemInfo(m_GachaData.GetSelectGachaInfo().currencyItemID);
			if (mItemInfo == null)
			{
				// DBに情報がないとき用
				mItemInfo = GameManager.getInstance.master.GetItemInfo("10001");
			}
			var text = child.Find("texadd");
			text.GetComponent<TextMeshProUGUI>().text = m_locationText.text;

			var koban = child.Find("textkoban");
			koban.GetComponent<TextMeshProUGUI>().text = string.Format(GACHA_PRICE_TEXT_FORMAT, mItemInfo.ItemName, currentGacha.price);
			var itemIcon = UIResourceStorage.getInstance().getImage(currentGacha.currencyItemID, UIResourceStorage.ImageResourceCategory.ItemIcon);
			var image = koban.GetComponentInChildren<Image>();
			image.sprite = itemIcon.sprite;

			var gachaname = child.Find("text");
			gachaname.GetComponent<TextMeshProUGUI>().text = currentGacha.name + "召喚を" + count + "回行います\nよろしいですか？";

			var bButton = child.Find("btn").Find("BtnRBuy").Find("btnR");
			// HaveCost decides between drawing and showing an error. isSkipMapInit stays true
			// until MoveToMapGacha calls back. On failure the close callback is set before
			// CloseAction so the cost error appears after the dialog has closed.
			bButton.GetComponent<CustomButton>().onClick.AddListener(() =>
			{
				bool enough = m_GachaData.HaveCost(count);
				if (enough)
				{
					m_GachaData.isSkipMapInit = true;
					var searchDialog = view.GetComponent<SearchDialog>();
					searchDialog.MoveToMapGacha(count, () =>
					{
						m_GachaData.isSkipMapInit = false;
					});
				}
				else
				{
					view.GetComponent<SearchDialog>().OnCloseCompleteCallback = () => m_GachaData.CostErrorDialog(count);
					view.GetComponent<SearchDialog>().CloseAction();
				}
			});
		}

		/// <summary>
		/// Turns the screen on but invisible, records the draw count for DrawGachaResult, and
		/// copies the GACHA tutorial status into GACHA_TMP so TutorialSequence can see it after the
		/// draw. The server result then goes to executeGachaTest.
		/// </summary>
		public void GachaEffect(int count, UnityAction endAction = null)
		{
			GetComponent<CanvasGroup>().alpha = 0f;
			gameObject.SetActive(true);
			m_GachaData.m_Count = count;
			GameManager.getInstance.user.setTutorialStatus(TUTORIAL.GACHA_TMP, GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA));

			m_GachaData.UseGacha((Lambda.Net.ExecGachaRcvMessage info) =>
			{
				executeGachaTest(info, endAction);
			});
		}

		/// <summary>
		/// Shows the rate dialog for the selected offer, from cached rates when present or else
		/// after a fresh request. Call builds the whole dialog, and its closures share selectPage,
		/// info, showRare and namePlateList.
		/// </summary>
		private void OutDetails()
		{
			var Call = new UnityAction<GachaDataSetting.GachaInfo, Lambda.Net.GetGachaRateRcvMessage>
				((GachaDataSetting.GachaInfo showGachaInfo, Lambda.Net.GetGachaRateRcvMessage gachaRates) =>
				{
					var view = DialogUtility.ShowSearchDialogView("Prefabs/HUD/commonUi/EstablishmentDialog");
					var base_parent = view.transform.Find("animParent").Find("data").Find("generalPlate").Find("Mask");
					var rareText = view.transform.Find("animParent").Find("data").Find("generalPlate").Find("textkakuritu").GetComponent<TextMeshProUGUI>();
					var rareTextStar = view.transform.Find("animParent").Find("data").Find("generalPlate").Find("textrea").GetComponent<TextMeshProUGUI>();
					var rareTextLine = view.transform.Find("animParent").Find("data").Find("generalPlate").Find("textline").GetComponent<TextMeshProUGUI>();

					// gachaList holds every variant of this gachaID, and GachaRates holds its rate
					// messages.
					List<GachaDataSetting.GachaInfo> gachaList = m_GachaData.GetGachaList(showGachaInfo.gachaID);

					List<GetGachaRateRcvMessage> GachaRates = m_GachaData.GetGachaRate(showGachaInfo.gachaID);
					var infos = new List<GetGachaRateRcvMessage.RateSubMessage>();
					int selectPage = 0;

					// Every RateSubMessage of every rate message becomes one page in infos, and
					// selectPage indexes it; the page arrows step through this flat list.
					foreach (var gacha in GachaRates)
					{
						foreach (var rate in gacha.GachaRate)
						{
							infos.Add(rate);
						}
					}
					var info = infos[selectPage];

					var drawTopRate = new UnityAction<GetGachaRateRcvMessage.RateSubMessage>
						((GetGachaRateRcvMessage.RateSubMessage rateInfo) =>
						{
							rareText.text = string.Empty;
							rareTextStar.text = string.Empty;
							rareTextLine.text = string.Empty;
							// Rarity rows are written from the last list entry to the first, one
							// line each. Rates are percentages to four places, e.g. 0.0125 becomes
							// "1.2500%".
							for (int i = rateInfo.RarityRate.Count - 1; i >= 0; i--)
							{
								rareTextStar.text = rareTextStar.text + "★" + rateInfo.RarityRate[i].Rarity + "\n";
								rareTextLine.text = rareTextLine.text + "・・・・・" + "\n";
								rareText.text = rareText.text + (rateInfo.RarityRate[i].Rate * 100).ToString("0.0000") + "%" + " " + "\n";
							}
						});
					drawTopRate(info);

					// Each name plate sits 60 units below the one before: row n is placed at y =
					// -60 × n, so three rows give a drag limit of 180.
					int space = -60;
					TextMeshProUGUI selectRaraText = view.transform.Find("animParent").Find("data").Find("generalPlate").Find("Mask").Find("plate").Find("plateHead").Find("baseSBtnRight").Find("tabNavi").GetComponent<TextMeshProUGUI>();
					Transform rateParent = base_parent.Find("plate").Find("msk").Find("plateset");
					int maxRare = m_GachaData.Getmaxrare(info);
					int showRare = maxRare;
					// The plateset object itself acts as the template and is hidden. Its name,
					// line and par texts are rewritten just before each Instantiate, so every
					// clone copies the text current at that moment.
					GameObject template = rateParent.gameObject;
					template.SetActive(false);
					List<GameObject> namePlateList = new List<GameObject>();

					// Rebuilds the list for showRare. It resets the drag field and scrollbar to
					// the top, makes each move the other, destroys the previous plates, then adds
					// one plate per ItemRate whose character rarity equals showRare.
					var change = new UnityAction<GetGachaRateRcvMessage.RateSubMessage>
						((GetGachaRateRcvMessage.RateSubMessage rateInfo) =>
						{
							selectRaraText.text = "★" + showRare;

							Transform field = base_parent.Find("plate").Find("msk").Find("parent");
							DragObject drag = field.GetComponent<DragObject>();

							Transform bar = base_parent.Find("scrollBar").Find("scrollBarNob");
							GameObject barObj = bar.gameObject;
							DragObject scrollTab = barObj.GetComponent<DragObject>();
							barObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
							field.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

							drag.moveAction = () =>
							{
								scrollTab.Move(drag.GetMoveLength());
							};

							scrollTab.moveAction = () =>
							{
								drag.Move(scrollTab.GetMoveLength());
							};
							foreach (GameObject trush in namePlateList)
							{
								Destroy(trush);
							}
							// Reassigning the captured variable lets the next call of change find
							// and destroy exactly the plates made here.
							namePlateList = new List<GameObject>();
							int count = 0;
							foreach (var item in rateInfo.ItemRate)
							{
								var characterInfo = GameManager.getInstance.master.getCharacterInfo(item.ItemID);
								if (showRare == characterInfo.rarity)
								{
									var name = rateParent.Find("name").GetComponent<TextMeshProUGUI>();
									name.text = characterInfo.name1;
									var line = rateParent.Find("line").GetComponent<TextMeshProUGUI>();
									line.text = "・・・・・";
									var par = rateParent.Find("par").GetComponent<TextMeshProUGUI>();
									par.text = (item.Rate * 100).ToString("0.0000") + "%";
									GameObject nameplate = Instantiate(template, field);
									nameplate.transform.GetComponent<RectTransform>().localPosition = new Vector3(0f, space * count, 0f);
									nameplate.SetActive(true);
									++count;
									namePlateList.Add(nameplate);
								}
							}
							drag.m_MaxDistance = new Vector2(0f, -space * count);

							//備考欄
							Transform caution = base_parent.Find("plate").Find("msk").Find("parent").Find("Notes");
							// The notes block goes directly under the last plate, at the same
							// spacing.
							caution.GetComponent<RectTransform>().localPosition = new Vector3(0f, space * count, 0f);
							int plusLong = 0;
							int cutLong = 0;
							// This adds up the rate entry counts per offer in gachaList until the
							// total exceeds selectPage. The notes then show that offer's warning
							// label. With selectPage 0, the first offer is always picked.
							while (true)
							{
								plusLong += m_GachaData.GetGachaRate(gachaList[cutLong].gachaID, gachaList[cutLong].sub_GachaID).Count;
								if (plusLong > selectPage)
								{
									break;
								}
								++cutLong;
							}
							var cautionText = caution.Find("text").GetComponent<TextMeshProUGUI>();
							cautionText.text = gachaList[cutLong].warningLabel;
						});

					//ガチャ切り替えボタン
					TextMeshProUGUI gachaTitle = view.transform.Find("animParent").Find("baseFlm").Find("baseWindow").Find("tabBtn").Find("baseSBtn").Find("btnSColorY").Find("tabNavi2").GetComponent<TextMeshProUGUI>();
					gachaTitle.text = info.Title;

					Transform left_button = view.transform.Find("animParent").Find("baseFlm").Find("baseWindow").Find("tabBtn").Find("Arrows").Find("arrowL");
					Transform right_button = view.transform.Find("animParent").Find("baseFlm").Find("baseWindow").Find("tabBtn").Find("Arrows").Find("arrowR");

					Transform raraChangeLeftButton = base_parent.Find("plate").Find("plateHead").Find("baseSBtnRight").Find("Arrows").Find("arrowL");
					Transform raraChangeRightButton = base_parent.Find("plate").Find("plateHead").Find("baseSBtnRight").Find("Arrows").Find("arrowR");
					// Buttons are added at runtime to the arrow objects. Left raises showRare and
					// turns itself off once FindRara reports no rarity above the new value; it
					// starts disabled because showRare begins at the highest rarity.
					raraChangeLeftButton.gameObject.AddComponent<Button>().onClick.AddListener(() =>
					{
						++showRare;
						change(info);
						if (m_GachaData.FindRara(info, showRare + 1) == false)
						{
							raraChangeLeftButton.GetComponent<Button>().interactable = false;
						}
						else
						{
							raraChangeLeftButton.GetComponent<Button>().interactable = true;
						}
						raraChangeRightButton.GetComponent<Button>().interactable = true;
					});
					raraChangeLeftButton.GetComponent<Button>().interactable = false;

					// Right lowers showRare and turns itself off when FindRara finds nothing
					// below; either move re-enables the opposite arrow.
					raraChangeRightButton.gameObject.AddComponent<Button>().onClick.AddListener(() =>
					{
						--showRare;
						change(info);
						if (m_GachaData.FindRara(info, showRare - 1) == false)
						{
							raraChangeRightButton.GetComponent<Button>().interactable = false;
						}
						else
						{
							raraChangeRightButton.GetComponent<Button>().interactable = true;
						}
						raraChangeLeftButton.GetComponent<Button>().interactable = true;
					});

					// Switching pages reloads info from infos[selectPage], resets showRare to that
					// page's highest rarity, redraws the list and the rarity summary, and sets the
					// rarity arrows to match.
					var gachaChange = new UnityAction(() =>
					{
						info = infos[selectPage];
						gachaTitle.text = info.Title;

						maxRare = m_GachaData.Getmaxrare(info);
						showRare = maxRare;
						change(info);
						raraChangeLeftButton.GetComponent<Button>().interactable = false;
						if (m_GachaData.FindRara(info, showRare - 1) == false)
						{
							raraChangeRightButton.GetComponent<Button>().interactable = false;
						}
						else
						{
							raraChangeRightButton.GetComponent<Button>().interactable = true;
						}
						drawTopRate(info);
					});

					// The page arrows clamp rather than wrap. Left starts disabled at page 0.
					// Right starts enabled even with a single page, and its handler then returns
					// without changing anything.
					left_button.gameObject.AddComponent<Button>().onClick.AddListener(() =>
					{
						if (selectPage > 0)
						{
							--selectPage;
						}
						else
						{
							return;
						}

						gachaChange();
						right_button.GetComponent<Button>().interactable = true;
						if (selectPage == 0)
						{
							left_button.GetComponent<Button>().interactable = false;
						}
					});
					left_button.GetComponent<Button>().interactable = false;

					right_button.gameObject.AddComponent<Button>().onClick.AddListener(() =>
					{
						if (infos.Count - 1 > selectPage)
						{
							++selectPage;
						}
						else
						{
							return;
						}

						gachaChange();
						left_button.GetComponent<Button>().interactable = true;
						if (infos.Count - 1 == selectPage)
						{
							right_button.GetComponent<Button>().interactable = false;
						}
					});

					change(info);
				});

			// The offer is taken from m_GachaList at the data component's select index, which
			// UpdateBannerImage last set. Its rates come from the rateData cache when stored under
			// its key, and otherwise from a new request.
			GachaDataSetting.GachaInfo serchGacha = m_GachaData.m_GachaList[m_GachaData.m_SelectIndex];
			if (m_GachaData.rateData.Count > 0)
			{
				var key = serchGacha.gachaID + "_" + serchGacha.sub_GachaID;
				if (m_GachaData.rateData.ContainsKey(key) == true)
				{
					Call(serchGacha, m_GachaData.rateData[key]);
				}
				else
				{
					m_GachaData.GetGachaRate(serchGacha, Call);
				}
			}
			else
			{
				m_GachaData.GetGachaRate(serchGacha, Call);
			}
		}

		/// <summary>
		/// Saves GACHA tutorial step 40, hides this screen and locks the MyPage footer. It then
		/// creates the loot box effect and preloads images in LoadSet; the effect starts on
		/// LoadFinish, and its end shows DrawGachaResult, whose close restores alpha and the
		/// footer.
		/// </summary>
		private void executeGachaTest(Lambda.Net.ExecGachaRcvMessage result, UnityAction endAction = null)
		{
			TutorialController.instance.saveTutorialStep(TUTORIAL.GACHA, 40);

			List<string> idList = new List<string>();

			var group = gameObject.GetComponent<CanvasGroup>();
			group.alpha = 0;
			var map = GameObject.Find("Landscape").GetComponent<GenerateMapInfinite>();
			var myPage = GameObject.Find("UIMyPageFooter").GetComponent<CanvasGroup>();
			myPage.interactable = false;

			foreach (var res in result.GachaResult)
			{
				idList.Add(res.PlacedItem.ItemID);
			}

			// The info arrays are sized to the number of draw results, and the loop below fills
			// them in the same order.
			LootBoxDemo.LootBoxInfo gachaResult = new LootBoxDemo.LootBoxInfo(result.GachaResult.Count);

			var resultView = new UnityAction(() =>
			{
				DrawGachaResult(result, () =>
				{
					group.alpha = 1;
					myPage.interactable = true;
					if (endAction != null)
					{
						endAction.Invoke();
					}
				}, false);
			});

			var currentGachaInfo = m_GachaData.GetSelectGachaInfo();

			var gachaEffect = LootBoxDemo.create(currentGachaInfo, () =>
			{
				resultView();
			});

			StartCoroutine(LoadSet(idList, () =>
			{
				int count = 0;
				foreach (var res in result.GachaResult)
				{
					var id = res.PlacedItem.ItemID;
					var itemIcon = UIResourceStorage.getInstance().getImage(id, UIResourceStorage.ImageResourceCategory.CharaIcon);
					var imageContainer = UIResourceStorage.convertImageContainer2Image(itemIcon);
					itemIcon = UIResourceStorage.getInstance().getImage(id, UIResourceStorage.ImageResourceCategory.CharaSoulIcon);
					var soulContainer = UIResourceStorage.convertImageContainer2Image(itemIcon);
					itemIcon = UIResourceStorage.getInstance().getImage(id, UIResourceStorage.ImageResourceCategory.CharaCard);
					var cardContainer = UIResourceStorage.convertImageContainer2Image(itemIcon);

					gachaResult.charIcons[count] = imageContainer;
					gachaResult.charSoul[count] = soulContainer;
					gachaResult.charCards[count] = cardContainer;

					var news = false;

					List<string> idCheck = new List<string>();
					if (m_GachaData.m_BeforeCharacter.ContainsKey(id) && !idCheck.Contains(id))
					{
						// A result counts as new when the pre-draw snapshot has the ID with
						// HeroStatus 0; an ID missing from the snapshot is not new.
						news = m_GachaData.m_BeforeCharacter[id].HeroStatus == 0;
						idCheck.Add(id);
					}
					gachaResult.isNews[count] = news;

					var charInfo = GameManager.getInstance.master.getCharacterInfo(id);
					// Rarity 5 maps to soul type 2, rarity 4 to 1, and any other rarity to 0.
					int soulType = 0;
					if (charInfo.rarity == 5)
					{
						soulType = 2;
					}
					if (charInfo.rarity == 4)
					{
						soulType = 1;
					}
					gachaResult.soulTypes[count] = soulType;
					gachaResult.ids[count] = charInfo.characterID;
					// Each result's latitude and longitude become a position on the generated map
					// for the effect to move toward.
					gachaResult.m_movePosition[count] = map.GetPosition(res.Pos.Latitude, res.Pos.Longitude);

					count++;
				}

				gachaEffect.LoadFinish(gachaResult);
			}));
		}

		public void PlayCardEffect(LootBoxDemo.LootBoxInfo info, int index, UnityAction endAction = null)
		{
			StartCoroutine(onGetCardDemo(info, index, () =>
			{
				if (endAction != null)
				{
					endAction.Invoke();
				}
			}));
		}

		/// <summary>
		/// Turns off raycasts, loads the card demo, then waits for a tap. Without a skipAction it
		/// polls the touch phase each frame until a touch ends or is cancelled; with one, it waits
		/// for a click on the demo's alpha button. Either way the demo is destroyed and raycasts
		/// are restored before endAction.
		/// </summary>
		public IEnumerator onGetCardDemo(LootBoxDemo.LootBoxInfo info, int idx, UnityAction endAction = null)
		{
			DemoController.changeRayCast(false);
			bool isDemo = true;
			LootBoxGetDemo demo = null;
			yield return LootBoxGetDemo.LoadAndCreate(info, idx, (LootBoxGetDemo _demo) =>
			{
				demo = _demo;
			}, () =>
			{
				isDemo = false;
			}, null);

			bool isTap = false;
			if (info.skipAction == null)
			{
				while (!isTap)
				{
					TouchUtility touch = GameManager.getInstance.touchUtility;
					TouchInfo tinfo = touch.GetPhase();
					if (tinfo.state == TouchUtility.TouchState.Ended || tinfo.state == TouchUtility.TouchState.Canceled)
					{
						isTap = true;
						demo.destroy();
					}
					else
					{
						yield return null;
					}
				}
				DemoController.changeRayCast(true);
			}
			else
			{
				demo.m_AlphaButton.AddComponent<CustomButton>().onClick.AddListener(() =>
				{
					isTap = true;
					demo.destroy();
				});
				while (!isTap)
				{
					yield return null;
				}
				DemoController.changeRayCast(true);
			}

			if (endAction != null)
			{
				endAction.Invoke();
			}
		}

		/// <summary>
		/// Shows cards one tap at a time by calling itself from each panel's click. Once index
		/// reaches ids.Count - 1, endAction runs instead: with 3 IDs, indices 0 and 1 get panels,
		/// and the tap on the second panel ends the chain.
		/// </summary>
		public void CardEffect(List<string> ids, int index, UnityAction endAction)
		{
			if (ids.Count - 1 <= index)
			{
				if (endAction != null)
				{
					endAction.Invoke();
				}
			}
			else
			{
				var charInfo = GameManager.getInstance.master.getCharacterInfo(ids[index]);
				var cardImage = UIResourceStorage.getInstance().getImage(charInfo.characterID, UIResourceStorage.ImageResourceCategory.CharaCard);
				GameObject childPanel = new GameObject();
				childPanel.transform.SetParent(transform);
				childPanel.name = "CardID_" + charInfo.characterID;
				childPanel.AddComponent<Image>().sprite = cardImage.sprite;
				childPanel.GetComponent<Image>().material = cardImage.material;
				childPanel.transform.localPosition = Vector3.zero;
				childPanel.transform.localScale = Vector3.one;
				// Each card panel is sized to 540 × 816 and centred under this object.
				childPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(540f, 816f);
				childPanel.AddComponent<CustomButton>().onClick.AddListener(() =>
				{
					index++;
					CardEffect(ids, index, endAction);
					Destroy(childPanel);
				});
			}
		}

		[ContextMenu("Debug Tutorial")]
		public void TutorialSequence()
		{
			// Runs only when GachaEffect copied a positive GACHA status into GACHA_TMP. Setting
			// GACHA_TMP to -1 stops it from running twice; it then saves step 40, plays that
			// slide, and shows the step 50 mask.
			if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA_TMP) > 0)
			{
				GameManager.getInstance.user.userTutorialStatus[TUTORIAL.GACHA] = 40;
				GameManager.getInstance.user.userTutorialStatus[TUTORIAL.GACHA_TMP] = -1;
				TutorialController.instance.saveTutorialStep(TUTORIAL.GACHA, 40);
				StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.GACHA, 40, () =>
				{
					StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.GACHA, 50));
				}));
			}
		}

		/// <summary>
		/// Asks for the user's equipment, heroes, souls, summary and deck to be refreshed, then
		/// shows the result dialog. Its close button runs the tutorial check, unloads each drawn
		/// character's assets and calls endAction.
		/// </summary>
		public void DrawGachaResult(Lambda.Net.ExecGachaRcvMessage result, UnityAction endAction = null, bool removeButton = false)
		{
			APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserEquipmentList);
			APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroList);
			APIManager.instance.APIRequestForUpdate(APIConst.API.GetUserHeroSoulList);
			APIManager.instance.APIRequestForUpdate(APIConst.API.GetHeroSummary);
			APIManager.instance.APIRequestForUpdate(APIConst.API.GetDeck);

			SoundManager.PlaySE("SE_KEKKA", -1);
			var view = DialogUtility.ShowSearchDialogView("Prefabs/HUD/commonUi/GachaResult");
			var child = view.transform.Find("animParent").Find("baseFlm");

			var gachaInfo = m_GachaData.GetSelectGachaInfo();
			// The cost shown for "one more" uses the ten-draw variant when the last draw was 10 or
			// more.
			if (m_GachaData.m_Count >= 10)
			{
				gachaInfo = m_GachaData.GetGachaInfo(gachaInfo.gachaID, GachaDataSetting.Times.Ten);
			}

			var close_button = child.Find("btn").Find("BtnR1").Find("btnY");
			close_button.GetComponent<CustomButton>().onClick.AddListener(() =>
			{
				TutorialSequence();
				foreach (var idList in result.GachaResult)
				{
					m_GachaData.UnloadCharacterAsset(idList.PlacedItem.ItemID);
				}
				if (endAction != null) { endAction.Invoke(); }
			});
			var one_more_button = child.Find("btn").Find("BtnR10").Find("One_more_button");

			var drawCost = new System.Action(() =>
		    {
		        var mItemInfo = GameManager.getInstance.master.GetItemInfo(m_GachaData.GetSelectGachaInfo().currencyItemID);
		        var costText = child.Find("btn").Find("Koban10").Find("One_more_money");
		        costText.GetComponent<TextMeshProUGUI>().text = "消費" + mItemInfo.ItemName + " " + gachaInfo.price + "枚";
		        var itemIcon = UIResourceStorage.getInstance().getImage(mItemInfo.ImageId, UIResourceStorage.ImageResourceCategory.ItemIcon);
		        var image = child.Find("btn").Find("Koban10").Find("icon1");
                image.GetComponent<Image>().sprite = itemIcon.sprite;
			});

			// During the tutorial (GACHA status 0 or above), or when removeButton is set, the "one
			// more" button and its cost are removed. Otherwise the cost is drawn, the gacha list
			// is fetched again, and the button is wired on success or disabled on failure.
			if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0 || removeButton)
			{
				Destroy(child.Find("btn").Find("Koban10").gameObject);
				Destroy(one_more_button.gameObject);
			}
			else
			{
				drawCost();
				m_GachaData.GetGachaList(() =>
				{
					// Unity reports a destroyed object as equal to null, so a late list reply
					// after the button is gone does nothing.
					if (one_more_button == null)
					{
						return;
					}

					one_more_button.GetComponent<CustomButton>().onClick.AddListener(() =>
					{
						var searchDialog = view.GetComponent<SearchDialog>();
						searchDialog.CloseAction();

						var cost = gachaInfo.price;

						searchDialog.LayerDraw(1);
						// Repeats the last draw count at the captured price after closing this
						// dialog.
						searchDialog.MapGacha(m_GachaData.m_Count, cost);
					});

					drawCost();
				}, () =>
				{
					one_more_button.GetComponent<CustomButton>().interactable = false;
				});
				APIManager.instance.CloseLoading();
				m_GachaData.isSkipMapInit = false;

				m_GachaData.transform.GetComponent<UIMapEffect>().AreaInfoUpdate();

				GameManager.getInstance.UI.uiCommonHeader.setHeaderInfo(GameManager.getInstance.user, false);
				GameManager.getInstance.UI.uiCommonHeader.GetComponent<CanvasGroup>().interactable = true;
			}

			var content = child.Find("generalPlate").Find("Contents").Find("basePlate").Find("Plate");
			// Fills the large portrait panel for one character: stars, name, job icon, cut-in
			// image, force and attack.
			var picAction = new System.Action<string>((string id) =>
		    {
		        // キャラ情報
		        var charInfo = GameManager.getInstance.master.getCharacterInfo(id);
				var picChild = child.Find("generalPlate").Find("face_set");

		        var star = picChild.Find("set").Find("plate").Find("star");
		        // Star children must be named star1 up to starN; star i shows when rarity is at
		        // least i, so rarity 3 with five stars lights star1 to star3.
		        for (int i = 1; i < star.childCount + 1; i++)
		        {
		            var obj = star.Find("star" + i);
		            obj.gameObject.SetActive(false);
		            if (charInfo.rarity >= i)
		            {
		                obj.gameObject.SetActive(true);
		            }
		        }

		        // 名前(set / plate / text)
		        var name = picChild.Find("set").Find("plate").Find("text");
		        name.GetComponent<TextMeshProUGUI>().text = charInfo.name2;
                // character type
                var type = picChild.Find("set").Find("plate").Find("type");
                type.GetComponent<Image>().sprite = UIResourceStorage.getInstance().getImage(((int)charInfo.type).ToString(), UIResourceStorage.ImageResourceCategory.JobIconSmall).sprite;

		        // 顔グラ(set2 / face)
		        var face = picChild.Find("set2").Find("face").GetChild(0).GetComponent<Image>();
                Sprite charactor = UIResourceStorage.getInstance().getImage(charInfo.characterID, UIResourceStorage.ImageResourceCategory.CharaCutIn).sprite;
				face.sprite = charactor;

                var power = picChild.Find("set3").Find("plate").Find("powerSet").Find("countBase3").Find("text");
                power.GetComponent<TextMeshProUGUI>().text = charInfo.baseForce.ToString();

                // Attack
                var attack = picChild.Find("set3").Find("plate").Find("powerSet").Find("countBase").Find("text");
                attack.GetComponent<TextMeshProUGUI>().text = charInfo.baseATK.ToString();
            });

			int count = 0;

			string maxRareChara_Id = string.Empty;
			int maxRareValue = 0;
			// Result i fills slot i of the content plate, so the plate must have at least as many
			// slots as results.
			for (int i = 0; i < result.GachaResult.Count; i++)
			{
				var yourself = content.GetChild(i).gameObject;
				var id = result.GachaResult[i].PlacedItem.ItemID;

				yourself.AddComponent<Button>().onClick.AddListener(() =>
			    {
			        // 選択した武将の絵と構造生成
			        picAction(id);
				});

                // キャラの表示
                var itemIcon = UIResourceStorage.getInstance().getImage(id, UIResourceStorage.ImageResourceCategory.CharaIcon);

                yourself.GetComponent<Image>().sprite = itemIcon.sprite;
                yourself.GetComponent<Image>().material = itemIcon.material;
                // キャラが新しいか
                if (m_GachaData.m_BeforeCharacter[id].HeroStatus == 0)
				{
					yourself.transform.GetChild(0).gameObject.SetActive(true);
				}
				else
				{
					yourself.transform.GetChild(0).gameObject.SetActive(false);
				}

				var charInfo = GameManager.getInstance.master.getCharacterInfo(id);
				// The comparison uses <=, so ties go to the later result: rarities 4, 5, 5 pick
				// the third.
				if (maxRareValue <= charInfo.rarity)
				{
					maxRareValue = charInfo.rarity;
					maxRareChara_Id = id;
				}
				count++;
			}
			// Unused slots are destroyed, e.g. a single draw into a ten-slot plate removes nine.
			for (int i = count; i < content.childCount; i++)
			{
				var childObj = content.GetChild(i).gameObject;
				Destroy(childObj);
			}
			// The portrait opens on the highest-rarity result; tapping a slot switches it.
			picAction(maxRareChara_Id);

			// The shared-location message appears only when the currency is koban or free koban, a
			// location is known, GACHA_TMP is not positive and the GACHA tutorial status is
			// negative; otherwise the text is cleared.
			var useKoban = false;
			if (gachaInfo != null)
			{
				var mItemInfo = GameManager.getInstance.master.GetItemInfo(m_GachaData.GetSelectGachaInfo().currencyItemID);
				if (mItemInfo == null)
				{
					mItemInfo = GameManager.getInstance.master.GetItemInfo("10001");
				}
				else
				{
					useKoban = (mItemInfo.ItemCategory == ITEMCATEGORY.KOBAN || mItemInfo.ItemCategory == ITEMCATEGORY.FREE_KOBAN);
				}
			}

			var location = m_MapData.DisplayAreaInfo.location;

			var text = child.Find("text");
			var textValue = location + "に将魂が共有されました";

			if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA_TMP) > 0)
			{
				useKoban = false;
			}

			if (!useKoban || string.IsNullOrEmpty(location))
			{
				textValue = string.Empty;
			}
			if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0)
			{
				textValue = string.Empty;
			}
			text.GetComponent<TextMeshProUGUI>().text = textValue;

			m_GachaData.DelteGachaID();
		}

		/// <summary>
		/// Counts pending loads up before each request and down in its callback, then yields frames
		/// until the count is zero. Counting up first keeps the total correct even when a callback
		/// fires synchronously. Duplicates are removed, and each ID adds five loads plus one more
		/// when new: two IDs with one new give 11.
		/// </summary>
		public IEnumerator LoadSet(List<string> ids, UnityAction endAction = null)
		{
			int contentsCount = 0;
			ids = ids.Distinct().ToList();
			foreach (string id in ids)
			{
				//ゲーム内立ち絵
				contentsCount++;
				var type = UIResourceStorage.ImageResourceCategory.CharaCutIn;
				UIResourceStorage.getInstance().loadImage(id, type, () =>
				{
					contentsCount--;
				});

				//アイコン
				contentsCount++;
				type = UIResourceStorage.ImageResourceCategory.CharaIcon;
				UIResourceStorage.getInstance().loadImage(id, type, () =>
				{
					contentsCount--;
				});

				//ゲーム内アイコン
				var isNew = m_GachaData.m_BeforeCharacter[id].HeroStatus == 0;
				if (isNew)
				{
					contentsCount++;
					string adv_tag = "adv_1";
					ResourceManager.load<GameObject>("character/" + id, adv_tag, (ResourceOperation asstes) =>
					{
						contentsCount--;
					}, true, false);
				}

				//カード
				contentsCount++;
				type = UIResourceStorage.ImageResourceCategory.CharaCard;
				UIResourceStorage.getInstance().loadImage(id, type, () =>
				{
					contentsCount--;
				});

				//魂
				contentsCount++;
				type = UIResourceStorage.ImageResourceCategory.CharaSoulIcon;
				UIResourceStorage.getInstance().loadImage(id, type, () =>
				{
					contentsCount--;
				});

				//役職
				contentsCount++;
				var charInfo = GameManager.getInstance.master.getCharacterInfo(id);

				type = UIResourceStorage.ImageResourceCategory.JobIconSmall;
				UIResourceStorage.getInstance().loadImage(((int)charInfo.type).ToString(), type, () =>
				{
					contentsCount--;
				});
			}

			while (contentsCount > 0)
			{
				yield return null;
			}

			if (endAction != null)
			{
				endAction.Invoke();
			}
		}

		/// <summary>
		/// Wraps forward: with 3 IDs, index 2 goes to 0.
		/// </summary>
		private void ArrowRightButtonAction()
		{
			m_SelectIndex++;
			if (m_SelectIndex >= m_GachaIDList.Count)
			{
				m_SelectIndex = 0;
			}

			UpdateBannerImage();
		}

		/// <summary>
		/// Wraps backward: with 3 IDs, index 0 goes to 2.
		/// </summary>
		private void ArrowLeftButtonAction()
		{
			m_SelectIndex--;
			if (m_SelectIndex < 0)
			{
				m_SelectIndex = m_GachaIDList.Count - 1;
			}

			UpdateBannerImage();
		}

		private void GachaOneTimesButtonAction()
		{
			GachaCheck(1);
		}

		private void GachaTenTimesButtonAction()
		{
			GachaCheck(10);
		}

		/// <summary>
		/// "Yes" leads to DialogConfirmAction, which switches the map; "No" only closes.
		/// </summary>
		private void LocationUpdateButtonAction()
		{
			DialogUtility.ShowCommonDialog(
				LOCATIONUPDATE_DIALOG_TITLE, LOCATIONUPDATE_DIALOG_MESSAGE,
				"はい", DialogConfirmAction,
				"いいえ", null,
				DialogCommon.Style.Mini
			);
		}

		private void DischargeRateButtonAction(Unit u)
		{
			OutDetails();
		}

		private void DialogConfirmAction(GameObject obj)
		{
			m_MyPageMain.changeMap(null);
		}

		/// <summary>
		/// Clears m_inAction only after endCallback has run, whether or not a UIBase needs closing
		/// first.
		/// </summary>
		public override void closeAnyUI(GameObject main, Action endCallback = null)
		{
			base.closeAnyUI(main, endCallback);
			if (m_mainBase.UIBase != null)
			{
				m_mainBase.UIBase.closeUI(() =>
				{
					if (endCallback != null)
					{
						endCallback.Invoke();
					}
					m_inAction = false;
				});
			}
			else
			{
				if (endCallback != null)
				{
					endCallback();
				}
				m_inAction = false;
			}
		}

		/// <summary>
		/// Opens the GachaTopBase transition on the main base's MyPage layer; once it loads, its
		/// fade-in starts and m_inAction is cleared.
		/// </summary>
		public override void openUI(Action fadeinfunc = null)
		{
			base.openUI();

			LayerSet layer = m_mainBase.myPageLayerSet;

			GameManager.getInstance.UI.setTransion("GachaTopBase", (GameObject g) =>
			{
				g.GetComponent<UIController>().startFadein();
				m_inAction = false;
			}, () =>
			{

			}, layer);
		}

		/// <summary>
		/// When removePrevUI returns false the close coroutine never starts, so m_inAction is
		/// cleared here to keep further actions possible.
		/// </summary>
		public override void closeUI(Action endCallback = null)
		{
			base.closeUI(endCallback);
			bool result = GameManager.getInstance.UI.removePrevUI(() =>
			{
				StartCoroutine(onCloseUI(endCallback));
			});

			if (!result)
			{
				m_inAction = false;
			}
		}

		/// <summary>
		/// Sets the close flag, waits each frame until isClose reports true, then clears
		/// m_inAction, runs the callback and destroys this UI.
		/// </summary>
		private IEnumerator onCloseUI(Action endCallback)
		{
			m_isClose = true;
			while (isClose == false)
			{
				yield return null;
			}

			m_inAction = false;

			if (endCallback != null)
			{
				endCallback();
			}

			destory();
			yield return null;
		}

		/// <summary>
		/// Context-menu hook that runs closeUI from the editor.
		/// </summary>
		[ContextMenu("test")]
		void test()
		{
			closeUI(null);
		}
	}
}
