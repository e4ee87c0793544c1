/*
 * Static helpers shared by the squad actors' animator states. setState records the first state
 * bool that is currently true as prevState, sets the requested one of nine state bools, clears the
 * others, and reports the choice through SetAnimatorState on the actor found via the animator's
 * parent. setWaitState picks Wait or SelectWait from the user's auto-battle setting.
 * UpdateMoveOneFrame2 and UpdateMoveOneFrame each perform one movement step of the Move state, for
 * the enemy and the ally side. Each tries exit conditions in a fixed order, ends the move on
 * arrival, or else advances along moveSystem's path and may switch to Attack.
 */
using UnityEngine;

namespace Lambda
{
    /** 
    * @brief Actor状態推移ベースクラス
    */
    public class SquadActorBaseFSM : StateMachineBehaviour
    {
		// ポーズ
		public static bool checkPauseActor()
        {
			// ポーズ?
            if (GameManager.getInstance.state.isBattlePause())
            {
                return true;
            }

            return false;
        }

		/**
		* @brief 待機状態設定
        * @param animator アニメータ
		*/
		public static void setWaitState(ActorSquad actorAlly, Animator animator)
        {
			// Unlike EnemyBaseFSM.setWaitState, which always chooses Wait, this follows the user's
			// auto-battle setting, and both move steps below use it.
			if(GameManager.getInstance.user.userSettingInfo.battleAutoMatic)
            {
                setState(actorAlly, animator, "Wait");
            }
            else
            {
                setState(actorAlly, animator, "SelectWait");
            }
		}

        /**
        * @brief ステート状態設定
        * @param animator アニメータ
        * @param state   ステート状態
        */
        public static void setState(ActorSquad actorAlly, Animator animator, string state)
        {
            // アクター取得
            Actor thisActor = animator.gameObject.transform.parent.GetComponent<ActorObjectInfo>().actor;

            // ステート状態
            string[] settings = {
                "Spawn" ,
                "Standby",
                "SelectWait",
                "Move" ,
                "Wait" ,
                "Attack" ,
                "Dead"  ,
                "ResultAfter" ,
                "Avoidance"
            };

            // ステートを前状態に保存させる
            for (int i = 0; i < settings.Length; i++)
            {
                // Only the first true bool in list order is stored: with Move and Attack both
                // true, prevState becomes Move, and with none true, prevState keeps its old value.
                // This loop must run before the loop below overwrites the bools.
                if (animator.GetBool(settings[i]))
                {
                    actorAlly.prevState = settings[i];
                    break;
                }
            }

            // ステート状態から対象のステートを探し、状態をオンにする
            for (int i = 0; i < settings.Length; i++)
            {
                if (settings[i] == state)
                {
                    animator.SetBool(settings[i], true);
                    // The actor used here comes from the animator's parent, not from the actorAlly
                    // argument, which only receives prevState. A name that is not in the list
                    // leaves all nine bools false.
                    thisActor.SetAnimatorState(settings[i]);
                } else 
                {
                    animator.SetBool(settings[i], false);
                }
            }
        }

        /**
        * @brief ニンジャジャンプアクション関数
        */
        public static void JumpAction(ActorSquad actorAlly)
        {
            // 次の進行方向ベクトル取得
            Vector3 moveDirection = actorAlly.moveSystem.getMoveDirection();
            // Flattening keeps the jump horizontal. The step below is a fixed ninjaJumpSpeed ×
            // 0.05 per call, independent of frame time, so a speed of 10 moves 0.5 units, and Lerp
            // with factor 1 snaps the rotation to the move direction at once.
            moveDirection.y = 0;
            // 移動
            actorAlly.gameObject.transform.position += moveDirection * (GameManager.getInstance.battleActorManager.ninjaJumpSpeed * 50 * 0.001f);

            // ゆっくり回転させる
            actorAlly.gameObject.transform.rotation = Quaternion.Lerp(actorAlly.gameObject.transform.rotation, Quaternion.LookRotation(moveDirection), 1);


            // 目的ポイントの更新
            actorAlly.moveSystem.CheckMovedPointer();
        }

