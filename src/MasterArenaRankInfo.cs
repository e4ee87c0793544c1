/*
 * Holds one arena rank row within a category. It carries the rank's string ID and numeric rank,
 * the rating band whose bounds move a player down or up, the rating change applied on a win or a
 * loss, and a reward ID. All are plain ints or strings with unchecked setters.
 */
namespace Lambda
{
	/// <summary>
	/// アリーナランクマスター情報
	/// </summary>
	public class MasterArenaRankInfo
	{
		/// <summary>アリーナカテゴリ毎に割り振る一意なID</summary>
		private string m_arena_id;
		/// <summary>アリーナカテゴリ</summary>
		private int m_arena_category;
		/// <summary>ランク名</summary>
		private string m_name;
		/// <summary>ランク表示用文章</summary>
		private string m_desc;
		/// <summary>ランクを表す数値</summary>
		private int m_arena_rank;
		/// <summary>最低レート（このレートまで下がるとランクが落ちる）</summary>
		private int m_min_rate;
		/// <summary>最大レート（このレートまで上がるとランクが上がる）</summary>
		private int m_max_rate;
		/// <summary>勝利時の増減レート</summary>
		private int m_win_adjust_point;
		/// <summary>敗北時の増減レート</summary>
		private int m_lose_adjust_point;
		/// <summary>ランク報酬ID</summary>
		private int m_reward_id;
	
		/// <summary>コンストラクタ</summary>
		public MasterArenaRankInfo ()
		{
		}

		public string arena_id
		{
			get	{ return m_arena_id; }
			set 
			{
				m_arena_id = value; 
			}
		}
		public int arena_category
		{
			get	{ return m_arena_category; }
			set 
			{
				m_arena_category = value; 
			}
		}
		public string name
		{
			get	{ return m_name; }
			set 
			{
				m_name = value; 
			}
		}
		public string desc
		{
			get	{ return m_desc; }
			set 
			{
				m_desc = value; 
			}
		}
		public int arena_rank
		{
			get	{ return m_arena_rank; }
			set 
			{
				m_arena_rank = value; 
			}
		}
		/// <summary>
		/// min_rate and max_rate are set separately, and nothing here requires min_rate to be below
		/// max_rate.
		/// </summary>
		public int min_rate
		{
			get	{ return m_min_rate; }
			set 
			{
				m_min_rate = value; 
			}
		}
		public int max_rate
		{
			get	{ return m_max_rate; }
			set 
			{
				m_max_rate = value; 
			}
		}
		/// <summary>
		/// Both adjust points are stored as given. Whether lose_adjust_point holds a negative
		/// number or a magnitude is not decided in this class.
		/// </summary>
		public int win_adjust_point
		{
			get	{ return m_win_adjust_point; }
			set 
			{
				m_win_adjust_point = value; 
			}
		}
		public int lose_adjust_point
		{
			get	{ return m_lose_adjust_point; }
			set 
			{
				m_lose_adjust_point = value; 
			}
		}
		public int reward_id
		{
			get	{ return m_reward_id; }
			set 
			{
				m_reward_id = value; 
			}
		}
	}
}
