/*
 * Each frame, in edit mode too, copies a Text's preferred width and height into the LayoutElement
 * on the same object. This lets a layout group size the item to its text, and either axis can be
 * skipped.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
[ExecuteInEditMode]
public class ScrollTextItemSizeFitter : MonoBehaviour {

  public Text m_textArea;       // サイズ合わせを行うテキストエリア
  public bool m_ignoreWidth;    // 横幅のサイズ合わせを飛ばすかどうか
  public bool m_ignoreHeight;   // 高さのサイズ合わせを飛ばすかどうか

  // レイアウトエレメント
  private LayoutElement m_layoutElement;

  void Start()
  {
    // 必要なコンポーネントを取得
    m_layoutElement = GetComponent<LayoutElement>();

    // サイズ調整
    contentSizeFit();
  }

  void Update() {

    // サイズ調整
    contentSizeFit();
	
  }

  /// <summary>
  /// 子要素のサイズに合わせる
  /// </summary>
  private void contentSizeFit()
  {
    // With no Text assigned, the LayoutElement keeps its current values.
    if (m_textArea == null)
      return;

    // 横幅合わせ
    if (!m_ignoreWidth)
    {
      m_layoutElement.preferredWidth = m_textArea.preferredWidth;
    }

    // 高さ合わせ
    if (!m_ignoreHeight)
    {
      m_layoutElement.preferredHeight = m_textArea.preferredHeight;
    }
  }
}
