/*
 * Per-unit attack and update behaviours plug into ActorActionBase for archers, foot soldiers and a
 * tower that damages itself. The Actor MonoBehaviour they act on sits alongside them. Each attack
 * behaviour's RunAttack asks the owner's target system for a target and computes damages with
 * DamageCalculation. In online battles it then sends an attack command through
 * BattleNetworkSystem; otherwise it runs its local attack routine directly. RunAttack_ONLINE is
 * the entry point that replays a synced command. Actor holds identity, army, BattleActorInfo,
 * child visuals and the ActorLength ranges used for attack, search and spawn-area checks.
 */
using System;
using UnityEngine;

namespace Lambda
{
	/// <summary>弓兵攻撃時処理</summary>
	[Serializable]
	public class AttackActionShooter : ActorActionBase
	{
		public AttackActionShooter(ActorSquad owner)
		: base(owner)
		{ }

		/// <summary>
		/// Replays a synced archer attack in two phases chosen by procType. OnlyAttack starts the
		/// shot against the first target with the first damage. OnlyDamage applies every listed
		/// damage in order, assuming the animation already ran. Any other procType does nothing but
		/// still reports true. targets and damages are paired by index, so damages must be at least
		/// as long as targets.
		/// </summary>
		public override bool RunAttack_ONLINE(Actor attacker, Actor[] targets, int[] damages, AttackCommand.ProcType procType, BattleSyncCommandSenderHeader commandHeader, AttackCommand command = null)
		{
			if (procType == AttackCommand.ProcType.OnlyAttack)
			{//攻撃（アニメ開始）
				this.RunAttack_ARCHER(targets[0], damages[0]);
			}
			else if (procType == AttackCommand.ProcType.OnlyDamage)
			{//ダメージ（アニメが開始してある前提）
				for (int i = 0; i < targets.Length; ++i)
				{
					targets[i].receiveAttack(ownerActor, damages[i], (int)this.damageTextType);
				}
			}
			return true;
		}

		/// <summary>
		/// Decides one archer shot locally. Unlike the soldier version it calls base.RunAttack
		/// first. It returns false when no live first target is found, and true once the shot is
		/// either sent as a command or started locally.
		/// </summary>
		public override bool RunAttack()
		{
			base.RunAttack();

			// The search runs before attackLockOnActor is read, so the lock-on value used below is
			// the one left by this search.
			ownerActor.targetSystem.SearchAttackTarget_Single();

			Actor lockOnActor = ownerActor.targetSystem.attackLockOnActor;
			Actor[] targetActors = new Actor[1];
			int[] damages = new int[1];
			// A lock-on target wins. Otherwise, only when attackTargetIsChange is set, the target
			// system's attackTarget array replaces the one-slot array. With neither, slot 0 stays
			// null and the checks below return false.
			if (lockOnActor != null)
			{
				targetActors[0] = lockOnActor;
			}
			else if (ownerActor.actorInfo.attackTargetIsChange == true)
			{
				targetActors = ownerActor.targetSystem.attackTarget;
			}
			// Only slot 0 is checked for null and death; null later slots are merely skipped when
			// damage is computed.
			if (targetActors == null)
			{
				return false;
			}
			if (targetActors[0] == null)
			{ //一人もいない＝攻撃対象はいない
				return false;
			}
			if (targetActors[0].isDead)
			{ //ターゲットは死んでいる
				return false;
			}

			//ダメージ計算
			for (int i = 0; i < targetActors.Length; ++i)
			{
				if (targetActors[i] == null)
				{
					continue;
				}
				// Damage is fixed before any animation, so the same number is used whether it goes
				// into the command or is passed to RunAttack_ARCHER.
				damages[i] = DamageCalculation.calucDamageNormalAttack(ownerActor, targetActors[i]);
			}

			//放射開始
			if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
			{
				// Online, only the first target and first damage are sent, tagged OnlyAttack, and
				// nothing is animated locally on this path.
				BattleNetworkSystem.getInstance.CreateAttackCommand(ownerActor, new Actor[] { targetActors[0] }, new int[] { damages[0] }, (int)this.damageTextType, AttackCommand.ProcType.OnlyAttack);
				return true;
			}
			else
			{
				return this.RunAttack_ARCHER(targetActors[0], damages[0]);
			}
		}

