/*
 * Shows the outcome of a hero training: the cut-in, level, attack and force before and after a
 * given gain, an in-level experience gauge, and either the big or the normal success object.
 * `create` builds it from its prefab, `initialize` fills it and wires the close button, and
 * `setSuccessObj` picks the success object; `UIHeroTrainingDialog` calls them in that order.
 * Closing hides this popup first and then runs the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Lambda.UGUILibrary;

namespace Lambda{
    public class UIHeroTrainingSuccess : BGManagedPopup 
    {
        #region SerializeField objs
        [HeaderAttribute("Set Obj"), SerializeField]
        UIHeroInfomationsViewer _infomationsViewer;

        [SerializeField]
        Image _cutIn;

        [SerializeField]
        private Image _expGauge;
        [SerializeField]
        private TextMeshProUGUI _nowExp, _needExp;

        [SerializeField]
        private TextMeshProUGUI _remaining, _beforeAtk, _beforeForce, _beforeLv, _afterAtk, _afterForce, _afterLv;
        [SerializeField]
        private GameObject _upIcon_atk, _upIcon_def, _upIcon_force, _upIcon_lv;

        [SerializeField]
        GameObject _bigSuccessObj, _successObj;

        [SerializeField]
        CustomButton _closeBtn;
        #endregion
        /// <summary>
        /// Pixel width of a full gauge; larger ratios are clamped to it.
        /// </summary>
        const int MAXWIDTH = 300;

        System.Action callBack;

        public const string Prefab_Path_HeroTrainingSuccess = "Prefabs/UI/Hero/HeroTrainingSuccess";

        public static UIHeroTrainingSuccess create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            UIHeroTrainingSuccess popupObj = UIPopupBase.CreatePopup<UIHeroTrainingSuccess>(
                                            Prefab_Path_HeroTrainingSuccess,
                                            popupParent,
                                            siblingIndex,
                                            localPos,
                                            autoSetSiblingIndex,
                                            setParentLayer);

            popupObj.isAutoDestroy = true;
            popupObj.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            return popupObj;
        }

        public void setSuccessObj(bool isBigSuccess)
        {
            _bigSuccessObj.SetActive(isBigSuccess);
            _successObj.SetActive(!isBigSuccess);
        }

        public void initialize(HeroInfo hero, int increase ,  System.Action callBack = null)
        {
            this.callBack = callBack;

            UIResourceStorage resource = UIResourceStorage.getInstance();
            UIResourceStorage.ImageResourceCategory resourceCategory = 
                                hero.isAwaken ? 
                                UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn :
                                UIResourceStorage.ImageResourceCategory.CharaCutIn;

            // A ready image is applied at once; a later load applies only the sprite, and only if
            // `_cutIn` still exists.
            ImageContainer container = resource.getImageWithLoad(hero.characterID, resourceCategory, () => 
            {
                if (_cutIn == null)
                {
                    return;
                }
                ImageContainer loadedContainer = resource.getImage(hero.characterID, resourceCategory);
                if (loadedContainer != null)
                {
                    _cutIn.sprite = loadedContainer.sprite;
                }
            });

            if (container != null)
            {
                _cutIn.sprite = container.sprite;
            }

            _infomationsViewer.setCharacterInfo(hero.guid);
            Dictionary<int, MasterCharacterEvolveInfo> masterCharaEvolveData = GameManager.getInstance.master.characterEvolveDic;

            // update parameters
            LevelCalcInfo levelInfo = hero.getLevelInfoFromExp(hero.nowExp + increase);
            // Cap for the hero's evolve count; a count missing from the dictionary throws
            // `KeyNotFoundException`.
            int maxLv = masterCharaEvolveData[hero.evolveCount].maxLevel;

            CharactorStatus beforeStatus    = hero.getCharactorStatusFromLevel(hero.level);
            CharactorStatus afterStatus     = hero.getCharactorStatusFromLevel(levelInfo.level);
            CharactorStatus afterMaxStatus  = hero.getCharactorStatusFromLevel(maxLv);

            // The gauge uses the experience inside the reached level: 40 of 200 gives 0.2 × 300 =
            // 60 px.
            int in_level_exp       = levelInfo.in_level_exp;
            int in_level_exp_max   = levelInfo.in_level_exp_max;
            int remaining          = levelInfo.next_level_exp_need;

            int afterLv = levelInfo.level;

            // 次のlevelが最大Lvを超えていたらremainingを0にして、maxLvで固定する
            if (levelInfo.level >= maxLv)
            {
                afterStatus = afterMaxStatus;
                // At the cap both in-level values become 0, which `hasGauge` turns into an empty
                // gauge, and remaining shows 0.
                in_level_exp        = 0;
                in_level_exp_max    = 0;
                remaining       = 0;
                afterLv = maxLv;
            }

            _remaining.text = "あと" + remaining;

            // 経験値gaugeを計算 一定値を超過したら300pixelに固定する
            _expGauge.rectTransform.sizeDelta = new Vector2((hasGauge(in_level_exp, in_level_exp_max) * MAXWIDTH) > MAXWIDTH ? MAXWIDTH : (hasGauge(in_level_exp, in_level_exp_max) * MAXWIDTH), _expGauge.rectTransform.sizeDelta.y);
            
            // `hero` is the pre-training copy from the dialog, so the before values reflect the
            // state prior to the gain.
            _beforeLv.text = "Lv." + hero.level;
            _beforeAtk.text = beforeStatus.m_attackPower.ToString();
            _beforeForce.text = beforeStatus.m_force.ToString();

            _afterAtk.text = afterStatus.m_attackPower.ToString();
            _afterForce.text = afterStatus.m_force.ToString();
            _afterLv.text = "Lv." + afterLv;

            // Compared against the uncapped level, so the arrows show for any level crossed even
            // when the cap applies.
            bool isLevelUp = hero.level < levelInfo.level;
            _upIcon_atk.SetActive(isLevelUp);
            _upIcon_force.SetActive(isLevelUp);
            _upIcon_lv.SetActive(isLevelUp);

            _closeBtn.onClick.AddListener(() => 
            { 
                // This popup closes before the callback runs; from the training dialog, that
                // callback runs the dialog's own callback and then closes the dialog.
                OnClose(gameObject);
                if (this.callBack != null)
                {
                    this.callBack();
                }
            });
        }

        /// <summary>
        /// Zero or negative amounts give 0, which also empties the gauge at the level cap.
        /// </summary>
        public float hasGauge( int amount, int maxAmount)
        {
            return (amount > 0) ? ((float)amount / (float)maxAmount) : 0f;
        }
    }

}
