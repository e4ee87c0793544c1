/*
 * Runs the map screen footer: it registers itself with the game manager's UI while it exists,
 * wires the search, external map and gacha banner buttons, and shows or hides a GPS caution object
 * each frame to match the user's auto-location setting. The selected gacha is one shared index,
 * m_SelectIndex. DrawGachaCost resets it, the arrow actions step it with wraparound, and the
 * banner, cost label and gacha dialog all read it. DrawGacha fetches the gacha list, then opens a
 * dialog whose start callback fills it in and rebuilds it whenever an arrow changes the index. Its
 * buy buttons lead to a confirmation dialog that performs the draw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Lambda.UGUILibrary;
using UnityEngine.Networking;
using Lambda;
using TMPro;
using UnityEngine.UI;
using System.Linq;

namespace Lambda
{
    public class UIMapFooter : MonoBehaviour
    {
        private static readonly string GACHA_PRICE_TEXT_FORMAT = "消費{0}　{1:D}";

        [SerializeField] private MyPageMapMain m_main;

        /// <summary>
        /// ダッシュボード移行用.
        /// </summary>
        [SerializeField] private CustomButton m_toMypageButton;

        /// <summary>
        /// 探す/さがす移行用ボタン.
        /// </summary>
        [SerializeField] private CustomButton m_searchButton;

        /// <summary>
        /// Shown while automatic location update is off and hidden while it is on. Update checks it
        /// for null, so it may be left unassigned.
        /// </summary>
        [SerializeField] private GameObject m_GPS_Caution;

        /// <summary>
        /// 召喚開くやつのボタンを取得.
        /// </summary>
        [SerializeField] private CustomButton m_bannarButton;
        [SerializeField] private CustomButton m_yahooButton;

        [SerializeField] private CustomButton m_baseMoveButton;

        [SerializeField] private TMPro.TextMeshProUGUI m_SearchCountText;
        /// <summary>
        /// UpdateSearchButton always hides this icon.
        /// </summary>
        [SerializeField] private Image m_SearchRankIcon;

        //一回引くガチャの値段
        [SerializeField] private TextMeshProUGUI m_GachaCost;

        [SerializeField] private GameObject m_GachaTop;

        /// <summary>
        /// DrawGachaTop forces both canvas groups fully opaque.
        /// </summary>
        [SerializeField] private CanvasGroup m_Header;
        [SerializeField] private CanvasGroup m_Fooder;

        /// <summary>
        /// Set by DrawGacha while its list request is pending and cleared in both its success and
        /// failure callbacks. The banner ignores taps while it is set, so a second request is not
        /// started.
        /// </summary>
        [SerializeField] bool m_openDialog;
        /// <summary>
        /// Both components come from this same GameObject in Start, so methods that use them need
        /// Start to have run first.
        /// </summary>
        private MapDataSetting m_MapDate;
        private GachaDataSetting m_GachaData;
        /// <summary>
        /// Filled from GachaIDList only when DrawGacha succeeds. The banner and cost label index
        /// GachaShareIDList instead, with the same m_SelectIndex.
        /// </summary>
        private List<string> m_GachaIDList;
        private int m_SelectIndex = 0;
        /// <summary>
        /// Resource folder prefix for the search-area dialog prefabs.
        /// </summary>
        string m_dialogPath = "Prefabs/UI/Search/";

        // Use this for initialization.
        private void Awake() {
            // UIchange
            GameManager.getInstance.UI.uiMapFooter = this;
        }

		/// <summary>
		/// Clears the registration made in Awake, so the game manager's UI does not keep a
		/// reference to a destroyed footer.
		/// </summary>
		private void OnDestroy()
		{
            GameManager.getInstance.UI.uiMapFooter = null;
        }

		/// <summary>
		/// The components are looked up here rather than in Awake. The search listener is added
		/// once for the lifetime of the object.
		/// </summary>
		private void Start()
        {
            m_GachaData = transform.GetComponent<GachaDataSetting>();
            m_MapDate = transform.GetComponent<MapDataSetting>();

            // コールバック設定.
            m_searchButton.onClick.AddListener(onClickSearchBtn);

            UpdateSearchButton();
		}

        /// <summary>
        /// The map button is hidden when the user's dontShowYahooMapIcon flag is 1. Otherwise it is
        /// shown and rewired.
        /// </summary>
        public void SetMapButton()
		{
            if(GameManager.getInstance.user.m_userInfo.dontShowYahooMapIcon == 1)
			{
                m_yahooButton.gameObject.SetActive(false);
            }
            else
			{
                m_yahooButton.gameObject.SetActive(true);

                // 地図からゲームに戻った時に複数回割り当てられないように、全削除してから登録.
                m_yahooButton.onClick.RemoveAllListeners();
                m_yahooButton.onClick.AddListener(() => {
                    // The coordinates are read at tap time, so the map opens at the area displayed
                    // when the button is tapped, not when SetMapButton ran.
                    double lat = m_MapDate.DisplayAreaInfo.lat;
                    double lon = m_MapDate.DisplayAreaInfo.lon;
                    AppManager.getInstance.LaunchYMAP(lat, lon);
                });
            }
            
        }

        /// <summary>
        /// 見た目を更新する
        /// </summary>
        public void requestUpdate() {
        }

        private void onDraw() {
        }
        
         /// <summary>
        /// 一つ前の生成物を表示する.
        /// </summary>
        private void ArrowRightButtonAction()
        {
            m_SelectIndex++;
            // Wraps forward: with 3 IDs, index 2 becomes 3 and is reset to 0.
            if (m_SelectIndex >= m_GachaIDList.Count) m_SelectIndex = 0;
        }


        /// <summary>
        /// 一つ後の生成物を表示する.
        /// </summary>
        private void ArrowLeftButtonAction()
        {
            m_SelectIndex--;
            // Wraps backward: with 3 IDs, index 0 becomes -1 and is set to 2.
            if (m_SelectIndex < 0) m_SelectIndex = m_GachaIDList.Count - 1;
        }

        /// <summary>
        /// Passes the negation of isActive to the map view, so showing the gacha top turns the map
        /// view off and hiding it turns the view back on.
        /// </summary>
        public void DrawGachaTop(bool isActive)
        { 
           // 地図の変更.hide <=classA を変更.
            DemoController.changeMapSceneView(!isActive);

            // The alpha is reset to 1 whether the gacha top is being shown or hidden.
            m_Header.alpha = 1;
            m_Fooder.alpha = 1;
            m_GachaTop.SetActive(isActive);
        }

        //初回のガチャの値段設定
        public void DrawGachaCost()
        {
            // Reads GachaDataSetting from the object named "UIMapFooter" into a local with the
            // same name as the field. The closure below uses this local, while BannerChange reads
            // the field.
            GameObject F = GameObject.Find("UIMapFooter");
            GachaDataSetting m_GachaData = F.GetComponent<GachaDataSetting> ();
            // Resetting to the first entry makes the banner and the cost show the first shared
            // gacha.
            m_SelectIndex = 0;
   
            // updateCost runs twice: once right away with whatever list is already loaded, and
            // again after GetGachaList reports back.
            UnityAction updateCost = delegate () {
                // The label is cleared first, so an empty list or missing gacha info leaves it
                // blank instead of showing a stale price.
                m_GachaCost.text = string.Empty;

                List<string> gachaList = m_GachaData.GachaShareIDList;

                // Called before the empty check so that BannerChange can hide the banner when
                // there is no gacha.
                BannerChange();
                if (gachaList.Count == 0)
                {
                    return;
                }

                string id = gachaList[m_SelectIndex];
                GachaDataSetting.GachaInfo oneTimesGachaInfo = m_GachaData.GetGachaInfo(id, GachaDataSetting.Times.One);
                if (oneTimesGachaInfo != null)
                {
                    // Only the single-draw price is shown in the footer.
                    m_GachaCost.text = oneTimesGachaInfo.price.ToString();
                }
            };
            updateCost();

            m_GachaData.GetGachaList(() => { 
                updateCost();
            }, null);
        }

        //ガチャの更新
        public void Gacha(int count, UnityAction endAction = null)
        {
            // Passes the draw count and completion action to the UIGachaTopController on this same
            // GameObject.
            GetComponent<UIGachaTopController>().GachaEffect(count, endAction);
        }

		[ContextMenu("Debug Tutorial")]
		public void TutorialSequence(TUTORIAL_GACHA_STEP step)
        {
            // Input is turned off only while the gacha tutorial status is non-negative. The mask
            // callbacks below turn it back on either way.
            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0)
            {
                DemoController.changeActiveUI(false);
            };

            if (step == TUTORIAL_GACHA_STEP.show_explanation_image_1)
            {
                // When the first explanation slide finishes, the method calls itself with
                // tap_gacha, which takes the final branch and shows that step's mask.
                StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.GACHA, (int)step, () => { TutorialSequence(TUTORIAL_GACHA_STEP.tap_gacha); }));
            }
            else if (step == TUTORIAL_GACHA_STEP.show_explanation_image_4)
            {
                StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.GACHA, (int)step, () => {

                    // After the fourth slide, the mask for step 90 is shown, and input is
                    // re-enabled once that mask reports back.
                    StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.GACHA, 90, (mask) =>
                    {
                        DemoController.changeActiveUI(true); 
                    }));


                }));
            }
            else
            {
                // Any other step shows the mask whose number is the enum's integer value.
                StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.GACHA, (int)step, (mask) => { DemoController.changeActiveUI(true); }));
            }

        }

        public void TutorialEnd()
		{
            TutorialController.instance.hideTutorialMask();
		}

        //ガチャの進行
        public void DrawGacha()
        {
            // Hides any tutorial mask and blocks input until the gacha list request succeeds or
            // fails.
            TutorialEnd();

            DemoController.changeActiveUI(false);

            m_openDialog = true;

            m_GachaData.GetGachaList(() => {
                m_GachaIDList = m_GachaData.GachaIDList;
                DemoController.changeActiveUI(true);
                // Continues the tutorial at the ten-draw step before the dialog opens.
                TutorialSequence(TUTORIAL_GACHA_STEP.start_10ren);

                m_openDialog = false;

                var view = DialogUtility.ShowSearchDialogView(m_dialogPath + "MapGachaDialog");
                // All lookups below are relative to animParent/baseFlm, so the prefab must keep
                // that hierarchy; Transform.Find returns null for a missing child.
                Transform parent = view.transform.Find("animParent").Find("baseFlm");
                view.GetComponent<SearchDialog>().m_startCallBack = delegate()
                {
                    // Rebuilds the whole dialog from the current m_SelectIndex. Each arrow tap
                    // runs it again.
                    UnityAction updateDialog = delegate ()
                    {
                        TextMeshProUGUI AreaTitle = parent.Find("Plate").Find("text").GetComponent<TextMeshProUGUI>();
                        AreaTitle.text = m_MapDate.DisplayAreaInfo.location;
                        Image gachaBanner = parent.Find("banner").GetComponent<Image>();

                        Transform koban1_value = parent.Find("btn").Find("Koban1").Find("count");
                        Transform koban10_value = parent.Find("btn").Find("Koban10").Find("count");

                        string gachaID = m_GachaIDList[m_SelectIndex];

                        GachaDataSetting.GachaInfo oneTimesGachaInfo = m_GachaData.GetGachaInfo(gachaID, GachaDataSetting.Times.One);
                        GachaDataSetting.GachaInfo tenTimesGachaInfo = m_GachaData.GetGachaInfo(gachaID, GachaDataSetting.Times.Ten);
                        // Copies the selection into GachaDataSetting so that it matches the gacha
                        // shown.
                        m_GachaData.m_SelectIndex = m_SelectIndex;
                        if (oneTimesGachaInfo.gachaDialogSprite)
                        {
                            gachaBanner.sprite = oneTimesGachaInfo.gachaDialogSprite;
                        }
                        else
                        {
                            gachaBanner.sprite = null;
                        }
                        // The color is reset to white so the sprite draws untinted.
                        gachaBanner.color = Color.white;

                        MasterItemInfo oneTimeUseItem = GameManager.getInstance.master.GetItemInfo(oneTimesGachaInfo.currencyItemID);
                        MasterItemInfo tenTimesUseItem = GameManager.getInstance.master.GetItemInfo(tenTimesGachaInfo.currencyItemID);


                        // moneyGacha becomes true only when the single-draw currency item exists
                        // and is KOBAN or FREE_KOBAN. When the item lookup fails, the fallback
                        // item "10001" is used and moneyGacha stays false, which clears the area
                        // title below.
                        bool moneyGacha = false;
                        if (oneTimeUseItem == null)
                        {
                            oneTimeUseItem = GameManager.getInstance.master.GetItemInfo("10001");
                        }
                        else
                        {
                            moneyGacha = (oneTimeUseItem.ItemCategory == ITEMCATEGORY.KOBAN ||
                                          oneTimeUseItem.ItemCategory == ITEMCATEGORY.FREE_KOBAN);
                        }

                        if (tenTimesUseItem == null)
                        {
                            tenTimesUseItem = GameManager.getInstance.master.GetItemInfo("10001");
                        }

                        if (moneyGacha == false)
                        {
                            AreaTitle.text = string.Empty;
                        }
                        koban1_value.GetComponent<TextMeshProUGUI>().text = string.Format(GACHA_PRICE_TEXT_FORMAT, oneTimeUseItem.ItemName, oneTimesGachaInfo.price);

                        koban10_value.GetComponent<TextMeshProUGUI>().text = string.Format(GACHA_PRICE_TEXT_FORMAT, tenTimesUseItem.ItemName, tenTimesGachaInfo.price);

                        // Takes whatever icon is cached now and refreshes it after loadImage
                        // completes. Both buttons show the single-draw currency icon, and the
                        // confirmation dialog uses the icon held when it opens.
                        ImageContainer costItemImage = UIResourceStorage.getInstance().getImage(oneTimeUseItem.ImageId, UIResourceStorage.ImageResourceCategory.ItemIcon);
                        UIResourceStorage.getInstance().loadImage(oneTimeUseItem.ImageId, UIResourceStorage.ImageResourceCategory.ItemIcon, () => {
                            costItemImage = UIResourceStorage.getInstance().getImage(oneTimeUseItem.ImageId, UIResourceStorage.ImageResourceCategory.ItemIcon);
                            parent.Find("btn").Find("Koban1").Find("icon").GetComponent<Image>().sprite = costItemImage.sprite;
                            parent.Find("btn").Find("Koban10").Find("icon").GetComponent<Image>().sprite = costItemImage.sprite;
                        });

                        // Opens the confirmation dialog for a draw of count. It re-reads the gacha
                        // ID and infos at open time, so a later arrow change is reflected.
                        UnityAction<int> checkDialog = delegate (int count)
                        {
                            var checkview = DialogUtility.ShowSearchDialogView("Prefabs/HUD/commonUi/GachaCheckDialog");
                            Transform checkChild = checkview.transform.Find("animParent").Find("baseFlm").Find("baseWindow");
                            SearchDialog checkSearchDialog = checkview.GetComponent<SearchDialog>();
                            Transform yesButton = checkChild.Find("btn").Find("BtnYBack").Find("btnY");
                            // The button under BtnYBack only closes the confirmation dialog.
                            yesButton.GetComponent<CustomButton>().onClick.AddListener(delegate ()
                            {
                                checkSearchDialog.CloseAction();
                            });

                            gachaID = m_GachaIDList[m_SelectIndex];
                            oneTimesGachaInfo = m_GachaData.GetGachaInfo(gachaID, GachaDataSetting.Times.One);
                            tenTimesGachaInfo = m_GachaData.GetGachaInfo(gachaID, GachaDataSetting.Times.Ten);
                            // A count of 10 or more uses the ten-draw info; anything else uses the
                            // single-draw info.
                            var selectGachaInfo = (count >= 10) ? tenTimesGachaInfo : oneTimesGachaInfo;

                            MasterItemInfo gachaItemInfo = GameManager.getInstance.master.GetItemInfo(selectGachaInfo.currencyItemID);
                            checkChild.Find("textkoban").Find("icon").GetComponent<Image>().sprite = costItemImage.sprite;
                            TextMeshProUGUI koban = checkChild.Find("textkoban").GetComponent<TextMeshProUGUI>();
                            koban.text = string.Format(GACHA_PRICE_TEXT_FORMAT, gachaItemInfo.ItemName, selectGachaInfo.price);

                            TextMeshProUGUI text = checkChild.Find("text").GetComponent<TextMeshProUGUI>();
                            text.text = (selectGachaInfo.name + "召喚を" + count.ToString() + "回行います\nよろしいですか？");
                            Transform OKButton = checkChild.Find("btn").Find("BtnRBuy").Find("btnR");
                            OKButton.GetComponent<CustomButton>().onClick.AddListener(delegate ()
                            {
                                // Sets the selection from the info's own index before the draw,
                                // then closes the confirmation dialog.
                                m_GachaData.m_SelectIndex = selectGachaInfo.index;
                                checkSearchDialog.MapGacha(count, selectGachaInfo.price);
                                checkSearchDialog.CloseAction();
                            });
                        };
                        // Listeners are cleared before adding, because updateDialog runs again on
                        // each arrow tap and the listeners would otherwise pile up.
                        Transform BtnR1 = parent.Find("btn").Find("BtnR1").Find("btnR");
                        BtnR1.GetComponent<CustomButton>().onClick.RemoveAllListeners();
                        BtnR1.GetComponent<CustomButton>().onClick.AddListener(delegate ()
                        {
                            // The tap does not open the confirmation directly. It sets the main
                            // dialog's close callback, so the confirmation appears after the main
                            // dialog finishes closing.
                            view.GetComponent<SearchDialog>().OnCloseCompleteCallback = delegate ()
                            {
                                checkDialog(1);
                            };
                        });

                        Transform BtnR10 = parent.Find("btn").Find("BtnR10").Find("btnR");
                        BtnR10.GetComponent<CustomButton>().onClick.RemoveAllListeners();
                        BtnR10.GetComponent<CustomButton>().onClick.AddListener(delegate ()
                        {
                            
                            // During the gacha tutorial, the ten-draw button skips the
                            // confirmation: it ends the mask and draws 10 directly from the main
                            // dialog.
                            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0)
                            {
                                TutorialEnd();
                                view.GetComponent<SearchDialog>().MapGacha(10);
                            }

                            else
                            {
                                view.GetComponent<SearchDialog>().OnCloseCompleteCallback = delegate ()
                                {
                                    checkDialog(10);
                                };
                            }
                        });
                    };
                    updateDialog();

                    Transform gachaArrowR = parent.Find("Arrows").Find("arrowR");
                    Transform gachaArrowL = parent.Find("Arrows").Find("arrowL");

                    // The arrow listeners are added once per dialog start, outside updateDialog,
                    // so they do not stack.
                    gachaArrowR.gameObject.GetComponent<CustomButton>().onClick.AddListener(delegate ()
                    {
                        ArrowRightButtonAction();
                        updateDialog();
                    });
                    gachaArrowL.gameObject.GetComponent<CustomButton>().onClick.AddListener(delegate ()
                    {
                        ArrowLeftButtonAction();
                        updateDialog();
                    });

                    // Adds a button component to the background mask so that tapping outside the
                    // window closes the dialog.
                    view.transform.Find("DialogBgMask(Clone)").gameObject.AddComponent<CustomButton>().onClick.AddListener(delegate ()
                    {
                        view.GetComponent<SearchDialog>().CloseAction();
                    });
                };
            }, () => { 
                // On failure, no dialog opens; the flag is cleared and input is restored.
                m_openDialog = false;
                DemoController.changeActiveUI(true);
            });

        }

        /// <summary>
        /// バナーの更新.
        /// </summary>
        private void BannerChange()
        {
            List<string> gachaList = m_GachaData.GachaShareIDList;
            if(gachaList.Count == 0)
            {
                // With no shared gacha, the banner's parent object is hidden and nothing is wired.
                m_bannarButton.transform.parent.gameObject.SetActive(false);
                return;
            }
            m_bannarButton.transform.parent.gameObject.SetActive(true);

            // Listeners are replaced, not added to, because DrawGachaCost calls this method on
            // each of its updates.
            m_bannarButton.onClick.RemoveAllListeners();
            m_bannarButton.onClick.AddListener(() => {
                if(m_openDialog)
                {
                    return;
                }
                DrawGacha();
            });

            // m_SelectIndex must be within the shared list. DrawGachaCost resets it to 0 before
            // calling this.
            string id = gachaList[m_SelectIndex];
            var oneTimesGachaInfo = m_GachaData.GetGachaInfo(id, GachaDataSetting.Times.One);
            if (oneTimesGachaInfo != null)
            {
                m_bannarButton.GetComponent<Image>().sprite = oneTimesGachaInfo.mapGachaSprite;
            }
        }

        /// <summary>
        /// 探し直すボタンの更新.
        /// </summary>
        public void UpdateSearchButton()
        {
            var headQuarters = GameManager.getInstance.user.userHeadQuarters;
            if (headQuarters.searchCount > 0)
            {
                // When free searches remain, it shows the count, for example 3 gives "3/5回無料".
                // Otherwise it shows the paid cost from the map data.
                m_SearchCountText.text = headQuarters.searchCount.ToString() + "/5回無料";
            }
            else
            {
                m_SearchCountText.text = m_MapDate.SEARCH_COST.ToString() + "銭";
            }

            m_SearchRankIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// 「探す」ボタン.
        /// </summary>
        void onClickSearchBtn()
        {
            TutorialController.instance.hideTutorialMask();

            // Blocks input, then shows tutorial slide 60. After that slide, it shows mask 70
            // together with the search count dialog, and input returns once the mask reports back.
            DemoController.changeActiveUI(false);
            StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.GACHA, 60, () => {
                StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.GACHA, 70, (mask) => {
                    DemoController.changeActiveUI(true);
                }));
                DialogUtility.ShowSearchDialogView(m_dialogPath + "SearchCountDialog");
            }));
        }

        private void Update()
        {
            //AppManagerGPSのステータスを測る.
            var status = LocationManager.getInstance.GetStatus();
            var useGps = GameManager.getInstance.user.userSettingInfo.autoUpdateCurrentLocationFlg;


			// The caution object is optional. SetActive is called only when its state must change.
			if (m_GPS_Caution)
			{
				if (useGps == false)
				{
					if (m_GPS_Caution.activeSelf == false)
						m_GPS_Caution.SetActive(true);
				}
				else
				{
					if (m_GPS_Caution.activeSelf == true)
						m_GPS_Caution.SetActive(false);
				}
			}
		}
    }
}
