/*
 * Keeps the battle-time record for one participant: a player hero squad, an enemy squad or a
 * building. Each constructor copies force and identity from its source info, picks a job record
 * from the master job table, sets the combat stats and builds a bitwise unique key. The two squad
 * constructors finish through InitData, which sets the range, the ActorCondition, a new GUID and
 * job-specific flags, while the building constructor does those steps itself. Combat stat getters
 * never return the stored base values directly but pass them through the ActorCondition, so
 * m_actorCondition must exist before any of them is read.
 */
using System;
using UnityEngine;

namespace Lambda {
	//-------------------------------------------------------
	[System.Serializable]
	public class BattleActorInfo		{

		[Serializable]
		public enum ObjectType : int {
			NONE = 0,
			SQUAD,
			BUILD,
			MAX,
		}

		//-------------------------------------------------------
		//-------------------------------------------------------
		// 戦場参加情報.
		[Header("BattleParam")]
		[SerializeField] private string		m_id					= string.Empty;
		[SerializeField] private string		m_objID					= string.Empty;	// マスターID
		[SerializeField] private string		m_name					= string.Empty;	// 武将名
		[SerializeField] private string		m_shortName				= string.Empty;	// 部隊戦名称
 											public  string 	 		 shortName			{ get { return m_shortName;				} set{ m_shortName = value;		} }
		[SerializeField] private ARMY		m_army					= 0;					// 部隊.
		[SerializeField] private AITYPE		m_aiType;
											public  AITYPE 	 		 aiTYPE				{ 
												get{ return m_aiType;							}
												set{ m_aiType = value;							}
											}
		/// <summary>
		/// Clamped at 0 by the nowForce setter, while m_nowForceOriginal keeps the unclamped value;
		/// -1 only until a constructor assigns it.
		/// </summary>
		[SerializeField] private int		m_nowForce				= -1;							// 現在兵力.
		[SerializeField] private int		m_nowForceOriginal		= -1;							// 現在兵力.
		[SerializeField] private int		m_maxForce				= -1;							// 最大兵力.
		/// <summary>
		/// Zero-based: the squad constructors store the 1-based squad number minus one; buildings
		/// leave it at -1.
		/// </summary>
		[SerializeField] private int		m_deckIdx				= -1;


		[SerializeField] private ObjectType	m_objectType			= ObjectType.NONE;
											public  ObjectType 		 objectType			{ 
												get	{ return m_objectType;							}
												set	{ m_objectType = value;							}
											}
		[SerializeField] private long		m_heroGUID				= 0;
											public  long			 heroGUID			{ get { return m_heroGUID;				} }
		/// <summary>
		/// No constructor sets this; it changes only through the enemyID property.
		/// </summary>
		[SerializeField] private string		m_enemyID				= default(string);

		[SerializeField] private bool		m_isAwake				= false;						// Maxランク以上かどうか
											public  bool 			 isAwake			{ get { return m_isAwake;				} }

 		[SerializeField] private float 		m_spd					= 2.0f;	// 武将.移動速度


 		/// <summary>
 		/// Squad constructors replace this with the job's atkSpeedRate times 60, and the building
 		/// constructor with 90.
 		/// </summary>
 		[SerializeField] private float 		m_attackSpeed			= 60.0f;	// 攻撃速度(s)

 		[SerializeField] private float 		m_atkForBase			= 1.0f;		// 武将.攻撃力 拠点
 		[SerializeField] private float 		m_atkForUnit			= 1.0f;		// 武将.攻撃力 ユニット
 		[SerializeField] private int 		m_atk					= 0;		// 武将.攻撃力
 		[SerializeField] private int 		m_def					= 0;		// 武将.防御力
		[SerializeField] private int		m_stratagem				= 0;		// 武将.知力
		[SerializeField] private float		m_searchPower			= 0.0f;		// 武将.索敵性能
		[SerializeField] private float		m_invisiblePower		= 0.0f;		// 武将.隠密性能
		/// <summary>
		/// The default stays only for buildings; squads take activateCost from their source info.
		/// </summary>
		[SerializeField] private int		m_recoverCost			= 200;
		[SerializeField] private int		m_skillGauge			= 0;		// 計略ゲージ
		/// <summary>
		/// availableSkill turns true once m_skillGauge reaches this value.
		/// </summary>
		[SerializeField] private int		m_skillGaugeMax			= 100;		// 計略ゲージMAX
		[SerializeField] private bool		m_isMoved				= false;	// 駒.動いているか.
		[SerializeField] private bool		m_isStandby				= false;	// 駒.出陣待機状態か.
		/// <summary>
		/// Holds int.MaxValue while alive; the isDead setter stores the battle time of death here.
		/// </summary>
		[SerializeField] private int		m_DeadBattleTime		= int.MaxValue;
		[SerializeField] private bool		m_isDead				= false;	// 駒.死亡しているか.
		[SerializeField] private bool		m_isAttack				= false;	// 駒.攻撃しているか.


