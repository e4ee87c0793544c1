/*
 * Tracks provisions for the ally and enemy armies and refills both at the same per-second rate,
 * capped at BRING_PROVISIONS_MAX. Init derives that rate from m_addRecoveryPoint / m_addTime and
 * must run before the coroutine, or the rate stays 0. RecoveryBringProvisions is a coroutine that
 * credits the time elapsed since its last frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda {
	public class BattleBringProvisionsSystem {
        public const float BRING_PROVISIONS_MAX = 10.0f; 
		public const float INIT_BRING_PROVISIONS = 5.0f;

		[SerializeField]
		float m_oneSecondAddPoint;

		[SerializeField]
		float m_allyBringProvisions = INIT_BRING_PROVISIONS;
		[SerializeField]
		float m_enemyBringProvisions = INIT_BRING_PROVISIONS;

		[SerializeField]
		float m_addTime = 2.8f;

		[SerializeField]
		float m_addRecoveryPoint = 1.0f;

		float oldFrame = -1;

		public BattleBringProvisionsSystem () {
		}
            
		public void Init(){
			m_allyBringProvisions = INIT_BRING_PROVISIONS;
			m_enemyBringProvisions = INIT_BRING_PROVISIONS;
			// With the defaults, 1.0 / 2.8 gives about 0.357 points per second.
			m_oneSecondAddPoint = m_addRecoveryPoint / m_addTime;
		}

		public void SetSuddonDeath(){
			// Each call halves the period again; the first call takes the rate from about 0.357 to
			// about 0.714 per second.
			m_addTime /= 2.0f;
			m_oneSecondAddPoint = m_addRecoveryPoint / m_addTime;
		}

		public IEnumerator RecoveryBringProvisions(){
			oldFrame = BattleMain.timeLastViewUpdate_Seconds;
			while(true) {
                // While the battle is paused, oldFrame moves up to the current time, so paused
                // time is never credited.
                if(GameManager.getInstance.state.isBattlePause()){
                    float subFrame = BattleMain.timeLastViewUpdate_Seconds - oldFrame;
                    oldFrame += subFrame;
                    yield return null;
                    continue;
                }

                // While suspended, oldFrame is left as it is, so the whole suspended span is
                // credited on the first frame after resuming.
                if (BattleMain.getInstance.IsSuspended)
                {
                    yield return null;
                    continue;
                }

                float addFrame = BattleMain.timeLastViewUpdate_Seconds - oldFrame;
                float addPoint = addFrame * m_oneSecondAddPoint;
                // Clamped at the cap: with 9.8 points and a gain of 0.357, the total becomes 10.
                m_allyBringProvisions = ( m_allyBringProvisions + addPoint >= BRING_PROVISIONS_MAX ) ? BRING_PROVISIONS_MAX : m_allyBringProvisions + addPoint;
                m_enemyBringProvisions = ( m_enemyBringProvisions + addPoint >= BRING_PROVISIONS_MAX ) ? BRING_PROVISIONS_MAX : m_enemyBringProvisions + addPoint;

				oldFrame += addFrame;
				yield return null;
            }
		}

		/// <summary>
		/// Setting addTime does not recompute the rate; that only happens in Init or
		/// SetSuddonDeath.
		/// </summary>
		public float addTime {set{ m_addTime =value ;} get{ return m_addTime ; }}
		public float allyBringProvisions {set{ m_allyBringProvisions =value ;} get{ return m_allyBringProvisions ; }}
		public float enemyBringProvisions {set{ m_enemyBringProvisions =value ;} get{ return m_enemyBringProvisions ; }}
	}
}
