/*
 * Plays the loot-box opening cut-in. It loads one of four asset-bundle prefabs, chosen by box
 * count and the share flag, and fills its fields from a LootBoxInfo. Creation runs init,
 * initialize and initAfter in that order, and initAfter subscribes to the touch and skip streams.
 * In normal mode, play starts OpenSeq, which walks the controllers one slot at a time, pausing the
 * timeline for rare effects, new-character demos and a per-card LootBoxGetDemo; in share mode only
 * the timeline runs. Touch speeds up the timeline, the soul tweens and any added card demo unless
 * m_isDefaultSpeed pins them to DefaultSpeed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UniRx;

namespace Lambda
{
public class LootBoxOpenDemo : LootBoxDemoAbstract
{
  private const string ASSETBUNDLE_DIRECTORY = "ui/cutin/lootbox";
  /// <summary>
  /// Animator state that RareCardEffectIE waits on before hiding the effect again.
  /// </summary>
  private const string LBEFFECT_LASTSTATENAME = "LB_Effect";

  [Header("<Setting>")]
  [SerializeField]
  private Animator m_lbEffectAnim;
  [SerializeField]
  private RectTransform m_lbEffectView;

  public int m_openCount = 1;                 // 開封個数

  public List<Image> m_iconImages;            // アイコンのリスト
  public List<GameObject> m_resultRares;      // 超魂界レア表示リスト
  public List<LootBoxGetController> m_controllers;  // 開封コントローラー
  public List<ParticleSystem> m_startOffParticles;  // 開封開始時パーティクルのリスト(DemoSearch で出てくるやつ)
  public DemoEndController m_endController;           // 終了コントローラ

  [SerializeField]
  [Header("<Soul Sprite>")]
  public List<ParticleSystem> m_soulPSs = null;               // 玉パーティクル
  public List<Sprite> m_soulBlues = null;                     // 玉スプライトリスト 青
  public List<Sprite> m_soulReds = null;                      // 玉スプライトリスト 赤
  public List<Sprite> m_soulGolds = null;                     // 玉スプライトリスト 金

  //場借り
  [SerializeField]
  private LootBoxDemo.LootBoxInfo m_info;
  /// <summary>
  /// Soul-move tween settings, one per slot; initialize gives entry i its target, the clone
  /// particle m_CloneParticle[i], the move time and the first canvas, so m_CloneParticle needs at
  /// least as many entries.
  /// </summary>
  [SerializeField]
  private List<TweenObjectSetting> m_ShareParticle;
  [SerializeField]
  private List<GameObject> m_CloneParticle;
  [SerializeField]
  private Canvas m_BG_Canvas;

  /// <summary>
  /// Only a value above zero is copied to the canvases' planeDistance; zero or less leaves them as
  /// serialized.
  /// </summary>
  [SerializeField]
  private float distance = 0.0f;

  private TimeLineDemoController m_addedDemo = null;  // 追加されているデモ
  private NewCharacterDemo m_characterDemo = null;    // 新規デモ
  /// <summary>
  /// SkipSoulDemo also writes this into each tween's elapsed time so the tweens land at their end.
  /// </summary>
  private float m_soulMoveTime = 2.0f;                // 移動にかかる時間
  /// <summary>
  /// Timeline time the share-mode skip jumps to; initialize sets 8.0 for ten or more boxes,
  /// otherwise 5.3.
  /// </summary>
  private float m_timeToSkipDemo = 0.0f;              // デモをスキップする時間
  /// <summary>
  /// Set by TouchStateObserver; onGetCardDemo also waits on it before closing each card.
  /// </summary>
  private bool m_isOnTouch = false;                   // タッチされているかどうか
  private bool m_isShareDemo = false;                 // 場所貸しか？
  /// <summary>
  /// Set by MakeDefaultSpeed and cleared at the end of each OpenSeq pass; while true,
  /// SwitchPlaySpeed ignores the speed it is given.
  /// </summary>
  private bool m_isDefaultSpeed = false;              // 通常速度か？
  /// <summary>
  /// Non-null only while OpenSeq runs, which is how SkipObservar tells that the sequence can still
  /// be cut short.
  /// </summary>
  private Coroutine m_openSequenceCoroutine = null;   // シーケンス処理
  /// <summary>
  /// When true, LoadAndCreate leaves init, initialize and initAfter to the caller.
  /// </summary>
  public bool skipInit = false;                       // 初期化処理のスキップ

  /**
    * @brief デモのロードを行う
    * @param info デモに使用する情報
    * @param isShareDemo 場所貸しデモか
    */
  static public IEnumerator PreloadDemo(LootBoxDemo.LootBoxInfo info, Action<LootBoxOpenDemo> completedCallback, Action loadFailedCallback, bool isShareDemo)
  {
    // 回数分読み込みが必要
    string assetName = "LootBoxOpen1Demo";

    // 10連
    if (info.boxCount >= 10)
    {
      // Ten or more boxes select the ten-box prefab, and the share flag selects the Continuation
      // variant; for example, boxCount 10 with isShareDemo gives LootBoxOpen10DemoContinuation.
      assetName = isShareDemo ? "LootBoxOpen10DemoContinuation" : "LootBoxOpen10Demo";
    }
    else
    {
      assetName = isShareDemo ? "LootBoxOpen1DemoContinuation" : "LootBoxOpen1Demo";
    }

    // Only loads the prefab; CreateDemo later builds and initializes an instance from it.
    yield return Preload<LootBoxOpenDemo>(ASSETBUNDLE_DIRECTORY, assetName, completedCallback, loadFailedCallback);
  }

  /**
   * @brief ロードが不必要なデモの生成処理
   */
  static public LootBoxOpenDemo CreateDemo(LootBoxDemo.LootBoxInfo info, LootBoxOpenDemo prefab, Action<LootBoxOpenDemo> createdCallback, Action finishCallback, bool isShareDemo)
  {
    LootBoxOpenDemo demo = Create(prefab, createdCallback, finishCallback);
    // Must be set before initialize, which reads it to choose between charSoul and charIcons.
    demo.m_isShareDemo = isShareDemo;
    demo.init();
    demo.initialize(info);
    demo.initAfter();
    return demo;
  }

  /**
    * @brief 引数の情報を元にデモを生成する
    * @param info デモに使用する情報
    * @param createCallback 生成後に呼び出すコールバック
    * @param finishCallback 終了処理の呼び出しコールバック
    */
  static public IEnumerator LoadAndCreate(LootBoxDemo.LootBoxInfo info, Action<LootBoxOpenDemo> createCallback, Action finishCallback, Action loadFailedCallback, bool isShareDemo)
  {
    LootBoxOpenDemo demo = null;                          // 生成されたデモが格納される
    // Captures the created demo and stamps the share flag on it; the caller's callback runs before
    // that flag is set.
    Action<LootBoxOpenDemo> _createCallback = (LootBoxOpenDemo _demo) =>
    {
      if (createCallback != null)
      {
        createCallback(_demo);
      }

      demo = _demo;
      demo.m_isShareDemo = isShareDemo;
    };

    string assetName = null;

    // 10連
    if (info.boxCount >= 10)
    {
      assetName = isShareDemo ? "LootBoxOpen10DemoContinuation" : "LootBoxOpen10Demo";
    }
    else
    {
      assetName = isShareDemo ? "LootBoxOpen1DemoContinuation" : "LootBoxOpen1Demo";
    }

    yield return loadAndCreateView<LootBoxOpenDemo>(ASSETBUNDLE_DIRECTORY, assetName, _createCallback, finishCallback,loadFailedCallback);
    
    // demo stays null when loading fails, so nothing is initialized then.
    if (demo != null && demo.skipInit == false)
    {
      demo.init();
      demo.initialize(info);
      demo.initAfter();
    }
  }

  /**
	 * @brief 必要な情報を設定
	 */
  public void initialize(LootBoxDemo.LootBoxInfo info)
  {
    // Stays hidden until play shows it.
    m_viewObject.SetActive(false);
    m_info = info;

    if (m_endController != null)
    {
      m_endController.m_isEnd = false;
    }

    if (m_iconImages != null)
    {
      for (int i = 0; i < m_iconImages.Count; i++)
      {
        // 場所貸し
        if (m_isShareDemo)
        {
          // Both source lists are indexed by slot, so each needs at least as many entries as
          // m_iconImages.
          Image tmpImage = m_info.charSoul[i];
          m_iconImages[i].sprite = tmpImage.sprite;
          m_iconImages[i].material = tmpImage.material;
        }
        else
        {
          Image tmpImage = m_info.charIcons[i];
          m_iconImages[i].sprite = tmpImage.sprite;
          m_iconImages[i].material = tmpImage.material;
        }
      }
    }

    // These start hidden; only SkipObservar turns them back on, for rainbow slots.
    for (int i = 0; i < m_startOffParticles.Count; i++)
    {
      m_startOffParticles[i].gameObject.SetActive(false);
    }

    for (int i = 0; i < m_info.soulTypes.Length; i++)
    {
      // 超魂界のフラグが建っていた時
      if (m_info.soulTypes[i] == (int)LootBoxGetDemo.colorType.RAINBOW)
      {
        // m_resultRares needs an entry for every soulTypes entry, since each soul type is matched
        // to the marker at its index.
        m_resultRares[i].SetActive(true);
      }
      else
      {
        m_resultRares[i].SetActive(false);
      }
    }

    for(int i = 0; i < m_ShareParticle.Count; ++i)
    {
      var item = m_ShareParticle[i];

      // 玉の最終終着点が存在するなら登録
      if (info.m_movePosition.Length > i)
      {
        // Slots beyond the given move positions keep their serialized target.
        item.m_targetPosition = m_info.m_movePosition[i];
      }

      item.m_Clone = m_CloneParticle[i];
      item.m_time = m_soulMoveTime;
      item.m_canvas = m_canvasList[0];
    }

    // Applies the speed for the current touch state to the timeline and the tweens just
    // configured.
    FitToCurrentSpeed();

    if(distance > 0.0f)
    {
      foreach(var item in m_canvasList)
      {
        item.planeDistance = distance;
      }
    }

    m_timeToSkipDemo = m_info.boxCount >= 10 ? 8.0f : 5.3f;
  }

  // 追加初期化処理
  public override void initAfter()
  {
    base.initAfter();

    // AddTo ties both subscriptions to this object, so they end when it is destroyed.
    TouchStateObservable
      .Subscribe(x => TouchStateObserver(x))
      .AddTo(this);

    SkipObservable
      .Subscribe(_x => SkipObservar(_x))
      .AddTo(this);
  }

  /**
	 * @brief デモ開始処理
	 */
  public override void play()
  {
    m_viewObject.SetActive(true);

    // 場合わけ
    if (m_isShareDemo == false)
    {
      // 開封シーケンス開始
      m_openSequenceCoroutine = StartCoroutine(OpenSeq());
    }

    // Share mode runs only the timeline; normal mode runs OpenSeq alongside it.
    base.play();
  }

  /*
   * @brief 開封シーケンス
   */
  private IEnumerator OpenSeq()
  {
    // コントローラーのリスト分進める
    int openIdx = 0;
    // Each pass handles one slot in order, and the timeline is resumed only after that slot's card
    // demo has been closed by a touch.
    while (openIdx < m_controllers.Count)
    {
      while (m_controllers[openIdx].gameObject.activeSelf == false)
      {
        // ロボットとかの開封アニメーション終わるまで待機
        yield return null;
      }

      if (m_info.soulTypes[openIdx] == (int)LootBoxGetDemo.colorType.RAINBOW)
      {
        yield return RareCardEffectIE(openIdx);
      }

      // アイコン画像表示
      m_iconImages[openIdx].gameObject.SetActive(true);
      m_iconImages[openIdx].GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100); // サイズを修正(修正しないとアニメーション中の演出と被るため)

      // 僅かに時間をずらす
      yield return new WaitForSeconds(0.1f);

      // 開封デモ
      m_director.Pause();

      // 玉パーティクル非表示にする
      if (openIdx < m_soulPSs.Count)
      {
        // m_soulPSs may be shorter than m_controllers; slots past its end have no soul particle to
        // hide.
        m_soulPSs[openIdx].gameObject.SetActive(false);
      }

      // 新規キャラ
      bool isPlayingNew = m_info.isNews[openIdx];
      if (isPlayingNew)
      {
        bool isPlayingNewCardDemo = true;

        // New-character demos always play at normal speed, even while a touch is held.
        MakeDefaultSpeed();

        MasterCharacterInfo masterInfo = GameManager.getInstance.master.getCharacterInfo(m_info.ids[openIdx]);
       // The finish callback marks the controller a success and releases the wait below;
       // m_characterDemo is kept so skip and OnDestroy can destroy it.
       m_characterDemo = NewCharacterDemo.create (masterInfo, () => {
          m_controllers [openIdx].isSuccess = true;
          isPlayingNewCardDemo = false;
         
      });

        while (isPlayingNewCardDemo)
        {
          yield return null;
        }

        m_characterDemo = null;
      }

      bool isPlayingCardDemo = true;            // 再生中フラグ
      // onGetCardDemo calls endAction before it returns, so the wait loop below ends at once.
      yield return onGetCardDemo(openIdx, () => // カードデモ表示
      {
        isPlayingCardDemo = false;
      });

      while (isPlayingCardDemo)
      {
        yield return null;
      }

      // Resuming and releasing the speed pin lets the next slot follow touch again.
      m_director.Resume();
      m_isDefaultSpeed = false;
      ++openIdx;
    }

    SoundManager.PlaySE(FileStore.SE.SE_KEKKA); // 演出終了
    // Cleared so a later skip takes one of the finishing branches instead.
    m_openSequenceCoroutine = null;
  }

  /**
   * @brief 超魂界のカードエフェクトを再生する
   */
  private IEnumerator RareCardEffectIE(int i )
  {
    // Pins normal speed, pauses the timeline and places the effect over the slot's rare marker,
    // then waits on WaitForAnimation for LB_Effect before hiding it and resuming.
    MakeDefaultSpeed();
    m_director.Pause();
    SoundManager.PlaySE(FileStore.SE.SE_GACHA_Enshutsu2);

    // エフェクトアニメーション開始
    var tmpTransform = m_resultRares[i].transform as RectTransform;
    m_lbEffectView.anchoredPosition = tmpTransform.anchoredPosition;
    m_lbEffectAnim.gameObject.SetActive(true);
    m_lbEffectAnim.Play(0);
    yield return new WaitForAnimation(m_lbEffectAnim, LBEFFECT_LASTSTATENAME);
    m_lbEffectAnim.gameObject.SetActive(false);
    m_director.Resume();
  }

  /**
    * @brief デモ終了処理
    */
  public override void playEnd()
  {
    base.playEnd();
  }

  /**
	 * @brief デモ表示関数
	 */
  private IEnumerator onGetCardDemo(int idx, UnityEngine.Events.UnityAction endAction = null)
  {
    // The timeline stays paused until OpenSeq resumes it after this returns.
    m_director.Pause();

    // 表示終了フラグ
    bool isPlayingDemo = true;

    // 生成
    LootBoxGetDemo demo = null;
    // The create callback stores the demo in m_addedDemo so speed changes, skips and OnDestroy
    // reach it; the finish callback ends the first wait loop.
    yield return LootBoxGetDemo.LoadAndCreate(m_info, idx, (LootBoxGetDemo _demo) =>
    {
      demo = _demo;
      m_addedDemo = demo;
    }, () =>
    {
      isPlayingDemo = false;
    });

    // Re-applied now that m_addedDemo exists, so the card demo's timeline gets the current speed.
    FitToCurrentSpeed();

    // 表示中の処理
    while (isPlayingDemo)
    {
      yield return null;
    }

    // 画面タップされた時
    while (m_isOnTouch == false)
    {
      // A touch still held from before passes this wait at once.
      yield return null;
    }

    // コールバック
    if (endAction != null)
    {
      endAction();
    }

    // このデモでは自壊を呼ぶ
    demo.destroy();
    // Cleared so SwitchPlaySpeed and OnDestroy no longer touch the destroyed demo.
    m_addedDemo = null;
  }



  /**
	 * @brief 玉パーティクル用の色設定
	 */
  private void setSoulAnimation(int colorType, int idx)
  {
    // 対応する処理を実行
    ParticleSystem particleSystem = m_soulPSs[idx];

    // RED and GOLD pick their own lists, and any other color type uses blue; sprite i replaces
    // texture-sheet slot i.
    List<Sprite> spriteList = null;

    // 条件分岐
    if (colorType == (int)LootBoxGetDemo.colorType.RED)
    {
      spriteList = m_soulReds;
    }
    else if (colorType == (int)LootBoxGetDemo.colorType.GOLD)
    {
      spriteList = m_soulGolds;
    }
    else
    {
      // それ以外は青
      spriteList = m_soulBlues;
    }

    // 追加
    var textureSheetAnimation = particleSystem.textureSheetAnimation;

    for (int i = 0; i < spriteList.Count; i++)
    {
      textureSheetAnimation.SetSprite(i, spriteList[i]);
    }
  }

  /**
    * @brief 通常速度に
    */
  private void MakeDefaultSpeed()
  {
    // While m_isDefaultSpeed is set, every speed request is clamped to DefaultSpeed until OpenSeq
    // clears it.
    m_isDefaultSpeed = true;
    // Once the flag is set, SwitchPlaySpeed applies DefaultSpeed rather than this argument.
    SwitchPlaySpeed(1.0f);
  }

  /**
    * @brief 今の速度(求められているもの)に
    */
  private void FitToCurrentSpeed()
  {
    // Requested speed: FastForwardSpeed while touched, DefaultSpeed otherwise; MakeDefaultSpeed can still
    // override it.
    SwitchPlaySpeed(m_isOnTouch ? FastForwardSpeed : DefaultSpeed);
  }

  /**
	 * @brief タッチされた時の処理
	 */
  private void TouchStateObserver(TouchUtility.TouchState touchState)
  {
        // Any held touch fast-forwards; Ended also forces the finish once the end controller
        // reports done or the timeline has reached its end.
        switch (touchState)
        {
          case TouchUtility.TouchState.Began:
          case TouchUtility.TouchState.Moved:
          case TouchUtility.TouchState.Stationary:
        {
          SwitchPlaySpeed(FastForwardSpeed);
          m_isOnTouch = true;
        } break;
          case TouchUtility.TouchState.Ended:
        {
          SwitchPlaySpeed(DefaultSpeed);

          // バグとりきれてないので終了判定を厚くしとく
          if (m_endController.isEnd() || IsEndTime)
          {
            isFinishForce = true;
          }
          m_isOnTouch = false;
        } break;
          // Other states return to default speed without the end check.
          default:
        {
         SwitchPlaySpeed(DefaultSpeed);
              m_isOnTouch = false;
        } break;
        }
  }

  private void SwitchPlaySpeed(float speed)
  {
    // While pinned, the timeline and the tweens both run at DefaultSpeed whatever was requested.
    if (m_isDefaultSpeed)
    {
      TimelineSwitchPlaySpeed(DefaultSpeed);
      TweenSwitchPlaySpeed(DefaultSpeed);
    }
    else
    {
      TweenSwitchPlaySpeed(speed);
      TimelineSwitchPlaySpeed(speed);
    }
  }

  private void TweenSwitchPlaySpeed(float speed)
  {
    if(m_ShareParticle == null || m_ShareParticle.Count == 0)
    { return; }

    // Tweenの倍速
    m_ShareParticle.ForEach(sp =>
    {
      // Entries without a tween descriptor are skipped.
      if (sp.ltDescr != null)
      {
        sp.ltDescr.speed = speed;
      }
    });
  }

  private void TimelineSwitchPlaySpeed(float speed)
  {
    // The main timeline keeps its speed once it reaches its end or its graph is invalid, and the
    // added card demo is checked the same way.
    if (IsEndTime == false)
    {
      if (m_director.playableGraph.IsValid())
      {
        // Timelineの倍速
        m_director.playableGraph.GetRootPlayable(0).SetSpeed(speed);
      }
    }

    // 追加デモ
    if (m_addedDemo != null)
    {
      if (m_addedDemo.IsEndTime == false)
      {
        if (m_addedDemo.m_director.playableGraph.IsValid())
        {
          m_addedDemo.m_director.playableGraph.GetRootPlayable(0).SetSpeed(speed);
        }
      }
    }
  }

  /**
	 * @brief Skipボタンが押された時の処理
	 */
  private void SkipObservar(Unit _u)
  {
    // 場合わけ
    if (m_isShareDemo && m_director.time < m_timeToSkipDemo)
    {
      // Share mode before the skip point jumps the timeline there, and on the next frame
      // SkipSoulDemo pushes the soul tweens to their ends.
      m_director.Pause();
      m_director.time = m_timeToSkipDemo;
      m_director.Play();

      // 移動中のものだけ、強制移動させたいとき
      Observable.NextFrame().Subscribe(SkipSoulDemo).AddTo(this);
    }
    else if (m_isShareDemo == false && m_openSequenceCoroutine != null)
    {
      // While the sequence runs, a skip stops it, jumps the timeline to its duration, destroys any
      // side demos and puts every icon and marker in its final state.
      StopCoroutine(m_openSequenceCoroutine);
      m_openSequenceCoroutine = null;

      m_director.Pause();
      m_director.time = m_director.duration;
      m_director.Play();

      // 追加デモを破棄
      if (m_addedDemo != null)
      {
        m_addedDemo.destroy();
      }
      if (m_characterDemo != null)
      {
        m_characterDemo.destroy();
      }

      if (m_iconImages != null && m_iconImages.Count > 0)
      {
        for (int i = 0; i < m_iconImages.Count; i++)
        {
          // Icons are reset to white, unit scale and 100×100, the same size OpenSeq gives them.
          m_iconImages[i].color = Color.white;
          m_iconImages[i].transform.localScale = Vector3.one;
          var tmpRectTransform = m_iconImages[i].transform as RectTransform;
          tmpRectTransform.sizeDelta = new Vector2(100, 100);
          m_iconImages[i].gameObject.SetActive(true);
        }
      }

      // 超魂界表示
      if (m_resultRares != null && m_resultRares.Count > 0)
      {
        for (int i = 0; i < m_resultRares.Count; i++)
        {
          if (m_info.soulTypes.Length > i)
          {
            // Only slots that have a soul type are updated.
            m_resultRares[i].SetActive(m_info.soulTypes[i] == (int)LootBoxGetDemo.colorType.RAINBOW);
          }
        }

        for (int i = 0; i < m_startOffParticles.Count; i++)
        {
          if (m_info.soulTypes.Length > i)
          {
            m_startOffParticles[i].gameObject.SetActive(m_info.soulTypes[i] == (int)LootBoxGetDemo.colorType.RAINBOW);
          }
        }
      }

      // エフェクトを止める
      m_lbEffectAnim.gameObject.SetActive(false);
    }
    // コルーチン処理止まってるけど、これは30秒くらいかかり終えた後
    // タッチされた時のエフェクトくらいのタイミングになるので、条件で止める
    else if (IsEndTime)
    {
      // Every remaining case, such as share mode past the skip point or a finished sequence, ends
      // the demo through isFinishForce.
      isFinishForce = true;
    }
    // 上記以外、エラーなんだけど強制止めちゃう
    else
    {
      isFinishForce = true;
    }
  }

  /**
	 * @brief Skipボタンが押された時の魂パーティクルの処理
	 */
  private void SkipSoulDemo(Unit _u)
  {
    for (int i = 0; i < m_ShareParticle.Count; ++i)
    {
      var item = m_ShareParticle[i];
      // Sets elapsed time to the full move time so each tween jumps to its end; tweens not yet
      // started are left alone.
      if (item.ltDescr != null)
      {
        item.ltDescr.passed = m_soulMoveTime;
      }
    }
  }

  /**
	 * @brief オブジェクトの破壊処理
	 */
  void OnDestroy()
  {
    // Any card or new-character demo still open is destroyed along with this one.
    if (m_addedDemo != null)
    {
      m_addedDemo.destroy();
    }
    if (m_characterDemo != null)
    {
      m_characterDemo.destroy();
    }
  }
}
}
