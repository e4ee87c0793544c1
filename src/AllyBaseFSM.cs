/*
 * Shared base for the ally state behaviours on an actor's Animator. On entering a state it looks
 * up the owning ActorAlly through the ActorObjectInfo on the animator object's parent, and it
 * caches the battle actor manager. Subclasses then use the cached actorAlly. It also gives them a
 * wrapper for switching state, a choice between automatic and manual waiting, and a helper that
 * picks a reachable NavMesh point near a target.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Lambda
{
    public class AllyBaseFSM : SquadActorBaseFSM
    {
        protected ActorAlly actorAlly;

        protected BattleActorManager battleActorManager;

        public bool noAnimation = true;

        public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // The Animator sits on a child object, so the actor is read from the parent's
            // ActorObjectInfo; the hard cast throws InvalidCastException if that actor is not an
            // ActorAlly.
            Actor actor = animator.gameObject.transform.parent.GetComponent<ActorObjectInfo> ().actor;
            actorAlly = (ActorAlly)actor;
            battleActorManager = GameManager.getInstance.battleActorManager;
        }

        /// <summary>
        /// Tries up to cnt random points inside a sphere of radius range around targetActor and
        /// snaps each to the NavMesh within rangeRadius; the first point that snaps is returned
        /// with true.
        /// </summary>
        public bool getRandomPoint (Actor targetActor, float rangeRadius, float range, out Vector3 result, int cnt = 10)
        {
            for (int i = 0; i < cnt; i++)
            {
                Vector3 randomPoint = targetActor.transform.position + UnityEngine.Random.insideUnitSphere * range;
                NavMeshHit hit;
                if (NavMesh.SamplePosition (randomPoint, out hit, rangeRadius, NavMesh.AllAreas))
                {
                    result = hit.position;
                    return true;
                }
            }
            // If every try fails, or cnt is 0 or less, the ally's own position comes back with
            // false, so callers must check the return value before trusting result.
            result = actorAlly.transform.position;
            return false;
        }

        public void setState (Animator animator, string state)
        {
            setState (actorAlly, animator, state);
        }

        public void setWaitState (Animator animator)
        {
            // With automatic battle on, the ally goes to "Wait", which picks targets itself;
            // otherwise it goes to "SelectWait", which only reacts to nearby enemies.
            if (GameManager.getInstance.user.userSettingInfo.battleAutoMatic)
            {
                setState (animator, "Wait");
            }
            else
            {
                setState (animator, "SelectWait");
            }

        }
    }
}
