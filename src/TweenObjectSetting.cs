/*
 * On Start, clamps the target position to a fixed area and clones the template object under its
 * parent. It then tweens the clone's anchored position over m_time seconds, from a point high on
 * the canvas to where the target appears on the canvas. The world target is projected to the
 * screen and then into the canvas rect, both through the game's main camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// デジタルカメラ演出でターゲットに飛んでくるオブジェクトの設定
/// </summary>
public class TweenObjectSetting : MonoBehaviour
{
    // キャンバスオブジェクト
    public Canvas       m_canvas;

    // 生成する演出オブジェクト
    public GameObject m_Clone;

    // ターゲットポジション
    public Vector3      m_targetPosition;

    // スタートポジション
    public Vector3      m_startPosition;

    // 時間
    public float        m_time;

    public LTDescr  ltDescr = null;

    // Start is called before the first frame update
    void Start()
    {
        // ターゲットとする位置の範囲
        Vector2 TargetRangeX = new Vector2(-20, 40);
        // The z range stores its upper bound first: z is capped at 33 and floored at -97. A target
        // z of 50 becomes 33, and -120 becomes -97.
        Vector2 TargetRangeZ = new Vector2(33, -97);

        // 設定されたターゲットの位置が範囲内かチェックする
        if (m_targetPosition.x < TargetRangeX.x) {
            m_targetPosition.x = TargetRangeX.x;
        }

        if (m_targetPosition.x > TargetRangeX.y) {
            m_targetPosition.x = TargetRangeX.y;
        }

        if(m_targetPosition.z > TargetRangeZ.x)
        {
            m_targetPosition.z = TargetRangeZ.x;
        }

        if(m_targetPosition.z < TargetRangeZ.y)
        {
            m_targetPosition.z = TargetRangeZ.y;
        }

        // 写真の数
        int photoNum = 10;

        // 演出開始時の写真を生成
        GameObject effect = Instantiate(m_Clone, m_Clone.transform.parent);
        effect.SetActive(true);
        effect.AddComponent<RectTransform>();
        // The clone always starts at anchored (0, 950), whatever position the template had.
        effect.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 950);
        Vector2 RatioChangeStartPosition = effect.GetComponent<RectTransform>().anchoredPosition;

        // 演出の終了時の写真
        System.Action<Vector2> OnUpdate = (Vector2 val) => {
            effect.GetComponent<RectTransform>().anchoredPosition = val;
        };

        // スクリーン座標をキャンバス座標に変換して演出終了時の写真に当てはめる
        Vector2 RatioChangeEndPosition = Vector2.zero;
        Camera UICamera = Lambda.GameManager.getInstance.MainCamera;
        Camera RectangleCamera = Lambda.GameManager.getInstance.MainCamera;
        RectTransform RectangleRect = m_canvas.GetComponent<RectTransform>();

        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(RectangleCamera, m_targetPosition);
        bool isRect = RectTransformUtility.ScreenPointToLocalPointInRectangle(RectangleRect, screenPoint, UICamera, out RatioChangeEndPosition);

        // LeanTween interpolates between the two Vector2 values, and OnUpdate writes each step to
        // the clone's RectTransform. The tween descriptor is kept in the public ltDescr field.
        ltDescr = LeanTween.value(gameObject, RatioChangeStartPosition, RatioChangeEndPosition, m_time).setOnUpdate(OnUpdate);
    }
}
