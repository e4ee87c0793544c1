/*
 * Keeps a face icon with a force gauge pinned above an actor on the HUD. createFaceIcon
 * instantiates it under the HUD transform and binds it to a target. Each Update projects the
 * target's world position through the main camera, then into the HUD's local space using the UI
 * camera. The other setters fill in the gauge ratio, army colors, the type icon sprite and the
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Lambda
{
    public class UIFaceIcon : MonoBehaviour
    {
        [Header("Set Object")]
        public Image m_faceImage;
        public Image m_hpGage;
        public Image m_hpBar;
        public UiEffect.GradientColor m_hpBarGradient;
        public Image m_typeIcon;

        private Camera m_mainCamera;
        private Camera m_uiCamera;
        private Vector2 m_hudPosition;
        private RectTransform m_canvasRectTrans;
        private Transform m_targetTransform;

        [SerializeField] private TMPro.TextMeshProUGUI m_nameText;

        public static GameObject createFaceIcon(GameObject target, string text)
        {
            // Without a HUD canvas there is nowhere to place the icon, so callers get null and
            // must check for it.
            if (GameManager.getInstance.HudTransform == null)
            {
                return null;
            }
            string fpath = "Prefabs/Hud/UIFaceIcon";
            var res = LoadManager.load(fpath);
            GameObject obj = GameObject.Instantiate((GameObject)res);
            obj.transform.SetParent(GameManager.getInstance.HudTransform, false);
            obj.GetComponent<UIFaceIcon>().setTargetActor(target, text);
            return obj;

        }

        RectTransform m_myTrans;
		private void Awake()
		{
			// Cached once so onDrawPosition can set the scale each frame without a cast.
			m_myTrans = (transform as RectTransform);
		}

		public void setForce(int now, int max)
        {
            //HPからゲージ長を計算
            float gageRate = 1f;
            if (max == 0)
            {
                // A zero maximum draws a full bar rather than dividing by zero.
                gageRate = 1f;
            }
            else
            {
                // The ratio is clamped to 0..1: 30 of 120 gives 0.25, and a negative value gives
                // an empty bar.
                gageRate = (float)now / max;
                if (gageRate <= 0f)
                {
                    gageRate = 0f;
                }
                if (gageRate >= 1f)
                {
                    gageRate = 1f;
                }
            }
            Vector3 gageScale = m_hpBar.transform.localScale;
            gageScale.x = gageRate;
            m_hpBar.transform.localScale = gageScale;
        }

        public void setArmy(ARMY army)
        {
            // All three colors follow the army value through GameManager.
            m_hpGage.color = GameManager.getInstance.armyColor(army);
            m_hpBarGradient.colorLeft = GameManager.getInstance.armyGradientLeftColor(army);
            m_hpBarGradient.colorRight = GameManager.getInstance.armyGradientRightColor(army);
        }

        public void setFaceImage(string key,bool isAwake,JOBTYPE jType)
        {
                //下側のFaceみたいなマーク
                var iconSprite = GameManager.getInstance.battleManager.resourceManager.getCharImageSmall(key, isAwake);
                m_typeIcon.sprite = iconSprite;
        }

        public void setActorName(string name)
        {
            m_nameText.text = name;
        }

        public void setJobImage(JOBTYPE key)
        {
        }

        public void setTargetActor(GameObject target, string text)
        {
            //対象を設定する
            m_mainCamera = GameManager.getInstance.MainCamera;
            m_uiCamera = GameManager.getInstance.UICamera;
            m_canvasRectTrans = GameManager.getInstance.HudTransform;
            m_targetTransform = target.transform;
        }
        private void Update()
        {
            onDrawPosition();
        }



        public void onDrawPosition()
        {
            // This is also true once the target is destroyed, because Unity's null check reports
            // destroyed objects as null; the icon then stays at its last position.
            if (m_targetTransform == null)
            {
                return;
            }
            m_hudPosition = Vector2.zero;
            // Two steps: world position to screen pixels through the gameplay camera, then screen
            // pixels to the HUD rectangle's local space through the UI camera.
            var v = RectTransformUtility.WorldToScreenPoint(m_mainCamera, m_targetTransform.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_canvasRectTrans, v, m_uiCamera, out m_hudPosition);
            // Shifted 10 local units below the projected point.
            m_hudPosition.y = m_hudPosition.y - 10;
            transform.localPosition = m_hudPosition;


            //表示座標を作成できたら
            //Camera側で面使用大きさを調整してるので
            if (GameManager.getInstance.cameraController != null)
            {
                // Scale follows the camera controller each frame, so every face icon reads the
                // same value and resizes together with the camera.
                m_myTrans.localScale = GameManager.getInstance.cameraController.m_uiIconScale;
            }
        }
    }
}
