/*
 * Shows one battle actor's squad panel: leader details, stats, gauges, the squad members' icons
 * and names, a sortie button and a skill button. Start registers the panel in GameManager's UI as
 * uiActorSquadInfo and binds the two buttons to sortieActor and useSkill, and OnDestroy clears
 * that registration. SetData stores a BattleActorInfo and calls SetInfo once. After that, Update
 * calls UpdateInfo and then UpdateBtn every frame, and it does nothing while no info has been set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
    public class UIActorSquadInfo : MonoBehaviour
    {
        /// <summary>
        /// 読み込む物
        /// </summary>
        [HeaderAttribute("UIObject")]
        [SerializeField] List<GameObject> _leaderRarityList;     // レアリティ毎の背景のリスト
        [SerializeField] Image _leaderSexImage;               // 男女の記号の背景
        [SerializeField] Image _leaderJobIconImage;           // 職業アイコンの背景
        [SerializeField] TextMeshProUGUI _leaderNameText;          // 指揮官の名前テキスト
        [SerializeField] Image _leaderImage;                  // 指揮官の画像
        [SerializeField] GameObject _statusAttackIcon;
        [SerializeField] GameObject _statusMoveIcon;
        [SerializeField] TextMeshProUGUI _statusText;
        [SerializeField] Slider _forceSliderGauge;            // HP表記用のスライダー
        [SerializeField] TextMeshProUGUI _forceText;               // HPのテキスト
        [SerializeField] Slider _skillSliderGauge;
        [SerializeField] TextMeshProUGUI _skillText;
        [SerializeField] TextMeshProUGUI _leaderAtkText;           // 指揮官の攻撃力テキスト
        [SerializeField] TextMeshProUGUI _leaderDefText;           // 指揮官の防御力テキスト
        [SerializeField] TextMeshProUGUI _leaderStratagemText;     // 指揮官の知略テキスト
        [SerializeField] List<Image> _jobIconImageList;             // 僚機の職業アイコン
        [SerializeField] List<Image> _sexImageList;                 // 僚機の男女のリスト
        [SerializeField] List<TextMeshProUGUI> _nameTextList;       // 名前テキストのリスト
        [SerializeField] CustomButton _startButton;                 // 出撃ボタン
        [SerializeField] TextMeshProUGUI _startButtonText;          // 出撃ボタンのテキスト
        [SerializeField] CustomButton _skillButton;                 // スキルボタン
        [SerializeField] GameObject _skillDisable;                  // スキルボタンの無効
        [SerializeField] GameObject _skillEnable;                  // スキルボタンの有効
        [SerializeField] GameObject _skillProhibited;                  // スキルボタンのButtonの明示的な無効化
        [SerializeField] TextMeshProUGUI _skillButtonText;          // スキルボタンのテキスト

        /// <summary>
        /// 自身のBattleActorInfo型情報を保持する
        /// </summary>
        BattleActorInfo _battleActorInfo;
        /// <summary>
        /// This property is read-only; within this class only SetData replaces the held info.
        /// </summary>
        public BattleActorInfo battleActorInfo
        {
            get
            {
                return _battleActorInfo;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            // シングルトンに自分自身を設定する
            GameManager.getInstance.UI.uiActorSquadInfo = this;

            // Registration and binding happen in Start, so GameManager.getInstance.UI must already
            // exist when this object starts, and clicks reach no handler before then.
            _startButton.onClick.AddListener(() =>
            {
                sortieActor();
            });

            _skillButton.onClick.AddListener(() =>
            {
                useSkill();
            });
        }

        // Update is called once per frame
        void Update()
        {
            // 指揮官情報がなければ早期リターン
            if(_battleActorInfo == null)
            {
                // This return keeps UpdateInfo and UpdateBtn from running before SetData, so both
                // can rely on _battleActorInfo being set.
                return;
            }
            // ステータスを更新する
            UpdateInfo();
            // ボタンを更新する
            UpdateBtn();
        }

        // 破棄するときにシングルトンの設定を消しておきましょう
        private void OnDestroy()
        {
            // Clearing the registration keeps GameManager's UI from holding a reference to a
            // destroyed panel.
            GameManager.getInstance.UI.uiActorSquadInfo = null;
        }

        public void SetData(BattleActorInfo info)
        {
            // SetData may be called again to switch actors. SetInfo then runs once for the new
            // info, and the per-frame updates use it from the next Update.
            _battleActorInfo = info;

            SetInfo();
        }

        void sortieActor()
        {

        }

        void allyRecover()
        {
            
        }

        void useSkill()
        {

        }

        void SetInfo()
        {

        }

        void UpdateInfo()
        {

        }

        void UpdateBtn()
        {

        }
    }
}
