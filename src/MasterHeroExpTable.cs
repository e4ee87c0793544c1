namespace Lambda
{
	/// <summary>
	/// 武将経験値テーブル（m_hero_exp_table の1行）
	/// req_next_exp is the exp needed to go from current_level to the next level; the rows of one
	/// exp_table_id, summed in level order, give the total exp of each level.
	/// </summary>
	public class MasterHeroExpTable
	{
		/// <summary>経験値テーブルID</summary>
		private int m_exp_table_id;
		/// <summary>レベル</summary>
		private int m_current_level;
		/// <summary>次のレベルまでに必要な経験値</summary>
		private int m_req_next_exp;

		/// <summary>コンストラクタ</summary>
		public MasterHeroExpTable ()
		{
		}

		/// <summary>
		/// 経験値テーブルID
		/// </summary>
		public int exp_table_id
		{
			get	{ return m_exp_table_id; }
			set	{ m_exp_table_id = value; }
		}

		/// <summary>
		/// レベル
		/// </summary>
		public int current_level
		{
			get	{ return m_current_level; }
			set	{ m_current_level = value; }
		}

		/// <summary>
		/// 次のレベルまでに必要な経験値
		/// </summary>
		public int req_next_exp
		{
			get	{ return m_req_next_exp; }
			set	{ m_req_next_exp = value; }
		}
	}
}
