/*
 * Applies battle skills to actors and tracks which skills are active. For skills whose stayTime is
 * 0, Invoke walks every active actor, keeps those in the skill's range, and applies the skill
 * details through AddSkillContent, spawning an effect on each actor it affects. If any actor was
 * affected, Invoke plays a sound and records a BattleViewData_Ougi under the skill's unique ID in
 * _activeSkillList_sync. Effects created with an end check poll that record to know when to stop;
 * on actors they also stop when the actor dies. CheckTarget filters actors by side, structure
 * flag, general status and job.
 */
using System.Collections.Generic;
using UnityEngine;
using Lambda.Battle.ViewData;

namespace Lambda
{
    /// <summary>
    /// Skill系の管理を行う
    /// </summary>
    public class SkillManager
    {
        //==============================================
        //	メンバ変数
        //==============================================
        Dictionary<SkillKind, SkillAction> skillActions = new Dictionary<SkillKind, SkillAction>()
        {
            {SkillKind.AttackUp, null },
            {SkillKind.AttackDown, null },
            {SkillKind.SpdUp, null },
            {SkillKind.SpdDown, null },
            {SkillKind.AttackSpdUp, null },
            {SkillKind.AttackSpdDown, null },
            {SkillKind.Recover, null },
        };
        /// <summary>
        /// Keyed by the skill's unique ID. Invoke uses Dictionary.Add, so an ID that is already
        /// present makes Add throw ArgumentException. Effect end checks index this dictionary
        /// directly, so an entry has to stay here for as long as its effects are polling.
        /// </summary>
        [SerializeField]
        Dictionary<string, BattleViewData_Ougi> _activeSkillList_sync = new Dictionary<string, BattleViewData_Ougi>();			//すべて『現在発動中』であるスキルを格納している

        public SkillManager()
        {
            // The keys already exist from the field initializer, so these indexer assignments
            // replace the null values. All seven kinds get the same handler.
            this.skillActions[SkillKind.AttackUp] = new SkillAction(SkillAction_CreateAreaContent);
            this.skillActions[SkillKind.AttackDown] = new SkillAction(SkillAction_CreateAreaContent);

            this.skillActions[SkillKind.SpdUp] = new SkillAction(SkillAction_CreateAreaContent);
            this.skillActions[SkillKind.SpdDown] = new SkillAction(SkillAction_CreateAreaContent);

            this.skillActions[SkillKind.AttackSpdUp] = new SkillAction(SkillAction_CreateAreaContent);
            this.skillActions[SkillKind.AttackSpdDown] = new SkillAction(SkillAction_CreateAreaContent);

            this.skillActions[SkillKind.Recover] = new SkillAction(SkillAction_CreateAreaContent);

            this._activeSkillList_sync = new Dictionary<string, BattleViewData_Ougi>();
        }

        public Dictionary<string, BattleViewData_Ougi> ActiveSkillList_sync { get { return this._activeSkillList_sync; } }



        /// <summary>
        /// Scans every active skill and returns a new list, which is empty when the player has
        /// none. Adding to or removing from the result leaves _activeSkillList_sync unchanged.
        /// </summary>
        public List<BattleViewData_Ougi> GetPlayerOugiViewDatas(int playerID)
        {
            List<BattleViewData_Ougi> result = new List<BattleViewData_Ougi>();
            foreach(var viewData in ActiveSkillList_sync.Values)
            {
                if (viewData.playerID == playerID)
                {
                    result.Add(viewData);
                }
            }

            return result;
        }


