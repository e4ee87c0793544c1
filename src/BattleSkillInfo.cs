/*
 * Wraps master skill records for battle use. createBattleSkillInfo looks up a skill by ID and
 * builds one BattleSkillDetaiInfo for each exSkillIDs entry found in the detail table. It returns
 * null when the skill is unknown or none of its details resolve. The resulting BattleSkillInfo
 * exposes master fields read-only plus a FAN range built from rangeValue1 and rangeValue2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda {
	[System.Serializable]
	public class BattleSkillDetaiInfo		{

		//-------------------------------------------------------
		//-------------------------------------------------------
		[SerializeField] private MasterSkillDetailInfo m_skillDetailInfo	= default(MasterSkillDetailInfo);
		[SerializeField] private string m_skillEffectID						= default(string);


		//-------------------------------------------------------
		public BattleSkillDetaiInfo(MasterSkillDetailInfo ownerInfo,string skillEffectMasterID ) {
			m_skillDetailInfo = ownerInfo;
			// The detail record's ID doubles as the effect ID.
			m_skillEffectID = skillEffectMasterID;
		}

		//-------------------------------------------------------
		public string skillEffectID { 
			get	{ return m_skillEffectID;					}
		}

		//-------------------------------------------------------
		public SkillManager.SkillTarget skillTarget { 
			get	{ return m_skillDetailInfo.skillTarget;		}
		}

		//-------------------------------------------------------
		public JOBTYPE targetJob {
			// The stored unitID is read as a JOBTYPE by cast.
			get { return (JOBTYPE)m_skillDetailInfo.unitID;	}
		}

		public SkillKind skillKind { 
			get	{ return m_skillDetailInfo.enchantID;		}
		}
		public float     value1 { 
			get	{ return m_skillDetailInfo.value1;			}
		}
		public float     value2 { 
			get	{ return m_skillDetailInfo.value2;			}
		}
		public float     value3 { 
			get	{ return m_skillDetailInfo.value3;			}
		}
		public CalcuType calcType { 
			get	{ return m_skillDetailInfo.calcType;		}
		}

	}


	//-------------------------------------------------------
	[System.Serializable]
	public class BattleSkillInfo		{

		//-------------------------------------------------------
		//-------------------------------------------------------
		[SerializeField] private MasterSkillInfo _skillInfo;
		[SerializeField] private List<BattleSkillDetaiInfo> _skillDatailList;

		[SerializeField] private BattleRangeInfo m_range			= null;

		public BattleSkillInfo( MasterSkillInfo sInfo, List<BattleSkillDetaiInfo> sList ) {
			_skillInfo = sInfo;
			_skillDatailList = sList;

			m_range = new BattleRangeInfo();
			// Both range values are truncated to int, so 4.9 becomes 4.
			m_range.SetInit( RANGETYPE.FAN, (int)sInfo.rangeValue1, (int)sInfo.rangeValue2, 0 );
		}

		public static BattleSkillInfo createBattleSkillInfo( string skillID ) {

			GameManager gameMng = GameManager.getInstance;

			if( gameMng.master.dicSkillInfo.ContainsKey( skillID) == false ) {
				return null;
			}
			MasterSkillInfo info = gameMng.master.dicSkillInfo[skillID];
			List<BattleSkillDetaiInfo> _skillDetailList = new List<BattleSkillDetaiInfo>();

			// スキル詳細情報を作ります
			for( int i = 0; i < info.exSkillIDs.Length; i++) {
				if( gameMng.master.dicSkillDetailInfo.ContainsKey( info.exSkillIDs[i] ) == false ) {
					// Missing detail IDs are skipped without error, so the list can be shorter
					// than exSkillIDs.
					continue;
				}
				MasterSkillDetailInfo detailInfo = gameMng.master.dicSkillDetailInfo[ info.exSkillIDs[i] ];
				BattleSkillDetaiInfo battleDetailInfo = new BattleSkillDetaiInfo( detailInfo, info.exSkillIDs[i] );
				_skillDetailList.Add( battleDetailInfo );
			}
			// A skill with no resolvable details is treated like an unknown one and yields null,
			// so callers must check for null.
			if(_skillDetailList.Count == 0) {
				return null;
			}

			BattleSkillInfo battleSkillInfo = new BattleSkillInfo( info, _skillDetailList );

			return battleSkillInfo;
		}

		//-------------------------------------------------------
		public string getSkillName() {
			return _skillInfo.skillName;
		}
		//-------------------------------------------------------
		public string getSkillDesc() {
			return _skillInfo.skillDesc;
		}


		//-------------------------------------------------------
		//-------------------------------------------------------
		public string skillID { get { return _skillInfo.skillID; } }
		public int skillCost { get { return _skillInfo.skillCost; } }
		public float activateTime { get { return _skillInfo.activateTime; } }
		public float stayTime { get { return _skillInfo.stayTime; } }
		public float enchantTime { get { return _skillInfo.enchantTime; } }
		/// <summary>
		/// Returns the stored list instance, so changes made through it affect this skill.
		/// </summary>
		public List<BattleSkillDetaiInfo> skillDetailList { get { return _skillDatailList; } }
		public BattleRangeInfo rangeInfo { get { return m_range; } }

		public string effectType { get { return _skillInfo.effectType; } }

		public float coolTime { get { return _skillInfo.coolTime; } }
	}
}
