/*
 * Base for structure actors such as castles and doors. init clears the target, builds the attack
 * action and flags the actor as a structure, and Start runs init and then turns on touch input.
 * Subclasses use m_toTarget and m_targetActor to remember who hit them, and setDead hides the HUD
 * object.
 */
using UnityEngine;
using UnityEngine.AI;


namespace Lambda
{
	public class ActorBase : Actor
	{
		public NavMeshObstacle m_navMeshObstacle;

		[SerializeField]
		[Header("Build")]
		public SquadInfo m_squadInfo;

		[SerializeField]
		private GameObject m_shadowObject;

		[SerializeField]
		[Header("Base Status")]
		public bool m_attackForEnemy;

		[SerializeField]
		[Header("Target")]
		public bool m_toTarget;
		public Actor m_targetActor;        //攻撃対象

		/////////////////////////////////
		[Header("ActionSystem")]
		[SerializeField]
		ActorActionBase _attackAction;

		public GameObject shadowObject
		{
			get { return m_shadowObject; }
			set { m_shadowObject = value; }
		}

		//hack: ここから（本当は外部から操作したいけど間に合わないからpublic）
		public ActorActionBase attackAction
		{
			get { return _attackAction; }
			set { _attackAction = value; }
		}
		//hack: ここまで

		public override void init()
		{
			base.init();
			m_targetActor = null;
			// The attack action is built from this actor, so it is rebuilt each time init runs.
			_attackAction = ActorActionBase.InitBuildActorAttackAction(this);
			m_is_structure = true;
		}

		void Start()
		{
			init();
			enableTouchEvent(true);
		}

		public void SetSpawnArea(BattleGroundSetting.SpawnArea areaData)
		{
			this.m_length.SetSpawnArea(areaData);


		}

		public void resetStatus()
		{
			m_attackForEnemy = false;
			// Clears both flags but keeps m_targetActor; a later hit on a castle or door sets the
			// target again once m_toTarget is false.
			m_toTarget = false;
		}


		public override void createAfter()
		{
			base.createAfter();
		}

		public virtual void setFlameEffect()
		{
		}

		public override void setDead()
		{
			base.setDead();
			m_actorObjectInfo.SetDead();
			// m_hudObject must already be set when the actor dies, as the subclasses' createHud
			// does.
			m_hudObject.SetActive(false);
		}

		//攻撃を開始/待機状態セッター・ゲッター
		public bool isAttackForEnemy
		{
			get { return m_attackForEnemy; }
			set { m_attackForEnemy = value; }
		}

		//target under attack状態セッター・ゲッター
		public bool toTarget
		{
			get { return m_toTarget; }
			set { m_toTarget = value; }
		}

		//攻撃対象アクターのセッター・ゲッター
		public Actor targetActor
		{
			get { return m_targetActor; }
			set { m_targetActor = value; }
		}
	}
}
