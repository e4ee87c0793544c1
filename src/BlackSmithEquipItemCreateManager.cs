/*
 * Runs the blacksmith screen that turns chosen amounts of three refining materials plus an amulet
 * into a new piece of equipment. initialize sets up the four plates, the create button and the
 * level gauge. Plate changes call surveillanceUseMaterialAmount, which sets the button state. The
 * button opens a confirm popup, which calls onClickCreateStart; that sends the compose request
 * through OnSynthesisStart. On success a demo plays, then the result popup appears, and a flag
 * makes Update refresh the level gauge and unlock labels on a later frame.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Lambda.Net;

namespace Lambda
{
    public class BlackSmithEquipItemCreateManager : MonoBehaviour
    {
        /// <summary>
        /// The first three plates count refining materials and the fourth selects an amulet and
        /// tracks how many it needs; their amounts drive both the create button state and the
        /// request dictionary.
        /// </summary>
        [Header("Plate Obj")]
        [SerializeField] private SyntheticMaterialController _plate1;
        [SerializeField] private SyntheticMaterialController _plate2;
        [SerializeField] private SyntheticMaterialController _plate3;
        [SerializeField] private EnpuMaterialController _plate4;
        [Space(10)]
        [SerializeField] private CustomButton _createBtn;
        [SerializeField] private TextMeshProUGUI _createBtnText;
        [SerializeField] private Color _activeColor;
        [SerializeField] private Color _inActiveColor;
        [Space(3)]
        [Header("MaterialData")]
        [SerializeField] private int _reitetsuPrice;
        [SerializeField] private int _reishiPrice;
        [SerializeField] private int _reijuPrice;
        [SerializeField] private int _enpuPrice;
        [Space(3)]
        [Header("Releace Text")]
        [SerializeField] private GameObject _reishiReleaceObj;
        [SerializeField] private TextMeshProUGUI _reishiReleaceText;
        [SerializeField] private GameObject _reijuReleaceObj;
        [SerializeField] private TextMeshProUGUI _reijuReleaceText;
        [Space(3)]
        [Header("BlacksmithLv Obj")]
        [SerializeField] private TextMeshProUGUI _blacksmithLvText;
        [SerializeField] private AnimationGauge _blacksmithLvGauge;

        /// <summary>
        /// Set inside the demo callback in execEquipItemCreateSuccess and consumed by Update, so
        /// the gauge refresh happens on a later frame than the compose response.
        /// </summary>
        private bool _requestUpdateBlacksmithLvGauge = false;

        /// <summary>
        /// Start assigns the instance that started; Update reads the gauge, level and unlock
        /// objects through this static field rather than through this.
        /// </summary>
        private static BlackSmithEquipItemCreateManager _blacksmithCreateManagerObj = null;

        /// <summary>
        /// Level currently written on the label; while the gauge animates it trails the user's real
        /// level and is resynced when the animation ends.
        /// </summary>
        private int _nowShowBlacksmithLv = 1;

        private UserBasicInfo _userData = null;
        private CreateEquipItemResultPopUp _resultObj = null;
        private CheckMaterialPopUp _checkMaterialPopUp = null;
        private List<EquipEnpuInfo> _userEnpuList = null;

        /// <summary>
        /// True from the moment a compose request is sent until its callback runs, so extra presses
        /// in the confirm popup send nothing.
        /// </summary>
        private bool _isCommunication = false;

        /// <summary>
        /// Stored only on the first initialize and handed to the result popup together with
        /// updateSyntheticMaterial.
        /// </summary>
        private Action updateSellTabAction;

        private void Start()
        {
            _blacksmithCreateManagerObj = this;
        }

        private void Update()
        {
            // The gauge and unlock labels are pushed once per request.
            if (_requestUpdateBlacksmithLvGauge)
            {
                _requestUpdateBlacksmithLvGauge = false;
                // Passes the gap between shown and real level along with the next-level rate; e.g.
                // shown 3 and real 5 passes 2, and the fulled callback from initBlacksmithLvObj
                // bumps the label by one each time it fires.
                var fromBlacksmithLv = BlackSmithEquipItemCreateManager._blacksmithCreateManagerObj._nowShowBlacksmithLv;
                var toBlacksmithLv = GameManager.getInstance.user.blackSmithLevel;
                BlackSmithEquipItemCreateManager._blacksmithCreateManagerObj._blacksmithLvGauge.setGaugeRate(toBlacksmithLv - fromBlacksmithLv, GameManager.getInstance.user.blacksmithNextExpRate);

                var usableReiyatLv = GameManager.getInstance.master.getUsableMaterialLevel(ITEMCATEGORY.SPIRIT_YARN);
                var usableReijuLv = GameManager.getInstance.master.getUsableMaterialLevel(ITEMCATEGORY.SPIRIT_GEM);

                var user = GameManager.getInstance.user;
                // Unlock labels are rechecked because a level-up may reach an unlock level; a
                // label stays visible while the level is below it, e.g. level 4 against unlock
                // level 5.
                BlackSmithEquipItemCreateManager._blacksmithCreateManagerObj._reishiReleaceObj.SetActive(user.blackSmithLevel < usableReiyatLv);
                BlackSmithEquipItemCreateManager._blacksmithCreateManagerObj._reijuReleaceObj.SetActive(user.blackSmithLevel < usableReijuLv);
            }
        }

        public void initialize(UserBasicInfo userData = null, Action updateSellTab = null)
        {
            TutorialController.instance.hideTutorialMask();
            StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.BLACKSMITH,0));

            //初回のみ
            if (_userData == null)
            {
                // Later calls skip this block, so the userData and updateSellTab passed then are
                // ignored and the first ones stay in use.
                _isCommunication = false;
                _userData = userData;

                int usableReiyatLv = GameManager.getInstance.master.getUsableMaterialLevel(ITEMCATEGORY.SPIRIT_YARN);
                int usableReijuLv = GameManager.getInstance.master.getUsableMaterialLevel(ITEMCATEGORY.SPIRIT_GEM);

                // Each lock label shows the level that the master data gives for its material
                // category.
                _reishiReleaceText.text = "鍛冶屋Lv" + usableReiyatLv + "到達で解放！";
                _reishiReleaceObj.SetActive(_userData.blackSmithLevel < usableReiyatLv);
                _reijuReleaceText.text = "鍛冶屋Lv" + usableReijuLv + "到達で解放！";
                _reijuReleaceObj.SetActive(_userData.blackSmithLevel < usableReijuLv);

                updateSellTabAction = updateSellTab;
            }
            // Rebuilt on every call from the user's amulet-category items; each entry is given
            // only the item id here.
            _userEnpuList = new List<EquipEnpuInfo>();
            foreach(var x in GameManager.getInstance.user.userItemInfo.itemList.Where(x => x.itemCategory == ITEMCATEGORY.AMULET))
            {
                var item = new EquipEnpuInfo();
                item.enpuItemId = x.itemId;
                _userEnpuList.Add(item);
            }

            // Plates start from the owned amounts and the price fields, and each is given
            // surveillanceUseMaterialAmount to call on change; the direct call below sets the
            // button state before any change happens.
            _plate1.initialize(_userData.userEquipReitetsuAmount, _reitetsuPrice);
            _plate1.setSurveillanceUseMaterialAmount(this.surveillanceUseMaterialAmount);
            _plate2.initialize(_userData.userEquipReishiAmount, _reishiPrice);
            _plate2.setSurveillanceUseMaterialAmount(this.surveillanceUseMaterialAmount);
            _plate3.initialize(_userData.userEquipReijuAmount, _reijuPrice);
            _plate3.setSurveillanceUseMaterialAmount(this.surveillanceUseMaterialAmount);
            _plate4.initialize(_userEnpuList);
            _plate4.setChangeEnpuCall(this.surveillanceUseMaterialAmount);
            surveillanceUseMaterialAmount();

            _createBtn.onClick.AddListener(() =>
            {
                // Once the confirm popup has been loaded it is reused with fresh plate values;
                // otherwise it is loaded under the canvas named FrontCanvas and kept through the
                // callback.
                if (_checkMaterialPopUp != null)
                {
                    _checkMaterialPopUp.initialize(_userData, _plate4.selectedEnpuData, _plate1.useMaterialAmount, _plate2.useMaterialAmount, _plate3.useMaterialAmount, this.onClickCreateStart);
                    _checkMaterialPopUp.Reopen();
                }
                else
                {
                    var FrontCanvas = GameManager.getInstance.UI.myPageMapMain.myPageLayerSet.m_Canvases.Where(x => x.name == "FrontCanvas").FirstOrDefault();

                    if (FrontCanvas != null)
                    {
                        StartCoroutine(CheckMaterialPopUp.loadAndCreatePopup(FrontCanvas.transform, _userData, _plate4.selectedEnpuData, _plate1.useMaterialAmount, _plate2.useMaterialAmount, _plate3.useMaterialAmount, this.onClickCreateStart
                        , (popup) => {
                            _checkMaterialPopUp = popup;
                        }));
                    }
                    else
                    {
                        // Without that canvas no popup can be shown, so the error dialog is raised
                        // instead.
                        DialogUtility.ShowErrorDialogBackTitle();
                    }
                }
            });

            initBlacksmithLvObj();
        }

        private void initBlacksmithLvObj()
        {
            // Gauge and label start at the current rate and level, with no level gap to animate.
            _blacksmithLvGauge.SetInit(GameManager.getInstance.user.blacksmithNextExpRate);
            _blacksmithLvGauge.setGaugeRate(GameManager.getInstance.user.blacksmithNextExpRate);
            _nowShowBlacksmithLv = GameManager.getInstance.user.blackSmithLevel;
            _blacksmithLvText.text = _nowShowBlacksmithLv.ToString();

            _blacksmithLvGauge.setOnGaugeFulled((_) =>
            {
                // Fires each time the gauge fills during an animation, advancing the shown level
                // one step.
                _nowShowBlacksmithLv += 1;
                _blacksmithLvText.text = _nowShowBlacksmithLv.ToString();
            });
            _blacksmithLvGauge.setOnAnimationEnd((_) =>
            {
                // At the end of the animation the label is set to the real level, whatever count
                // the fill callbacks reached.
                _nowShowBlacksmithLv = GameManager.getInstance.user.blackSmithLevel;
                _blacksmithLvText.text = _nowShowBlacksmithLv.ToString();
            });
        }

        /// <summary>
        /// 合成ボタンのクリック
        /// </summary>
        /// <param name="closePopup"></param>
        public void onClickCreateStart(System.Action closePopup)
        {
            // Guards against a second request while one is pending; the flag is cleared in the
            // response callback in OnSynthesisStart.
            if (!_isCommunication)
            {
                _isCommunication = true;

                int reitetsu = _plate1.useMaterialAmount;
                int reishi = _plate2.useMaterialAmount;
                int reiju = _plate3.useMaterialAmount;
                EquipEnpuInfo enpu = _plate4.selectedEnpuData;

                Dictionary<string, int> materials = new Dictionary<string, int>();
                // Only plates with a nonzero amount get an entry, each under its own fixed key;
                // e.g. amounts 2, 0, 1 give two material entries.
                if (reitetsu > 0)
                {
                    materials.Add("60001", reitetsu);
                }
                if (reishi > 0)
                {
                    materials.Add("61001", reishi);
                }
                if (reiju > 0)
                {
                    materials.Add("62001", reiju);
                }
                //作成するのに 炎符消費+つかった精錬素材分消費
                materials.Add(enpu.enpuItemId, enpu.needEnpu);

                // The amulet entry is always added, with needEnpu as its amount.
                StartCoroutine(OnSynthesisStart(materials, closePopup));
            }
        }

        /// <summary>
        /// プラスボタン、マイナスボタンの押下を監視して使用する精錬素材数を変更する
        /// </summary>
        public void surveillanceUseMaterialAmount()
        {
            // Sums the three plates, e.g. 2 + 1 + 0 = 3, and sets the amulet's need from that; the
            // button is enabled only if the sum is above 0 and the need does not exceed the amulet
            // amount held.
            var useMaterialAmount = _plate1.useMaterialAmount + _plate2.useMaterialAmount + _plate3.useMaterialAmount;
            // With no amulet selected, the button keeps whatever state it had.
            if (_plate4.selectedEnpuData != null)
            {
                _plate4.selectedEnpuData.setNeedEnpu(useMaterialAmount);
                if (useMaterialAmount > 0 && _plate4.selectedEnpuData.needEnpu <= _plate4.selectedEnpuData.enpuAmount)
                {
                    _createBtn.interactable = true;
                    _createBtnText.color = _activeColor;
                }
                else
                {
                    _createBtn.interactable = false;
                    _createBtnText.color = _inActiveColor;
                }
            }
        }

        /// <summary>
        /// 武器が作成できた時の処理（中で結果を表示して行う）
        /// </summary>
        /// <param name="result"></param>
        /// <param name="isOverUpperLimit">最大所持数に達しているか</param>
        private void execEquipItemCreateSuccess(EquipItemInfo result, bool isOverUpperLimit)
        {
            var isRareEquip = false;
            // Equipment missing from the master dictionary counts as not rare; otherwise rarity
            // above 4 counts as rare.
            if (GameManager.getInstance.master.dicEquipmentInfo.ContainsKey(result.equipmentId.ToString()))
            {
                isRareEquip = GameManager.getInstance.master.dicEquipmentInfo[result.equipmentId.ToString()].Rarity > 4;
            }

            var image = UIResourceStorage.getInstance().getImage(result.equipmentId.ToString(), UIResourceStorage.ImageResourceCategory.EquipmentIcon);
            // Each flag is true when that material was used, and the flags and icon are passed to
            // the demo player.
            var isUsedReitetsu = _plate1.useMaterialAmount == 0 ? false : true;
            var isUsedReishi = _plate2.useMaterialAmount == 0 ? false : true;
            var isUsedReiju = _plate3.useMaterialAmount == 0 ? false : true;
            var isUsedAmulet = _plate4.selectedEnpuData.needEnpu == 0 ? false : true;
            // The demo player receives the flags in this order: gem, amulet, yarn, then the first
            // material.
            BlacksmithDemoPlayer.create(isRareEquip, image,isUsedReiju, isUsedAmulet, isUsedReishi, isUsedReitetsu,() =>
            {
                // resultPopUpが生成されていれば、そちらを再利用する。
                if (_resultObj != null)
                {
                    // Runs after the demo: an already-loaded result popup is refilled and
                    // reopened, otherwise one is loaded under FrontCanvas and given the callbacks
                    // once it exists.
                    _resultObj.Setinit(result, this.onCloseResultPopup, isOverUpperLimit);
                    _resultObj.setCallBack(updateSellTabAction, updateSyntheticMaterial);
                    _resultObj.Reopen();
                }
                else
                {
                    var FrontCanvas = GameManager.getInstance.UI.myPageMapMain.myPageLayerSet.m_Canvases.Where(x => x.name == "FrontCanvas").FirstOrDefault();

                    if (FrontCanvas != null)
                    {
                        StartCoroutine(CreateEquipItemResultPopUp.loadAndCreatePopup(FrontCanvas.transform, result, this.onCloseResultPopup, isOverUpperLimit, (popup) =>
                        {
                            _resultObj = popup;
                            _resultObj.setCallBack(updateSellTabAction, updateSyntheticMaterial);
                        }
                        ));
                    }
                    else
                    {
                        DialogUtility.ShowErrorDialogBackTitle();
                    }
                }
                // Set on both popup paths, so Update refreshes the gauge after every successful
                // demo.
                _requestUpdateBlacksmithLvGauge = true;
            });
        }

        /// <summary>
        /// 武器作成失敗
        /// </summary>
        private void execEquipItemCreateFail()
        {
        }

        /// <summary>
        /// 合成開始
        /// </summary>
        /// <param name="materials"></param>
        /// <param name="closePopup"></param>
        /// <returns></returns>
        private IEnumerator OnSynthesisStart(Dictionary<string, int> materials, Action closePopup)
        {
            // The limit check uses the equipment count from before the request; e.g. limit 100
            // with 100 owned gives true.
            var equipmentUpperLimit = GameManager.getInstance.master.GetUserEquipmentUpperLimit();
            var userHasEquipmentNum = GameManager.getInstance.user.userItemInfo.equipmentList.Count;

            var isOverUpperLimit = userHasEquipmentNum >= equipmentUpperLimit;
            EquipItemInfo equip = null;
            // 鍛冶屋LVUP、武器ランクアップデモを設置 こっちのが先にあるので これが先に表示された
            if (GameManager.getInstance.demo != null)
            {
                // Clears old demo requests and queues rank-up and level-up demos, then takes a
                // snapshot before the request is sent; onCloseResultPopup runs the queue later.
                GameManager.getInstance.demo.clearRequests();
                GameManager.getInstance.demo.requestDemo(Lambda.DemoInvokeUtility.DemoKind.RankUp);
                GameManager.getInstance.demo.requestDemo(Lambda.DemoInvokeUtility.DemoKind.BlacksmithLevelUp);
                GameManager.getInstance.demo.takeSnapshot();
            }

            UnityAction<Lambda.Net.APIResult> _finishCallback = (_result) =>
            {
                // On error the popup is closed, the send guard is released and all UI fades out;
                // equip stays null, so the success path is skipped.
                if (_result.isError)
                {
                    if (closePopup != null)
                    {
                        closePopup();
                    }
                    _isCommunication = false;
                    UIController.fadeoutAllUI();
                    return;
                }
                this._isCommunication = false;
                // 各種レスポンス
                // 武器の生成の場合はItemListに入っていないのでData用クラスに変換する
                var message = (ComposeEquipmentRcvMessage)_result.ResultMessage;
                // A response without equipment ends here after closing the popup; equip is set
                // only when equipment is present.
                if (message.UserEquipment == null)
                {
                    if (closePopup != null)
                    {
                        closePopup();
                    }
                    return;
                }
                equip = message.UserEquipment.toEquipItemInfo();
            };
            // Execution resumes after the API call, so equip holds the callback's result by this
            // point.
            yield return APICall.ComposeEquipment(_finishCallback, materials);
            if (equip != null)
            {
                var isDone = false;
                // Polls once per frame until the icon load reports done, so the demo gets a loaded
                // image.
                UIResourceUtility.loadIcon(ITEMCATEGORY.EQUIPMENT, equip.equipmentId, () =>
                {
                    isDone = true;
                });
                while (!isDone) { yield return null; }
                this.execEquipItemCreateSuccess(equip, isOverUpperLimit);
            }
            // Runs after execEquipItemCreateSuccess has started the demo, which does not block
            // here.
            if (closePopup != null)
            {
                closePopup();
            }
        }

        /// <summary>
        /// 武器作成成功時の確認画面を閉じる
        /// </summary>
        private void onCloseResultPopup()
        {
            // デモのキューがあったら実行する
            if (GameManager.getInstance.demo != null)
            {
                // デモが始まるので、操作不能にする
                GameManager.getInstance.UI.setInteractableCommonHeader(false);
                // Header and footer stay locked until invokeDemoes calls back, so the queued demos
                // cannot be interrupted through them.
                GameManager.getInstance.UI.setInteractiveMypageFooter(false);
                StartCoroutine(GameManager.getInstance.demo.invokeDemoes(() =>
                {
                    GameManager.getInstance.UI.setInteractableCommonHeader(true);
                    GameManager.getInstance.UI.setInteractiveMypageFooter(true);
                }));
            }
        }
        /// <summary>
        /// 精錬素材単体の更新処理（合成成功時&所持検索エリアの足し引きで利用）
        /// </summary>
        public void updateSyntheticMaterial()
        {
            // Clears each plus, minus and arrow listener on the plates before they are
            // re-initialized.
            _plate1.plusBtn.onClick.RemoveAllListeners();
            _plate1.minusBtn.onClick.RemoveAllListeners();
            _plate2.plusBtn.onClick.RemoveAllListeners();
            _plate2.minusBtn.onClick.RemoveAllListeners();
            _plate3.plusBtn.onClick.RemoveAllListeners();
            _plate3.minusBtn.onClick.RemoveAllListeners();
            _plate4.arrowRight.onClick.RemoveAllListeners();
            _plate4.arrowLeft.onClick.RemoveAllListeners();
            // Amounts come from _userData and 0 is passed where initialize passes the price
            // fields; the button state is not recalculated here.
            _plate1.initialize(_userData.userEquipReitetsuAmount, 0);
            _plate2.initialize(_userData.userEquipReishiAmount, 0);
            _plate3.initialize(_userData.userEquipReijuAmount, 0);
            _plate4.initialize(_userEnpuList);
        }

        void OnDestroy()
        {
            // The popups were loaded under FrontCanvas's transform, so they are destroyed
            // explicitly along with this component.
            if (_checkMaterialPopUp != null)
            {
                Destroy(_checkMaterialPopUp.gameObject);
            }
            if (_resultObj != null)
            {
                Destroy(_resultObj.gameObject);
            }
        }
    }
}
