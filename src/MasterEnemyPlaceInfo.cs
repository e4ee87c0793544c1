namespace Lambda
{
	/// <summary>
	/// 敵配置マスター情報（m_enemy_set の1行）
	/// The set id is an episode's battle_setting; MasterGameInfo.dicEnemyPlaceInfo lists the rows of one set.
	/// </summary>
	public class MasterEnemyPlaceInfo
	{
		/// <summary>敵セットID</summary>
		private string m_enemySetId = string.Empty;
		/// <summary>配置番号</summary>
		private int m_placementNo;
		/// <summary>敵ID</summary>
		private string m_enemyID = string.Empty;
		/// <summary>大将フラグ</summary>
		private bool m_generalFlag;

		/// <summary>コンストラクタ</summary>
		public MasterEnemyPlaceInfo ()
		{
		}

		/// <summary>
		/// 敵セットID
		/// </summary>
		public string enemySetId
		{
			get	{ return m_enemySetId; }
			set	{ m_enemySetId = value; }
		}

		/// <summary>
		/// 配置番号
		/// </summary>
		public int placementNo
		{
			get	{ return m_placementNo; }
			set	{ m_placementNo = value; }
		}

		/// <summary>
		/// 敵ID
		/// </summary>
		public string enemyID
		{
			get	{ return m_enemyID; }
			set	{ m_enemyID = value; }
		}

		/// <summary>
		/// 大将フラグ
		/// </summary>
		public bool generalFlag
		{
			get	{ return m_generalFlag; }
			set	{ m_generalFlag = value; }
		}
	}
}