		/**
		* @brief 進行状態時の1フレーム更新(enemy分)
		*/
		public static void UpdateMoveOneFrame2(ActorSquad actorEnemy)
		{
			// アニメータ取得
			Animator animator = actorEnemy.GetAnimator();

			// Moveフラグ有効
			if (!animator.GetBool("Move"))
			{
				// setState clears Move, so once a step changes state, any further steps in the
				// same frame return here; EnemyFSMMove runs several steps per frame when the play
				// speed is 2 or more.
				return;
			}

			// ポーズ
			if (checkPauseActor()) {
				// While paused the actor neither moves nor changes state.
				return;
			}

			// 戦闘処理
			if (actorEnemy.battleResult != BATTLERESULT.NONE)
			{
				// The exits are tried in this order: battle result, online stop, death, blocked
				// path, jump, then an invalid target; the first that applies ends the step.
				setState(actorEnemy, animator, "ResultAfter");
				return;
			}
			// オンラインの相手のキャラが全部移動を終了したので待機状態
			else if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE && !actorEnemy.isMoving)
			{
				// Online, once the actor's isMoving is false, the move ends and the actor waits.
				actorEnemy.resetMove();
				actorEnemy.resetTarget();
				setWaitState(actorEnemy, animator);
				return;
			}
			// 死亡していたら死亡状態へ遷移する
			else if (actorEnemy.isDead)
            {
				// Death is checked after the online stop, so an online actor that has stopped
				// moving goes to waiting even if it is dead.
				setState(actorEnemy, animator, "Dead");
				return;
            }
			// 進行を阻まれた場合
			else if (actorEnemy.isMoveError())
			{
				// A blocked path hands over to the Avoidance state, which sets a destination
				// toward the same target again.
				setState(actorEnemy, animator, "Avoidance");
				return;
			}
			// ニンジャジャンプ
			else if (actorEnemy.isJumping)
			{
                // During a jump this step only moves by the jump rule and skips the target and
                // arrival checks.
                JumpAction(actorEnemy);
				return;
			}
			// ターゲットに変化があり、選択先が自軍の場合
			else if (actorEnemy.targetActor != null)
			{
				// ターゲットの先も死亡していたらMove状態の場合
				if (actorEnemy.targetActor.isDead == true)
				{
					// A target that has died or belongs to the actor's own side (ENEMY here)
					// cancels the move.
					actorEnemy.resetMove();
					actorEnemy.resetTarget();
					setWaitState(actorEnemy, animator);
					return;
				}
				// ターゲットの先も味方だった場合
				else if (actorEnemy.targetActor.army == ARMY.ENEMY)
				{
					actorEnemy.resetMove();
					actorEnemy.resetTarget();
					setWaitState(actorEnemy, animator);
					return;
				}
			}

			// 目的まで到着した場合
			if (!actorEnemy.moveSystem.isMoving)
			{
				// 到着フラグ有効
				actorEnemy.setMoveArrival();

				// 移動リセット
				actorEnemy.resetMove();

				// ターゲットあり
				if (actorEnemy.targetActor != null)
				{
					// ターゲット取得できます
					if (actorEnemy.targetActor.army != ARMY.ENEMY && !actorEnemy.targetActor.isDead)
					{
                        // 攻撃できる状態であるか
                        bool isTargetAttack = false;
						// A user-chosen target is checked with CheckTargetActorAttack, and
						// otherwise CheckNearActorAttack decides; success leads to Attack, and
						// anything else leads to waiting.
						if (actorEnemy.targetSystem.userSelected)
                        {
                            // ターゲットにユーザーが関与している場合(移動中では未使用)
                            isTargetAttack = actorEnemy.targetSystem.CheckTargetActorAttack();
						} else {
                            // ターゲットにユーザーが関与していない場合
                            isTargetAttack = actorEnemy.targetSystem.CheckNearActorAttack();
						}
                        // 攻撃できる状態である場合
                        if (isTargetAttack)
						{
							// 攻撃状態
							Actor target = actorEnemy.targetSystem.target;
                            // The destination is pointed at the target's current position before
                            // entering Attack.
                            actorEnemy.setDestination(target, target.transform.position);
							setState(actorEnemy, animator, "Attack");
						}
						else
						{
							// SelectWait状態の設定
                            setWaitState(actorEnemy, animator);
						}
					}
					else
					{
                        // SelectWait状態の設定
                        setWaitState(actorEnemy, animator);
					}
				}
				else
				{
                    // SelectWait状態の設定
                    setWaitState(actorEnemy, animator);
				}
				// Arrival always ends the step, whatever state was chosen.
				return;
			}

			// 進行方向ベクトル取得
			Vector3 moveDirection = actorEnemy.moveSystem.getMoveDirection();
			// Enemy movement scales spd by BattleMain.deltaTime, while the ally step uses a fixed
			// spd × 0.05; the turn below lerps by Time.deltaTime.
			moveDirection.y = 0;

