namespace Lambda
{
	/// <summary>
	/// 施設マスター情報（m_facility の1行、施設1つのレベル1段分）
	/// MasterGameInfo.dicFacilityInfo lists the rows of one facility_id; facilityInfo(id, level) picks one.
	/// </summary>
	public class MasterFacilityInfo
	{
		/// <summary>施設ID（1:銭 2:兵糧）</summary>
		private string m_facility_id = string.Empty;
		/// <summary>施設レベル</summary>
		private int m_facility_lv;
		/// <summary>生産する資源の種類</summary>
		private string m_resource_type = string.Empty;
		/// <summary>1分あたりの生産量</summary>
		private int m_yield_min;
		/// <summary>資源の貯蔵上限</summary>
		private int m_soft_limit;
		/// <summary>次のレベルへの強化に使う資源の種類</summary>
		private string m_expense_type = string.Empty;
		/// <summary>次のレベルへの強化に使う資源の量</summary>
		private int m_expense_num;
		/// <summary>次のレベルへの強化にかかる時間</summary>
		private int m_time;
		/// <summary>汎用値1</summary>
		private int m_value1;
		/// <summary>汎用値2</summary>
		private int m_value2;
		/// <summary>汎用値3</summary>
		private int m_value3;
		/// <summary>強化に解放条件があるか</summary>
		private bool m_unlock_flg;
		/// <summary>解放条件の種類（FacilityUpdateController.UNLOCKTYPE）</summary>
		private int m_unlock_type;
		/// <summary>解放条件の施設ID</summary>
		private int m_unlock_facility;
		/// <summary>解放条件のレベル</summary>
		private int m_unlock_lv;

		/// <summary>コンストラクタ</summary>
		public MasterFacilityInfo ()
		{
		}

		/// <summary>
		/// 施設ID（1:銭 2:兵糧）
		/// </summary>
		public string facility_id
		{
			get	{ return m_facility_id; }
			set	{ m_facility_id = value; }
		}

		/// <summary>
		/// 施設レベル
		/// </summary>
		public int facility_lv
		{
			get	{ return m_facility_lv; }
			set	{ m_facility_lv = value; }
		}

		/// <summary>
		/// 生産する資源の種類
		/// </summary>
		public string resource_type
		{
			get	{ return m_resource_type; }
			set	{ m_resource_type = value; }
		}

		/// <summary>
		/// 1分あたりの生産量
		/// </summary>
		public int yield_min
		{
			get	{ return m_yield_min; }
			set	{ m_yield_min = value; }
		}

		/// <summary>
		/// 資源の貯蔵上限
		/// </summary>
		public int soft_limit
		{
			get	{ return m_soft_limit; }
			set	{ m_soft_limit = value; }
		}

		/// <summary>
		/// 次のレベルへの強化に使う資源の種類
		/// </summary>
		public string expense_type
		{
			get	{ return m_expense_type; }
			set	{ m_expense_type = value; }
		}

		/// <summary>
		/// 次のレベルへの強化に使う資源の量
		/// </summary>
		public int expense_num
		{
			get	{ return m_expense_num; }
			set	{ m_expense_num = value; }
		}

		/// <summary>
		/// 次のレベルへの強化にかかる時間
		/// </summary>
		public int time
		{
			get	{ return m_time; }
			set	{ m_time = value; }
		}

		/// <summary>
		/// 汎用値1
		/// </summary>
		public int value1
		{
			get	{ return m_value1; }
			set	{ m_value1 = value; }
		}

		/// <summary>
		/// 汎用値2
		/// </summary>
		public int value2
		{
			get	{ return m_value2; }
			set	{ m_value2 = value; }
		}

		/// <summary>
		/// 汎用値3
		/// </summary>
		public int value3
		{
			get	{ return m_value3; }
			set	{ m_value3 = value; }
		}

		/// <summary>
		/// 強化に解放条件があるか
		/// </summary>
		public bool unlock_flg
		{
			get	{ return m_unlock_flg; }
			set	{ m_unlock_flg = value; }
		}

		/// <summary>
		/// 解放条件の種類（FacilityUpdateController.UNLOCKTYPE）
		/// </summary>
		public int unlock_type
		{
			get	{ return m_unlock_type; }
			set	{ m_unlock_type = value; }
		}

		/// <summary>
		/// 解放条件の施設ID
		/// </summary>
		public int unlock_facility
		{
			get	{ return m_unlock_facility; }
			set	{ m_unlock_facility = value; }
		}

		/// <summary>
		/// 解放条件のレベル
		/// </summary>
		public int unlock_lv
		{
			get	{ return m_unlock_lv; }
			set	{ m_unlock_lv = value; }
		}
	}
}
