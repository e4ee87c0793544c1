namespace Lambda
{
	/// <summary>
	/// 装備マスター情報（m_equipment の1行）
	/// The min/max pairs are the range the server rolls an owned item's values in; an owned item
	/// (EquipItemInfo) carries the rolled values.
	/// </summary>
	public class MasterEquipmentInfo
	{
		/// <summary>装備ID</summary>
		private string m_EquipmentId = string.Empty;
		/// <summary>装備分類</summary>
		private EQUIPMENTCATEGORY m_EquipmentCategory;
		/// <summary>装備名</summary>
		private string m_Name = string.Empty;
		/// <summary>画像ID</summary>
		private int m_imageId;
		/// <summary>説明</summary>
		private string m_Desc = string.Empty;
		/// <summary>レアリティ</summary>
		private int m_Rarity;
		/// <summary>武力の下限</summary>
		private int m_ForceMin;
		/// <summary>武力の上限</summary>
		private int m_ForceMax;
		/// <summary>攻撃力の下限</summary>
		private int m_OffenseMin;
		/// <summary>攻撃力の上限</summary>
		private int m_OffenseMax;
		/// <summary>防御力の下限</summary>
		private int m_DefenseMin;
		/// <summary>防御力の上限</summary>
		private int m_DefenseMax;

		/// <summary>コンストラクタ</summary>
		public MasterEquipmentInfo ()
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
		/// 装備分類
		/// </summary>
		public EQUIPMENTCATEGORY EquipmentCategory
		{
			get	{ return m_EquipmentCategory; }
			set	{ m_EquipmentCategory = value; }
		}

		/// <summary>
		/// 装備名
		/// </summary>
		public string Name
		{
			get	{ return m_Name; }
			set	{ m_Name = value; }
		}

		/// <summary>
		/// 画像ID
		/// </summary>
		public int imageId
		{
			get	{ return m_imageId; }
			set	{ m_imageId = value; }
		}

		/// <summary>
		/// 説明
		/// </summary>
		public string Desc
		{
			get	{ return m_Desc; }
			set	{ m_Desc = value; }
		}

		/// <summary>
		/// レアリティ
		/// </summary>
		public int Rarity
		{
			get	{ return m_Rarity; }
			set	{ m_Rarity = value; }
		}

		/// <summary>
		/// 武力の下限
		/// </summary>
		public int ForceMin
		{
			get	{ return m_ForceMin; }
			set	{ m_ForceMin = value; }
		}

		/// <summary>
		/// 武力の上限
		/// </summary>
		public int ForceMax
		{
			get	{ return m_ForceMax; }
			set	{ m_ForceMax = value; }
		}

		/// <summary>
		/// 攻撃力の下限
		/// </summary>
		public int OffenseMin
		{
			get	{ return m_OffenseMin; }
			set	{ m_OffenseMin = value; }
		}

		/// <summary>
		/// 攻撃力の上限
		/// </summary>
		public int OffenseMax
		{
			get	{ return m_OffenseMax; }
			set	{ m_OffenseMax = value; }
		}

		/// <summary>
		/// 防御力の下限
		/// </summary>
		public int DefenseMin
		{
			get	{ return m_DefenseMin; }
			set	{ m_DefenseMin = value; }
		}

		/// <summary>
		/// 防御力の上限
		/// </summary>
		public int DefenseMax
		{
			get	{ return m_DefenseMax; }
			set	{ m_DefenseMax = value; }
		}
	}
}
