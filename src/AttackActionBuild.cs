/*
 * Runs a building's ranged attack that keeps its target between calls, fires bullets on a timer
 * and drives the model's Animation clips. RunAttack validates or replaces the stored target and
 * computes damage once. It then either sends an OnlyAttack command online or calls RunAttackBuild,
 * which RunAttack_ONLINE also uses when replaying OnlyAttack. RunAttackBuild plays the attack clip
 * and schedules the bullet through the battle time manager. When an attack effect exists, it also
 * schedules PlayIdleFromAttack to return the model to Idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    /// <summary>城攻撃時処理</summary>
    [Serializable]
    public class AttackActionBuild : ActorActionBase
    {
        /// <summary>
        /// Held as ActorBase so range, army and object info are reachable; the same object is
        /// handed to the base class.
        /// </summary>
        [SerializeField] private ActorBase _baseActor;

        public AttackActionBuild(ActorBase owner) : base(owner)
        {
            _baseActor = owner;
        }

        /// <summary>オンライン同期中の戦闘処理</summary>
        public override bool RunAttack_ONLINE(Actor attacker, Actor[] targets, int[] damages, AttackCommand.ProcType procType, BattleSyncCommandSenderHeader commandHeader, AttackCommand command = null)
        {
            // OnlyAttack starts the animated shot at the first target. OnlyDamage applies each
            // paired damage with this building as attacker. Any other procType is ignored, and
            // every branch returns true.
            if (procType == AttackCommand.ProcType.OnlyAttack)
            {//攻撃（アニメ開始）

                RunAttackBuild(targets[0], damages[0], commandHeader, command);
                return true;
            }
            else if (procType == AttackCommand.ProcType.OnlyDamage)
            {//ダメージ（アニメが開始してある前提）

                for (int i = 0; i < targets.Length; ++i)
                {
                    targets[i].receiveAttack(_baseActor, damages[i], (int)this.damageTextType);
                }
                return true;
            }
            return true;
        }

        /// <summary>外見が[_nn_Attacker]の建造物の攻撃。移動はしない。</summary>
        public override bool RunAttack()
        {
            // The stored target is dropped when dead, when standby, or when farther than
            // attackRange measured on the building's height plane. With range 10, a horizontal
            // offset of 8 and a height gap of 20 keep it, because y is flattened.
            if (targetActor != null)
            {
                if (targetActor.isDead || targetActor.actorInfo.isStandby)
                {//既に敵が死んでいる、味方になっている
                    targetActor = null;
                }
                else
                {//攻撃対象が現在の位置から遠くに行ってしまったらやめる
                    Vector3 battleViewActorPosition = targetActor.transform.position;
                    battleViewActorPosition.y = _baseActor.gameObject.transform.position.y;
                    float length = Vector3.Distance(battleViewActorPosition, _baseActor.gameObject.transform.position);
                    if (length > _baseActor.actorInfo.range.attackRange)
                    {
                        targetActor = null;
                    }
                }
            }
            if (targetActor == null)
            { //攻撃時、現在攻撃出来る敵をロックオンする。
                List<Actor> actors = new List<Actor>();
                // Neutral buildings search both ALLY and ENEMY; others search the opposing army
                // plus NONE. The first actor in findRangeActors' order is taken.
                if (_baseActor.army == ARMY.NONE)
                {//中立の場合、自分以外の敵対するアーミーを狙う
                    actors = GameManager.getInstance.battleActorManager.findRangeActors(_baseActor, new[] { ARMY.ALLY, ARMY.ENEMY });
                }
                else
                {
                    ARMY army = (_baseActor.army == ARMY.ALLY ? ARMY.ENEMY : ARMY.ALLY);
                    actors = GameManager.getInstance.battleActorManager.findRangeActors(_baseActor, new[] { army, ARMY.NONE });
                }
                if (actors.Count > 0)
                {
                    targetActor = actors[0];
                }
            }
            if (targetActor == null)
            { //敵対対象がいなかった
                return false;
            }
            // Also applies to a freshly found target, so one with nowForce 0 that is not yet
            // flagged dead is rejected.
            if (targetActor.isDead || targetActor.actorInfo.nowForce <= 0)
            { //対象の敵が死んでいる
                return false;
            }

            //ダメージ計算
            int damage = DamageCalculation.calucDamageNormalAttack(_baseActor, targetActor);

            //攻撃を開始する
            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
            {
                // Online, only the attack phase is sent; nothing is animated locally on this path.
                BattleNetworkSystem.getInstance.CreateAttackCommand(_baseActor, new Actor[] { targetActor }, new int[] { damage }, (int)damageTextType, AttackCommand.ProcType.OnlyAttack);
                return true;
            }
            else
            {
                return RunAttackBuild(targetActor, damage);
            }
        }

        /// <summary>攻撃開始</summary>
        public bool RunAttackBuild(Actor pTargetActor, int pDamage, BattleSyncCommandSenderHeader commandHeader = null, AttackCommand command = null)
        {
            // Repeats the dead and force checks because the online replay reaches here without
            // RunAttack's checks.
            if (pTargetActor == null)
            {
                return false;
            }
            if (pTargetActor.isDead || pTargetActor.actorInfo.nowForce <= 0)
            { //対象の敵が死んでいる
                return false;
            }

            // EndAttack is tied to the model's attack invoke callback and is skipped if the target
            // has died by then.
            _baseActor.actorObjectInfo.unitSoldierCustom.SetAttackInvokeCallBack(() =>
            {
                if (pTargetActor == null)
                {
                    return;
                }
                if (pTargetActor.isDead)
                {
                    return;
                }
                EndAttack();
            });

            if (_baseActor.actorObjectInfo.unitSoldierCustom != null)
            {
                // A model that is not attacking has its Animation stopped before PlayAttackAnim.
                // AsiBowAttack is then played on unitModelAnim in every case.
                if (_baseActor.actorObjectInfo.unitSoldierCustom.isAttack == false)
                {
                    _baseActor.actorObjectInfo.unitModelAnim.GetComponent<Animation>().Stop();
                }
                _baseActor.actorObjectInfo.unitSoldierCustom.PlayAttackAnim();
            }
            _baseActor.actorObjectInfo.unitModelAnim.GetComponent<Animation>().Play("AsiBowAttack");

            // This local shadows the targetActor member, so the delayed bullet keeps this target
            // even if RunAttack later clears or replaces the member.
            Actor targetActor = pTargetActor;
            //攻撃を仕掛ける
            TimeAction timeAction = new TimeAction(() =>
            { //アニメーションと共に攻撃が開始されるようにする
                if (targetActor.isDead)
                {
                    return;
                }
                // Runs after the 0.7333 delay given to TimeAction, firing only if the target is
                // still alive; the bullet object takes the building's name.
                ActorBullet actorBullet = GameManager.getInstance.battleActorManager.CreateActorBullet(_baseActor);
                actorBullet.SetInit(false);
                actorBullet.Fire(_baseActor, targetActor, pDamage);
                actorBullet.gameObject.name = _baseActor.name;
            }, 0.7333f);

            GameManager.getInstance.battleManager.battleTimeManager.SetTimeAction(timeAction);

            if (_baseActor.actorObjectInfo.unitSoldierCustom != null && _baseActor.actorObjectInfo.unitSoldierCustom.GetAttackEffect() != null)
            {//エフェクトがあれば「攻撃終了」前からIdle通常に戻しておく
                // With an attack effect, Idle is restored after one full AsiBowAttack length,
                // since normalizedTime is 1.0. A 1.5 clip schedules the switch at 1.5, unless the
                // building is dead by then.
                float nomalizedTime = 1.0f;
                Animation anim = _baseActor.actorObjectInfo.unitModelAnim;
                float animLength = nomalizedTime * anim["AsiBowAttack"].length;
                TimeAction timeAtkAction = new TimeAction(() =>
                {
                    if (_baseActor.isDead == true) return;
                    PlayIdleFromAttack();
                }, animLength);
                GameManager.getInstance.battleManager.battleTimeManager.SetTimeAction(timeAtkAction);
            }
            return true;
        }

        /// <summary>
        /// Stops the attack clip, plays Idle and hides the attack effect. unitSoldierCustom must be
        /// set, and RunAttackBuild only schedules this call when it is.
        /// </summary>
        public void PlayIdleFromAttack()
        {
            _baseActor.actorObjectInfo.unitModelAnim.GetComponent<Animation>().Stop("AsiBowAttack");
            _baseActor.actorObjectInfo.unitModelAnim.GetComponent<Animation>().Play("Idle");

            _baseActor.actorObjectInfo.unitSoldierCustom.HideAttackEffect();
        }
    }
}
