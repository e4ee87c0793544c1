/*
 * Runs an ally's attack loop while the Animator is in the Attack state. On each update,
 * chackReturnState first decides whether to leave the state or hold still. The ally then turns
 * toward its lock-on or current target and alternates between runAttack and a cooldown check. The
 * cooldown is measured from actionStartTime against BattleMain's view-update clock. It is shifted
 * forward after a battle pause, so paused time does not count toward the next attack.
 */
using UnityEngine;

namespace Lambda
{
    public class AllyFSMAttack : AllyBaseFSM
    {
        /// <summary>
        /// True when the cooldown has elapsed and runAttack should fire on this update;
        /// checkNextAttack sets it and runAttack clears it.
        /// </summary>
        private bool isAttack;
        /// <summary>
        /// Clock time of the last attack; checkNextAttack measures elapsed time from here, and the
        /// pause handling moves it forward.
        /// </summary>
        private float actionStartTime;
        private bool actionPause;
        /// <summary>
        /// Elapsed time since the last attack, saved when a pause begins, so that on resume
        /// actionStartTime can be rebuilt to give the same elapsed time.
        /// </summary>
        private float pauseDiffTime;
        private bool attackIsNonTarget;
        /// <summary>
        /// The cooldown used by the next check is the attackSpeed read when the previous attack was
        /// armed; it starts at 0 and is not reset on state entry, so it carries over between visits
        /// to this state.
        /// </summary>
        private int attackWaitTime;

        public ActorAlly actorSelf
        {
            get { return actorAlly; }
        }

        /// <summary>
        /// Entering the state marks the actor as attacking and as an obstacle and clears any
        /// user-chosen target flag; it also resets the moved pointer so a later move starts fresh.
        /// </summary>
        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorSelf.SetAnimatorState ("Attack");
            actorSelf.actorInfo.isAttack = true;
            actorSelf.setObstacle (true);
            actorSelf.setRoll ();
            isAttack = false;
            actionPause = false;
            attackIsNonTarget = false;
            actorSelf.targetSystem.userSelected = false;
            actorSelf.moveSystem.ResetMovedPointer ();

            // In online battles the ally's position is sent out for sync at the moment it stops to
            // attack.
            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
            {
                BattleNetworkSystem.getInstance.CreateSyncActorPositionCommand (actorSelf);
            }
        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (chackReturnState (animator))
            {
                return;
            }
            // The lock-on target takes priority over targetActor; the y component is zeroed so the
            // actor only turns around the vertical axis, and using Time.deltaTime as the Lerp
            // factor closes that fraction of the remaining angle each frame.
            if (actorSelf.targetSystem.attackLockOnActor != null)
            {
                Vector3 diff = (actorSelf.targetSystem.attackLockOnActor.gameObject.transform.position - actorSelf.gameObject.transform.position).normalized;
                diff.y = 0;
                actorSelf.gameObject.transform.rotation = Quaternion.Lerp (
                    actorSelf.gameObject.transform.rotation,
                    Quaternion.LookRotation (diff),
                    Time.deltaTime
                );
            }
            else if (actorSelf.targetActor != null)
            {
                Vector3 diff = (actorSelf.targetActor.gameObject.transform.position - actorSelf.gameObject.transform.position).normalized;
                diff.y = 0;
                actorSelf.gameObject.transform.rotation = Quaternion.Lerp (
                    actorSelf.gameObject.transform.rotation,
                    Quaternion.LookRotation (diff),
                    Time.deltaTime
                );
            }
            if (isAttack)
            {
                runAttack ();
            }
            else
            {
                checkNextAttack ();
                // After a cooldown check that did not arm an attack, an actor with no target but a
                // soldier custom component is put back to idle.
                if (!isAttack && actorSelf.targetActor == null && actorSelf.soldier != null && actorSelf.soldier.solderCustomComponent != null)
                {
                    actorSelf.PlayIdleFromAttack ();
                }
            }
        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            actorSelf.actorInfo.isAttack = false;
        }

