/*
 * Per-user state for one story episode: its user story record, whether it is new, whether it can
 * be played, and the reasons it is closed. setCloseReason closes an episode with a cause, and
 * getSectionTitle resolves the episode's section title from master data.
 */
using System;
using System.Collections.Generic;

namespace Lambda {
    /// <summary>
    /// アドベンチャーセクションのエピソードデータ。
    /// </summary>
    public class StoryEpisodeData : DataInfoBase
    {
        /// <summary> 閉塞理由。 </summary>
        public enum CloseReason
        {
            /// <summary>
            /// Explicit 0 here, so the following members are 1 through 5 in declaration order.
            /// </summary>
            OutOfTerm = 0,          //!< ゲーム側の期間設定外。
                                    OutOfDayOfWeek,         //!< ゲーム側の曜日設定外。
            NotClearOneBefore,      //!< ひとつ前のエピソードが未クリア。
                                    NotEnoughBond,          //!< 必要絆COSTが不足。
                                    NotEnoughPlayerLevel,   //!< 必要プレイヤーレベルが不足。
            CantChallenge,          //!< 挑戦不可。
        }

        /// <summary> ユーザー固有情報。 </summary>
        private UserStoryInfo m_userStoryInfo;
        /// <summary> フラグ: 新規登場。 </summary>
        private bool m_isNew;
        /// <summary> フラグ: 挑戦権。 </summary>
        private bool m_isOpen;   //!< 開放/可能状態かどうかのフラグ。
        /// <summary> 理由-閉塞。 </summary>
        private List<CloseReason> m_listCloseResons; //!< 閉塞理由列挙

        /// <summary> 新規作成。 </summary>
        public StoryEpisodeData()
        {
            // A new episode starts marked new and closed, with no reasons and an empty
            // UserStoryInfo.
            userStoryInfo = new UserStoryInfo();
            m_isNew = true;
            m_isOpen = false;
            m_listCloseResons = new List<CloseReason>();
        }

        //*** ユーザー情報 ***
        /// <summary> ユーザー固有情報。 </summary>
        public UserStoryInfo userStoryInfo {
            get { return m_userStoryInfo; }
            set { m_userStoryInfo = value; }
        }
        /// <summary> フラグ: 新規登場エピソード。 </summary>
        public bool isNew {
            get { return m_isNew; }
            set { m_isNew = value; }
        }
        /// <summary> フラグ: 挑戦権。 </summary>
        public bool isOpen {
            get { return m_isOpen; }
            set { m_isOpen = value; }
        }

        /// <summary> 理由。 </summary>
        public List<CloseReason> listCloseReasons {
            // Returns the live list, so callers can change its contents; setting isOpen to true
            // does not clear it.
            get { return m_listCloseResons; }
        }

        /// <summary> セクション名を取得。 </summary>
        /// <returns>取得できない場合は、空文字列。</returns>
        public string getSectionTitle()
        {
            // Episode id maps to section_id, then section_id to section_title; a miss at either
            // step returns an empty string. episodeId must not be null, since
            // Dictionary.ContainsKey throws on a null key.
            Dictionary<string, MasterAdvEpisodeInfo> mdicEpisode = GameManager.getInstance.master.dicAdvEpisodeInfo;
            Dictionary<string, MasterAdvSectionInfo> mdicSection = GameManager.getInstance.master.dicAdvSectionInfo;
            if (!mdicEpisode.ContainsKey(userStoryInfo.episodeId))
                return string.Empty;
            string sSectionID = mdicEpisode[userStoryInfo.episodeId].section_id;
            if (!mdicSection.ContainsKey(sSectionID))
                return string.Empty;
            return mdicSection[sSectionID].section_title;
        }

        /// <summary> 理由を追加。 </summary>
        public void setCloseReason(CloseReason reason)
        {
            // Always closes the episode; a reason already recorded is not added again, so each
            // reason appears at most once.
            isOpen = false;
            if (!m_listCloseResons.Contains(reason))
                m_listCloseResons.Add(reason);
        }
    }
}
