/*
 * Fills the reinforcement confirmation view and tracks which helper the player picks. Start caches
 * the my-page main object and builds the helper scroll, and OnEnable rebuilds the scroll whenever
 * the object is re-enabled after Start has run. initialize is called from outside with the three
 * equipped unit sets; it writes each set's icons, levels and totals, resets to the first tab and
 * wires the buttons once. Clicking a banner stores the helper in _selectedReinforcementData,
 * enables the battle button and shows the helper's leader; banners compare their id against that
 * field to draw their selected mark. Going back hides the view and passes the selection to the
 * callback from setAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{ 
    /// <summary>
    /// <para>UIStoryReinforcement(加勢のビュー)にコレクションを割り当てVewを初期化する</para>
    /// </summary>
    public class UIStoryReinforcementController : MonoBehaviour
    {
        /// <summary>
        /// Values are 0, 1 and 2 by default; changeCharaUnit maps its int argument onto these.
        /// </summary>
        private enum unitSet
        {
            Set1,
            Set2,
            Set3
        }

        /// <summary>
        /// 加勢のViewで使うもの
        /// </summary>
        [Header("Set Obj")]
        [SerializeField]
        private UIStoryReinforcement _reinforcementView;

        /// <summary>
        /// UIDataInfoの加勢ユニットリスト
        /// </summary>
        [Space(3), Header("Set Data")]
        [SerializeField]
        private List<UIDataInfo.ReinforcementDataInfo> _reinforcementDataList;

        /// <summary>
        /// 選択されたReinforcementデータ
        /// </summary>
        private UserReinforcementInfo _selectedReinforcementData;
        /// <summary>
        /// Which set's tab is shown; initialize resets it to Set1.
        /// </summary>
        private unitSet _nowSelectedUnit;

        /// <summary>
        /// ストーリートップからもらうアクション
        /// </summary>
        Action<UserReinforcementInfo> setReinforcementChara;
        /// <summary>
        /// Entries handed to the infinite scroll; cleared and refilled on each rebuild so
        /// re-enabling does not duplicate banners.
        /// </summary>
        private List<DataInfoBase> _reinforcementDataBaseList = new List<DataInfoBase>();

        /// <summary>
        /// Fetched in Start; goBattle depends on it, so Start must have run before the battle
        /// button is pressed.
        /// </summary>
        private MyPageMapMain _main;

        /// <summary>
        /// <para>再表示などによるStart関数が呼ばれるべき状況になっているかどうかのフラグ。</para>
        /// <para>初期化直後にtrueにし、Startが実行された時falseにする。</para>
        /// </summary>
        bool _isFirstRequested = true;

        /// <summary>
        /// These guards keep repeated initialize calls from stacking duplicate listeners on the
        /// same buttons.
        /// </summary>
        private bool _isEditBattleListenerAdded = false;
        private bool _isBackListenerAdded = false;

        void Start()
        {
            _main = GameManager.getInstance.UI.uiMyPageFooter.main;

            // StartCoroutine runs startMain up to its first yield at once, so the scroll is built
            // during Start itself.
            StartCoroutine(startMain());

            _isFirstRequested = false;
        }

        private System.Collections.IEnumerator startMain()
        {
            initializeScroll();

            yield return null;
        }

        void Update()
        {
        }

        /// <summary>
        /// 再表示などによるStart関数が呼ばれるべき状況になっているかのチェック
        /// </summary>
        void OnEnable()
        {
            // On the first enable Unity runs OnEnable before Start, while this flag is still true,
            // so the scroll is built once by Start. Later re-enables rebuild it here from the
            // current user list.
            if (!_isFirstRequested)
            {
                StartCoroutine(startMain());
            }
        }

        public void setAction(Action<UserReinforcementInfo> call)
        {
            setReinforcementChara = call;
        }

        /// <summary>
        /// Viewの初期化処理
        /// </summary>
        public void initialize(List<UserEquipCharacterInfo> userEquipUnitSet1, List<UserEquipCharacterInfo> userEquipUnitSet2, List<UserEquipCharacterInfo> userEquipUnitSet3)
        {
            // Every initialize call opens on the first set; changeCharaUnit below applies this
            // choice to the tabs.
            _nowSelectedUnit = unitSet.Set1;

            // Each call writes one set into its own arrays and total texts; the three sets are
            // filled independently.
            setCharaUnit(userEquipUnitSet1, _reinforcementView.charaUnit1Images, _reinforcementView.charaUnit1Types, _reinforcementView.charaUnit1LevelTexts, 
                         _reinforcementView.totalCharaAttackText1, _reinforcementView.totalCharaDefenceText1, _reinforcementView.totalCharaHpText1, _reinforcementView.charaUnitObj1);

            setCharaUnit(userEquipUnitSet2, _reinforcementView.charaUnit2Images, _reinforcementView.charaUnit2Types, _reinforcementView.charaUnit2LevelTexts,
                         _reinforcementView.totalCharaAttackText2, _reinforcementView.totalCharaDefenceText2, _reinforcementView.totalCharaHpText2, _reinforcementView.charaUnitObj2);

            setCharaUnit(userEquipUnitSet3, _reinforcementView.charaUnit3Images, _reinforcementView.charaUnit3Types, _reinforcementView.charaUnit3LevelTexts,
                         _reinforcementView.totalCharaAttackText3, _reinforcementView.totalCharaDefenceText3, _reinforcementView.totalCharaHpText3, _reinforcementView.charaUnitObj3);

            // When a helper is already selected from an earlier visit, this block is skipped, and
            // the leader display and battle button keep their current state.
            if (_selectedReinforcementData == null)
            {
                _reinforcementView.reinforcementCharaIcon.enabled = false;
                _reinforcementView.reinforcementCharaTypeIcon.enabled = false;
                _reinforcementView.reinforcementCharaLevelText.text = string.Empty;

                _reinforcementView.friendIcon.SetActive(false);

                if (!_isEditBattleListenerAdded)
                {
                    _reinforcementView.unitEditBtn.onClick.AddListener(() => onClickUnitEditBtn());
                    _reinforcementView.goBattleBtn.onClick.AddListener(() => goBattle());
                    _isEditBattleListenerAdded = true;
                }
                // Battle stays locked until a banner click sets a selection.
                _reinforcementView.goBattleBtn.interactable = false;
            }

            // Shows the Set1 tab and hides the other two.
            changeCharaUnit((int)_nowSelectedUnit);

            // Added on the first initialize call only.
            if (!_isBackListenerAdded)
            {
                _reinforcementView.backBtn.onClick.AddListener(() => onClickBack());
                _isBackListenerAdded = true;
            }
        }

        private void goBattle()
        {
            _main.changeUI(UIControlBase.TYPE.BATTLE);
        }

        private void onClickUnitEditBtn() 
        {
        }

        /// <summary>
        /// 加勢ユニットのスクロールを初期化
        /// </summary>
        void initializeScroll()
        {
            // Read anew on every rebuild, so changes to the user's list appear the next time the
            // view is enabled.
            List<UserReinforcementInfo> userReinforcementInfolist = GameManager.getInstance.user.userReinforcementInfoList;

            _reinforcementDataBaseList.Clear();
            for (int i = 0; i < userReinforcementInfolist.Count; i++)
            {
                _reinforcementDataBaseList.Add(userReinforcementInfolist[i]);
            }

            // The maximum comes from the user's helper list fed to the scroll.
            _reinforcementView.itemControllerLimited.setMax(_reinforcementDataBaseList.Count);

            string bundlePath = "Prefabs/UI/Story/UIReinforcementBunner";
            // The cast throws if the loaded asset is not a GameObject.
            GameObject bunner = (GameObject)LoadManager.load(bundlePath);

            // setReinforcementBunner is passed so that each banner the scroll creates gets its
            // callbacks wired.
            _reinforcementView.infiniteScroll.initialize(bunner.GetComponent<UIBaseInfo>(), _reinforcementDataBaseList, 1, setReinforcementBunner);
        }

        /// <summary>
        /// 無限スクロールのアクションコール
        /// </summary>
        /// <param name="icon"></param>
        void setReinforcementBunner(UIBaseInfo icon)
        {
            UIReinforcementBunner bunner = (UIReinforcementBunner)icon;

            // Clicks select the helper, state changes refresh the selected mark, and the init
            // action fills the banner from its data entry.
            icon.setOnClick(onClickReinforcementBunner);
            icon.setStateChangeAction(onUpdateBunner);
            icon.setInitIconAction(itemBunnerSet);

            //IconのInformatioボタンの処理
            bunner.informationBtn.onClick.AddListener(() => 
            {
            });

        }

        void itemBunnerSet(UIBaseInfo icon, DataInfoBase data)
        {
            UIReinforcementBunner bunner = (UIReinforcementBunner)icon;

            // The entry is kept on the banner so the click and update handlers can read it back;
            // each entry is a UserReinforcementInfo because initializeScroll adds nothing else.
            bunner.reinforcementData = data;
            UserReinforcementInfo reinforcementData = (UserReinforcementInfo)bunner.reinforcementData;

            bunner.reinforcementNameText.text = reinforcementData.reinforcementName;
            // Shows the rank prefix followed by the level, e.g. level 3 gives "段位3".
            bunner.reinforcementLevelText.text = "段位" + reinforcementData.level.ToString();

            bunner.friendIcon.SetActive(reinforcementData.friendFlg);

            // Marked only when its reinforcementId equals the selected helper's; with no selection
            // every filled banner is unmarked.
            if (_selectedReinforcementData != null) 
            {
                bunner.selectedIcon.SetActive(_selectedReinforcementData.reinforcementId == reinforcementData.reinforcementId);
            }   
            else
            {
                bunner.selectedIcon.SetActive(false);
            }

            for (int i = 0; i < reinforcementData.equipCharactorInfoList.Count; i++)
            {
                if (i == 0) //大将を特別対応 
                {
                    // Only the first character, the leader, also fills the name and skill lines.
                    bunner.reinforcementGeneralCharaName.text = "大将:" + reinforcementData.equipCharactorInfoList[i].characterName;
                    bunner.reinforcementGeneralCharaMystery.text = "奥義:" + reinforcementData.equipCharactorInfoList[i].skill;
                }
                // Sprites come from the banner's own lookup arrays. The banner's image, type and
                // level arrays need at least as many elements as the helper has characters.
                bunner.reinforcementUnitCharaImages[i].sprite = bunner.charaIconIndex[Util.TryParseToInt(reinforcementData.equipCharactorInfoList[i].characterId, 0)];
                bunner.reinforcementUnitCharaTypeImages[i].sprite = bunner.charaTypeIndex[reinforcementData.equipCharactorInfoList[i].characterType];
                bunner.reinforcementUnitCharaLevelTexts[i].text = "LV" + reinforcementData.equipCharactorInfoList[i].level.ToString();
            }

            // Activates positions below the character count and deactivates the rest.
            for (int index = bunner.reinforcementUnitObjs.Length - 1; index >= 0; index--) 
            {
                bunner.reinforcementUnitObjs[index].SetActive(index < reinforcementData.equipCharactorInfoList.Count);
            }
        }

        /// <summary>
        /// Handles a banner click: records the helper, unlocks battle and shows the helper's leader
        /// in the selection area.
        /// </summary>
        void onClickReinforcementBunner(UIBaseInfo icon)
        {
            UIReinforcementBunner bunner = (UIReinforcementBunner)icon;
            UserReinforcementInfo reinforcementData = (UserReinforcementInfo)bunner.reinforcementData;

            //加勢を選択したらこの画像たちにスプライトを配置したい
            _reinforcementView.reinforcementCharaIcon.enabled = true;
            _reinforcementView.reinforcementCharaTypeIcon.enabled = true;

            //選択したボンバーに合わせてボンバー選択表示を調整
            for (int i = 0; i < _reinforcementDataList.Count; i++)
            {
                _reinforcementDataList[i].selectedFlg = false;
            }
            reinforcementData.selectedFlg = true;

            // This field is what the banners compare against for their mark and what onClickBack
            // hands to the callback.
            _selectedReinforcementData = reinforcementData;
            _reinforcementView.goBattleBtn.interactable = true;

            // Uses element 0, the leader, so the clicked helper must have at least one character;
            // an empty list throws ArgumentOutOfRangeException.
            _reinforcementView.reinforcementCharaIcon.sprite = _reinforcementView.charaIconIndex[Util.TryParseToInt(_selectedReinforcementData.equipCharactorInfoList[0].characterId, 0)];
            _reinforcementView.reinforcementCharaTypeIcon.sprite = _reinforcementView.charaTypeIconIndex[_selectedReinforcementData.equipCharactorInfoList[0].characterType];
            _reinforcementView.reinforcementCharaLevelText.text = "LV" + _selectedReinforcementData.equipCharactorInfoList[0].level.ToString();

            _reinforcementView.friendIcon.SetActive(_selectedReinforcementData.friendFlg);

            // Lets the scroll redraw its banners; their marks are set by comparing reinforcementId
            // with the new selection.
            _reinforcementView.infiniteScroll.UpdateColumn();
        }

        void onUpdateBunner(UIBaseInfo icon)
        {
            UIReinforcementBunner bunner = (UIReinforcementBunner)icon;
            UserReinforcementInfo reinforcementData = (UserReinforcementInfo)bunner.reinforcementData;

            // With no selection the mark is left unchanged.
            if (_selectedReinforcementData != null)
            {
                bunner.selectedIcon.SetActive(_selectedReinforcementData.reinforcementId == reinforcementData.reinforcementId);
            }
        }

        /// <summary>
        /// Writes one unit set into the given widgets and shows its summed attack, defence and HP.
        /// </summary>
        void setCharaUnit(List<UserEquipCharacterInfo> charaUnitSet, Image[] charaImages, Image[] charaTypes, TextMeshProUGUI[] charaLevelTexts, 
                          TextMeshProUGUI totalAttackText, TextMeshProUGUI totalDefenceText, TextMeshProUGUI totalHpText, GameObject[] charaUnitObj)
        {
            int totalAttack = 0;
            int totalDefence = 0;
            int totalHp = 0;

            // The icon, type and level arrays are indexed by position in the set and need at least
            // Count elements.
            for (int index = 0; index < charaUnitSet.Count; index++)
            {
                charaImages[index].sprite = _reinforcementView.charaIconIndex[Util.TryParseToInt(charaUnitSet[index].characterId, 0)];
                charaTypes[index].sprite = _reinforcementView.charaTypeIconIndex[charaUnitSet[index].characterType];
                charaLevelTexts[index].text = "LV" + charaUnitSet[index].level.ToString();

                //ユニットの合計値を計算
                totalAttack += charaUnitSet[index].attack;
                totalDefence += charaUnitSet[index].defence;
                totalHp += charaUnitSet[index].hp;
            }

            // Shows containers within the set's size and hides those past it; an empty set hides
            // all of them and shows 0 totals.
            for (int j = charaUnitObj.Length - 1; j >= 0; j--)
            {
                charaUnitObj[j].SetActive(j < charaUnitSet.Count);
            }

            // Totals are written after the loop, so each set shows its full sum, e.g. HP of 1200
            // and 800 shows "2000".
            totalAttackText.text = totalAttack.ToString();
            totalDefenceText.text = totalDefence.ToString();
            totalHpText.text = totalHp.ToString();
        }

        /// <summary>
        /// Hides the view and clears the scroll's columns before reporting the selection.
        /// </summary>
        void onClickBack()
        {
            _reinforcementView.gameObject.SetActive(false);
             _reinforcementView.infiniteScroll.OnDestroyColumn();

            // The callback from setAction runs only when a helper was chosen; leaving without a
            // choice reports nothing.
            if (_selectedReinforcementData != null)
            {
                setReinforcementChara(_selectedReinforcementData);
            }
        }

        /// <summary>
        /// Switches the visible tab: for 0, 1 or 2, exactly one of the three tab objects is active
        /// afterwards.
        /// </summary>
        public void changeCharaUnit(int unit)
        {
            switch (unit)
            {
                case (int)unitSet.Set1:
                    _nowSelectedUnit = unitSet.Set1;
                    _reinforcementView.charaUnitTab1.SetActive(true);
                    _reinforcementView.charaUnitTab2.SetActive(false);
                    _reinforcementView.charaUnitTab3.SetActive(false);

                    break;

                case (int)unitSet.Set2:
                    _nowSelectedUnit = unitSet.Set2;
                    _reinforcementView.charaUnitTab1.SetActive(false);
                    _reinforcementView.charaUnitTab2.SetActive(true);
                    _reinforcementView.charaUnitTab3.SetActive(false);

                    break;

                case (int)unitSet.Set3:
                    _nowSelectedUnit = unitSet.Set3;
                    _reinforcementView.charaUnitTab1.SetActive(false);
                    _reinforcementView.charaUnitTab2.SetActive(false);
                    _reinforcementView.charaUnitTab3.SetActive(true);

                    break;

                // Any other value changes neither the tabs nor _nowSelectedUnit.
                default:

                    break;
            }
        }
    }
}
