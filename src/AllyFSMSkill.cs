using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Runs an ally's skill with the battle paused. On entry it sets the battle state to PAUSE and
    /// starts the skill. Once the actor reports that the skill is no longer in use, it returns to
    /// the state stored in prevState. Exit sets the battle state back to NONE.
    /// </summary>
    public class AllyFSMSkill : AllyBaseFSM
    {
        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorAlly.SetAnimatorState ("Skill");
            GameManager.getInstance.state.setBattleState (StateManager.BATTLESTATE.PAUSE);
            actorAlly.setSkill ("hoge");

        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

            if (!animator.GetBool ("Skill"))
            {
                return;
            }
            if (!actorAlly.isUseSkill)
            {
                // Returns to whatever state the actor recorded before the skill, instead of a
                // fixed state.
                setState (animator, actorAlly.prevState);
                return;
            }

            checkPauseActor ();
        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            GameManager.getInstance.state.setBattleState (StateManager.BATTLESTATE.NONE);
            checkPauseActor ();
        }
    }
}