		/// <summary>弓兵の攻撃処理</summary>
		public bool RunAttack_ARCHER(Actor target, int damage)
		{
			// Bullet, effect and sound are handed to setAttackAnimActionCallBack and run later,
			// not here. The target is re-checked inside the callback because it may have died or
			// been lost in between.
			ownerActor.setAttackAnimActionCallBack(() =>
			{ //アニメーションと共に攻撃が開始されるようにする
				if (target == null)
				{
					return;
				}
				if (target.isDead)
				{
					return;
				}

				ActorBullet actorBullet = GameManager.getInstance.battleActorManager.CreateActorBullet(ownerActor);
				GameManager.getInstance.battleManager.battleEffectManager.createAttackEffect(ownerActor.gameObject, ownerActor.actorInfo, target.gameObject, () =>
				{
				});
				// SetInit receives whether the job's atkType is SHOOTER, so any other job type
				// using this class gets a bullet initialised with false.
				actorBullet.SetInit(ownerActor.actorInfo.jobInfo.atkType == (int)ATTACKTYPE.SHOOTER);
				actorBullet.Fire(ownerActor, target, damage);
				SoundManager.getInstance.playSE(GetAttackSEName(ownerActor.actorInfo.jobType));

				// EndAttack runs inside the callback, so the attack is only closed once the
				// callback fires.
				this.EndAttack();
			});
			// The animation starts after the callback is registered. The method reports true even
			// though the shot has not been fired yet.
			ownerActor.setSoldierAnimation(SoldierController.ANIMATION.ATTACK);
			return true;
		}

		public override bool EndAttack()
		{
			base.EndAttack();
			return true;
		}
	}
}
namespace Lambda
{
	/// <summary>足軽 攻撃時処理</summary>
	[Serializable]
	public class AttackActionSoldier : ActorActionBase
	{
		public AttackActionSoldier(ActorSquad owner) : base(owner)
		{
		}

		/// <summary>オンライン同期中の戦闘処理</summary>
		public override bool RunAttack_ONLINE(Actor attacker, Actor[] targets, int[] damages, AttackCommand.ProcType procType, BattleSyncCommandSenderHeader commandHeader, AttackCommand command = null)
		{
			// attacker and procType are ignored. Every replayed command applies all paired damages
			// at once through the same routine as the offline path.
			return this.RunAttack_ASHIGARU(targets, damages);
		}

		public override bool RunAttack()
		{
			// Target choice matches the archer version, but without base.RunAttack and without the
			// null-array and dead-target checks. Online, one AttackAndDamage command carries every
			// target and damage.
			ownerActor.targetSystem.SearchAttackTarget_Single();

			Actor lockOnActor = ownerActor.targetSystem.attackLockOnActor;
			int targetNum = 1;
			Actor[] targetActors = new Actor[targetNum];
			int[] damages = new int[targetNum];
			if (lockOnActor != null)
			{
				targetActors[0] = lockOnActor;
			}
			else if (ownerActor.actorInfo.attackTargetIsChange == true)
			{
				targetActors = ownerActor.targetSystem.attackTarget;
			}
			// Only an empty first slot ends the attack; a dead first target is not rejected here.
			if (targetActors[0] == null)
			{ //一人もいない＝攻撃対象はいない
				return false;
			}

			//ダメージ計算
			for (int i = 0; i < targetActors.Length; ++i)
			{
				if (targetActors[i] == null)
				{
					continue;
				}
				damages[i] = DamageCalculation.calucDamageNormalAttack(ownerActor, targetActors[i]);
			}

			//放射開始
			if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
			{
				BattleNetworkSystem.getInstance.CreateAttackCommand(ownerActor, targetActors, damages, (int)this.damageTextType, AttackCommand.ProcType.AttackAndDamage);
				return true;
			}
			else
			{
				return this.RunAttack_ASHIGARU(targetActors, damages);
			}
		}

