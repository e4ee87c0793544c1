using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Holds a newly spawned ally in Spawn while the battle state's isBattleBegan returns true. On
    /// the first update where it returns false, it moves the ally to Standby.
    /// </summary>
    public class AllyFSMSpawn : AllyBaseFSM
    {
        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorAlly.SetAnimatorState ("Spawn");
        }

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!animator.GetBool ("Spawn"))
            {
                return;
            }
            if (GameManager.getInstance.state.isBattleBegan ())
            {
                return;
            }
            // The base setState goes through SquadActorBaseFSM, and the actor's recorded state is
            // also set to Standby right after.
            setState (animator, "Standby");
            actorAlly.SetAnimatorState ("Standby");
        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
