/*
 * Holds one story chapter master row: chapter ID, category, category title, chapter number and
 * chapter title, all as plain get/set properties.
 */
using Lambda;

namespace Lambda
{
	public class MasterAdvChapterInfo {
		private string m_chapter_id;
		private StoryCategoryNo m_category_no;
		private string m_category_title;
		private int m_chapter_no;
		private string m_chapter_title;

		/// <summary>
		/// ストーリーの種別
		/// </summary>
		public enum StoryCategoryNo {
            /// <summary>
            /// The numbering jumps from 3 to 9, so Etc is 9. None is 0, which is also what an
            /// unassigned category_no holds.
            /// </summary>
            None = 0,
            MainStory = 1,
            CharacterStory = 2,
            EventStory = 3,
            Etc = 9,
        }


		//コンストラクタ
		public MasterAdvChapterInfo()
		{
		}

		public string chapter_id {
			get {
				return m_chapter_id;
			}
			set {
				m_chapter_id = value;
			}
		}

		public StoryCategoryNo category_no {
			get {
				return m_category_no;
			}
			set {
				m_category_no = value;
			}
		}

		public string category_title {
			get { 
				return m_category_title;
			}
			set {
				m_category_title = value;
			}
		}

		public int chapter_no{
			get{
				return m_chapter_no;
			}
			set {
				m_chapter_no = value;
			}
		}

		public string chapter_title{
			get{
				return m_chapter_title;
			}
			set{
				m_chapter_title = value;
			}
		}
	}
}
