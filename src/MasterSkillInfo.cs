/*
 * Stores one skill's settings as Unity-serialized private fields, each exposed through a matching
 * get/set property with no checks. Initializers give a new instance cost 1, activation time 1.0,
 * enchant time 10.0 and cool time 11.0. The first three strings start empty, while the remaining
 * numbers start at zero.
 */
namespace Lambda
{
	[System.Serializable]
	public class MasterSkillInfo
	{
		public MasterSkillInfo()
		{
			
		}
		
		[UnityEngine.SerializeField]
		private string _skillId = string.Empty;						//! スキル識別子
		[UnityEngine.SerializeField]
		private string _skillName = string.Empty;						//! スキル名
		[UnityEngine.SerializeField]
		private string _skillDesc = string.Empty;						//! スキル説明文
		[UnityEngine.SerializeField]
		private int _skillCost = 1;									//! スキル消費コスト
		/// <summary>
		/// With no initializer, a newly constructed instance holds null here. The property hands
		/// out this same array, so editing its elements changes this skill.
		/// </summary>
		[UnityEngine.SerializeField]
		private string[] _exSkillIds;
		[UnityEngine.SerializeField]
		private float _activateTime = 1.0f;							//! 発動までの時間
		[UnityEngine.SerializeField]
		private float _stayTime;								//! スキル効果継続時間
		[UnityEngine.SerializeField]
		private float _enchantTime = 10.0f;							//! 付与時間
		/// <summary>
		/// Unity serializes by field name, so renaming this field, which backs coolTime, would drop
		/// values already saved under it.
		/// </summary>
		[UnityEngine.SerializeField]
		private float _coolTyme = 11.0f;								//! 再発動可能時間
		[UnityEngine.SerializeField]
		private RANGETYPE _rangeType;								//! 影響範囲のタイプ
		[UnityEngine.SerializeField]
		private float _rangeValue1;									//! 影響範囲値１
		[UnityEngine.SerializeField]
		private float _rangeValue2;									//! 影響範囲値２
		/// <summary>
		/// Unlike the other strings, this one starts null, not empty.
		/// </summary>
		[UnityEngine.SerializeField]
		private string _effectType;									//! 効果タイプ

		public string skillID 
		{
			get { return _skillId; }
			set	{ _skillId = value; }
		}
		public string skillName 
		{
			get { return _skillName; }
			set	{ _skillName = value; }
		}
		public string skillDesc 
		{
			get { return _skillDesc; }
			set	{ _skillDesc = value; }
		}
		public int skillCost 
		{
			get { return _skillCost; }
			set	{ _skillCost = value; }
		}
		public string[] exSkillIDs 
		{
			get { return _exSkillIds; }
			set	{ _exSkillIds = value; }
		}
		public float activateTime 
		{
			get { return _activateTime; }
			set	{ _activateTime = value; }
		}
		public float stayTime 
		{
			get { return _stayTime; }
			set	{ _stayTime = value; }
		}
		public float enchantTime 
		{
			get { return _enchantTime; }
			set	{ _enchantTime = value; }
		}
		public float coolTime
		{
			get { return _coolTyme; }
			set { _coolTyme = value; }
		}
		public RANGETYPE rangeType 
		{
			get { return _rangeType; }
			set	{ _rangeType = value; }
		}
		public float rangeValue1 
		{
			get { return _rangeValue1; }
			set	{ _rangeValue1 = value; }
		}
		public float rangeValue2 
		{
			get { return _rangeValue2; }
			set	{ _rangeValue2 = value; }
		}

		public string effectType
		{
			get { return _effectType; }
			set { _effectType = value; }
		}

	}
}