        //==============================================
        //	スキルの処理を実行
        //==============================================
        public void Invoke(int pPlayerID, ARMY army, Vector3 pos, BattleSkillInfo skillInfo, string skillUniqueID, int invokeTime)
        {
            // Only skills with stayTime 0 are applied here. For any other stayTime, isActive stays
            // false, so nothing is applied, no sound plays and nothing is recorded.
            bool isActive = false;
            //同時に実行する
            if (skillInfo.stayTime == 0)
            {
                var actors = GameManager.getInstance.battleActorManager.actors;
                for (int i = 0; i < actors.Count; ++i)
                {
                    // Each actor must pass three filters in this order: it is active, it is in
                    // range of pos, and AddSkillContent accepts it. A skill whose only details are
                    // recoveries still heals inside AddSkillContent, but AddSkillContent returns
                    // false, so that actor gets no end-checked effect and does not set isActive.
                    if (GameManager.getInstance.battleActorManager.CheckActorIsActive(actors[i]) == false) continue;
                    if (false == skillInfo.rangeInfo.checkRangeActor(pos, actors[i])) continue;
                    if (false == AddSkillContent(army, skillUniqueID, skillInfo, actors[i], invokeTime)) continue;

                    // The effect's end check reads the record for skillUniqueID, which Invoke adds
                    // only after this loop.
                    CreateSkillEffect(actors[i], skillInfo, skillUniqueID);

                    isActive = true;
                }
            }

            if (isActive)
            {
                // isActive requires AddSkillContent to have found at least one detail, so
                // skillDetailList[0] exists here. The sound comes from that first detail's kind
                // only.
                SoundManager.getInstance.playSE(GetSkillSEName(skillInfo.skillDetailList[0].skillKind));
                _activeSkillList_sync.Add(skillUniqueID, new BattleViewData_Ougi(pPlayerID, skillInfo.skillID, skillUniqueID, invokeTime));
            }
        }

        public void CreateSkillEffect(GameObject target, BattleSkillInfo skillInfo, string skillUniqueID, bool endCheck = true)
        {
            // Overload for a bare GameObject. With endCheck, the effect stops once the skill
            // record reports IsFinish. Without it, the effect manager gets no stop condition.
            string effectName = GetEffectName(skillInfo.effectType);
            if (endCheck)
            {
                GameManager.getInstance.battleManager.battleEffectManager.CreateSkillEffect(target, effectName, () =>
                {
                    if (_activeSkillList_sync[skillUniqueID].IsFinish())
                    {
                        return true;
                    }

                    return false;
                });
            }
            else
            {
                GameManager.getInstance.battleManager.battleEffectManager.CreateSkillEffect(target, effectName);
            }
        }

        /// <summary>
        /// スキルエフェクト作成
        /// </summary>
        /// <param name="target"></param>
        /// <param name="skillInfo"></param>
        /// <param name="skillUniqueID"></param>
        /// <param name="endCheck"></param>
        public void CreateSkillEffect(Actor target, BattleSkillInfo skillInfo, string skillUniqueID, bool endCheck = true)
        {
            // Same as the GameObject overload, except the stop condition also fires when the
            // target actor is dead. This ends effects on killed actors even while the skill record
            // is still running.
            string effectName = GetEffectName(skillInfo.effectType);
            if (endCheck)
            {
                GameManager.getInstance.battleManager.battleEffectManager.CreateSkillEffect(target.gameObject, effectName, () =>
                {
                    if (_activeSkillList_sync[skillUniqueID].IsFinish())
                    {
                        return true;
                    }
                    if(target.isDead)
                    {
                        return true;
                    }
                    return false;
                });
            }
            else
            {
                GameManager.getInstance.battleManager.battleEffectManager.CreateSkillEffect(target.gameObject, effectName);
            }
        }

        /// <summary>
        /// スキルを効果を対象のアクターに反映する
        /// </summary>
        /// <param name="useARMY"></param>
        /// <param name="uniqueSkillID"></param>
        /// <param name="skillInfo"></param>
        /// <param name="actor"></param>
        /// <param name="pBattleTimeMillSeconds"></param>
        /// <returns></returns>
        public bool AddSkillContent(ARMY useARMY, string uniqueSkillID, BattleSkillInfo skillInfo, Actor actor, int pBattleTimeMillSeconds)
        {
            // One SkillContent collects every non-recovery detail that targets this actor. It is
            // attached to the actor's condition under uniqueSkillID only if it holds at least one
            // detail.
            SkillContent content = new SkillContent(uniqueSkillID, skillInfo,pBattleTimeMillSeconds);
            bool isActiveContent = false;
            for (int i = 0; i < skillInfo.skillDetailList.Count; ++i)
            {
                if (CheckTarget(useARMY,skillInfo.skillDetailList[i], actor) == false)
                {
                    continue;
                }
                // Recovery is applied at once instead of being stored, so a recovery detail alone
                // never makes this method return true.
                if (skillInfo.skillDetailList[i].skillKind == SkillKind.Recover)
                {
                    //体力回復
                    SkillAction_Recover(actor, skillInfo.skillDetailList[i]);
                    // int.Parse throws FormatException if effectType is not numeric. When it
                    // parses to 7, an effect with no end check is spawned, so that effect is not
                    // tied to the lifetime of the skill record.
                    if(int.Parse(skillInfo.effectType) == 7)
                    {
                        CreateSkillEffect(actor.gameObject, skillInfo, uniqueSkillID, false);
                    }
                }
                else
                {
                    content.AddContent(skillInfo.skillDetailList[i]);
                    isActiveContent = true;
                }
                
            }
            if (isActiveContent)
            {
                actor.actorInfo.condition.addSkillContent( uniqueSkillID, content);
                return true;
            }

            return false;
        }

