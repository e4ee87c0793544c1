/*
 * Rolls for at most one combat skill from an array: checkCombatSkillInfo tries each entry in order
 * and stores the index of the first hit, or -1, in useSkillIndex.
 */
using System;
using UnityEngine;



namespace Lambda {
	public class BattleCombatSkillInfo
	{
		#region Fields

		[SerializeField]
		private CombatSkillInfo[] _info;

		[SerializeField]
		private int _useSkillIndex;

		#endregion // Fields


		#region Methods

		public BattleCombatSkillInfo( params CombatSkillInfo[] data )
		{
			_info = data;
		}

		public bool checkCombatSkillInfo() {
			for(int i = 0; i < _info.Length; i++) {
				// Range(1, 101) on ints excludes 101, so tProb is 1 to 100; a skillProb of 30 hits
				// 30 percent of the time, 0 never, 100 always.
				int tProb = UnityEngine.Random.Range( 1, 101 );
				if(tProb <= _info[i].skillProb ) {					
					_useSkillIndex = i;
					return true;
				}
			}
			_useSkillIndex = -1;
			return false;
		}

		//-------------------------------------------------------
		public float applyCombatSkill( float value ) {

			return value;
		}

		private float getValue( float value, CombatSkillInfo cinfo ) {
			value *= cinfo.value;
			return value;
		}

		public int useSkillIndex { 
			get { return _useSkillIndex; }
			set { _useSkillIndex = value; }
		}

		#endregion // method
	}
}
