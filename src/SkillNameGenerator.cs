/*
 * Shows a skill name as a short-lived text that rises from a world object on the HUD canvas. init
 * must run before addText: it caches the main camera, the HUD camera and the HUD canvas
 * RectTransform from GameManager for getLocalPosition. addText instantiates the prefab under this
 * object, places it at the target's projected point and starts drawText. drawText follows that
 * point while rising and destroys the text after about 0.2 seconds. clearAll stops the coroutines
 * and destroys every child of this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Lambda
{
    public class SkillNameGenerator : MonoBehaviour
    {
        /// <summary>
        /// 機能参照先
        /// </summary>
        public GameObject m_textPrefab;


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
        /// 初期化
        /// </summary>
        void Start() {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void init() {
            m_mainCamera =  GameManager.getInstance.MainCamera;
            m_uiCamera = GameManager.getInstance.UICamera;
            m_canvasRectTrans = GameManager.getInstance.HudTransform;
        }

        /// <summary>
        /// スキル名の作成
        /// </summary>
        /// <param name="target">表示位置の参照オブジェクト</param>
        /// <param name="skillName">スキル名</param>
        public void addText( GameObject target, string skillName ) 
        {
            // StartCoroutine cannot run on an inactive GameObject, so the request is dropped
            // before anything is instantiated.
            if (gameObject.activeInHierarchy == false) {
                return;
            }
            GameObject ui = GameObject.Instantiate(m_textPrefab);

            // Passing false keeps the prefab's local position, rotation and scale under this
            // object instead of preserving its world transform.
            ui.transform.SetParent(this.transform, false);
            ui.transform.localPosition = this.getLocalPosition(target.transform.position);
            // The target's position is copied as a Vector3 at this call, so the text follows where
            // the target was then, not where it moves later. The camera projection is still redone
            // each frame.
            this.StartCoroutine(this.drawText(ui, skillName, target.transform.position));
        }

        /// <summary>
        /// オブジェクトのDom要素のポジションを、HUDカメラ上に変換する
        /// </summary>
        /// <param name="target">対象オブジェクトのトランスフォームコンポーネント</param>
        /// <returns>HUDオブジェクトのポジション</returns>
        private Vector2 getLocalPosition(Vector3 target)
        {
            Vector2 pos = Vector2.zero;
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(m_mainCamera, target);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_canvasRectTrans, screenPos, m_uiCamera, out pos);

            return pos;
        }


        /// <summary>
        /// スキル名の作成（表示中）
        /// </summary>
        /// <param name="obj">表示オブジェクト</param>
        /// <param name="name">スキル名</param>
        /// <param name="target">参照位置</param>
        /// <returns></returns>
        private IEnumerator drawText(GameObject obj, string name, Vector3 target)
        {
            //表示テキストの作成
            TextMeshProUGUI tmpro = obj.GetComponent<TextMeshProUGUI>();
            tmpro.text = name;

            //参照位置からテキスト位置に変換
            float actionStartTime = Time.timeSinceLevelLoad;
            float diff = Time.timeSinceLevelLoad - actionStartTime;
            float y = 0.0f;
            // The text rises by 2 units per frame for 0.2 s: at 60 fps that is about 12 frames, or
            // about 24 units.
            while (diff < 0.2f)
            {
                //参照位置
                Vector2 pos = this.getLocalPosition(target);
                pos.y += y;

                //テキスト表示位置の更新
                obj.transform.localPosition = pos;

                diff = Time.timeSinceLevelLoad - actionStartTime;
                y += 2.0f;
                yield return null;
            }
            // One more frame passes after the loop before the object is destroyed.
            yield return null;

            Destroy(obj);
        }

        /// <summary>
        /// 表示中のスキル名を破棄
        /// </summary>
        public void clearAll()
        {
            this.StopAllCoroutines();

            //update loopの中でchildCountを参照すると、0以下になることもあるので []
            int childCount = this.transform.childCount;
            // Children are walked from the last index down, and Destroy takes effect at the end of
            // the frame, so GetChild indices stay valid during the loop.
            for (int i = childCount - 1; i >= 0; i--)
            {
                Destroy(this.transform.GetChild(i).gameObject);
            }
        }

    }
}
