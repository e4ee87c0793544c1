/*
 * Lets a UI element be dragged within a vertical band and reports its position as a fraction of
 * that band. OnDrag moves it by the pointer delta and clamps only y between m_MinDistance.y and
 * m_MaxDistance.y. Move(float) sets the position from a fraction, and GetMoveLength reads a
 * fraction back. moveAction runs every frame in Update and again after each drag step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
    public class DragObject : MonoBehaviour, IDragHandler
    {
        public RectTransform m_rectTransform;
        public Vector2 m_MaxDistance = Vector2.zero;
        public Vector2 m_MinDistance = Vector2.zero;
        public bool X_Disable;
        public bool Y_Disable;
        public UnityAction moveAction;

        void Start()
        {
            // Replaces any RectTransform set in the Inspector with this object's own.
            m_rectTransform = GetComponent<RectTransform>();
        }

        private void Update()
        {
            if (moveAction != null)
            {
                moveAction();
            }
        }

        public void InitPosition()
        {
            if (m_rectTransform == null)
            {
                return;
            }
            m_rectTransform.anchoredPosition = m_MaxDistance;
        }

        public void OnDrag(PointerEventData e)
        {
            Move(e);
        }

        public void Move(PointerEventData e)
        {
            float dx = e.delta.x;
            float dy = e.delta.y;
            if (X_Disable)
            {
                dx = 0;
            }
            if (Y_Disable)
            {
                dy = 0;
            }
            // x has no clamp; X_Disable is the only thing here that keeps it from drifting.
            m_rectTransform.anchoredPosition += new Vector2(dx, dy);
            //UIの端に行かないように移動先を調整
            if (m_rectTransform.anchoredPosition.y > m_MaxDistance.y)
            {
                m_rectTransform.anchoredPosition =
                new Vector3(m_rectTransform.anchoredPosition.x, m_MaxDistance.y, 0);
            }
            if (m_rectTransform.anchoredPosition.y < m_MinDistance.y)
            {
                m_rectTransform.anchoredPosition =
                new Vector3(m_rectTransform.anchoredPosition.x, m_MinDistance.y, 0);
            }
            if (moveAction != null)
            {
                moveAction();
            }
        }

        public void Move(float distance)
        {
            // A fraction of 0 returns without moving, so it does not snap to m_MaxDistance.y.
            if (distance == 0)
            {
                return;
            }
            var totalDistance = m_MaxDistance.y - m_MinDistance.y;
            // The fraction is measured down from the top: with Max.y 0, Min.y -400 and distance
            // 0.25, y becomes -100 and x is reset to 0.
            m_rectTransform.anchoredPosition =
                new Vector3(0, m_MaxDistance.y - (totalDistance * distance), 0);
        }

        public float GetMoveLength()
        {
            // Measures from m_MinDistance, the opposite end from Move(float), using full 2D
            // distances; at y -100 in the band above, with x equal to Min.x, it returns 300/400 =
            // 0.75.
            float totalDistance = Vector3.Distance(m_MaxDistance, m_MinDistance);
            float distance = Vector3.Distance(m_rectTransform.anchoredPosition, m_MinDistance);
            if (totalDistance == 0)
            {
                return 0.0f;
            }
            return distance / totalDistance;
        }
    }
}
