/*
 * Holds one arena opening window as a start and end DateTime. Both are DateTime.MinValue until
 * set, and end is not checked to follow start.
 */
using System;

namespace Lambda
{
	/// <summary>
	/// アリーナの開催日時マスター情報
	/// </summary>
	public class MasterArenaOpenInfo
	{
		/// <summary>開催開始日時</summary>
		private System.DateTime m_start_time;

		/// <summary>開催終了日時</summary>
		private System.DateTime m_end_time;
	
		/// <summary>コンストラクタ</summary>
		public MasterArenaOpenInfo ()
		{
		}

		/// <summary>
		/// 開催開始日時
		/// </summary>
		public System.DateTime start_time
		{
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