			// 移動距離算出
			float distance = actorEnemy.actorInfo.spd * BattleMain.deltaTime;

			// 移動
			actorEnemy.gameObject.transform.position += moveDirection * distance;

			// ゆっくり回転させる
			actorEnemy.gameObject.transform.rotation = Quaternion.Lerp(actorEnemy.gameObject.transform.rotation, Quaternion.LookRotation(moveDirection), Time.deltaTime);



			// 目的ポイントの更新
			if (actorEnemy.moveSystem.UpdateMovePointer())
			{
                bool isMove = false;
				// When UpdateMovePointer reports a pointer change, moveSystem recomputes the
				// position from the same distance and the current position.
				actorEnemy.gameObject.transform.position = actorEnemy.moveSystem.getPointerByMoveDistance(distance, actorEnemy.gameObject.transform.position, out isMove);
			}

			// 目的ポイントの更新
			actorEnemy.moveSystem.CheckMovedPointer();

			// ターゲットアクタの位置は変わるので座標を再取得
			if (actorEnemy.targetSystem.userSelected)
			{
				Actor target = actorEnemy.targetSystem.target;
				// A user-selected target keeps moving, so the destination is refreshed every step;
				// if the target is not yet in reach, the step continues to the checks below.
				actorEnemy.setDestination(target, target.transform.position);
                // ターゲットにユーザーが関与している場合(移動中では未使用)
                if (actorEnemy.targetSystem.CheckTargetActorAttack())
                {
                    Actor findTarget = actorEnemy.targetSystem.target;
                    // The step switches to Attack only when the refreshed target is in reach.
                    actorEnemy.setDestination(findTarget, findTarget.transform.position);
                    setState(actorEnemy, animator, "Attack");
                    return;
                }
			}
			else if (actorEnemy.moveSystem.moveType != MOVETYPE.MANUAL && actorEnemy.targetSystem.CheckAttackTargetActor())
			{
				// Without a user choice and outside manual movement, any attackable target found
				// by CheckAttackTargetActor switches the actor to Attack.
				Actor findTarget = actorEnemy.targetSystem.target;
				actorEnemy.setDestination(findTarget, findTarget.transform.position);
				setState(actorEnemy, animator, "Attack");
				return;
			}

			// マニュアルの場合は敵のキャラが目標とすると攻撃範囲の外に出ることがあるので、その対処
			if (actorEnemy.moveSystem.moveType != MOVETYPE.MANUAL && GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE && actorEnemy.targetActor != null)
			{
				// 前回ターゲット位置情報と違うならば
				if (actorEnemy.m_targetPositionOld != actorEnemy.targetActor.gameObject.transform.position)
				{
					// 再設定
					actorEnemy.setDestination(actorEnemy.targetActor == null ? null : actorEnemy.targetActor, actorEnemy.targetActor.gameObject.transform.position);
				}
				// 更新
				actorEnemy.m_targetPositionOld = actorEnemy.targetPosition;
			}

			// 目的の切り替わりアリ
			if (actorEnemy.targetSystem.targetChange && actorEnemy.targetSystem.target != null)
			{
				// targetChange is cleared after re-routing, so each change triggers only one
				// setDestination.
				actorEnemy.setDestination(actorEnemy.targetSystem.target, actorEnemy.targetSystem.target.transform.position);
				actorEnemy.targetSystem.targetChange = false;
			}

			// 経路リストの変更
			if (!actorEnemy.moveSystem.CheckMovedPointer())
			{
				// When CheckMovedPointer returns false, the path pointer is reset.
				actorEnemy.moveSystem.ResetMovedPointer();
				return;
			}
		}

