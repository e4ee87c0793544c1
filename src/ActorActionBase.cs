/*
 * Holds the owner and target of one actor action and supplies the default behaviour for the
 * virtual hooks SpawnInit, OnUpdate, RunAction, RunAttack, RunAttack_ONLINE and EndAttack, each of
 * which returns false here. The static factories choose the concrete action from a job type:
 * UpdateActionTower for cannons, AttackActionShooter for ranged and onmyou jobs,
 * AttackActionSoldier for every other attack job, and AttackActionBuild for the building case.
 * GetAttackSEName maps a job to the name of its attack sound effect.
 */
using UnityEngine;

namespace Lambda
{
    [System.Serializable]
    public  class ActorActionBase
    {
        /// <summary>
        /// Set only in the constructor, and read back through actor or, cast to ActorSquad, through
        /// ownerActor.
        /// </summary>
        [SerializeField]
        private Actor _ownerActor;
        [SerializeField]
        protected Actor targetActor;

        private BattleActorInfo _ownerInfo;

        /// <summary>
        /// ダメージ表示タイプ
        /// </summary>
        public DamageTextGenerator.DamageTextType damageTextType;
        /// <summary>
        /// Reads owner.army at once, so a null owner throws here. An ALLY owner gets AllyAttack
        /// damage text, and every other army gets EnemyAttack.
        /// </summary>
        public ActorActionBase(Actor owner)
        {
            this._ownerActor = owner;

            damageTextType = (owner.army == ARMY.ALLY)
                ? DamageTextGenerator.DamageTextType.AllyAttack
                : DamageTextGenerator.DamageTextType.EnemyAttack;
        }

        /// <summary>
        /// Plain access to targetActor; nothing is checked or notified when it is set.
        /// </summary>
        public Actor target
        {
            get { return this.targetActor; }
            set { this.targetActor = value; }
        }

        /// <summary>
        /// アクションタイプによるアクションクラスのイニシャライザ
        /// updateAction用
        /// </summary>
        public static ActorActionBase InitActorUpdateAction(ActorSquad owner, JOBTYPE type)
        {
            // Only CANNON has its own update action. Every other job gets this base class, whose
            // OnUpdate always returns false.
            switch (type)
            {
                case JOBTYPE.CANNON: return new UpdateActionTower(owner);
            }
            // デフォルト
            return new ActorActionBase(owner);
        }

        /// <summary>
        /// アクションタイプによるアクションクラスのイニシャライザ
        /// attackAction用
        /// </summary>
        public static ActorActionBase InitActorAttackAction(ActorSquad owner, JOBTYPE type)
        {
            // Ranged and onmyou jobs share the shooter action. For example, ARCHER and GUNNER get
            // AttackActionShooter, while SPEAR or any job not listed falls through to
            // AttackActionSoldier.
            switch (type)
            {
                case JOBTYPE.ARCHER:
                case JOBTYPE.ARCHER_STRONG:
                case JOBTYPE.RIDER_ARCHER:
                case JOBTYPE.GUNNER:
                case JOBTYPE.CANNON:
                case JOBTYPE.ONMYOU:
                case JOBTYPE.ONMYOU_ATTACK:
                case JOBTYPE.ONMYOU_JAMMER:
                    return new AttackActionShooter(owner);
            }
            // デフォルト
            return new AttackActionSoldier(owner);
        }

        public static ActorActionBase InitBuildActorAttackAction(ActorBase owner)
        {
            return new AttackActionBuild(owner);
        }

        /// <summary>
        /// スポーン時の初期化動作
        /// </summary>
        /// <returns>trueで終了</returns>
        public virtual bool SpawnInit()
        {
            // The base version never reports the spawn step as done; subclasses decide when to
            // return true.
            return false;
        }

        /// <summary>
        /// 動作。Updateで呼ばれる。　EnemyBattleManagerからも。
        ///         /// </summary>
        public virtual bool OnUpdate()
        {
            return false;
        }

        /// <summary>
        /// 通常アクション
        /// </summary>
        public virtual bool RunAction()
        {
            return false;
        }

        /// <summary>
        /// 攻撃アクション
        /// </summary>
        public virtual bool RunAttack()
        {
            return false;
        }

        /// <summary>
        /// 攻撃アクション（ONLINE用）
        /// </summary>
        public virtual bool RunAttack_ONLINE(Actor attacker, Actor[] targets,
            int[] damages, AttackCommand.ProcType procType,
            BattleSyncCommandSenderHeader commandHeader = null, AttackCommand command = null
        )
        {
            return false;
        }

        /// <summary>
        /// 攻撃終了時に呼ぶべき処理
        ///         /// </summary>
        /// <returns>trueで継続中</returns>
        public virtual bool EndAttack()
        {
            // Clears the owner's invisibility whenever an attack ends, then returns false, which
            // by the summary means the attack is no longer continuing.
            if (this._ownerActor.actorInfo.isInvisible)
            {
                this._ownerActor.actorInfo.isInvisible = false;
            }
            return false;
        }

        /// <summary>
        /// 攻撃時の足軽アクションのキャスト結果占有
        /// </summary>
        public ActorSquad ownerActor
        {
            // Direct cast: it throws InvalidCastException when the owner is an Actor that is not
            // an ActorSquad.
            get { return (ActorSquad)_ownerActor; }
        }

        /// <summary>
        /// オーナー占有（抽象クラスからの双方向アクセスが楽）
        /// </summary>
        public Actor actor
        {
            get { return _ownerActor; }
        }

        /// <summary>
        /// 攻撃時にSEを鳴らす
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetAttackSEName(JOBTYPE type)
        {
            // Each job family maps to one sound-effect name. Jobs not listed fall through to the
            // same name as the melee jobs, so a name is always returned.
            switch (type)
            {
                case JOBTYPE.WARRIOR:
                case JOBTYPE.ASHIGARU:
                case JOBTYPE.ASHIGARU_STRONG:
                case JOBTYPE.ASHIGARU_BREAK:
                case JOBTYPE.RIDER:
                case JOBTYPE.SAMURAI:
                case JOBTYPE.DESTROYER:
                    return "SE_BTL_KATANA";
                case JOBTYPE.RIDER_ARCHER:
                case JOBTYPE.ARCHER:
                case JOBTYPE.ARCHER_STRONG:
                    return "SE_BTL_YUMIYA";
                case JOBTYPE.SPEAR:
                case JOBTYPE.SPEAR_LONG:
                case JOBTYPE.RIDER_STRONG:
                    return "SE_BTL_YARI";
                case JOBTYPE.RIDER_GUNNER:
                case JOBTYPE.GUNNER:
                    return "SE_BTL_GUN";
                case JOBTYPE.CANNON:
                    return "SE_BTL_TAIHOU";
                case JOBTYPE.NINJA:
                case JOBTYPE.NINJA_BREAK:
                case JOBTYPE.NINJA_ASSASSIN:
                    return "SE_BTL_ISSEN";
                case JOBTYPE.ONMYOU:
                case JOBTYPE.ONMYOU_ATTACK:
                case JOBTYPE.ONMYOU_JAMMER:
                    return "SE_BTL_FUJUTSU1";
                default:
                    break;
            }
            return "SE_BTL_KATANA";
        }

    }
}
