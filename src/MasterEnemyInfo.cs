namespace Lambda
{
	/// <summary>
	/// 敵マスター情報（m_enemy の1行）
	/// Stats are the raw table values; EnemyInfo applies the job rates of dicJobInfo[jobType].
	/// </summary>
	public class MasterEnemyInfo
	{
		/// <summary>敵ID</summary>
		private string m_id = string.Empty;
		/// <summary>敵名（フルネーム）</summary>
		private string m_name1 = string.Empty;
		/// <summary>敵名（本名）</summary>
		private string m_name2 = string.Empty;
		/// <summary>敵名（略称）</summary>
		private string m_name3 = string.Empty;
		/// <summary>読み仮名</summary>
		private string m_ruby = string.Empty;
		/// <summary>説明</summary>
		private string m_desc = string.Empty;
		/// <summary>画像ID</summary>
		private string m_imageID = string.Empty;
		/// <summary>兵種</summary>
		private JOBTYPE m_jobType;
		/// <summary>出陣コスト</summary>
		private int m_activateCost;
		/// <summary>武力</summary>
		private int m_force;
		/// <summary>攻撃力</summary>
		private int m_attack;
		/// <summary>防御力</summary>
		private int m_defence;
		/// <summary>奥義ID</summary>
		private int m_skillId;

		/// <summary>コンストラクタ</summary>
		public MasterEnemyInfo ()
		{
		}

		/// <summary>
		/// 敵ID
		/// </summary>
		public string id
		{
			get	{ return m_id; }
			set	{ m_id = value; }
		}

		/// <summary>
		/// 敵名（フルネーム）
		/// </summary>
		public string name1
		{
			get	{ return m_name1; }
			set	{ m_name1 = value; }
		}

		/// <summary>
		/// 敵名（本名）
		/// </summary>
		public string name2
		{
			get	{ return m_name2; }
			set	{ m_name2 = value; }
		}

		/// <summary>
		/// 敵名（略称）
		/// </summary>
		public string name3
		{
			get	{ return m_name3; }
			set	{ m_name3 = value; }
		}

		/// <summary>
		/// 読み仮名
		/// </summary>
		public string ruby
		{
			get	{ return m_ruby; }
			set	{ m_ruby = value; }
		}

		/// <summary>
		/// 説明
		/// m_enemy has no such column, so it stays empty unless set.
		/// </summary>
		public string desc
		{
			get	{ return m_desc; }
			set	{ m_desc = value; }
		}

		/// <summary>
		/// 画像ID
		/// </summary>
		public string imageID
		{
			get	{ return m_imageID; }
			set	{ m_imageID = value; }
		}

		/// <summary>
		/// 兵種
		/// </summary>
		public JOBTYPE jobType
		{
			get	{ return m_jobType; }
			set	{ m_jobType = value; }
		}

		/// <summary>
		/// 出陣コスト
		/// </summary>
		public int activateCost
		{
			get	{ return m_activateCost; }
			set	{ m_activateCost = value; }
		}

		/// <summary>
		/// 武力
		/// </summary>
		public int force
		{
			get	{ return m_force; }
			set	{ m_force = value; }
		}

		/// <summary>
		/// 攻撃力
		/// </summary>
		public int attack
		{
			get	{ return m_attack; }
			set	{ m_attack = value; }
		}

		/// <summary>
		/// 防御力
		/// </summary>
		public int defence
		{
			get	{ return m_defence; }
			set	{ m_defence = value; }
		}

		/// <summary>
		/// 奥義ID
		/// </summary>
		public int skillId
		{
			get	{ return m_skillId; }
			set	{ m_skillId = value; }
		}
	}
}
