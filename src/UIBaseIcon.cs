/*
 * A floating HUD icon that tracks a world object, showing a force number, a horizontal HP gauge
 * and a type icon tinted by army. createBaseIcon loads the prefab, parents it to the HUD canvas
 * and calls setTargetActor, which caches both cameras, the canvas and the target transform. Update
 * then projects the target onto the canvas every frame, places the icon 10 units below that point
 * and copies the camera controller's icon scale. setForce and setType refresh the shown values,
 * and setDisable hides the three images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class UIBaseIcon : MonoBehaviour
    {
        //参照オブジェクト
        //  HP残量
        //  中心英雄のICON
        //  中心英雄の画像（大マッくばで使われている物）

        /// <summary>
        /// ゲージ
        /// </summary>
        [HeaderAttribute("Set Object")]
        public Image m_gage;        // 緑のゲージ

        /// <summary>
        /// HPゲージ
        /// </summary>
        public Image m_hpGage;  // 黒いゲージ

        /// <summary>
        /// 種別アイコン
        /// </summary>
        public Image m_typeIcon;    // 大き目白色アイコン（ドアとか入ってる）

        /// <summary>
        /// 力テキスト
        /// </summary>
        public TMPro.TextMeshProUGUI m_forceText;       // 現在の力（整数部）

        /// <summary>
        /// メインカメラ
        /// </summary>
        private Camera m_mainCamera;

        /// <summary>
        /// HUDカメラ
        /// </summary>
        private Camera m_uiCamera;

        /// <summary>
        /// HUDのポジション
        /// </summary>
        private Vector2 m_hudPosition;

        /// <summary>
        /// キャンバスのトランスフォームコンポーネント
        /// </summary>
        private RectTransform m_canvasRectTrans;

        /// <summary>
        /// 参照コンポーネント
        /// </summary>
        private Transform m_targetTransform;

        /// <summary>
        /// 自分が持つRectTransform
        /// </summary>
        private RectTransform m_myTrans;

        /// <summary>
        /// インスタンスの生成
        /// </summary>
        /// <param name="target">参照するオブジェクト</param>
        /// <returns>生成されたオブジェクト</returns>
        public static GameObject createBaseIcon(GameObject target)
        {
            // Without a HUD canvas there is nowhere to parent the icon, so callers get null and
            // must check for it.
            if (GameManager.getInstance.HudTransform == null)
            {
                return null;
            }

            //生成オブジェクトをプレハブから参照する
            string path = "Prefabs/Hud/UIBaseIcon";
            GameObject load = (GameObject)LoadManager.load(path);
            GameObject gameObject = GameObject.Instantiate(load);

            //親を設定
            gameObject.transform.SetParent(GameManager.getInstance.HudTransform, false);
            // setTargetActor runs right after instantiation, before this icon's Start and first
            // Update, so the cameras and the target are set by the time Update first runs.
            gameObject.GetComponent<UIBaseIcon>().setTargetActor(target);       // 初期化（参照位置を教える）

            return gameObject;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            // m_myTrans is set only here; Update scales it, and Start always runs before the first
            // Update.
            m_myTrans = this.transform as RectTransform;
        }

        /// <summary>
        /// 力部分（大き目の白色アイコン）に情報を渡す
        /// </summary>
        /// <param name="now">現在の数値</param>
        /// <param name="max">最大HP</param>
        public void setForce(int now, int max)
        {
            float percentage = 1.0f;
            // A max of 0 shows a full gauge instead of dividing by zero.
            if (max == 0)
            {
                percentage = 1.0f;
            }
            else
            {
                //現在のHP / 最大HP
                percentage = (float)now / (float)max;

                // The ratio is clamped to 0..1. Example: now 30 of max 120 gives 0.25, now -5
                // gives 0, and now 150 of max 100 gives 1.
                if (percentage <= 0)
                {
                    percentage = 0.0f;
                }
                if (percentage >= 1.0f)
                {
                    percentage = 1.0f;
                }

            }
            
            // 黒色のゲージ
            Vector3 vec = m_hpGage.transform.localScale;
            // Gauge length is expressed through the x scale, so the gauge's pivot decides which
            // end it shrinks toward. The text below shows the raw now value, not the clamped
            // ratio.
            vec.x = percentage;
            m_hpGage.transform.localScale = vec;

            //表示中の数値
            m_forceText.text = now.ToString();
        }

        /// <summary>
        /// アイコンの変更
        /// </summary>
        /// <param name="type">デバッガチェック用、タグ識別</param>
        /// <param name="army">白色アイコンの色変更</param>
        public void setType( ACTORTYPE type, ARMY army )
        {
            // DOOR and FORT each get their own sprite, and every other type uses the default one;
            // the tint comes from the army color.
            string images = "icon_01_mini";
            if (type == ACTORTYPE.DOOR)
            {
                images = "icon_03_mini";
            } else if (type == ACTORTYPE.FORT) {
                images = "icon_02_mini";
            }
            Sprite sp = GameManager.getInstance.battleManager.resourceManager.getUI01(images);
            Color cl = GameManager.getInstance.armyColor(army);
            // 白色のアイコン
            this.m_typeIcon.sprite = sp;
            this.m_typeIcon.color = cl;
        }

        /// <summary>
        /// 参照するオブジェクトをセットする
        /// </summary>
        /// <param name="target">参照オブジェクト（コンポーネント）</param>
        public void setTargetActor( GameObject target ) {
            m_mainCamera = GameManager.getInstance.MainCamera;          // ゲームマネージャからメインカメラを取得
            m_uiCamera = GameManager.getInstance.UICamera;              // ゲームマネージャからUIカメラを取得
            m_canvasRectTrans = GameManager.getInstance.HudTransform;   // ゲームマネージャからキャンバスを取得
            // Only the transform is kept, and Update reads its position each frame, so the icon
            // follows the target as it moves.
            m_targetTransform = target.transform;
        }

        /// <summary>
        /// 無効化
        /// </summary>
        public void setDisable()
        {
            // Only the three images are hidden; m_forceText and the per-frame positioning keep
            // running.
            m_gage.enabled = false;
            m_hpGage.enabled = false;
            m_typeIcon.enabled = false;
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            // Update does no null check, so setTargetActor must have run first, as createBaseIcon
            // ensures.
            m_hudPosition = Vector2.zero;

            //参照するオブジェクトのポジションを渡す
            //現在のコンポーネントがあるためローカルポジションに変換
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(m_mainCamera, m_targetTransform.position);
            // The target goes to screen pixels through the main camera, then into canvas-local
            // coordinates through the HUD camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_canvasRectTrans, screenPos, m_uiCamera, out m_hudPosition);

            // 参照位置のY座標をずらす
            m_hudPosition.y -= 10;

            //HUDのポジションを更新する
            this.transform.localPosition = m_hudPosition;

            // The scale follows the camera controller only when one exists; otherwise the current
            // scale is kept.
            if (GameManager.getInstance.cameraController != null) {
                m_myTrans.localScale = GameManager.getInstance.cameraController.m_uiIconScale;
            }
        }
    }
}
