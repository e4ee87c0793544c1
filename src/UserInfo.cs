/*
 * Holds the player's account record in private fields marked with SerializeField so Unity's
 * serializer includes them, and exposes each through a get/set property. Static helpers keep the
 * uuid in PlayerPrefs under the key "UUID": saveUUID writes it from a record, GetUUID reads it
 * back and resetUUID removes it, so GetUUID returns null until the next save. PlayTime and nDays
 * derive elapsed time from created_at against Util.UnixNow.
 */
using System;
using UnityEngine;

namespace Lambda
{
    [Serializable]
    public class UserInfo
    {
        [SerializeField()]
        private long m_userID;

        [SerializeField()]
        private string m_uuid;

        [SerializeField()]
        private string m_userName;

        [SerializeField()]
        private string m_printableUserID;

        [SerializeField()]
        private string m_battleUserID;

        [SerializeField()]
        private string m_switchUserID;

        [SerializeField()]
        private bool m_hasPassword;

        /// <summary>
        /// Counted in seconds: PlayTime and nDays multiply it by 10,000,000 to get TimeSpan ticks.
        /// </summary>
        [SerializeField()]
        private long m_created_at;

        [SerializeField()]
        private int m_dontShowYahooMapIcon;


        [SerializeField()]
        private int m_dontShowMillativeIcon;

        [SerializeField()]
        private int m_functionStatus1;

        [SerializeField()]
        private int m_functionStatus2;

        [SerializeField()]
        private int m_functionStatus3;

        [SerializeField()]
        private int m_functionStatus4;

        /// <summary>
        /// Strings start empty, so a fresh record yields empty strings rather than null; userID,
        /// created_at and the int flags stay at zero.
        /// </summary>
        public UserInfo()
        {
            m_userName = string.Empty;
            m_printableUserID = string.Empty;
            m_battleUserID = string.Empty;
            m_switchUserID = string.Empty;
            m_hasPassword = false;

            m_uuid = string.Empty;
        }

        public static string GetUUID()
        {
            // Passing null as the default makes a missing key come back as null, which lets a
            // caller tell an unsaved UUID from a saved one.
            return PlayerPrefs.GetString("UUID", null);
        }

        public static void resetUUID()
        {
            PlayerPrefs.DeleteKey("UUID");
        }

        public static void saveUUID(UserInfo createUserInfo)
        {
            // Reads createUserInfo.uuid directly, so the argument must not be null.
            PlayerPrefs.SetString("UUID", createUserInfo.uuid);
        }


        public long userID
        {
            get { return m_userID; }
            set { m_userID = value; }
        }

        public string printableUserID
        {
            get { return m_printableUserID; }
            set { m_printableUserID = value; }
        }

        public string battleUserID
        {
            get { return m_battleUserID; }
            set { m_battleUserID = value; }
        }

        public string switchUserID
        {
            get { return m_switchUserID; }
            set { m_switchUserID = value; }
        }

        public bool hasPassword
        {
            get { return m_hasPassword; }
            set { m_hasPassword = value; }
        }

        public string userName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public string uuid
        {
            get { return m_uuid; }
            set { m_uuid = value; }
        }

        public long created_at
        {
            get { return m_created_at; }
            set { m_created_at = value; }
        }


        public int dontShowYahooMapIcon
        {
            get { return m_dontShowYahooMapIcon; }
            set { m_dontShowYahooMapIcon = value; }
        }


        public int dontShowMillativeIcon
        {
            get { return m_dontShowMillativeIcon; }
            set { m_dontShowMillativeIcon = value; }
        }

        public int functionStatus1
        {
            get { return m_functionStatus1; }
            set { m_functionStatus1 = value; }
        }

        public int functionStatus2
        {
            get { return m_functionStatus2; }
            set { m_functionStatus2 = value; }
        }

        public int functionStatus3
        {
            get { return m_functionStatus3; }
            set { m_functionStatus3 = value; }
        }

        public int functionStatus4
        {
            get { return m_functionStatus4; }
            set { m_functionStatus4 = value; }
        }
        
        
        public TimeSpan PlayTime
        {
            // Both values are taken as seconds and scaled by 10,000,000 ticks per second; for
            // example created_at 1000 with UnixNow 91000 gives 90,000 seconds, which is one day
            // and one hour.
            get { return new TimeSpan((Util.UnixNow - created_at) * 1000L*1000L*10L); }
        }

        public int nDays
        {
            get
            {
                // Counts whole-day boundaries from zero rather than full 24-hour spans: created_at
                // 86399 and UnixNow 86401 give days 0 and 1, so nDays is 1 after only two seconds.
                int aDay = (new TimeSpan(created_at*1000L*1000L*10L)).Days;
                int nowDay = (new TimeSpan(Util.UnixNow*1000L*1000L*10L)).Days;
                return nowDay - aDay;
            }
        }
        
        
        public void DebugView()
        {

        }
    }
}
