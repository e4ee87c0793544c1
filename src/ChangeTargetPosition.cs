/*
 * At Start, moves every object in m_changeObjects onto m_target's position, optionally keeping
 * each object's own height and scattering it on the horizontal plane. Nothing happens when
 * m_target is null, and values set through the properties after Start are not applied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// ターゲットの位置に自身を設定する
    /// </summary>
    public class ChangeTargetPosition : MonoBehaviour
    {
        /// <summary>ターゲット</summary>
        public GameObject m_target;
        /// <summary>ターゲットの周辺にランダムで設定</summary>
        public List<GameObject> m_changeObjects;
        /// <summary>ランダムの範囲</summary>
        public float m_range;
        /// <summary>ランダムで出すかどうか</summary>
        public bool m_isRange;
        /// <summary>ターゲットの高低を無視するか</summary>
        public bool m_ignoreTargetHeight;

        void Start()
        {
            if (m_target != null)
            {
                //位置の変更
                for (int i = 0; i < m_changeObjects.Count; i++)
                {
                    // Read fresh for each object, so one object's height or offset does not carry
                    // over to the next.
                    var targetPos = m_target.transform.position;
                    if (m_ignoreTargetHeight)
                    {
                        targetPos.y = m_changeObjects[i].transform.position.y;
                    }
                    if (m_isRange)
                    {
                        // X and Z get separate draws, so each object lands in a square around the
                        // target; with m_range 2 the offsets lie between -2 and 2 on each axis.
                        targetPos.x += Random.Range(-m_range, m_range);
                        targetPos.z += Random.Range(-m_range, m_range);
                    }

                    m_changeObjects[i].transform.position = targetPos;
                }
            }
        }

        public GameObject target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        public float range
        {
            get { return m_range; }
            set { m_range = value; }
        }

        public bool isRange
        {
            get { return m_isRange; }
            set { m_isRange = value; }
        }

        public bool ignoreTargetHeight
        {
            get { return m_ignoreTargetHeight; }
            set { m_ignoreTargetHeight = value; }
        }
    }
}
