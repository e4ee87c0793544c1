namespace Lambda
{
	/// <summary>
	/// 装備特殊効果マスター情報（m_equipment_special_effect の1行）
	/// </summary>
	public class MasterEquipmentSpecialEffectInfo
	{
		/// <summary>特殊効果ID</summary>
		private string m_special_effect_id = string.Empty;
		/// <summary>特殊効果名</summary>
		private string m_name = string.Empty;
		/// <summary>効果の種類</summary>
		private int m_effect_type;
		/// <summary>効果値</summary>
		private int m_effect_value;

		/// <summary>コンストラクタ</summary>
		public MasterEquipmentSpecialEffectInfo ()
		{
		}

		/// <summary>
		/// 特殊効果ID
		/// </summary>
		public string special_effect_id
		{
			get	{ return m_special_effect_id; }
			set	{ m_special_effect_id = value; }
		}

		/// <summary>
		/// 特殊効果名
		/// </summary>
		public string name
		{
			get	{ return m_name; }
			set	{ m_name = value; }
		}

		/// <summary>
		/// 効果の種類
		/// </summary>
		public int effect_type
		{
			get	{ return m_effect_type; }
			set	{ m_effect_type = value; }
		}

		/// <summary>
		/// 効果値
		/// </summary>
		public int effect_value
		{
			get	{ return m_effect_value; }
			set	{ m_effect_value = value; }
		}
	}
}