        public void SkillAction_CreateAreaContent(Vector3 pos, BattleSkillInfo skillInfo, BattleSkillDetaiInfo skillDetailInfo)
        {
        }



        public void SkillAction_Recover(Actor actor, BattleSkillDetaiInfo skillDetailInfo)
        {
            // Worked example with maxForce 1000 and nowForceOriginal 400. Addition with value1 150
            // gives 550. Subtraction with 150 gives 250. Multiplication with 200 adds 200, giving
            // 600. division with 200 subtracts 200, giving 200.
            int recoverValue = 0;
            switch (skillDetailInfo.calcType)
            {
                case CalcuType.Addition:
                    recoverValue = (int)skillDetailInfo.value1;
                    break;
                case CalcuType.Subtraction:
                    recoverValue = -(int)skillDetailInfo.value1;
                    break;
                case CalcuType.Multiplication:
                    // value1 is read in thousandths, so 150 means 15 percent. With maxForce 999
                    // the result is (int)149.85 = 149, because the cast truncates toward zero.
                    recoverValue = (int)(actor.actorInfo.maxForce * (skillDetailInfo.value1 / 1000f));
                    break;
                case CalcuType.division:
                    // Applies the same per-mille ratio as a loss. Truncation toward zero turns
                    // -149.85 into -149.
                    recoverValue = (int)(actor.actorInfo.maxForce * (-skillDetailInfo.value1 / 1000f));
                    break;
            }

            // The result is based on nowForceOriginal, not on the current nowForce. A calcType not
            // listed above leaves recoverValue at 0, which sets nowForce back to nowForceOriginal.
            // Only the upper bound is clamped.
            actor.actorInfo.nowForce = actor.actorInfo.nowForceOriginal + recoverValue;

            if (actor.actorInfo.nowForce >= actor.actorInfo.maxForce)
            {
                actor.actorInfo.nowForce = actor.actorInfo.maxForce;
            }

        }

        /// <summary>
        /// The four SkillAction_ wrappers each fix a PARAM (ATK or DEF) and forward to DamageAction
        /// or CreateBuffData. Only the buff pair forwards numCount.
        /// </summary>
        void SkillAction_AtkDamage(Actor ownerActor, BattleActorInfo actorInfo, BattleSkillDetaiInfo skillInfo, int numCount)
        {
            DamageAction(ownerActor, actorInfo, skillInfo, PARAM.ATK);
        }
        void SkillAction_DefDamage(Actor ownerActor, BattleActorInfo actorInfo, BattleSkillDetaiInfo skillInfo, int numCount)
        {
            DamageAction(ownerActor, actorInfo, skillInfo, PARAM.DEF);
        }

        void SkillAction_AtkBuff(Actor ownerActor, BattleActorInfo actorInfo, BattleSkillDetaiInfo skillInfo, int numCount)
        {
            CreateBuffData(ownerActor, actorInfo, PARAM.ATK, skillInfo, numCount);
        }

        void SkillAction_DefBuff(Actor ownerActor, BattleActorInfo actorInfo, BattleSkillDetaiInfo skillInfo, int numCount)
        {
            CreateBuffData(ownerActor, actorInfo, PARAM.DEF, skillInfo, numCount);
        }

        public void CreateBuffData(Actor ownerActor, BattleActorInfo actorInfo, PARAM param, BattleSkillDetaiInfo skillInfo, int numCount)
        {
        }

