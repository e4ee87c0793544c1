/*
 * Holds one banner's master row. It records where the banner is placed and in what order, the
 * directory and file name of its image, the screen it leads to with two int parameters, a
 * start/end date window and a display weekday. Each is an unchecked get/set over its field.
 */
using System;

namespace Lambda
{
	/// <summary>
	/// バナー情報マスター情報
	/// </summary>
	public class MasterBannerInfo
	{
		/// <summary>バナーID</summary>
		private string m_banner_id;

		/// <summary>バナー設置場所</summary>
		private int m_banner_place_id;

		/// <summary>バナー順序</summary>
		private int m_order;

		/// <summary>バナー画像ディレクトリパス</summary>
		private string m_image_path;

		/// <summary>バナー画像ファイル名</summary>
		private string m_image_name;

		/// <summary>遷移先画面ID</summary>
		private int m_sequence_id;

		/// <summary>遷移先画面情報1（イベントページ遷移時はマスターID）</summary>
		private int m_value_1;
		/// <summary>遷移先画面情報2</summary>
		private int m_value_2;

		/// <summary>開始日時</summary>
		private System.DateTime m_start_date;

		/// <summary>終了日時</summary>
		private System.DateTime m_end_date;

		/// <summary>表示曜日</summary>
		private int m_day_of_week;

	
		/// <summary>コンストラクタ</summary>
		public MasterBannerInfo ()
		{
		}

		/// <summary>
		/// バナーID
		/// </summary>
		public string banner_id
		{
			get	{ return m_banner_id; }
			set 
			{
				m_banner_id = value; 
			}
		}

		/// <summary>
		/// バナー設置場所
		/// </summary>
		public int banner_place_id
		{
			get	{ return m_banner_place_id; }
			set 
			{
				m_banner_place_id = value; 
			}
		}

		/// <summary>
		/// バナー順序
		/// </summary>
		public int order
		{
			get	{ return m_order; }
			set 
			{
				m_order = value; 
			}
		}

		/// <summary>
		/// バナー画像ディレクトリパス
		/// </summary>
		public string image_path
		{
			// The directory and the file name are stored separately. This class does not join them
			// into a single path.
			get	{ return m_image_path; }
			set 
			{
				m_image_path = value; 
			}
		}

		/// <summary>
		/// バナー画像ファイル名
		/// </summary>
		public string image_name
		{
			get	{ return m_image_name; }
			set 
			{
				m_image_name = value; 
			}
		}

		/// <summary>
		/// 遷移先画面ID
		/// </summary>
		public int sequence_id
		{
			get	{ return m_sequence_id; }
			set 
			{
				m_sequence_id = value; 
			}
		}

		/// <summary>
		/// 遷移先画面情報1
		/// </summary>
		public int value_1
		{
			// value_1 and value_2 are generic ints whose meaning depends on sequence_id. Per the
			// field comment, value_1 carries a master ID for event-page destinations.
			get	{ return m_value_1; }
			set 
			{
				m_value_1 = value; 
			}
		}
		public int value_2
		{
			get	{ return m_value_2; }
			set 
			{
				m_value_2 = value; 
			}
		}

		/// <summary>
		/// 開始日時
		/// </summary>
		public System.DateTime start_date
		{
			// start_date and end_date are DateTime.MinValue until set, with no ordering enforced.
			get	{ return m_start_date; }
			set 
			{
				m_start_date = value; 
			}
		}
	
		/// <summary>
		/// 終了日時
		/// </summary>
		public System.DateTime end_date
		{
			get	{ return m_end_date; }
			set 
			{
				m_end_date = value; 
			}
		}

		/// <summary>
		/// 表示曜日
		/// </summary>
		public int day_of_week
		{
			// A plain int. Unlike dicDayOfTheWeek in MasterAdvEpisodeInfo, this class has no table
			// that maps it to weekdays.
			get { return m_day_of_week; }
			set
			{
				m_day_of_week = value;
			}
		}

	}
}
