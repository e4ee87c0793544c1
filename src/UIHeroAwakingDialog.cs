/*
 * Confirmation dialog for one awakening: it shows the hero's current and next awake mark and level
 * cap, the material's icon and the provisions cost, then sends the awaken request. initialize
 * records both guids and a clone of the hero taken before the request, so the success dialog can
 * show before and after values. The awaken button disables both buttons and starts startAwakeing;
 * an error shows a dialog that re-enables them, and success runs onSuccess. When a demo controller
 * exists, the request is also registered with it, and the success dialog opens through its
 * invokeDemoes while setCanvasGroup shows or hides this dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lambda;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda {
public class UIHeroAwakingDialog : BGManagedPopup {
	public const string Prefab_Path_HeroAwakingDialog = "Prefabs/UI/Hero/HeroAwakingDialog";
	
    [HeaderAttribute("Set Obj")]
    [SerializeField]
    private UIHeroInfomationsViewer _infomationViewer;      //情報表示コンポーネント
    [SerializeField]
    private GameObject _lock_On;                        //ロック設定時のアイコン
    [SerializeField]
    private GameObject _lock_Off;                           //ロック解除時のアイコン
    [SerializeField]
    private Image _charaCutIn;                          //キャラ立ち絵
    [SerializeField]
    private Image _beforeRevolution;                    //覚醒前の覚醒段階
    [SerializeField]
    private Image _afterRevolution;                     //覚醒後の覚醒段階
    [SerializeField]
    private TMPro.TextMeshProUGUI _beforeUpper;            //覚醒前のLv上限
    [SerializeField]
    private TMPro.TextMeshProUGUI _afterUpper;             //覚醒後のLv上限
    [SerializeField]
    private Image _trainerIcon;                         //訓練者アイコン
    [SerializeField]
    private TMPro.TextMeshProUGUI _needfood;               //消費訓練者

    [HeaderAttribute("Button")]
    [SerializeField]
    private CustomButton _revolutionBtn;                //覚醒するボタン
    [SerializeField]
    private TMPro.TextMeshProUGUI _revolutionBtnText;      //覚醒するボタンテキスト
    [SerializeField]
    private CustomButton _cancelBtn;                    //      キャンセルボタン
    [SerializeField]
    private TMPro.TextMeshProUGUI _cancelBtnText;          //キャンセルボタンテキスト

    /// <summary>
    /// Built in initialize; the response handler checks it for null before calling it.
    /// </summary>
    private System.Action onSuccess;
    /// <summary>
    /// The guids of the hero and its material, both sent with the awaken request.
    /// </summary>
    private long _userHeroID;
    private long _materialHeroID;


    private Color32 _activeColor = new Color32(255, 247, 205, 255);                 //ボタンアクティブ時の色
    private Color32 _inActiveColor = new Color32(200, 200, 200, 128);               //ボタンInActive時の色
	

    #region init
    public static UIHeroAwakingDialog create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false) {
        var popup = CreatePopup<UIHeroAwakingDialog>(Prefab_Path_HeroAwakingDialog, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);

        popup.isAutoDestroy = true;
        popup.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
        return popup;
    }

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake() {
        // Both buttons are disabled before the coroutine starts, so no second request or cancel
        // can happen while a request is in flight.
        _revolutionBtn.onClick.AddListener(() => {
            changeButtonInteractable(false);
            StartCoroutine(startAwakeing());
        });

        _cancelBtn.onClick.AddListener(() => { OnClose(null); });
    }
    #endregion


    #region view
    private void changeButtonInteractable(bool isInteractable) {
        _revolutionBtn.interactable = isInteractable;
        _revolutionBtnText.color = isInteractable ? this._activeColor : this._inActiveColor;

        _cancelBtn.interactable = isInteractable;
        _cancelBtnText.color = isInteractable ? this._activeColor : this._inActiveColor;
    }

    public void initialize(UserEquipCharacterInfo heroInfo, UserEquipCharacterInfo materialHeroInfo, Action callBack) {
        var heroInfoUtil = GameManager.getInstance.user.userHeroInfo;
        // A clone of the hero taken when the dialog opens; it keeps those values for the success
        // dialog to compare against, while hero is the live object read below.
        var beforeHero = Util.Clone<HeroInfo>(heroInfoUtil.getHero(heroInfo.guid));
        var hero = heroInfoUtil.getHero(heroInfo.guid);
        var materialHero = heroInfoUtil.getHero(materialHeroInfo.guid);

        var resources = UIResourceStorage.getInstance();
        // Sizes the dialog to the reference resolution of the dialog root's CanvasScaler.
        gameObject.GetComponent<RectTransform>().sizeDelta = DialogManager.Instance.dialogUIRoot.GetComponent<CanvasScaler>().referenceResolution;

        this.onSuccess = () => {
            if(GameManager.getInstance.demo != null) {
                 // Hands invokeDemoes one action that shows this dialog's canvas and opens the
                 // success dialog, and one that hides the canvas.
                 StartCoroutine(GameManager.getInstance.demo.invokeDemoes(
                    () => {
                        setCanvasGroup(true);
                        var dialog = UIHeroAwakingSuccessDialog.create(transform, Vector3.zero);
                        // The success dialog is a child of this dialog; closing it runs the
                        // caller's callBack and then closes this dialog as well.
                        dialog.initialize(beforeHero, () => {
                            callBack();
                            OnClose(null);
                        });
                    },
                    () => {
                        setCanvasGroup(false);
                    }));
            } else {
                var dialog = UIHeroAwakingSuccessDialog.create(transform, Vector3.zero);
                dialog.initialize(beforeHero, () => {
                    callBack();
                    OnClose(null);
                });
            }
        };

        //変数
        this._userHeroID = heroInfo.guid;
        this._materialHeroID = materialHeroInfo.guid;

        this._infomationViewer.setCharacterInfo(hero.guid);

        this._lock_On.SetActive(hero.isProtect);
        this._lock_Off.SetActive(!hero.isProtect);

        // With evolveCount 2, the marks shown are "2" and "3", and the level caps come from master
        // entries 2 and 3.
        var nextEvolveCount = hero.evolveCount + 1;
        this._beforeRevolution.sprite = resources.getImage(hero.evolveCount.ToString(), UIResourceStorage.ImageResourceCategory.CharaAwakeMark).sprite;
        this._afterRevolution.sprite = resources.getImage(nextEvolveCount.ToString(), UIResourceStorage.ImageResourceCategory.CharaAwakeMark).sprite;


        this._beforeUpper.text = "武将Lv上限：" + GameManager.getInstance.master.characterEvolveDic[hero.evolveCount].maxLevel;
        this._afterUpper.text = "武将Lv上限：" + GameManager.getInstance.master.characterEvolveDic[nextEvolveCount].maxLevel;

        var heroCutInCategory = hero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn : UIResourceStorage.ImageResourceCategory.CharaCutIn;
        var action = resources.getImageWithLoad(hero.characterID, heroCutInCategory, () => {
			if (this._charaCutIn == null) { return ; }
            var image = resources.getImage(hero.characterID, heroCutInCategory);
            if (image != null) { this._charaCutIn.sprite = image.sprite; }
        });
        if (action != null) { this._charaCutIn.sprite = action.sprite; }

        // The material is shown with its icon art rather than a cut-in, and its material is copied
        // along with the sprite.
        var materialHeroCutInCategory = materialHero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaIcon : UIResourceStorage.ImageResourceCategory.CharaIcon;
        var action2 = resources.getImageWithLoad(materialHero.characterID, materialHeroCutInCategory, () => {
			if (this._trainerIcon == null) { return ; }
            var image = resources.getImage(materialHero.characterID, materialHeroCutInCategory);
            if (image != null) {
                this._trainerIcon.sprite = image.sprite;
                this._trainerIcon.material = image.material;
            }
        });
        if (action2 != null) {
            this._trainerIcon.sprite = action2.sprite;
            this._trainerIcon.material = action2.material;
        }

        this._needfood.text = GameManager.getInstance.master.characterEvolveDic[hero.evolveCount + 1].conditions1.ToString("N0");
    }

    /// <summary>
    /// Shows or hides this dialog through its CanvasGroup alpha, turns input on or off to match,
    /// and passes the same flag to DemoController.
    /// </summary>
    private void setCanvasGroup(bool isView) {
        var alpha = 1f;
        if(!isView) {
            alpha = 0f;
        }

        var canvas = gameObject.GetComponent<CanvasGroup>();
        canvas.alpha = alpha;
        canvas.interactable = isView;

        DemoController.changeMypageSceneView(isView);
    }
    #endregion    


    #region Server
    /// <summary>
    /// The demo controller is cleared, given the awaken request and snapshotted before the API call
    /// is made.
    /// </summary>
    private IEnumerator startAwakeing() {
        var demoInvokeUtil = GameManager.getInstance.demo;
        if(demoInvokeUtil != null) {
            demoInvokeUtil.clearRequests();
            demoInvokeUtil.requestHeroAwaking(_userHeroID, _materialHeroID);
            demoInvokeUtil.takeSnapshot();
        }

        // An error shows a dialog whose close re-enables the buttons so the player can retry;
        // otherwise onSuccess runs if it was set.
        var action = new UnityEngine.Events.UnityAction<APIResult>(_result => {
            if(_result.isError) {
                DialogUtility.ShowCommonDialog("エラー", "覚醒に失敗しました", "閉じる", () => {
                    changeButtonInteractable(true);
                }, DialogCommon.Style.Default);
            } else  if(onSuccess != null) {
                onSuccess();
            }
        });

        // The coroutine waits on the API call's enumerator.
        yield return APICall.AwakenHero(action, _userHeroID, _materialHeroID);
    }
    #endregion
}
}