		/// <summary>足軽 攻撃時処理</summary>
		public bool RunAttack_ASHIGARU(Actor[] targets, int[] damage)
		{
			// Each non-null target is damaged immediately and gets an effect. The animation then
			// starts and EndAttack runs after all hits, so the whole attack completes within this
			// call.
			for (int i = 0; i < targets.Length; i++)
			{
				if (targets[i] == null)
				{
					continue;
				}
				targets[i].receiveAttack(ownerActor, damage[i], (int)this.damageTextType);
				GameManager.getInstance.battleManager.battleEffectManager.createAttackEffect(ownerActor.gameObject, ownerActor.actorInfo, targets[i].gameObject, () =>
				{
				});
			}

			// One sound plays per attack, however many targets were hit, even if every slot was
			// null.
			SoundManager.getInstance.playSE(GetAttackSEName(ownerActor.actorInfo.jobType));

			ownerActor.setSoldierAnimation(SoldierController.ANIMATION.ATTACK);
			EndAttack();
			return true;
		}

		public override bool EndAttack()
		{
			base.EndAttack();
			return true;
		}
	}
}
namespace Lambda
{
	/// <summary>城更新時処理</summary>
	[Serializable]
	public class UpdateActionTower : ActorActionBase
	{
		/// <summary>
		/// Derived once in the constructor from maxForce. With maxForce 300 it is 300 / 15 + 1 = 21
		/// each time the timer fires.
		/// </summary>
		[SerializeField] private float _damage;
		[SerializeField] private float _actionInterval = 1.0f;

		public UpdateActionTower(ActorSquad owner) : base(owner)
		{
			float a = 15.0f;
			this._damage = owner.actorInfo.maxForce / a + 1;
		}

		/// <summary>
		/// Registers a timed action with the battle time manager that damages the owner itself,
		/// with no attacker, every _actionInterval. TimeAction is given true and a callback that
		/// reports true once the owner is dead. Returns true after registering.
		/// </summary>
		public override bool SpawnInit()
		{
			TimeAction timeAction = new TimeAction(() =>
			{
				ownerActor.receiveAttack(null, this._damage);
			}, _actionInterval, true, () =>
			{
				if (ownerActor.isDead == true)
				{
					return true;
				}
				return false;
			});

			GameManager.getInstance.battleManager.battleTimeManager.SetTimeAction(timeAction);
			return true;
		}

		/// <summary>繰り返し行う行動</summary>
		public override bool RunAction()
		{
			// All tower behaviour lives in the timer from SpawnInit, so the repeated action does
			// nothing and reports success.
			return true;
		}
	}
}
namespace Lambda
{
	/// <summary>戦闘アクター基底クラス</summary>
	public class Actor : MonoBehaviour
	{
		/// <summary>アニメーターの現在のステートを代入する変数</summary>
		[SerializeField] string m_animatorState;
		/// <summary>アニメーターステート</summary>
		public enum AnimatorState
		{
			Spawn,
			Move,
			Attack,
			Skill,
			Standby,
			Wait,
			SelectWait,
			Dead,
			Avoidance,
		}
		/// <summary>
		/// Exposes the last name passed to SetAnimatorState; the value is not read back from the
		/// Animator.
		/// </summary>
		public string animatorState
		{
			get { return m_animatorState; }
		}
		public void SetBool(string pAnimtionStateName, bool pValue)
		{
		}

		[Header("<Common>"), SerializeField] public string m_id;
		public string m_name;
		public ACTORTCATEGORY m_actorCategory;
		public ACTORTYPE m_actorType;
		public ARMY m_army;
		public bool m_is_structure; //[HACK]BattleActorManagerに知らせずに砦、砦コアを追加したのでフラグを追加した
		public bool isStructure { get { return m_is_structure; } }
		public BattleActorInfo m_actorInfo;