		/// <summary>
		/// Set in every constructor; targetType, jobType, attackTargetIsChange and the delay
		/// getters all read through it.
		/// </summary>
		[SerializeField] private MasterJobInfo	m_jobInfo			= null;		// 兵種情報


		//ターゲットタイプ
		public  AttackTargetType	 targetType			{ 
			get { return m_jobInfo.targetType;			}
			set { m_jobInfo.targetType = value;			}
		}

		//-------------------------------------------------------
		[Header("Player")]
		[SerializeField] private HeroInfo	m_heroInfo				= null;
		//-------------------------------------------------------
		[Header("Enemy")]
		[SerializeField] private EnemyInfo	m_eneyInfo				= null;
		//-------------------------------------------------------
		[Header("Build")]
		[SerializeField] private BuildInfo	m_buildInfo				= null;
		//-------------------------------------------------------
		[Header("Info")]
		[SerializeField] private BattleRangeInfo m_range			= null;
		/// <summary>
		/// Created in InitData for squads and directly in the building constructor; the stat
		/// getters and isInvisible dereference it.
		/// </summary>
		[SerializeField] private ActorCondition m_actorCondition	= null;

		//-------------------------------------------------------
		[SerializeField] private int		m_awakeCount			= 0;

		//-------------------------------------------------------
		// オブジェクト識別用ユニークキー
		[SerializeField] private int 		m_unitUniqueKey			= -1;

		//-------------------------------------------------------
	    // 作成日時(ミリ秒)
		public  int			 createdInstanceTime_MillSeconds  			{ get; set; }

