/*
 * Holds one arena category's master row: its numeric category, name, description and reset
 * settings, each exposed as an unchecked get/set pair.
 */
namespace Lambda
{
	/// <summary>
	/// アリーナカテゴリマスター情報
	/// </summary>
	public class MasterArenaInfo
	{
		/// <summary>アリーナカテゴリ</summary>
		private int m_arena_category;
		/// <summary>名称</summary>
		private string m_name;
		/// <summary>説明文</summary>
		private string m_desc;
		/// <summary>アリーナリセット可能か</summary>
		private bool m_is_resettable;
		/// <summary>アリーナリセット可能な最大値</summary>
		private int m_reset_rate_limit;
	
		/// <summary>コンストラクタ</summary>
		public MasterArenaInfo ()
		{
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
		public bool is_resettable
		{
			get	{ return m_is_resettable; }
			set 
			{
				m_is_resettable = value; 
			}
		}
		/// <summary>
		/// Stored independently of is_resettable. This class does not check one against the other.
		/// </summary>
		public int reset_rate_limit
		{
			get	{ return m_reset_rate_limit; }
			set 
			{
				m_reset_rate_limit = value; 
			}
		}
	}
}