		[Header("<Status>"), SerializeField] public bool m_touchEvent;
		public bool m_disposeEvent;

		[Header("<Battle>"), SerializeField] private BATTLERESULT m_battleResult;
		public BATTLERESULT battleResult { get { return m_battleResult; } set { m_battleResult = value; } }

		//FireBulletActionで弾道が何番目が発射したのか記憶する。命中時、AttackRangeを越えているなら削除する
		public int fireBulletIndex { get; set; }

		[Header("<Object>"), SerializeField] protected GameObject m_childObject;
		protected GameObject m_frameObject;
		protected ActorObjectInfo m_actorObjectInfo;
		protected GameObject m_hudObject;
		protected UIBaseIcon m_hud;
		protected PrimitiveFan m_attckRangeArea;
		protected PrimitiveFan m_spawnArea;
		protected BattleManager m_battleManager;
		protected BattleActorManager m_battleActorManager;
		protected Camera m_camera;
		/// <summary>コライダーの大きさ</summary>
		protected float m_radius;

		/// <summary>初期Y回転</summary>
		protected float m_initRotY;
		/// <summary>アニメーター一時保存用</summary>
		protected string m_prevState;

		public Animator GetAnimator()
		{
			if (m_actorObjectInfo != null)
			{
				return m_actorObjectInfo.animator;
			}
			return null;
		}

		/// <summary>
		/// Returns seconds into the current layer-0 clip as clip length times normalizedTime. A 2.0
		/// clip at normalizedTime 1.25 gives 2.5. Returns 0 when object info, animator, clip info
		/// or clip is missing.
		/// </summary>
		public float GetCurrentAnimatorPlayTime()
		{
			float currentPlayTime = 0.0f;
			if (m_actorObjectInfo != null&& m_actorObjectInfo.animator)
			{
				AnimatorStateInfo pAnimatorStateInfo = m_actorObjectInfo.animator.GetCurrentAnimatorStateInfo(0);
				AnimatorClipInfo[] pAnimatorControllerInfos = m_actorObjectInfo.animator.GetCurrentAnimatorClipInfo(0);
				if (pAnimatorControllerInfos != null && pAnimatorControllerInfos.Length > 0)
				{
					if (pAnimatorControllerInfos[0].clip != null)
					{
						currentPlayTime = pAnimatorControllerInfos[0].clip.length * pAnimatorStateInfo.normalizedTime;
					}
				}
			}
			return currentPlayTime;
		}

		public void SetAnimatorState(string pAnimatorState)
		{
			// The name is recorded only when an animator exists. This method only ever sets a bool
			// to true and never clears the previously set state.
			if (m_actorObjectInfo != null && m_actorObjectInfo.animator)
			{
				m_animatorState = pAnimatorState;
				m_actorObjectInfo.animator.SetBool(m_animatorState, true);
			}
		}

		[Header("固有行動"), SerializeField] private ActorActionBase _actorAction;
		public ActorActionBase actorAction
		{
			get { return _actorAction; }
			set { _actorAction = value; }
		}

		[Header("CustomAnimation"), SerializeField] bool _isAttackCustomAction = false;
		public bool isAttackCustomAction { get { return _isAttackCustomAction; } set { _isAttackCustomAction = value; } }

		[SerializeField]
		protected ActorLength m_length = new ActorLength();

		/* common */
		/// <summary>base_argsのうち、初期化に使われるもの</summary>
		public virtual void init()
		{
			// Resets flags, ranges, rotation and result so the actor can be reused. m_actorInfo
			// must already be assigned, since isDead and jobInfo are reached through it.
			m_touchEvent = false;
			m_actorInfo.isDead = false;
			m_disposeEvent = false;
			this.m_radius = 2;
			this.m_camera = GameManager.getInstance.MainCamera;
			this.m_length.SetInit(actorInfo.jobInfo);
			this.m_initRotY = 0;
			this.m_battleResult = BATTLERESULT.NONE;
			m_is_structure = false;
		}

