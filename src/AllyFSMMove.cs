/*
 * Drives an ally's movement while it is in the Move state. Each update runs the shared one-frame
 * move step as many times as the current play speed's whole number. On entry it clears the arrival
 * flag and starts the run animation; on exit it resets the moved pointer.
 */
using UnityEngine;

namespace Lambda
{
    public class AllyFSMMove : AllyBaseFSM
    {
        private float pathUpdateTime = 0.25f;

        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorAlly.isArrival = false;
            // Cannon jobs keep their current soldier animation while moving; every other job
            // switches to running.
            if (actorAlly.actorInfo.jobType != JOBTYPE.CANNON)
            {
                actorAlly.setSoldierAnimation (SoldierController.ANIMATION.RUN);
            }
        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The play speed is floored, so a speed of 2.7 gives two move steps per update and any
            // speed below 1 gives none.
            int cnt = Mathf.FloorToInt (BattleMain.GetPlaySpeedNow ());
            for (int i = 0; i < cnt; i++)
            {
                UpdateMoveOneFrame (actorAlly);
            }
        }

        public void JumpAction ()
        {
            JumpAction (actorAlly);
        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            actorAlly.moveSystem.ResetMovedPointer ();
        }
    }
}
