/*
 * Holds one hero's identity, progression and equipment, and derives its combat stats and level
 * data from master tables and user data reached through GameManager. The string constructor and
 * createHeroInfo fill an instance from a master character record through updateHeroInfoByMaster;
 * the parameterless constructor leaves identity fields for the caller to set. Stat getters take
 * one of two paths chosen by isFixedDatas: stored values in the CharactorStatus, or a fresh master
 * calculation from character ID, level and the gear found by GetNowEquipItems. The exp-table
 * methods walk listHeroExpTable, summing req_next_exp rows to turn an experience amount into a
 * level or a remaining requirement.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lambda
{
	[System.Serializable]
	public class HeroInfo
	{
		/// <summary>
		/// Copied by deepCopy but never set from master data, so an instance built by either
		/// constructor or createHeroInfo keeps 0 until assigned.
		/// </summary>
		long m_guid;
		string m_characterID;
		string m_parsonalID;
		/// <summary>
		/// Set to the same value as m_characterID by updateHeroInfoByMaster.
		/// </summary>
		string m_objectID;
		string m_fullName;
		string m_realName;
		string m_shortName;
		string m_kanaName;
		HEROSEXTYPE m_sex;
		string m_description;
		JOBTYPE m_jobType;
		int m_rarity;
		int m_activateCost;
		/// <summary>
		/// Holds the fixed force, attack and defence plus the skill IDs; updateHeroInfoByMaster
		/// replaces the whole object, so references to the old status stop reflecting this hero.
		/// </summary>
		CharactorStatus m_status;
		int m_level;
		int m_nowExp;
		/// <summary>
		/// isAwaken becomes true once this reaches 5.
		/// </summary>
		int m_evolveCount;
		/// <summary>
		/// Item guids of the equipped gear; updateHeroInfoByMaster writes 0 for each, and
		/// GetNowEquipItems matches them against the user's weapon, protector and accessory lists.
		/// </summary>
		long m_equipWeaponID;
		long m_equipArmorID;
		long m_equipAccessoryID;
		int m_soulCount;
		bool m_isRealization;
		bool m_isProtect;
		bool m_isDispAwaken;					// 限界突破演出を済ませているかどうか
		string m_pickup_flaver;					// ピックアップキャラフレーバー（コレクション101~ あとがき/はじめに/ようこそ...）


		/// <summary>
		/// Defaults only: level 1, no job, a fresh status and variable (non-fixed) stats; identity
		/// fields stay null until set or until updateHeroInfoByMaster runs.
		/// </summary>
		public HeroInfo()
		{
			m_status = new CharactorStatus();
			m_level	= 1;
			m_jobType = JOBTYPE.NONE;
			_isFixedDatas = false;
		}

		/// <summary>
		/// Fills from the master record for the ID; this path does not chain to the parameterless
		/// constructor, so level and jobType come only from updateHeroInfoByMaster, and a null
		/// record makes its first field read throw NullReferenceException.
		/// </summary>
		public HeroInfo(string HeroID)
		{
			MasterCharacterInfo master = GameManager.getInstance.master.getCharacterInfo(HeroID);
			updateHeroInfoByMaster( master );
		}

		/// <summary>
		/// The parameterless constructor's defaults are overwritten right away by the master data,
		/// including level, which is reset to 1 again.
		/// </summary>
		static public HeroInfo createHeroInfo( MasterCharacterInfo m )
		{
			HeroInfo info = new HeroInfo();
			return info.updateHeroInfoByMaster( m );
		}

		/// <summary>
		/// Overwrites this instance from a master record and resets all progression: level 1, zero
		/// exp, zero evolve and soul counts, no equipment, no skills, flags cleared. A fresh
		/// CharactorStatus is created first so the skill-slot writes below land in it; they assume
		/// its combat skill array has at least three slots. Returns this so callers can chain, as
		/// createHeroInfo does.
		/// </summary>
		public HeroInfo updateHeroInfoByMaster( MasterCharacterInfo m )
		{
		 	 m_status = new CharactorStatus();
			
			 characterID 			= m.characterID;
			 parsonalID 			= m.persona;
			 objectID 				= m.characterID;
			 fullName 				= m.name1;
			 realName 				= m.name2;
			 shortName 				= m.name3;
			 kanaName 				= m.ruby;
			 sex 					= m.sex;
			 description 			= m.desc;
			 activateCost           = m.activateCost;
			 jobType 				= m.type;
			 rarity 				= m.rarity;
			
			 // These base stats are what force, attack and defence return once isFixedDatas is
			 // true.
			 m_status.m_force 		= m.baseForce;
			 m_status.m_attackPower = m.baseATK;
			 m_status.m_defencePower= m.baseDEF;
			 activeSkillID 			= String.Empty;
			 combatSkillIDs[0] 		= String.Empty;
			 combatSkillIDs[1] 		= String.Empty;
			 combatSkillIDs[2] 		= String.Empty;
			 equipWeaponID 			= 0;
			 equipArmorID 			= 0;
			 equipAccessoryID 		= 0;
			 level 					= 1;
			 nowExp 				= 0;
			 evolveCount 			= 0;
			 soulCount 				= 0;
			 m_isRealization 		= false;
			 m_isProtect 			= false;
			 m_isDispAwaken			= false;
			 m_pickup_flaver		= m.pickup_flaver;	// フレーバー（コレクション101~ あとがき/はじめに/ようこそ...）


			 return this;
		}
		
		/// <summary>
		/// Rebuilds from master data by id, then copies guid, evolve count, level, exp, the protect
		/// and awaken flags and the equipment IDs; every other field keeps the master-derived or
		/// reset value. The copy gets its own CharactorStatus, so changing its stats does not touch
		/// this instance.
		/// </summary>
		public HeroInfo deepCopy()
		{
			HeroInfo instance = new HeroInfo( this.id );
			instance.guid = this.guid;
			instance.evolveCount = evolveCount;
			instance.level = this.level;
			instance.nowExp = this.nowExp;
			instance.isProtect = this.isProtect;
			instance.isDispAwaken = this.isDispAwaken;
			instance.equipWeaponID = this.equipWeaponID;
			instance.equipArmorID = this.equipArmorID;
			instance.equipAccessoryID = this.equipAccessoryID;

			return instance;
		}

		public long		guid{ get{ return m_guid; } set{ m_guid = value; } }
		/// <summary>
		/// id and characterID are two names for the same field; name and shortName likewise share
		/// m_shortName.
		/// </summary>
		public string	id{ get{ return m_characterID; } set{ m_characterID = value; } }
		public string	characterID{ get{ return m_characterID; } set{ m_characterID = value; } }
		public string	parsonalID{ get{ return m_parsonalID; } set{ m_parsonalID = value; } }
		public string	objectID{ get{ return m_objectID; } set{ m_objectID = value; } }
		public string	name{ get{ return m_shortName; } set{ m_shortName = value; } }
		public string	fullName{ get{ return m_fullName; } set{ m_fullName = value; } }
		public string	realName{ get{ return m_realName; } set{ m_realName = value; } }
		public string	shortName{ get{ return m_shortName; } set{ m_shortName = value; } }
		public string	kanaName{ get{ return m_kanaName; } set{ m_kanaName = value; } }
		public HEROSEXTYPE sex{ get{ return m_sex; } set{ m_sex = value; } }
		public string	description{ get{ return m_description; } set{ m_description = value; } }
		public JOBTYPE	jobType{ get{ return m_jobType; } set{ m_jobType = value; } }
		public int		activateCost{ get{ return m_activateCost; } set{ m_activateCost = value; } }
		public int		rarity{ get{ return m_rarity; } set{ m_rarity = value; } }
		public int		level{ get{ return m_level; } set{ m_level = value; } }
		public int		nowExp{ get{ return m_nowExp; } set{ m_nowExp = value; } }
		public int		evolveCount{ get{ return m_evolveCount; } set{ m_evolveCount = value; } }

		/// <summary>
		/// Read from the user's hero summary on each access; 0 when the user has no summary for
		/// this id.
		/// </summary>
		public int friendshipLevel
		{ 
			get {
				UserHeroSummaryInfo info = GameManager.getInstance.user.UserHeroSummaryInfo( this.id );
				return info != null ? info.KizunaLevel : 0;
			} 
		}
		
		/// <summary>
		/// Same lookup as friendshipLevel; 0 when no summary exists.
		/// </summary>
		public int friendshipExp
		{ 
			get {
				UserHeroSummaryInfo info = GameManager.getInstance.user.UserHeroSummaryInfo( this.id );
				return info != null ? info.KizunaEXP : 0;
			} 
		}

		
		public long	equipWeaponID{ get{ return m_equipWeaponID; } set{ m_equipWeaponID = value; } }
		public long	equipArmorID{ get{ return m_equipArmorID; } set{ m_equipArmorID = value; } }
		public long	equipAccessoryID{ get{ return m_equipAccessoryID; } set{ m_equipAccessoryID = value; } }
		public int		soulCount{ get{ return m_soulCount; } set{ m_soulCount = value; } }
		public bool	isRealization{ get{ return m_isRealization; } set{ m_isRealization = value; } }

		/// <summary>
		/// Fixed mode returns the stored status value; otherwise the master computes it from
		/// character ID and level with a null item array, so gear is ignored. attack and defence
		/// follow the same rule.
		/// </summary>
		public int force
		{
			get{
				if ( _isFixedDatas ) {
					return m_status.m_force;
				}
				else {
					return this.force_notCalcuEquip;
				}
			}
		}

		public int attack
		{
			get{
				if ( _isFixedDatas ) {
					return m_status.m_attackPower;
				}
				else {
					return this.attack_notCalcuEquip;
				}
			}
		}

		public int defence
		{
			get{
				if ( _isFixedDatas ) {
					return m_status.m_defencePower;
				}
				else {
					return this.defence_notCalcuEquip;
				}
			}
		}


		/// <summary>
		/// Skill IDs live inside m_status, so replacing the status also replaces them.
		/// </summary>
		public string	activeSkillID			
		{ 
			get{ 
				return m_status.m_activeSkillID; 
			}
			set{ 
				m_status.m_activeSkillID = value; 
			}
		}
		public string[] combatSkillIDs
		{
			get{ 
				return m_status.m_combatSkillIDs; 
			} 
			set{ 
				m_status.m_combatSkillIDs = value; 
			}
		}
		public bool isProtect{ get{ return m_isProtect; } set{ m_isProtect = value; } }
		public bool isDispAwaken{ get{ return m_isDispAwaken; } set{ m_isDispAwaken = value; } }


		/// <summary>
		/// 0 when the character is missing from master data; the exp methods then match only rows
		/// whose table ID is 0.
		/// </summary>
		public int expTableId
		{
			get{
				if ( GameManager.getInstance.master.dicCharacterInfo.ContainsKey( this.id ) ) {
					return GameManager.getInstance.master.dicCharacterInfo[ this.id ].exp_table_id; 
				}
				else {
					return 0;
				}
			}
		}

		// 限界突破しているか？
		public bool isAwaken
		{
			// An evolve count of 5 or more counts as awakened, e.g. 4 gives false and 5 gives
			// true.
			get { return this.evolveCount >= 5; }
		}

		/// <summary>
		/// Reads master base stats directly; unlike expTableId there is no ContainsKey check, so an
		/// id absent from dicCharacterInfo is left to the dictionary indexer.
		/// </summary>
		public int base_force
		{
			get{
				return GameManager.getInstance.master.dicCharacterInfo[ this.id ].baseForce;
			}
		}
		public int base_atk
		{
			get{
				return GameManager.getInstance.master.dicCharacterInfo[ this.id ].baseATK;
			}
		}
		public int base_def
		{
			get{
				return GameManager.getInstance.master.dicCharacterInfo[ this.id ].baseDEF;
			}
		}

		// ステータスが固定値かどうか
		// バトルのステータスなのか、UI用の表示可変ステータスなのか(PVP 以外は固定値なはず)
		bool _isFixedDatas = false;
		/// <summary>
		/// When true, the stat getters return stored m_status values (job-rate-scaled for attack)
		/// instead of asking the master to compute them; it starts false.
		/// </summary>
		public bool isFixedDatas
		{
			get { return _isFixedDatas; }
			set { _isFixedDatas = value; }
		}


		// 戦闘での使用ステータスを取得
		public int GetBattleParam_Force(bool isPVP)					{ return isPVP ? force_calcuAll_PVP					: force_calcuAll; }
		/// <summary>
		/// Each picks the PVP or non-PVP calculated property; in fixed mode both branches give the
		/// same value.
		/// </summary>
		public int GetBattleParam_TargetForActor(bool isPVP)		{ return isPVP ? attack_calcuAll_targetForActor_PVP	: attack_calcuAll_targetForActor; }
		public int GetBattleParam_TargetForBuild(bool isPVP)		{ return isPVP ? attack_calcuAll_targetForBuild_PVP	: attack_calcuAll_targetForBuild; }
		public int GetBattleParam_Defense(bool isPVP)				{ return isPVP ? defence_calcuAll_PVP				: defence_calcuAll; }


		/// <summary>
		/// Battle force including the gear from GetNowEquipItems; in fixed mode it is the stored
		/// force.
		/// </summary>
		public int force_calcuAll{
			get{
				if ( _isFixedDatas ) {
					return this.force;
				}

				return GameManager.getInstance.master.GetCharacterStatus_Force(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isPVP:false
				);
			}
		}

		/// <summary>
		/// In fixed mode the stored attack is scaled by the job's atkRate and truncated by the int
		/// cast, e.g. 105 × 1.5 = 157.5 gives 157; jobType must then be a key of dicJobInfo.
		/// Otherwise the master computes it with gear, with the actor target flag set.
		/// </summary>
		public int attack_calcuAll_targetForActor{
			get{
				if ( _isFixedDatas ) {
					return (int)( this.attack * GameManager.getInstance.master.dicJobInfo[ this.jobType ].atkRate );
				}

				return GameManager.getInstance.master.GetCharacterStatus_Attack(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isTargetActor:true,
						isTargetBuild:false,
						isPVP:false
				);
			}
		}

		/// <summary>
		/// Same as the actor version, but fixed mode uses structAtkRate and the master call passes
		/// isTargetBuild true along with isTargetActor true.
		/// </summary>
		public int attack_calcuAll_targetForBuild{
			get{
				if ( _isFixedDatas ) {
					return (int)( this.attack * GameManager.getInstance.master.dicJobInfo[ this.jobType ].structAtkRate );
				}

				return GameManager.getInstance.master.GetCharacterStatus_Attack(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isTargetActor:true,
						isTargetBuild:true,
						isPVP:false
				);
			}
		}

		public int defence_calcuAll{
			get{
				if ( _isFixedDatas ) {
					return this.defence;
				}

				return GameManager.getInstance.master.GetCharacterStatus_Defence(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isPVP:false
				);
			}
		}


		/// <summary>
		/// The _PVP variants match their counterparts above except that the master calculation gets
		/// isPVP true; fixed-mode results are identical.
		/// </summary>
		public int force_calcuAll_PVP{
			get{
				if ( _isFixedDatas ) {
					return this.force;
				}

				return GameManager.getInstance.master.GetCharacterStatus_Force(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isPVP:true
				);
			}
		}

		public int attack_calcuAll_targetForActor_PVP{
			get{
				if ( _isFixedDatas ) {
					return (int)( this.attack * GameManager.getInstance.master.dicJobInfo[ this.jobType ].atkRate );
				}

				return GameManager.getInstance.master.GetCharacterStatus_Attack(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isTargetActor:true,
						isTargetBuild:false,
						isPVP:true
				);
			}
		}

		public int attack_calcuAll_targetForBuild_PVP{
			get{
				if ( _isFixedDatas ) {
					return (int)( this.attack * GameManager.getInstance.master.dicJobInfo[ this.jobType ].structAtkRate );
				}

				return GameManager.getInstance.master.GetCharacterStatus_Attack(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isTargetActor:true,
						isTargetBuild:true,
						isPVP:true
				);
			}
		}

		public int defence_calcuAll_PVP{
			get{
				if ( _isFixedDatas ) {
					return this.defence;
				}

				return GameManager.getInstance.master.GetCharacterStatus_Defence(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isPVP:true
				);
			}
		}


		/// <summary>
		/// Master-computed stats with current gear regardless of isFixedDatas; attack here passes
		/// both target flags false.
		/// </summary>
		public int force_calcuEquip{
			get{
				return GameManager.getInstance.master.GetCharacterStatus_Force(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isPVP:false
				);
			}
		}

		public int attack_calcuEquip{
			get{
				return GameManager.getInstance.master.GetCharacterStatus_Attack(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isTargetActor:false,
						isTargetBuild:false,
						isPVP:false
				);
			}
		}

		public int defence_calcuEquip{
			get{
				return GameManager.getInstance.master.GetCharacterStatus_Defence(
						this.m_characterID,
						this.m_level,
						this.GetNowEquipItems(),
						isPVP:false
				);
			}
		}

		/// <summary>
		/// Gear-free master stats from a null item array; these back force, attack and defence when
		/// not in fixed mode.
		/// </summary>
		public int force_notCalcuEquip{
			get{
				return GameManager.getInstance.master.GetCharacterStatus_Force(
						this.m_characterID,
						this.m_level,
						null,
						isPVP:false
				);
			}
		}

		public int attack_notCalcuEquip{
			get{
				return GameManager.getInstance.master.GetCharacterStatus_Attack(
						this.m_characterID,
						this.m_level,
						null,
						isTargetActor:false,
						isTargetBuild:false,
						isPVP:false
				);
			}
		}

		public int defence_notCalcuEquip{
			get{
				return GameManager.getInstance.master.GetCharacterStatus_Defence(
						this.m_characterID,
						this.m_level,
						null,
						isPVP:false
				);
			}
		}


		/// <summary>
		/// Stats at any level with caller-supplied gear; the overload below uses the currently
		/// equipped items instead.
		/// </summary>
		public CharactorStatus getCharactorStatusFromLevel( int nLevel, EquipItemInfo[] equip_item_info )
		{
			return GameManager.getInstance.master.getCharactorStatusFromLevel( this.id, nLevel, equip_item_info );
		}

		public CharactorStatus getCharactorStatusFromLevel( int nLevel )
		{
			// 装備判定も行う
			EquipItemInfo[] equip_item_info = GetNowEquipItems();

			return GameManager.getInstance.master.getCharactorStatusFromLevel( this.id, nLevel, equip_item_info );
		}


		/// <summary>
		/// Resolves the three equipment IDs to item records in slot order weapon, armor, accessory,
		/// searching the user's lists on each call. List.Find gives the element type's default when
		/// no guid matches, which covers an empty slot of 0 unless some item has guid 0.
		/// </summary>
		public EquipItemInfo[] GetNowEquipItems()
		{
			EquipItemInfo[] equip_item_info = new EquipItemInfo[3];

			equip_item_info[0] = GameManager.getInstance.user.userItemInfo.equipWeaponList.Find( o => o.guid == this.equipWeaponID );
			equip_item_info[1] = GameManager.getInstance.user.userItemInfo.equipProtectorList.Find( o => o.guid == this.equipArmorID );
			equip_item_info[2] = GameManager.getInstance.user.userItemInfo.equipAccessoryList.Find( o => o.guid == this.equipAccessoryID );
			
			return equip_item_info;
		}

		/// <summary>
		/// Friendship exp table ID; 0 when the character is missing from master data.
		/// </summary>
		public int kizuna_exp_table_id
		{
			get{
				if ( GameManager.getInstance.master.dicCharacterInfo.ContainsKey( this.id ) ) {
					return GameManager.getInstance.master.dicCharacterInfo[ this.id ].kizuna_exp_table_id; 
				}
				else {
					return 0;
				}
			}
		}

        public string pickup_flaver { get => m_pickup_flaver; set => m_pickup_flaver = value; }


        /// <summary>
        /// Same walk as getLevelInfoFromExp but over the kizuna exp table starting at
        /// friendshipLevel, with nExp counted from the start of that level. friendshipLevel is
        /// re-read from user data for every row the Where filter tests, because the query runs
        /// lazily inside the foreach. With no summary the level is 0, so nLevel starts at -1.
        /// </summary>
        public LevelCalcInfo getFriendshipLevelInfoFromExp( int nExp )
		{
			List<MasterHeroExpTable> list = GameManager.getInstance.master.listHeroExpTable;

			var limit_list = list.Where( x => x.exp_table_id == this.kizuna_exp_table_id && this.friendshipLevel <= x.current_level ).OrderBy( x => x.current_level );

			int nLevel      = this.friendshipLevel - 1;
			int nNeedTotalExp = 0;
			int nBeforeExp = 0;

			foreach ( MasterHeroExpTable data in limit_list )
							{
								nNeedTotalExp += data.req_next_exp;
								nLevel++;

								if ( nExp < nNeedTotalExp )
								{
									LevelCalcInfo info = new LevelCalcInfo(); 
									info.level                 = nLevel;
									info.next_level_exp_need   = nNeedTotalExp - nExp;
									info.next_level_exp        = nNeedTotalExp;
									info.in_level_exp          = nExp - nBeforeExp;
									info.in_level_exp_max      = data.req_next_exp;
									info.need_exp_for_level    = nBeforeExp;
									
									return info;
								}
								
								nBeforeExp = nNeedTotalExp;
							}
		
							{
								// MAX
								LevelCalcInfo info = new LevelCalcInfo(); 
								info.level                 = nLevel;
								info.next_level_exp_need   = 0;
								info.next_level_exp        = 0;
								info.in_level_exp          = 0;
								info.in_level_exp_max      = 0;
								info.need_exp_for_level    = nBeforeExp;
								
								return info;
							}
						}

		// ★Levelが必要経験値の段階にいる場合は対応していない。
		// 楽に計算するため。
		public int getLevelFromExp( int nExp )
		{
			// Walks the whole list in stored order, with no sort, skipping rows below the current
			// level and rows of other tables; nExp counts from the start of the current level.
			// Returns current_level of the row whose running total first exceeds nExp, e.g. level
			// 3 with rows 10 (level 3) and 20 (level 4) and nExp 15 gives 4. Past every row it
			// returns the number of rows summed, and -1 when no summed row added positive exp.
			List<MasterHeroExpTable> list = GameManager.getInstance.master.listHeroExpTable;

			int nNeedTotalExp = 0 ;
			int nLevel = 0;

			foreach ( MasterHeroExpTable data in list )
			{
				if ( data.current_level < this.m_level ) {
					continue;
				}

				if ( data.exp_table_id == this.expTableId )
				{
					nLevel++ ;
					nNeedTotalExp += data.req_next_exp;
					
					if ( nExp < nNeedTotalExp ) {
						return data.current_level ;
					}
				}
			}
			if ( nNeedTotalExp > 0 ) {
				return nLevel ;
			}
			return -1;
		}

		/// <summary>
		/// Unlike getLevelFromExp there is no level filter, so nExp is total exp from the table's
		/// first row. Returns req_next_exp of the row where the running total first exceeds nExp,
		/// e.g. rows 10 and 20 with nExp 15 give 20; 0 once nExp is past all rows; -1 if nothing
		/// positive was summed.
		/// </summary>
		public int getNeedExpForNextLevel( int nExp )
		{
			List<MasterHeroExpTable> list = GameManager.getInstance.master.listHeroExpTable;

			int nNeedTotalExp = 0 ;

			foreach ( MasterHeroExpTable data in list )
			{
				if ( data.exp_table_id == this.expTableId )
				{
					nNeedTotalExp += data.req_next_exp;
					
					if ( nExp < nNeedTotalExp ) {
						return data.req_next_exp;
					}
				}
			}
			if ( nNeedTotalExp > 0 ) {
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Same walk as getNeedExpForNextLevel but returns the amount still missing: rows 10 and 20
		/// with nExp 15 give 30 − 15 = 15.
		/// </summary>
		public int getNeedExpForNextLevelFromExp( int nExp )
		{
			List<MasterHeroExpTable> list = GameManager.getInstance.master.listHeroExpTable;

			int nNeedTotalExp = 0 ;
			int nLevel = 0;

			foreach ( MasterHeroExpTable data in list )
			{
				if ( data.exp_table_id == this.expTableId )
				{
					nLevel++ ;
					nNeedTotalExp += data.req_next_exp;
					
					if ( nExp < nNeedTotalExp ) {
						return nNeedTotalExp - nExp;
					}
				}
			}
			if ( nNeedTotalExp > 0 ) {
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Keeps this hero's exp table rows from the current level up, sorted by level, and
		/// accumulates req_next_exp; nExp is exp gained since reaching the current level. Example
		/// at level 5 with rows 20 (level 5) and 30 (level 6) and nExp 25: the total after the
		/// first row is 20, not above 25; after the second it is 50, so level 6, need 25, next 50,
		/// 5 of 30 within the level, level start 20.
		/// </summary>
		public LevelCalcInfo getLevelInfoFromExp( int nExp )
		{
			List<MasterHeroExpTable> list = GameManager.getInstance.master.listHeroExpTable;
			
			var limit_list = list.Where( x => x.exp_table_id == this.expTableId && this.m_level <= x.current_level ).OrderBy( x => x.current_level );

			// Starts one below, so the first row counted makes it the current level.
			int nLevel = this.m_level - 1;
			int nNeedTotalExp = 0 ;
			int nBeforeExp = 0;
			
			foreach ( MasterHeroExpTable data in limit_list )
			{
				nNeedTotalExp += data.req_next_exp;
				nLevel++;
				
				if ( nExp < nNeedTotalExp )
				{
					LevelCalcInfo info = new LevelCalcInfo(); 
					info.level                 = nLevel;
					info.next_level_exp_need   = nNeedTotalExp - nExp;
					info.next_level_exp        = nNeedTotalExp;
					info.in_level_exp          = nExp - nBeforeExp;
					info.in_level_exp_max      = data.req_next_exp;
					info.need_exp_for_level    = nBeforeExp;

					return info;
				}
				
				nBeforeExp = nNeedTotalExp;
			}

			{
				// MAX
				LevelCalcInfo info = new LevelCalcInfo(); 
				// Past all rows: the last level reached, with all progress fields 0.
				info.level                 = nLevel;
				info.next_level_exp_need   = 0;
				info.next_level_exp        = 0;
				info.in_level_exp          = 0;
				info.in_level_exp_max      = 0;
				info.need_exp_for_level    = nBeforeExp;

				return info;
			}
		}
		
		//	デバッグ表示
		public string debugInfo()
		{
			// Builds "-> id : name, " followed by the status text and the exp value.
			string  info = "-> ";
			
			info =info +  this.id + " : ";
			info =info +  this.name + ", ";
			info += this.m_status.debugInfo();
			info =info +  this.m_nowExp + ", ";
			
			
			return info;
		}
	}

	/// <summary>
	/// Result of the level-from-exp walks; at max level every progress field is 0 and only level
	/// and need_exp_for_level carry values.
	/// </summary>
	public class LevelCalcInfo
	{
		// レベル
		public int level;
		
		// 次のレベルまでに必要な累計経験値の次分
		// 現在が6 で 7 に上がるために必要な経験値である
		public int next_level_exp_need;
		
		// 次のレベルになるために必要な累計経験値（現在のデータを含む）
		public int next_level_exp;
		
		// レベル5 で Exp 110 なら 10
		public int in_level_exp;
		
		// 次のレベルまでのExp
		// レベル5 で Exp 110 なら 20
		public int in_level_exp_max;
		
		// 現在のレベルになるために必要な累計Exp
		public int need_exp_for_level;
	}
}
