/*
 * Drives the battle screen's footer: the hand of cards, the provisions (cost) gauge, the
 * special-move (ougi) gauge and its drag-to-aim, the flag row, both players' names and ranks, and
 * drag-to-deploy of actors onto the stage. initStart wires everything once, and after that a
 * micro-coroutine calls UpdateHand and updateUIFooter every frame. A card reaches the field either
 * by tap, where openSquadView stores _nowSelectedInfo, or by drag, where the initStartDD handlers
 * set ddMode, ddIndex and _nowDragedInfo. Both paths end in InvokePointSortieActor.
 * battleManager.pointSortieMode is shared with PointerSortieMode: setting it starts the spawn-area
 * display, and clearing it makes the coroutine hide the areas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// Registers itself in GameManager.UI.uiBattleFooter while alive, so it can be reached through
    /// that slot. initStart must run before the per-frame update, the drag handlers or setAly are
    /// used, because it creates the hot-icon list, the ally array, the range fans and the hand.
    /// </summary>
    public class UIBattleFooter : MonoBehaviour
    {
        /////////////////////////////////////编成/////////////////////////////////////
        #region 「編成」のオブジェクト
        //本体
        [Header("Set Object")]
        public GameObject m_content;
        //本体の中央にしたい場所の「RectTransform」 
        [SerializeField]
        private RectTransform _canvasRect;
        //「編成」のアイコンを配置する場所
        [SerializeField][Header("Actor")]
        private List<Vector3> m_hotIconPositions = null;
        //「編成」のアイコンのクラスを保管するリスト
        private List<UIHotIcon> m_hotIconList = null;
        #endregion


        //「編成」の最大の数
        [SerializeField]
        private int m_listCount = 5;


        /////////////////////////////////////HPゲージ/////////////////////////////////////
        #region 「HPゲージ」の初期化に必要なオブジェクト
        //本体
        [Header("HPGage")]
        //旗のオブジェクト
        public GameObject m_flagObject;
        //旗を生成するとき親オブジェクト
        public GameObject m_flagParent;
        //味方のHPゲージ
        public RectTransform m_allyHP;
        //敵のHPゲージ
        public RectTransform m_enemyHP;
        //味方の「HP」テキスト
        public TextMeshProUGUI m_allyHPNum;
        //敵の「HP」テキスト
        public TextMeshProUGUI m_enemyHPNum;
        //旗の数
        private int m_flagCount;
        //生成した旗を保存しておくリスト
        private List<Image> m_flags;
        //味方の兵糧搬入数の演出       
        [SerializeField]
        private TextAnim_Floaty _animAllybringProvisions;
        //敵の兵糧搬入数の演出   
        [SerializeField]
        private TextAnim_Floaty _animEnemybringProvisions;
        //第一城の情報
        private ActorAlly[] m_allys = null;
        #endregion


        //更新する時間
        private float m_updateTime = 0.5f;


        //掴む時に表示されるオブジェクト
        [Header("Drag Drop")]
        public GameObject ground_pointer;
        /// <summary>
        /// Particle system on the pointer's child named "Shock". Each drag update that hits the
        /// stage rewrites its color-over-lifetime gradient. It is assigned only when initStart
        /// loads the pointer from Resources.
        /// </summary>
        private ParticleSystem ShockParticle;
        // 選択した情報。
        [SerializeField]
        private BattleCard _nowSelectedInfo = null;
        // ドラッグされた情報。
        [SerializeField]
        private BattleCard _nowDragedInfo = null;
                

        //////////////////////////////////////////手札に必要なオブジェクト/////////////////////////////////////
        //出撃箇所を選択しているときのカードのインデックス数。
        [SerializeField]
        private int _nowSelectHandIndex = -1;
        //ドラッグ出撃してるときのカードのインデックス数。
        [SerializeField]
        private int _nowDragHandIndex = -1;
        //手札
        [SerializeField][Header("Hand")]
        private UIBattleMyHand _myHandObject = null;
        //ドラッグキャンセルするとこ
        [SerializeField]
        private RectTransform _handDragSafetyZone = null;


        //////////////////////////////////Cost/////////////////////////////////
        //兵糧ゲージの幅
        [Header("Cost")]
        public int _costImageWidth = 320;
        //以前のコスト
        private float oldCost = -1;
        /// <summary>
        /// Canvas-space offset added to the dragged card icon after the finger correction. With the
        /// default (30, 60), a converted point of (0, -200) is placed at (30, -140).
        /// </summary>
        [SerializeField]
        private Vector2 dragHotIconAddPos = new Vector2(30f, 60f);


        //////////////////////////////大技に必要なオブジェクト//////////////////////////////
        [SerializeField][Header("Ougi")]
        private DDCustomButton _ougiButton = null;
        /// <summary>
        /// Hidden while the full-gauge glow is shown and restored when the glow goes away;
        /// UpdateOugiButton toggles it in step with _ougiGrowObject.
        /// </summary>
        [SerializeField]
        private Image _ougiMaskImage = null;
        /// <summary>
        /// Filled every frame to the ally ougi rate returned by getOugiRate; _ougiGrowImage below
        /// gets the same fill.
        /// </summary>
        [SerializeField]
        private Image _ougiGageImage = null;
        /// <summary>
        /// Glow object switched on once per full gauge by UpdateOugiButton and switched off when
        /// the ougi stops being usable.
        /// </summary>
        [SerializeField]
        private GameObject _ougiGrowObject = null;
        [SerializeField]
        private Image _ougiGrowImage = null;
        /// <summary>
        /// Area preview that follows the finger during an ougi drag. initStart replaces it with a
        /// fan sized to the ougi range, but only when createOugiInfo is set.
        /// </summary>
        [SerializeField]
        private PrimitiveFan _ougiAreaObject = null;

        //////////////////////////////ユーザーデータオブジェクト//////////////////////////////
        [SerializeField][Header("Name")]
        private TextMeshProUGUI _playerNameText = null;
        [SerializeField]
        private TextMeshProUGUI _playerRankText = null;
        [SerializeField]
        private TextMeshProUGUI _enemyNameText = null;
        [SerializeField]
        private TextMeshProUGUI _enemyRankText = null;

        //ポーズにするボタン
        [SerializeField][Header("PauseButton")]
        private CustomButton _pauseButton = null;

        /////////////////////////////////////////攻撃範囲表示オブジェクト/////////////////////////////////
        [SerializeField][Header("ActorAttackRange")]
        private PrimitiveFan _actorAttackRangeFan = null;

        ///////////////////////////////////////チュートリアルシステムに必要な変数//////////////////////////
        [SerializeField][Header("tutorial")]
        bool _tutorialMode = false;

        /// <summary>
        /// Shown only in the offline PROLOGUE_1 battle, where hand cards get no tap or drag
        /// handlers.
        /// </summary>
        [SerializeField]
        private GameObject _battleAutoWindow;

        //兵糧のUI
        [SerializeField]
        private TextMeshProUGUI _costText;
        /// <summary>
        /// One icon per provisions point. Whole points are filled fully and the current point by
        /// its fractional part. With the cap of 10 the code touches indices 0 to 9, so the array
        /// needs ten entries.
        /// </summary>
        [SerializeField]
        private Image[] _costIcons;
        /// <summary>
        /// Glow shown while provisions are at the cap of 10.
        /// </summary>
        [SerializeField]
        private GameObject _costGrow;

        //大技ゲージがまんたんかどうか
        private Boolean _viewOugiGrow = false;

        //大技ドラッグモードかどうか
        [SerializeField]
        private Boolean _ougiDragMode = false;

        //ドラッグすると　ゲームオブジェクトをまたいで配置できるマスク用のゲームオブジェクト
        [SerializeField]
        private RaycastMask _tutorialMaskObject = null;

        //ドラッグたたしてる時の座標
        [SerializeField]
        private Vector3 nowDragPos;

        /// <summary>
        /// Hand index of the card whose drag currently owns ddMode. Each icon's drag and drop
        /// handlers ignore events unless this matches their own index.
        /// </summary>
        public int ddIndex = -1;
        /// <summary>
        /// True from an accepted drag start until its drop. While it is set, a drag start on any
        /// other card is refused, so only one card is dragged at a time.
        /// </summary>
        public bool ddMode = false;


        /// <summary>
        /// The slot is filled in Start, so it stays empty until this component's first frame.
        /// </summary>
        private void Start()
        {
            GameManager.getInstance.UI.uiBattleFooter = this;
        }


        /// <summary>
        /// Clears the slot so GameManager does not keep pointing at a destroyed footer.
        /// </summary>
        private void OnDestroy()
        {
            GameManager.getInstance.UI.uiBattleFooter = null;
        }


        //BattleMainから呼ばれる初期化
        public void initStart()
        {
            //掴む時に表示されるオブジェクト、のエフェクト
            if (ground_pointer == null)
            {
                // Created from the Resources asset only when no pointer was assigned. It stays
                // hidden until a drag touches the stage.
                ground_pointer = Instantiate(Resources.Load("DummyPointer")) as GameObject;
                ground_pointer.SetActive(false);
                ShockParticle = ground_pointer.transform.Find("Shock").gameObject.GetComponent<ParticleSystem>();
            }


            // The ougi area fan and the three ougi drag handlers are set up only when the ally
            // ougi system reports createOugiInfo. Otherwise dragging the ougi button does nothing
            // here.
            if (GameManager.getInstance.battleManager.allyOugiSystem.createOugiInfo)
            {
                //大技範囲設置オブジェクトをあらかじめ追加しておく
                PrimitiveFan.createFan(null, (obj) =>
                {
                    // createFan hands the new object to this callback. The fan is sized to the
                    // ougi range and stays hidden until DragBegein_Ougi shows it.
                    _ougiAreaObject = obj.GetComponent<PrimitiveFan>();
                    _ougiAreaObject.SetInit(GameManager.getInstance.battleManager.allyOugiSystem.GetOugiRange());
                    obj.SetActive(false);
                });

                //大技の　ドラッグイベント追加
                _ougiButton.SetOnBegeinDragEvent(this.DragBegein_Ougi);
                _ougiButton.SetOnDragEvent(this.DragUpdate_Ougi);
                _ougiButton.SetOnEndDragEvent(this.DragEnd_Ougi);
            }

            // アクター攻撃範囲オブジェクトをあらかじめ追加しておく
            PrimitiveFan.createFan(null, (obj) =>
            {
                // Hidden here. The drag-begin handler sizes it from the dragged actor's job, and
                // the drag handler moves and shows it.
                _actorAttackRangeFan = obj.GetComponent<PrimitiveFan>();
                obj.SetActive(false);
            });


            //「編成」の作成
            m_hotIconList = new List<UIHotIcon>();
            //アクター生成
            m_allys = new ActorAlly[m_listCount];

            //手札を初期化する
            _myHandObject.Init(this);
            // The hand view receives this footer through Init, and SetInit then fills its slots
            // from the deck's current hand and next-card preview.
            BattleDeckSystem deckSys = GameManager.getInstance.battleManager.allyDeckSystem;
            _myHandObject.SetInit(deckSys.getHandData(), deckSys.getNextCard());
            //大技のボタンを押したとき
            _ougiButton.onClick.AddListener(()=>
            {
                PressOugiButton();
            });

            // BattleMain is looked up on the scene object named Base. Its tempBattleType decides
            // the tutorial and pause behaviour below.
            BattleMain bMain = GameObject.Find("Base").GetComponent<BattleMain>();
            //手札カードのボタン押す時にキャラ詳細部を開く。
            if(GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE)
            {
                // Offline battles other than PROLOGUE_1 and every non-offline battle get the same
                // per-card wiring: a tap opens openSquadView and a drag runs the initStartDD
                // handlers.
                if(bMain.tempBattleType != BATTLETYPE.PROLOGUE_1)
                {
                    List<UIHotIcon> icons = _myHandObject.GetHandCardObjectList();

                    //配置システム
                    for (int i = 0; i < icons.Count; i++)
                    {
                        // handID copies i so that each closure captures its own slot instead of
                        // the loop variable's final value.
                        int handID = i;
                        icons[handID].SetTapEvent(() =>
                        {
                            // The tap passes the icon's hotIconIndex as read at tap time, not the
                            // loop index.
                            openSquadView(icons[handID].hotIconIndex);
                        });

                        initStartDD(icons[handID], icons[handID].hotIconIndex);
                    }
                }
                else
                {
                    //初回チュートリアル
                    if(_battleAutoWindow != null)
                        _battleAutoWindow.SetActive(true);
                }
            }
            else
            {
                List<UIHotIcon> icons = _myHandObject.GetHandCardObjectList();

                //配置システム
                for (int i = 0; i < icons.Count; i++)
                {
                    int handID = i;
                    icons[handID].SetTapEvent(() =>
                    {
                        openSquadView(icons[handID].hotIconIndex);
                    });

                    initStartDD(icons[handID], icons[handID].hotIconIndex);
                }
            }

            // オンバトルの場合はポーズを無効化する
            if(GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
            {
                // Online battles always hide the pause button. Offline battles hide it too unless
                // BattleMain's tempBattleType is also OFFLINE, and only then does pressing it call
                // PauseBattle(true).
                if(_pauseButton != null)
                {
                    _pauseButton.gameObject.SetActive(false);
                }
            }
            else if(bMain.tempBattleType != BATTLETYPE.OFFLINE)
            {
                if(_pauseButton != null)
                {
                    _pauseButton.gameObject.SetActive(false);
                }
            }
            else
            {
                _pauseButton.onClick.AddListener(() =>
                {
                    bMain.PauseBattle(true);
                });
            }

            // Fills the cost icons once, so the first frame already shows the current provisions.
            InitUICost();

            //ユーザーの名前・レートを設定
            string pName = GameManager.getInstance.user.name;
            int pRank = GameManager.getInstance.user.level;
            string eName = GameManager.getInstance.battleManager.enemyUserData.name;
            int eRank = GameManager.getInstance.battleManager.enemyUserData.level;
            SetBattleUserData(pName, pRank, eName, eRank);

            // 本編成更新
            Observable.FromMicroCoroutine(updateSquad, false, FrameCountType.Update)
                .Subscribe(_ => { })
                .AddTo(this)
                ;
        }

        /// <summary>
        /// Both ranks are written as plain integers. initStart passes the local user and
        /// battleManager.enemyUserData.
        /// </summary>
        public void SetBattleUserData(string pName, int pRank, string eName, int eRank)
        {
            _playerNameText.text = pName;
            _playerRankText.text = ""+pRank;
            _enemyNameText.text = eName;
            _enemyRankText.text = "" + eRank;
        }

       public void PlayAnim(ARMY army, int usedPoint)
        {
            // ALLY picks the ally floating text. Every other ARMY value, including NONE, plays the
            // enemy one. The used amount is shown as a plain integer.
            var anim = (army == ARMY.ALLY) ? _animAllybringProvisions : _animEnemybringProvisions;
            anim.PlayAnim("" + usedPoint);
        }

        //アクターの情報一覧を開く関数
        /// <summary>
        /// "The user pressed an actor button from the ally team."
        /// </summary>
        /// <param name="idx">
        /// Index of the card in the hand.
        /// </param>
        public void openSquadView(int idx)
        {
            //前回の選択アニメーションを戻しての
            clearSelectAnimation();

            //選択した情報を保存
            BattleCard card = GameManager.getInstance.battleManager.allyDeckSystem.getHandData()[idx];

            // The card and its hand slot are remembered for InvokePointSortieActor, which uses
            // them when no qualifying drag card is present.
            _nowSelectedInfo = card;
            _nowSelectHandIndex = idx;

            float allyBringProvisions = GameManager.getInstance.battleManager.bringProvitionsSystem.allyBringProvisions;
            // Example: with 2.5 provisions, a cost-3 card starts no spawn-area display.
            // EndPointSortieActor only clears the mode when no card is selected, and a card was
            // just stored above, so the mode is left as it was.
            if (allyBringProvisions < card.activateCost)
            {
                EndPointSortieActor();
            }
            else
            {
                StartPointSortieActor();
            }
        }

        //味方の情報をセット
        /// <summary>
        /// Sets the reference to the ally, if it isnt set.
        /// </summary>
        /// <param name="idx">The index of the ally we want to set.</param>
        /// <param name="actor">The reference to the Ally Actor.</param>
        public void setAlly(int idx, ActorAlly actor)
        {
            // Only the first actor per index is stored and given a click listener, so a repeated
            // call for the same slot neither replaces the actor nor stacks listeners.
            // m_hotIconList must already hold an icon at idx.
            if (m_allys[idx] == null)
            {
                m_allys[idx] = actor;

                // Trigger TouchEvent when the Squad Button is clicked.
                m_hotIconList[idx].m_selectButton.onClick.AddListener(() =>
                { 
                    setTouchEvent(idx); 
                });
            }
        }

        //Squadが押された時のイベント
        /// <summary>
        /// Handles a tap on the squad button.
        /// </summary>
        /// <param name="idx">Index of the squad.</param>
        private void setTouchEvent(int idx)
        {
            // Taps are ignored until an actor exists for the slot, and also while the game state
            // does not allow battle control.
            if (m_allys[idx] == null)
            {
                return;
            }

            if (!GameManager.getInstance.state.isBattleControll())
                return;

            if (m_allys[idx].isStandby)
            {
                
            }
            else if (m_allys[idx].isDead)
            {
              
            }
        }

        //選択された時のアニメーションとか
        private void clearSelectAnimation()
        {
            
        }

        private IEnumerator updateSquad()
        {
            // Keeps looping for as long as the subscription made in initStart lives; AddTo(this)
            // disposes it together with this component. Each yield of null waits one Update frame.
            while (true)
            {
                _myHandObject.UpdateHand();
                updateUIFooter();


                yield return null;
            }
        }

        #region HotIconの座標を参照する関数
        /// <summary>
        /// Gets the position of the hot icon.
        /// </summary>
        /// <param name="deckIdx">The deck index of the hot icon.</param>
        /// <returns>Local position of the hot icon.</returns>
        public Vector3 getHotIconPosition(int deckIdx)
        {
            // deckIdx indexes m_hotIconList directly, so it must be below the number of icons
            // added to that list.
            return m_hotIconList[deckIdx].transform.localPosition;
        }
        #endregion

        #region コストの初期化
        /// <summary>
        /// Initialize UI Cost.
        /// </summary>
        public void InitUICost()
        {
            // Every icon is cleared first, so points lost since the last call show as empty.
            for(int i = 0; i < _costIcons.Length;i++)
            {
                _costIcons[i].fillAmount = 0f;
            }

            float nowCost = GameManager.getInstance.battleManager.bringProvisions;
            float costMax = 10f;
            // Example: 3.4 provisions gives nowCostInt 3 and nowCostFloat 0.4. Icons 0 to 2 become
            // full, the text reads 3, and icon 3 is filled to 40 percent.
            int nowCostInt = (int)nowCost;
            float nowCostFloat = nowCost - nowCostInt;
            for (int i = 0; i < nowCostInt;i++)
            {
                _costIcons[i].fillAmount = 1f;
            }
            _costText.text = "" + nowCostInt;

            // At 10 or more, the whole icons are already full and the glow is shown. Returning
            // here skips the partial-icon step.
            if(nowCostInt >= costMax)
            {
                if(!_costGrow.activeSelf)
                {
                    _costGrow.SetActive(true);
                }
                return;
            }

            // Below the cap the glow is hidden again.
            if (_costGrow.activeSelf)
            {
                _costGrow.SetActive(false);
            }

            _costIcons[nowCostInt].fillAmount = nowCostFloat;
        }
        #endregion

        #region ゲージ類の関数
        /// <summary>ゲージ類の更新</summary>
        private void updateUIFooter()
        {
            UpdateCostText();
            UpdateOugiButton();
        }
        
        /// <summary>
        /// Called every frame from updateUIFooter. A full rebuild through InitUICost happens only
        /// when the whole-number part differs from oldCost. On other frames only the text and the
        /// partial icon change.
        /// </summary>
        public void UpdateCostText()
        {
            float nowBringProvisions = 0;
            float costMax = 0;

            nowBringProvisions = GameManager.getInstance.battleManager.bringProvisions;
            costMax = 10f;

            int nowCostInt = (int)nowBringProvisions;
            float nowCostFloat = nowBringProvisions - nowCostInt;
            
            if(nowCostInt != oldCost)
            {
                InitUICost();
            }

            _costText.text = "" + nowCostInt;

            //コスト最大なら一つ前のをMAXにしない
            if (nowCostInt >= costMax)
            {
                // Example: at 10.0 provisions nowCostInt is 10, so icon 9, the tenth, is forced
                // full. The method returns before oldCost is written.
                _costIcons[nowCostInt-1].fillAmount = 1f;
                return;
            }

            _costIcons[nowCostInt].fillAmount = nowCostFloat;

            // Stored after the partial fill so the next frame can compare whole points. For
            // example, moving from 3.9 to 4.1 triggers exactly one InitUICost.
            oldCost = nowCostInt;
        }

        /// <summary>大技の状態を更新</summary>
        public void UpdateOugiButton()
        {
            //使用可能かどうかの更新（進行度だけ見てる）
            if (GameManager.getInstance.battleManager.allyOugiSystem.isCoolTime)
            {
                // The button is disabled exactly while the ougi system is cooling down, regardless
                // of gauge progress.
                _ougiButton.interactable = false;
            }
            else
            {
                _ougiButton.interactable = true;
            }


            //進行度を取得する
            float nowRate = GameManager.getInstance.battleManager.allyOugiSystem.getOugiRate();
            //ゲージを更新する
            _ougiGageImage.fillAmount = nowRate;
            // Gauge and glow image share one fill value, so the glow always matches the gauge.
            _ougiGrowImage.fillAmount = nowRate;

            //ゲージ溜まったら
            if(GameManager.getInstance.battleManager.allyOugiSystem.checkUseOugi())
            {
                //前回ゲージmaxでなくて
                //現在のクールタイムでない場合
                if (!_viewOugiGrow && !GameManager.getInstance.battleManager.allyOugiSystem.isCoolTime)
                {
                    //光った演出のゲームオブジェ追加
                    _ougiGrowObject.SetActive(true);
                    // _viewOugiGrow makes the switch happen once per full gauge instead of every
                    // frame. The glow turns on only when the ougi is usable and not cooling down.
                    _ougiMaskImage.gameObject.SetActive(false);
                    _viewOugiGrow = true;
                }
            }
            else
            {
                //前回ゲージmaxだったら
                if (_viewOugiGrow)
                {
                    // Reverts to the mask as soon as checkUseOugi reports false.
                    _ougiGrowObject.SetActive(false);
                    _ougiMaskImage.gameObject.SetActive(true);
                    _viewOugiGrow = false;
                }
            }

        }
        #endregion





        #region HPゲージを処理する関数
        /// <summary>
        /// Instantiates the flag object the given amount of times.
        /// </summary>
        /// <param name="num">The amount of flags we want to spawn.</param>
        public void createFlag(int num)
        {
            // Each call starts a new list of num flags parented under m_flagParent. Each flag is
            // named after the template plus its index, for example the template name followed by
            // 0, 1 and 2 for num 3. Each call adds num to m_flagCount.
            m_flags = new List<Image>();
            for (int i = 0; i < num; i++)
            {
                //旗を生成
                GameObject createFlag = Instantiate(m_flagObject);
                //親子関係を決める
                createFlag.transform.SetParent(m_flagParent.transform, false);
                createFlag.SetActive(true);
                //オブジェクトの名前を決める
                createFlag.name = m_flagObject.name + i.ToString();
                //生成した旗をImageを取得してリストに保管
                m_flags.Add(createFlag.GetComponent<Image>());
                //生成した旗の数をリストしておく
                m_flagCount++;
            }
        }

        /// <summary>
        /// Sets the color to the flag.
        /// </summary>
        /// <param name="idx">Index of the flag we want to change.</param>
        /// <param name="army">The Faction of the flag.</param>
        public void setFlagColor(int idx, ARMY army)
        {
            // Indexes at or past m_flagCount are ignored. The colour for the army comes from
            // GameManager.armyColor.
            if (idx >= m_flagCount)
            {
                return;
            }
            Color color = GameManager.getInstance.armyColor(army);
            m_flags[idx].color = color;
        }
        #endregion


        #region 大技ボタン関連の関数

        //外部で使用しないよう　ドラッグイベント破棄推奨
        //大技ボタンが押されたときの処理
        public void PressOugiButton()
        {
            //新ドラッグシステムになってからは何も起こらない
        }

        //ドラッグ開始した時に発生するできごと
        public void DragBegein_Ougi(PointerEventData pointData)
        {
            // A drag started during cooldown leaves _ougiDragMode false, so the update and end
            // handlers ignore the rest of that drag.
            if (GameManager.getInstance.battleManager.allyOugiSystem.isCoolTime)
            {
                return;
            }

            _ougiDragMode = true;

            //範囲を教えるオブジェクトを表示する
            _ougiAreaObject.gameObject.SetActive(true);
        }
        //ドラッグした時に発生するできごと
        public void DragUpdate_Ougi(PointerEventData pointData)
        {
            if (!_ougiDragMode)
            {
                return;
            }

            RaycastHit hit;
            // The screen point is cast from the main camera against only the BattleStage layer
            // with unlimited distance. A miss leaves the preview where it was.
            Ray ray = GameManager.getInstance.MainCamera.ScreenPointToRay(pointData.position);
            if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("BattleStage")))
            {
                //範囲を教えるオブジェクトをドラッグ位置に合わせる
                _ougiAreaObject.gameObject.transform.position = new Vector3(hit.point.x, 0.1f, hit.point.z);
            }
        }
        //ドラッグした時に発生するできごと
        public void DragEnd_Ougi(PointerEventData pointData)
        {
            // Also ignores the end of a drag that began during cooldown.
            if (!_ougiDragMode)
            {
                return;
            }

            //範囲を教えるオブジェクトを非表示にする
            _ougiAreaObject.gameObject.SetActive(false);

            RaycastHit hit;
            Ray ray = GameManager.getInstance.MainCamera.ScreenPointToRay(pointData.position);
            // The ougi fires only if the release point hits the stage, aimed at the hit's x and z
            // at a fixed height of 0.1. The preview is hidden and drag mode cleared either way, so
            // releasing off the stage cancels the ougi.
            if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("BattleStage")))
            {
                //大技の発動
                GameManager.getInstance.battleManager.allyOugiSystem.UseOugi(new Vector3(hit.point.x, 0.1f, hit.point.z));

            }

            _ougiDragMode = false;
        }
        #endregion

        #region チュートリアルのオブジェクト関連の変数
        /// <summary>
        /// Calls PauseBattle with false, whereas the pause button passes true. It then starts the
        /// mask coroutine, which stores the mask's RaycastMask when the callback runs.
        /// _tutorialMode is set at once, so a drop before that callback checks whatever mask is
        /// already stored, and deploys nothing if none is.
        /// </summary>
        public void CreateTutorialMask(int maskIndex)
        {
            BattleMain bMain = GameObject.Find("Base").GetComponent<BattleMain>();
            bMain.PauseBattle(false);
            StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.BATTLE, maskIndex, (obj) =>
            {
                _tutorialMaskObject = obj.GetComponent<RaycastMask>();
            }));

            _tutorialMode = true;
        }

        /// <summary>
        /// Restarts the battle and hides the mask; InvokePointSortieActor calls this after a
        /// deployment in tutorial mode. _tutorialMaskObject keeps its last value.
        /// </summary>
        public void RemoveTutorialMask()
        {
            BattleMain bMain = GameObject.Find("Base").GetComponent<BattleMain>();
            bMain.ReStartBattle();
            TutorialController.instance.hideTutorialMask();
            _tutorialMode = false;
        }
        #endregion

        #region ドラッグとドロップに必要な変数

        //initStart後に実際に登録する。
        public void initStartDD(UIHotIcon icon , int idx)
        {
            // The icon's select button is cast to DDCustomButton, which throws if it is any other
            // Button type. All three handlers capture idx.
            Button btn = icon.m_selectButton;
            DDCustomButton dd = (DDCustomButton)btn;

            dd.SetOnBegeinDragEvent((pointData) =>
            {
                //選択したアクターの情報
                BattleCard info = GameManager.getInstance.battleManager.allyDeckSystem.getHandData()[idx];

                // A drag is accepted only if no other drag is in progress and the card's cost is
                // within the current bringProvisions. For example, a cost-4 card is refused at 3.9
                // provisions.
                if (ddMode)
                    return;

                if (info.activateCost > GameManager.getInstance.battleManager.bringProvisions)
                    return;

                // From here this icon owns the drag: ddIndex and _nowDragHandIndex point to its
                // slot, and _nowDragedInfo points to its card.
                ddMode = true;

                ddIndex = idx;
                _nowDragedInfo = info;
                _nowDragHandIndex = idx;

                //アクター範囲に出すオブジェクトの生成
                BattleRangeInfo rangeInfo = new BattleRangeInfo();
                MasterJobInfo param = new MasterJobInfo();
                // The range preview uses the maximum attack range of the hero behind the card's
                // deckIndex. A job type missing from dicJobInfo falls back to the ASHIGARU entry.
                JOBTYPE jType = GameManager.getInstance.battleManager.allyUserData.GetHeroInfo(_nowDragedInfo.deckIndex).jobType;
                if (GameManager.getInstance.master.dicJobInfo.ContainsKey(jType) == true)
                {
                    param = GameManager.getInstance.master.dicJobInfo[jType];
                }
                else
                {
                    param = GameManager.getInstance.master.dicJobInfo[JOBTYPE.ASHIGARU];
                }
                rangeInfo.SetInit(RANGETYPE.FAN, param.atkRangeMax, 360, 0);
                _actorAttackRangeFan.SetInit(rangeInfo);

                //出撃箇所を表示する
                StartPointSortieActor();

                //カードとかをちょっとだけ透明にしておく。
                _myHandObject.UpdateIconAlpha(_nowDragHandIndex, 0.2f);
            });

            dd.SetOnDragEvent((pointData) =>
            {
                //選択したアクターの情報
                if (ddIndex != idx || !ddMode)
                    return;

                //実際の座標計算
                RaycastHit hit;
                // The finger point is first lifted by GetHotIconDragPosition. It is then converted
                // into _canvasRect local space through the UI camera to place the icon. The same
                // lifted screen point is used for the stage ray.
                Vector2 overB = GetHotIconDragPosition(pointData.position);
                Vector2 fixedScreenPosition = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRect, overB, GameManager.getInstance.UICamera, out fixedScreenPosition);
                fixedScreenPosition += dragHotIconAddPos;
                //実際の画面にあてているところの情報を取得
                Ray ray = GameManager.getInstance.MainCamera.ScreenPointToRay(overB);

                //キャンセル判定座標内にいたら地面ポインターとレンジフアンオブジェクトをオフにしてドラッグした場所のを値にも入っていないようにしておく
                if (CheckHandDragCancel(fixedScreenPosition))
                {
                    // Inside the cancel zone above the hand, the icon snaps back and turns opaque,
                    // and both previews are hidden. nowDragPos is parked at (500, 500, 500), so
                    // the drop handler samples the NavMesh from there instead of from the last
                    // stage hit.
                    _myHandObject.ResetIconPosition(_nowDragHandIndex);
                    _myHandObject.UpdateIconAlpha(_nowDragHandIndex,1f);

                    ground_pointer.SetActive(false);
                    _actorAttackRangeFan.gameObject.SetActive(false);
                    nowDragPos = new Vector3(500f, 500f, 500f);
                }
                else
                {
                    //前と同じポジションの演出。
                    _myHandObject.UpdateIconAlpha(_nowDragHandIndex, 0.2f);
                    _myHandObject.UpdateIconPosition(_nowDragHandIndex, fixedScreenPosition);      

                    // Outside the zone, the icon follows the finger at 20 percent opacity, and the
                    // stage ray decides whether the previews show.
                    if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("BattleStage")))
                    {
                        //一応値持っておく
                        nowDragPos = hit.point;

                        //地面にポインター入れる
                        ground_pointer.SetActive(true);

                        //探索
                        bool inSpawnArea = false;
                        // The search stops at the first spawn area that contains the point. When
                        // none does, CorrectlyPointer moves the point onto spawn-area edges before
                        // the previews are placed.
                        foreach (var actor in GameManager.getInstance.battleActorManager.spawnAreaActors)
                        {
                            inSpawnArea = actor.HitSpawnArea(nowDragPos, ARMY.ALLY);
                            if (inSpawnArea)
                            {
                                break;
                            }
                        }
                        //色を決める
                        Color color = new Color32(0, 0, 255, 64);
                        if (!inSpawnArea)
                        {
                            nowDragPos = CorrectlyPointer(nowDragPos);
                        }

                        //座標を変えて
                        ground_pointer.transform.position = new Vector3(nowDragPos.x, 0.1f, nowDragPos.z);

                        //色を変える
                        GradientColorKey[] gckeys = new GradientColorKey[2];
                        // Color keys take only the RGB of the blue colour. The alpha keys make the
                        // shock particles fade in from 0 to 1 over their lifetime.
                        gckeys[0] = new GradientColorKey(color, 0.0f);
                        gckeys[1] = new GradientColorKey(color, 1.0f);
                        GradientAlphaKey[] gakeys = new GradientAlphaKey[2];
                        gakeys[0] = new GradientAlphaKey(0.0f, 0.0f);
                        gakeys[1] = new GradientAlphaKey(1.0f, 1.0f);
                        var gradient = new Gradient();
                        gradient.SetKeys(gckeys, gakeys);
                        var col = ShockParticle.colorOverLifetime;
                        col.color = gradient;

                        //アクター攻撃範囲も値に入ってるところに合わせる
                        _actorAttackRangeFan.gameObject.transform.position = new Vector3(nowDragPos.x, 0.1f, nowDragPos.z);
                        if (!_actorAttackRangeFan.gameObject.activeSelf)
                        {
                            _actorAttackRangeFan.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // A miss hides both previews but leaves nowDragPos at the last hit, and
                        // the drop handler still uses that position.
                        ground_pointer.SetActive(false);
                        _actorAttackRangeFan.gameObject.SetActive(false);
                    }
                }
            });

            dd.SetOnEndDragEvent((pointData) =>
            {
                //選択したアクターの情報
                if (ddIndex != idx || !ddMode)
                    return;
                
                // The drop uses nowDragPos from the last drag update, already snapped by
                // CorrectlyPointer, and not the release point itself.
                var hit = default(RaycastHit);
                Vector3 nowPos = nowDragPos;
                if (_tutorialMode)
                {
                    var overB = (Vector3)GetHotIconDragPosition(pointData.position);

                    NavMeshHit navhit;
                    // In tutorial mode, deploying requires a stored mask that reports the lifted
                    // release point as not a valid raycast location. Otherwise the drop deploys
                    // nothing.
                    if (_tutorialMaskObject != null && !_tutorialMaskObject.IsRaycastLocationValid((Vector2)overB, null))
                    {
                        if (NavMesh.SamplePosition(nowPos, out navhit, 10f, -1))
                        {
                            InvokePointSortieActor(navhit.position);
                        }
                    }
                }
                else
                {
                    NavMeshHit navhit;
                    // The point moves to the closest NavMesh position within 10 units over all
                    // areas (mask -1). If no position is found, nothing is deployed.
                    if (NavMesh.SamplePosition(nowPos, out navhit, 10f, -1))
                    {
                        InvokePointSortieActor(navhit.position);
                    }
                }


                //前のところに戻す作業。
                _myHandObject.ResetIconPosition(_nowDragHandIndex);
                _myHandObject.UpdateIconAlpha(_nowDragHandIndex, 1f);

                //入れたところを戻す
                ground_pointer.SetActive(false);
                _actorAttackRangeFan.gameObject.SetActive(false);
                nowDragPos = new Vector3(500f, 500f, 500f);

                // Clearing ddMode and the drag data lets another card start a drag.
                // EndPointSortieActor then ends the spawn-area display only if no tapped card is
                // pending.
                ddMode = false;
                _nowDragedInfo = null;
                _nowDragHandIndex = -1;
                
                EndPointSortieActor();
            });
        }

        /// <summary>
        /// rectPos is in _canvasRect local space, as produced by the drag handler. A point cancels
        /// when it lies below the zone's local y plus half its height. Example: a zone at y -400
        /// with height 200 gives a limit of -300, so a point at y -320 cancels. A missing zone
        /// never cancels.
        /// </summary>
        public bool CheckHandDragCancel(Vector3 rectPos)
        {
            if (_handDragSafetyZone == null) return false;

            //上に上げる長さ
            Vector3 localPos = _handDragSafetyZone.localPosition;

            //サイズ計算
            Vector2 size = _handDragSafetyZone.sizeDelta;
            size /= 2;

            if (rectPos.y < localPos.y + size.y)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Snaps a stage point to spawn-area edges for the local army. For ALLY, areas whose X
        /// check passes give the highest top edge not above the point and the lowest bottom edge.
        /// Areas whose Z check passes give the smallest left and largest right edge. Over every
        /// area, it also tracks the lowest bottom edge and the highest top edge, each with an x
        /// extent. ENEMY mirrors every comparison.
        /// </summary>
        public Vector3 CorrectlyPointer(Vector3 pointer)
        {
            ARMY army = GetMyARMY();
            // Every tracker starts at the extreme that this army's first comparison always
            // accepts, which is why ALLY and ENEMY swap MaxValue and MinValue.
            float outsideMinX = (army == ARMY.ALLY ? float.MaxValue : float.MinValue);
            float outsideMaxX = (army == ARMY.ALLY ? float.MinValue : float.MaxValue);
            float outsideDownMinX = (army == ARMY.ALLY ? float.MaxValue : float.MinValue);
            float outsideDownMaxX = (army == ARMY.ALLY ? float.MinValue : float.MaxValue);
            float outsideDownZ = (army == ARMY.ALLY ? float.MaxValue : float.MinValue);
            float outsideUpZ = (army == ARMY.ALLY ? float.MinValue : float.MaxValue);
            float insideUpZ = (army == ARMY.ALLY ? float.MinValue : float.MaxValue);
            float insideDownZ = (army == ARMY.ALLY ? float.MaxValue : float.MinValue);
            float insideMinX = (army == ARMY.ALLY ? float.MaxValue : float.MinValue);
            float insideMaxX = (army == ARMY.ALLY ? float.MinValue : float.MaxValue);

            bool inRange = false;
            bool inRange2 = false;
            foreach (var actor in GameManager.getInstance.battleActorManager.spawnAreaActors)
            {
                var upz     = actor.length.GetSpawnArea_UpZ(army);
                var downz   = actor.length.GetSpawnArea_DownZ(army);
                var leftx   = actor.length.GetSpawnArea_LeftX(army);
                var rightx  = actor.length.GetSpawnArea_RightX(army);
                // inRange records a z edge taken from an X-overlapping area. For ALLY the
                // bottom-edge test always passes on the first such area, so any X overlap sets it.
                if (true == actor.length.CheckSpawnArea_X(army, pointer))
                {
                    if(army == ARMY.ALLY)
                    {
                        if ((insideUpZ <= upz) && (upz <= pointer.z))
                        {
                            insideUpZ = upz;
                            inRange = true;
                        }

                        if (downz <= insideDownZ)
                        {
                            insideDownZ = downz;
                            inRange = true;
                        }
                    }
                    else
                    {
                        if ((insideUpZ >= upz) && (upz >= pointer.z))
                        {
                            insideUpZ = upz;
                            inRange = true;
                        }

                        if (downz >= insideDownZ)
                        {
                            insideDownZ = downz;
                            inRange = true;
                        }
                    }
                }

                // inRange2 records x edges taken from areas whose Z check passes.
                if (true == actor.length.CheckSpawnArea_Z(army, pointer))
                {
                    if(army == ARMY.ALLY)
                    {
                        if (leftx <= insideMinX)
                        {
                            insideMinX = leftx;
                            inRange2 = true;
                        }
                        if (rightx >= insideMaxX)
                        {
                            insideMaxX = rightx;
                            inRange2 = true;
                        }
                    }
                    else
                    {
                        if (leftx >= insideMinX)
                        {
                            insideMinX = leftx;
                            inRange2 = true;
                            
                        }
                        if (rightx <= insideMaxX)
                        {
                            insideMaxX = rightx;
                            inRange2 = true;
                        }
                    }
                }

                // This outside tracking runs for every area regardless of the two checks. A
                // strictly lower bottom edge (or higher top edge) replaces the stored x extent,
                // and an equal one may update it.
                if (army == ARMY.ALLY)
                {
                    if (outsideDownZ >= downz)
                    {
                        if (outsideDownZ == downz)
                        {
                            if (outsideMinX >= leftx)
                            {
                                outsideDownMinX = leftx;
                            }

                            if (outsideMaxX <= rightx)
                            {
                                outsideDownMaxX = rightx;
                            }
                        }
                        else
                        {
                            outsideDownMinX = leftx;
                            outsideDownMaxX = rightx;
                        }

                        outsideDownZ = downz;
                    }


                    if (outsideUpZ <= upz)
                    {
                        if (outsideUpZ == upz)
                        {
                            if (outsideMinX >= leftx)
                            {
                                outsideMinX = leftx;
                            }

                            if (outsideMaxX <= rightx)
                            {
                                outsideMaxX = rightx;
                            }
                        }
                        else
                        {
                            outsideMinX = leftx;
                            outsideMaxX = rightx;
                        }
                        outsideUpZ = upz;
                    }
                }
                else
                {
                    if (outsideDownZ <= downz)
                    {
                        if(outsideDownZ == downz)
                        {
                            if(outsideMinX <= leftx)
                            {
                                outsideDownMinX = leftx;
                            }

                            if(outsideMaxX >= rightx)
                            {
                                outsideDownMaxX = rightx;
                            }
                        }
                        else
                        {
                            outsideDownMinX = leftx;
                            outsideDownMaxX = rightx;
                        }

                        outsideDownZ = downz;
                    }


                    if (outsideUpZ >= upz)
                    {
                        if (outsideUpZ == upz)
                        {
                            if (outsideMinX <= leftx)
                            {
                                outsideMinX = leftx;
                            }

                            if (outsideMaxX >= rightx)
                            {
                                outsideMaxX = rightx;
                            }
                        }
                        else
                        {
                            outsideMinX = leftx;
                            outsideMaxX = rightx;
                        }
                        outsideUpZ = upz;
                    }
                }
            }

            // Example for ALLY with one area (top 10, bottom 0, x from -5 to 5) and pointer (8, y,
            // 20), where both checks fail: the outside trackers become bottom 0 and top 10, each
            // with x -5 and 5. Since 0 is not >= 20, the top edge is used and z becomes 10. Since
            // -5 is not >= 8, x becomes 5, giving (5, y, 10).
            float correctlyX = pointer.x;
            float correctlyZ = pointer.z;
            if (!inRange && !inRange2)
            {
                if (army == ARMY.ALLY)
                {
                    if (outsideDownZ >= pointer.z)
                    {
                        correctlyZ = outsideDownZ;
                        if (outsideMinX >= pointer.x)
                        {
                            correctlyX = outsideDownMinX;
                        }
                        else
                        {
                            correctlyX = outsideDownMaxX;
                        }
                    }
                    else
                    {
                        correctlyZ = outsideUpZ;
                        if (outsideMinX >= pointer.x)
                        {
                            correctlyX = outsideMinX;
                        }
                        else
                        {
                            correctlyX = outsideMaxX;
                        }
                    }
                }
                else
                {
                    if (outsideDownZ <= pointer.z)
                    {
                        correctlyZ = outsideDownZ;
                        if (outsideMinX <= pointer.x)
                        {
                            correctlyX = outsideDownMinX;
                        }
                        else
                        {
                            correctlyX = outsideDownMaxX;
                        }
                    }
                    else
                    {
                        correctlyZ = outsideUpZ;
                        if (outsideMinX <= pointer.x)
                        {
                            correctlyX = outsideMinX;
                        }
                        else
                        {
                            correctlyX = outsideMaxX;
                        }
                    }
                }
            }
            else
            {
                // With an inside hit, only the flagged axes move. Example for ALLY with the same
                // area, X check true, Z check false and pointer z 20: insideUpZ is 10 and
                // insideDownZ is 0. Since 0 is not >= 20, z becomes 10, and x keeps the pointer's
                // value.
                if (army == ARMY.ALLY)
                {
                    if (inRange)
                    {
                        if (insideDownZ >= pointer.z)
                        {
                            correctlyZ = insideDownZ;
                        }
                        else
                        {
                            correctlyZ = insideUpZ;
                        }
                    }

                    if (inRange2)
                    {
                        if (insideMinX >= pointer.x)
                        {
                            correctlyX = insideMinX;
                        }
                        else
                        {
                            correctlyX = insideMaxX;
                        }
                    }
                }
                else
                {
                    if (inRange)
                    {
                        if (insideDownZ <= pointer.z)
                        {
                            correctlyZ = insideDownZ;
                        }
                        else
                        {
                            correctlyZ = insideUpZ;
                        }
                    }

                    if (inRange2)
                    {
                        if (insideMinX <= pointer.x)
                        {
                            correctlyX = insideMinX;
                        }
                        else
                        {
                            correctlyX = insideMaxX;
                        }
                    }
                }
            }

            // The y component is passed through unchanged; callers flatten it to 0.1 when placing
            // previews.
            return new Vector3(correctlyX, pointer.y, correctlyZ);
        }

        /// <summary>
        /// Offline, the local side is always ALLY. Online, it comes from the PvP start message: the
        /// host UID maps to ALLY, the guest to ENEMY, and a user matching neither gets NONE.
        /// CorrectlyPointer handles NONE with the ENEMY comparisons.
        /// </summary>
        public ARMY GetMyARMY()
        {
            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE)
            {
                return ARMY.ALLY;
            }
            long userID = GameManager.getInstance.user.userInfo.userID;
            if (BattleNetworkSystem.getInstance.pvpBattleStartRcvMessage.PvPBattleInfo.Host.UID == userID)
            {
                return ARMY.ALLY;

            }
            else if (BattleNetworkSystem.getInstance.pvpBattleStartRcvMessage.PvPBattleInfo.Guest.UID == userID)
            {
                return ARMY.ENEMY;
            }
            return ARMY.NONE;
        }
        #endregion

        #region ドラッグ時のHotIcon調整座標算出関数

        /// <summary>指定座標を指の少し上に補正した座標を返します。</summary>
        public Vector2 GetHotIconDragPosition(Vector2 dragPos)
        {
            // Only the y offset is non-zero, so the width scale has no effect. The 30 px is
            // relative to a 960 px tall reference, so a 1920 px tall screen lifts the point by 60
            // px.
            Vector2 addFingerPixel = new Vector2(0, 30f);
            float uiBaseWidthZoomRateLog = Screen.width / 540f;
            float uiBaseHeightZoomRateLog = Screen.height / 960f;

            addFingerPixel.x *= uiBaseWidthZoomRateLog;
            addFingerPixel.y *= uiBaseHeightZoomRateLog;

            dragPos += addFingerPixel;

            return dragPos;
        }

        #endregion

        #region 出撃可能箇所に表示する処理の関数関連
        public void StartPointSortieActor()
        {
            //表示が出来るのであればコルーチンを呼び出す
            //すでに表示中の可能性があるので
            //フラグを調べてコルーチンを呼ぶ必要がある
            if (GameManager.getInstance.battleManager.pointSortieMode)
            {
                // Returning while the mode is already on keeps a second display coroutine from
                // starting. With neither a tapped nor a dragged card, nothing starts.
                return;
            }

            if (_nowSelectedInfo != null)
            {
                StartCoroutine(PointerSortieMode());
            }
            else if (_nowDragedInfo != null)
            {
                StartCoroutine(PointerSortieMode());
            }
        }

        public void InvokePointSortieActor(Vector3 point)
        {
            //コルーチンの表示終了
            BattleCard needData = null;
            int handIndex = -1;
            // A drag in progress wins over a tapped card only when the dragged card's hero has a
            // non-empty objectID. Otherwise the tapped card and its slot are used.
            if (_nowDragedInfo == null)
            {
                needData = _nowSelectedInfo;
                handIndex = _nowSelectHandIndex;
            }
            else
            {
                HeroInfo drHeroInfo = GameManager.getInstance.battleManager.allyUserData.GetHeroInfo(_nowDragedInfo.deckIndex);
                if (drHeroInfo.objectID != String.Empty)
                {
                    needData = _nowDragedInfo;
                    handIndex = _nowDragHandIndex;
                }
                else
                {
                    needData = _nowSelectedInfo;
                    handIndex = _nowSelectHandIndex;
                }
            }

            ground_pointer.SetActive(false);


            bool inRange = false;
            // Only the first spawn area containing the point is tried. If PlayCard returns false,
            // the loop stops and the hand is untouched. On success, the card leaves the hand view
            // and the deck at handIndex, both selections are cleared, any tutorial mask is removed
            // and the sortie display ends. A point outside every area plays nothing.
            foreach (var actor in GameManager.getInstance.battleActorManager.spawnAreaActors)
            {
                inRange = actor.HitSpawnArea(point, ARMY.ALLY);
                if (inRange)
                {
                    if (needData.PlayCard(point) == false)
                    {
                        break;
                    }

                    BattleDeckSystem deckSys = GameManager.getInstance.battleManager.allyDeckSystem;
                    // The hand view and the deck remove the same slot, the view first.
                    _myHandObject.UseCard(handIndex);
                    deckSys.UseCard(handIndex);
                    
                    _nowSelectedInfo = null;
                    _nowDragedInfo = null;

                    //tutorialモード終了
                    if(_tutorialMode)
                    {
                        RemoveTutorialMask();
                    }
                    
                    EndPointSortieActor();
                    break;
                }
            }
        }

        /// <summary>
        /// Refills hand slot index in the view with the deck's card for that slot, then refreshes
        /// the next-card preview.
        /// </summary>
        public void HandUpdate(int index)
        {
            BattleDeckSystem deckSys = GameManager.getInstance.battleManager.allyDeckSystem;
            _myHandObject.DrawCard(index, deckSys.getCard(index));
            _myHandObject.SetNextCard(deckSys.getNextCard());
        }

        public void EndPointSortieActor()
        {
            // The mode stays on while a tapped card still waits for placement, so the spawn areas
            // remain visible for it.
            if (_nowSelectedInfo == null)
            {
                GameManager.getInstance.battleManager.pointSortieMode = false;
            }
        }


        #endregion
        /// <summary>
        /// Drops any tapped or dragged card and ends the sortie display. _nowDragHandIndex, ddIndex
        /// and ddMode are left unchanged.
        /// </summary>
        public void SelectEnemyActor()
        {
            //テンプレに戻す。
            clearSelectAnimation();

            _nowSelectedInfo = null;
            _nowDragedInfo = null;
            _nowSelectHandIndex = -1;

            EndPointSortieActor();
        }

        /// <summary>
        /// Spawn-area count last shown by PointerSortieMode; -1 forces the first showing.
        /// </summary>
        [SerializeField]
        private int _spawnAreaCount = -1;
        /// <summary>
        /// 出撃箇所表示コルーチン
        /// </summary>
        public IEnumerator PointerSortieMode()
        {
            // The coroutine checks the flag itself too, so only the instance that turned
            // pointSortieMode on runs the loop.
            if (GameManager.getInstance.battleManager.pointSortieMode)
            {
                yield break;
            }
            GameManager.getInstance.battleManager.pointSortieMode = true;

            _spawnAreaCount = -1;
            while (GameManager.getInstance.battleManager.pointSortieMode)
            {
                // Areas are shown again whenever the number of spawn-area actors changes, so areas
                // added while the mode is on also appear. Even a count of 0 differs from -1 on the
                // first frame.
                if(_spawnAreaCount != GameManager.getInstance.battleActorManager.spawnAreaActors.Count)
                {
                    _spawnAreaCount = GameManager.getInstance.battleActorManager.spawnAreaActors.Count;

                    GameManager.getInstance.battleActorManager.spawnAreaActors.ForEach((actor) =>
                    {
                        actor.ShowSpawnArea();
                    });
                }

                yield return null;
            }

            //非表示
            foreach (var actor in GameManager.getInstance.battleActorManager.spawnAreaActors)
            {
                // Runs once after pointSortieMode is cleared, for example by EndPointSortieActor,
                // and hides the fan of every current spawn area.
                actor.HideSpawnAreaFan();
            }

        }

        /// <summary>
        /// Plain holder for a moving flag and a fight flag, both false after construction.
        /// </summary>
        public class UIAllyInfo
        {
            public UIAllyInfo()
            {
                isMoving = false;
                isFight = false;
            }

            public bool isMoving;
            public bool isFight;
        }
    }
}
