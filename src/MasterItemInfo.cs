namespace Lambda
{
	/// <summary>
	/// アイテムマスター情報（m_item の1行）
	/// </summary>
	public class MasterItemInfo
	{
		/// <summary>アイテムID</summary>
		private string m_ItemId = string.Empty;
		/// <summary>アイテムカテゴリ</summary>
		private ITEMCATEGORY m_ItemCategory;
		/// <summary>アイテム名</summary>
		private string m_ItemName = string.Empty;
		/// <summary>表示用アイテム名</summary>
		private string m_ItemNamePrintable = string.Empty;
		/// <summary>説明</summary>
		private string m_ItemDescription = string.Empty;
		/// <summary>所持上限</summary>
		private int m_NumLimit;
		/// <summary>効果値の種類</summary>
		private ITEMVALUETYPE m_ValueType;
		/// <summary>効果値1</summary>
		private int m_Value1;
		/// <summary>効果値2</summary>
		private int m_Value2;
		/// <summary>画像ID</summary>
		private string m_ImageId = string.Empty;
		/// <summary>枠画像ID</summary>
		private string m_FrameId = string.Empty;
		/// <summary>期限表示フラグ</summary>
		private bool m_DispFlg;
		/// <summary>有効開始日時</summary>
		private System.DateTime m_StartTime;
		/// <summary>有効終了日時</summary>
		private System.DateTime m_EndTime;

		/// <summary>コンストラクタ</summary>
		public MasterItemInfo ()
		{
		}

		/// <summary>
		/// アイテムID
		/// </summary>
		public string ItemId
		{
			get	{ return m_ItemId; }
			set	{ m_ItemId = value; }
		}

		/// <summary>
		/// アイテムカテゴリ
		/// </summary>
		public ITEMCATEGORY ItemCategory
		{
			get	{ return m_ItemCategory; }
			set	{ m_ItemCategory = value; }
		}

		/// <summary>
		/// アイテム名
		/// </summary>
		public string ItemName
		{
			get	{ return m_ItemName; }
			set	{ m_ItemName = value; }
		}

		/// <summary>
		/// 表示用アイテム名
		/// </summary>
		public string ItemNamePrintable
		{
			get	{ return m_ItemNamePrintable; }
			set	{ m_ItemNamePrintable = value; }
		}

		/// <summary>
		/// 説明
		/// </summary>
		public string ItemDescription
		{
			get	{ return m_ItemDescription; }
			set	{ m_ItemDescription = value; }
		}

		/// <summary>
		/// 所持上限
		/// </summary>
		public int NumLimit
		{
			get	{ return m_NumLimit; }
			set	{ m_NumLimit = value; }
		}

		/// <summary>
		/// 効果値の種類
		/// </summary>
		public ITEMVALUETYPE ValueType
		{
			get	{ return m_ValueType; }
			set	{ m_ValueType = value; }
		}

		/// <summary>
		/// 効果値1
		/// </summary>
		public int Value1
		{
			get	{ return m_Value1; }
			set	{ m_Value1 = value; }
		}

		/// <summary>
		/// 効果値2
		/// </summary>
		public int Value2
		{
			get	{ return m_Value2; }
			set	{ m_Value2 = value; }
		}

		/// <summary>
		/// 画像ID
		/// </summary>
		public string ImageId
		{
			get	{ return m_ImageId; }
			set	{ m_ImageId = value; }
		}

		/// <summary>
		/// 枠画像ID
		/// </summary>
		public string FrameId
		{
			get	{ return m_FrameId; }
			set	{ m_FrameId = value; }
		}

		/// <summary>
		/// 期限表示フラグ
		/// </summary>
		public bool DispFlg
		{
			get	{ return m_DispFlg; }
			set	{ m_DispFlg = value; }
		}

		/// <summary>
		/// 有効開始日時
		/// </summary>
		public System.DateTime StartTime
		{
			get	{ return m_StartTime; }
			set	{ m_StartTime = value; }
		}

		/// <summary>
		/// 有効終了日時
		/// </summary>
		public System.DateTime EndTime
		{
			get	{ return m_EndTime; }
			set	{ m_EndTime = value; }
		}
	}
}
