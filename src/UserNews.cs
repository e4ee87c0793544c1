/*
 * Defines two plain news records built from constructor arguments or property setters.
 * UserNewsDetailInfo holds a news item's kind, content and setting text, while UserNewsInfo, which
 * derives from DataInfoBase, holds its listing data such as priority, category, banner, title,
 * display window and read state. Both carry a newsID string, the only field the two share, and
 * neither does any validation or computation.
 */
using System;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// Unlike UserNewsInfo it has no base class; kind is a bare int, and content and setting are
    /// stored exactly as given.
    /// </summary>
    public class UserNewsDetailInfo
    {
        private string m_newsID;
        private int m_kind;
        private string m_content;
        private string m_setting;
        
        /// <summary>
        /// Leaves all strings null and kind at zero.
        /// </summary>
        public UserNewsDetailInfo()
        {

        }

        public UserNewsDetailInfo(string newsID, int kind, string content, string setting)
        {
            m_newsID = newsID;
            m_kind = kind;
            m_content = content;
            m_setting = setting;
        }

        #region Fields
        public string newsID
        {
            get { return m_newsID; }
            set { m_newsID = value; }
        }

        public int kind
        {
            get { return m_kind; }
            set { m_kind = value; }
        }

        public string content
        {
            get { return m_content; }
            set { m_content = value; }
        }

        public string setting
        {
            get { return m_setting; }
            set { m_setting = value; }
        }
        #endregion
    }

    public class UserNewsInfo : DataInfoBase
    {
        private string m_newsID;
        private int m_priority;
        private NEWSCATEGORY m_category;
        private string m_banner;
        private int m_bannerPriority;
        private string m_title;
        /// <summary>
        /// The display window is kept twice, as dispFrom and dispTo strings and as startTime and
        /// endTime DateTime values, and the constructor sets each pair from separate arguments, so
        /// nothing here keeps them in step.
        /// </summary>
        private string m_dispFrom;
        private string m_dispTo;
        private DateTime m_startTime;
        private DateTime m_endTime;
        /// <summary>
        /// Only this time is nullable, so it may be absent while startTime and endTime always hold
        /// a value; the parameterless constructor leaves those two at DateTime.MinValue.
        /// </summary>
        private DateTime? m_dispNewLimit;
        private bool m_isIncludeList;
        private bool m_isReaded;

        /// <summary>
        /// Leaves every field at its default: null strings, zero priorities, the enum's zero value
        /// for category, false flags and a null dispNewLimit.
        /// </summary>
        public UserNewsInfo()
        {
        }

        public UserNewsInfo(string newsID, int priority, NEWSCATEGORY category, string banner, int bannerPriority, string title, string dispFrom, string dispTo, DateTime startTime, DateTime endTime, DateTime? dispNewLimit, bool isIncludeList, bool isReaded)
        {
            m_newsID = newsID;
            m_priority = priority;
            m_category = category;
            m_banner = banner;
            m_bannerPriority = bannerPriority;
            m_title = title;
            m_dispFrom = dispFrom;
            m_dispTo = dispTo;
            m_startTime = startTime;
            m_endTime = endTime;
            m_dispNewLimit = dispNewLimit;
            m_isIncludeList = isIncludeList;
            m_isReaded = isReaded;
        }

        #region Fields
        public string newsID
        {
            get { return m_newsID; }
            set { m_newsID = value; }
        }

        public int priority
        {
            get { return m_priority; }
            set { m_priority = value; }
        }

        public NEWSCATEGORY category
        {
            get { return m_category; }
            set { m_category = value; }
        }

        public string banner
        {
            get { return m_banner; }
            set { m_banner = value; }
        }

        public int bannerPriority
        {
            get { return m_bannerPriority; }
            set { m_bannerPriority = value; }
        }

        public string title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        public string dispFrom
        {
            get { return m_dispFrom; }
            set { m_dispFrom = value; }
        }

        public string dispTo
        {
            get { return m_dispTo; }
            set { m_dispTo = value; }
        }

        public DateTime startTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }

        public DateTime endTime
        {
            get { return m_endTime; }
            set { m_endTime = value; }
        }

        public DateTime? dispNewLimit
        {
            get { return m_dispNewLimit; }
            set { m_dispNewLimit = value; }
        }

        public bool isIncludeList
        {
            get { return m_isIncludeList; }
            set { m_isIncludeList = value; }
        }

        public bool isReaded
        {
            get { return m_isReaded; }
            set { m_isReaded = value; }
        }
        #endregion
    }

}
