/*
 * Drives the MyPage buttons and a rotating banner. Start attaches click handlers, most of which
 * log a tracking tag and ask m_main to open a screen, leaving the map first where needed.
 * LoadBanner, when the footer's BannerDataSetting reports an update, starts BannerLoad. BannerLoad
 * waits for master banner data, builds one page icon per banner, and wires the arrows and the
 * banner click. _bannerIndex is shared by the arrows, the banner click and Update, which advances
 * it every m_ChangeTime seconds; changeBunnerState repaints the icons and banner and restarts that
 * timer. The badge methods mirror values from the user's base info.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

namespace Lambda
{
    public class UIMyPageBunner : MonoBehaviour
    {
        [SerializeField]
        private MyPageMapMain m_main;

        [SerializeField]
        private CustomButton _facilityButton;
        [SerializeField]
        private UIMyPageBadge _completeResearchBadge;

        [SerializeField]
        private CustomButton _warriorButton;
        [SerializeField]
        private CustomButton _blackSmithButton;
        [SerializeField]
        private CustomButton _shopButton;

        [SerializeField]
        private CustomButton _giftButton;
        [SerializeField]
        private UIMyPageBadge _unopenGiftCountBadge;
        [SerializeField]
        private CustomButton _newsButton;
        [SerializeField]
        private UIMyPageBadge _unreadNewsCountBadge;

        [SerializeField]
        private CustomButton _personaButton;
        [SerializeField]
        private UnityEngine.UI.Image _persona;
        [SerializeField]
        private UnityEngine.UI.Image _personaFace;
        /// <summary>
        /// Face sprites cycled by the persona button; _index points at the one currently shown.
        /// </summary>
        [SerializeField]
        private Sprite[] _faceIndex;

        [SerializeField]
        private CustomButton _slideButton1;
        [SerializeField]
        private CustomButton _slideButton2;
        [SerializeField]
        private CustomButton _slideButton3;

        [SerializeField]
        private UnityEngine.UI.Image _slideButtonImage1;
        [SerializeField]
        private UnityEngine.UI.Image _slideButtonImage2;
        [SerializeField]
        private UnityEngine.UI.Image _slideButtonImage3;

        [SerializeField]
        private CustomButton _arrowRight;
        [SerializeField]
        private CustomButton _arrowLight;

        [SerializeField]
        private CustomButton _gachaBunnerButton;
        [SerializeField]
        private UIGachaTopController _GachaTop;
        /// <summary>
        /// Page icons cloned at runtime by AddBannerPageIcon, one per MyPage banner, so a list
        /// position matches a _bannerIndex value.
        /// </summary>
        [SerializeField]
        private List<GameObject> _bannerPageIcon = new List<GameObject>();

        /// <summary>
        /// Seconds since the banner last changed. It is serialized, so its starting value comes
        /// from the Inspector, and changeBunnerState resets it to 0.
        /// </summary>
        [SerializeField]
        private float m_Time;
        /// <summary>
        /// Auto-advance interval in seconds: once m_Time exceeds 10, Update moves to the next
        /// banner.
        /// </summary>
        private float m_ChangeTime = 10;

        /// <summary>
        /// Position in _faceIndex of the face currently shown.
        /// </summary>
        private int _index;
        /// <summary>
        /// Position of the displayed banner in the key order built by BannerLoad; the banner click
        /// handler reads it to pick a destination.
        /// </summary>
        private int _bannerIndex;

        void Awake()
        {
            // Registers this instance on the shared UI holder so other code can reach it;
            // OnDestroy clears it so no reference to a destroyed object is left behind.
            GameManager.getInstance.UI.uiMyPageBunner = this;
        }

        void OnDestroy()
        {
            GameManager.getInstance.UI.uiMyPageBunner = null;
        }

        void Start()
        {
            _facilityButton.onClick.AddListener(() =>
            {
                TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_Facility);
                // Facility opens directly, without leaving the map first or clearing back-button
                // functions, unlike most handlers here.
                m_main.changeUI(UIControlBase.TYPE.FACILITY);
            });

            _warriorButton.onClick.AddListener(() =>
            {
                // A MYPAGE_HERO status of 10 takes the tutorial branch: the mask is hidden and
                // slide step 20 is shown instead of the hero screen.
                if(GameManager.getInstance.user.TutorialStatus(TUTORIAL.MYPAGE_HERO) == 10)
                {
                    // 拠点の武将チュートリアル
                    TutorialController.instance.hideTutorialMask();

                    StartCoroutine(
                        TutorialController.instance.showTutorialSlide(TUTORIAL.MYPAGE_HERO, 20, () =>
                        {
                            // ポップ消えたらバナーのポップを消す
                            if(m_main != null)
                            {
                                // Runs from the slide's callback, and the bonus check is skipped
                                // if m_main is null by then.
                                m_main.m_LoginBonus.CheckGetBonus();
                            }
                        })
                    );
                }
                else
                {
                    // Wrapped in a delegate so it can run either at once or after the
                    // map-to-MyPage transition finishes.
                    UnityEngine.Events.UnityAction heroView = (() =>
                    {
                        m_main.changeUI(UIControlBase.TYPE.CHARACTER);
                        GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
                    });

                    TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_HeroMenu);
                    if(m_main.isShowMap)
                    {
                        // While the map is showing, changeMyPage(false, ...) runs first and the
                        // hero screen opens from its callback, so the UI change comes after the
                        // transition.
                        m_main.changeMyPage(false, () =>
                       {
                           heroView();
                       });
                    }
                    else
                    {
                        heroView();
                    }
                }
            });

            _blackSmithButton.onClick.AddListener(() =>
            {
                TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_Blacksmith);
                m_main.changeUI(UIControlBase.TYPE.BLACKSMITH);
                GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
            });

            _shopButton.onClick.AddListener(() =>
            {
                TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_Shop);
                m_main.changeUI(UIControlBase.TYPE.SHOP);
                GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
            });

            _giftButton.onClick.AddListener(() =>
            {
                TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_Gift);
                m_main.changeUI(UIControlBase.TYPE.GIFT);
                GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
            });

            _newsButton.onClick.AddListener(() =>
            {
                TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_News);
                m_main.changeUI(UIControlBase.TYPE.NEWS);
                GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
            });

            _personaButton.onClick.AddListener(() =>
            {
                // Cycles through the faces: with 3 sprites, _index goes 0, 1, 2, then wraps back
                // to 0.
                _index++;
                if (_index >= _faceIndex.Length) _index = 0;
                _personaFace.sprite = _faceIndex[_index];
            });
        }

        public void LoadBanner()
        {
            var footer = GameObject.Find("UIMapFooter");
            BannerDataSetting bannerData = footer.GetComponent<BannerDataSetting>();
            // Nothing happens unless an update is reported. Otherwise banner data is
            // re-initialized and the gacha list is requested, while the existing banner stays
            // until BannerLoad runs.
            if (bannerData.CheckBannerUpdate())
            {
                bannerData.InitBanner(() =>
                {
                    // BannerLoad starts only from InitBanner's callback, so the rebuild waits for
                    // that initialization to report back.
                    StartCoroutine(BannerLoad());
                });
                GachaDataSetting gachaData = footer.GetComponent<GachaDataSetting>();
                gachaData.GetGachaList(() => {
                                       }, () => {});
            }
        }
        IEnumerator BannerLoad()
        {
            // The banner button's parent holds the whole banner area. It stays hidden while data
            // loads and when there are no MyPage banners.
            var bannerParent = _gachaBunnerButton.transform.parent.gameObject;
            bannerParent.SetActive(false);

            // Polls once per frame until the master banner data exists.
            while(GameManager.getInstance.master.dicBannertInfo == null)
            {
                yield return null;
            }

            var footer = GameObject.Find("UIMapFooter");
            MapDataSetting m_MapDate = footer.GetComponent<MapDataSetting>();
            GachaDataSetting m_GachaData = footer.GetComponent<GachaDataSetting>();
            BannerDataSetting m_BannerData = footer.GetComponent<BannerDataSetting>();
            // Banners for the MYPAGE placement, keyed by string.
            var myPageBanner = m_BannerData.GetBannerInfo(BANNER_PLACE.MYPAGE);

            int max = myPageBanner.Count;
            if (max == 0)
            {
                bannerParent.SetActive(false);
                yield break;
            }
            // Keys are copied into a list so banners can be addressed by position; _bannerIndex
            // and the page icons both follow this order.
            var keys = new List<String>();
            foreach (string item in myPageBanner.Keys)
            {
                keys.Add(item);
            }

            // Starts at the first banner; changeBunnerState also shows its sprite and restarts the
            // auto-advance timer.
            _bannerIndex = 0;
            changeBunnerState();
            // PageIconを用意
            AddBannerPageIcon(myPageBanner);

            bannerParent.SetActive(true);

            Sprite bannerSprite = myPageBanner[keys[0]].bannerSprite;
            // Unity's bool conversion is false for a null or destroyed Sprite. In that case the
            // button keeps its current sprite and color.
            if ((bool)bannerSprite)
            {
                _gachaBunnerButton.GetComponent<Image>().sprite = bannerSprite;
                _gachaBunnerButton.GetComponent<Image>().color = Color.white;
            }

            // With one banner there is nothing to step through, so both arrows are hidden.
            if (max < 2)
            {
                _arrowLight.gameObject.SetActive(false);
                _arrowRight.gameObject.SetActive(false);
            }
            else
            {
                _arrowLight.gameObject.SetActive(true);
                _arrowRight.gameObject.SetActive(true);
                // Existing listeners are removed first so repeated loads don't stack handlers,
                // which would skip several banners per click.
                _arrowRight.onClick.RemoveAllListeners();
                _arrowRight.onClick.AddListener(() =>
            {
                // Steps forward and wraps: with max 3, index 2 becomes 3 and then 0.
                _bannerIndex++;
                if (_bannerIndex >= max) _bannerIndex = 0;
                changeBunnerState();
            });
                _arrowLight.onClick.RemoveAllListeners();
                _arrowLight.onClick.AddListener(() =>
            {
                // Steps back and wraps: with max 3, index 0 becomes -1 and then 2.
                _bannerIndex--;
                if (_bannerIndex < 0) _bannerIndex = max - 1;
                changeBunnerState();

            });
            }

            // Replaced on every load. The handler looks up the current _bannerIndex in the keys
            // captured by this load, so the destination follows the banner on screen at click
            // time.
            _gachaBunnerButton.onClick.RemoveAllListeners();
            _gachaBunnerButton.onClick.AddListener(() =>
            {
                var selectBanner = myPageBanner[keys[_bannerIndex]].bannerInfo;
                // sequence_id picks the destination and value_1 (moveID) its target within it; a
                // sequence outside 0 to 5 does nothing.
                int sequence = myPageBanner[keys[_bannerIndex]].bannerInfo.sequence_id;
                int moveID = myPageBanner[keys[_bannerIndex]].bannerInfo.value_1;
                if (sequence == 1) // ガチャはvaluesに必要ガチャのグループID指定
                {
                    // The gacha list is fetched first so GachaIDList is current before the
                    // matching gacha's position is looked up.
                    m_GachaData.GetGachaList(() =>
                    {
                        var gachaInfo = m_GachaData.GetGachaInfo(selectBanner.value_1.ToString(), GachaDataSetting.Times.One);
                        int index = m_GachaData.GachaIDList.IndexOf(gachaInfo.gachaID);
                        // If the gacha is not in the list, IndexOf gives -1 and the first gacha is
                        // selected instead.
                        if (index < 0) index = 0;
                        m_GachaData.m_SelectIndex = index;
                        m_main.changeUI(UIControlBase.TYPE.GACHA);
                        GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
                    }, () => { });
                }
                else if (sequence == 0) // お知らせへ行く
                {
                    m_main.changeUI(UIControlBase.TYPE.NEWS);
                    GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
                }
                else if (sequence == 2) // 商店へ行く
                {
                    if (m_main != null)
                    {
                        // The shop tab is set through callbacks. changeUI passes the created
                        // control, which is cast to UIShopControl and given a callback that sets
                        // the target tab on its UIShopManager, with eventTab as the fallback for
                        // moveID.
                        m_main.changeUI(UIControlBase.TYPE.SHOP, (UIControlBase control) =>
                        {
                            var shop = (UIShopControl)control;
                            shop.setManagerCreateCallback((UIShopManager _controller) =>
                            {
                                _controller.setTargetTransitionMenuTab(Util.TryParseToEnum<UIShopManager.menuTab>(moveID, UIShopManager.menuTab.eventTab));
                            });
                        });
                    }

                    GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
                }
                else if (sequence == 3) // 物語へ行く
                {
                    if (m_main != null)
                    {

                        // Same pattern for the story screen: moveID is converted to a story
                        // category, with None as the fallback.
                        m_main.changeUI(UIControlBase.TYPE.SCENARIO, (UIControlBase control) =>
                        {
                            var scenario = (UIScenarioControl)control;
                            scenario.setManagerCreateCallback((UIStoryManager _controller) =>
                            {
                                _controller.setTransitionTarget(Util.TryParseToEnum<MasterAdvChapterInfo.StoryCategoryNo>(moveID, MasterAdvChapterInfo.StoryCategoryNo.None));
                            });
                        });
                    }
                    GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
                }
                else if (sequence == 4) // マップへ行く
                {
                    // Going to the map leaves the back-button functions untouched, unlike the
                    // other destinations.
                    m_main.changeMap(null);
                }
                else if (sequence == 5) // 武将強化へ行く
                {
                    m_main.changeUI(UIControlBase.TYPE.BLACKSMITH);
                    GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
                }
                else { }
            });


        }

        public void showCompleteResearchBadge()
        {
            bool isCompleteResearch = GameManager.getInstance.user.userBaseInfo.completeResearch;
            // The badge is shown when the user's completeResearch flag is set and hidden
            // otherwise.
            _completeResearchBadge.activeBadge(isCompleteResearch);
        }

        public void showUnreadNewsCountBadge()
        {
            int unreadNewsCount = GameManager.getInstance.user.userBaseInfo.unreadNewsCount;
            // The badge is shown only for a positive count, but the count is set either way, for
            // example 0 with the badge hidden.
            bool isUnreadNewsCount = (unreadNewsCount > 0);
            _unreadNewsCountBadge.activeBadge(isUnreadNewsCount);
            _unreadNewsCountBadge.setCount(unreadNewsCount);
        }

        public void showUnopenGiftCountBadge()
        {
            int unopenGiftCount = GameManager.getInstance.user.userBaseInfo.unopenGiftCount;
            // Same rule as the news badge, applied to unopened gifts.
            bool isUnopenGiftCount = (unopenGiftCount > 0);
            _unopenGiftCountBadge.activeBadge(isUnopenGiftCount);
            _unopenGiftCountBadge.setCount(unopenGiftCount);
        }

        /// <summary>
        /// IconPrefabを生成
        /// </summary>
        /// <param name="bannerInfos"></param>
        private void AddBannerPageIcon(Dictionary<String, BannerDataSetting.BannerInfo> bannerInfos)
        {
            // Destroys the icons from any earlier load before building new ones, so a reload
            // leaves no extra icons.
            foreach (var item in _bannerPageIcon)
            {
                Destroy(item);
            }
            _bannerPageIcon = new List<GameObject>();


            // _slideButtonImage2's object is the template. Clones share its parent and are
            // activated individually, so the template itself can stay hidden.
            GameObject createObj = _slideButtonImage2.gameObject;
            int num = bannerInfos.Count;
            int space = 25;
            int heigth = -60;
            for (int i = 0; i < num; i++)
            {
                var obj = Instantiate(createObj, createObj.transform.parent);
                obj.name = "bannerPage_" + i;
                obj.SetActive(true);
                Vector3 vec3 = new Vector3();
                // Centers the row by subtracting space * (num / 2) with integer division. For 3
                // icons x is -25, 0, 25; for 4 it is -50, -25, 0, 25, half a step left of center.
                vec3 = new Vector3((space * i) - (space * (num / 2)), heigth, 0);
                obj.transform.localPosition = vec3;
                _bannerPageIcon.Add(obj);
            }
        }


        private void changeBunnerState()
        {
            // The selected icon gets a pale yellow tint and the rest are gray.
            Color32 selectCol = new Color32(255, 248, 188, 255);
            Color32 gryayCol = new Color32(167, 167, 167, 255);
            for (int i = 0; i < _bannerPageIcon.Count; i++)
            {
                if (_bannerIndex == i)
                {
                    _bannerPageIcon[i].GetComponent<Image>().color = selectCol;
                }
                else
                {
                    _bannerPageIcon[i].GetComponent<Image>().color = gryayCol;
                }
            }
            // Re-reads the banner dictionary on every call rather than using the keys captured by
            // BannerLoad.
            var footer = GameObject.Find("UIMapFooter");
            BannerDataSetting m_BannerData = footer.GetComponent<BannerDataSetting>();
            var myPageBanner = m_BannerData.GetBannerInfo(BANNER_PLACE.MYPAGE);

            if (myPageBanner.Count > 0)
            {
                var keys = new List<String>();
                foreach (string item in myPageBanner.Keys)
                {
                    keys.Add(item);
                }

                // バナーの状態や外的要因でここに来た時にAPIで取得したインデックス分の取得数がない場合があるので補正
                if (_bannerIndex > keys.Count - 1) _bannerIndex = keys.Count - 1;

                // Uses the index after the clamp above: with 2 banners and _bannerIndex 4, the
                // index becomes 1 and the second banner's sprite is shown.
                _gachaBunnerButton.GetComponent<Image>().sprite = myPageBanner[keys[_bannerIndex]].bannerSprite;
                _gachaBunnerButton.GetComponent<Image>().color = Color.white;
            }
            // Resetting here means any banner change, including an arrow click, restarts the
            // 10-second countdown.
            m_Time = 0;
        }

        public void requestUpdate()
        {

        }

        void Update()
        {
            // Accumulates frame time; m_Time is reset after each change, so banners rotate about
            // every m_ChangeTime seconds.
            m_Time += Time.deltaTime;
            if (m_Time > m_ChangeTime)
            {
                _bannerIndex++;

                // Wraps by the icon count. With no icons yet, the index drops straight back to 0.
                if (_bannerIndex >= _bannerPageIcon.Count)
                {
                    _bannerIndex = 0;
                }
                m_Time = 0;
                changeBunnerState();
            }
        }

        void OnDraw()
        {
        }
    }
}
