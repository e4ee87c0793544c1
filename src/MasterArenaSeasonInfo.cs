/*
 * Holds one arena season row: its category, season number, name, and start and end times. Each is
 * a plain property over a private field.
 */
using System;

namespace Lambda
{
	/// <summary>
	/// アリーナの開催概要マスター情報
	/// </summary>
	public class MasterArenaSeasonInfo
	{
		/// <summary>アリーナカテゴリ</summary>
		private int m_arena_category;
		/// <summary>シーズン</summary>
		private int m_season;
		/// <summary>名称</summary>
		private string m_name;
		/// <summary>開催開始日時</summary>
		private System.DateTime m_start_time;

		/// <summary>開催終了日時</summary>
		private System.DateTime m_end_time;
	
		/// <summary>コンストラクタ</summary>
		public MasterArenaSeasonInfo ()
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
		/// <summary>
		/// シーズン
		/// </summary>
		public int season
		{
			get	{ return m_season; }
			set 
			{
				m_season = value; 
			}
		}
		/// <summary>
		/// 名称
		/// </summary>
		public string name
		{
			get	{ return m_name; }
			set 
			{
				m_name = value; 
			}
		}

		/// <summary>
		/// 開催開始日時
		/// </summary>
		public System.DateTime start_time
		{
			// The start and end times default to DateTime.MinValue and are not checked against
			// each other.
			get	{ return m_start_time; }
			set 
			{
				m_start_time = value; 
			}
		}

		/// <summary>
		/// 開催終了日時
		/// </summary>
		public System.DateTime end_time
		{
			get	{ return m_end_time; }
			set 
			{
				m_end_time = value; 
			}
		}
	}
}