		//-------------------------------------------------------
		public BattleActorInfo(int num, HeroInfo info) {
			m_isStandby				= true;
			m_objectType			= BattleActorInfo.ObjectType.SQUAD;
			// num is the 1-based squad number: num 1 gives deckIdx 0 here and, through
			// getSquedNumber, BitSquadNumber.First.
			m_deckIdx				= num - 1;
			m_heroInfo				= info;
			m_army					= ARMY.ALLY;
			m_heroInfo				= info;
			// Provisional values: SetBattleParam_Player below replaces both maxForce and nowForce
			// with the battle-type-specific force.
			nowForce				= info.force;
			m_maxForce				= info.force;
			m_skillGauge			= 0;
			m_recoverCost			= info.activateCost;

			m_objID = m_heroInfo.id;
			m_name = m_heroInfo.name;
			m_heroGUID = m_heroInfo.guid;
			m_isAwake = info.isAwaken;

			// Indexes the master table directly, so a hero whose jobType is missing from it throws
			// KeyNotFoundException; the enemy constructor falls back to ASHIGARU instead.
			m_jobInfo = Util.Clone<MasterJobInfo>( GameManager.getInstance.master.dicJobInfo[m_heroInfo.jobType] );

			// Must run after m_jobInfo is set, because it reads moveSpeed and atkSpeedRate from
			// it.
			SetBattleParam_Player();
			CreateUnitUniqueKey(BitPlayerType.Player, BitUnitType.Actor, getSquedNumber(num) );
			// Last step: InitData needs m_jobInfo for the range and short name, and assigns m_id a
			// new GUID.
			InitData();

		}
		//-------------------------------------------------------
		public BattleActorInfo(int num, EnemyInfo info) {
			m_isStandby				= true;
			m_objectType			= BattleActorInfo.ObjectType.SQUAD;
			m_deckIdx				= num - 1;
			m_army					= ARMY.ENEMY;
			// Provisional as in the hero constructor; SetBattleParam_Enemy sets the same values
			// again. m_heroGUID stays 0 for enemies.
			nowForce				= info.maxForce;
			m_maxForce				= info.maxForce;
			m_skillGauge			= 0;
			m_recoverCost			= info.activateCost;


			m_isAwake = info.isAwaken;
			// Assigned before SetBattleParam_Enemy, which reads it both directly and through
			// enemyInfo.
			m_eneyInfo		= info;
			m_objID = m_eneyInfo.objID;
			m_name   = m_eneyInfo.name;

			// Enemy job types missing from the master table fall back to the ASHIGARU record
			// instead of throwing.
			if( GameManager.getInstance.master.dicJobInfo.ContainsKey( m_eneyInfo.jobType ) == true ) {
				m_jobInfo = Util.Clone<MasterJobInfo>( GameManager.getInstance.master.dicJobInfo[m_eneyInfo.jobType] );
			} else {
				m_jobInfo = Util.Clone<MasterJobInfo>( GameManager.getInstance.master.dicJobInfo[JOBTYPE.ASHIGARU] );
			}

			SetBattleParam_Enemy();
			CreateUnitUniqueKey(BitPlayerType.Enemy, BitUnitType.Actor, getSquedNumber(num) );

			InitData();
		}
		//-------------------------------------------------------
		public BattleActorInfo(BuildInfo info) {
			// Buildings skip InitData, so the range, ActorCondition and id are built here, and
			// JobInitActor never runs for them.
			m_objectType	= BattleActorInfo.ObjectType.BUILD;
			m_buildInfo		= info;
			m_name   = info.name;
			nowForce = info.nowForce;
			m_maxForce = info.maxForce;
			// Buildings always take the ASHIGARU job record, so targetType and the delay getters
			// still have a record to read.
			m_jobInfo = Util.Clone<MasterJobInfo>( GameManager.getInstance.master.dicJobInfo[JOBTYPE.ASHIGARU] );
			// The id comes from GetBuildGUID rather than a random GUID, so the same BuildInfo
			// always yields the same id on a client.
			m_id = GetBuildGUID( info );
			m_actorCondition = new ActorCondition( this );

			// Only ALLY maps to Player; every other army value is keyed as Enemy.
			BitPlayerType tmpType = ((info.army == ARMY.ALLY)? BitPlayerType.Player : BitPlayerType.Enemy);
			CreateUnitUniqueKey(tmpType, getBuildUnitType(info.type), getSquedNumber(info.index) );

			m_range = new BattleRangeInfo();
			// 砦.
			if(info.type == 0) {
				// Types 0 and 1 get the same FAN settings, 22 and 360, that InitData uses with the
				// job's atkRangeMax in place of 22; other types keep the range object without any
				// SetInit call.
				m_range.SetInit(RANGETYPE.FAN, 22, 360, 0);
			}
			// 櫓.
			else if(info.type == 1) {
				m_range.SetInit(RANGETYPE.FAN, 22, 360, 0);
			}
			// 土台.
			else {
				// nothing
			}

			// 仮の設定
			m_atk = info.attack;
			// One attack value feeds the general, unit and building attacks alike, and attack
			// speed is fixed at 90.
			m_atkForUnit = info.attack;
			m_atkForBase = info.attack;
			m_attackSpeed = 90;
		}

		//-------------------------------------------------------
		public string GetBuildGUID( BuildInfo info ) {
			// Online, the label depends on which client runs this: on the host an ALLY building is
			// "host", on the guest an ALLY building is "guest", so both clients name the same
			// building alike. Example: a guest's own castle at index 2 is "guest_castle_2" on the
			// guest; on the host it is a non-ALLY building, so it also becomes "guest_castle_2".
			string playerType = "host";
			if(BattleMain.IsOnlineBattle && BattleMain.getInstance != null) {
				if(BattleMain.getInstance.IsHostUser() == true) {
					playerType = ((info.army == ARMY.ALLY)? "host" : "guest");
				}
				else {
					playerType = ((info.army != ARMY.ALLY)? "host" : "guest");
				}
			}
			else {
				// Offline, or when no BattleMain instance exists, the label comes straight from
				// the army: "ally", "enemy", or "normal" for any other value.
				if(info.army == ARMY.ALLY) {
					playerType = "ally";
				}
				else if(info.army == ARMY.ENEMY) {
					playerType = "enemy";
				}
				else {
					playerType = "normal";
				}
			}
			string buildType	= "none";
			int buildNo			= info.index;
			// Type 0 is "castle", 1 "fort", 2 "door"; any other type yields "none", matching the
			// order in getBuildUnitType.
			if(info.type == 0) {
				buildType = "castle";
			}
			else if(info.type == 1) {
				buildType = "fort";
			}
			else if(info.type == 2) {
				buildType = "door";
			}
			else {
				buildType = "none";
			}
			// The result has the form side_kind_index, for example "ally_fort_1".
			return string.Format("{0}_{1}_{2}",playerType,buildType, buildNo );
		}



