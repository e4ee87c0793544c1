/*
 * Runs a base building's defensive fire while the Animator is in the Defence state. Each update
 * skips on pause and handles battle results and pause bookkeeping. It clears a dead target and
 * turns the unit model toward a live one. It then alternates between firing and a cooldown
 * measured against BattleMain's view-update clock. Attack timing and the idle fallback go through
 * the AttackActionBuild cast of the actor's attack action.
 */
using UnityEngine;

namespace Lambda
{
    public class BaseFSMDefence : BaseBaseFSM
    {
        private bool isAttack;
        private float actionStartTime;
        private bool actionPause;
        private float pauseDiffTime;
        private GameObject unitModelObject;

        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorBase.SetAnimatorState ("Defence");
            // Starting with isAttack true fires on the first update that gets past the pause and
            // state checks.
            isAttack = true;
            actionPause = false;
            // The model is cached on entry; its localRotation is what gets aimed, not the actor's
            // own transform.
            unitModelObject = actorBase.actorObjectInfo.unitModelObject;
        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool ("Defence"))
            {
                return;
            }
            if (checkPauseActor ())
            {
                return;
            }

            if (chackReturnState (animator))
            {
                return;
            }
            if (((AttackActionBuild)actorBase.attackAction).target != null)
            {
                // A dead target is dropped, and no aim happens on that update.
                if (((AttackActionBuild)actorBase.attackAction).target.isDead)
                {
                    ((AttackActionBuild)actorBase.attackAction).target = null;
                }
                else
                {
                    var diff_target_z = 40f;
                    if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
                    {
                        if (!BattleNetworkSystem.getInstance.isHost)
                        {
                            diff_target_z = -40f;
                        }
                    }
                    if (actorBase is ActorCastle) {
                        diff_target_z = 0f;
                    }
                    Vector3 target = ((AttackActionBuild)actorBase.attackAction).target.transform.position;
                    Vector3 myPos = new Vector3 (actorBase.transform.position.x, actorBase.transform.position.y, actorBase.transform.position.z);
                    Vector3 diff = (target - myPos).normalized;
                    float distance_x = (target.x - myPos.x);
                    float distance_z = (target.z - myPos.z);
                    // Atan2 gives the angle from +x toward +z in degrees; subtracting 90 and
                    // negating turns it into a yaw measured from +z. For example, a target
                    // straight along +z gives 90, then 0, so no turn; one along +x gives 0, then
                    // -90, then 90.
                    float angle = Mathf.Atan2 (distance_z, distance_x) * 180 / Mathf.PI;
                    angle -= 90;
                    angle = -angle;
                    // Online, the yaw is flipped by 180 for allies on the non-host and for enemies
                    // on the host; offline it is flipped for enemies only.
                    if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
                    {
                        if (!BattleNetworkSystem.getInstance.isHost && actorBase.army == ARMY.ALLY)
                        {
                            angle += 180f;
                        }
                        else if (BattleNetworkSystem.getInstance.isHost && actorBase.army == ARMY.ENEMY)
                        {
                            angle += 180f;
                        }
                    }
                    else
                    {
                        if (actorBase.army == ARMY.ENEMY)
                        {
                            angle += 180f;
                        }
                    }
                    diff.y = 0;
                    unitModelObject.transform.localRotation = Quaternion.Euler (new Vector3 (0, angle, 0));
                }
            }
            // runAttack always returns true, so after firing the update goes on to the cooldown
            // checks next time.
            if (isAttack)
            {
                if (!runAttack ())
                {
                    setState (animator, "Defence");
                    return;
                }
            }
            else
            {
                checkNextAttack ();
                // When no attack is armed and no target is held, the attack action is told to
                // return to idle.
                if (!isAttack && ((AttackActionBuild)actorBase.attackAction).target == null)
                {
                    ((AttackActionBuild)actorBase.attackAction).PlayIdleFromAttack ();
                }
            }
        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        private bool chackReturnState (Animator animator)
        {
            if (!animator.GetBool ("Defence"))
            {
                return true;
            }

            if (actorBase.battleResult != BATTLERESULT.NONE)
            {
                setState (animator, "ResultAfter");
                return true;
            }

            // On the first paused check it saves how far into the cooldown the building was; on
            // resume it moves actionStartTime forward so the elapsed time picks up from that saved
            // value.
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
            return false;
        }
        private bool runAttack ()
        {
            actionStartTime = BattleMain.timeLastViewUpdate_Seconds;
            actorBase.attackAction.RunAttack ();
            isAttack = false;
            return true;
        }
        /// <summary>
        /// Arms the next shot once elapsed time passes attackSpeed divided by 60. For example, an
        /// attackSpeed of 120 waits more than 2 seconds on this clock.
        /// </summary>
        private void checkNextAttack ()
        {
            float nowtime = BattleMain.timeLastViewUpdate_Seconds - actionStartTime;
            if (nowtime > actorBase.attackSpeed / 60f)
            {
                isAttack = true;
            }
        }
    }
}
