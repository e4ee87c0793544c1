namespace Lambda
{
	/// <summary>
	/// 兵種属性マスター情報（m_job_attribute の1行）
	/// </summary>
	public class MasterJobAttributeInfo
	{
		/// <summary>兵種</summary>
		private JOBTYPE m_job_id;
		/// <summary>属性ID</summary>
		private string m_attribute_id = string.Empty;

		/// <summary>コンストラクタ</summary>
		public MasterJobAttributeInfo ()
		{
		}

		/// <summary>
		/// 兵種
		/// </summary>
		public JOBTYPE job_id
		{
			get	{ return m_job_id; }
			set	{ m_job_id = value; }
		}

		/// <summary>
		/// 属性ID
		/// </summary>
		public string attribute_id
		{
			get	{ return m_attribute_id; }
			set	{ m_attribute_id = value; }
		}
	}
}
