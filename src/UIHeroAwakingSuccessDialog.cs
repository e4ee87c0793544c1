/*
 * Result popup after a successful awakening: it compares a hero snapshot taken before the request
 * with the hero's current state, looked up by the same guid. Both awake marks and level caps come
 * from the master evolve table, and the cut-in follows the hero's current awakened state. The
 * close button runs the caller's callback and then closes the popup.
 */
using System;
using Lambda;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda {
public class UIHeroAwakingSuccessDialog : BGManagedPopup {
	public const string Prefab_Path_HeroAwakingSuccessDialog = "Prefabs/UI/Hero/HeroAwakingSuccessDialog";
	
    [HeaderAttribute("Set Obj")]
    [SerializeField]
    private UIHeroInfomationsViewer _infomationsViewer;      //情報表示コンポーネント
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

    [HeaderAttribute("Button")]
    [SerializeField]
    private CustomButton _closeBtn;                     //閉じるボタン



    #region init
    public static UIHeroAwakingSuccessDialog create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false) {
        var popup = CreatePopup<UIHeroAwakingSuccessDialog>(Prefab_Path_HeroAwakingSuccessDialog, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);

        popup.isAutoDestroy = true;
        popup.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
        return popup;
    }


    /// <summary>
    /// beforeHero is the earlier snapshot, and afterHero is read live by guid; an awakening from 2
    /// to 3 shows mark 2 with level cap entry 2 on the left, and mark 3 with level cap entry 3 on
    /// the right.
    /// </summary>
    public void initialize(HeroInfo beforeHero, Action callback) {
        var resource = UIResourceStorage.getInstance();
        var afterHero = GameManager.getInstance.user.userHeroInfo.getHero(beforeHero.guid);

        this._infomationsViewer.setCharacterInfo(afterHero.guid);

        this._lock_On.SetActive(afterHero.isProtect);
        this._lock_Off.SetActive(!afterHero.isProtect);

        // The current state picks the art, so a hero that has just become awakened shows its
        // awakened cut-in.
        var heroCutInCategory = afterHero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn : UIResourceStorage.ImageResourceCategory.CharaCutIn;
        var action = resource.getImageWithLoad(afterHero.characterID, heroCutInCategory, () => {
			if (this._charaCutIn == null) { return ; }
            var image = resource.getImage(afterHero.characterID, heroCutInCategory);
            if (image != null) { this._charaCutIn.sprite = image.sprite; }
        }
        );

        if (action != null) { this._charaCutIn.sprite = action.sprite; }


        this._beforeRevolution.sprite = resource.getImage(beforeHero.evolveCount.ToString(), UIResourceStorage.ImageResourceCategory.CharaAwakeMark).sprite;

        this._beforeUpper.text = "武将Lv上限：" + GameManager.getInstance.master.characterEvolveDic[beforeHero.evolveCount].maxLevel;

        this._afterRevolution.sprite = resource.getImage(afterHero.evolveCount.ToString(), UIResourceStorage.ImageResourceCategory.CharaAwakeMark).sprite;

        this._afterUpper.text = "武将Lv上限：" + GameManager.getInstance.master.characterEvolveDic[afterHero.evolveCount].maxLevel;

        // The callback is null-checked before it runs, and the popup closes in either case.
        this._closeBtn.onClick.AddListener(() => {
            if(callback != null) {
                callback();
            }

            OnClose(null);
        });
    }
    #endregion
}
}