        /// <summary>
        /// アクターと使用対象を発動条件の対象になっているかの確認をする
        /// </summary>
        /// <param name="detailInfo"></param>
        /// <param name="actor"></param>
        /// <returns></returns>
        public bool CheckTarget(ARMY useARMY,BattleSkillDetaiInfo detailInfo, Actor actor)
        {
            // Side checks compare useARMY with actor.army only for ALLY and ENEMY, so a NONE user
            // or a NONE-side actor passes every side test. Cases that break out of the switch
            // still face the job filter below. The general cases return before that filter, and
            // the cost-gauge cases always reject.
            switch (detailInfo.skillTarget)
            {
                // Accepts any actor. Only the job filter still applies.
                case SkillTarget.None:
                    {
                        //誰にでも適応するスキル
                        break;
                    }
                // The Unit variants reject structures, the Build variants require them, and the
                // All variants accept both.
                case SkillTarget.AllyUnit:
                    {
                        if (useARMY == ARMY.ALLY && actor.army == ARMY.ENEMY) return false;
                        if (useARMY == ARMY.ENEMY && actor.army == ARMY.ALLY) return false;
                        if (actor.isStructure == true) return false;
                        break;
                    }
                case SkillTarget.EnemyUnit:
                    {
                        if (useARMY == ARMY.ALLY && actor.army == ARMY.ALLY) return false;
                        if (useARMY == ARMY.ENEMY && actor.army == ARMY.ENEMY) return false;
                        if (actor.isStructure == true) return false;
                        break;
                    }
                case SkillTarget.AllyUnitAll:
                    {
                        if (useARMY == ARMY.ALLY && actor.army == ARMY.ENEMY) return false;
                        if (useARMY == ARMY.ENEMY && actor.army == ARMY.ALLY) return false;
                        break;
                    }
                case SkillTarget.EnemyUnitAll:
                    {
                        if (useARMY == ARMY.ALLY && actor.army == ARMY.ALLY) return false;
                        if (useARMY == ARMY.ENEMY && actor.army == ARMY.ENEMY) return false;
                        break;
                    }
                case SkillTarget.AllyBuild:
                    {
                        if (useARMY == ARMY.ALLY && actor.army == ARMY.ENEMY) return false;
                        if (useARMY == ARMY.ENEMY && actor.army == ARMY.ALLY) return false;
                        if (actor.isStructure == false) return false;
                        break;
                    }
                case SkillTarget.EnemyBuild:
                    {
                        if (useARMY == ARMY.ALLY && actor.army == ARMY.ALLY) return false;
                        if (useARMY == ARMY.ENEMY && actor.army == ARMY.ENEMY) return false;
                        if (actor.isStructure == false) return false;
                        break;
                    }
                case SkillTarget.AllyGeneralUnit:
                    {
                        // If the actor is the general, this returns true before the job filter;
                        // every other actor returns false.
                        if(useARMY == ARMY.ALLY)
                        {
                            if (actor.army == ARMY.ENEMY) return false;
                            // The ally general is found through GetGeneralHeroInfo().id and the
                            // enemy general through GetGeneralEnemyInfo().objID. Both are compared
                            // with actor.actorInfo.objID.
                            if (GameManager.getInstance.battleManager.allyUserData.GetGeneralHeroInfo().id == actor.actorInfo.objID) return true;
                        }
                        if(useARMY == ARMY.ENEMY)
                        {
                            if (actor.army == ARMY.ALLY) return false;
                            if (GameManager.getInstance.battleManager.enemyUserData.GetGeneralEnemyInfo().objID == actor.actorInfo.objID) return true;
                        }                        

                        return false;
                    }
                case SkillTarget.EnemyGeneralUnit:
                    {
                        // Mirror of AllyGeneralUnit: the user's opposing general passes and
                        // everyone else is rejected. Because both general cases return directly,
                        // targetJob is never checked for generals.
                        if (useARMY == ARMY.ALLY)
                        {
                            if (actor.army == ARMY.ALLY) return false;
                            if (GameManager.getInstance.battleManager.enemyUserData.GetGeneralEnemyInfo().objID == actor.actorInfo.objID) return true;
                        }
                        if (useARMY == ARMY.ENEMY)
                        {
                            if (actor.army == ARMY.ENEMY) return false;
                            if (GameManager.getInstance.battleManager.allyUserData.GetGeneralHeroInfo().id == actor.actorInfo.objID) return true;
                        }

                        return false;
                    }
                case SkillTarget.AllyCostGauge:
                    {
                        // The cost-gauge targets never match an actor.
                        return false;
                    }
                case SkillTarget.EnemyCostGauge:
                    {
                        return false;
                    }
                case SkillTarget.Max:
                    break;
                default:
                    break;
            }
            // JOBTYPE.NONE means any job; otherwise the job must match exactly.
            if (detailInfo.targetJob != JOBTYPE.NONE)
            {
                if (detailInfo.targetJob != actor.actorInfo.jobType)
                {
                    return false;
                }
            }
            return true;
        }
        public string GetSkillSEName(SkillKind skillKind)
        {
            // Only AttackUp and AttackDown have a sound. Every other kind returns string.Empty,
            // which Invoke still passes to playSE.
            switch (skillKind)
            {
                case SkillKind.AttackUp: return "SE_BTL_BUF";
                case SkillKind.AttackDown: return "SE_BTL_DEBUF";
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// スキルの詳細な種類に対応したパラメータの分類を返す
        /// </summary>
        /// <param name="skillKind"></param>
        /// <returns></returns>
        public static PARAM getKind(SkillKind skillKind)
        {
            // Bind shares PARAM.SPD with the speed kinds. Recover, Regene and any kind not listed
            // map to PARAM.NONE.
            switch (skillKind)
            {
                case SkillKind.AttackUp:
                case SkillKind.AttackDown:
                    return PARAM.ATK;

                case SkillKind.SpdUp:
                case SkillKind.SpdDown:
                case SkillKind.Bind:
                    return PARAM.SPD;

                case SkillKind.AttackSpdUp:
                case SkillKind.AttackSpdDown:
                    return PARAM.ATKSPD;

                default:
                    break;
            }
            return PARAM.NONE;
        }

        /// <summary>
        /// EffectTypeから作成するエフェクトを返す
        /// </summary>
        /// <param name="effectID"></param>
        /// <returns></returns>
        public string GetEffectName(string effectID)
        {
            //EffectType EffectName
            //1 攻撃UP
            //2 攻撃DOWN
            //3 速度UP
            //4 速度DOWN
            //5 攻速UP
            //6 攻速DOWN
            //7 回復
            //8 拘束
            //9 持続回復
            SkillKind kind = (SkillKind)int.Parse(effectID);
            // The parsed number is cast straight to SkillKind, so the numbering in the table above
            // has to match SkillKind's values. Bind reuses the debuff effect, and any kind not
            // listed gives an empty name.
            switch (kind)
            {
                case SkillKind.AttackUp:
                case SkillKind.SpdUp:
                case SkillKind.AttackSpdUp: return "SkillBuff";
                case SkillKind.AttackDown:
                case SkillKind.SpdDown:
                case SkillKind.AttackSpdDown: return "SkillDeBuff";
                case SkillKind.Bind: return "SkillDeBuff";
                case SkillKind.Regene: return "SkillRegene";
                case SkillKind.Recover: return "SkillHeal";
                default:
                    break;
            }
            return string.Empty;
        }
        /// <param name="ownerActor"></param>
        /// <param name="actorInfo"></param>
        /// <param name="skillInfo"></param>
        /// <param name="param"></param>
        private void DamageAction(Actor ownerActor, BattleActorInfo actorInfo, BattleSkillDetaiInfo skillInfo, PARAM param)
        {
        }

        public List<Actor> getTarget(Actor ownerActor, BattleSkillDetaiInfo skillInfo)
        {
            List<Actor> actors = new List<Actor>();

            BattleActorManager ActorManager = GameManager.getInstance.battleActorManager;
            ARMY owner = ownerActor.army;
            ARMY target = owner == ARMY.ALLY ? ARMY.ENEMY : ARMY.ALLY;


            return actors;
        }

        #region スキル用の独自の型


        /// <summary>
        /// The handler shape stored in skillActions: a position, the skill, and one of its details.
        /// </summary>
        private delegate void SkillAction(Vector3 pos, BattleSkillInfo skillInfo, BattleSkillDetaiInfo skillDetailInfo);



        public enum SkillTarget
        {
            /// <summary>
            /// Values start at 1, so a default SkillTarget (0) is not None. In CheckTarget it falls
            /// to the default branch, passes every side check, and faces only the job filter.
            /// </summary>
            None = 1,           // 設定用の空情報
            AllyUnit,           // 自軍ユニット対象
            EnemyUnit,          // 敵軍ユニット対象
            AllyUnitAll,        // 自軍ユニット(建物などを絞り込む)対象
            EnemyUnitAll,       // 敵軍ユニット(建物などを絞り込む)対象
            AllyBuild,          // 自軍建物
            EnemyBuild,         // 敵軍建物
            AllyGeneralUnit,    // 自軍の総大将
            EnemyGeneralUnit,   // 敵軍の総大将
            AllyCostGauge,      // 自軍のコストの最大値を増幅する対象
            EnemyCostGauge,     // 敵軍のコストの最大値を増幅する対象
            Max
        }

        #endregion スキル用の独自の型
    }
}
