/*
 * Once at Start, points this object at m_target and stretches the lifetime of every child particle
 * system so particles moving at their start speed just reach the target. Setting target or
 * ignoreTargetHeight after Start has no effect, since nothing runs again.
 */
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// ターゲット方向を見るように設定する
    /// </summary>
    public class ChangeTargetDirection : MonoBehaviour
    {
        /// <summary>ターゲット</summary>
        public GameObject m_target;

        /// <summary>ターゲットの高低を無視するか</summary>
        public bool m_ignoreTargetHeight;

        void Start()
        {
            if (m_target != null)
            {
                //サーチアニメーションの長さを調整
                float totalDistance = Vector3.Distance(this.transform.position, m_target.transform.position);
                var particles = GetComponentsInChildren<ParticleSystem>();
                foreach (var particle in particles)
                {
                    var main = particle.main;
                    // Lifetime is distance divided by speed: for a target 10 units away and a
                    // start speed of 5 this gives 2 seconds. Only the constant part of startSpeed
                    // is read.
                    main.startLifetime = (ParticleSystem.MinMaxCurve)(totalDistance / main.startSpeed.constant);

                }

                //方向の変更
                Vector3 targetPos = m_target.transform.position;
                if (m_ignoreTargetHeight)
                {
                    // Levels the aim so the object turns only around its vertical axis.
                    targetPos.y = this.transform.position.y;
                }

                Vector3 movedir = targetPos - this.transform.position;
                this.transform.forward = movedir;
            }
        }

        public GameObject target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        public bool ignoreTargetHeight
        {
            get { return m_ignoreTargetHeight; }
            set { m_ignoreTargetHeight = value; }
        }


    }
}