        /// <summary>
        /// The checks run in priority order, and any that returns true skips the rest of this
        /// update: the Attack bool, then battle result, death, missing or allied target, pause,
        /// jumping target, manual move, dead target, and a failed attack.
        /// </summary>
        private bool chackReturnState (Animator animator)
        {
            if (!animator.GetBool ("Attack"))
            {
                return true;
            }

            if (actorSelf.battleResult != BATTLERESULT.NONE)
            {
                setState (animator, "ResultAfter");
                return true;
            }

            if (actorSelf.isDead)
            {
                setState (animator, "Dead");
                return true;
            }

            if (actorSelf.targetActor == null)
            {
                setWaitState (animator);
                return true;
            }

            if (actorSelf.targetActor.army == ARMY.ALLY)
            {
                setWaitState (animator);
                return true;
            }

            // On the first paused update it stores how far into the cooldown the actor was. On
            // resume it shifts actionStartTime forward. For example, an attack at 10.0 and a pause
            // at 10.4 store 0.4; resuming at 15.0 gives actionStartTime 14.6, so the elapsed time
            // is 0.4 again.
            if (checkPauseActor ())
            {
                if (!actionPause)
                {
                    pauseDiffTime = BattleMain.timeLastViewUpdate_Seconds - actionStartTime;
                    actionPause = true;
                }
                return true;
            }
            else
            {
                if (actionPause)
                {
                    actionStartTime = BattleMain.timeLastViewUpdate_Seconds - pauseDiffTime;
                    actionPause = false;
                }
            }

            // While a squad target is jumping, the attacker only holds; it neither attacks nor
            // leaves the state.
            if (actorSelf.targetActor as ActorSquad)
            {
                ActorSquad actor = actorSelf.targetActor as ActorSquad;
                if (actor.isJumping)
                {
                    return true;
                }
            }

            // A manual move order wins over attacking: the actor switches to Move and drops its
            // obstacle flag, status and target.
            if (actorSelf.moveSystem.moveType == MOVETYPE.MANUAL)
            {
                setState (animator, "Move");
                actorSelf.setObstacle (false);
                actorSelf.resetStatus ();
                actorSelf.resetTarget ();
                return true;
            }

            if (actorSelf.targetActor.isDead)
            {
                setWaitState (animator);
                actorSelf.setObstacle (false);
                actorSelf.resetStatus ();
                actorSelf.resetTarget ();
                return true;
            }

            // Set by runAttack when RunAttack reports failure; the actor then gives up this target
            // and waits, on the update after the failed attack.
            if (attackIsNonTarget)
            {
                setWaitState (animator);
                actorSelf.setObstacle (false);
                actorSelf.resetStatus ();
                actorSelf.resetTarget ();
                return true;
            }
            if (actorSelf.targetActor is ActorFort && actorSelf.targetActor.army == ARMY.ALLY)
            {
                setWaitState (animator);
                actorSelf.setObstacle (false);
                actorSelf.resetStatus ();
                actorSelf.resetTarget ();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does nothing while the soldier is still in its attack, so the cooldown only starts when
        /// a new attack actually begins.
        /// </summary>
        private void runAttack ()
        {
            if (actorSelf.getSoldierIsAttack ())
            {
                return;
            }
            actionStartTime = BattleMain.timeLastViewUpdate_Seconds;
            if(!actorSelf.attackAction.RunAttack ()){
                attackIsNonTarget = true;
            }
            // Attack targets are cleared after every attempt, so each attack works from freshly
            // chosen targets.
            actorSelf.targetSystem.ResetAttackTargets ();
            isAttack = false;
        }
        /// <summary>
        /// Arms the next attack once the elapsed time passes the previous cooldown. For example, a
        /// stored value of 90 arms it after more than 1.5 seconds on this clock; the current
        /// attackSpeed is then stored for the following round.
        /// </summary>
        private void checkNextAttack ()
        {
            float nowtime = BattleMain.timeLastViewUpdate_Seconds - actionStartTime;
            if (nowtime > attackWaitTime / 60f)
            {
                attackWaitTime = actorSelf.attackSpeed;
                isAttack = true;
            }
        }
    }
}
