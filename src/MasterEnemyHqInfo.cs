namespace Lambda
{
	/// <summary>
	/// 敵本陣マスター情報（m_enemy_hq の1行）：敵の城と砦の耐久力と攻撃力
	/// </summary>
	public class MasterEnemyHqInfo
	{
		/// <summary>敵セットID</summary>
		private string m_enemySetID = string.Empty;
		/// <summary>城の耐久力</summary>
		private int m_castleHP;
		/// <summary>城の攻撃力</summary>
		private int m_castleATK;
		/// <summary>砦の耐久力</summary>
		private int m_fortHP;
		/// <summary>砦の攻撃力</summary>
		private int m_fortATK;

		/// <summary>コンストラクタ</summary>
		public MasterEnemyHqInfo ()
		{
		}

		/// <summary>
		/// 敵セットID
		/// </summary>
		public string enemySetID
		{
			get	{ return m_enemySetID; }
			set	{ m_enemySetID = value; }
		}

		/// <summary>
		/// 城の耐久力
		/// </summary>
		public int castleHP
		{
			get	{ return m_castleHP; }
			set	{ m_castleHP = value; }
		}

		/// <summary>
		/// 城の攻撃力
		/// </summary>
		public int castleATK
		{
			get	{ return m_castleATK; }
			set	{ m_castleATK = value; }
		}

		/// <summary>
		/// 砦の耐久力
		/// </summary>
		public int fortHP
		{
			get	{ return m_fortHP; }
			set	{ m_fortHP = value; }
		}

		/// <summary>
		/// 砦の攻撃力
		/// </summary>
		public int fortATK
		{
			get	{ return m_fortATK; }
			set	{ m_fortATK = value; }
		}
	}
}
