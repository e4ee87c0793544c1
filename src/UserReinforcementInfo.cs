/*
 * Describes one reinforcement entry: an id and name exposed as reinforcementId and
 * reinforcementName, a level, a list of UserEquipCharacterInfo, and selected and friend flags. The
 * constructor sets zero, an empty string, an empty list and false, and each property reads or
 * writes its field directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	[System.Serializable]
	public class UserReinforcementInfo : DataInfoBase
	{
		private int m_id;
		private string m_name;
		private int m_level;
		private List<UserEquipCharacterInfo> m_equipCharactorInfoList;
		private bool m_selectedFlg;
		private bool m_friendFlg;

		public UserReinforcementInfo()
		{
			m_id = 0;
			m_name = string.Empty;
			m_level = 0;
			// Created empty so equipCharactorInfoList is not null on a fresh instance.
			m_equipCharactorInfoList = new List<UserEquipCharacterInfo>();
			m_selectedFlg = false;
			m_friendFlg = false;
		}

		public int reinforcementId
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string reinforcementName
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int level
		{
			get { return m_level; }
			set { m_level = value; }
		}

		public List<UserEquipCharacterInfo> equipCharactorInfoList
		{
			get { return m_equipCharactorInfoList; }
			set { m_equipCharactorInfoList = value; }
		}

		public bool selectedFlg
		{
			get { return m_selectedFlg; }
			set { m_selectedFlg = value; }
		}

		public bool friendFlg
		{
			get { return m_friendFlg; }
			set { m_friendFlg = value; }
		}
	}
}
