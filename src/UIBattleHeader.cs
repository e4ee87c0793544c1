/*
 * Drives the battle header gauges. The component registers itself with the UI manager on Start and
 * unregisters on destroy. updateValue totals current and maximum force over the ally squads, and
 * over the enemy squads while m_activeEnemy is set. It scales each gauge horizontally by that
 * ratio and shows the current total as text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    public class UIBattleHeader : MonoBehaviour
    {
        [Header("Ally")]
        public GameObject m_allyGage;
        public TMPro.TextMeshProUGUI m_allyValue;
        public GameObject m_allyUI;

        [Header("Enemy")]
        public GameObject m_enemyGage;
        public TMPro.TextMeshProUGUI m_enemyValue;
        public GameObject m_enemyUI;

        bool m_activeEnemy = true;

        private void Start()
        {
            GameManager.getInstance.UI.uiBattleHeader = this;
        }

        private void OnDestroy()
        {
            GameManager.getInstance.UI.uiBattleHeader = null;
        }
        public void updateValue()
        {
            {
                List<Actor> actors = GameManager.getInstance.battleActorManager.allyActors;

                int id = 0;
                int max = 0;
                for (int i = 0; i < actors.Count; ++i)
                {
                    // Every entry must be an ActorSquad; any other actor type gives null here and
                    // the next line throws.
                    ActorSquad squad = actors[i] as ActorSquad;
                    id += squad.actorInfo.nowForce;
                    max += squad.actorInfo.maxForce;
                }

                float rate = 0f;
                // With no force capacity the gauge is emptied instead of dividing by zero.
                if (Util.floatSafeEquals(max, 0f) == true)
                {
                    rate = 0f;
                }
                else
                {
                    // Squads at a total of 150 out of 200 give 0.75, so the gauge is three
                    // quarters wide.
                    rate = (float)id / max;
                }

                // Only the upper end is clamped, so current force above the maximum still draws a
                // full gauge.
                if (rate > 1f)
                {
                    rate = 1f;
                }
                Vector3 gageScale = m_allyGage.transform.localScale;
                gageScale.x = rate;
                m_allyGage.transform.localScale = gageScale;
                // The text shows the summed current force, not the ratio.
                m_allyValue.SetText(id.ToString());
            }

            // The enemy side repeats the ally calculation and is skipped when m_activeEnemy is
            // false.
            if (m_activeEnemy == true)
            {
                List<Actor> actors = GameManager.getInstance.battleActorManager.enemyActors;

                int id = 0;
                int max = 0;
                for (int i = 0; i < actors.Count; ++i)
                {
                    ActorSquad squad = actors[i] as ActorSquad;
                    id += squad.actorInfo.nowForce;
                    max += squad.actorInfo.maxForce;
                }

                float rate = 0f;
                if (Util.floatSafeEquals(max, 0f) == true)
                {
                    rate = 0f;
                }
                else
                {
                    rate = (float)id / max;
                }

                if (rate > 1f)
                {
                    rate = 1f;
                }

                Vector3 gageScale = m_allyGage.transform.localScale;
                gageScale.x = rate;
                m_enemyGage.transform.localScale = gageScale;
                m_enemyValue.SetText(id.ToString());
            }
       }
    }
}