		//-------------------------------------------------------
		public void CreateUnitUniqueKey(BitPlayerType type, BitUnitType unit, BitSquadNumber num ){
			// Packs side, unit kind and squad slot into one int by bitwise OR; the three parts can
			// be told apart again only if the three enums use disjoint bits.
			m_unitUniqueKey = (int)type | (int)unit | (int)num;
		}

		//-------------------------------------------------------
		public void InitData() {
			// Replaces any range set earlier, taking its reach from the job's atkRangeMax.
			m_range = new BattleRangeInfo();
			m_range.SetInit( RANGETYPE.FAN, m_jobInfo.atkRangeMax, 360, 0 );

			// Must come before JobInitActor, which writes isInvisible on this condition.
			m_actorCondition = new ActorCondition( this );

			// A new random GUID on every call, written as 32 hex digits without hyphens by the "N"
			// format.
			m_id = System.Guid.NewGuid().ToString("N");

			m_shortName = m_jobInfo.unitShortName;

			JobInitActor();

		}

		//-------------------------------------------------------
		public void JobInitActor() {
			// Only NINJA_ASSASSIN has a start-up effect here: it begins invisible; other jobs
			// leave the condition as created.
			switch(m_jobInfo.jobType) {
			// 忍.
			case JOBTYPE.NINJA_ASSASSIN:
				m_actorCondition.isInvisible = true;
				break;
			}
		}


		//-------------------------------------------------------
		public void SetBattleParam_Player() {
			// Each hero getter receives true only in ONLINE battles, so the same hero can get
			// different force, defence and target attack values online and offline.
			BattleManager battleMng = GameManager.getInstance.battleManager;
			m_maxForce		= m_heroInfo.GetBattleParam_Force( battleMng.battleType == BATTLETYPE.ONLINE );
			nowForce		= m_maxForce;
			m_atk			= m_heroInfo.attack;
			m_def			= m_heroInfo.GetBattleParam_Defense( battleMng.battleType == BATTLETYPE.ONLINE );
			m_spd			= m_jobInfo.moveSpeed;
			// The job rate is scaled by 60; for example atkSpeedRate 1.5 gives 90.
			m_attackSpeed	= m_jobInfo.atkSpeedRate * 60.0f;

			m_atkForUnit	= m_heroInfo.GetBattleParam_TargetForActor( battleMng.battleType == BATTLETYPE.ONLINE );
			m_atkForBase	= m_heroInfo.GetBattleParam_TargetForBuild( battleMng.battleType == BATTLETYPE.ONLINE );
		}
		//-------------------------------------------------------
		public void SetBattleParam_Enemy() {
			// Unlike the hero path, enemy stats come straight from EnemyInfo with no battle-type
			// switch.
			m_maxForce		= m_eneyInfo.maxForce;
			nowForce		= m_maxForce;
			m_atk			= m_eneyInfo.attack;
			m_def			= m_eneyInfo.defence;

			m_spd			= m_jobInfo.moveSpeed;
			m_attackSpeed	= m_jobInfo.atkSpeedRate * 60;

			m_atkForUnit	= enemyInfo.attack_targetForActor;
			m_atkForBase	= enemyInfo.attack_targetForBuild;
		}

		//-------------------------------------------------------
		// <summary>各パラメータ取得.</summary>
		public int getParam(PARAM param)
		{
			// Only ATK and DEF are handled, each returned after condition modifiers; every other
			// PARAM yields 0.
			switch(param)
			{
			case PARAM.ATK: return atk;
			case PARAM.DEF: return def;
			}
			return 0;
		}

		//-------------------------------------------------------
		public float getForceRate() {
			// A maxForce of 0 would divide by zero, so it returns 0. Example: 300 of 400 gives
			// 0.75; ratios above 1 are clamped, so 500 of 400 gives 1.0.
			if(Util.floatSafeEquals((float)m_maxForce,0.0f)) return 0.0f;
			float forceRate = (float)m_nowForce / (float)m_maxForce;
			if(forceRate > 1.0f) forceRate = 1.0f;
			return forceRate;
		}
		//-------------------------------------------------------
		public float getSkillGageRate() {
			// Same guard and clamp as getForceRate; with the default max of 100, a gauge of 40
			// gives 0.4.
			if(Util.floatSafeEquals((float)m_skillGaugeMax,0.0f)) return 0.0f;
			float gageRate = (float)m_skillGauge / (float)m_skillGaugeMax;
			if(gageRate > 1.0f) gageRate = 1.0f;
			return gageRate;
		}

