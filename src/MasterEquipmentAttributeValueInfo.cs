namespace Lambda
{
	/// <summary>
	/// 装備属性値マスター情報（m_equipment_attribute_value の1行）
	/// </summary>
	public class MasterEquipmentAttributeValueInfo
	{
		/// <summary>装備ID</summary>
		private string m_EquipmentId = string.Empty;
		/// <summary>武力の上昇値</summary>
		private int m_ForceBoost;
		/// <summary>攻撃力の上昇値</summary>
		private int m_OffenseBoost;
		/// <summary>防御力の上昇値</summary>
		private int m_DefenseBoost;

		/// <summary>コンストラクタ</summary>
		public MasterEquipmentAttributeValueInfo ()
		{
		}

		/// <summary>
		/// 装備ID
		/// </summary>
		public string EquipmentId
		{
			get	{ return m_EquipmentId; }
			set	{ m_EquipmentId = value; }
		}

		/// <summary>
		/// 武力の上昇値
		/// </summary>
		public int ForceBoost
		{
			get	{ return m_ForceBoost; }
			set	{ m_ForceBoost = value; }
		}

		/// <summary>
		/// 攻撃力の上昇値
		/// </summary>
		public int OffenseBoost
		{
			get	{ return m_OffenseBoost; }
			set	{ m_OffenseBoost = value; }
		}

		/// <summary>
		/// 防御力の上昇値
		/// </summary>
		public int DefenseBoost
		{
			get	{ return m_DefenseBoost; }
			set	{ m_DefenseBoost = value; }
		}
	}
}
