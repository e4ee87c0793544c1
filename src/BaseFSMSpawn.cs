using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Holds a base building in Spawn while the battle state's isBattleBegan returns true. On the
    /// first update where it returns false, it switches the building to Wait.
    /// </summary>
    public class BaseFSMSpawn : BaseBaseFSM
    {
        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter (animator, stateInfo, layerIndex);
            actorBase.SetAnimatorState ("Spawn");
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
            // This uses BaseBaseFSM.setState, which also records Wait on the actor.
            setState (animator, "Wait");
        }

        public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