		//-------------------------------------------------------
		public BattleSkillInfo getUseCombatSkillInfo() {
			return null;
		}

		//-------------------------------------------------------
		public void ActivateActiveSkill( System.Action callBack = null ){
		}

		//-------------------------------------------------------
		//-------------------------------------------------------
		// 戦場参加情報.
		public ARMY army {
			get { return m_army	; }
			set { m_army = value;	}
		}

		/// <summary>
		/// Exposes m_id: a random GUID for squads, the side_kind_index string for buildings.
		/// </summary>
		public string		 		guid  						{ get { return m_id;				} set { m_id = value;			} }
		public string		 		objID  						{ get { return m_objID;				} }
		public int			 		deckIdx						{ get { return m_deckIdx;				} set { m_deckIdx = value; } }
		public float		 		spd  						{ get { 
				// The base value goes through the condition twice: first the NonFixed modifiers,
				// then the Fixed ones applied to that result. The other stat getters below keep
				// the same order.
				double val = m_actorCondition.getContentValue(m_spd, PARAM.SPD, CalcuType.NonFixed);
				val = m_actorCondition.getContentValue(val, PARAM.SPD, CalcuType.Fixed);
				return (float)val;
		}
		}
		public int			 		atk {
			get {
				double val = m_actorCondition.getContentValue(m_atk, PARAM.ATK, CalcuType.NonFixed);
				val = m_actorCondition.getContentValue(val, PARAM.ATK, CalcuType.Fixed);
				// The int cast truncates toward zero, so 41.9 becomes 41.
				return (int)val;
			}
		}
		public float		 		atkForUnit {
			get {
				double val = m_actorCondition.getContentValue(m_atkForUnit, PARAM.ATK, CalcuType.NonFixed);
				val = m_actorCondition.getContentValue(val, PARAM.ATK, CalcuType.Fixed);
				// The int cast drops the fraction before the float is returned, so 12.7 comes back
				// as 12.0.
				return (int)val;
			}
		}
		public float		 		atkForBase {
			get {
				double val = m_actorCondition.getContentValue(m_atkForBase, PARAM.ATK, CalcuType.NonFixed);
				val = m_actorCondition.getContentValue(val, PARAM.ATK, CalcuType.Fixed);
				// Truncated to a whole number in the same way as atkForUnit.
				return (int)val;
			}
		}
		public int			 		def {
			get {
				double val = m_actorCondition.getContentValue(m_def, PARAM.DEF, CalcuType.NonFixed);
				val = m_actorCondition.getContentValue(val, PARAM.DEF, CalcuType.Fixed);
				return (int)val;
			}
		}
		public float		 		attackSpeed  {
			get {
				// Modified under PARAM.ATKSPD; with no int cast here, fractions survive.
				double val = m_actorCondition.getContentValue(m_attackSpeed, PARAM.ATKSPD, CalcuType.NonFixed);
				val = m_actorCondition.getContentValue(val, PARAM.ATKSPD, CalcuType.Fixed);
				return (float)val;
			}
		}
		public int			 		unitUniqueKey  				{ get { return m_unitUniqueKey;				} }

		public string				name   						{ get { return m_name;				} set { m_name = value; } }

		//-------------------------------------------------------
		public BattleRangeInfo range {
			get	{ return m_range;									}
			set	{ m_range = value;									}
		}

		//-------------------------------------------------------
		public int awakeCount {
			get { return m_awakeCount; }
			set	{ m_awakeCount = value; }
		}

		// 兵種情報..
		public MasterJobInfo	jobInfo			{ get { return m_jobInfo;		} }
		public JOBTYPE			jobType			{ get { return m_jobInfo.jobType;} }
		// 通常攻撃タイプ.
		public bool attackTargetIsChange {
			get { return m_jobInfo.targetChange; }
		}
		// 出陣ディレイ.
		public float activateDelay{ get { return m_jobInfo.activateDelay; } }
		// 待機ディレイ.
		public float standbyDelay{ get { return m_jobInfo.standbyDelay; } }

