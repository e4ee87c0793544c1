/*
 * Spirals registered UI objects in to the origin of their anchor space, then destroys them.
 * Objects must be passed to Add before Start, which tweens each anchored position toward zero once
 * over m_time seconds. Every tween update puts the object on a circle of the tweened radius,
 * rotating with Time.time scaled by m_Speed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Lambda
{
    public class SearchFinishEffect : MonoBehaviour
    {
        private List<GameObject> m_SearchObject = new List<GameObject>();

        [SerializeField, Range(0.1f, 200)]
        float m_time = 1f;

        [SerializeField, Range(0.1f, 500)]
        float m_Speed = 5;

        List<Vector2> m_startPosition = new List<Vector2>();

        void Start()
        {
            // Play runs only here, so objects added after Start are never animated.
            Play();
        }

        void Play()
        {
            foreach (var effect in m_SearchObject)
            {
                Vector2 to = Vector2.zero;
                Vector2 startPos = effect.GetComponent<RectTransform>().anchoredPosition;

                var startAngle = GetAngle(Vector2.zero, startPos) + 90;

                Action<Vector2> onUpdate = val =>
                {
                    var angle = GetAngle(Vector2.zero, val) + startAngle;

                    var radian = angle * Mathf.Deg2Rad;
                    // This is the phase in radians: with m_Speed 5, the object turns 5 radians per
                    // second on top of its angle offset.
                    var speed = Time.time * m_Speed + radian;

                    var from = val;
                    // The tweened value moves straight toward zero, so this radius shrinks to 0 as
                    // the tween ends.
                    float len = Vector2.Distance(from, Vector2.zero);

                    float x = Mathf.Cos(speed) * len;
                    float y = Mathf.Sin(speed) * len;

                    effect.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
                };

                LeanTween
                    .value(gameObject, startPos, to, m_time)
                    .setOnUpdate(onUpdate).setOnComplete(() => Destroy(effect));
            }
        }

        float GetAngle(Vector2 p1, Vector2 p2)
        {
            float dx = p2.x - p1.x;
            float dy = p2.y - p1.y;
            float rad = Mathf.Atan2(dy, dx);

            return rad * Mathf.Rad2Deg;
        }

        public void Add(GameObject target)
        {
            m_SearchObject.Add(target);
        }
    }
}
