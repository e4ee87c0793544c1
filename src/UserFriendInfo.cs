/*
 * Holds one friend-related user record: a user's id, name, comment and level, one character's
 * name, ids and level, and a last login time. Both constructors set every field, and each property
 * reads or writes its field directly with no checks.
 */
using System;
using UnityEngine;

namespace Lambda
{
	[System.Serializable]
	public class UserFriendInfo : DataInfoBase
	{
		private int m_userId;
		private string m_name;
		private string m_comment;
		private int m_level;
		private string m_charaName;
		private int m_charaId;
		private int m_charaTypeId;
		private int m_charaLevel;
		private System.DateTime m_lastLoginTime;

		/// <summary>
		/// Starts with zero ids and levels, empty strings rather than null, and the local clock's
		/// current time as lastLoginTime, so a fresh instance holds no null strings.
		/// </summary>
		public UserFriendInfo()
		{
			m_userId = 0;
			m_name = string.Empty;
			m_comment = string.Empty;
			m_level = 0;
			m_charaName = string.Empty;
			m_charaId = 0;
			m_charaTypeId = 0;
			m_charaLevel = 0;
			m_lastLoginTime = DateTime.Now;
		}

		/// <summary>
		/// Copies the arguments as given: null strings and any int values are stored unchanged, and
		/// lastLoginTime is not compared with the clock.
		/// </summary>
		public UserFriendInfo(int friendUserId,string friendName,string friendComment,int friendLevel,string friendCharaName,int friendCharaId,int friendCharaTypeId,int friendCharaLevel,DateTime lastLoginTime)
		{
			m_userId = friendUserId;
			m_name = friendName;
			m_comment = friendComment;
			m_level = friendLevel;
			m_charaName = friendCharaName;
			m_charaId = friendCharaId;
			m_charaTypeId = friendCharaTypeId;
			m_charaLevel = friendCharaLevel;
			m_lastLoginTime = lastLoginTime;
		}

		public int userId
		{
			get { return m_userId; }
			set { m_userId = value; }
		}

		public string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public string comment
		{
			get { return m_comment; }
			set { m_comment = value; }
		}

		public int level
		{
			get { return m_level; }
			set { m_level = value; }
		}

		public string charaName
		{
			get { return m_charaName; }
			set { m_charaName = value; }
		}

		public int charaId
		{
			get { return m_charaId; }
			set { m_charaId = value; }
		}

		public int charaTypeId
		{
			get { return m_charaTypeId; }
			set { m_charaTypeId = value; }
		}

		public int charaLevel
		{
			get { return m_charaLevel; }
			set { m_charaLevel = value; }
		}

		public DateTime lastLoginTime
		{
			get { return m_lastLoginTime; }
			set { m_lastLoginTime = value; }
		}

	}
}
