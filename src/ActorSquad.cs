/*
 * Holds a squad's per-battle state and the helpers its FSM calls. createAfter runs init, which
 * builds the target, move and action systems from actorInfo, puts the squad in standby with no
 * target or move, and turns both agent and obstacle off. The FSM then steers it with
 * setDestination, isMoveArrival and isMoveError. It switches NavMesh modes with enableAgent and
 * setObstacle and drives the soldier model with setSoldierAnimation and the attack-hit callback.
 * The m_useAgent flag keeps the agent and the obstacle from being enabled together.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Lambda
{
	/// <summary>
	/// 部隊アクター（ActorAlly、ActorEnemyの基底）。
	/// 状態の推移はモデルのAnimatorに付いたFSM（SquadActorBaseFSM、AllyFSM*、EnemyFSM*）が行い、
	/// ここは目標の選択（ActorTargetSelectSystem）、移動経路（BattleActorMoveSystem）、
	/// NavMeshAgent/NavMeshObstacleの切り替え、兵士モデル（SoldierController）のアニメーションを持つ。
	/// 移動そのものはMove状態のFSMが経路に沿ってtransformを動かす。
	/// </summary>
	public class ActorSquad : Actor
	{
		[Header("Squad")]
		[SerializeField] protected SoldierController m_soldier;
		/// <summary>
		/// Both fields are looked up in init and may be null, and every user checks them.
		/// </summary>
		protected NavMeshAgent m_navMeshAgent;
		protected NavMeshObstacle m_navMeshObstacle;

		[Header("ActionSystem")]
		[SerializeField] private ActorTargetSelectSystem _targetSystem;
		[SerializeField] private BattleActorMoveSystem _moveSystem;
		[SerializeField] private ActorActionBase _attackAction;

		[Header("Target")]
		public Actor m_targetActor;
		public Vector3 m_targetPosition;
		public Vector3 m_targetPositionOld;

		[Header("State")]
		[SerializeField] protected bool m_moving;
		[SerializeField] protected bool m_arrival;
		[SerializeField] protected bool m_moveToMove;
		[SerializeField] private bool m_isStandbyState;
		[SerializeField] private bool m_isSpawnOk;
		[SerializeField] private bool m_searchAllTarget;
		[SerializeField] private bool m_isUseSkill;
		[SerializeField] private string m_skillID;

		/// <summary>enableAgentで求められた状態（障害物の間はAgentを切る）</summary>
		private bool m_useAgent;
		/// <summary>
		/// This is the last animation requested, kept even with no soldier, so PlayIdleFromAttack
		/// can compare against it.
		/// </summary>
		private SoldierController.ANIMATION m_soldierAnimation;

		/// <summary>
		/// 生成後処理：情報と陣営が揃ったところで初期化する
		/// </summary>
		public override void createAfter()
		{
			base.createAfter();
			init();
		}

		public override void init()
		{
			base.init();
			m_navMeshAgent = GetComponent<NavMeshAgent>();
			m_navMeshObstacle = GetComponent<NavMeshObstacle>();

			// actorInfo must already be set, because its jobType picks the attack action and the
			// update action.
			_targetSystem = new ActorTargetSelectSystem(this, actorInfo);
			_moveSystem = new BattleActorMoveSystem(this, actorInfo);
			_attackAction = ActorActionBase.InitActorAttackAction(this, actorInfo.jobType);
			actorAction = ActorActionBase.InitActorUpdateAction(this, actorInfo.jobType);

			isStandby = true;
			m_isStandbyState = false;
			m_isSpawnOk = false;
			m_isUseSkill = false;
			// resetTarget uses the current position, so a squad with no target holds where it
			// stands.
			resetTarget();
			resetMove();
			m_arrival = false;

			// 待機が明けるまでAgentは切っておく
			enableAgent(false);
			// Because enableAgent(false) has just cleared m_useAgent, this call leaves the agent
			// off as well.
			setObstacle(false);

			// SpawnInit runs only after the systems exist and the flags, target and move have been
			// reset.
			actorAction.SpawnInit();
			enableTouchEvent(true);
		}

		/// <summary>
		/// 兵士モデルの枠（SoldierController）を作る。兵士は戦場のアクターの親の下に置かれ、部隊を追う。
		/// </summary>
		public void createActorFrame(ActorSquad owner, ARMY army, JOBTYPE jobType)
		{
			// The soldier is placed under the owner's parent, as a sibling of the squad rather
			// than a child, so it does not inherit the squad's transform. UpdateSoldierPositon
			// moves it.
			GameObject manageObject = owner.transform.parent.gameObject;
			m_frameObject = SoldierController.createSoldier(owner, manageObject, army, jobType);
			m_soldier = m_frameObject.GetComponent<SoldierController>();
		}

		#region Move

		/// <summary>
		/// 移動先を決める。目標があれば攻撃範囲の手前まで、なければその位置まで。
		/// </summary>
		public void setDestination(Actor target, Vector3 targetPosition)
		{
			m_targetActor = target;
			m_targetPosition = targetPosition;
			// With a target, the goal comes from calcTargetPosition and targetPosition is only
			// stored. Without one, the squad heads to targetPosition itself.
			Vector3 goal = (target != null) ? calcTargetPosition(target) : targetPosition;
			// Only the move system is told about the goal. m_moving is left alone, because the FSM
			// sets it through isMoving.
			_moveSystem.SetDestination(goal);
		}

		/// <summary>
		/// 攻撃目標を決める（移動はしない）
		/// </summary>
		public void setAttackTarget(Actor target, Vector3 targetPosition)
		{
			m_targetActor = target;
			m_targetPosition = targetPosition;
			// Only this method updates m_targetPositionOld. setDestination leaves it at the last
			// attack target's position.
			m_targetPositionOld = targetPosition;
		}

		/// <summary>
		/// 到着した
		/// </summary>
		public void setMoveArrival()
		{
			m_arrival = true;
		}

		/// <summary>
		/// 経路の最後まで着いたか
		/// </summary>
		public bool isMoveArrival()
		{
			// This is also true when no move was ever started, since it only asks whether the move
			// system is moving.
			return !_moveSystem.isMoving;
		}

		/// <summary>
		/// 移動中なのに経路がない（経路が取れない、消えた）
		/// </summary>
		public bool isMoveError()
		{
			// Both conditions are needed: the FSM has flagged the squad as moving, and the move
			// system holds no path.
			return m_moving && !_moveSystem.hasPath;
		}

		public void resetMove()
		{
			m_moving = false;
			m_moveToMove = false;
		}

		public void resetTarget()
		{
			m_targetActor = null;
			m_targetPosition = transform.position;
			m_targetPositionOld = m_targetPosition;
		}

		/// <summary>
		/// 交戦の状態を戻す
		/// </summary>
		public void resetStatus()
		{
			m_arrival = false;
			// This clears the arrival flag and the target system's attack targets, but keeps the
			// current target actor.
			_targetSystem.ResetAttackTargets();
		}

		#endregion

		#region NavMesh

		/// <summary>
		/// 障害物になる（攻撃中）。障害物の間はAgentを切る。
		/// </summary>
		public void setObstacle(bool enable)
		{
			if (m_navMeshObstacle != null)
			{
				m_navMeshObstacle.enabled = enable;
			}
			if (m_navMeshAgent != null)
			{
				// Example: after enableAgent(true), setObstacle(true) turns the agent off, and
				// setObstacle(false) turns it back on because m_useAgent is still true.
				m_navMeshAgent.enabled = m_useAgent && !enable;
			}
		}

		public void enableAgent(bool enable)
		{
			m_useAgent = enable;
			if (m_navMeshAgent != null)
			{
				// The agent comes on only when it is requested and the obstacle is off.
				m_navMeshAgent.enabled = enable && (m_navMeshObstacle == null || !m_navMeshObstacle.enabled);
			}
		}

		public void stopAgent(bool stop)
		{
			// This is skipped while the agent is disabled, for example in standby or obstacle
			// mode.
			if (m_navMeshAgent != null && m_navMeshAgent.enabled)
			{
				m_navMeshAgent.isStopped = stop;
			}
		}

		#endregion

		#region Soldier

		public void setSoldierAnimation(SoldierController.ANIMATION anim)
		{
			m_soldierAnimation = anim;
			if (m_soldier != null)
			{
				m_soldier.setAnimation(anim);
			}
		}

		/// <summary>
		/// 兵士が攻撃アニメーション中か
		/// </summary>
		public bool getSoldierIsAttack()
		{
			// With no soldier or no custom component, this reports not attacking, so
			// PlayIdleFromAttack switches to idle at once.
			if (m_soldier == null || m_soldier.solderCustomComponent == null)
			{
				return false;
			}
			return m_soldier.solderCustomComponent.isAttack;
		}

		/// <summary>
		/// 攻撃アニメーションが終わっていれば待機アニメーションに戻す
		/// </summary>
		public void PlayIdleFromAttack()
		{
			// The switch happens only when ATTACK was the last request and the soldier reports its
			// attack has ended. Other animations are left alone.
			if (m_soldierAnimation == SoldierController.ANIMATION.ATTACK && !getSoldierIsAttack())
			{
				setSoldierAnimation(SoldierController.ANIMATION.IDLE);
			}
		}

		/// <summary>
		/// 攻撃アニメーションの当たりのタイミングで呼ぶ処理。
		/// 兵士モデルがアニメーションイベントを持たなければすぐ呼ぶ。
		/// </summary>
		public void setAttackAnimActionCallBack(Action action)
		{
			// With isAttackCustomAction set and a custom component on the soldier, the action
			// waits for the component's attack callback.
			if (isAttackCustomAction && m_soldier != null && m_soldier.solderCustomComponent != null)
			{
				m_soldier.solderCustomComponent.SetAttackInvokeCallBack(action);
			}
			else
			{
				// Otherwise the action runs synchronously, before this method returns.
				action();
			}
		}

		public void UpdateSoldierPositon(Vector3 pos)
		{
			if (m_soldier != null)
			{
				m_soldier.UpdateSoldierPosition(pos);
			}
		}

		#endregion

		/// <summary>
		/// HUDを今の位置に合わせる
		/// </summary>
		public void setUIPositionForce()
		{
			if (m_hudObject != null)
			{
				// This calls GetComponent on every use, and the HUD object must carry a
				// UIFaceIcon.
				m_hudObject.GetComponent<UIFaceIcon>().onDrawPosition();
			}
		}

		/// <summary>
		/// 目標の方を向く（水平のみ）
		/// </summary>
		public void setRoll()
		{
			if (m_targetActor == null)
			{
				return;
			}
			Vector3 dir = m_targetActor.transform.position - transform.position;
			// Zeroing y limits the turn to yaw.
			dir.y = 0;
			// LookRotation needs a non-zero direction, so a target at the same horizontal spot
			// leaves the rotation unchanged.
			if (dir != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(dir);
			}
		}

		/// <summary>
		/// スキルを使う。攻撃アニメーションの当たりで使用中が終わる。
		/// </summary>
		public void setSkill(string skillID)
		{
			m_skillID = skillID;
			m_isUseSkill = true;
			setSoldierAnimation(SoldierController.ANIMATION.ATTACK);
			// If the callback runs at once, because there is no soldier component, isUseSkill is
			// already false again when setSkill returns.
			setAttackAnimActionCallBack(() =>
			{
				m_isUseSkill = false;
			});
		}

		public ActorTargetSelectSystem targetSystem { get { return _targetSystem; } }
		public BattleActorMoveSystem moveSystem { get { return _moveSystem; } }
		public ActorActionBase attackAction { get { return _attackAction; } set { _attackAction = value; } }
		public SoldierController soldier { get { return m_soldier; } }

		public Actor targetActor { get { return m_targetActor; } }
		public Vector3 targetPosition { get { return m_targetPosition; } }

		public bool isMoving { get { return m_moving; } set { m_moving = value; } }
		public bool isArrival { get { return m_arrival; } set { m_arrival = value; } }
		public bool isJumping { get { return _moveSystem.isJumping; } }
		/// <summary>出陣待機中（戦場の探索や攻撃の対象にならない）：アクター情報のフラグ</summary>
		public bool isStandby { get { return actorInfo.isStandby; } set { actorInfo.isStandby = value; } }
		public bool isStandbyState { get { return m_isStandbyState; } set { m_isStandbyState = value; } }
		public bool isSpawnOk { get { return m_isSpawnOk; } set { m_isSpawnOk = value; } }
		public bool searchAllTarget { get { return m_searchAllTarget; } set { m_searchAllTarget = value; } }
		public bool isUseSkill { get { return m_isUseSkill; } }
	}
}
