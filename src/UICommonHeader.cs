/*
 * Drives the top header that shows money, provisions, gold, owner level, experience and stamina,
 * and opens the gold-purchase and stamina-recovery popups from its two buttons. Awake registers
 * the instance on the GameManager UI (OnDestroy clears it) and keeps per-frame work off until
 * activate is called. While active, Update advances the user's facility materials and stamina
 * every frame. It redraws the header only after requestUpdate has set the flag, so callers batch
 * changes into one setHeaderInfo pass. setHeaderInfo chooses each gauge fill and text colour by
 * comparing values with a hard cap and a soft-limit rate.
 */
using Lambda;
using System.Linq;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// ヘッダー表示UI
    /// イベントリスナーなどの初期化は順番が依存関係になっている可能性が高いので、
    /// Awake ・Start内のみで処理してください。
    /// </summary>
    public class UICommonHeader : MonoBehaviour
    {
        // HEADER上のアイテムGameObjectを捜して、代入してください =========

        /// <summary>課金</summary>
        [Header("Set Object")]  // inspectorでゲームオブジェクトを手動で捜さなければいけなかったため、26160の対策でつけていただいている属性
        [SerializeField] private CustomButton _shopButton;
        /// <summary>資金</summary>
        [SerializeField] private AnimationGauge _zeniGauge;
        /// <summary>資金テキスト</summary>
        [SerializeField] private TMPro.TextMeshProUGUI _zeniText;
        /// <summary>兵糧</summary>
        [SerializeField] private AnimationGauge _foodGauge;
        /// <summary>兵糧テキスト</summary>
        [SerializeField] private TMPro.TextMeshProUGUI _foodText;
        /// <summary>金</summary>
        [SerializeField] private TMPro.TextMeshProUGUI _goldText;
        /// <summary>城主レベル</summary>
        [SerializeField] private TMPro.TextMeshProUGUI _levelText;
        /// <summary>城主経験値ゲージ</summary>
        [SerializeField] private AnimationGauge _expGauge;
        /// <summary>城主次経験値までテキスト</summary>
        [SerializeField] private TMPro.TextMeshProUGUI _nextExpText;
        /// <summary>スタミナゲージ</summary>
        [SerializeField] private AnimationGauge _staminaGauge;
        /// <summary>スタミナ現在手持ち</summary>
        [SerializeField] private TMPro.TextMeshProUGUI _staminaText;
        /// <summary>スタミナ最大保有数</summary>
        [SerializeField] private TMPro.TextMeshProUGUI _staminaMaxText;
        /// <summary>スタミナ回復ボタン</summary>
        [SerializeField] private CustomButton _staminaHealBtn;
        /// <summary>タイトル</summary>
        [SerializeField] private TMPro.TextMeshProUGUI _titleName;
        /// <summary>ナビメッセージ</summary>
        [SerializeField] private TMPro.TextMeshProUGUI _naviMessage;


        /// <summary>リソース色</summary>
        [SerializeField] private Color _resourcesColor;
        /// <summary>スタミナ色</summary>
        [SerializeField] private Color _staminaColor;
        /// <summary>制限 個数色</summary>
        [SerializeField] private Color _softLimitColor;
        /// <summary>制限 個数色</summary>
        [SerializeField] private Color _hardLimitColor;

        // ==============================================================

        /// <summary>
        /// ヘッダ情報の更新要求
        /// </summary>
        private bool m_isUpdate = false;
        /// <summary>
        /// ゲージの現在のレベル数
        /// </summary>
        private int m_gaugeLevel = 0;

        /// <summary>ヘッダアップデートを稼働させるか</summary>
        private bool isActive = false;

        private void Awake()
        {
            // Updates stay off until activate is called, so Update does no per-frame work on a
            // header that has not been started.
            isActive = false;

            GameManager.getInstance.UI.uiCommonHeader = this;
        }

        private void OnDestroy()
        {
            GameManager.getInstance.UI.uiCommonHeader = null;
        }

        void Start()
        {
            // Listeners are added only in Start; with the default arguments the gold popup opens
            // on the common UI layer with no open callback.
            _shopButton.onClick.AddListener(() =>
            {
                openBuyKobanPopup();
            });

            _staminaHealBtn.onClick.AddListener(() =>
            {
                openStaminaHealPopup();
            });
        }

        void Update()
        {
            if (isActive == false)
            {
                return;
            }

            // The material and stamina updates run on every active frame whether or not a redraw
            // was requested, and they are skipped while the user's base info is null.
            if (GameManager.getInstance.user.userBaseInfo != null)
            {
                GameManager.getInstance.user.userBaseInfo.UpdateFacilityMaterial();
                GameManager.getInstance.user.userBaseInfo.UpdateStamina();
            }

            // The flag is cleared after the redraw, so several requestUpdate calls within one
            // frame lead to a single setHeaderInfo on the next Update.
            if (m_isUpdate == true)
            {
                setHeaderInfo(GameManager.getInstance.user);
                m_isUpdate = false;
            }
        }   

        /// <summary>
        /// ヘッダを起動
        /// </summary>
        public void activate()
        {
            isActive = true;
        }

        /// <summary>
        /// ヘッダーを無効化
        /// </summary>
        public void deactivate()
        {
            isActive = false;
        }

        /// <summary>
        /// ヘッダのUpdate更新を許可
        /// </summary>
        public void requestUpdate()
        {
            // The redraw happens on a later Update only while the header is active; otherwise the
            // flag stays set until activate is called.
            m_isUpdate = true;
        }

        /// <summary>
        /// 画面タイトル名を設定する
        /// </summary>
        /// <param name="text"></param>
        public void setTitleName(string text)
        {

            _titleName.text = text;
        }

        /// <summary>
        /// 画面タイトル名を取得
        /// </summary>
        /// <returns></returns>
        public string getTitleName()
        {
            return _titleName.text;
        }

        /// <summary>
        /// ナビメッセージを設定する
        /// </summary>
        /// <param name="text"></param>
        public void setNaviMessage(string text)
        {
            _naviMessage.text = text;
        }
        /// <summary>
        /// ナビメッセージを取得
        /// </summary>
        /// <returns></returns>
        public string getNaviMessage()
        {
            return _naviMessage.text;
        }

        /// <summary>
        /// Header情報を更新・設定する
        /// </summary>
        public void setHeaderInfo(UserGameInfo user, bool isInit = false)
        {
            // The {0:#,0} format adds group separators and no decimals, so 1234567 shows as
            // 1,234,567 in a culture that groups with commas.
            _zeniText.text = string.Format("{0:#,0}", user.money);
            _foodText.text = string.Format("{0:#,0}", user.provisions);
            _goldText.text = string.Format("{0:#,0}", user.koban);

            // A later assignment from user.userBaseInfo.stamina replaces this text, so the shown
            // count comes from userBaseInfo while the max text and the colour test use user.
            _staminaText.text = user.stamina.ToString();
            _staminaMaxText.text = user.staminaMax.ToString();

            _levelText.text = user.level.ToString();
            _nextExpText.text = user.nextLevelExp.ToString();

            _staminaText.text = user.userBaseInfo.stamina.ToString();

            #region 資金
            // Each resource has three bands. At or above 999999999 in userBaseInfo, the gauge is
            // full in the hard-limit colour. A held rate of 1.0 or more gives a full gauge in the
            // soft-limit colour. Below that, the gauge shows the rate itself (0.4 fills 40%) in
            // the normal colour. SetInit runs only when isInit is true, to place the starting fill
            // before setGaugeRate. The text shows user.money, but the test uses
            // userBaseInfo.money.
            if (user.userBaseInfo.money >= 999999999)
            {
                if (isInit)
                {
                    _zeniGauge.SetInit(1.0f);
                }
                _zeniGauge.setGaugeRate(1.0f);
                _zeniText.color = _hardLimitColor;
            }
            else if (user.userBaseInfo.moneyHasRate >= 1.0f)
            {
                if (isInit)
                {
                    _zeniGauge.SetInit(1.0f);
                }
                _zeniGauge.setGaugeRate(1.0f);
                _zeniText.color = _softLimitColor;
            }
            else
            {
                if (isInit)
                {
                    _zeniGauge.SetInit(user.userBaseInfo.moneyHasRate);
                }
                _zeniGauge.setGaugeRate(user.userBaseInfo.moneyHasRate);
                _zeniText.color = _resourcesColor;
            }
            #endregion


            #region 兵糧

            // Same three bands as money, tested on userBaseInfo.provisions and provisionsHasRate.
            if (user.userBaseInfo.provisions >= 999999999)
            {
                if (isInit)
                {
                    _foodGauge.SetInit(1.0f);
                }
                _foodGauge.setGaugeRate(1.0f);
                _foodText.color = _hardLimitColor;
            }
            else if (user.userBaseInfo.provisionsHasRate >= 1.0f)
            {
                if (isInit)
                {
                    _foodGauge.SetInit(1.0f);
                }
                _foodGauge.setGaugeRate(1.0f);
                _foodText.color = _softLimitColor;
            }
            else
            {
                if (isInit)
                {
                    _foodGauge.SetInit(user.userBaseInfo.provisionsHasRate);
                }
                _foodGauge.setGaugeRate(user.userBaseInfo.provisionsHasRate);
                _foodText.color = _resourcesColor;
            }

            #endregion

            #region 次のレベルまで

            // On init the stored level is first taken from the user, so the level difference
            // passed below is 0.
            if (isInit == true)
            {
                m_gaugeLevel = user.level;
                _expGauge.SetInit(user.nextExpRate);
            }
            // The first argument is the number of levels gained since the last call: going from
            // level 5 to 7 passes 2 with the new rate. Storing the level afterwards makes the next
            // call pass 0 unless the level changes again.
            _expGauge.setGaugeRate((user.level - m_gaugeLevel), user.nextExpRate);
            m_gaugeLevel = user.level;          // 次フレーム以降は違うレベルになるので、更新しておく
            #endregion


            #region スタミナ

            // Stamina is capped at 999 on user.stamina rather than on userBaseInfo, and its normal
            // band uses the stamina colour instead of the resource colour.
            if (user.stamina >= 999)
            {
                if (isInit)
                {
                    _staminaGauge.SetInit(1.0f);
                }
                _staminaGauge.setGaugeRate(1.0f);
                _staminaText.color = _hardLimitColor;
            }
            else if (user.staminaHasRate >= 1.0f)
            {
                if (isInit)
                {
                    _staminaGauge.SetInit(1.0f);
                }
                _staminaGauge.setGaugeRate(1.0f);
                _staminaText.color = _softLimitColor;
            }
            else
            {
                if (isInit)
                {
                    _staminaGauge.SetInit(user.staminaHasRate);
                }
                _staminaGauge.setGaugeRate(user.staminaHasRate);
                _staminaText.color = _staminaColor;
            }

            #endregion

        }

        /// <summary>
        /// すでに出現しているヘッダーUIを取得
        /// </summary>
        /// <returns></returns>
        public static UICommonHeader getUICommonHeader()
        {
            // Looks the header up by the name "header" through the HUD rather than through the
            // reference set in Awake, and returns null when that object has no UICommonHeader.
            HUDManager hud = GameManager.getInstance.UI.HUD;
            GameObject ui = hud.findUI("header");
            UICommonHeader header = ui.GetComponent<UICommonHeader>();
            if (header != null)
            {
                return header;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// スタミナ回復ポップアップを出す
        /// </summary>
        /// <param name="onOpenCallback">表示完了コールバック</param>
        public void openStaminaHealPopup(System.Action onOpenCallback = null)
        {
            // 親オブジェクトを取得する
            var parent = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

            // The popup is parented to the canvas named UIFrontCanvas in the common layer set; if
            // no such canvas is found, DialogUtility.ShowErrorDialogBackTitle is called instead.
            if (parent != null)
            {
                // Loading runs as a coroutine on this component, so Unity stops it if the header's
                // GameObject is deactivated or destroyed before it finishes.
                StartCoroutine(StaminaHealPopup.loadAndCreatePopup(parent.transform, null, onOpenCallback));
            }
            else
            {
                DialogUtility.ShowErrorDialogBackTitle();
            }
        }

        /// <summary>
        /// 金回復ポップアップ表示
        /// </summary>
        /// <param name="onOpenCallback">露店へ活きたボタン動作</param>
        public void openBuyKobanPopup(System.Action onOpenCallback = null, bool isUseMypageLayer = false)
        {
            GameObject parent = null;

            // isUseMypageLayer selects the FrontCanvas of the my-page layer set instead of the
            // common layer's UIFrontCanvas; in either case a missing canvas shows the error
            // dialog.
            if (isUseMypageLayer)
            {
                parent = GameManager.getInstance.UI.myPageMapMain.myPageLayerSet.m_Canvases.Where(x => x.name == "FrontCanvas").FirstOrDefault();
            }
            else
            {
                parent = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
            }

            if (parent != null)
            {
                BuyKobanPopup.createPopup(parent.transform, onOpenCallback);
            }
            else
            {
                DialogUtility.ShowErrorDialogBackTitle();
            }


        }
    }
}
