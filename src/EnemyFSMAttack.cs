/*
 * Runs the Attack animator state of an enemy actor. Entry marks the actor as attacking and resets
 * the per-entry flags. Each update first lets chackReturnState leave or hold the state, then turns
 * the actor toward its lock-on or target actor. It then alternates between checkNextAttack, which
 * waits attackWaitTime sixtieths of a second from actionStartTime, and runAttack, which performs
 * one attack. Time spent paused does not count toward that wait, and exit clears
 * actorInfo.isAttack.
 */
using UnityEngine;

namespace Lambda
{
    /** 
    * @brief Actor攻撃状態推移クラス
    */
    public class EnemyFSMAttack : EnemyBaseFSM
    {
        /// <summary>
        /// True from the moment an attack interval has elapsed until runAttack gets past its early
        /// returns.
        /// </summary>
        private bool isAttack = false;
        /// <summary>
        /// Value of BattleMain.timeLastViewUpdate_Seconds when the last attack ran; OnStateEnter
        /// does not reset it.
        /// </summary>
        private float actionStartTime = 0.0f;
        private bool actionPause = false;
        /// <summary>
        /// Elapsed attack-interval time captured on the first paused frame.
        /// </summary>
        private float pauseDiffTime = 0.0f;
        /// <summary>
        /// Set when RunAttack reports no target; chackReturnState then sends the actor to Wait.
        /// </summary>
        private bool attackIsNonTarget = false;
        /// <summary>
        /// Interval in sixtieths of a second. Starting at 0 lets the first attack fire as soon as
        /// any time has passed, and each elapsed interval loads attackSpeed for the next one, so 90
        /// gives 1.5 s.
        /// </summary>
        private int attackWaitTime = 0;

        // 自身のアクター
        public ActorEnemy actorSelf { get { return this.actorEnemy; } }

        /**
        * @brief 状態推移_開始時
        * @param animator  アニメータ
        * @param stateInfo ステート情報
        * @param layerIndex レイヤーインデックス
        */
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // 親クラスの状態遷移_開始時呼び出し
            base.OnStateEnter(animator, stateInfo, layerIndex);
            // アニメーション状態を入れる
            actorSelf.SetAnimatorState("Attack");
            // Cleared again in OnStateExit.
            actorSelf.actorInfo.isAttack = true;

			actorSelf.setObstacle(true);

            actorSelf.setRoll();

            // フラグ初期化
            isAttack = false;
            // Clearing actionPause here stops a pause left over from an earlier entry from
            // shifting actionStartTime on the first update.
            actionPause = false;
            attackIsNonTarget = false;

            // デフォルトのキャラ攻撃目標に切り替える
            actorSelf.targetSystem.userSelected = false;

            // 経路ポインタをリセット
            actorSelf.moveSystem.ResetMovedPointer();
        }

        /**
        * @brief 状態推移_更新時
        * @param animator  アニメータ
        * @param stateInfo ステート情報
        * @param layerIndex レイヤーインデックス
        */
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // 復帰判定チェック
            if (chackReturnState(animator))
            {
                // The state was left or attacking is held this frame, so turning and attacking are
                // skipped.
                return;
            }

            // キャラクター回頭
            if (actorSelf.targetSystem.attackLockOnActor != null)
            {
                Vector3 dirVector = (actorSelf.targetSystem.attackLockOnActor.gameObject.transform.position - actorSelf.gameObject.transform.position).normalized;
                dirVector.y = 0;

                // A Lerp factor of Time.deltaTime turns only a small fraction per frame (about
                // 0.017 at 60 fps), so facing follows gradually; the lock-on actor takes
                // precedence over targetActor.
                actorSelf.gameObject.transform.rotation = Quaternion.Lerp(actorSelf.gameObject.transform.rotation, Quaternion.LookRotation(dirVector), Time.deltaTime);
            } else if (actorSelf.targetActor != null){
                Vector3 dirVector = (actorSelf.targetActor.gameObject.transform.position - actorSelf.gameObject.transform.position).normalized;
                dirVector.y = 0;

                actorSelf.gameObject.transform.rotation = Quaternion.Lerp(actorSelf.gameObject.transform.rotation, Quaternion.LookRotation(dirVector), Time.deltaTime);
            }

