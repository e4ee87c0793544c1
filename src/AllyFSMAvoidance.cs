/*
 * Handles a short sidestep for an ally. On entry it sets a nav destination toward its target actor
 * and position. The first update that passes the battle-result and death checks always leaves the
 * state for the automatic or manual wait state. That update either finishes the move on arrival or
 * drops the target.
 */
using UnityEngine;

namespace Lambda
{
    public class AllyFSMAvoidance : AllyBaseFSM
    {

        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorAlly.SetAnimatorState ("Avoidance");
            // The destination is set once on entry; updates below only check arrival and never
            // re-path.
            actorAlly.setDestination (actorAlly.targetActor, actorAlly.targetPosition);
        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool ("Avoidance"))
            {
                return;
            }

            if (actorAlly.battleResult != BATTLERESULT.NONE)
            {
                setState (animator, "ResultAfter");
                return;
            }

            if (actorAlly.isDead)
            {
                // Return here, so the arrival checks below do not run in the same
                // update.
                setState (animator, "Dead");
                return;
            }
            // On arrival the move is completed and cleared before waiting, so the wait state does
            // not see a move that is still active.
            if (actorAlly.isMoveArrival ())
            {
                actorAlly.setMoveArrival ();
                actorAlly.resetMove ();
                setWaitState (animator);
                return;
            }
            else
            {
                // When not yet arrived, the ally clears its obstacle flag, status and target on
                // its way back to waiting.
                setWaitState (animator);
                actorAlly.setObstacle (false);
                actorAlly.resetStatus ();
                actorAlly.resetTarget ();
            }
        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
