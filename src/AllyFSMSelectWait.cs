using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Idle state for manual control. It waits for the player to order a move. It hands over to the
    /// automatic Wait state as soon as automatic battle is switched on, and it starts a move toward
    /// an enemy that the target system finds close enough to attack.
    /// </summary>
    public class AllyFSMSelectWait : AllyBaseFSM
    {

        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorAlly.SetAnimatorState ("SelectWait");
            actorAlly.setSoldierAnimation (SoldierController.ANIMATION.IDLE);

        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool ("SelectWait"))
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

            // Checked before isMoving, so turning on automatic battle takes priority over a
            // pending manual move.
            if (GameManager.getInstance.user.userSettingInfo.battleAutoMatic)
            {
                setWaitState (animator);
                return;
            }

            if (actorAlly.isMoving)
            {
                setState (animator, "Move");
                return;
            }

            // A nearby enemy only triggers setMove here; the switch to Move happens on a later
            // update through the isMoving check above.
            if (actorAlly.targetSystem.CheckNearActorAttack ())
            {
                Actor targetActor = actorAlly.targetSystem.target;
                actorAlly.setMove (targetActor, targetActor.transform.position);
                return;
            }
        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
