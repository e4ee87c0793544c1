namespace Lambda {

    /// <summary>
    /// アドベンチャーチャプターデータクラス
    /// </summary>
    public class StoryChapterData : DataInfoBase
    {
        /// <summary>
        /// Key into the master chapter data.
        /// </summary>
        private string m_chapterId;
        private bool m_isNew;
        private bool m_isComplete;

        /// <summary> チャプターID </summary>
        public string chapterId
        {
            get { return m_chapterId; }
            set { m_chapterId = value; }
        }

        /// <summary> フラグ: 新規登場チャプター </summary>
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
    }
}
