using System;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Shakes its object around the local position it had when Shake was called. The offset
    /// dies down over the shake time, and the object is put back where it was at the end or on
    /// ShakeCancel.
    /// </summary>
    public class ObjectShake : MonoBehaviour
    {
        public float m_shakeTime = 0.5f;
        /// <summary>
        /// Largest offset on each axis, at the start of the shake.
        /// </summary>
        public float m_strength = 10f;

        private Vector3 m_origin;
        private float m_elapsed;
        private bool m_isShaking;
        private Action m_onEnd;

        public void Shake(Action onEnd)
        {
            m_origin = transform.localPosition;
            m_elapsed = 0f;
            m_onEnd = onEnd;
            m_isShaking = true;
        }

        /// <summary>
        /// Stops without calling the end callback.
        /// </summary>
        public void ShakeCancel()
        {
            if (!m_isShaking) return;
            m_isShaking = false;
            transform.localPosition = m_origin;
        }

        void Update()
        {
            if (!m_isShaking) return;
            m_elapsed += Time.deltaTime;
            if (m_elapsed >= m_shakeTime)
            {
                this.ShakeCancel();
                if (m_onEnd != null)
                {
                    m_onEnd();
                }
                return;
            }
            float power = m_strength * (1f - m_elapsed / m_shakeTime);
            transform.localPosition = m_origin + new Vector3(UnityEngine.Random.Range(-power, power), UnityEngine.Random.Range(-power, power), 0f);
        }
    }
}
