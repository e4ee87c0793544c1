/*
 * Groups four separate lists of UserFriendInfo entries under one object. Each property hands out
 * or replaces the live list reference, so a caller that adds to a returned list changes this
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	[System.Serializable]
	public class UserFriendListInfo 
	{
		private List<UserFriendInfo> m_userFriendList;
		private List<UserFriendInfo> m_userFriendApplyingList;
		private List<UserFriendInfo> m_userFriendApprovalList;
		private List<UserFriendInfo> m_userFriendSearchList;

		/// <summary>
		/// All four lists are created here, so a new instance returns no null list until a setter
		/// stores null.
		/// </summary>
		public UserFriendListInfo()
		{
			m_userFriendList = new List<UserFriendInfo>();
			m_userFriendApplyingList = new List<UserFriendInfo>();
			m_userFriendApprovalList = new List<UserFriendInfo>();
			m_userFriendSearchList = new List<UserFriendInfo>();
		}

		public List<UserFriendInfo> userFriendList
		{
			get { return m_userFriendList; }
			set { m_userFriendList = value; }
		}

		public List<UserFriendInfo> userFriendApplyingList
		{
			get { return m_userFriendApplyingList; }
			set { m_userFriendApplyingList = value; }
		}

		public List<UserFriendInfo> userFriendApprovalList
		{
			get { return m_userFriendApprovalList; }
			set { m_userFriendApprovalList = value; }
		}

		public List<UserFriendInfo> userFriendSearchList
		{
			get { return m_userFriendSearchList; }
			set { m_userFriendSearchList = value; }
		}

	}
}
