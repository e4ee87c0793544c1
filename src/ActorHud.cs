/*
 * Places a UI element over a world-space object and keeps it there. createActorHud instantiates a
 * prefab chosen by ACTORHUDTYPE under the game's HUD transform, then calls setTargetActor, which
 * caches both cameras, the canvas rect and the target and turns on per-frame tracking. Update then
 * moves the element into canvas space every frame, and setValue resizes the HP bar for the
 * NAMEANDHP type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class ActorHud : MonoBehaviour
    {
        public Camera m_mainCamera;
        public Camera m_uiCamera;
        public Transform m_targetTransform;
        public ACTORHUDTYPE m_type;
        public Text m_label;
        public int m_value1;
        public int m_value2;
        public RectTransform m_HPTrans;
        public RectTransform m_canvasRectTrans;
        bool m_enableHuDControll = false;
        Vector2 m_HudPos;

        /// <summary>
        /// Hudを作成
        /// </summary>
        public static GameObject createActorHud(ACTORHUDTYPE type, GameObject target, string text )
        {
            // Without a HUD parent no object is made and callers receive null.
            if (GameManager.getInstance.HudTransform == null)
            {
                return null;
            }

            string path = "";
            if (type == ACTORHUDTYPE.MARKNAME)
            {
                path = "Prefabs/UI/Hud/HudNamePlate";
            }
            else if (type == ACTORHUDTYPE.NAMEANDHP)
            {
                path = "Prefabs/UI/Hud/HudNamePlate3";
            }
            else
            {
                // Any type other than MARKNAME and NAMEANDHP falls through to this prefab.
                path = "Prefabs/UI/Hud/HudNamePlate2";
            }
            GameObject hudPrefab = (GameObject)LoadManager.load(path);
            GameObject hudObj = GameObject.Instantiate(hudPrefab) as GameObject;
            hudObj.transform.SetParent(GameManager.getInstance.HudTransform, false);
            hudObj.GetComponent<ActorHud>().setTargetActor(type, target, text);

            return hudObj;
        }

		/// <summary>
		/// Must run before Update does any tracking; until it sets the flag, the HUD stays where
		/// the prefab put it.
		/// </summary>
		public void setTargetActor(ACTORHUDTYPE type, GameObject target, string text )
        {
            m_type = type;
            m_mainCamera = GameManager.getInstance.MainCamera;
            m_uiCamera = GameManager.getInstance.UICamera;
            m_canvasRectTrans = GameManager.getInstance.HudTransform;
            m_targetTransform = target.transform;
            m_enableHuDControll = true;
            m_label.text = text;
        }

        public void setLabel( string txt)
        {
            m_label.text = txt;
        }

        public void setValue( int value1,int value2 )
        {
            m_value1 = value1;
            m_value2 = value2;
            updateValue();
        }

        /// <summary>
        /// Destroy only takes effect at the end of the frame, so clearing the flag first stops
        /// further positioning in the meantime.
        /// </summary>
        public void setDestory()
        {
            m_enableHuDControll = false;
            GameObject.Destroy(this.gameObject);
        }

        void Start()
        {
            m_HudPos = Vector2.zero;
        }

		void Update()
        {
            if (m_enableHuDControll)
            {
                m_HudPos = Vector2.zero;
                // Positioning takes two steps: the main camera projects the world position to
                // screen pixels, then the UI camera maps those pixels into the local space of the
                // HUD canvas rect.
                Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(m_mainCamera, m_targetTransform.position);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_canvasRectTrans, screenPoint, m_uiCamera, out m_HudPos);
                this.transform.localPosition = m_HudPos;
            }
        }

        /// <summary>
        /// 値の更新
        /// </summary>
        void updateValue()
        {
            if (m_type != ACTORHUDTYPE.NAMEANDHP)
            {
                return;
            }
            // The bar width is 160 scaled by value1/value2; for example 30 of 120 gives 160 * 0.25
            // = 40.
            float scaleX = 160 * ((float)m_value1 / (float)m_value2);
            Vector2 vec = m_HPTrans.sizeDelta;
            vec.x = scaleX;
            m_HPTrans.sizeDelta = vec;
        }
    }
}
