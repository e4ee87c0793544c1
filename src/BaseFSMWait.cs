using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Passes a base building straight from Wait into Defence on its first update. If a battle
    /// result is already set, it goes to ResultAfter instead.
    /// </summary>
    public class BaseFSMWait : BaseBaseFSM
    {
        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorBase.SetAnimatorState ("Wait");
        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool ("Wait"))
            {
                return;
            }

            if (actorBase.battleResult != BATTLERESULT.NONE)
            {
                setState (animator, "ResultAfter");
                return;
            }
            // No condition is checked before this, so Wait lasts only until the first update that
            // finds the Wait bool set and no battle result.
            setState (animator, "Defence");

        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
