/*
 * Carries a per-hero summary of an ID string plus status, KizunaLevel and KizunaEXP counters,
 * exposed through plain get/set properties.
 */
using System;
using UnityEngine;

namespace Lambda
{
    [Serializable]
    public class UserHeroSummaryInfo
    {
        private string m_HeroID;         //ヒーローID
        private int m_HeroStatus;        //ヒーローのステータス
        private int m_KizunaLevel;       //絆レベル
        private int m_KizunaEXP;         //絆経験値

        /// <summary>
        /// The ID defaults to an empty string rather than null when omitted, and the three counters
        /// start at zero, so a new summary reads as status 0 at level 0.
        /// </summary>
        public UserHeroSummaryInfo(string _heroID = "")
        {
            m_HeroID = _heroID;
            m_HeroStatus = 0;
            m_KizunaLevel = 0;
            m_KizunaEXP = 0;
        }

        public string HeroID
        {
            get { return m_HeroID; }
            set { m_HeroID = value; }
        }
        public int HeroStatus
        {
            get { return m_HeroStatus; }
            set { m_HeroStatus = value; }
        }
        public int KizunaLevel
        {
            get { return m_KizunaLevel; }
            set { m_KizunaLevel = value; }
        }
        public int KizunaEXP
        {
            get { return m_KizunaEXP; }
            set { m_KizunaEXP = value; }
        }
    }
}