            // 攻撃中
            if (isAttack)
            {
                // 攻撃開始処理
                runAttack();
            }
            // 攻撃待ち
            else
            {
                // 次の攻撃チェック
                checkNextAttack();

                // 攻撃インターバル中に目標ターゲットがいない場合
                if ((isAttack == false) && (actorSelf.targetActor == null) && (actorSelf.soldier != null) && (actorSelf.soldier.solderCustomComponent != null))
                {
                    // 次攻撃が終わったらidleにする
                    actorSelf.PlayIdleFromAttack();
                }
            }
        }

        /**
        * @brief 状態推移_終了時
        * @param animator  アニメータ
        * @param stateInfo ステート情報
        * @param layerIndex レイヤーインデックス
        */
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // 攻撃
            actorSelf.actorInfo.isAttack = false;
        }

        /**
        * @brief 復帰判定
        * @param animator アニメータ
        * @return true:状態遷移 / false:攻撃継続
        */
        private bool chackReturnState(Animator animator)
        {
            // 攻撃フラグ無効
            if (!animator.GetBool("Attack"))
            {
                return true;
            }

            // 戦闘結果まち
            if (actorSelf.battleResult != BATTLERESULT.NONE)
            {
                setState(animator, "ResultAfter");
                return true;
            }

            // 死亡状態に遷移
            if (actorSelf.isDead)
            {
                setState(animator, "Dead");
                return true;
            }
                      
            // ターゲットが死亡、消滅した場合
            if (actorSelf.targetActor == null)
            {
                // This null check must come before the later checks that read targetActor's army,
                // isJumping and isDead.
                setWaitState(animator);
                return true;
            }

            // ターゲットの先も味方だった場合
            if (actorSelf.targetActor.army == ARMY.ENEMY)
            {
                // For an enemy actor, a target in the ENEMY army is on its own side.
                setWaitState(animator);
                return true;
            }

            // ポーズ
            if (SquadActorBaseFSM.checkPauseActor())
            {
                if (!actionPause)
                {
                    // On the first paused frame the elapsed interval time is stored; later paused
                    // frames keep it.
                    pauseDiffTime = BattleMain.timeLastViewUpdate_Seconds - actionStartTime;
                    actionPause = true;
                }

                return true;
            }else if (actionPause) {
                // On resume the start time is shifted so that elapsed time continues from the
                // stored value: started at 10, paused at 11 and resumed at 20 gives
                // actionStartTime 19 and elapsed 1, not 10.
                actionStartTime = BattleMain.timeLastViewUpdate_Seconds - pauseDiffTime;
                actionPause = false;
            }

			// 敵キャラが目標とするキャラがニンジャジャンプ中の場合
			if (actorSelf.targetActor as ActorSquad)
			{
                ActorSquad targetActorSquad = (actorSelf.targetActor as ActorSquad);
                if (targetActorSquad.isJumping == true)
				{
					// While the targeted squad actor is jumping, the attack is held without any
					// pause bookkeeping.
					return true;
				}
			}

            // 手動移動に切り替わった場合
            if (actorSelf.moveSystem.moveType == MOVETYPE.MANUAL)
            {
                // Each of these exits also clears the obstacle, status and target; manual movement
                // goes to Move, and the others go to Wait.
                setState(animator, "Move");
                actorSelf.setObstacle(false);
                actorSelf.resetStatus();
                actorSelf.resetTarget();
                return true;
            }

            // ターゲットが死亡
            if (actorSelf.targetActor.isDead)
            {
                setWaitState(animator);
                actorSelf.setObstacle(false);
                actorSelf.resetStatus();
                actorSelf.resetTarget();
                return true;
            }

            // 攻撃対象がいなくなった場合
            if (attackIsNonTarget)
            {
                setWaitState(animator);
                actorSelf.setObstacle(false);
                actorSelf.resetStatus();
                actorSelf.resetTarget();
                return true;
            }

            // 目標が砦だった場合
            if ((actorSelf.targetActor is ActorFort) && (actorSelf.targetActor.army == ARMY.ENEMY))
            {
                setWaitState(animator);
                actorSelf.setObstacle(false);
                actorSelf.resetStatus();
                actorSelf.resetTarget();
                return true;
            }

            // No exit condition applied, so attacking continues.
            return false;
        }

        // 攻撃開始
        private void runAttack()
        {
            // オンライン攻撃処理は相手コントロールの場合なし
            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE && actorSelf.army == ARMY.ENEMY && BattleMain.getInstance.IsOnlineRivalPlayerBattleInControl())
            {
                // Returning here leaves isAttack true, so runAttack is tried again every frame
                // until this condition clears; the same holds for the check below.
                return;
            }

            // ソルジャー状態が遠距離攻撃の準備時等は攻撃しない
            if (actorSelf.getSoldierIsAttack())
            {
                return;
            }

            // The next interval is measured from this moment.
            actionStartTime = BattleMain.timeLastViewUpdate_Seconds;

            // 攻撃処理　存在しないターゲットの場合は待機モードへ移動する
            if(!actorSelf.attackAction.RunAttack())
            {
                attackIsNonTarget = true;
            }

            actorSelf.targetSystem.ResetAttackTargets();

            // Back to waiting; checkNextAttack now counts from the actionStartTime just set.
            isAttack = false;
        }

        // 次攻撃チェック
        private void checkNextAttack()
        {
            // 経過時間
            float timeDiff = BattleMain.timeLastViewUpdate_Seconds - actionStartTime;

            // 攻撃待機時間経過
            if (timeDiff > (attackWaitTime / 60.0f))
            {
                // The interval that just elapsed used the previous attackWaitTime; the new
                // attackSpeed governs only the next wait.
                attackWaitTime = actorSelf.attackSpeed;
                isAttack = true;
            }
        }
    }
}