		/* Actor */
		public void setActor(ACTORTCATEGORY actorCategory, ACTORTYPE actorType)
		{
			m_actorCategory = actorCategory;
			m_actorType = actorType;
		}

		/* actorFactory */
		/// <summary>アクターの生成処理</summary>
		public static void createActor(string assetPath, Vector3 pos, Transform parent, Action<Actor> createcallBack, Action finishcallBack)
		{
			// パスから、オブジェクトを読み込む
			GameObject o = null;
			// Loads the asset synchronously and instantiates it. The instance keeps the asset's
			// name, so it lacks the "(Clone)" suffix Unity adds.
			o = (GameObject)LoadManager.load(assetPath);

			GameObject go = GameObject.Instantiate(o);
			go.name = o.name;

			//親情報を反映
			go.transform.SetParent(parent, false);
			// Parenting keeps local values, then the world position is set, so pos is always world
			// space whatever the parent's transform.
			go.transform.position = pos;

			//コンポーネント取得
			Actor actor = go.GetComponent<Actor>();

			//生成後処理
			actor.createAfter();

			// createAfter has already run, so subclass setup is done when the caller receives the
			// actor. The loaded object must carry an Actor component.
			if (createcallBack != null)
			{
				createcallBack(actor);
			}
		}

		/* Actor */
		public void callUpdate()
		{

		}

		/* Actor */
		public void destory()
		{
			GameObject.Destroy(this.gameObject);
		}

		/* Actor */
		public bool isMoveActor()
		{
			// Only ALLY and ENEMY types count as moving actors; every other type, such as CASTLE
			// or FORT, does not.
			if (m_actorType == ACTORTYPE.ALLY || m_actorType == ACTORTYPE.ENEMY)
			{
				return true;
			}
			return false;
		}

		/* Actor */
		public virtual void createAfter()
		{
		}

		//仮想
		public virtual void setMove(Actor targetActor, Vector3 targetPosition)
		{
		}

		//仮想
		public virtual void setMoveCancel()
		{

		}

		//仮想
		public virtual void receiveAttack(Actor opponentActor, float addAttack, int type = 0)
		{

		}

		//仮想
		public virtual void passAttack(Actor opponentActor, float addAttack)
		{

		}

		/// <summary> アクターの外見をゲームオブジェクト表示に一本化し、判定を初期化する </summary>
		public void setChildObject(GameObject obj, bool bSetActor = false)
		{
			// The child keeps its local transform values. When a frame object exists, the child is
			// lifted to local y 0.43.
			obj.transform.SetParent(this.gameObject.transform, false);

			if (m_frameObject != null)
			{
				//暫定処置で0.43を代入
				obj.transform.localPosition = new Vector3(0, 0.43f, 0);
			}

			m_childObject = obj;
			// m_actorObjectInfo is replaced on every call and may become null, which makes
			// GetAnimator, GetCurrentAnimatorPlayTime and SetAnimatorState fall back to their
			// no-animator paths.
			m_actorObjectInfo = obj.GetComponent<ActorObjectInfo>();

			if (m_actorObjectInfo != null)
			{
				if (m_actorObjectInfo.m_useObstacle)
				{
					// The actor's own NavMeshObstacle, if present, takes center and size from the
					// child's info only when m_useObstacle is set.
					UnityEngine.AI.NavMeshObstacle naviObs = this.GetComponent<UnityEngine.AI.NavMeshObstacle>();
					if (naviObs != null)
					{
						naviObs.center = m_actorObjectInfo.m_obstacleCenter;
						naviObs.size = m_actorObjectInfo.m_obstacleSize;
					}
				}
				if (bSetActor)
				{
					// Back-link from the visual to this actor, made only when bSetActor is true.
					m_actorObjectInfo.actor = this;
				}
			}
		}

