/*
 * Shows one owned hero in a popup: name, origin, special attack, level and friendship gauges,
 * awakening count, attack and force with their equipment bonuses, equipment icons and card art. It
 * also has buttons that open the training, friendship, awakening, release and equipment sub-views.
 * create builds the popup from a prefab and Awake wires every button. initialize must then be
 * called with the selected hero so that _selectedChara and the callbacks are set. initInfo fills
 * in the values and is handed to the sub-views so they can refresh this view. Protect toggles are
 * queued in _heroId and sent to the server only before a sub-view opens or when the view is
 * destroyed, while a favorite change is sent at once.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Lambda.UGUILibrary;
using Lambda.Net;
using TMPro;

namespace Lambda
{
    /// <summary>
    /// Popup whose serialized references are assigned in the prefab loaded from
    /// Prefab_Path_HeroInfoView; all runtime state refers to the hero passed to initialize.
    /// </summary>
    public class UIHeroInfoView : BGManagedPopup
    {
        #region インスペクターで割り振る
        [Header("Set Obj")]

        //名前
        [SerializeField] TextMeshProUGUI _charaName;
        [SerializeField] TextMeshProUGUI _charaNameKana;
        //レベル
        [SerializeField] TextMeshProUGUI _charaLevel;
        [SerializeField] TextMeshProUGUI _charaLevelMax;
        /// <summary>
        /// Width is set by initInfo to the in-level progress ratio times MAXGAUGEWIDTH.
        /// </summary>
        [SerializeField] Image _charaLevelGauge;
        [SerializeField] TextMeshProUGUI _charaLevelRemaining;
        //親密度
        [SerializeField] TextMeshProUGUI _friendshipLevel;
        [SerializeField] TextMeshProUGUI _friendshipLevelMax;
        [SerializeField] Image _friendshipLevelGauge;
        [SerializeField] TextMeshProUGUI _friendshipLevelRemaining;
        //その他のキャラ情報
        [SerializeField] TextMeshProUGUI _region;
        //奥義
        [SerializeField] TextMeshProUGUI _sp_attack_name;
        [SerializeField] TextMeshProUGUI _sp_attack_desc;

        //カード
        [SerializeField] Image _charaCard;
        //攻
        [SerializeField] TextMeshProUGUI _offenceValue;
        [SerializeField] TextMeshProUGUI _OffenceUpValue;
        //力
        [SerializeField] TextMeshProUGUI _forceValue;
        [SerializeField] TextMeshProUGUI _forceUPValue;
        //覚醒
        [SerializeField] Image _evolveIcon;
        [SerializeField] TextMeshProUGUI _evolveCount;

        //タッチ防止コライダー
        [SerializeField] GameObject _cardTouchObj;

        //立ち絵
        [SerializeField] Image _fullCard;

        [Space(3)]
        [Header("Btn Obj")]
        [SerializeField] CustomButton _changeIllustButtton;
        [SerializeField] Image _changeIllustButtonMark;
        [SerializeField] CustomButton _evolveButton;
        [SerializeField] TextMeshProUGUI _evolveButtonName;

        /// <summary>
        /// Only one lock button is active at a time: _lockButton_ON shows while the hero is
        /// protected and pressing it unprotects; _lockButton_OFF does the reverse.
        /// </summary>
        [SerializeField] CustomButton _lockButton_ON;
        [SerializeField] CustomButton _lockButton_OFF;

        [SerializeField] CustomButton _releaseButton;
        [SerializeField] TextMeshProUGUI _releaseButtonText;

        [SerializeField] CustomButton _trainingButton;
        [SerializeField] TextMeshProUGUI _trainingButtonText;

        [SerializeField] CustomButton _friendshipUpgradeButton;
        [SerializeField] TextMeshProUGUI _friendshipUpgradeName;

        [SerializeField] CustomButton _favoriteButton;
        [SerializeField] GameObject _favoriteStar;

        //カードボタン
        [SerializeField] CustomButton _charaCardBtn;
        //立ち絵ボタン
        [SerializeField] CustomButton _fullCardBtn;

        [Header("equip")]
        [SerializeField] CustomButton _weaponButton;
        [SerializeField] Image _weaponIcon;

        [SerializeField] CustomButton _protectorButton;
        [SerializeField] Image _protectorIcon;

        [SerializeField] CustomButton _accessoryButton;
        [SerializeField] Image _accessoryIcon;

        [SerializeField] CustomButton _closeBtn;

        /// <summary>
        /// Toggled together with the shared header, footer and back button by
        /// changeCanvasGroupsInteractable.
        /// </summary>
        [SerializeField] CanvasGroup _canvasGroup;

        #endregion

        List<UserEquipCharacterInfo> _heroList;

        /// <summary>
        /// Set by initialize. Every button handler checks it for null, so presses before initialize
        /// do nothing.
        /// </summary>
        UserEquipCharacterInfo _selectedChara;

        //閉じるのアクション
        Action onClickBack;


        /// <summary>
        /// The friendship upgrade button is disabled when friendshipLevel equals this value.
        /// </summary>
        const int MAXFRIENDSHIP = 5;
        /// <summary>
        /// Full gauge width in UI units: a ratio of 0.25 gives a width of 25.
        /// </summary>
        const int MAXGAUGEWIDTH = 100;
        /// <summary>
        /// The illustration switch button is enabled only when evolveCount equals this value
        /// exactly.
        /// </summary>
        const int MAXEVOLVECOUNT = 5;

        /// <summary>
        /// Label and mark colors for enabled and disabled states, used by changeButtonState,
        /// releaseButtonCheck and the illustration mark.
        /// </summary>
        Color32 _activeColor = new Color32(255, 247, 205, 255);
        Color32 _inActiveColor = new Color32(200, 200, 200, 128);

        bool _evolveFlg = false;//進化できるかできないか

        /// <summary>
        /// プレハブパス
        /// </summary>
        public const string Prefab_Path_HeroInfoView = "Prefabs/UI/Hero/UIHeroInfo";

        /// <summary>
        /// ポップアップの生成
        /// </summary>
        /// <param name="popupParent"></param>
        /// <param name="localPos"></param>
        /// <param name="siblingIndex"></param>
        /// <param name="autoSetSiblingIndex"></param>
        /// <param name="setParentLayer"></param>
        /// <returns></returns>
        public static UIHeroInfoView create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            // Loads the prefab from the fixed path and places it under popupParent at the given
            // sibling index and local position.
            var view = Lambda.UGUILibrary.UIPopupBase.CreatePopup<UIHeroInfoView>(Prefab_Path_HeroInfoView, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);

            view.isAutoDestroy = true;

            // A zero sizeDelta makes the rect exactly the area spanned by its anchors.
            view.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

            return view;
        }

        /// <summary>
        /// Optional; runs after the release dialog reports a completed release, just before this
        /// popup closes.
        /// </summary>
        Action releaseCallBack;
        /// <summary>
        /// Passed unchanged to the release dialog.
        /// </summary>
        int _sumMoney;

        /// <summary>
        /// Favorite values captured in initialize; startUpdateProfil writes them back if the
        /// profile update fails.
        /// </summary>
        long _oldFavoriteCharaId = 0;
        bool _oldFavoriteHeroIsAwaken = false;

        /// <summary>
        /// Chooses the awakened or the normal card art. initInfo resets it from the hero's
        /// isAwaken, and the illustration button flips it.
        /// </summary>
        bool _illustAwaken;

        void Awake()
        {
            // onClickBack is assigned in initialize and invoked without a null check, so
            // initialize must have run before close is pressed.
            this._closeBtn.onClick.AddListener(() =>
            {
                this.onClickBack();
                OnClose(null);
            });

            this._lockButton_ON.onClick.AddListener(() =>
            {
                if (_selectedChara != null)
                {
                    // Changes the local hero record at once; the server learns of it only later
                    // through _heroId. After recording the toggle, the two lock buttons swap and
                    // release availability is rechecked, since protection blocks release.
                    var heroData = GameManager.getInstance.user.userHeroInfo.getHero(_selectedChara.guid);
                    heroData.isProtect = false;
                    changeLockState(heroData.guid);
                    _lockButton_ON.gameObject.SetActive(heroData.isProtect);
                    _lockButton_OFF.gameObject.SetActive(!heroData.isProtect);
                    releaseButtonCheck(heroData);
                }
            });

            this._lockButton_OFF.onClick.AddListener(() =>
            {
                if (_selectedChara != null)
                {
                    var heroData = GameManager.getInstance.user.userHeroInfo.getHero(_selectedChara.guid);
                    // Mirror of the unlock handler, setting isProtect to true.
                    heroData.isProtect = true;
                    changeLockState(heroData.guid);
                    _lockButton_ON.gameObject.SetActive(heroData.isProtect);
                    _lockButton_OFF.gameObject.SetActive(!heroData.isProtect);
                    releaseButtonCheck(heroData);
                }
            });

            //修行ボタン
            this._trainingButton.onClick.AddListener(() =>
            {
                // The sub-view gets initInfo as a callback so that this view's values can be
                // refreshed after training changes the hero.
                Action call = () =>
                {
                    var data = UIHeroTraining.create(transform, Vector3.zero);
                    data.initialize(_selectedChara, initInfo);
                };

                if (_selectedChara != null)
                {
                    // A non-MinValue _lastLockedTime means protect toggles are still unsent. They
                    // go to the server first, and call runs only after the server accepts them.
                    // Interaction is switched off here and switched back on in updateProtectHero's
                    // result callback.
                    if (_lastLockedTime != DateTime.MinValue)
                    {

                        changeCanvasGroupsInteractable(false);
                        sendLockStateWait(call);
                    }
                    else
                    {
                        call();
                    }

                }

            });

            //親密度強化ボタン
            this._friendshipUpgradeButton.onClick.AddListener(() =>
            {
                Action call = () =>
                {
                    var data = UIHeroConcededView.create(transform, Vector3.zero);
                    data.initialize(_selectedChara, initInfo);
                };

                if (_selectedChara != null)
                {
                    // Same pending-protect rule as the training button, before the friendship view
                    // opens.
                    if (_lastLockedTime != DateTime.MinValue)
                    {

                        changeCanvasGroupsInteractable(false);

                        sendLockStateWait(call);
                    }
                    else
                    {
                        call();
                    }

                }
            });

            //衣装変更マークボタン
            this._changeIllustButtton.onClick.AddListener(() =>
            {
                if (_selectedChara != null)
                {
                    // Only swaps the art shown locally; the hero data and the server are not
                    // touched.
                    _illustAwaken = !_illustAwaken;
                    changeCardIllust();
                }
            });

            //覚醒ボタン
            this._evolveButton.onClick.AddListener(() =>
            {
                Action call = () =>
                {
                    var data = UIHeroAwaking.create(transform, Vector3.zero);
                    data.initialize(_selectedChara, initInfo);
                };

                if (_selectedChara != null)
                {
                    // Same pending-protect rule before the awakening view opens.
                    if (_lastLockedTime != DateTime.MinValue)
                    {

                        changeCanvasGroupsInteractable(false);

                        sendLockStateWait(call);
                    }
                    else
                    {
                        call();
                    }

                }
            });

            //放出ボタン
            this._releaseButton.onClick.AddListener(() =>
            {
                Action call = () =>
                {
                    var data = UIHeroSingleReleaceDialog.create(transform, Vector3.zero);
                    // After a completed release, the optional releaseCallBack runs and then this
                    // popup closes.
                    data.initialize(_selectedChara, _sumMoney, () =>
                    {
                        if (releaseCallBack != null) releaseCallBack();
                        OnClose(null);
                    });
                };

                if (_selectedChara != null)
                {
                    // Same pending-protect rule before the release dialog opens.
                    if (_lastLockedTime != DateTime.MinValue)
                    {

                        changeCanvasGroupsInteractable(false);

                        sendLockStateWait(call);
                    }
                    else
                    {
                        call();
                    }

                }
            });

            //お気に入りボタン
            this._favoriteButton.onClick.AddListener(() =>
            {
                if (_selectedChara != null)
                {
                    UserHeroInfo uCharas = GameManager.getInstance.user.userHeroInfo;
                    HeroInfo heroData = GameManager.getInstance.user.userHeroInfo.getHero(_selectedChara.guid);
                    // The new favorite is written to local user data before the server call; if
                    // that call fails, the values captured in initialize are restored.
                    uCharas.favoriteCharaId = _selectedChara.guid;
                    uCharas.favoriteHeroIsAwaken = _illustAwaken;
                    //覚醒していなければ立ち絵覚醒はつけない
                    if (!heroData.isAwaken) uCharas.favoriteHeroIsAwaken = false;

                    // Stays off until the UpdateProfil callback re-enables it.
                    changeCanvasGroupsInteractable(false);

                    StartCoroutine(startUpdateProfil());

                    //保護と編成の確認
                    releaseButtonCheck(heroData);
                }
            });

            //カードを押してもイラストが見れない問題
            //カードを押してる間、タッチを防止するコライダーを
            //CommonHeader等の一回り大きいコライダーによって反応しなくなったものの解除する
            // カードボタン
            this._charaCardBtn.onClick.AddListener(() =>
            {
                // Enables the touch blocker and hides the header, footer and back button. They
                // return when the full illustration is tapped a second time, in the restore
                // listener set by onClickFullCard.
                _cardTouchObj.SetActive(true);

                UIManager ui = GameManager.getInstance.UI;
                ui.invisible_CommonHeader(true);
                ui.invisible_mypageFooter(true);
                ui.invisible_backButton(true);
            });

            //立ち絵
            this._fullCardBtn.onClick.AddListener(() =>
            {
                onClickFullCard();
            });

            this._weaponButton.onClick.AddListener(() =>
            {
                Action call = () =>
                {
                    // Each equipment slot button follows the same pending-protect rule before
                    // openEquipmentUI runs with its own category.
                    openEquipmentUI(EQUIPMENTCATEGORY.WEAPON);
                };

                if (_selectedChara != null)
                {
                    if (_lastLockedTime != DateTime.MinValue)
                    {

                        changeCanvasGroupsInteractable(false);

                        sendLockStateWait(call);
                    }
                    else
                    {
                        call();
                    }

                }
            });

            this._protectorButton.onClick.AddListener(() =>
            {
                Action call = () =>
                {
                    openEquipmentUI(EQUIPMENTCATEGORY.PROTECTOR);
                };

                if (_selectedChara != null)
                {
                    if (_lastLockedTime != DateTime.MinValue)
                    {

                        changeCanvasGroupsInteractable(false);

                        sendLockStateWait(call);
                    }
                    else
                    {
                        call();
                    }

                }
            });

            this._accessoryButton.onClick.AddListener(() =>
            {
                Action call = () =>
                {
                    openEquipmentUI(EQUIPMENTCATEGORY.ACCESSORY);
                };

                if (_selectedChara != null)
                {
                    if (_lastLockedTime != DateTime.MinValue)
                    {

                        changeCanvasGroupsInteractable(false);

                        sendLockStateWait(call);
                    }
                    else
                    {
                        call();
                    }

                }
            });

        }

        //お気に入りマーク表示処理
        private void showFavoriteStar()
        {
            long favoriteCharaId = GameManager.getInstance.user.userHeroInfo.favoriteCharaId;

            // The star shows only when the selected hero's guid equals the stored favorite id.
            bool result = _selectedChara.guid == favoriteCharaId;
            _favoriteStar.SetActive(result);
        }

        //ユーザー情報を更新
        IEnumerator startUpdateProfil()
        {
            // Coroutine that yields on APICall.UpdateProfil; both outcomes are handled in the
            // callback below.
            UserHeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo;

            UnityEngine.Events.UnityAction<APIResult> _finishCallback = (_result) =>
            {
                if (_result.isError == true)
                {
                    DialogUtility.ShowCommonDialog("エラー", "お気に入り変更できませんでした", "閉じる", () =>
                    {
                        // The rollback runs when the error dialog is closed, not when the error
                        // arrives.
                        heroInfo.favoriteCharaId = _oldFavoriteCharaId;
                        heroInfo.favoriteHeroIsAwaken = _oldFavoriteHeroIsAwaken;
                    }, DialogCommon.Style.Mini);
                }
                else
                {
                    DialogUtility.ShowCommonDialog("お気に入り", "お気に入りを変更しました", "閉じる", () =>
                    {

                    }, DialogCommon.Style.Mini);


                    //ProfilをUpdate後にUIホームのカードも更新
                    MyPageMapMain uiHome = GameManager.getInstance.UI.myPageMapMain;
                    // Refreshes the home screen's favorite card only when that screen exists.
                    if (uiHome != null)
                    {
                        uiHome.showFaivorHero();
                    }
                }

                //保護を更新したらそれを反映
                showFavoriteStar();

                // Re-enabled on both success and error.
                changeCanvasGroupsInteractable(true);

            };
            yield return APICall.UpdateProfil(_finishCallback);
        }

        //各テキストに反映
        void initInfo()
        {
            MasterGameInfo m = GameManager.getInstance.master;
            UIResourceStorage uiR = UIResourceStorage.getInstance();

            Dictionary<int, MasterCharacterEvolveInfo> dic = m.characterEvolveDic;
            List<HeroInfo> userHeroInfo = GameManager.getInstance.user.userHeroInfo.heros;
            // Reads the hero again from user data by guid on every call, so changes made by
            // sub-views appear when they call back here.
            HeroInfo chara = userHeroInfo.FirstOrDefault(n => n.guid == _selectedChara.guid);

            //覚醒、レベル表示
            _charaLevel.text = chara.level.ToString();
            // The level cap comes from the evolve table keyed by the hero's evolveCount.
            _charaLevelMax.text = "/" + dic[chara.evolveCount].maxLevel;

            //レベルゲージをセット
            LevelCalcInfo lci = chara.getLevelInfoFromExp(chara.nowExp);
            int exp = lci.in_level_exp;
            int max = lci.in_level_exp_max;
            int levelNeeds = lci.next_level_exp_need;
            // At or above the cap the gauge and remaining text are zeroed. For example, with
            // maxLevel 50 and level 50 the text reads "あと0" and hasGauge(0, 0) gives width 0.
            if (chara.level >= dic[chara.evolveCount].maxLevel)
            {
                exp = 0;
                max = 0;
                levelNeeds = 0;
            }
            _charaLevelRemaining.text = "あと" + levelNeeds;

            // The gauge width is ratio times MAXGAUGEWIDTH; the height is kept as
            // set in the prefab.
            _charaLevelGauge.rectTransform.sizeDelta = new Vector2(hasGauge(exp, max) * MAXGAUGEWIDTH, _charaLevelGauge.rectTransform.sizeDelta.y);

            //親密度
            _friendshipLevel.text = chara.friendshipLevel.ToString();

            // The friendship gauge has no cap check of its own; its values come straight from
            // getFriendshipLevelInfoFromExp.
            LevelCalcInfo lci2 = chara.getFriendshipLevelInfoFromExp(chara.friendshipExp);
            max = lci2.in_level_exp_max;
            exp = lci2.in_level_exp;
            levelNeeds = lci2.next_level_exp_need;
            _friendshipLevelRemaining.text = "あと" + levelNeeds;
            _friendshipLevelGauge.rectTransform.sizeDelta = new Vector2(hasGauge(exp, max) * MAXGAUGEWIDTH, _friendshipLevelGauge.rectTransform.sizeDelta.y);

            // The awakening mark sprite is looked up by the evolve count as a string.
            Sprite avatarSprite = uiR.getImage(chara.evolveCount.ToString(),UIResourceStorage.ImageResourceCategory.CharaAwakeMark).sprite;
            _evolveIcon.sprite = avatarSprite;

            // For the HITOJITI or KUNREN job types the count text ends in "/0回" instead of "/5回".
            bool piyoleOrTest = chara.jobType == JOBTYPE.HITOJITI || chara.jobType == JOBTYPE.KUNREN;

            //覚醒回数テキスト
            string appendText = piyoleOrTest ? "/0回" : "/5回";

            _evolveCount.text = chara.evolveCount + appendText;
            // status is the master value for the hero's level and equipStatus comes from the hero
            // record. Their difference is shown as the equipment bonus: master attack 120 and
            // equipStatus attack 150 display "120" and "+30".
            CharactorStatus status = m.getCharactorStatusFromLevel(chara.characterID, chara.level);
            CharactorStatus equipStatus = chara.getCharactorStatusFromLevel(chara.level);

            _offenceValue.text = status.m_attackPower.ToString();
            _forceValue.text = status.m_force.ToString();

            //装備での+値を表示
            _OffenceUpValue.text = "+" + (equipStatus.m_attackPower - status.m_attackPower);
            _forceUPValue.text = "+" + (equipStatus.m_force - status.m_force);

            //------------

            //各ボタンの反映

            //修行
            //最大レベルだったら
            bool trainingInteractable = chara.level == dic[chara.evolveCount].maxLevel ? false : true;

            //親密度強化
            //強化できない
            bool friendInteractable = chara.friendshipLevel == MAXFRIENDSHIP ? false : true;

            // Runs before the changeButtonState calls below, so the false values set here are the
            // ones applied. It also disables the equipment and evolve buttons and fixes the cap
            // texts.
            if (chara.jobType == JOBTYPE.KUNREN || chara.jobType == JOBTYPE.HITOJITI)
            {
                _charaLevelMax.text = "/1";
                _friendshipLevelMax.text = "/0";

                trainingInteractable = false;
                friendInteractable = false;

                _weaponButton.interactable = false;
                _protectorButton.interactable = false;
                _accessoryButton.interactable = false;

                changeButtonState(false, _evolveButton, _evolveButtonName);
            }

            changeButtonState(trainingInteractable, _trainingButton, _trainingButtonText);

            changeButtonState(friendInteractable, _friendshipUpgradeButton, _friendshipUpgradeName);

            //覚醒可能なら切り替え可能ボタンOPEN
            _changeIllustButtton.interactable = chara.evolveCount == MAXEVOLVECOUNT ? true :false;
            // The mark's color follows the same evolveCount test as the button.
            _changeIllustButtonMark.color = chara.evolveCount == MAXEVOLVECOUNT ? _activeColor : _inActiveColor;

            // Every refresh discards a manual illustration switch and shows the art matching the
            // hero's awakened state.
            _illustAwaken = chara.isAwaken;
            changeCardIllust();

            List<EquipItemInfo> ei = GameManager.getInstance.user.userItemInfo.equipmentList;
            // A nonzero slot id is looked up by guid in the user's equipment list; a hit shows
            // that item's equipmentId, and a miss shows resource "0". A zero id uses a per-slot
            // id: "-1" here, "-2" for armor and "-3" for accessory.
            if (chara.equipWeaponID != 0)
            {
                EquipItemInfo weaponData = ei.FirstOrDefault(eq => eq.guid == chara.equipWeaponID);
                if (weaponData != null)
                {
                    setEquipmentIcon(weaponData.equipmentId, _weaponIcon);
                }
                else {
                    setEquipmentIcon("0", _weaponIcon);
                }
            }
            else
            {
                setEquipmentIcon("-1", _weaponIcon);
            }

            if (chara.equipArmorID != 0)
            {
                EquipItemInfo armorData = ei.FirstOrDefault(eq => eq.guid == chara.equipArmorID);
                if (armorData != null)
                {
                    setEquipmentIcon(armorData.equipmentId, _protectorIcon);
                }
                else
                {
                    setEquipmentIcon("0", _protectorIcon);
                }
            }
            else
            {
                setEquipmentIcon("-2", _protectorIcon);
            }

            if (chara.equipAccessoryID != 0)
            {
                EquipItemInfo accessoryData = ei.FirstOrDefault(eq => eq.guid == chara.equipAccessoryID);
                if (accessoryData != null)
                {
                    setEquipmentIcon(accessoryData.equipmentId, _accessoryIcon);
                }
                else
                {
                    setEquipmentIcon("0", _accessoryIcon);
                }
            }
            else
            {
                setEquipmentIcon("-3", _accessoryIcon);
            }
        }

        //グループの有効、無効
        void changeCanvasGroupsInteractable(bool isInteractable)
        {
            // Header, back button and footer are shared UI outside this popup, so they are locked
            // together with _canvasGroup during server calls.
            var ui = GameManager.getInstance.UI;
            ui.setInteractableCommonHeader(isInteractable);
            ui.setInteractableBackButton(isInteractable);
            ui.setInteractiveMypageFooter(isInteractable);

            _canvasGroup.interactable = isInteractable;
        }

        #region 外部から呼び出す関数

        //初期化処理
        public void initialize(
            UserEquipCharacterInfo selectedData,//先に選択してたデータ
            int sumMoney,
            Action onClickBack,//戻る時に呼び出すアクション
            Action onClickRelease = null//放出した時に呼び出すアクション
            )
        {
            // Re-enables interaction in case a previous server call left it off.
            changeCanvasGroupsInteractable(true);

            MasterGameInfo m = GameManager.getInstance.master;
            List<HeroInfo> userHeroInfo =
                GameManager.getInstance.user.userHeroInfo.heros;

            Dictionary<JOBTYPE, MasterJobInfo> dicJob = m.dicJobInfo;
            Dictionary<string, MasterCharacterInfo> dic = m.dicCharacterInfo;

            //お気に入りキャラを保存する文言
            UserHeroInfo uCharas = GameManager.getInstance.user.userHeroInfo;
            // Snapshot used to undo a failed favorite change.
            _oldFavoriteCharaId = uCharas.favoriteCharaId;
            _oldFavoriteHeroIsAwaken = uCharas.favoriteHeroIsAwaken;

            //--------------

            this.onClickBack = onClickBack;
            // Must be set before initInfo and releaseButtonCheck below, which look the hero up
            // through it.
            _selectedChara = selectedData;
            releaseCallBack = onClickRelease;
            _sumMoney = sumMoney;

            // Looks the hero up by guid in the user's hero list; jobInfo requires an entry for the
            // hero's jobType in dicJobInfo.
            HeroInfo chara = userHeroInfo.FirstOrDefault(n => n.guid == _selectedChara.guid);
            MasterJobInfo jobInfo = dicJob[chara.jobType];

            //キャラ名のセット
            _charaName.text = chara.fullName;
            _charaNameKana.text = chara.kanaName;

            MasterCharacterInfo mci = m.getCharacterInfo(chara.characterID);

            //出身地セット
            _region.text = mci.area_string;

            //奥義系
            _sp_attack_name.text = "奥義非所持";
            // Defaults to "奥義非所持" with an empty description. These are replaced only when skillID
            // is non-empty, not "0", and present in dicSkillInfo.
            _sp_attack_desc.text = string.Empty;
            string skillHoldID = mci.skillID;
            if (!String.IsNullOrEmpty(skillHoldID) && skillHoldID != "0")
            {
                MasterSkillInfo ske = m.dicSkillInfo.ContainsKey(skillHoldID) ? m.dicSkillInfo[skillHoldID] : null;
                if (ske != null)
                {
                    _sp_attack_name.text = ske.skillName;
                    _sp_attack_desc.text = ske.skillDesc;
                }
            }

            // Fills the level, friendship, status, button, illustration and equipment parts shared
            // with sub-view refreshes.
            initInfo();

            //保護と編成の確認
            releaseButtonCheck(chara);

            _lockButton_ON.gameObject.SetActive(chara.isProtect);
            _lockButton_OFF.gameObject.SetActive(!chara.isProtect);

            showFavoriteStar();
            // Starts with the touch blocker off so the card can be pressed.
            _cardTouchObj.SetActive(false);
        }

        //他の部隊に編成されている、お気に入りにあれば放出不可
        void releaseButtonCheck(HeroInfo hero)
        {
            // The hero cannot be released if it is protected, placed in any squad, or is the
            // favorite; each later check is skipped once one matches. The break exits only the
            // inner loop, but result stays true.
            bool result = false;

            if (hero.isProtect)
            {
                result = true;
            }

            //編成されていないかの確認
            if (!result)
            {
                List<SquadInfo> squadInfo = GameManager.getInstance.user.userSquadInfo.squads;
                foreach (var squad in squadInfo)
                {
                    foreach (long ids in squad.heros)
                    {
                        if (ids == hero.guid)
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            if (!result)
            {
                long favoriteCharaId = GameManager.getInstance.user.userHeroInfo.favoriteCharaId;

                if (favoriteCharaId == hero.guid)
                {
                    result = true;
                }
            }

            // Disables the button and dims its label whenever any of the three conditions holds.
            _releaseButton.interactable = result ? false : true;
            _releaseButtonText.color = result ? _inActiveColor : _activeColor;
        }

        void openEquipmentUI(EQUIPMENTCATEGORY category)
        {
            // The selection view is a child of this popup and gets the current hero and the slot
            // category.
            UIEquipmentSelect view = UIEquipmentSelect.create(this.transform, Vector3.zero);
            view.initialize(category, _selectedChara);

            //閉じるを押したらこれを破棄する関数を入れる
            GameManager.getInstance.UI.uiBackButton.setBackButtonFunction(() =>
            {
                initInfo();
                view.OnClose(null);
                return UIBackButton.FunctionState.Success;
            });
        }

        #endregion

        #region privateなメソッド

        //装備アイコンをセットする
        void setEquipmentIcon(string equipmentID, Image equipmentIcon)
        {
            // Both sprite and material come from the same container so the icon renders as that
            // resource defines.
            ImageContainer resource = UIResourceStorage.getInstance().getImage(equipmentID, UIResourceStorage.ImageResourceCategory.EquipmentIcon);
            equipmentIcon.sprite = resource.sprite;
            equipmentIcon.material = resource.material;
        }

        void onClickFullCard()
        {
            if (_selectedChara != null)
            {
                List<HeroInfo> userHeroInfo = GameManager.getInstance.user.userHeroInfo.heros;
                HeroInfo chara = userHeroInfo.FirstOrDefault(n => n.guid == _selectedChara.guid);

                // Shows the full illustration with the default UI material; changeCardIllust on
                // the next tap restores the container's material.
                _fullCard.material = Graphic.defaultGraphicMaterial;

                //次のタップで戻す処理を入れる
                _fullCardBtn.onClick.RemoveAllListeners();
                _fullCardBtn.onClick.AddListener(() =>
                {
                    _cardTouchObj.SetActive(false);

                    changeCardIllust();

                    _fullCardBtn.onClick.RemoveAllListeners();
                    _fullCardBtn.onClick.AddListener(() =>
                    {
                        onClickFullCard();
                    });
                    UIManager ui = GameManager.getInstance.UI;
                    ui.invisible_CommonHeader(false);
                    ui.invisible_mypageFooter(false);
                    ui.invisible_backButton(false);
                });
            }
        }



        /// <summary>
        /// Guids whose protect flag was toggled since the last send; a guid is present after an odd
        /// number of toggles.
        /// </summary>
        List<long> _heroId = new List<long>();
        /// <summary>
        /// MinValue means no pending protect change. Any other value makes the sub-view buttons
        /// send _heroId first.
        /// </summary>
        DateTime _lastLockedTime = DateTime.MinValue;

        //プロテクトの変更の確認
        void changeLockState(long userHeroId)
        {
            //解除処理
            if (_heroId.Contains(userHeroId))
            {
                _heroId.Remove(userHeroId);

                //解除した時にカウントが０ならそれは解除された証拠
                if (_heroId.Count == 0)
                {
                    _lastLockedTime = DateTime.MinValue;
                }
                else
                {
                    _lastLockedTime = Util.Now;
                }
            }
            //新規でIDを追加する処理
            else
            {
                _heroId.Add(userHeroId);

                _lastLockedTime = Util.Now;
            }
        }

        //ロック状態
        void OnDestroy()
        {
            // Pending toggles are sent without waiting when the popup is destroyed, so they are
            // not lost on close.
            if (_lastLockedTime != DateTime.MinValue)
            {
                sendLockState();
            }
        }

        /// <summary>
        /// Sends the queued guids and runs callBack only on success.
        /// </summary>
        IEnumerator updateProtectHero(Action callBack)
        {
            UnityEngine.Events.UnityAction<APIResult> _finishCallback = (_result) =>
            {
                if (_result.isError == true)
                {
                    //エラー通知
                    DialogUtility.ShowCommonDialog("エラー", "保護を変更できませんでした", "閉じる", () =>
                    {
                        // On error the selected hero's flag is flipped back and changeLockState
                        // removes its guid again; _heroId is not cleared here and no sub-view
                        // opens.
                        var heroData = GameManager.getInstance.user.userHeroInfo.getHero(_selectedChara.guid);
                        heroData.isProtect = !heroData.isProtect;
                        changeLockState(heroData.guid);
                        _lockButton_ON.gameObject.SetActive(heroData.isProtect);
                        _lockButton_OFF.gameObject.SetActive(!heroData.isProtect);
                        releaseButtonCheck(heroData);
                    }, DialogCommon.Style.Mini);
                }
                else
                {
                    // Clears the queue before callBack so the sub-view opens with nothing pending.
                    _heroId.Clear();
                    _lastLockedTime = DateTime.MinValue;
                    callBack();
                }

                // Runs for both outcomes and closes the loading overlay opened in
                // sendLockStateWait.
                changeCanvasGroupsInteractable(true);
                APIManager.instance.CloseLoading();
            };

            yield return Lambda.Net.APICall.UpdateProtectHero(_finishCallback, _heroId);
        }

        void sendLockStateWait(Action callBack)
        {
            // Shows the loading overlay, closed in updateProtectHero's result callback.
            APIManager.instance.ShowLoading();
            StartCoroutine(updateProtectHero(callBack));
        }

        void sendLockState()
        {
            //1個でも入っていれば送る必要がある
            if (_heroId.Count > 0)
            {
                // Called with a null callback; the queue and timestamp are reset right after the
                // call is issued.
                Lambda.Net.APICall.UpdateProtectHeroNoWait(null, _heroId);

                _heroId.Clear();
                _lastLockedTime = DateTime.MinValue;
            }
        }

        #region 過剰な戦力

        //経験値管理
        public float hasGauge(int amount, int maxAmount)
        {
            // Returns 0 for a zero or negative amount. For example, amount 30 with maxAmount 120
            // gives 0.25, a 25-unit gauge.
            return amount > 0 ? (float)amount / maxAmount : 0;
        }

        public void changeButtonState(bool isActive, CustomButton button, TextMeshProUGUI buttonName)
        {
            // Sets interactability and colors the label to match: active color when enabled, the
            // dimmed one when disabled.
            button.interactable = isActive;

            if (isActive)
            {
                buttonName.color = _activeColor;
            }
            else
            {
                buttonName.color = _inActiveColor;
            }
        }

        // 立絵差分読み込み処理
        private void changeCardIllust()
        {
            var resource = UIResourceStorage.getInstance();
            var user = GameManager.getInstance.user.userHeroInfo;

            // The awakened art is used while _illustAwaken is true.
            var resourceCategory = _illustAwaken
                ? UIResourceStorage.ImageResourceCategory.AwakenCharaCard
                : UIResourceStorage.ImageResourceCategory.CharaCard;

            // Remembers which hero this load was started for.
            var _loadingchar = _selectedChara;

            // The code handles both a container returned right away and the load callback; either
            // path puts the same art on both the small card and the full illustration.
            var imgcon = resource.getImageWithLoad(_selectedChara.characterId, resourceCategory,
                () =>
                {
                    // Drops a late result if another hero was selected after this load began.
                    if (_loadingchar != _selectedChara)
                    {
                        return;
                    }

                    // Unity's null comparison is also true for destroyed images, so a callback
                    // arriving after the popup is gone does nothing.
                    if (_charaCard == null || _fullCard == null)
                    {
                        return;
                    }

                    var con = resource.getImage(_selectedChara.characterId, resourceCategory);

                    if (con != null)
                    {
                        _charaCard.sprite = con.sprite;
                        _charaCard.material = con.material;
                        _fullCard.sprite = con.sprite;
                        _fullCard.material = con.material;
                    }
                });

            // Applies the art at once when the container is already available.
            if (imgcon != null)
            {
                _charaCard.sprite = imgcon.sprite;
                _charaCard.material = imgcon.material;
                _fullCard.sprite = imgcon.sprite;
                _fullCard.material = imgcon.material;
            }
        }

        #endregion

        #endregion

    }
}