        /**
        * @brief 進行状態時の1フレーム更新(ally分)
        */
        public static void UpdateMoveOneFrame(ActorSquad actorAlly)
        {
            // アニメータ取得
            Animator animator = actorAlly.GetAnimator();

            // Moveフラグ有効
            if (!animator.GetBool("Move"))
            {
                // The ally step follows the same order of exits as UpdateMoveOneFrame2 above.
                return;
            }

            // ポーズ
            if (checkPauseActor())
            {
                return;
            }

            // 戦闘処理
            if (actorAlly.battleResult != BATTLERESULT.NONE)
            {
                setState(actorAlly, animator, "ResultAfter");
                return;
            }
            // オンラインの相手のキャラが全部移動を終了したので待機状態
            else if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE && !actorAlly.isMoving)
            {
                actorAlly.resetMove();
                actorAlly.resetTarget();
                setWaitState(actorAlly, animator);
                return;
            }
            // 死亡していたら死亡状態へ遷移する
            else if (actorAlly.isDead)
            {
                setState(actorAlly, animator, "Dead");
                return;
            }
            // 進行を阻まれた場合
            else if (actorAlly.isMoveError())
            {
                setState(actorAlly, animator, "Avoidance");
                return;
            }
            // ニンジャジャンプ
            else if (actorAlly.isJumping)
            {
                JumpAction(actorAlly);
                return;
            }
            // ターゲットに変化があり、選択先が自軍の場合
            else if (actorAlly.targetActor != null)
            {
                // ターゲットの先も死亡していたらMove状態の場合
                if (actorAlly.targetActor.isDead == true)
                {
                    actorAlly.resetMove();
                    actorAlly.resetTarget();
                    setWaitState(actorAlly, animator);
                    return;
                }
                // ターゲットの先もアライだった場合
                else if (actorAlly.targetActor.army == ARMY.ALLY)
                {
                    actorAlly.resetMove();
                    actorAlly.resetTarget();
                    setWaitState(actorAlly, animator);
                    return;
                }
            }

            // 目的まで到着した場合
            if (!actorAlly.moveSystem.isMoving)
            {
                // 到着フラグ有効
                actorAlly.setMoveArrival();

                // 移動リセット
                actorAlly.resetMove();

                // ターゲットあり
                if (actorAlly.targetActor != null)
                {
                    // ターゲット取得できます
                    if (actorAlly.targetActor.army != ARMY.ALLY && !actorAlly.targetActor.isDead)
                    {
                        // 攻撃できる状態であるか
                        bool isTargetAttack = false;
                        if (actorAlly.targetSystem.userSelected)
                        {
                            // ターゲットにユーザーが関与している場合(移動中では未使用)
                            isTargetAttack = actorAlly.targetSystem.CheckTargetActorAttack();
                        }
                        else
                        {
                            // ターゲットにユーザーが関与していない場合
                            isTargetAttack = actorAlly.targetSystem.CheckNearActorAttack();
                        }
                        // 攻撃できる状態である場合
                        if (isTargetAttack)
                        {
                            // 攻撃状態
                            Actor target = actorAlly.targetSystem.target;
                            actorAlly.setDestination(target, target.transform.position);
                            setState(actorAlly, animator, "Attack");
                            return;
                        }

                        setWaitState(actorAlly, animator);
                        return;
                    }

                    setWaitState(actorAlly, animator);
                    return;
                }

                setWaitState(actorAlly, animator);
                return;
            }

            // 進行方向ベクトル取得
            Vector3 moveDirection = actorAlly.moveSystem.getMoveDirection();
            moveDirection.y = 0;

            // 移動距離算出
            float distance = (actorAlly.actorInfo.spd * 50) * 0.001f;
            // Candidate position for this step; since distance is spd × 0.05, an spd of 4 gives a
            // step of 0.2 units.
            Vector3 pos = actorAlly.gameObject.transform.position + moveDirection * distance;
            // 近距離にプレイヤーがいたら回避(アライ)
            Actor nearEnemy = GameManager.getInstance.battleActorManager.getActorIsInRadius(actorAlly.actorInfo.guid, pos, 2.0f, new ARMY[] { ARMY.ALLY, ARMY.ENEMY, ARMY.NONE });
            // Another actor of any of the three listed armies within 2 units of the candidate
            // position bends the step sideways around it.
            if (nearEnemy != null)
            {
                // 敵の方角
                Vector3 enemyAngle = nearEnemy.gameObject.transform.forward;

                // 相手からみて左右どちらから回避するか
                Vector3 avoidDirecVec = actorAlly.actorInfo.army == ARMY.ALLY ? nearEnemy.gameObject.transform.right : -nearEnemy.gameObject.transform.right;
                // An online non-host mirrors the side choice.
                if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE && !BattleNetworkSystem.getInstance.isHost)
                {
                    avoidDirecVec = actorAlly.actorInfo.army == ARMY.ALLY ? -nearEnemy.gameObject.transform.right : nearEnemy.gameObject.transform.right;
                }
                // 左右
                if (pos.x < nearEnemy.transform.position.x)
                {
                    // The side is flipped when the candidate lies at a smaller x than the other
                    // actor; multiplying by 1 in the else branch leaves it unchanged.
                    avoidDirecVec *= -1;
                }
                else
                {
                    avoidDirecVec *= 1;
                }

