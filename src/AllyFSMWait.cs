using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Automatic idle state for an ally. On entry it searches once for enemy targets and drops its
    /// obstacle flag. Each update sends the ally to Move if it is already moving, or starts a move
    /// toward the current target.
    /// </summary>
    public class AllyFSMWait : AllyBaseFSM
    {

        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorAlly.SetAnimatorState ("Wait");
            actorAlly.moveSystem.ResetMovedPointer ();
            // The enemy search runs only on entry; updates read the target it chose and do not
            // search again.
            actorAlly.targetSystem.Search (ARMY.ENEMY);
            actorAlly.setObstacle (false);
            actorAlly.setSoldierAnimation (SoldierController.ANIMATION.IDLE);

        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool ("Wait"))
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
                setState (animator, "Dead");
                return;
            }

            // Checked before the target, so a move already in progress goes to Move instead of
            // being redirected toward the target.
            if (actorAlly.isMoving)
            {
                setState (animator, "Move");
                return;
            }
            Actor targetActor = actorAlly.targetSystem.target;
            if (targetActor == null)
            {
                return;
            }
            // setMove is called on every update that has a target, until isMoving sends the ally
            // to Move.
            actorAlly.setMove (targetActor, targetActor.transform.position);

        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
