/*
 * Holds briefing data: the story in progress, a win flag, and a list of character groups appended
 * one list at a time and read back by index.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Lambda
{
	[System.Serializable]
	public class UserBriefingInfo:DataInfoBase
	{
		private OnProgressStoryInfo m_onProgressStoryInfo;
		private List<List<UserEquipCharacterInfo>> m_userEquipCharacterInfoList;
		private bool m_isWin;

		public UserBriefingInfo():base()
		{
			m_onProgressStoryInfo = new OnProgressStoryInfo ();
			m_userEquipCharacterInfoList = new List<List<UserEquipCharacterInfo>>();
			m_isWin = false;
		}

		public OnProgressStoryInfo onProgressStoryInfo{
			get {
				return m_onProgressStoryInfo;
			}
			set {
				m_onProgressStoryInfo = value;
			}
		}

		public int userEquipCharacterInfoListCount{
			get{ 
				return m_userEquipCharacterInfoList.Count;
			}
		}

		/// <summary>
		/// The index must be below userEquipCharacterInfoListCount or the List indexer throws.
		/// </summary>
		public List<UserEquipCharacterInfo> GetEquipCharacterInfoList(int index){
			return m_userEquipCharacterInfoList [index];
		}

		public bool isWin {
			get {
				return m_isWin;
			}
			set {
				m_isWin = value;
			}
		}

		/// <summary>
		/// Appends a new group rather than replacing one, so each call raises the count by one; the
		/// list is kept by reference, so later changes to it show here.
		/// </summary>
		public void SetEquipCharacterInfoList (List<UserEquipCharacterInfo> userEquipCharacterInfoList){
			m_userEquipCharacterInfoList.Add (userEquipCharacterInfoList);
		}
	}
}