		/* Actor */
		/// <summary>
		/// Actorの見た目をon,off
		/// </summary>
		public void enableObject(bool enable)
		{
			// Toggles whole GameObjects, namely the visual child and the HUD. enableView below
			// instead toggles renderers and sub-objects while the child stays active.
			if (m_childObject != null)
			{
				m_childObject.SetActive(enable);
			}

			if (m_hudObject != null)
			{
				m_hudObject.SetActive(enable);
			}
		}

		/* Actor */
		//可視化周り
		public void enableView(bool enable)
		{
			if (m_frameObject != null)
			{
				//soldierが持つ
				SoldierController soldierController = m_frameObject.GetComponent<SoldierController>();
				// With a SoldierController on the frame, visibility is delegated to it, and
				// showing also calls activeAll and setTransformForce. Otherwise a MeshRenderer on
				// the frame is toggled.
				if (soldierController != null)
				{
					soldierController.enableObject(enable);

					if (enable == true)
					{
						soldierController.activeAll();
						soldierController.setTransformForce();
					}
				}
				else
				{
					MeshRenderer m = m_frameObject.GetComponent<MeshRenderer>();
					if (m != null)
					{
						m.enabled = enable;
					}
				}
			}

			if (m_actorObjectInfo != null)
			{
				// meshObjects must be non-null whenever object info exists; only entries carrying
				// a MeshRenderer are toggled.
				for (int i = 0; i < m_actorObjectInfo.meshObjects.Length; ++i)
				{
					MeshRenderer mesh = m_actorObjectInfo.meshObjects[i].GetComponent<MeshRenderer>();
					if (mesh != null)
					{
						mesh.enabled = enable;
					}
				}
			}

			if (m_hudObject != null)
			{
				m_hudObject.SetActive(enable);
			}

			if (m_attckRangeArea != null)
			{
				m_attckRangeArea.gameObject.SetActive(enable);
			}
		}

		/* Actor */
		public void setBattleActorInfo(BattleActorInfo info)
		{
			m_actorInfo = info;

			// For SQUAD, enemies take id and name from enemyID and enemyInfo, and every other army
			// takes them from heroInfo. BUILD uses buildInfo.id and the info's own name. Other
			// object types keep the previous id and name.
			if (info.objectType == BattleActorInfo.ObjectType.SQUAD)
			{
				if (m_actorInfo.army == ARMY.ENEMY)
				{
					m_id = m_actorInfo.enemyID;
					m_name = m_actorInfo.enemyInfo.name;
				}
				else
				{
					HeroInfo heroInfo = m_actorInfo.heroInfo;
					m_id = heroInfo.id;
					m_name = heroInfo.name;
				}
			}
			else if (info.objectType == BattleActorInfo.ObjectType.BUILD)
			{
				m_id = m_actorInfo.buildInfo.id;
				m_name = m_actorInfo.name;
			}
		}
		public virtual void setDead()
		{
			// Ougi points go 0.5 to the side that lost the actor and 0.25 to the other: an ally
			// death gives ally 0.5 and enemy 0.25. Any non-ally army, NONE included, counts as the
			// enemy side here.
			actorInfo.isDead = true;
			if (this.army == ARMY.ALLY)
			{
				GameManager.getInstance.battleManager.allyOugiSystem.AddOugiPoint(0.5f);
				GameManager.getInstance.battleManager.enemyOugiSystem.AddOugiPoint(0.25f);
			}
			else
			{
				GameManager.getInstance.battleManager.allyOugiSystem.AddOugiPoint(0.25f);
				GameManager.getInstance.battleManager.enemyOugiSystem.AddOugiPoint(0.5f);
			}
		}

		public void setAngle(float angle, bool saveRotation = false)
		{
			// Only Y rotation is set; with saveRotation the angle also becomes m_initRotY.
			transform.rotation = UnityEngine.Quaternion.Euler(0, angle, 0);
			if (saveRotation)
			{
				m_initRotY = angle;
			}
		}

