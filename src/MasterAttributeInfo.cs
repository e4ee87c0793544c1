namespace Lambda
{
	/// <summary>
	/// 属性マスター情報
	/// </summary>
	public class MasterAttributeInfo
	{
		/// <summary>属性ID</summary>
		private string m_attribute_id;

		/// <summary>属性テキスト（デバッグ用）</summary>
		private string m_name;
	
		/// <summary>コンストラクタ</summary>
		public MasterAttributeInfo ()
		{
		}


		/// <summary>
		/// 属性ID
		/// </summary>
		public string attribute_id
		{
			// Attribute ID, kept as a string.
			get	{ return m_attribute_id; }
			set 
			{
				m_attribute_id = value; 
			}
		}

		/// <summary>
		/// 属性テキスト（デバッグ用）
		/// </summary>
		public string name
		{
			// Text intended only for debugging.
			get	{ return m_name; }
			set 
			{
				m_name = value; 
			}
		}
	}
}
