/*
 * Describes one building on the battlefield, such as a castle, fort or door, with its side, kind,
 * position in the build list and force values. The static factories start from createBuildInfo and
 * name the building. For castles and forts they pass it to the master data, which returns the
 * object used from then on, with stats chosen by side and battle type. Kind and index are written
 * after that lookup, so the factories decide them whatever the lookup returns.
 */
namespace Lambda
{
	using System;
	using UnityEngine;

	[Serializable]
	public class BuildInfo
	{
		/// <summary>
		/// Only the fields marked SerializeField, army, index and name, are saved by Unity's
		/// serializer; the other private fields are not.
		/// </summary>
		[SerializeField]
		private ARMY m_army;
		private string m_id;
		private int m_type;   // Castle, Fort, Door, Towerの順に振り分けていくぞ！index管理にも気をつけろよ！
		[SerializeField]
		private int m_index;	// Buildsに何番目にあるのか
		[SerializeField]
		private string m_name;
		private int m_nowForce, m_maxForce;
		private int m_attack;
		private Vector3 m_position;
		private string m_description;

		public BuildInfo()
		{
			m_id = "0";

			m_type = 0;

			m_name = string.Empty;
			m_index = 0;

			m_position = Vector3.zero;

			// A building that gets no master lookup, such as a door, keeps force 100 of 100.
			m_nowForce = m_maxForce = 100;
		}

		public ARMY army
		{
			get { return m_army; }
			set { m_army = value; }
		}
		public int index
		{
			get { return m_index; }
			set { m_index = value; }
		}
		public string id
		{
			get { return m_id; }
			set { m_id = value; }
		}
		public int type
		{
			get { return m_type; }
			set { m_type = value; }
		}
		public string name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		public int nowForce
		{
			get { return m_nowForce; }
			set { m_nowForce = value; }
		}
		public int maxForce
		{
			get { return m_maxForce; }
			set { m_maxForce = value; }
		}
		public int attack
		{
			get { return m_attack; }
			set { m_attack = value; }
		}
		public Vector3 position
		{
			get { return m_position; }
			set { m_position = value; }
		}
		public string description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		public static BuildInfo createBuildInfo(ARMY type, string id)
		{
			BuildInfo createInfo = new BuildInfo()
			{
				id = id,
				army = type
			};

			return createInfo;
		}
		public static BuildInfo createBuildCastleInfo(ARMY type, int i, string id, Vector3 pos)
		{
			BuildInfo createInfo = createBuildInfo(type, id);

			createInfo.name = "城";

			// Allied castles use the player's level; enemy castles use the rival player's level in
			// an online battle and the current battle setting's headquarters data otherwise. The
			// castle factory passes true here, the fort factory false.
			if (type == ARMY.ALLY)
			{
				createInfo = GameManager.getInstance.master.setUserLevelBuildInfo(GameManager.getInstance.user.level, createInfo, true);
			}
			else
			{
				if (GameManager.getInstance.battleManager.battleType == Lambda.BATTLETYPE.ONLINE)
				{
					Lambda.Net.PvPBattleStartRcvMessage.PvPBattleStartSubMessage.PvpBattleUserSubMessage rivalRcvMessage = null;

					rivalRcvMessage = BattleNetworkSystem.getInstance.GetRivalRcvMessage();
					createInfo = GameManager.getInstance.master.setUserLevelBuildInfo(rivalRcvMessage.Level, createInfo, true);

				}
				else
				{
					createInfo = GameManager.getInstance.master.setEnemyHqInfo(GameManager.getInstance.battleManager.nowBattleSettingID, createInfo, true);
				}
			}

			// Kind 0 is castle, 1 fort, 2 door, matching the order given on m_type.
			createInfo.type = 0;
			createInfo.index = i;
			return createInfo;
		}
		public static BuildInfo createBuildFortInfo(ARMY type, int i, string id, Vector3 pos)
		{
			BuildInfo createInfo = createBuildInfo(type, id);

			createInfo.name = "砦";

			if (type == ARMY.ALLY)
			{
				createInfo = GameManager.getInstance.master.setUserLevelBuildInfo(GameManager.getInstance.user.level, createInfo, false);
			}
			else
			{
				if (GameManager.getInstance.battleManager.battleType == Lambda.BATTLETYPE.ONLINE)
				{
					Lambda.Net.PvPBattleStartRcvMessage.PvPBattleStartSubMessage.PvpBattleUserSubMessage rivalRcvMessage = null;

					rivalRcvMessage = BattleNetworkSystem.getInstance.GetRivalRcvMessage();
					createInfo = GameManager.getInstance.master.setUserLevelBuildInfo(rivalRcvMessage.Level, createInfo, false);
				}
				else
				{
					createInfo = GameManager.getInstance.master.setEnemyHqInfo(GameManager.getInstance.battleManager.nowBattleSettingID, createInfo, false);
				}
			}

			createInfo.type = 1;
			createInfo.index = i;
			return createInfo;
		}
		public static BuildInfo createBuildDoorInfo(ARMY type, int i, string id, Vector3 pos)
		{
			BuildInfo createInfo = createBuildInfo(type, id);

			createInfo.name = "扉";

			createInfo.type = 2;
			createInfo.index = i;
			return createInfo;
		}

		public string debugInfo()
		{
			string info = "-> ";

			// For a building with id 0, name 城 and no description this gives "-> 0 : 城, , ", since
			// a null description joins as empty text.
			info += m_id + " : ";
			info += m_name + ", ";
			info += m_description + ", ";

			return info;
		}
	}
}
