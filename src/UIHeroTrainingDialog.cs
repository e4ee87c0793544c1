/*
 * Previews and then sends a hero training request in which the selected material heroes are fed
 * into one base hero. `create` builds the popup from its prefab. `initialize` fills the preview of
 * level, attack and force, and stores `onClickTraining`. `Awake`'s training-button listener
 * reaches that action through the rarity confirmation and the parameterless `startTraining`. The
 * request runs as a coroutine whose result callback either shows an error dialog or passes the
 * possibly scaled gain to `onSuccess`, which opens `UIHeroTrainingSuccess` as a child of this
 * dialog. `initialize` must run before the training button is tapped, because `rarityCheck` reads
 * `_selectedTrainerDic` and the button path needs `onClickTraining`.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Lambda.UGUILibrary;
using Lambda.Net;

namespace Lambda{

    public class UIHeroTrainingDialog : BGManagedPopup 
    {
        #region SerializeField objs
        [HeaderAttribute("Set Obj"), SerializeField]
        UIHeroInfomationsViewer _infomationsViewer;
        [SerializeField]
        private Image _charaCutIn;
        [SerializeField]
        private TextMeshProUGUI _nowExp, _needExp;
        [SerializeField]
        private Image _expGauge;
        [SerializeField]
        private TextMeshProUGUI _remaining, _beforeAtk, _beforeForce, _beforeLv, _afterAtk, _afterForce, _afterLv;
        [SerializeField]
        private GameObject _upIcon_atk, _upIcon_force, _upIcon_lv;
        [SerializeField]
        private TextMeshProUGUI _needFood;
        [SerializeField]
        private CustomButton _cancelBtn;
        [SerializeField]
        private TextMeshProUGUI _cancelBtnText;
        [SerializeField]
        private CustomButton _trainingBtn;
        [SerializeField]
        private TextMeshProUGUI _trainingBtnText;
        [SerializeField]
        private List<Image> _trainerList;

        [SerializeField]
        private Image _card;
        #endregion
        /// <summary>
        /// Pixel width the experience gauge reaches at a ratio of 1.0; larger ratios are clamped to
        /// it.
        /// </summary>
        const int MAXWIDTH = 300;
        
        /// <summary>
        /// Gain passed to `initialize`; on a big success the result callback overwrites it with the
        /// scaled value that the success popup then shows.
        /// </summary>
        private int _increase;
        /// <summary>
        /// Copy of the base hero taken in `initialize`; it supplies the guid for demo requests and
        /// is the pre-training hero handed to the success popup.
        /// </summary>
        HeroInfo _hero;
        /// <summary>
        /// Selected material heroes; `rarityCheck` looks up each key as a hero guid, while the
        /// training action sends each value's guid.
        /// </summary>
        Dictionary<long, UserEquipCharacterInfo> _selectedTrainerDic;

        /// <summary>
        /// Optional action from `initialize`, run by the success popup's close handler just before
        /// this dialog closes.
        /// </summary>
        System.Action callBack;
        /// <summary>
        /// Null until `initialize` assigns it at its end; while null, `startTraining` only
        /// re-enables the buttons.
        /// </summary>
        System.Action onClickTraining;

        public const string Prefab_Path_HeroTrainingDialog = "Prefabs/UI/Hero/HeroTrainingDialog";

        // return hero info from database
        private HeroInfo getHero( long guid )
        {
            return GameManager.getInstance.user.userHeroInfo.getHero( guid );
        }

        // check whether any selected hero has rarity 3 or more
        private bool rarityCheck()
        {
            // True as soon as any selected key maps to a hero with rarity 3 or higher; an empty
            // dictionary gives false.
            return _selectedTrainerDic.Any(n => getHero(n.Key).rarity >= 3) ? true : false;
        }

        // show rarity check dialog if heroes with rarity 3 or more exist
        private DialogCommon showRarityCheckDialog(bool rarityCheck)
        {
            // Returns null when no such hero is selected, which tells the caller to start at once;
            // otherwise training starts only from the first button, and the second button closes
            // the prompt without doing anything.
            return rarityCheck ? DialogUtility.ShowCommonDialog(
                        "確認",
                        "★★★以上の武将が含まれています。強化してよろしいですか？",
                        "はい",
                        (obj) =>
                        {
                            startTraining();
                        },
                        "戻る",
                        (obj) => { },
                        DialogCommon.Style.Mini
                    ) : 
                    null;
        }

        // start training and set button intaractable
        private void startTraining()
        {
            // The buttons are locked before the request so a second tap cannot send it twice; they
            // come back only here when no action exists, or from the error dialog's button.
            changeButtonInteractable(false);

            if (onClickTraining != null)
            {
                onClickTraining();
            } else
            {
                changeButtonInteractable(true);
            }
        }

        // click button set
        private void Awake()
        {
            // `rarityCheck` is evaluated at tap time, so it uses the selection stored by the
            // latest `initialize` call.
            _trainingBtn.onClick.AddListener(() => 
            { 
                DialogCommon dialog = showRarityCheckDialog(rarityCheck());

                // no rarity dialog shown -> start training
                if (dialog == null)
                {
                    startTraining();
                }
            });

            _cancelBtn.onClick.AddListener(() => 
            { 
                // Closing by cancel never runs `callBack`; only the success path does.
                OnClose(null);
            });
        }

        // create popup under parent
        public static UIHeroTrainingDialog create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            // Instantiates the prefab at `Prefab_Path_HeroTrainingDialog` under `popupParent` with
            // the given position and sibling order.
            UIHeroTrainingDialog popupObj = UIPopupBase.CreatePopup<UIHeroTrainingDialog>(
                                            Prefab_Path_HeroTrainingDialog,
                                            popupParent,
                                            siblingIndex,
                                            localPos,
                                            autoSetSiblingIndex,
                                            setParentLayer);

            popupObj.isAutoDestroy = true;
            // A zero `sizeDelta` makes the rect exactly the area spanned by its anchors.
            popupObj.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

            return popupObj;
        }

        /// <summary>
        /// ドリンク武将調整 UIの初期化処理
        /// </summary>
        /// <param name="heroData"> 武将データ </param>
        /// <param name="exp"> 現在のexp </param>
        /// <param name="nextLvExp"> 次のLvまでに必要なexp </param>
        /// <param name="increase"> 増加するexpの値 </param>
        /// <param name="sumFood"> 消費するmoneyの値 </param>
        /// <param name="selectedTrainerDic"> 調整に選択された武将一覧 </param>
        /// <param name="callBack"> ダイアログのクローズ時にコール </param>
        public void initialize(
            UserEquipCharacterInfo heroData,
            int exp,
            int nextLvExp,
            int increase,
            int sumFood,
            Dictionary<long, UserEquipCharacterInfo> selectedTrainerDic,
            System.Action callBack = null)
        {
            UIResourceStorage resource = UIResourceStorage.getInstance();
            // The live record drives everything this method shows; only `_hero` below is a
            // separate copy.
            HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(heroData.guid);

            // resource copy
            _hero = Util.Clone<HeroInfo>(hero);

            _selectedTrainerDic = selectedTrainerDic;
            _increase = increase;

            // out of multiple methods
            this.callBack = callBack;

            // Load or create CharaCutIn and Material
            UIResourceStorage.ImageResourceCategory resourceCategory = 
                hero.isAwaken ? 
                UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn :
                UIResourceStorage.ImageResourceCategory.CharaCutIn;
            // If the image is already available, the returned container is applied right below.
            // The load callback fetches it again with `getImage` and applies it, unless
            // `_charaCutIn` has been destroyed meanwhile, which Unity reports as null.
            ImageContainer container = resource.getImageWithLoad(hero.characterID, resourceCategory, () => 
            {
                if (_charaCutIn == null)
                {
                    return;
                }
                ImageContainer loadedContainer = resource.getImage(hero.characterID, resourceCategory);
                if (loadedContainer != null)
                {
                    _charaCutIn.sprite = loadedContainer.sprite;
                }
            });

            // set cutin sprite
            if (container != null)
            {
                _charaCutIn.sprite = container.sprite;
            }

            // informations set
            _infomationsViewer.setCharacterInfo(heroData.guid);
            
            // next LvExp
            LevelCalcInfo levelInfo = hero.getLevelInfoFromExp(hero.nowExp + increase);

            // evolveCountから最大Lvを取得
            Dictionary<int, MasterCharacterEvolveInfo> masterCharaEvolveData = GameManager.getInstance.master.characterEvolveDic;
            // The preview level comes from current experience plus `increase`. `maxLv` is the cap
            // for the hero's evolve count; a count missing from the dictionary throws
            // `KeyNotFoundException`. The gauge set below shows `exp` against `nextLvExp` as
            // passed in, not the previewed gain.
            int maxLv = masterCharaEvolveData[hero.evolveCount].maxLevel;

            // あと[neededExp]で到達するためのexp量 
            int remaining = levelInfo.next_level_exp_need;

            // 経験値gaugeを計算 一定値を超過したら300pixelに固定する
            _expGauge.rectTransform.sizeDelta = new Vector2((hasGauge(exp, nextLvExp) * MAXWIDTH) > MAXWIDTH ? MAXWIDTH : (hasGauge(exp, nextLvExp) * MAXWIDTH), _expGauge.rectTransform.sizeDelta.y);

            // params setting
            CharactorStatus beforeStatus = hero.getCharactorStatusFromLevel(hero.level);
            // The before stats use `hero.level`, while the before label recomputes the level from
            // `nowExp`.
            _beforeAtk.text = beforeStatus.m_attackPower.ToString();
            _beforeForce.text = beforeStatus.m_force.ToString();
            int beforeLv = hero.getLevelFromExp(hero.nowExp);
            _beforeLv.text = "Lv." + beforeLv;

            CharactorStatus afterStatus = hero.getCharactorStatusFromLevel(levelInfo.level);
            // Computed every time but used only when the cap applies.
            CharactorStatus afterMaxStatus = hero.getCharactorStatusFromLevel(maxLv);
            int afterLv = levelInfo.level;

            // 次のlevelが最大Lvを超えていたらremainingを0にして、maxLvで固定する
            if (levelInfo.level >= maxLv)
            {
                // Example: with a cap of 50 and a preview of level 53, the dialog shows Lv.50, the
                // stats at level 50, and a remaining of 0.
                remaining = 0;
                afterStatus = afterMaxStatus;
                afterLv = maxLv;
            }

            _remaining.text = "あと" + remaining;

            _afterAtk.text = afterStatus.m_attackPower.ToString();
            _afterForce.text = afterStatus.m_force.ToString();
            _afterLv.text = "Lv." + afterLv.ToString();

            // Compares against the uncapped preview level, so the up arrows show whenever the gain
            // crosses at least one level, even when the cap then applies.
            bool isLevelUp = hero.level < levelInfo.level;
            _upIcon_atk.SetActive(isLevelUp);
            _upIcon_force.SetActive(isLevelUp);
            _upIcon_lv.SetActive(isLevelUp);
            // "N0" adds group separators and no decimals, e.g. 12500 shows as 12,500 under a
            // culture that groups with commas.
            _needFood.text = sumFood.ToString("N0");

            // initialize selected trainer icons
            foreach (Image trainerIcon in _trainerList)
            {
                // Every slot is hidden first, so slots not used by the current selection stay
                // blank.
                trainerIcon.enabled = false;
            }

            // set icons to selectedTrainerIcons
            int count = 0;
            foreach (var charaData in selectedTrainerDic)
            {
                HeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(charaData.Value.guid);
                // Slots fill in dictionary enumeration order; more selected entries than
                // `_trainerList` slots throws `ArgumentOutOfRangeException` at this index.
                _trainerList[count].enabled = true;
                setIcon( heroInfo, _trainerList[count]);
                count++;
            }

            // NOTE:training button function
            onClickTraining = () =>
            {
                // Create list
                List<long> materialHeroIDs = new List<long>();
                // The closure captures this call's `selectedTrainerDic` and `hero`, so a tap sends
                // the material guids and the base guid from the most recent `initialize`.
                foreach (var charaData in selectedTrainerDic)
                {
                    long guid = charaData.Value.guid;
                    materialHeroIDs.Add(guid);
                }

                // Get baseHero guid
                long baseUserHeroID = hero.guid;

                // The coroutine runs on this component, so it stops if this popup's GameObject is
                // destroyed.
                this.StartCoroutine(startTraining(baseUserHeroID, materialHeroIDs));
            };
        }

        /// <summary>
        /// ドリンク武将調整 
        /// 武将カードをtapし、強化処理を実行する
        /// </summary>
        /// <param name="baseUserHeroID"> ベースキャラクターのguid </param>
        /// <param name="materialHeroIDs"> 調整に必要な餌キャラクターのguid </param>
        private IEnumerator startTraining(long baseUserHeroID, List<long> materialHeroIDs)
        {
            // When a demo helper exists, its requests are cleared and refilled with a synthesis
            // request for `_hero` before the API call; `onSuccess` then shows the result through
            // the same helper.
            DemoInvokeUtility demoInvokeUtil = GameManager.getInstance.demo;

            // NOTE:Demo API invoker
            if (demoInvokeUtil != null)
            {
                demoInvokeUtil.clearRequests();
                demoInvokeUtil.requestHeroSynthesis(_hero.guid);
                demoInvokeUtil.takeSnapshot();
            }

            // API reject 時のコールバック定義
            UnityEngine.Events.UnityAction<APIResult> _finishCallback = (_result) =>
            {
                if ( _result.isError == true )
                {
                    // On error, the buttons stay locked until this dialog's button re-enables them
                    // and closes the training popup.
                    DialogUtility.ShowCommonDialog(
                        "エラー",
                        "強化できませんでした",
                        "閉じる",
                        () => 
                        {
                            changeButtonInteractable(true);
                            OnClose(null);
                        },
                        DialogCommon.Style.Default
                    );
                }
                else
                {
                    GrowHeroStatusRcvMessage message = (GrowHeroStatusRcvMessage)_result.ResultMessage;
                    // A `SuccessRank` of 2 counts as a big success and multiplies the gain by 1.5,
                    // truncated toward zero: 101 becomes 151.
                    bool isSuccessRank        = (message.Result.SuccessRank == 2) ? true : false;
                    _increase                 = isSuccessRank ? (int)(_increase * 1.5f) : _increase;

                    // The success popup reads the updated `_increase` field; the parameter carries
                    // the same value.
                    onSuccess(isSuccessRank, _increase);
                }
            };

            // API call
            yield return APICall.GrowHeroStatus(_finishCallback, baseUserHeroID, materialHeroIDs);
        }

        /// <summary>
        /// ドリンク武将調整 成功時の処理
        /// </summary>
        private void onSuccess(bool isSuccessRank , int increase)
        {
            // Both branches create the result popup as a child of this dialog, pass it `_hero` and
            // the final gain, and choose the big or normal success object. Its close runs
            // `callBack` and then closes this dialog.
            DemoInvokeUtility demoInvokeUtil = GameManager.getInstance.demo;

            // NOTE:Demo API invoker
            if (demoInvokeUtil != null)
            {
                // `invokeDemoes` receives two actions: one hides this dialog's canvas group and
                // passes the big-success flag, the other restores the canvas group and opens the
                // result popup.
                this.StartCoroutine(demoInvokeUtil.invokeDemoes(
                () =>
                { //CallBack1 DemoAPI起動後の結果描画
                    HeroInfo responsedHeroInfo = GameManager.getInstance.user.userHeroInfo.getHero(_hero.guid);

                    changeCanvasGroupState(true);
                    UIHeroTrainingSuccess popupObj = UIHeroTrainingSuccess.create( transform, Vector3.zero, 0, true, false);
                    popupObj.initialize( _hero, _increase,  () =>
                    {
                        changeCanvasGroupState(true);
                        if (callBack != null)
                        {
                            callBack();
                        }

                            // HeroTrainingDialog.ClosePopup
                            OnClose(null);
                        });

                    // Called after `initialize` so that exactly one of the two success objects is
                    // visible.
                    popupObj.setSuccessObj(isSuccessRank);
                },
                () => 
                { //CallBack2 DemoVisualInvokeUtility表示演出前の処理
                    changeCanvasGroupState(false);
                    demoInvokeUtil.setBigSuccessFlg(isSuccessRank);
                }));
            } else
            {
                // normal events
                HeroInfo responsedHeroInfo = GameManager.getInstance.user.userHeroInfo.getHero(_hero.guid);

                UIHeroTrainingSuccess popupObj = UIHeroTrainingSuccess.create(transform, Vector3.zero, 0, true, false);
                popupObj.initialize( _hero, _increase,  () =>
                {
                    if (callBack != null)
                    {
                        callBack();
                    }

                    // HeroTrainingDialog.ClosePopup
                    OnClose(null);
                });

                popupObj.setSuccessObj(isSuccessRank);
            }
        }

        /// <summary>
        /// ボタンの押下状態を変更する
        /// </summary>
        /// <param name="isIntaractable"> interactableを変更したい状態 </param>
        private void changeButtonInteractable(bool isIntaractable)
        {
            // Both buttons always switch together; disabled text turns grey at about half alpha.
            Color32 interactable = new Color32 (255, 247, 205,255);
            Color32 disable      = new Color32 (200, 200, 200 , 128);

            _trainingBtn.interactable = isIntaractable;
            _cancelBtn.interactable = isIntaractable;
            _trainingBtnText.color = isIntaractable ? interactable : disable;
            _cancelBtnText.color = isIntaractable ? interactable : disable;
        }

        /// <summary>
        /// Canvas上にあるCanvasGroupを変更する
        /// </summary>
        /// <param name="isView"> 表示したいか否か </param>
        private void changeCanvasGroupState(bool isView)
        {
            float alpha = 1f;

            // 非表示にしたいならalpha = 0にする
            if (!isView)
            {
                alpha = 0f;
            }

            // この演出もCanvasGroupで非表示にしているので、
            // interactableもfalseにして、押下できないようにしている
            CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
            // Needs a `CanvasGroup` on this GameObject; without one, `GetComponent` gives null and
            // this line throws.
            canvasGroup.alpha = alpha;
            canvasGroup.interactable = isView;

            // mypageのボタンを非表示
            DemoController.changeMypageSceneView(isView);
        }

        /// <summary>
        /// Same deferred-load pattern as the cut-in, but it assigns the material as well as the
        /// sprite and uses the awakened icon set for awakened heroes.
        /// </summary>
        private void setIcon(HeroInfo hero, Image icon)
        {
            UIResourceStorage resource = UIResourceStorage.getInstance();
            UIResourceStorage.ImageResourceCategory resourceCategory = (hero.isAwaken) ?
                                                                        UIResourceStorage.ImageResourceCategory.AwakenCharaIcon :
                                                                        UIResourceStorage.ImageResourceCategory.CharaIcon;

            ImageContainer container = resource.getImageWithLoad(hero.characterID, resourceCategory, () => 
            { 
                if (icon == null)
                {
                    return;
                }
                ImageContainer loadedContainer = resource.getImage(hero.characterID, resourceCategory);
                if( loadedContainer != null)
                {
                    icon.sprite = loadedContainer.sprite;
                    icon.material = loadedContainer.material;
                }
            });

            if(container != null )
            {
                icon.sprite = container.sprite;
                icon.material = container.material;
            }
        }

        /// <summary>
        /// Fraction of `maxAmount` reached, and 0 for a zero or negative amount: 150 of 300 gives
        /// 0.5, which `initialize` scales to 150 px; ratios above 1 are held at 300 there.
        /// </summary>
        public float hasGauge( int amount, int maxAmount)
        {
            return (amount > 0) ? ((float)amount / (float)maxAmount) : 0f;
        }
    }

}
