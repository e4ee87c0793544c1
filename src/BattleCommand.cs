/*
 * A queued battle action whose type is fixed at construction, plus the actor data that
 * BattleCommandManager reads when it runs it.
 */
using UnityEngine;
namespace Lambda{
    public class BattleCommand
    {
        [SerializeField]
        Actor _ownerActor;

        [SerializeField]
        BattleActorInfo _ownerActorInfo;

        [SerializeField]
        BattleCommandManager.ActionType _actionType;


        public BattleCommand(BattleCommandManager.ActionType atype)
        {
            _actionType = atype;
        }

        public BattleCommandManager.ActionType actionType { get { return _actionType; } }

        public Actor ownerActor { get { return _ownerActor; } set { _ownerActor = value; } }

        public BattleActorInfo actorInfo { get { return _ownerActorInfo; } set{ _ownerActorInfo =value ;} }


        
    }

}