		/* MonoActor */
		/// <summary>
		/// 対象への攻撃範囲内の座標を計算する
		/// </summary>
		public Vector3 calcTargetPosition(Actor target)
		{
			//targetの座標とattackRangeの補正値から、自身の移動ターゲットを決める
			float distance = calcTargetLength(target);
			// Steps back from the target toward this actor by attack range plus the target's
			// hitAround. With self at origin, target at (10,0,0), range 3 and hitAround 1, the
			// result is (6,0,0). Coincident positions give a zero direction and return the
			// target's own position.
			Vector3 dir = (target.transform.position - this.gameObject.transform.position).normalized;
			Vector3 targetPosition = target.transform.position - (dir * distance);
			return targetPosition;
		}

		/* Actor */
		/// <summary>
		/// 対象への攻撃範囲を計算する
		/// </summary>
		public float calcTargetLength(Actor target)
		{
			return attackRange.attackRange + target.hitAroundRadius;
		}

		public float calcTargetLength_Search(Actor target)
		{
			return searchRangeRadius + target.hitAroundRadius;
		}

		public bool isSearchRangeTarget(Actor opponentActor)
		{
			// Uses raw searchRange, without the target's hitAround that isAttackRangeTarget adds
			// through calcTargetLength. Both checks use strict less-than on full 3D distance.
			float rangeDistance = Vector3.Distance(this.transform.position, opponentActor.gameObject.transform.position);
			if (m_length.searchRange > rangeDistance)
			{
				return true;
			}
			return false;
		}

		//自分から見た、対象の判定内外を取る
		public bool isAttackRangeTarget(Actor opponentActor)
		{
			float rangeDistance = Vector3.Distance(this.transform.position, opponentActor.gameObject.transform.position);
			if (this.calcTargetLength(opponentActor) > rangeDistance)
			{
				return true;
			}

			return false;
		}

		///<summary>「このアクター」の「配置範囲」を扇形で表示する</summary>
		public void ShowSpawnArea()
		{
			// The fan is built lazily. The first call creates it through createFan's callback,
			// sets spawn radii 9.0 and 3.5, adds a green CircleDraw, then draws and shows it.
			// Later calls only redraw and show.
			if (this.m_spawnArea != null)
			{
				//配置範囲を取り出し、扇子の形状を変化させ、対象の扇子のゲームオブジェクト表示状態をONにする
				this.m_spawnArea.SetSpawnDraw(this.m_length.spawnArea);
				ShowSpawnAreaFan();
			}
			else
			{//無い場合は、新規に配置
				PrimitiveFan.createFan(this.transform, (GameObject go) =>
				{
					this.m_length.spawnRadius = 9.0f;
					this.m_length.spawnInnerRadius = 3.5f;
					this.m_spawnArea = go.GetComponent<PrimitiveFan>();
					go.AddComponent<CircleDraw>()
					.SetRenderColor(Color.green);
					//配置範囲を取り出し、扇子の形状を変化させ、対象の扇子のゲームオブジェクト表示状態をONにする
					this.m_spawnArea.SetSpawnDraw(this.m_length.spawnArea);
					ShowSpawnAreaFan();
				});
			}
		}

		/// <summary>このアクターの配置範囲扇子ゲームオブジェクトをONにすることを、関数化</summary>
		private void ShowSpawnAreaFan()
		{
			this.m_spawnArea.gameObject.SetActive(true);
		}

		///<summary> このアクターの配置範囲扇子ゲームオブジェクトを非表示にすることを、関数化</summary>
		public void HideSpawnAreaFan()
		{
			if (this.m_spawnArea == null)
			{
				return;
			}
			this.m_spawnArea.gameObject.SetActive(false);
		}

