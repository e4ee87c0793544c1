/*
 * Holds one exploration-event section (progression) row: its own ID, the chapter ID it sits under,
 * a serial number, a title and two date strings. Every property is a pass-through to its private
 * field.
 */
namespace Lambda
{
	/// <summary>
	/// 探索イベント進行度マスターデータ
	/// </summary>
	public class MasterAdvSectionInfo
	{
		/// <summary>進行度ID</summary>
		private string m_section_id;
		/// <summary>進行度上限ID</summary>
		private string m_chapter_id;
		/// <summary>進行度通し番号</summary>
		private int m_section_no;
		/// <summary>進行度名</summary>
		private string m_section_title;
		/// <summary>進行度日付(日本時間)</summary>
		private string m_section_date_jp;
		/// <summary>進行度日付</summary>
		private string m_section_date;
	
		/// <summary>コンストラクタ</summary>
		public MasterAdvSectionInfo ()
		{
		}

		/// <summary>
		/// 進行度ID
		/// </summary>
		public string section_id
		{
			get	{ return m_section_id; }
			set 
			{
				m_section_id = value; 
			}
		}

		/// <summary>
		/// 進行度上限ID
		/// </summary>
		public string chapter_id
		{
			get	{ return m_chapter_id; }
			set 
			{
				m_chapter_id = value; 
			}
		}
		/// <summary>
		/// 進行度通し番号
		/// </summary>
		public int section_no
		{
			// A plain int with no uniqueness or range check. Ordering sections by it is left to
			// callers.
			get	{ return m_section_no; }
			set 
			{
				m_section_no = value; 
			}
		}
		/// <summary>
		/// 進行度名
		/// </summary>
		public string section_title
		{
			get	{ return m_section_title; }
			set 
			{
				m_section_title = value; 
			}
		}

		/// <summary>
		/// 進行度日付(日本時間)
		/// </summary>
		public string section_date_jp
		{
			get	{ return m_section_date_jp; }
			set 
			{
				m_section_date_jp = value; 
			}
		}

		/// <summary>
		/// 進行度日付
		/// </summary>
		public string section_date
		{
			// Kept as a string like section_date_jp. Neither is parsed into a DateTime here.
			get	{ return m_section_date; }
			set 
			{
				m_section_date = value; 
			}
		}
	}
}
