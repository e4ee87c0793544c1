namespace Lambda
{
	/// <summary>
	/// 施設タイプマスター情報（m_facility_type の1行）
	/// </summary>
	public class MasterFacilityTypeInfo
	{
		/// <summary>施設ID</summary>
		private string m_facilityID = string.Empty;
		/// <summary>施設タイプ</summary>
		private string m_facilityType = string.Empty;
		/// <summary>施設名</summary>
		private string m_name = string.Empty;
		/// <summary>説明</summary>
		private string m_desc = string.Empty;

		/// <summary>コンストラクタ</summary>
		public MasterFacilityTypeInfo ()
		{
		}

		/// <summary>
		/// 施設ID
		/// </summary>
		public string facilityID
		{
			get	{ return m_facilityID; }
			set	{ m_facilityID = value; }
		}

		/// <summary>
		/// 施設タイプ
		/// </summary>
		public string facilityType
		{
			get	{ return m_facilityType; }
			set	{ m_facilityType = value; }
		}

		/// <summary>
		/// 施設名
		/// </summary>
		public string name
		{
			get	{ return m_name; }
			set	{ m_name = value; }
		}

		/// <summary>
		/// 説明
		/// </summary>
		public string desc
		{
			get	{ return m_desc; }
			set	{ m_desc = value; }
		}
	}
}