		///<summary>指定位置がこのアクターの配置範囲内か判定する</summary>
		public bool HitSpawnArea(Vector3 pos, ARMY spawnActorArmy = ARMY.ALLY)
		{
			// Positions for the actor's own army are always tested against the spawn area. For any
			// other army, only a dead CASTLE or FORT lets the test run. spawnActorArmy defaults to
			// ALLY.
			if (spawnActorArmy != this.army)
			{
				if (this.isDead == false)
				{
					return false;
				}

				if (this.actorType == ACTORTYPE.CASTLE || this.actorType == ACTORTYPE.FORT)
				{ //死亡状態の敵の砦と城は対象に入る
				}
				else
				{
					return false;
				}
			}

			return this.m_length.CheckHitSpawnArea(pos);
		}

		///<summary> 未使用：AttackRange扇子を生成する</summary>
		public void createAttackRangeFan(Color? setColor = null)
		{
			Color setArmyColor = (this.army == ARMY.ALLY) ? Color.blue : Color.red;
			Color faceColor = (setColor != null) ? (Color)setColor : setArmyColor;
		}

		public ACTORTCATEGORY actorCategory { get { return this.m_actorCategory; } set { this.m_actorCategory = value; } }
		public ACTORTYPE actorType { get { return this.m_actorType; } set { this.m_actorType = value; } }
		public ARMY army { get { return this.m_army; } set { this.m_army = value; } }
		public string id { get { return this.m_id; } set { this.m_id = value; } }
		public BattleActorInfo actorInfo { get { return this.m_actorInfo; } set { this.m_actorInfo = value; } }


		public string actorName { get { return this.m_name; } set { this.m_name = value; } }
		/// <summary>
		/// The death flag is stored on actorInfo, not on the Actor, so it follows whichever
		/// BattleActorInfo is assigned.
		/// </summary>
		public bool isDead { get { return this.actorInfo.isDead; } set { this.actorInfo.isDead = value; } }
		public GameObject childObject { get { return this.m_childObject; } set { this.m_childObject = value; } }
		public ActorObjectInfo actorObjectInfo { get { return this.m_actorObjectInfo; } set { this.m_actorObjectInfo = value; } }
		public GameObject hudObject { get { return this.m_hudObject; } set { this.m_hudObject = value; } }
		public GameObject frameObject { get { return this.m_frameObject; } set { this.m_frameObject = value; } }

		public float radius { get { return this.m_radius; } set { this.m_radius = value; } }
		public ActorLength length { get { return this.m_length; } set { this.m_length = value; } }

		public BattleRangeInfo attackRange { get { return this.actorInfo.range; } }
		/// <summary>
		/// hitAround and hitAroundRadius, like searchRange and searchRangeRadius, are two names for
		/// the same ActorLength field.
		/// </summary>
		public float hitAround { get { return this.m_length.hitAround; } set { this.m_length.hitAround = value; } }
		public float searchRange { get { return this.m_length.searchRange; } set { this.m_length.searchRange = value; } }

		public float hitAroundRadius { get { return this.m_length.hitAround; } set { this.m_length.hitAround = value; } }
		public float searchRangeRadius { get { return this.m_length.searchRange; } set { this.m_length.searchRange = value; } }


		public string prevState {
			get { return this.m_prevState; }
			set { this.m_prevState = value; }
		}
		/// <summary>
		/// The cast truncates: an attackSpeed of 1.9 becomes 1.
		/// </summary>
		public int attackSpeed { get { return (int)this.actorInfo.attackSpeed; } }

		public float initRotY { get { return this.m_initRotY; } set { this.m_initRotY = value; } }

		/* ITouchable */
		public virtual bool isTouchEvent()
		{
			return m_touchEvent;
		}
		/* ITouchable */
		public virtual void setTouchEvent()
		{
		}
		/* ITouchable */
		public void enableTouchEvent(bool enable)
		{
			m_touchEvent = enable;
		}

		//仮想
		/// <summary>外見をアニメと一致させる関数</summary>
		public virtual void setActionSpeed(float speed)
		{
		}

		public void debugDamegeView(string fromName, string toName, int damage)
		{

		}
	}
}
