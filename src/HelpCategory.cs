/*
 * Holds one help category row and one help detail row, each with a display window that isOpen
 * checks. Details point to a category through a shared help_category_no, and disp_order is kept
 * for callers to sort by. Neither class sorts, validates or cross-checks anything itself. Every
 * value arrives through a plain setter, so isOpen is only meaningful once start_time and end_time
 * have been assigned.
 */
using System;

namespace Lambda
{
	/**
	 * ヘルプカテゴリアイテム情報
	 */
	public class MasterHelpCategoryInfo
	{
		/////////// インスタンス変数 ///////////
		private int           m_help_category_no;                          //!< ヘルプカテゴリ番号
		private string        m_desc;                              //!< 説明（コード）
		private int           m_disp_order;                        //!< 表示順
		private System.DateTime m_start_time;                          //!< 表示開始時間
		/// <summary>
		/// If never set, both bounds keep default(DateTime), so start equals end and isOpen can
		/// never return true.
		/// </summary>
		private System.DateTime m_end_time;                            //!< 表示終了時間

		/**
		 * コンストラクタ
		 */
		public MasterHelpCategoryInfo()
		{
		}

		/// <summary>
		/// The window is half-open: with start 10:00 and end 12:00, a now of 10:00 counts as open
		/// and a now of 12:00 does not. Util.Now is read once per call, so both comparisons use the
		/// same instant.
		/// </summary>
		public bool isOpen() {
			var now = Util.Now;
			return start_time <= now && now < end_time;
		}

		/**
		 * ヘルプカテゴリ番号
		 */
		public int help_category_no
		{
			set { m_help_category_no = value; }
			get { return m_help_category_no; }
		}

		/**
		 * 説明（コード）
		 */
		public string desc
		{
			set { m_desc = value; }
			get { return m_desc; }
		}

		/**
		 * 表示順
		 */
		public int disp_order
		{
			set { m_disp_order = value; }
			get { return m_disp_order; }
		}

		/**
		 * 表示開始時間
		 */
		public DateTime start_time
		{
			set { m_start_time = value; }
			get { return m_start_time; }
		}

		/**
		 * 表示終了時間
		 */
		public DateTime end_time
		{
			set { m_end_time = value; }
			get { return m_end_time; }
		}
	}


	/**
	 * ヘルプ詳細アイテム情報
	 */
	public class MasterHelpDetailInfo
	{
		/////////// インスタンス変数 ///////////
		private int           m_help_category_no;                  //!< ヘルプカテゴリ番号
		private string        m_help_detail_no;                    //!< ヘルプ詳細番号
		private string        m_desc;                              //!< 説明（コード）
		private int           m_disp_order;                        //!< 表示順
		private string        m_contents;                          //!< 本文
		private System.DateTime m_start_time;                          //!< 表示開始時間
		private System.DateTime m_end_time;                            //!< 表示終了時間

		/**
		 * コンストラクタ
		 */
		public MasterHelpDetailInfo()
		{
		}

		/// <summary>
		/// This is the same half-open test as the category's, but the two are not linked, so a
		/// detail can be open while its category is closed.
		/// </summary>
		public bool isOpen() {
			var now = Util.Now;
			return start_time <= now && now < end_time;
		}

		/**
		 * ヘルプカテゴリ番号
		 */
		public int help_category_no
		{
			set { m_help_category_no = value; }
			get { return m_help_category_no; }
		}

		/**
		 * ヘルプ詳細番号
		 */
		public string help_detail_no
		{
			set { m_help_detail_no = value; }
			get { return m_help_detail_no; }
		}

		/**
		 * 説明（コード）
		 */
		public string desc
		{
			set { m_desc = value; }
			get { return m_desc; }
		}

		/**
		 * 表示順
		 */
		public int disp_order
		{
			set { m_disp_order = value; }
			get { return m_disp_order; }
		}

		/**
		 * 本文
		 */
		public string contents
		{
			set { m_contents = value; }
			get { return m_contents; }
		}

		/**
		 * 表示開始時間
		 */
		public DateTime start_time
		{
			set { m_start_time = value; }
			get { return m_start_time; }
		}

		/**
		 * 表示終了時間
		 */
		public DateTime end_time
		{
			set { m_end_time = value; }
			get { return m_end_time; }
		}
	}
}
