/*
 * Runs the map search flow and the dialogs that follow it: the search payment, moving the base,
 * the result shelf, the soul gauge, the character card and the gacha or shop jumps. Several
 * prefabs share this component, and Awake picks their setup from the instance name. They share
 * state through the MapDataSetting on the map footer: the search results, the soul list and the
 * counters _getSoulCount, _showCount and _maxSoulCount, which each new dialog instance reads and
 * advances. The flow is SearchCheck, then UseSearch, SearchSucess, the search demo and
 * SearchEffect, then result dialogs until the shelf is exhausted, then one GetActorDialog per
 * distinct soul, and finally SearchEnd. Each step closes the current dialog through CloseAction
 * after storing the next step in OnCloseCompleteCallback. LayerDraw hides the header and footers
 * while effects play and restores them afterward.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Lambda.Net;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using Lambda.UGUILibrary;

using System;

namespace Lambda.UGUILibrary
{
    /// <summary>
    /// 検索ダイアログ
    /// </summary>
    public class SearchDialog : UIDialogBase
    {
        /// <summary>
        /// Raised by Done; assigned in the inspector, so it may be null.
        /// </summary>
        [SerializeField]
        UnityEvent m_done_event;
        /// <summary>
        /// Looked up in Awake on the object named Landscape; stays null when that object is absent.
        /// </summary>
        private GenerateMapInfinite m_mapInfinite;
        /// <summary>
        /// Shared search state read from the map footer in Awake; nearly every method here reads or
        /// advances its lists and counters, so it must be non-null for them to work.
        /// </summary>
        MapDataSetting m_MapDate;
        UIMapEffect m_MapEffect;
        GameObject m_footer;
        GameObject m_header;
        /// <summary>
        /// Found by name in Awake; BaseMoveCancel and BaseDrawActive toggle it after the dialog
        /// closes.
        /// </summary>
        GameObject m_baseIcon;
        public GameObject m_New;
        /// <summary>アイテム説明文.</summary>
        public GameObject m_textItemComent;
        /// <summary>兵科アイコン.</summary>
        public GameObject m_heikaMark;
        /// <summary>キャラ名.</summary>
        public GameObject m_charaName;
        /// <summary>レアリティバー.</summary>
        public GameObject m_rare;
        /// <summary>キャラ顔画像.</summary>
        public GameObject m_charafaceDummy;
        /// <summary>キャラ化メーター.</summary>
        public GameObject m_bar;
        /// <summary>
        /// In the soul dialog this holds the "gauge/max" text; in the result dialog it is cloned as
        /// a badge onto slot icons.
        /// </summary>
        public GameObject m_Stock;
        /// <summary>
        /// In the result dialog this is the shelf whose ten children are destroyed or filled; in
        /// the soul dialog it is the skip button, hidden until the show animation finishes.
        /// </summary>
        public GameObject m_Plate;
        public GameObject m_faceSet;
        public GameObject m_gageBase;
        public GameObject m_new;
        /// <summary>
        /// Activated by DrawResultDialog when IsStockOver reports an overflow.
        /// </summary>
        public GameObject m_errorText;
        /// <summary>
        /// Latch set by the first SearchCheck call and never cleared here, so later calls on the
        /// same instance return immediately.
        /// </summary>
        bool isPush = false;
        [SerializeField]
        public UnityAction m_startCallBack;
        /// <summary>
        /// First search result per item ID, rebuilt by DrawSearchResult; DrawResultDialog walks its
        /// values in step with m_drawImage.
        /// </summary>
        Dictionary<string, MapDataSetting.SearchItemResult> m_overlapItemCheckList = new Dictionary<string, MapDataSetting.SearchItemResult>();
        List<string> key = new List<string>();
        /// <summary>
        /// One icon per distinct item ID, parallel to m_overlapItemCheckList; its Count is the
        /// total number of shelf slots across all result pages.
        /// </summary>
        List<Image> m_drawImage = new List<Image>();
        /// <summary>
        /// Starts true so CloseAction does nothing until OnShowDialogFinished clears it; this
        /// blocks closing before the show ends and ignores a second close.
        /// </summary>
        bool m_ClosedFlag = true;
        /// <summary>
        /// Local offset applied by callers to place some follow-up dialogs lower on screen.
        /// </summary>
        public Vector3 m_downPosition = new Vector3(0f, -210f, 0f);

        /// <summary>
        /// 完了.
        /// </summary>
        public void Done() { if (m_done_event != null) { m_done_event.Invoke(); } }

        /// <summary>
        /// Follow-up work is passed by assigning OnCloseCompleteCallback before calling this;
        /// OnClose runs at most once per show because the flag is set first.
        /// </summary>
        public void CloseAction()
        {
            if (m_ClosedFlag)
            {
                return;
            }
            // Unity's overloaded comparison makes this false once the component is destroyed, so a
            // late call does nothing then.
            if (this != null)
            {
                m_ClosedFlag = true;
                OnClose();
            }
        }

        void Awake()
        {
            var temp = GameObject.Find("Landscape");
            if (temp)
            {
                m_mapInfinite = temp.GetComponent<GenerateMapInfinite>();
            }
            m_footer = null;
            // Without the map footer, m_footer, m_MapEffect and m_MapDate all stay null.
            if (GameManager.getInstance.UI.uiMapFooter != null)
            {
                m_footer = GameManager.getInstance.UI.uiMapFooter.gameObject;
                if (m_footer != null)
                {
                    m_MapEffect = m_footer.GetComponent<UIMapEffect>();
                    m_MapDate = m_footer.GetComponent<MapDataSetting>();
                }
            }
            
            if (GameManager.getInstance.UI.uiCommonHeader != null)
            {
                m_header = GameManager.getInstance.UI.uiCommonHeader.gameObject;
            }
            
            
            m_baseIcon = GameObject.Find("Base_Icon");
            // Instantiated prefabs carry the "(Clone)" suffix; the actor dialog builds its soul
            // gauge and the result dialog builds its shelf, while other instances need no setup
            // here.
            if (transform.name == "GetActorDialog(Clone)")
            {
                UpdateSoulDialog();
            }
            else if(transform.name == "GetActorResultDialog(Clone)"){
                DrawSearchResult();
                DrawResultDialog();
            }
        }

        public void BaseChange()
        {
            m_MapEffect.BaseChange();
        }

        public void BaseMove()
        {
            MapUtility.LatLon latLon = GameManager.getInstance.user.userHeadQuarters.basePosition;
            // The new base position is the displayed area's latitude and longitude.
            latLon.lat = m_MapDate.DisplayAreaInfo.lat;
            latLon.lon = m_MapDate.DisplayAreaInfo.lon;
            // Decremented locally before the server call; nothing in the callback below restores
            // it.
            GameManager.getInstance.user.userHeadQuarters.moveCount--;
            // Set before CloseAction so the "moved" dialog opens only after this one closes.
            OnCloseCompleteCallback = () =>
            {
                var dialog = DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/BaseMoveedDialog");
                dialog.transform.localPosition = dialog.m_downPosition;
            };
            CloseAction();
            MapUtility.LatLon selectBasePos = new MapUtility.LatLon(latLon.lat, latLon.lon);
            // Callback chain: the server accepts the base change, the header refreshes, UseGeo
            // resolves the area, and then the base marker is redrawn and renamed after the area's
            // location.
            m_MapDate.BaseChange(selectBasePos, (UpdateHQRcvMessage result) =>
            {
                GameManager.getInstance.UI.uiCommonHeader.setHeaderInfo(GameManager.getInstance.user);
                m_MapDate.UseGeo(selectBasePos.lat, selectBasePos.lon, () =>
                {
                    m_MapEffect.DrawBase();
                    GameManager.getInstance.user.m_userHeadQuarters.baseName = m_MapDate.DisplayAreaInfo.location;
                });
            });
        }


        //本拠地を移動するときは、補給を消費する
        public void BaseCountUp()
        {
            var provisions = GameManager.getInstance.user.userBaseInfo.provisions;
            var money = GameManager.getInstance.user.userBaseInfo.money;
            // Both provisions and money must cover RESET_COST. For example, with provisions 100,
            // money 50 and cost 80, provisions pass (20 ≥ 0) but money fails (−30), so the error
            // branch runs.
            bool isCost = (provisions - m_MapDate.RESET_COST) >= 0 && !((money - m_MapDate.RESET_COST) < 0);
            if (isCost)
            {
                // Both stocks are charged locally before BaseMove sends the request.
                GameManager.getInstance.user.userBaseInfo.provisions -= m_MapDate.RESET_COST;
                GameManager.getInstance.user.userBaseInfo.money -= m_MapDate.RESET_COST;
                BaseMove();
            }
            else
            {
                // The base icon is hidden at once, before the material error dialog is queued.
                m_MapEffect.BaseIconActive(false);
                OnCloseCompleteCallback = () =>
                {
                    var resourceError = "Prefabs/UI/Search/";
                    var dialog = DialogUtility.ShowSearchDialogView(resourceError + "MaterialErrorDialog");
                    dialog.transform.localPosition = dialog.m_downPosition;
                };
                CloseAction();
            }
        }

        public void BaseMoveCancel()
        {
            OnCloseCompleteCallback = () =>
            {
                var data = m_MapDate.DisplayAreaInfo;
                // The base icon is hidden only when the displayed area is not already the base;
                // the layers are restored either way.
                if (!data.isBase)
                {
                    m_baseIcon.SetActive(false);
                }
                LayerDraw(1);
            };
            CloseAction();
        }

        /// <summary>
        /// isActive is expected to be 0 or 1: it becomes the alpha directly, and the groups are
        /// interactable only when it is exactly 1. LayerDraw(0) hides and blocks the header and
        /// both footers; LayerDraw(1) brings them back.
        /// </summary>
        public void LayerDraw(int isActive)
        {
            // The my-page footer is optional here, while the map footer and header are used
            // without a null check.
            UIMyPageFooter footer = GameManager.getInstance.UI.uiMyPageFooter;
            if (footer != null)
            {
                var alphaContoroller = footer.GetComponent<CanvasGroup>();
                alphaContoroller.alpha = isActive;
                alphaContoroller.interactable = (isActive == 1);
            }

            m_footer.GetComponent<CanvasGroup>().interactable = (isActive == 1);
            m_footer.GetComponent<CanvasGroup>().alpha = isActive;
            // The header's alpha and its interactable state, turned off in SearchCheck, are set
            // here as well.
            m_header.GetComponent<CanvasGroup>().interactable = (isActive == 1);
            m_header.GetComponent<CanvasGroup>().alpha = isActive;
        }

        /// <summary>
        /// Only queues the icon change for the next close; this does not close the dialog itself.
        /// </summary>
        public void BaseDrawActive(bool isActive)
        {
            OnCloseCompleteCallback = () =>
            {
                m_baseIcon.SetActive(isActive);
            };
        }

        public void UpdateMap()
        {
            m_MapEffect.DrawLocation();
        }

        public void UpdateLocation(UnityAction sucessAction = null)
        {
            m_MapEffect.LocationDateUpdate(sucessAction);
        }

        /// <summary>
        /// 探索.
        /// </summary>
        /// <param name="count">Count.</param>
        public void SearchCheck(int count)
        {
            // Ignores repeated taps on this instance once a search has started.
            if (isPush)
            {
                return;
            }
            isPush = true;
            TutorialController.instance.hideTutorialMask();
            // Total price is the per-search cost times count; for example, cost 100 and count 10
            // gives 1000.
            int money = m_MapDate.SEARCH_COST * count;
            var userSummal = GameManager.getInstance.user;
            bool isCost = (userSummal.money >= money);
            bool isFree = GameManager.getInstance.user.userHeadQuarters.searchCount > 0;
            // Free searches apply only to a single search: with count 1 and too little money, a
            // remaining free search still allows it, but with count 10 the money must cover the
            // whole price.
            if (count == 1 && !isCost)
            {
                isCost = isFree;
            }
            if (isCost)
            {
                UIMyPageFooter footer = GameManager.getInstance.UI.uiMyPageFooter;
                if (footer != null)
                {
                    CanvasGroup alphaContoroller = footer.GetComponent<CanvasGroup>();
                    alphaContoroller.interactable = false;
                }
                // Input stays blocked until SearchSucess or SearchError restores the layers.
                m_footer.GetComponent<CanvasGroup>().interactable = false;
                m_header.GetComponent<CanvasGroup>().interactable = false;
                // The dialog is hidden rather than closed while the request runs; the result
                // callbacks close it later.
                gameObject.SetActive(false);
                // This value is the balance left after paying and is handed to UseSearch. For
                // example, money 500 and price 100 give 400; any remaining free search turns it
                // into 0.
                var modCost = userSummal.money - money;
                if (isFree)
                {
                    modCost = 0;
                }
                m_MapDate.UseSearch(modCost, "1", () =>
                {
                    SearchSucess();
                }, () =>
                {
                    SearchError();
                });
            }
            else
            {
                // Not enough money and no free search: the money error dialog opens after this one
                // closes.
                OnCloseCompleteCallback = () => { DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/MoneyErrorDialog"); };
                CloseAction();
            }
        }

        public void AddMoney()
        {
            // MoveShop already calls CloseAction, so this second call returns on the closed flag.
            MoveShop();
            CloseAction();
        }

        void SearchSucess()
        {
            // Steps run in order: refresh the search button, start loading the result images, hide
            // the layers and play the search demo. The demo's end updates the area info and opens
            // the results, while this dialog closes right away without waiting.
            m_footer.GetComponent<UIMapFooter>().UpdateSearchButton();
            var result = m_MapDate._search_item_result;
            m_MapDate.LoadImage(result, () =>
            {
                
            });

            LayerDraw(0);

            SearchDemo.create(() =>
            {
                m_MapEffect.AreaInfoUpdate();
                SearchEffect();
            });

            CloseAction();
        }

        void SearchEffect()
        {
            SoundManager.PlaySE("SE_KEKKA");

            var result = m_MapDate._search_item_result;
            // The soul list has to be filled before the result dialog opens, because both the
            // result and actor dialogs read it.
            SoulEffectConfig(result);
            DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/GetActorResultDialog");
        }

        /// <summary>
        /// Soulアイテムを探索コンフィグに登録.
        /// </summary>
        /// <param name="result"></param>
        public void SoulEffectConfig(List<MapDataSetting.SearchItemResult> result)
        {
            // Duplicates are removed only within this call. For example, results [soul A, soul A,
            // soul B] append two entries and raise _maxSoulCount by 2, keeping the first entry for
            // each ID.
            var soulIdList = new List<string>();
            foreach (var item in result)
            {
                //探索結果がSoulだった場合のカウント.
                if (ITEMCATEGORY.SOUL == item.ItemCategory)
                {
                    if (!soulIdList.Contains(item.ItemID))
                    {
                        m_MapDate._search_soul_result.Add(item);
                        m_MapDate._maxSoulCount++;
                        soulIdList.Add(item.ItemID);
                    }
                }
            }
        }

        /// <summary>
        /// キャラクターゲットダイアログ表示手前
        /// </summary>
        public void GetActorDialog()
        {
            // These counters are captured now, and the close callback compares against these
            // snapshots rather than the live values.
            var result = m_MapDate._search_item_result;
            var max = m_MapDate._maxSoulCount;
            var showCount = m_MapDate._getSoulCount;
            OnCloseCompleteCallback = () =>
            {
                // m_showInfo is set by UpdateSoulDialog when the souls reach the number needed for
                // a character.
                if (m_MapDate.m_showInfo != null)
                {
                    var id = m_MapDate.m_showInfo.characterID;
                    
                    bool isNew = false;
                    // A character counts as new only if it was held with HeroStatus 0 before the
                    // search and has not been shown yet; overLapList stops the new-character demo
                    // from running twice for the same ID.
                    if (m_MapDate._beforeHero.ContainsKey(id) && !(m_MapDate.overLapList.Contains(id)))
                    {
                        isNew = m_MapDate._beforeHero[id].HeroStatus == 0;
                        m_MapDate.overLapList.Add(id);
                    }
                    // Builds a one-card info from the character card image and plays the gacha
                    // card effect. When it finishes, the layers return and either the next soul
                    // dialog or ItemOverDialog follows.
                    UnityAction cardEffect = () =>
                    {
                        ImageContainer cont = UIResourceStorage.getInstance().getImage(id, UIResourceStorage.ImageResourceCategory.CharaCard);
                        Image img = UIResourceStorage.convertImageContainer2Image(cont);
                        LootBoxDemo.LootBoxInfo card = new LootBoxDemo.LootBoxInfo(1);
                        card.charCards[0] = img;
                        card.skipAction = () =>
                        {
                            SearchEnd();
                            GameObject.Destroy(card.charCards[0]);
                            DemoController.changeRayCast(true);
                        };
                        
                        LayerDraw(0);
                        m_MapEffect.gameObject.GetComponent<UIGachaTopController>().PlayCardEffect(card, 0, () => 
                        {
                            LayerDraw(1);
                            //　探索数が最大数に達していなかったら将魂ダイアログを追加表示する
                            if (showCount < max - 1)
                            {
                                m_MapDate._getSoulCount++;
                                DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/GetActorDialog");
                            }
                            else
                            {
                                ItemOverDialog();
                            }
                            GameObject.Destroy(card.charCards[0]);
                        });
                        // Cleared right after the effect starts so the next actor dialog begins
                        // without a pending character.
                        m_MapDate.m_showInfo = null;
                    };

                    if (id == null)
                    {
                        cardEffect();
                    }
                    // New characters get NewCharacterDemo first, and its completion plays the
                    // card. Skipping that demo jumps straight to SearchEnd.
                    if (isNew)
                    {
                        NewCharacterDemo demo = NewCharacterDemo.create(m_MapDate.m_showInfo, () =>
                        {
                            cardEffect();
                        });
                        demo.SetSkipAction(() =>
                        {
                            SearchEnd();
                        });
                    }
                    else
                    {
                        cardEffect();
                    }
                }
                else
                {
                    //　探索数が最大数に達していなかったら将魂ダイアログを追加表示する
                    if (showCount < max - 1)
                    {
                        m_MapDate._getSoulCount++;
                        DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/GetActorDialog");
                    }
                    else
                    {
                        // The level comparison is taken before Init runs on the shared state.
                        bool isLevelUp = m_MapDate._beforeUserLevel < GameManager.getInstance.user.level;

                        m_MapDate.Init();
                        if (isLevelUp)
                        {
                            RankUpDemo.create(m_MapDate._beforeUserLevel, GameManager.getInstance.user.level, () =>
                            {
                                GameManager.getInstance.UI.uiMapFooter.TutorialSequence(TUTORIAL_GACHA_STEP.show_explanation_image_4);
                            });
                        }
                        else
                        {
                            GameManager.getInstance.UI.uiMapFooter.TutorialSequence(TUTORIAL_GACHA_STEP.show_explanation_image_4);
                        }
                        LayerDraw(1);
                    }
                }
            };
            CloseAction();
        }

        /// <summary>
        /// キャラクターゲットダイアログのコンフィグ.
        /// </summary>
        void UpdateSoulDialog()
        {
            bool isNew = false;
            // _getSoulCount picks which collected soul this dialog shows, so it must be a valid
            // index into _search_soul_result.
            var lastNum = m_MapDate._getSoulCount;

            var showData = m_MapDate._search_soul_result[lastNum];
            var showID = m_MapDate._search_soul_result[lastNum].ItemID;
            SoulInfo beforeSoul = m_MapDate._beforeSoul.Soul(showData.ItemID);
            MasterCharacterInfo charactorInfo = GameManager.getInstance.master.getCharacterInfo(showData.ItemID);
            // A soul the player never held is treated as a count of 0.
            if (beforeSoul == null)
            {
                beforeSoul = new SoulInfo();
                beforeSoul.num = 0;
            }
            //　すぐに武将化するか
            bool validOverMaxRare = false;
            // The "new" badge stays only for a character held before the search with HeroStatus 0.
            if (m_MapDate._beforeHero.ContainsKey(showID))
            {
                validOverMaxRare = m_MapDate._beforeHero[showID].HeroStatus == 0;
            }
            if (!(validOverMaxRare))
            {
                m_New.SetActive(false);
            }
            JOBTYPE heikaType = charactorInfo.type;

            // Job icons are keyed by the numeric enum value written as a string.
            var heikashadow = UIResourceStorage.getInstance().getImage(((int)heikaType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconSmall).sprite;
            m_heikaMark.GetComponent<Image>().sprite = heikashadow;
            m_charaName.GetComponent<TextMeshProUGUI>().text = charactorInfo.name1;
            int rare = charactorInfo.rarity;
            int max = charactorInfo.need_piece;//目標数
            int getNum = 0;
            // Adds showData.Num once for each list entry with the same ID; after
            // SoulEffectConfig's dedupe there is normally one such entry.
            foreach (var hoge in m_MapDate._search_soul_result)
            {
                if (hoge.ItemID == showData.ItemID)
                {
                    getNum += showData.Num;
                }
            }
            //今回処理中の将魂が武将化できる場合、武将を返すために保持しておく
            //ゲット済みの将魂数+現回の将魂ゲット数がゲット必要数以上
            if (beforeSoul.num + getNum >= max)
            {
                m_MapDate.m_showInfo = charactorInfo;
            }

            //　レアリティバーの表示
            var size1 = m_rare.GetComponent<RectTransform>().sizeDelta;
            // The rarity bar takes fifths of its prefab width; for example, width 200 and rarity 3
            // give 120.
            m_rare.GetComponent<RectTransform>().sizeDelta = new Vector2(size1.x / 5 * charactorInfo.rarity, size1.y);
            ImageContainer imgFace = UIResourceStorage.getInstance().getImage(showData.ItemID, UIResourceStorage.ImageResourceCategory.CharaCutIn);
            m_charafaceDummy.GetComponent<Image>().sprite = imgFace.sprite;
            m_charafaceDummy.GetComponent<Image>().material = imgFace.material;
            // Worked case: held 8, gained 5, need 10 gives gaugeSize 13, getSoul 13 and then a cap
            // at 10; getNum becomes the overflow, 3. Without overflow, held 2, gained 3, need 10
            // gives gauge 5/10 and 5 remaining.
            int gaugeSize = beforeSoul.num + getNum;
            int getSoul = gaugeSize;
            if (max <= gaugeSize)
            {
                gaugeSize = max;
            }
            getNum = max - gaugeSize;
            if (max <= gaugeSize)
            {
                getNum = gaugeSize - max;
            }
            m_Stock.GetComponent<TextMeshProUGUI>().text = gaugeSize.ToString() + "/" + max.ToString();
            var defaultSize = m_bar.GetComponent<RectTransform>().sizeDelta;
            // The bar target is the gauge's share of the bar's prefab width.
            var barSize = new Vector2(((float)gaugeSize / (float)max) * (defaultSize.x), (defaultSize.y));
            float time = 1f;
            m_textItemComent.GetComponent<TextMeshProUGUI>().text = charactorInfo.name1 + "\nの武将獲得まで\n将魂あと" + (getNum) + "個";
            // Animates the bar width from 0 to the target over one second, playing the gauge sound
            // at the start.
            var moveValue = LeanTween.value(gameObject, new Vector2(0, defaultSize.y), barSize, time);
            moveValue.setOnStart(
                () => {
                    SoundManager.PlaySE("SE_GAUGE2");
                }
            ).setOnUpdate(
                (Vector2 value) =>
                {
                    m_bar.GetComponent<RectTransform>().sizeDelta = value;
                }
            ).setOnComplete(
                () =>
                {
                    // Runs only when the threshold was reached. In the 8+5/10 case the text
                    // becomes 7 remaining, the stock shows 3/10, and a second tween refills the
                    // bar to 30%.
                    if(max <= gaugeSize && this.gameObject != null) {
                        m_textItemComent.GetComponent<TextMeshProUGUI>().text = charactorInfo.name1 + "\nの武将獲得まで\n将魂あと" + (max - (getSoul - max)) + "個";
                        m_Stock.GetComponent<TextMeshProUGUI>().text = (getSoul - max).ToString() + "/" + max.ToString();
                        barSize = new Vector2(((float)(getSoul - max) / (float)max) * (defaultSize.x), (defaultSize.y));
                        var moveValue2 = LeanTween.value(this.gameObject, new Vector2(0, defaultSize.y), barSize, time);
                        moveValue2.setOnUpdate(
                            (Vector2 value) =>
                            {
                                m_bar.GetComponent<RectTransform>().sizeDelta = value;
                            }
                        );
                    }
                }
            );
            // The skip button ends the whole search flow instead of stepping through the remaining
            // souls.
            CreateSkipButton(SearchEnd);
        }

        /// <summary>
        /// Hides the plate now and arms m_startCallBack, so the button appears and gets its
        /// listener only after the show animation finishes.
        /// </summary>
        void CreateSkipButton(UnityAction setSkipAction)
        {
            m_Plate.SetActive(false);
            m_startCallBack = () =>
            {
                m_Plate.SetActive(true);
                m_Plate.GetComponent<CustomButton>().onClick.AddListener(() =>
                {
                    if (setSkipAction != null)
                    {
                        setSkipAction();
                    }
                });
            };
        }


        /// <summary>
        /// 探索を終えて次の処理へ進む前の初期化
        /// </summary>
        void SearchEnd()
        {
            // Computed before Init, which resets the shared search state.
            bool isLevelUp = m_MapDate._beforeUserLevel < GameManager.getInstance.user.level;

            m_MapDate.Init();
            OnCloseCompleteCallback = () =>
            {
                if (isLevelUp)
                {
                    RankUpDemo.create(m_MapDate._beforeUserLevel, GameManager.getInstance.user.level, () =>
                    {
                        if (GameManager.getInstance.UI.uiMapFooter != null)
                        {
                            GameManager.getInstance.UI.uiMapFooter.TutorialSequence(TUTORIAL_GACHA_STEP.show_explanation_image_4);
                        }
                    });
                }
                else
                {
                    if (GameManager.getInstance.UI.uiMapFooter != null)
                    {
                        GameManager.getInstance.UI.uiMapFooter.TutorialSequence(TUTORIAL_GACHA_STEP.show_explanation_image_4);
                    }
                }
            };
            CloseAction();
            // Layers are restored immediately, while the rank-up or tutorial step waits for the
            // close.
            LayerDraw(1);
        }

        /// <summary>
        /// Chooses what follows a card or result page: another result page while shelf items
        /// remain, otherwise the actor dialog when souls were found, otherwise SearchEnd.
        /// </summary>
        public void ItemOverDialog()
        {
            var showCount = m_MapDate._showCount;
            var maxShow = m_drawImage.Count;
            //棚の表示数が最大探索数に達しているか
            if (showCount < maxShow && m_drawImage.Count > 0)
            {
                CloseAction();
                OnCloseCompleteCallback = () =>
                {
                    DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/GetActorResultDialog");
                };
            }
            else
            {
                //将魂の取得数が0だったら処理を終わる
                int maxSoul = m_MapDate._maxSoulCount;
                if (maxSoul > 0)
                {
                    CloseAction();
                    OnCloseCompleteCallback = () =>
                    {
                        DialogUtility.ShowSearchDialogView("Prefabs/UI/Search/GetActorDialog");
                    };
                }
                else
                {
                    SearchEnd();
                }
            }
        }

        /// <summary>
        /// 探索によって要素の上限を超えたか
        /// </summary>
        /// <description>
        /// 武将
        /// 将魂
        /// キャラクター
        /// アイテム
        /// </description>
        /// <returns>超えたならtrue</returns>
        public bool IsStockOver()
        {
            // Starts from the hero count held before the search and adds one for each hero found.
            // Each other non-soul item is checked against its NumLimit, where −1 means unlimited.
            // The first item over its limit returns true.
            var max = m_MapDate._beforeHaveHero.heros.Count;
            var itemList = m_MapDate._beforeItem;
            var search = m_MapDate._search_item_result;

            int maxnum = 0;
            foreach (var data in search)
            {
                if (data.ItemCategory == ITEMCATEGORY.HERO)
                {
                    max++;
                }
                bool isNum = false;
                int hasNum = 0;
                maxnum = 0;
                // When the master has no info for the item, maxnum stays 0, so any positive
                // quantity counts as over.
                if (data.ItemCategory != ITEMCATEGORY.SOUL && data.ItemCategory != ITEMCATEGORY.HERO)
                {
                    //　アイテム上限数の取得
                    var beforeItem = GameManager.getInstance.master.GetItemInfo(data.ItemID);
                    if (beforeItem != null)
                    {
                        maxnum = beforeItem.NumLimit;
                        if (maxnum == -1)
                        {
                            continue;
                        }
                    }
                    // With no items held, hasNum stays 0. For example, limit 99, held 95 and found
                    // 5 give 100 > 99, which is an overflow.
                    if (itemList.itemList.Count > 0)
                    {
                        var matchedItems = itemList.itemList.Where(item => item.itemId == data.ItemID);
                        if (matchedItems.Count() > 0)
                        {
                            hasNum = matchedItems.First().num;
                        }
                        else
                        {
                            hasNum = 0;
                        }
                    }
                    isNum = (data.Num + hasNum) > maxnum;
                }
                if (isNum)
                {
                    return true;
                }
            }
            ////キャラクター数の上限数
            maxnum = GameManager.getInstance.master.GetUserHeroUpperLimit();
            // Each held soul whose new total exceeds need_piece (strictly more) adds one expected
            // hero before the count is compared with the hero limit.
            foreach (var data in m_MapDate._search_soul_result)
            {
                SoulInfo beforeSoul = m_MapDate._beforeSoul.Soul(data.ItemID);
                if (beforeSoul != null)
                {
                    MasterCharacterInfo charactorInfo = GameManager.getInstance.master.getCharacterInfo(data.ItemID);
                    bool isValidMax = (beforeSoul.num + data.Num) > (charactorInfo.need_piece);
                    if (isValidMax)
                    {
                        max++;
                    }
                }
            }

            if (max > maxnum)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 探索して獲得したアイテムの整理
        /// </summary>
        public void DrawSearchResult()
        {
            // Rebuilds both collections from scratch so that each distinct ID gets one dictionary
            // entry and one icon. A null icon is still added so the indexes stay aligned.
            m_overlapItemCheckList = new Dictionary<string, MapDataSetting.SearchItemResult>();
            m_drawImage = new List<Image>();
            var result = m_MapDate._search_item_result;
            foreach (var data in result)
            {
                string showItem = data.ItemID;
                ITEMCATEGORY cate = data.ItemCategory;
                string key = showItem;
                ImageContainer cont = UIResourceUtility.getIcon(cate, showItem);
                Image img = UIResourceStorage.convertImageContainer2Image(cont);
                
                //　重複を省く
                if (!m_overlapItemCheckList.ContainsKey(key))
                {
                    m_overlapItemCheckList.Add(key, data);
                    if (img == null)
                    {
                        m_drawImage.Add(img);
                    }
                    else
                    {
                        m_drawImage.Add(img);
                    }
                }
            }
        }

        /// <summary>
        /// 探索結果表示の表示処理
        /// </summary>
        public void DrawResultDialog()
        {
            //残棚数を数える
            int count = 0;
            // The shelf has ten slots, and this loop destroys the ones left empty on the current
            // page. For example, with 13 distinct items, page one starts at 13 and destroys none,
            // then fills ten; page two starts at 3, destroys seven and fills three.
            for (int i = m_drawImage.Count - m_MapDate._showCount; i < 10; i++)
            {
                GameObject inst = m_Plate.transform.GetChild(i).gameObject;
                GameObject.Destroy(inst);
                count++;
            }
            List<MapDataSetting.SearchItemResult> keyList = new List<MapDataSetting.SearchItemResult>();
            foreach (KeyValuePair<string, MapDataSetting.SearchItemResult> pair in m_overlapItemCheckList)
            {
                keyList.Add(pair.Value);
            }

            // Unity defers Destroy until the end of the frame, so childCount still includes the
            // destroyed tail; subtracting count leaves only the front slots to fill.
            for (int i = 0; i < m_Plate.transform.childCount - count; i++)
            {
                Transform child = m_Plate.transform.GetChild(i);
                Image img = child.GetComponent<Image>();
                // _showCount is the running index across all pages and advances once per filled
                // slot.
                var id = keyList[m_MapDate._showCount].ItemID;
                bool isSoul = keyList[m_MapDate._showCount].ItemCategory == ITEMCATEGORY.SOUL;
                bool isEventItem = keyList[m_MapDate._showCount].isEventItem;
                MasterCharacterInfo charactorInfo = GameManager.getInstance.master.getCharacterInfo(id);
                child.name = id;
                // Character and soul results use the inner icon frame with a clear background;
                // plain items use the slot image itself.
                if (charactorInfo != null)
                {
                    img.color = Color.clear;
                    child.GetChild(0).gameObject.SetActive(true);

                    if (isSoul)
                    {
                        SoulInfo soul = GameManager.getInstance.user.userHeroSoulInfo.Soul(id);
                        int need = charactorInfo.need_piece;
                        SoulInfo data = GameManager.getInstance.user.userHeroSoulInfo.Soul(id);
                        float gageNum = 0;
                        if (data == null)
                        {
                            gageNum = 0f / need;
                        }
                        else
                        {
                            gageNum = (float)data.num / need;
                        }
                        // Unity's bool conversion skips this when the icon at this index is null.
                        if (m_drawImage[m_MapDate._showCount])
                        {
                            ImageContainer icon = UIResourceStorage.getInstance().getImage(id, UIResourceStorage.ImageResourceCategory.CharaSoulIcon);
                            Image img2 = child.GetChild(0).GetChild(0).GetComponent<Image>();
                            img2.sprite = icon.sprite;
                            img2.material = icon.material;
                            GameObject num = null;
                            // Soul badge: rarity 5 or more clones the rarity bar, otherwise event
                            // items clone the stock text, and other souls get no badge.
                            if (charactorInfo.rarity >= 5)
                            {
                                num = Instantiate(m_rare, img2.transform);
                            }
                            else if (isEventItem)
                            {
                                num = Instantiate(m_Stock, img2.transform);
                            }
                            if (num != null)
                            {
                                num.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        //キャラ用処理
                        ImageContainer icon = UIResourceStorage.getInstance().getImage(id, UIResourceStorage.ImageResourceCategory.CharaIcon);
                        Image img2 = child.GetChild(0).GetChild(0).GetComponent<Image>();
                        img2.sprite = icon.sprite;
                        img2.material = icon.material;
                        GameObject num = null;
                        // Character badge: rarity 5 or more, or an event item, clones the rarity
                        // bar; every other character clones the stock text.
                        if (charactorInfo.rarity >= 5 || isEventItem)
                        {
                            num = Instantiate(m_rare, img2.transform);
                        }
                        else
                        {
                            num = Instantiate(m_Stock, img2.transform);
                        }
                        num.SetActive(true);
                    }

                }
                else
                {
                    // Plain items reuse the icon that DrawSearchResult collected at the same
                    // index.
                    img.sprite = m_drawImage[m_MapDate._showCount].sprite;
                    img.material = m_drawImage[m_MapDate._showCount].material;

                    child.GetChild(0).gameObject.SetActive(false);
                }
                
                int num2 = keyList[m_MapDate._showCount].Num;
                // A quantity label appears only for stacks larger than one.
                if (num2 > 1)
                {
                    child.transform.Find("text").GetComponent<TextMeshProUGUI>().text = ("×" + num2).ToString();
                }
                m_MapDate._showCount++;
            }

            var action = m_textItemComent.GetComponent<TextMeshProUGUI>();
            // The button reads close once every slot has been shown, otherwise next.
            if (m_MapDate._showCount == m_drawImage.Count)
            {
                action.text = "閉じる";
            }
            else
            {
                action.text = "次へ";
            }
            bool stockOver = IsStockOver();
            if (stockOver)
            {
                m_errorText.SetActive(true);
                m_errorText.GetComponent<TextMeshProUGUI>().text = "※アイテムの所持限度数を超えました。贈り物から受け取ってください";
            }

        }

        void SearchError()
        {
            // The layers are restored and the connection error dialog opens only after this dialog
            // closes; its OK action does nothing.
            OnCloseCompleteCallback = () =>
            {
                LayerDraw(1);
                DialogUtility.ShowCommonDialog("通信エラー", "時間を置いてからもう一度試して下さい", "OK", () =>
                {
                });
            };
            CloseAction();
        }

        /// <summary>
        /// ガチャをマップ上から起動する
        /// </summary>
        /// <param name="count">Count.</param>
        /// <param name="cost">Cost.</param>
        public void MapGacha(int count, int cost = 0)
        {
            // Only queues work for the next close and never closes the dialog itself. When the
            // cost is covered, the layers are hidden at once and the gacha runs after the close,
            // restoring the layers and the map music when it ends.
            var gachaData = m_footer.GetComponent<GachaDataSetting>();
            //　ガチャのコストが足りているか
            bool get = gachaData.HaveCost(count);
            if (get)
            {
                LayerDraw(0);
                OnCloseCompleteCallback = () =>
                {
                    var gachaCall = m_footer.GetComponent<UIMapFooter>();
                    gachaCall.Gacha(count, () =>
                    {
                        LayerDraw(1);
                        SoundManager.PlayBGM(BGM.Map, true, true);
                    });
                };
            }
            else
            {
                OnCloseCompleteCallback = () =>
                {
                    gachaData.CostErrorDialog(count);
                };
            }
        }

        /// <summary>
        /// ガチャをマップからガチャ画面へ移動して起動。
        /// </summary>
        /// <param name="count">Count.</param>
        public void MoveToMapGacha(int count, UnityAction endAction = null)
        {
            // Switches back to the map view first, then runs the gacha there. At the end it
            // restores the layers, runs endAction, returns to the last drawn map position and
            // resumes the map music.
            GameObject.Find("Base").GetComponent<MyPageMapMain>().changeMap(() =>
            {
                LayerDraw(0);
                var gachaCall = m_footer.GetComponent<UIMapFooter>();
                gachaCall.Gacha(count, () =>
                {
                    LayerDraw(1);
                    if (endAction != null)
                    {
                        endAction();
                    }
                    m_MapEffect.MoveLastDrawMap();
                    SoundManager.PlayBGM(BGM.Map, true, true);
                });
            });
            CloseAction();
        }

        /// <summary>
        /// ガチャ画面へガチャを引くのではなく移動する。
        /// </summary>
        public void MoveGachaTop()
        {
            MyPageMapMain main = GameObject.Find("Base").GetComponent<MyPageMapMain>();
            // Switches to the my-page view and opens the gacha top screen as its current UI.
            main.changeMyPage(false, () =>
            {
                UIGachaTopController.createGachaTopControl(main.gameObject, (UIControlBase b) =>
                {
                    b.openUI(null);
                    main.UIBase = b;
                });
            });
            CloseAction();
        }

        /// <summary>
        /// ショップの購入画面へ移動して起動。
        /// </summary>
        public void MoveShop()
        {
            MyPageMapMain main = GameObject.Find("Base").GetComponent<MyPageMapMain>();
            // Opens the shop on the koban tab; the tab is set through the manager-creation
            // callback before the shop UI opens.
            main.changeMyPage(true, () =>
            {
                UIShopControl.createShopControl(main.gameObject, (UIControlBase control) =>
                {
                    UIShopControl am = (UIShopControl)control;
                    am.setManagerCreateCallback((UIShopManager _controller) =>
                    {
                        _controller.setTargetTransitionMenuTab(UIShopManager.menuTab.kobanTab);
                    });
                    control.openUI(null);
                    main.UIBase = control;
                });
            });
            CloseAction();
        }

        public void OpenKobanDialog()
        {
            GameManager.getInstance.UI.uiCommonHeader.openBuyKobanPopup();
            CloseAction();
        }

        protected override void OnShowDialogFinished()
        {
            // Closing is allowed only from this point on, and the start callback, such as the skip
            // button setup, runs once the show animation has ended.
            m_ClosedFlag = false;
            if (m_startCallBack != null)
            {
                m_startCallBack();
            }
        }
    }
}
