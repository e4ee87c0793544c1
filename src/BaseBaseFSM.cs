/*
 * Shared base for the state behaviours of a base building's Animator. It resolves the ActorBase
 * from the parent object's ActorObjectInfo and tracks the battle pause state. Its setState drives
 * transitions by setting exactly one of five Animator bools. Each state's update returns early
 * unless its own bool is set.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Lambda
{
    public class BaseBaseFSM : StateMachineBehaviour
    {
        public ActorBase actorBase;
        public NavMeshObstacle navMeshObstacle;

        protected BattleActorManager battleActorManager;

        private bool isPause;

        public bool noAnimation = true;

        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Actor actor = animator.gameObject.transform.parent.GetComponent<ActorObjectInfo> ().actor;
            // Hard cast: it throws InvalidCastException if the parent's actor is not an ActorBase.
            actorBase = (ActorBase)actor;
            battleActorManager = GameManager.getInstance.battleActorManager;
        }

        /// <summary>
        /// Copies the global battle pause flag into isPause and returns it, so a state can tell on
        /// each update whether the battle is paused.
        /// </summary>
        public bool checkPauseActor ()
        {
            if (GameManager.getInstance.state.isBattlePause ())
            {
                if (!isPause)
                {
                    isPause = true;
                }
            }
            else
            {
                if (isPause)
                {
                    isPause = false;
                }
            }
            return isPause;
        }

        /// <summary>
        /// The actor is read again from the animator's parent, so this works without relying on
        /// actorBase.
        /// </summary>
        public void setState (Animator animator, string state)
        {
            Actor actor = animator.gameObject.transform.parent.GetComponent<ActorObjectInfo> ().actor;
            string[] animNames =
            {
                "Spawn",
                "Defence",
                "Wait",
                "Dead",
                "ResultAfter",
            };
            // The named bool is set and the other four are cleared, so only one state is active at
            // a time. A name outside the list clears all five and updates nothing on the actor.
            for (int i = 0; i < animNames.Length; i++)
            {
                if (animNames[i] == state)
                {
                    animator.SetBool (animNames[i], true);
                    actor.SetAnimatorState (animNames[i]);
                }
                else
                {
                    animator.SetBool (animNames[i], false);
                }
            }
        }
    }
}
