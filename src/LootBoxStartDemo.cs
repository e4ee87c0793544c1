/*
 * Plays the loot-box start cut-in from the asset bundle. On a great success it unmutes a named
 * timeline track and gives the mesh a rainbow material. LoadAndCreate runs init, initialize and
 * initAfter in order, and initAfter subscribes to touch and skip. play can align the demo with the
 * camera, then ends it through isFinishForce once the end controller sets m_isEnd. Touch only
 * changes timeline speed, and skip ends the demo at once.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Lambda
{
public class LootBoxStartDemo : LootBoxDemoAbstract
{
  private const string ASSETBUNDLE_DIRECTORY = "ui/cutin/lootbox";

  [SerializeField]
  [Header("<Yata>")]
  public Material m_yataRainbow;            // 虹色マテリアル
  public SkinnedMeshRenderer m_yataRenderer;// 矢田

  public DemoEndController m_endController;           // 終了時のコントローラ

  [SerializeField]
  [Header("<Setting>")]
  public bool m_isMoveCameraPosition = false;  // カメラの位置を移動させるかどうか
  public bool m_isGreatSuccess = false;        // 天井到達かどうか
  /// <summary>
  /// Must equal the track's name in the timeline asset exactly, or no track is unmuted and the
  /// material is not swapped.
  /// </summary>
  public string m_yataTrackName = null;        // Timelineで動くトラック名(矢印確認で使用)

  private IDisposable m_dispose = null;       // 重複して購読されないように保持しておく用

  /**
	 * @brief 初期化
	 */
  public void initialize(bool isGreatSuccess)
  {
    m_viewObject.SetActive(false);
    SoundManager.PlayBGM(BGM.Gacha, true);

    m_isGreatSuccess = isGreatSuccess;

    if (m_isGreatSuccess)
    {
      // たてガチャで天井に到達した時
      TimelineAsset timelineAsset = m_director.playableAsset as TimelineAsset;

      // トラックのミュートを解除 
      for (int i = 0; i < timelineAsset.rootTrackCount; i++)
      {
        var trackAsset = timelineAsset.GetRootTrack(i);
        // This block runs only on a great success, so a matching track is always unmuted and the
        // rainbow material applied.
        if (trackAsset.name == m_yataTrackName)
        {
          trackAsset.muted = m_isGreatSuccess ? false : true;
          m_yataRenderer.material = m_yataRainbow;
        }
      }
    }
  }

  // 追加初期化処理
  public override void initAfter()
  {
    base.initAfter();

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

    // カメラの位置情報を一致させる
    if (m_isMoveCameraPosition && m_camera != null)
    {
      // Copying the camera's pose makes the demo's transform coincide with it.
      transform.position = m_camera.transform.position;
      transform.rotation = m_camera.transform.rotation;
    }

    // The end controller's m_isEnd is polled each frame; First takes the first true value, so
    // isFinishForce is set once and the watch then completes.
    base.play();

    if (m_dispose != null)
      m_dispose.Dispose();

    // 終了コントローラが終了フラグを建てた時
    m_endController.ObserveEveryValueChanged(end => end.m_isEnd)
      .Where(isEnd => isEnd == true)
      .First()
      .Subscribe(state => {
        isFinishForce = true;
      })
      .AddTo(this);
  }

  /**
	 * @brief デモ終了処理
	 */
  public override void playEnd()
  {
    base.playEnd();
  }

  /**
	 * @brief 引数の情報を元にデモを生成する
	 */
  static public IEnumerator LoadAndCreate(bool isGreatSuccess, Action<LootBoxStartDemo> createCallback, Action finishCallback, Action loadFailedCallback)
  {
    LootBoxStartDemo demo = null;                          // 生成されたデモが格納される
    Action<LootBoxStartDemo> _createCallback = (LootBoxStartDemo _demo) =>
    {
      if (createCallback != null)
      {
        createCallback(_demo);
      }

      demo = _demo;
    };

    yield return loadAndCreateView<LootBoxStartDemo>(ASSETBUNDLE_DIRECTORY, "LootBoxStartDemo", _createCallback, finishCallback, loadFailedCallback);
    // A failed load leaves demo null and skips initialization.
    if (demo == null)
    {
      yield break;
    }
    demo.init();
    demo.initialize(isGreatSuccess);
    demo.initAfter();                          // 追加初期化処理
  }

  /**
	 * @brief タッチされた時の処理
	 */
  private void TouchStateObserver(TouchUtility.TouchState touchState)
  {
    // Held touches fast-forward; any other state, Ended included, returns to default speed.
    switch (touchState)
    {
      case TouchUtility.TouchState.Began:
      case TouchUtility.TouchState.Moved:
      case TouchUtility.TouchState.Stationary:
        {
          TimelineSwitchPlaySpeed(FastForwardSpeed);
          break;
        }
      default:
        {
          TimelineSwitchPlaySpeed(DefaultSpeed);
          break;
        }
    }
  }


  private void TimelineSwitchPlaySpeed(float speed)
  {
    // Speed is no longer changed once the timeline reaches its end or its graph is invalid.
    if (IsEndTime == false)
    {
      if (m_director.playableGraph.IsValid())
      {
        m_director.playableGraph.GetRootPlayable(0).SetSpeed(speed);
      }
    }
  }

  /**
	 * @brief Skipボタンが押された時の処理
	 */
  private void SkipObservar(Unit _u)
  {
    // 終了判定を無理矢理建てて、抜けて処理
    isFinishForce = true;
  }
}
}
