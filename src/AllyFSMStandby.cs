using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Makes a spawned ally wait out the rest of its standbyDelay before joining the fight. The
    /// remaining delay is worked out from the time since the instance was created. If any delay is
    /// left, a timed action is scheduled to clear isStandby. Once isStandby is false, an update
    /// enables the nav agent, refreshes the HUD and sends the ally to the automatic or manual wait
    /// state.
    /// </summary>
    public class AllyFSMStandby : AllyBaseFSM
    {
        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorAlly.SetAnimatorState ("Standby");
            actorAlly.isSpawnOk = true;
            // The remaining delay is standbyDelay minus the time since creation, with milliseconds
            // converted to seconds. For example, a delay of 3.0 and an instance created 1200 ms
            // ago leave 1.8.
            float diff = actorAlly.actorInfo.standbyDelay - ((BattleMain.timeLastViewUpdate_MillSeconds - actorAlly.actorInfo.createdInstanceTime_MillSeconds) * 0.001f);
            if (diff <= 0.0f)
            {
                actorAlly.isStandby = false;
            }
            else
            {
                actorAlly.isStandby = true;
                // Clears standby after the remaining delay through the battle time manager rather
                // than polling here.
                TimeAction act = new TimeAction (() =>
                {
                    actorAlly.isStandby = false;
                },
                diff, false, null);
                GameManager.getInstance.battleManager.battleTimeManager.SetTimeAction (act);
            }
            actorAlly.setSoldierAnimation (SoldierController.ANIMATION.IDLE);

            SoundManager.getInstance.playSE ("SE_BTL_SHUTSUJIN", -1);
            // When no delay remains, the update runs at once so the ally can leave Standby on the
            // frame it entered, provided the Standby bool is already set.
            if (diff <= 0.0f)
            {
                OnStateUpdate (animator, stateInfo, layerIndex);
            }
        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool ("Standby"))
            {
                return;
            }

            if (actorAlly.isDead)
            {
                setState (animator, "Dead");
                return;
            }

            // Leaving standby also clears isSpawnOk, which entry had set, and turns the nav agent
            // on so the ally can move.
            if (!actorAlly.isStandby)
            {
                actorAlly.isSpawnOk = false;
                actorAlly.enableAgent (true);
                actorAlly.updateHud ();
                setWaitState (animator);
            }
        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }

    }
}
