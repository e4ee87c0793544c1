/*
 * Provides a hero training screen where the player picks other owned heroes as trainers, whose
 * experience is fed into one target hero. `initialize` stores the target and builds the candidates
 * from all other owned heroes. It filters and sorts them by the saved training sort condition,
 * fills the infinite scroll and shows the hero's current stats. Tapping icons toggles entries in
 * `_selectedTrainerTable`, and `updateInfo` then recalculates total experience, food cost,
 * projected level and stats, the gauge and the training button. The training button opens a dialog
 * with these values, and its completion callback clears the selection and rebuilds everything. The
 * sort popup and the order toggle both sort the list again and rebuild the scroll.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.UI;
using Lambda.Net;
using UnityEngine.Events;
using System;

namespace Lambda
{
    public class UIHeroTraining : BGManagedPopup
    {
        [Header("Set Obj")]
        [SerializeField] private UIHeroInfomationsViewer _infomationsViewer = null;
        [SerializeField] private Image _charaCutIn = null;
        [SerializeField] private Image _expGauge = null;
        [SerializeField] private TextMeshProUGUI _nowExp = null;
        [SerializeField] private TextMeshProUGUI _needExp = null;
        [SerializeField] private TextMeshProUGUI _exp_remaining = null;
        [SerializeField] private TextMeshProUGUI _beforeAtk = null;
        [SerializeField] private TextMeshProUGUI _beforeForce = null;
        [SerializeField] private TextMeshProUGUI _beforeLv = null;
        [SerializeField] private TextMeshProUGUI _afterAtk = null;
        [SerializeField] private TextMeshProUGUI _afterForce = null;
        [SerializeField] private TextMeshProUGUI _afterLv = null;
        [SerializeField] private GameObject _upIcon_atk = null;
        [SerializeField] private GameObject _upIcon_force = null;
        [SerializeField] private GameObject _upIcon_Lv = null;
        [SerializeField] private TextMeshProUGUI _sortText = null;
        [SerializeField] private Toggle _orderToggle = null;
        [SerializeField] private GameObject _descTextObj = null;

        // ソートボタン
        [SerializeField]
        private CustomButton _sortBtn;

        [SerializeField]
        private CustomButton _trainingBtn;

        [SerializeField] private TextMeshProUGUI _trainingBtnText;
        [SerializeField] private TextMeshProUGUI _needFood;

        [SerializeField] private InfiniteScroll _infiniteScroll = null;
        [SerializeField] private ItemControllerLimited _itemControllerLimited = null;
        [SerializeField] private ScrollRect _scrollRect = null;
        private UserEquipCharacterInfo _heroInfo = null;

        /// <summary>
        /// Number of icons per scroll row; `initScroll` also uses it to work out the row count.
        /// </summary>
        private const int ROWCOUNT = 4; //アイテムを並べる横の行数

        /// <summary>
        /// `onClickIcon` refuses to add a trainer once this many are selected.
        /// </summary>
        private const int MAXTRAINER = 10;
        /// <summary>
        /// Full gauge width: `sizeDelta.x` is the fill ratio times this value, clamped so it never
        /// exceeds it.
        /// </summary>
        private const int MAXWIDTH = 300;

        public const string Prefab_Path_HeroTraining = "Prefabs/UI/Hero/HeroTraining";
        private Action callBack;
        /// <summary>
        /// Candidate trainers, holding every owned hero except the target; `dataSet` rebuilds them
        /// as records carrying only guid and character ID.
        /// </summary>
        private List<UserEquipCharacterInfo> _userEquipHeroList = new List<UserEquipCharacterInfo>();
        /// <summary>
        /// The same entries as `_refineList`, typed as `DataInfoBase` for the infinite scroll.
        /// </summary>
        private List<DataInfoBase> _equipHeroBaseList = new List<DataInfoBase>();
        /// <summary>
        /// Filtered and sorted view of `_userEquipHeroList` that the scroll shows.
        /// </summary>
        private List<UserEquipCharacterInfo> _refineList = new List<UserEquipCharacterInfo>();
        /// <summary>
        /// Selected trainers keyed by guid, so one hero can never be counted twice.
        /// </summary>
        private Dictionary<long, UserEquipCharacterInfo> _selectedTrainerTable = new Dictionary<long, UserEquipCharacterInfo>();
        /// <summary>
        /// Fixed experience values looked up by character ID; `getExp` checks this table before the
        /// rarity table.
        /// </summary>
        private Dictionary<string, int> _dicGrandfatherExpInfo;
        private Dictionary<int, int> _dicTrainerExpInfo;

        /// <summary>
        /// Total experience from all selected trainers; the food cost below is half of it.
        /// </summary>
        private int _sumExp;
        private int _sumfood;
        /// <summary>
        /// Progress within the projected level, and that level's span; both are set to 0 at the
        /// level cap.
        /// </summary>
        private int _exp;
        private int _nextLvExp;
        private int _amount;

        //初期化
        private void Awake()
        {
            // `setExpDic` fills the tables that `getExp` reads, and it runs here before any icon
            // can be tapped.
            setBackButton();
            setExpDic();
            _trainingBtn.onClick.AddListener(() => { onClickTraining(); });
            _sortBtn.onClick.AddListener(() =>
            {
                showSortPopup();
            });

            _orderToggle.onValueChanged.AddListener((isAsc) =>
            {
                onClickSortOrderToggle(isAsc);
            });
        }

        //インスタンス生成
        public static UIHeroTraining create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            UIHeroTraining result = CreatePopup<UIHeroTraining>(Prefab_Path_HeroTraining, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
            result.isAutoDestroy = true;
            result.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            UIPageTitleUtility.setPage("武将強化", "訓練者を消費して武将を強化");
            return result;
        }

        //戻るボタンの設定
        private void setBackButton()
        {
            var backButton = GameManager.getInstance.UI.uiBackButton;
            if (backButton != null)
            {
                // The handler can outlive the popup; Unity's overloaded `==` makes `this == null`
                // true after destruction, so the handler returns `NextCall` instead of touching
                // the destroyed object.
                backButton.setBackButtonFunction(() =>
                {
                    if (this == null)
                    {
                        return UIBackButton.FunctionState.NextCall;
                    }
                    else
                    {
                        // Closes the popup, restores the hero list page title and notifies the
                        // caller.
                        OnClose(gameObject);
                        UIPageTitleUtility.setPage("武将一覧", "所持している武将を確認");
                        if (this.callBack != null) { callBack(); }
                        return UIBackButton.FunctionState.Success;
                    }
                });
            }
        }

        //訓練開始
        private void onClickTraining()
        {
            // Dialogs are parented to the canvas named "UIFrontCanvas"; if none exists, the error
            // dialog is shown instead.
            var FrontCanvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

            if (FrontCanvas != null)
            {
                var dialog = UIHeroTrainingDialog.create(FrontCanvas.transform, Vector3.zero);

                // The dialog receives the projected values and the selection dictionary itself (a
                // reference, not a copy), so the clearing done in the callback also empties what
                // the dialog was given.
                dialog.initialize(this._heroInfo, this._exp, this._nextLvExp, this._sumExp, this._sumfood, this._selectedTrainerTable, () =>
                {
                    if (callBack != null) { callBack(); }
                    // Totals and selection are reset first, then `initInfo` reads the hero's
                    // current state and `dataSet` rebuilds the candidates from the current hero
                    // list.
                    _sumExp = 0;
                    _sumfood = 0;
                    _selectedTrainerTable.Clear();
                    initInfo();
                    dataSet();
                    //ソートを再度かける
                    var cond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.training);
                    // The rebuilt list has to be filtered and sorted again before the scroll is
                    // refilled.
                    _refineList = UISortUtility.refineHero(_userEquipHeroList.Clone(), cond);
                    _refineList = UISortUtility.sortHero(_refineList, cond.sortType, cond.isAsc);
                    _sortText.text = UISortUtility.sortTypeDic[cond.sortType];
                    // Removes the existing rows so that `initScroll` starts from an empty view.
                    _infiniteScroll.OnDestroyColumn();
                    initScroll();
                });
            }
            else
            {
                //UIFrontCanvasがなかったときけ
                DialogUtility.ShowErrorDialogBackTitle();
            }
        }

        //ソートポップアップ
        private void showSortPopup()
        {
            var FrontCanvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

            if (FrontCanvas != null)
            {
                var dialog = UISortPopUp.create(FrontCanvas.transform, Vector3.zero);

                dialog.initialize("武将ソート", UserSortInfo.SORT_SCENE.training, () =>
                {
                    // Applying the popup's choice goes through `onClickDecide`, which also clears
                    // any selection.
                    onClickDecide();
                }, null, null);
            }
            else
            {
                DialogUtility.ShowErrorDialogBackTitle();
            }
        }

        //オーダートグル切り替え時
        private void onClickSortOrderToggle(bool isAsc)
        {
            // Ascending hides the toggle graphic and the descending label, and descending shows
            // them; `initSortUI` uses the same mapping.
            if (isAsc)
            {
                _orderToggle.targetGraphic.enabled = false;
                _descTextObj.SetActive(false);
            }
            else
            {
                _orderToggle.targetGraphic.enabled = true;
                _descTextObj.SetActive(true);
            }
            var cond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.training);
            // Only the order changes, so the list is sorted again without being filtered again.
            cond.isAsc = isAsc;
            _refineList = UISortUtility.sortHero(_refineList, cond.sortType, cond.isAsc);
            _sortText.text = UISortUtility.sortTypeDic[cond.sortType];
            _infiniteScroll.OnDestroyColumn();
            initScroll();
        }

        //訓練者経験値辞書
        private void setExpDic()
        {
            // A trainer whose character ID matches a key gets that value regardless of rarity,
            // level or job.
            _dicGrandfatherExpInfo = new Dictionary<string, int>()
                {
                    { "100999910", 1500 },
                    { "200999910", 3000 },
                    { "300999910", 9000 },
                    { "400999910", 18000 },
                    { "500999910", 50000 },
                };

            // Keyed by rarity; a rarity outside 1 to 5 has no entry, so the lookup in `getExp`
            // would throw `KeyNotFoundException`.
            _dicTrainerExpInfo = new Dictionary<int, int>()
                {
                    { 1, 500 },     //★１　500
                    { 2, 1000 },     //★２　1000
                    { 3, 3000 },     //★３　3000
                    { 4, 6000 },     //★４　6000
                    { 5, 16500 },     //★５　16500
                };
        }

        //入れたら情報更新
        private void updateInfo()
        {
            var hero = GameManager.getInstance.user.userHeroInfo.getHero(_heroInfo.guid);
            _sumExp = 0;
            // Sums `getExp` over a snapshot of the selection, fetching each trainer's full record
            // by guid.
            foreach (var info in _selectedTrainerTable.ToList())
            {
                _sumExp += getExp(GameManager.getInstance.user.userHeroInfo.getHero(info.Key));
            }
            // Integer division rounds down, e.g. 3001 experience costs 1500 food.
            _sumfood = _sumExp / 2;
            _needFood.text = _sumfood.ToString("N0");
            //諸々の計算(経験値レベルアップ計算)
            LevelCalcInfo calcInfo = hero.getLevelInfoFromExp(hero.nowExp + _sumExp);
            var status = hero.getCharactorStatusFromLevel(calcInfo.level);
            //レベル計算経験値
            var characterLV = GameManager.getInstance.master.characterEvolveDic;

            int maxLv = characterLV[hero.evolveCount].maxLevel;
            var MAXstatus = hero.getCharactorStatusFromLevel(maxLv);
            _nextLvExp = calcInfo.in_level_exp_max;
            _exp = calcInfo.in_level_exp;
            int afterLv = calcInfo.level;
            int afterstatus = calcInfo.next_level_exp_need;

            //maxレベルになるか
            if (calcInfo.level >= maxLv)
            {
                status = MAXstatus;
                _nextLvExp = 0;
                _exp = 0;
                afterLv = maxLv;
                afterstatus = 0;
            }
            //経験値を入れていないか
            if (_sumExp == 0)
            {
                _afterAtk.text = string.Empty;
                _afterForce.text = string.Empty;
                _afterLv.text = string.Empty;
            }
            else
            {
                _afterAtk.text = status.m_attackPower.ToString();
                _afterForce.text = status.m_force.ToString();
                _afterLv.text = "Lv." + afterLv;
            }
            _exp_remaining.text = "あと" + afterstatus;



            // ゲージの設定
            _expGauge.rectTransform.sizeDelta = new Vector2(hasGauge(_exp, _nextLvExp) * MAXWIDTH > MAXWIDTH ? MAXWIDTH : hasGauge(_exp, _nextLvExp) * MAXWIDTH, _expGauge.rectTransform.sizeDelta.y);

            //レベル上がり表記の切り替え
            var isFlag = (hero.level < calcInfo.level) ? true : false;

            _upIcon_atk.SetActive(isFlag);
            _upIcon_force.SetActive(isFlag);
            _upIcon_Lv.SetActive(isFlag);

            // Training is allowed only with at least one trainer, a food cost within the player's
            // provisions, and the hero currently below its cap.
            changeBtnState(_trainingBtn, _trainingBtnText, _selectedTrainerTable.Count > 0 && _sumfood <= GameManager.getInstance.user.userBaseInfo.provisions && hero.level < (characterLV[hero.evolveCount].maxLevel));
        }

        //初期化
        private void initInfo()
        {
            var resource = UIResourceStorage.getInstance();
            var hero = GameManager.getInstance.user.userHeroInfo.getHero(_heroInfo.guid);
            // Stats at the current level fill the "before" column.
            var _beforeStatus = hero.getCharactorStatusFromLevel(hero.level);

            _infomationsViewer.setCharacterInfo(_heroInfo.guid);
            var category = (hero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn : UIResourceStorage.ImageResourceCategory.CharaCutIn);
            var imageCutIn = resource.getImageWithLoad(hero.characterID, category, () =>
            {
                if (_charaCutIn == null) return;
                var image = resource.getImage(hero.characterID, category);
                if (image != null)
                {
                    _charaCutIn.sprite = image.sprite;
                }
            });
            if (imageCutIn != null)
            {
                _charaCutIn.sprite = imageCutIn.sprite;
            }
            _beforeLv.text = "Lv." + hero.level.ToString();
            _beforeAtk.text = _beforeStatus.m_attackPower.ToString();
            _beforeForce.text = _beforeStatus.m_force.ToString();
            // Level info from the current experience alone, since no trainers are counted here.
            LevelCalcInfo calcInfo = hero.getLevelInfoFromExp(hero.nowExp);
            //レベル計算経験値
            var characterLV = GameManager.getInstance.master.characterEvolveDic;
            //limit解放後のステータス
            int maxLv = characterLV[hero.evolveCount].maxLevel;
            var MAXstatus = hero.getCharactorStatusFromLevel(maxLv);
            var nextLvExp = calcInfo.in_level_exp_max;
            var exp = calcInfo.in_level_exp;
            var afterstatus = calcInfo.next_level_exp_need;

            //maxレベルになるか
            if (calcInfo.level == maxLv)
            {
                _beforeStatus = MAXstatus;
                exp = 0;
                nextLvExp = 0;
                afterstatus = 0;
            }
            _exp_remaining.text = "あと" + afterstatus;
            // ゲージの設定
            _expGauge.rectTransform.sizeDelta = new Vector2(hasGauge(exp, nextLvExp) * MAXWIDTH > MAXWIDTH ? MAXWIDTH : hasGauge(exp, nextLvExp) * MAXWIDTH, _expGauge.rectTransform.sizeDelta.y);
            // Clears every projection field and disables training, because nothing is selected at
            // this point.
            _needFood.text = string.Empty;
            _afterAtk.text = string.Empty;
            _afterForce.text = string.Empty;
            _afterLv.text = string.Empty;
            //アイコンを消す
            _upIcon_atk.SetActive(false);
            _upIcon_force.SetActive(false);
            _upIcon_Lv.SetActive(false);

            changeBtnState(_trainingBtn, _trainingBtnText, false);
        }

        // 割合を取得
        public float hasGauge(int amount, int maxAmount)
        {
            // Returns 0 when `amount` is 0 or less, otherwise the ratio, e.g. 150 of 600 gives
            // 0.25; the result can exceed 1, and callers clamp the width.
            return (amount > 0) ? (float)amount / (float)maxAmount : 0;
        }
        private void initSortUI(UserSortInfo.SortCondition sortCond)
        {
            // If this changes `isOn`, the Toggle raises the listener added in `Awake`, which sorts
            // `_refineList` again and rebuilds the scroll.
            _orderToggle.isOn = sortCond.isAsc;
            _orderToggle.targetGraphic.enabled = sortCond.isAsc ? false : true;
            _descTextObj.SetActive(sortCond.isAsc ? false : true);
            _sortText.text = UISortUtility.sortTypeDic[sortCond.sortType];
        }

        //初期化設定
        public void initialize(UserEquipCharacterInfo heroInfo, Action callBack = null)
        {
            this.callBack = callBack;
            _heroInfo = heroInfo;

            // `dataSet` needs `_heroInfo` to exclude the target, sorting must come before
            // `initScroll`, and `initInfo` shows the starting stats last.
            dataSet();
            var cond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.training);
            _refineList = UISortUtility.refineHero(_userEquipHeroList.Clone(), cond);
            _refineList = UISortUtility.sortHero(_refineList, cond.sortType, cond.isAsc);
            initSortUI(cond);
            initScroll();
            initInfo();
        }

        //方を作る
        private void dataSet()
        {
            var equipHeros = GameManager.getInstance.user.userHeroInfo.heros;
            _userEquipHeroList.Clear();
            foreach (var hero in equipHeros)
            {
                UserEquipCharacterInfo newData = new UserEquipCharacterInfo();
                newData.guid = hero.guid;
                newData.characterId = hero.characterID;
                // The target hero is left out so it cannot be picked as its own trainer.
                if (newData.guid != _heroInfo.guid)
                {
                    _userEquipHeroList.Add(newData);
                }
            }
        }

        // 決定ボタン
        private void onClickDecide()
        {
            var cond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.training);
            // Changing the sort discards the selection and resets the stats view before the list
            // is rebuilt.
            _selectedTrainerTable.Clear();
            initInfo();
            //ソート実行する
            _refineList = UISortUtility.refineHero(_userEquipHeroList.Clone(), cond);
            _refineList = UISortUtility.sortHero(_refineList, cond.sortType, cond.isAsc);
            _sortText.text = UISortUtility.sortTypeDic[cond.sortType];
            //リストの情報を更新する(スクロールビューを空にして中身をつめなおす)
            _infiniteScroll.OnDestroyColumn();
            initScroll();
        }

        //スクロールビュー初期化
        private void initScroll()
        {
            _equipHeroBaseList.Clear();

            //汎用アイテムリスト
            foreach (DataInfoBase data in _refineList)
            {
                _equipHeroBaseList.Add(data);
            }

            // Rows round up, e.g. 9 heroes give 2 full rows plus 1 remainder, so 3 rows; 0 heroes
            // still gives 1 row.
            int count = _refineList.Count / ROWCOUNT;
            //余りが出た場合１行増やす
            if (_refineList.Count % ROWCOUNT > 0)
            {
                count++;
            }

            // 最低でも1行並ぶように
            if (count == 0)
            {
                count = 1;
            }

            _itemControllerLimited.setMax(count);

            string uiPrefabPath = "Prefabs/UI/Hero/UIHeroIcon";
            // The prefab is loaded on each rebuild, and its `UIBaseInfo` component is the template
            // passed to the scroll.
            GameObject uiPrefab = (GameObject)LoadManager.load(uiPrefabPath);

            _infiniteScroll.initialize(uiPrefab.GetComponent<UIBaseInfo>(), _equipHeroBaseList, ROWCOUNT, setHeroIconInit);

            // A vertical normalized position of 1 scrolls back to the top.
            _scrollRect.verticalNormalizedPosition = 1;
        }

        //スクロールビュー内のアイテムを設定
        private void setHeroIconInit(UIBaseInfo icon)
        {
            // The cast relies on the loaded prefab's component being a `UIHeroIcon`.
            UIHeroIcon info = (UIHeroIcon)icon;

            //キャラクターアイコンをおした時に
            info.setOnClick(onClickIcon);

            //キャラクター情報設定
            info.setInitIconAction(setHeroIconInfo);

            //選択したキャラクターをチェック      
            info.setStateChangeAction(onUpdate);
        }

        //トレーナーリスト作る
        private void setSelectedCharaInfo()
        {
            // Asks the scroll to refresh its columns after the selection changes.
            _infiniteScroll.UpdateColumn();
        }

        //経験値取得
        private int getExp(HeroInfo trainer)
        {
            // The target's job is compared with the trainer's for the bonus below.
            var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(this._heroInfo.guid);

            //保持じーさんの場合
            if (_dicGrandfatherExpInfo.ContainsKey(trainer.characterID))
            {
                return _dicGrandfatherExpInfo[trainer.characterID];
            }

            // Base value by rarity; above level 1, a fifth of `need_exp_for_level` is added. For
            // example, rarity 2 with 2000 gives 1000 + 400 = 1400, and a matching job then gives
            // 1400 * 120 / 100 = 1680.
            int trainerNum = _dicTrainerExpInfo[trainer.rarity];
            if (trainer.level > 1)
            {
                LevelCalcInfo trainerExp = trainer.getLevelInfoFromExp(trainer.nowExp);
                trainerNum = trainerNum + (trainerExp.need_exp_for_level / 5);
            }

            //選択したキャラのジョブが同じなら
            if (heroInfo.jobType == trainer.jobType)
            {
                trainerNum = trainerNum * 120 / 100;
            }

            return trainerNum;
        }

        //アイコンを押したら
        private void onClickIcon(UIBaseInfo icon)
        {
            UIHeroIcon data = (UIHeroIcon)icon;
            UserEquipCharacterInfo trainerData = (UserEquipCharacterInfo)data.heroInfoDara;
            var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(trainerData.guid);
            //まだ選んでなかったら即追加
            if (!_selectedTrainerTable.ContainsKey(trainerData.guid) && _selectedTrainerTable.Count < MAXTRAINER)
            {
                var hero = GameManager.getInstance.user.userHeroInfo.getHero(_heroInfo.guid);
                // The projection uses the total from before this trainer is added.
                var calcInfo = hero.getLevelInfoFromExp(hero.nowExp + _sumExp);
                var characterLV = GameManager.getInstance.master.characterEvolveDic[hero.evolveCount];
                if (calcInfo.level < characterLV.maxLevel)
                {
                    _selectedTrainerTable.Add(trainerData.guid, trainerData);
                    setSelectedCharaInfo();
                }
            }
            //すでに選んでいたら(設定していたら)除外する
            else if (_selectedTrainerTable.ContainsKey(trainerData.guid))
            {
                _selectedTrainerTable.Remove(trainerData.guid);
                setSelectedCharaInfo();
            }
            // Runs on every tap, even when the tap neither adds nor removes a trainer.
            updateInfo();
        }

        //キャラ情報を執着
        private void setHeroIconInfo(UIBaseInfo icon, DataInfoBase data)
        {
            UIHeroIcon iconData = (UIHeroIcon)icon;
            UserEquipCharacterInfo trainerData = (UserEquipCharacterInfo)data;
            iconData.iconSetting(trainerData.guid, true);
            iconData.jobTypeSetting();
            iconData.setCostCount(trainerData.guid);
            iconData.setLevel(trainerData.guid);
            iconData.setLockStates();
            iconData.setmaskObj(true);
            _infiniteScroll.UpdateColumn();
        }

        //変更情報し続ける
        private void onUpdate(UIBaseInfo icon)
        {
            UIHeroIcon data = (UIHeroIcon)icon;
            var heroInfo = (UserEquipCharacterInfo)data.heroInfoDara;
            // 選択されているかどうか
            data.setSelectedObj(_selectedTrainerTable.Values.FirstOrDefault(n => n.guid == heroInfo.guid));
        }

        //強化ボタンのインタラクティブ切り替え
        private void changeBtnState(CustomButton btn, TextMeshProUGUI btnText, bool flg)
        {
            btn.interactable = flg;
            // The enabled label is warm and partly transparent, and the disabled label uses the
            // same grey as the sale dialog.
            btnText.color = flg ? new Color32(255, 247, 205, 205) : new Color32(200, 200, 200, 128);
        }
    }
}
