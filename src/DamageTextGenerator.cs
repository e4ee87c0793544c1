/*
 * Turns numbers into floating damage text on the HUD canvas. init must run first: it caches the
 * main camera, the HUD camera and the HUD canvas RectTransform from GameManager, and
 * getLocalPosition needs all three to map a world point onto the canvas. The onUpText coroutine
 * writes the number into a text object's TextMeshProUGUI. It then re-projects the world point
 * every frame, so the text follows that point while rising, and it destroys the object after about
 * 0.8 seconds. clearAll stops every coroutine of this component and destroys every child of this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Lambda
{
    public class DamageTextGenerator : MonoBehaviour
    {
        /// <summary>
        /// 参照先（ダメージテキストオブジェクト）
        /// </summary>
        public GameObject m_textPrefab;

        /// <summary>
        /// テキストカラー別（テキストオブジェクトリスト）
        /// </summary>
        public List<GameObject> m_textPrefabs;

        /// <summary>
        /// メインカメラ
        /// </summary>
        private Camera m_mainCamera;

        /// <summary>
        /// HUDカメラ
        /// </summary>
        private Camera m_uiCamera;

        /// <summary>
        /// キャンバスのトランスフォームコンポーネント
        /// </summary>
        private RectTransform m_canvasRectTrans;

        /// <summary>
        /// Holds the text object's scale from just before onUpText enlarges it, so that scale can
        /// be put back after the first 0.1 s.
        /// </summary>
        private Vector3 m_defaultScale;

        /// <summary>
        /// ダメージテキスト種別
        /// </summary>
        public enum DamageTextType
        {
            AllyAttack = 0,     // 味方の通常攻撃
            Green = 1,
            EnemyAttack = 2,    // 相手の通常攻撃
            AllySkill = 3,      // 味方のスキル
            EnemySkill = 4,     // 相手のスキル
        }

        /// <summary>
        /// デバッグ表示フラグ
        /// </summary>
        [SerializeField] bool _isDebugMode = true;

        /// <summary>
        /// 初期化
        /// </summary>
        void Start() 
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void init() {
            m_mainCamera = GameManager.getInstance.MainCamera;
            m_uiCamera = GameManager.getInstance.UICamera;
            m_canvasRectTrans = GameManager.getInstance.HudTransform;
        }

        /// <summary>
        /// ダメージテキストの追加
        /// </summary>
        /// <param name="target">ダメージテキストのポジション</param>
        /// <param name="value">ダメージテキスト（表示する数値）</param>
        /// <param name="type">テキストカラー別のオブジェクトリストのどれを使うか</param>
        public void addText( GameObject target, int value, int type = 0 ) 
        {
            GameObject ui;
        }

        /// <summary>
        /// オブジェクトのDom要素のポジションを、HUDカメラ上に変換する
        /// </summary>
        /// <param name="target">対象オブジェクトのトランスフォームコンポーネント</param>
        /// <returns>HUDオブジェクトのポジション</returns>
        private Vector2 getLocalPosition(Vector3 target) {
            Vector2 pos = Vector2.zero;
            // The point goes to screen pixels through the main camera, then into canvas-local
            // coordinates through the HUD camera, so init must have set both cameras and the
            // canvas.
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(m_mainCamera, target);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_canvasRectTrans, screenPos, m_uiCamera, out pos);

            return pos;
        }

        /// <summary>
        /// ダメージテキスト（表示中）
        /// </summary>
        /// <param name="obj">表示オブジェクト</param>
        /// <param name="value">表示テキスト</param>
        /// <param name="target">参照位置</param>
        /// <returns></returns>
        private IEnumerator onUpText(GameObject obj, int value, Vector3 target) {
            // 表示テキストの作成
            TextMeshProUGUI tmpro = obj.GetComponent<TextMeshProUGUI>();
            tmpro.text = value.ToString();

            //参照位置からテキスト位置に変換
            float actionStartTime = Time.timeSinceLevelLoad;
            m_defaultScale = obj.transform.localScale;
            // Pop effect: the text starts at 1.5 times size (this constructor sets z to 0) and
            // goes back to m_defaultScale once more than 0.1 s have passed.
            obj.transform.localScale = new Vector3(1.5f, 1.5f);
            // One random horizontal offset is drawn per text and kept for its whole life, so texts
            // on the same point don't overlap exactly.
            float posx = Random.Range(-30f, 30f);

            float diff = Time.timeSinceLevelLoad - actionStartTime;
            float addjustY = 1.0f;
            // The loop ends by elapsed time, but the rise is counted per frame: addjustY grows by
            // 1 canvas unit each frame. At 60 fps the text climbs about 48 units in 0.8 s, and
            // less at lower frame rates.
            while (diff < 0.8f) {

                if( diff > 0.1f) {
                    obj.transform.localScale = m_defaultScale;
                }

                //参照位置
                Vector2 pos = this.getLocalPosition(target);
                pos.x += posx;
                
                //テキストの上昇
                pos.y += addjustY;

                //テキスト表示位置の更新
                obj.transform.localPosition = pos;

                diff = Time.timeSinceLevelLoad - actionStartTime;
                addjustY += 1.0f;

                yield return null;
            }
            // One more frame passes after the loop before the object is destroyed.
            yield return null;

            Destroy(obj);
        }

        /// <summary>
        /// 表示中のダメージテキストを破棄
        /// </summary>
        public void clearAll() {
            // Stopping the coroutines first keeps onUpText from touching objects that are
            // destroyed below.
            this.StopAllCoroutines();

            //update loopの中でchildCountを参照すると、0以下になることもあるので []
            int childCount = this.transform.childCount;
            // Children are walked from the last index down, and Destroy takes effect at the end of
            // the frame, so GetChild indices stay valid for the whole loop.
            for( int i = childCount - 1; i >= 0; i-- ) {
                Destroy(this.transform.GetChild(i).gameObject);
            }
        }


    }
}
