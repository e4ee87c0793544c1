/*
 * Holds one skill detail row as Unity-serializable private fields: an ex-skill id string, a
 * SkillManager target, a unit id, a SkillKind stored as enchantID, a calculation type and three
 * float values, each exposed by a direct property with no checks.
 */
using Lambda;
using UnityEngine;

namespace Lambda
{
	/**
	 * @brief スキル詳細DB
	 */
	[System.Serializable]
	public class MasterSkillDetailInfo
	{
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		[SerializeField]string _exSkillID = string.Empty;

		[SerializeField]SkillManager.SkillTarget _targetID;

		[SerializeField]long _unitID;

		[SerializeField]SkillKind _enchantID;

		/// <summary>
		/// Defaults to CalcuType.Fixed; the three values below default to 0 and are not interpreted
		/// in this class.
		/// </summary>
		[SerializeField]CalcuType _calcType = CalcuType.Fixed;

		[SerializeField]float _value1;
        [SerializeField]float _value2;
        [SerializeField]float _value3;

		/* ーーーーーーーーーーーーーーーーーーーーーー */

		public string exSkillID
		{
			get
			{
				return _exSkillID;
			}
			set
			{
				_exSkillID = value;
			}
		}
		
		/// <summary>
		/// The property named skillTarget reads and writes the field _targetID.
		/// </summary>
		public SkillManager.SkillTarget skillTarget
		{
			get
			{
				return _targetID;
			}
			set
			{
				_targetID = value;
			}
		}
		
		public long unitID
		{
			get
			{
				return _unitID;
			}
			set
			{
				_unitID = value;
			}
		}
		
		public SkillKind enchantID
		{
			get
			{
				return _enchantID;
			}
			set
			{
				_enchantID = value;
			}
		}
		
		public CalcuType calcType
		{
			get
			{
				return _calcType;
			}
			set
			{
				_calcType = value;
			}
		}
		
		public float value1
		{
			get
			{
				return _value1;
			}
			set
			{
				_value1 = value;
			}
		}
        public float value2
		{
			get
			{
				return _value2;
			}
			set
			{
				_value2 = value;
			}
		}
        public float value3
        {
            get
            {
                return _value3;
            }
            set
            {
                _value3 = value;
            }
        }
		
	}
}
