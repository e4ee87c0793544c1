/*
 * Holds a dead ally in the Dead state. Attack targets are cleared on entry. Leaving the state
 * clears the death flag and puts the ally back into standby.
 */
using UnityEngine;

namespace Lambda
{
    public class AllyFSMDead : AllyBaseFSM
    {
        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorAlly.SetAnimatorState ("Dead");
            actorAlly.targetSystem.ResetAttackTargets ();
        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool ("Dead"))
            {
                return;
            }

        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Exit clears isDead and sets isStandby, so a later Standby state starts out waiting
            // for standbyDelay.
            actorAlly.isDead = false;
            actorAlly.isStandby = true;
        }
    }
}
