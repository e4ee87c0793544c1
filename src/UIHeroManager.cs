/*
 * Hosts the three tabs of the warlord menu: the warlord list, the soul list and the unit formation
 * editor. At Start it wires each tab button to changeTab, opens the warlord list tab, and connects
 * the controllers. The hero list controller gets the formation controller's viewUpdate, so changes
 * made in the list can refresh the formation view. Both the list and formation controllers also
 * get a callback that switches the interactable flag of the shared base canvas group. changeTab
 * keeps exactly one window active and restyles all three tab buttons and the common header to
 * match.
 */
using Lambda.Net;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class UIHeroManager : MonoBehaviour
    {
        [Header("Set Controller")]

           /// <summary>
        /// 武将一覧の更新処理
        /// </summary>
        [SerializeField]
        private UIHeroListController _heroListController;
        
        /// <summary>
        /// 武将編成の更新処理
        /// </summary>
        [SerializeField]
        private UIUnitEditController _unitEditController;


        /// <summary>
        /// 将魂一覧の更新処理
        /// </summary>
        [SerializeField]
        private UISoulListController _soulListController;


        [Header("Set Window")]
        /// <summary>
        /// 武将一覧のウィンドウ
        /// </summary>
        [SerializeField]
        private GameObject _heroListWindow;

        /// <summary>
        /// 将魂一覧のウィンドウ
        /// </summary>
        [SerializeField]
        private GameObject _soulListWindow;

        /// <summary>
        /// 武将編成のウィンドウ
        /// </summary>
        [SerializeField]
        private GameObject _unitEditWindow;

        [Header("SetBtn")]

        /// <summary>
        /// 武将一覧タブボタン
        /// </summary>
        [SerializeField]
        private CustomButton _heroTabBtn;

        /// <summary>
        /// 将魂一覧タブボタン
        /// </summary>
        [SerializeField]
        private CustomButton _soulTabBtn;

        /// <summary>
        /// 武将編成タブボタン
        /// </summary>
        [SerializeField]
        private CustomButton _editTabBtn;

        [Header("BtnColor")]
        /// <summary>
        /// アクティブ時のボタン背景の画像
        /// </summary>
        [SerializeField]
        private Sprite _activeBtnSprite;

        /// <summary>
        /// 非アクティブ時のボタン背景の画像
        /// </summary>
        [SerializeField]
        private Sprite _inActiveBtnSprite;

        [Header("BtnTextColor")]
        /// <summary>
        /// 武将一覧ボタンテキスト
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _heroTabText;
        
        /// <summary>
        /// 将魂一覧ボタンテキスト
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _soulTabText;

        /// <summary>
        /// 武将編成ボタンテキスト
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _editTabText;


        /// <summary>
        /// キャンバスグループ
        /// </summary>
        [Header("CanvasGroup")]
        [SerializeField]
        private CanvasGroup _heroBaseViewCanvasGroup;

       //ステータス
        public enum tabState
        {
            /// <summary>
            /// The numeric values are fixed explicitly; changeTab switches on these names, and a
            /// value outside the three does nothing.
            /// </summary>
            military = 0,//武将
            soul = 1,//将魂
            edit = 2,//編成
        }
        
        private void Start()
        {
            // Each listener captures a constant tab value, so a button always opens its own tab.
            _heroTabBtn.onClick.AddListener(delegate { changeTab(tabState.military);});
            _soulTabBtn.onClick.AddListener(delegate { changeTab(tabState.soul); });
            _editTabBtn.onClick.AddListener(delegate { changeTab(tabState.edit); });

            // Runs before the controllers are linked below, so the warlord list window is already
            // active and styled when that wiring happens.
            changeTab(tabState.military);

            // Lets the hero list controller call the formation controller's refresh without
            // holding a reference to it.
            _heroListController.setEditViewUpdate(_unitEditController.viewUpdate);
            // The same method is given to both controllers, so either of them can lock or unlock
            // the whole base view.
            _heroListController.setChangeCanvasGroupInteractable(changeCanvasGroupInteractable);
            _unitEditController.setChangeCanvasGroupInteractable(changeCanvasGroupInteractable);
        }

        private void changeCanvasGroupInteractable(bool isInteractable)
        {
            // Only input is toggled; the views stay visible and keep their alpha.
            _heroBaseViewCanvasGroup.interactable = isInteractable;
        }

        /// <summary>
        /// タブの表示を切替
        /// </summary>
        public void changeTab(tabState state)
        {
            // The shared header is fetched once and given a title and a navigation message for the
            // chosen tab.
            var header = GameManager.getInstance.UI.uiCommonHeader;
            // Every case sets all three windows, sprites and label colours, so the result does not
            // depend on which tab was open before.
            switch (state)
            {
                case tabState.military:
                    // The selected tab gets the active sprite and the light label colour (255,
                    // 247, 205); the other two get the inactive sprite and the muted colour (187,
                    // 177, 126).
                    _heroListWindow.SetActive(true);
                    _heroTabBtn.image.sprite = _activeBtnSprite;
                    _heroTabText.color = new Color32(255, 247, 205, 255);
                    _soulListWindow.SetActive(false);
                    _soulTabBtn.image.sprite = _inActiveBtnSprite;
                    _soulTabText.color = new Color32(187, 177, 126, 255);
                    _unitEditWindow.SetActive(false);
                    _editTabBtn.image.sprite = _inActiveBtnSprite;
                    _editTabText.color = new Color32(187, 177, 126, 255);
                    // The header title and the navigation line are set for the warlord list.
                    header.setTitleName("武将一覧");
                    header.setNaviMessage("所持している武将を確認");
                    break;
                case tabState.soul:
                    _heroListWindow.SetActive(false);
                    _heroTabBtn.image.sprite = _inActiveBtnSprite;
                    _heroTabText.color = new Color32(187, 177, 126, 255);
                    _soulListWindow.SetActive(true);
                    _soulTabBtn.image.sprite = _activeBtnSprite;
                    _soulTabText.color = new Color32(255, 247, 205, 255);
                    _unitEditWindow.SetActive(false);
                    _editTabBtn.image.sprite = _inActiveBtnSprite;
                    _editTabText.color = new Color32(187, 177, 126, 255);
                    header.setTitleName("将魂一覧");
                    header.setNaviMessage("所持している将魂を確認");
                    break;
                case tabState.edit:
                    _heroListWindow.SetActive(false);
                    _heroTabBtn.image.sprite = _inActiveBtnSprite;
                    _heroTabText.color = new Color32(187, 177, 126, 255);
                    _soulListWindow.SetActive(false);
                    _soulTabBtn.image.sprite = _inActiveBtnSprite;
                    _soulTabText.color = new Color32(187, 177, 126, 255);
                    _unitEditWindow.SetActive(true);
                    _editTabBtn.image.sprite = _activeBtnSprite;
                    _editTabText.color = new Color32(255, 247, 205, 255);

                    header.setTitleName("武将編成");
                    header.setNaviMessage("出撃武将や総大将の設定");
                    break;
                // An undefined value leaves the windows and the header as they were.
                default:
                    break;
            }
        }
    }
}