                // 奥行
                if (pos.y < nearEnemy.transform.position.y)
                {
                    // The other actor's forward vector is then subtracted or added according to
                    // the y comparison, before the sum is normalized.
                    avoidDirecVec += (enemyAngle * -1);
                }
                else
                {
                    avoidDirecVec += (enemyAngle);
                }
                avoidDirecVec = avoidDirecVec.normalized;
                // Steering aims at a point 3 units from the other actor along that direction.
                Vector3 newPos = nearEnemy.transform.position + avoidDirecVec * 3.0f;

                // 方向ベクトル計算
                Vector3 avoidDV = (newPos - actorAlly.gameObject.transform.position).normalized;
                avoidDV.y = 0;
                // Avoidance may bend the path by less than 30 degrees only: with the path along
                // +z, an avoid direction 20 degrees off is used, while one 45 degrees off is
                // replaced by the path direction.
                if (Vector3.Angle(moveDirection, avoidDV) >= 30)
                {
                    avoidDV = moveDirection;
                }
                // A zero vector, as when the aim point lies straight above or below the actor,
                // falls back to the path direction.
                if (avoidDV == new Vector3(0, 0, 0))
                {
                    avoidDV = moveDirection;
                }
                moveDirection = avoidDV;
                // The step keeps its length along the new direction.
                pos = actorAlly.gameObject.transform.position + moveDirection * distance;
            }

            // 移動
            actorAlly.gameObject.transform.position = pos;

            // ゆっくり回転させる
            actorAlly.gameObject.transform.rotation = Quaternion.Lerp(actorAlly.gameObject.transform.rotation, Quaternion.LookRotation(moveDirection), 0.05f);

            // 目的ポイントの更新
            if (actorAlly.moveSystem.UpdateMovePointer())
            {
                bool isMove = false;
                actorAlly.gameObject.transform.position = actorAlly.moveSystem.getPointerByMoveDistance(distance, actorAlly.gameObject.transform.position, out isMove);
            }

            // 目的ポイントの更新
            actorAlly.moveSystem.CheckMovedPointer();

            // ターゲットアクタの位置は変わるので座標を再取得
            if (actorAlly.targetSystem.userSelected)
            {
                Actor target = actorAlly.targetSystem.target;
                actorAlly.setDestination(target, target.transform.position);
                // ターゲットにユーザーが関与している場合(移動中では未使用)
                if (actorAlly.targetSystem.CheckTargetActorAttack())
                {
                    Actor findTarget = actorAlly.targetSystem.target;
                    actorAlly.setDestination(findTarget, findTarget.transform.position);
                    setState(actorAlly, animator, "Attack");
                    return;
                }
                // Unlike the enemy step, a user-selected target ends the ally step here, skipping
                // the target tracking, target-change and path-pointer handling below.
                return;
            }
            if (actorAlly.moveSystem.moveType != MOVETYPE.MANUAL && actorAlly.targetSystem.CheckAttackTargetActor())
            {
                Actor findTarget = actorAlly.targetSystem.target;
                actorAlly.setDestination(findTarget, findTarget.transform.position);
                setState(actorAlly, animator, "Attack");
                return;
            }

            // マニュアルの場合は敵のキャラが目標とすると攻撃範囲の外に出ることがあるので、その対処
            if (actorAlly.moveSystem.moveType != MOVETYPE.MANUAL && GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE && actorAlly.targetActor != null)
            {
                // 前回ターゲット位置情報と違うならば
                if (actorAlly.m_targetPositionOld != actorAlly.targetActor.gameObject.transform.position)
                {
                    // 再設定
                    actorAlly.setDestination(actorAlly.targetActor == null ? null : actorAlly.targetActor, actorAlly.targetActor.gameObject.transform.position);
                }
                // 更新
                actorAlly.m_targetPositionOld = actorAlly.targetPosition;
            }

            // 目的の切り替わりアリ
            if (actorAlly.targetSystem.targetChange && actorAlly.targetSystem.target != null)
            {
                actorAlly.setDestination(actorAlly.targetSystem.target, actorAlly.targetSystem.target.transform.position);
                actorAlly.targetSystem.targetChange = false;
            }

            // 経路リストの変更
            if (!actorAlly.moveSystem.CheckMovedPointer())
            {
                actorAlly.moveSystem.ResetMovedPointer();
                return;
            }
        }
    }
}