		//-------------------------------------------------------
		// 現在兵力.
		public int nowForce {
			get { return m_nowForce; }
			set {
				// The raw value is kept first, so setting -50 leaves nowForceOriginal at -50 while
				// nowForce reads 0.
				m_nowForceOriginal = value;
				m_nowForce = value;
				if (value <= 0){
					m_nowForce = 0;
				}
			}
		}
		// オリジナル
		public int nowForceOriginal {
			// Can be negative, unlike nowForce.
			get { return m_nowForceOriginal; }
		}
		//-------------------------------------------------------
		//-------------------------------------------------------
		public int deadTime {
			get	{ return m_DeadBattleTime;	}
			set { m_DeadBattleTime = value;	}
		}
		//-------------------------------------------------------
		// 最大兵力.
		public int maxForce	{ 
			get { return m_maxForce; } 
			set { m_maxForce = value; }
		}

		//-------------------------------------------------------
		// 駒.動いているか.
		public bool        isMoved  { 
			get { return m_isMoved; }
			set { m_isMoved = value; }
		}

		//-------------------------------------------------------
		// 駒.配置されているかor出陣待機状態か.
		public bool        isStandby  { get { return m_isStandby; } set { m_isStandby = value; } }
		//-------------------------------------------------------
		public bool        isDead  {
			get { return m_isDead; }
			set {
				// Only a change of state touches the death time, so setting true twice keeps the
				// first time, and setting false resets it to int.MaxValue.
				if(m_isDead != value) {
					m_isDead = value;
					if(m_isDead == true) {
						// Millisecond battle time of the last view update.
						m_DeadBattleTime		= BattleMain.timeLastViewUpdate_MillSeconds;
					}
					else {
						m_DeadBattleTime		= int.MaxValue;
					}
				}
			}
		}
		//-------------------------------------------------------
		public bool        isAttack { get { return m_isAttack; } set { m_isAttack = value; } }
		//-------------------------------------------------------
		// 駒.隠密状態か.
		public bool        isInvisible { 
			// Stored on the condition rather than in this class; JobInitActor sets it for
			// NINJA_ASSASSIN.
			get { return m_actorCondition.isInvisible; }
			set { m_actorCondition.isInvisible = value; }
		}

		//-------------------------------------------------------
		public int			 		recoverCost  				{ get { return m_recoverCost;				} }
		public float		 		searchPower  				{ get { return m_searchPower;				} }
		public float		 		invisiblePower  			{ get { return m_invisiblePower;			} }
		//-------------------------------------------------------
		public int			 		skillGage  					{ get { return m_skillGauge;				} }
		/// <summary>
		/// With the default max of 100, a gauge of 100 or more makes a skill available.
		/// </summary>
		public bool			 		availableSkill  			{ get { return m_skillGauge >= m_skillGaugeMax; } }
		public ActorCondition condition { 
			get { return m_actorCondition;				}
		}


		//-------------------------------------------------------
		public HeroInfo heroInfo { 
			get { return m_heroInfo;				}
			set { m_heroInfo = value;	}
		}

		//-------------------------------------------------------
		public EnemyInfo enemyInfo { 
			get { return m_eneyInfo;				}
			set { m_eneyInfo = value;				}
		}

		//-------------------------------------------------------
		public string enemyID { 
			get { return m_enemyID;					}
			set { m_enemyID = value;				}
		}

		//-------------------------------------------------------
		public BuildInfo buildInfo { 
			get { return m_buildInfo;				}
			set { m_buildInfo = value;				}
		}

		//-------------------------------------------------------
		public BitUnitType getBuildUnitType( int type ) {
			// 0 is Castle, 1 Fort, 2 Door, anything else None, in the same order as the labels in
			// GetBuildGUID.
			switch(type) {
			case 0:		return BitUnitType.Castle;
			case 1:		return BitUnitType.Fort;
			case 2:		return BitUnitType.Door;
			}
			return BitUnitType.None;
		}

		//-------------------------------------------------------
		public BitSquadNumber getSquedNumber( int num ) {
			// Only squad numbers 1 to 5 map to a slot; 0, 6 or negative numbers give None.
			switch(num) {
			case 1: return BitSquadNumber.First;
			case 2: return BitSquadNumber.Second;
			case 3: return BitSquadNumber.Third;
			case 4: return BitSquadNumber.Fourth;
			case 5: return BitSquadNumber.Fifth;
			}
			return BitSquadNumber.None;

		}

	}

}
