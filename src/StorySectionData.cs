/*
 * Per-user state for one story section, with flags for new, complete and open, and a lookup of the
 * title of the chapter the section belongs to.
 */
namespace Lambda {

    /// <summary>
    /// アドベンチャーセクションデータクラス
    /// </summary>
    public class StorySectionData : DataInfoBase
	{
        private string m_sectionId;
        private bool m_isNew;
        private bool m_isComplete;
        private bool m_isOpen;

        /// <summary> セクションID </summary>
        public string sectionId
		{
            get { return m_sectionId; }
            set { m_sectionId = value; }
        }

        /// <summary> フラグ: 新規登場セクション </summary>
        public bool isNew
		{
            get { return m_isNew; }
            set { m_isNew = value; }
        }

        /// <summary> フラグ: 全クリ済み </summary>
        public bool isComplete
		{
            get { return m_isComplete; }
            set { m_isComplete = value; }
        }

        public bool isOpen {
            get { return m_isOpen; }
            set { m_isOpen = value; }
        }

        /// <summary> チャプター名を取得。 </summary>
        public string getChapterTitle()
		{
            // episodeDic is the section master keyed by sectionId and sectionDic the chapter
            // master; the section's chapter_id selects the chapter_title, and a miss at either
            // step yields an empty string.
            var episodeDic = GameManager.getInstance.master.dicAdvSectionInfo;
            var sectionDic = GameManager.getInstance.master.dicAdvChapterInfo;
            if (!episodeDic.ContainsKey(sectionId))
			{
                return string.Empty;
			}

            string chapterId = episodeDic[sectionId].chapter_id;
            if (!sectionDic.ContainsKey(chapterId))
			{
                return string.Empty;
            }

            return sectionDic[chapterId].chapter_title;
        }
    }
}
