/*
 * Shows the awakening screen for one hero: its current level cap and awake mark, a scrolling grid
 * of the other owned copies of the same character, and a button that opens the confirmation dialog
 * once one copy is picked as material. initialize stores the hero and the back-button callback,
 * then runs setData to build the material list, scrollInit to feed that list to the infinite
 * scroll, and initInfo to reset the panel to its unselected state. Tapping an icon toggles
 * _materialHero, redraws every column and calls updateInfo to show the after-awakening values.
 * When the confirmation dialog reports success, the selection is cleared and the same rebuild
 * sequence runs again from the user's current hero list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda {
public class UIHeroAwaking : BGManagedPopup {
	public const string Prefab_Path_HeroAwaking = "Prefabs/UI/Hero/HeroAwaking";
	
    [HeaderAttribute("Set Obj")]
    [SerializeField]
    private UIHeroInfomationsViewer _infomationsViewer;      //情報表示コンポーネント
    [SerializeField]
    private GameObject _lock_off;                       //ロック解除時のアイコン
    [SerializeField]
    private GameObject _lock_on;                        //ロック設定時のアイコン
    [SerializeField]
    private Image _cutin;                               //キャラ立ち絵
    [SerializeField]
    private TMPro.TextMeshProUGUI _beforeMaxLv;            //覚醒前武将Lv上限
    [SerializeField]
    private Image _beforeEvolveCount;                   //覚醒前覚醒段階
    [SerializeField]
    private TMPro.TextMeshProUGUI _afterMaxLv;             //覚醒後武将Lv上限
    [SerializeField]
    private Image _afterEvolveCount;                    //覚醒後覚醒段階
    [SerializeField]
    private GameObject _levelBuff;                      //Lv増加アイコン
    [SerializeField]
    private GameObject _evolveCountBuff;                //覚醒段階増加アイコン
    [SerializeField]
    private TMPro.TextMeshProUGUI _needProvisions;         //消費する訓練者

    [HeaderAttribute("Scroll")]
    [SerializeField]
    private InfiniteScroll _infiniteScroll;             //無限スクロール
    [SerializeField]
    private ItemControllerLimited _itemControllerLimited;   //アイテム補助コンポーネント
    [SerializeField]
    private ScrollRect _scrollRect;                     //ScrollRect
    [SerializeField]
    private TMPro.TextMeshProUGUI _desc;                   //説明文

    [HeaderAttribute("Button")]
    [SerializeField]
    private GameObject _checkObj;
    [SerializeField]
    private GameObject _awakeingObj;                    //覚醒状態オブジェクト
    [SerializeField]
    private CustomButton _awakeingButton;               //覚醒するボタン
    [SerializeField]
    private TMPro.TextMeshProUGUI _awakeingButtonText;     //覚醒するボタンテキスト
    [SerializeField]
    private CustomButton _checkStoryButton;             //物語確認ボタン

    /// <summary>
    /// The same entries as _userEquipCharaList, typed as DataInfoBase for the infinite scroll;
    /// scrollInit clears and refills it on every rebuild.
    /// </summary>
    private List<DataInfoBase> _userEquipCharaBaseList = new List<DataInfoBase>();
    private UserEquipCharacterInfo _heroInfo;                                       //武将情報
    /// <summary>
    /// The chosen material copy, or null when nothing is selected; at most one copy is selected at
    /// a time, and icons read it in onUpdate to draw their selection.
    /// </summary>
    private UserEquipCharacterInfo _materialHero;                                   //素材武将情報
    /// <summary>
    /// Icons per scroll row; with 9 materials scrollInit gets 9 / 4 = 2 rows, plus 1 for the
    /// remainder, giving 3.
    /// </summary>
    const int ROWCOUNT = 4;                                                         //1行に表示する列数
    const int MAXEVOLVE = 5;                                                        //最大覚醒段階
    const string SELECTDESC = "訓練者を選択してください";                           //選択時の説明文
    const string MATERIALEMPTY = "対象となる武将を所持していません";                //素材武将が0の場合の説明文

    private Color32 _activeColor = new Color32(255, 247, 205, 255);                 //ボタンアクティブ時の色
    private Color32 _inActiveColor = new Color32(200, 200, 200, 128);               //ボタンInActive時の色

    /// <summary>
    /// Rebuilt by setData; initInfo reads its Count, so setData has to run before initInfo.
    /// </summary>
    List<UserEquipCharacterInfo> _userEquipCharaList;                               //訓練者リスト
    Action callBack;                                                                 //コールバック

    MyPageMapMain _main;

    /// <summary>
    /// Builds the popup from its prefab, marks it to destroy itself on close, zeroes sizeDelta so
    /// its size follows its anchors, and sets the page title.
    /// </summary>
    public static UIHeroAwaking create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
    {
        var popup = CreatePopup<UIHeroAwaking>(Prefab_Path_HeroAwaking, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
        popup.isAutoDestroy = true;
        popup.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
        UIPageTitleUtility.setPage("武将覚醒", "訓練者を消費して武将を覚醒");
        return popup;
    }


    /// <summary>
    /// Awake
    /// </summary>
    private void Awake() {
        _main = GameManager.getInstance.UI.uiMyPageFooter.main;
        _awakeingButton.onClick.AddListener(() => {
            // The confirmation dialog is parented to the canvas named "UIFrontCanvas"; if that
            // canvas is not found, the error dialog that returns to the title screen is shown
            // instead.
            var uiFrontCanvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
            if (uiFrontCanvas != null) {
                var dialog = UIHeroAwakingDialog.create(uiFrontCanvas.transform, Vector3.zero);
                // Success callback: the selection is cleared before setData and initInfo so no
                // stale material remains, and the old columns are destroyed before scrollInit
                // builds new ones from the rebuilt list.
                dialog.initialize(_heroInfo, _materialHero, () => {
                    _materialHero = null;
                    setData();
                    initInfo();
                    _infiniteScroll.OnDestroyColumn();
                    scrollInit();
                });
            } else {
                Lambda.DialogUtility.ShowErrorDialogBackTitle();
            }
        });

        _checkStoryButton.onClick.AddListener(() => {
            onClickstoryBtn();
            UIPageTitleUtility.setPage("物語", string.Empty);
        });


        var backButton = GameManager.getInstance.UI.uiBackButton;
        // A destroyed popup compares equal to null in Unity, so the handler then returns NextCall
        // and lets the next handler run; otherwise it closes this popup, restores the hero list
        // title and invokes the callBack given to initialize.
        backButton.setBackButtonFunction(() => {
            if (this == null) { return UIBackButton.FunctionState.NextCall; }

            OnClose(this.gameObject);
            UIPageTitleUtility.setPage("武将一覧", "所持している武将を確認");
            callBack();
            return UIBackButton.FunctionState.Success;
        });
    }


    #region Bus
    private void onClickstoryBtn() {
        _main.changeUI(UIControlBase.TYPE.SCENARIO, null, null, false, null);
    }
    #endregion


	#region OverrideMethod
    /// <summary>
    /// The hero is re-read from the user's hero info by guid, and the lock icons mirror its
    /// isProtect flag. The calls after that must stay in the order setData, scrollInit, initInfo.
    /// </summary>
    public void initialize(UserEquipCharacterInfo heroInfo, Action callBack) {
        this.callBack = callBack;
        this._heroInfo = heroInfo;
        var hero = GameManager.getInstance.user.userHeroInfo.getHero(heroInfo.guid);
        _infomationsViewer.setCharacterInfo(hero.guid);
        _lock_on.SetActive(hero.isProtect);
        _lock_off.SetActive(!hero.isProtect);

        setData();
        scrollInit();
        initInfo();
    }
	#endregion

	#region view
    /// <summary>
    /// Resets the panel to the unselected state: the "before" values come from the master evolve
    /// table at the hero's current evolveCount, the "after" fields are blanked, both buff icons are
    /// hidden and the awaken button is disabled.
    /// </summary>
    private void initInfo() {
        var hero = GameManager.getInstance.user.userHeroInfo.getHero(_heroInfo.guid);
        var evolveInfo = GameManager.getInstance.master.characterEvolveDic[hero.evolveCount];
        var resources = UIResourceStorage.getInstance();
        _beforeMaxLv.text = "武将Lv.上限：" + evolveInfo.maxLevel;
        _beforeEvolveCount.sprite = resources.getImage(hero.evolveCount.ToString(), UIResourceStorage.ImageResourceCategory.CharaAwakeMark).sprite;
        _afterMaxLv.text = string.Empty;
        _afterEvolveCount.enabled = false;

        _levelBuff.SetActive(false);
        _evolveCountBuff.SetActive(false);
        // An awakened hero uses the awakened cut-in art; any other hero uses the normal cut-in.
        var category = hero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn : UIResourceStorage.ImageResourceCategory.CharaCutIn;
        // When the image is already available it is returned and applied at once; otherwise the
        // callback applies it later, after first checking that the Image has not been destroyed.
        var action = resources.getImageWithLoad(hero.characterID,
            category,
            () => {
				if (this._cutin == null) { return ; }
                var image = resources.getImage(hero.characterID, category);
                if (image != null) { 
					_cutin.sprite = image.sprite; 
				}
            }
        );
        if (action != null) { _cutin.sprite = action.sprite; }

        _needProvisions.text = string.Empty;

        _awakeingObj.SetActive(true);
        _checkObj.SetActive(false);
        setButtonState(false);

        // The hint text asks the player to pick a material, or says that no eligible copy is owned
        // when the list is empty.
        _desc.text = _userEquipCharaList.Count > 0 ? SELECTDESC : MATERIALEMPTY;
    }

    /// <summary>
    /// Collects every owned hero with the same characterID except the hero itself (matched by
    /// guid), each copied into a new UserEquipCharacterInfo that holds only guid and characterId;
    /// owning three copies gives a list of two.
    /// </summary>
    void setData() {

        //素材武将情報作成
        var userCharaList = GameManager.getInstance.user.userHeroInfo.heros.Where(n => n.characterID == _heroInfo.characterId).ToList();
        _userEquipCharaList = new List<UserEquipCharacterInfo>();
        foreach (var heroInfo in userCharaList) {
            if (_heroInfo.guid != heroInfo.guid) {
                UserEquipCharacterInfo info = new UserEquipCharacterInfo();
                info.guid = heroInfo.guid;
                info.characterId = heroInfo.characterID;
                _userEquipCharaList.Add(info);
            }
        }
    }

    private void scrollInit() {
        _userEquipCharaBaseList.Clear();
        //装備者リスト
        foreach (var heroData in _userEquipCharaList) {
            _userEquipCharaBaseList.Add(heroData);
        }

        //リスト初期化
        int col = _userEquipCharaList.Count / ROWCOUNT;
        if (_userEquipCharaList.Count % ROWCOUNT != 0) { col++; }
        // Even an empty list keeps one row.
        if (col == 0) { col = 1; }
        //列数制限をかける
        _itemControllerLimited.setMax(col);


        //スクロールパーツの作成
        string path = "Prefabs/UI/Hero/UIHeroIcon";
        // The icon prefab serves as the template for every cell of the scroll.
        var cacheUIHeroIcon = (GameObject)LoadManager.load(path);
        // setHeroIconInit runs for each created icon and attaches its click, fill and redraw
        // hooks.
        _infiniteScroll.initialize(cacheUIHeroIcon.GetComponent<UIBaseInfo>(), _userEquipCharaBaseList, ROWCOUNT, setHeroIconInit);

        // A vertical normalized position of 1 puts the ScrollRect at the top after each rebuild.
        initScrollPosition();
    }

    /// <summary>
    /// With a material selected, shows the next stage (evolveCount + 1) from the master table,
    /// together with its provisions cost formatted N0, so 12000 shows with group separators and no
    /// decimals. Without a material it falls back to the full initInfo reset.
    /// </summary>
    private void updateInfo() {
        if (_materialHero != null) {
            //Lv追加表示
            var evolveDic = GameManager.getInstance.master.characterEvolveDic;
            var hero = GameManager.getInstance.user.userHeroInfo.getHero(_heroInfo.guid);
            var nextEvolveCount = hero.evolveCount + 1;
            _afterMaxLv.text = "武将Lv.上限:" + evolveDic[nextEvolveCount].maxLevel;
            _afterEvolveCount.enabled = true;
            _afterEvolveCount.sprite = UIResourceStorage.getInstance().getImage(nextEvolveCount.ToString(), UIResourceStorage.ImageResourceCategory.CharaAwakeMark).sprite;
            _levelBuff.SetActive(true);
            _evolveCountBuff.SetActive(true);

            //訓練所消費
            _needProvisions.text = evolveDic[hero.evolveCount + 1].conditions1.ToString("N0");
        } else {
            _afterEvolveCount.enabled = false;
            initInfo();
        }
    }
    #endregion


    #region ExclusiveMethod
    private void setHeroIconInit(UIBaseInfo icon) {
        var heroIcon = (UIHeroIcon)icon;
        heroIcon.setOnClick(onClickIcon);
        heroIcon.setInitIconAction(setHeroIconInfo); //アイコン初期化
        heroIcon.setStateChangeAction(onUpdate);          //選択状態更新
    }

    /// <summary>
    /// A hero already at MAXEVOLVE ignores taps. The toggle makes the tapped copy the material when
    /// nothing is selected, and clears the selection on any tap when something is.
    /// </summary>
    void onClickIcon(UIBaseInfo icon) {
        var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(_heroInfo.guid);
        if (heroInfo.evolveCount >= MAXEVOLVE) {
            return;
        }
        var heroIcon = (UIHeroIcon)icon;
        var target = (UserEquipCharacterInfo)heroIcon.heroInfoDara;
        var materialHero = GameManager.getInstance.user.userHeroInfo.getHero(target.guid);
        var evolveDic = GameManager.getInstance.master.characterEvolveDic;
        _materialHero = _materialHero == null ? target : null;

        // Redraws the visible columns so every icon runs onUpdate and picks up the new selection.
        _infiniteScroll.UpdateColumn();
        //選択状態
        if (_materialHero == null || MAXEVOLVE <= heroInfo.evolveCount) { 
			setButtonState(false); 
        }
        else {
			// The button is enabled only when the player's provisions cover the next stage's
			// conditions1; with 500 provisions and a cost of 800 it stays disabled.
			setButtonState(GameManager.getInstance.user.userBaseInfo.provisions >= evolveDic[heroInfo.evolveCount + 1].conditions1);
        }
        //情報表示更新
        updateInfo();
    }

    /// <summary>
    /// Fills one icon from the guid of its data entry, showing it with its mask object turned on.
    /// </summary>
    void setHeroIconInfo(UIBaseInfo icon, DataInfoBase data) {
        var heroIcon = (UIHeroIcon)icon;
        var userEquipChara = (UserEquipCharacterInfo)data;
        heroIcon.iconSetting(userEquipChara.guid, true);
        heroIcon.jobTypeSetting();
        heroIcon.setCostCount(userEquipChara.guid);
        heroIcon.setLevel(userEquipChara.guid);
        heroIcon.setLockStates();
        heroIcon.setmaskObj(true);
    }

    /// <summary>
    /// Passes the current selection to the icon and refreshes its lock display.
    /// </summary>
    void onUpdate(UIBaseInfo icon) {
        var heroIcon = (UIHeroIcon)icon;
        heroIcon.setSelectedObj(_materialHero);
        heroIcon.setLockStates();
    }

    void initScrollPosition() {
        _scrollRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// The button text color tracks interactable, so a disabled button also looks dimmed.
    /// </summary>
    void setButtonState(bool isActive) {
        _awakeingButton.interactable = isActive;
        _awakeingButtonText.color = isActive ? this._activeColor : this._inActiveColor;
    }
	#endregion
}
}
