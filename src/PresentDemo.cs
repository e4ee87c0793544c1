/*
 * Shows a gift cut-in with one hero's card art. create builds it from a prefab path and
 * loadAndCreate from an asset bundle, and both run init, initialize and initAfter in order. Each
 * frame, Update checks the end controller. Once it reports done, onWaitEnd waits for a touch to
 * end or be canceled, then forces the finish and shows the my-page view again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Lambda
{
/*
 * プレゼントで使用する演出
 */
public class PresentDemo : TimeLineDemoController
{
  /// カード
  [SerializeField]
  [Header("<Setting>")]
  private Image m_cardImage;

  /// 終了処理を管理するスクリプト
  [SerializeField]
  private DemoEndController m_endController;

  /// <summary>
  /// Keeps Update from starting onWaitEnd more than once.
  /// </summary>
  private bool m_isEndWait = false;

  /**
   * @brief カードのスプライトを生成
   */
  private void setCardImage(Image cardImage, HeroInfo hero)
  {
    // Awakened heroes use the awakened card art; all others the normal card.
    UIResourceStorage.ImageResourceCategory category = (hero.isAwaken) ? UIResourceStorage.ImageResourceCategory.AwakenCharaCard : UIResourceStorage.ImageResourceCategory.CharaCard;
    UIResourceStorage uiResourceStorage = UIResourceStorage.getInstance();
    ImageContainer container = uiResourceStorage.getImage(hero.characterID, category);

    // If no image is found, the card keeps its current sprite and material.
    if (container != null)
    {
      cardImage.sprite = container.sprite;
      cardImage.material = Graphic.defaultGraphicMaterial;
    }
  }

  /*
   * 初期化
   */
  private void initialize(HeroInfo hero)
  {
    m_viewObject.SetActive(false);

    if (m_endController != null)
    {
      m_endController.m_isEnd = false;
    }

    setCardImage(m_cardImage, hero);
  }

  /*
   * デモ開始
   */
  public override void play()
  {
    m_viewObject.SetActive(true);
    base.play();
  }

  /*
   * デモ終了
   */
  public override void playEnd()
  {
    base.playEnd();
  }

  void Update()
  {
    if (m_endController.isEnd() && !m_isEndWait)
    {
      StartCoroutine(onWaitEnd());
      m_isEndWait = true;
    }
  }

  public static PresentDemo create(HeroInfo hero, System.Action createCallback, System.Action finishCallback)
  {
    string assetPath = "CutIn/Prefabs/PresentDemo";
    DemoController demoController = DemoController.createView(assetPath, createCallback, finishCallback);
    demoController.init();

    PresentDemo demo = (PresentDemo)demoController;
    demo.initialize(hero);
    demoController.initAfter();

    return demo;
  }

  public static IEnumerator loadAndCreate(HeroInfo hero, System.Action<PresentDemo> createCallback, System.Action finishCallback, System.Action failedCallback = null)
  {
    PresentDemo demo = null;

    System.Action<PresentDemo> callback = (PresentDemo _demo) =>
    {
      demo = _demo;

      if (createCallback != null)
      {
        createCallback(_demo);
      }
    };

    // The callback stores the demo before passing it on, so the initialization below can use it.
    yield return loadAndCreateView<PresentDemo>("ui/cutin/present", "PresentDemo", callback, finishCallback, failedCallback);

    if (demo != null)
    {
      demo.init();

      demo.initialize(hero);
      demo.initAfter();
    }
    else if (failedCallback != null)
    {
      failedCallback();
    }
  }

  private IEnumerator onWaitEnd()
  {
    bool isTap = false;
    while (!isTap)
    {
      // The touch phase is polled once per frame; Ended or Canceled both count as the tap.
      TouchUtility touch = GameManager.getInstance.touchUtility;
      TouchInfo touchInfo = touch.GetPhase();

      if (touchInfo.state == TouchUtility.TouchState.Ended ||
        touchInfo.state == TouchUtility.TouchState.Canceled)
      {
        isTap = true;
        isFinishForce = true;

        DemoController.changeMypageSceneView(true);
      }
      else
      {
        yield return null;
      }
    }
  }
}
}
