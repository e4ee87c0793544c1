/*
 * Holds one squad's data for either the player's side or the enemy side. Ally squads keep hero
 * ids, which are resolved to HeroInfo through the user's hero collection; enemy squads keep
 * EnemyInfo entries built from master data or from a PvP start message. The two factory methods
 * set the army and create the list that side uses. generalIndex picks the leader from whichever
 * list is in use. The force values are stored numbers that getForceRate turns into a 0 to 1 ratio.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda {

	[System.Serializable]
	public class SquadInfo {

		[SerializeField]
		ARMY m_army;			//陣営
		[SerializeField]
		List<long> m_heros;		//ヒーロー情報
		/// <summary>
		/// This field has no SerializeField attribute, so Unity does not save it with the others;
		/// only the hero factory creates the list.
		/// </summary>
		List<bool> m_heroEnables;		//編成画面用.有効性
		[SerializeField]
		string m_enemyid;		//エネミーID
		[SerializeField]
		List<EnemyInfo> m_enemys;	//敵兵情報一覧

		[SerializeField]
		int m_maxForce;			//軍備力上限
		[SerializeField]
		int m_nowForce;			//軍備力現在値
		[SerializeField]
		int m_generalIndex;
		public int generalIndex { 
			get => m_generalIndex;
			set => m_generalIndex = value; 
		}

		/// <summary>
		/// ヒーロー部隊情報の作成
		/// </summary>
		public static SquadInfo createHeroSquadInfo() {
			SquadInfo squad = new SquadInfo();
			squad.army = ARMY.ALLY;
			squad.heros = new List<long>();
			squad.m_heroEnables = new List<bool>();
			// Fills eight slots with id 0 and false flags, so the heros and heroEnables lists
			// start the same length and index by index.
			for (int i = 0; i < 8; i++) {
				squad.heros.Add(0);
				squad.heroEnables.Add(false);
			}
			return squad;
		}
		/// <summary>
		/// 敵部隊情報の作成
		/// </summary>
		public static SquadInfo createEnemySquadInfo() {
			return new SquadInfo {
				army = ARMY.ENEMY,
				enemys = new List<EnemyInfo>()
			};
		}

		/// <summary>
		/// 軍備力のクリア
		/// </summary>
		public void clearForce() {
			m_nowForce = 0;
			m_maxForce = 0;
		}

		/// <summary>
		/// 軍備力使用率 0〜1
		/// </summary>
		public float getForceRate() {
			// A zero maximum returns 0 instead of dividing, so a current force of 30 with a
			// maximum of 0 gives 0.
			if (Util.floatSafeEquals(m_maxForce ,0)) {
				return 0.0f;
			}
			float rate = (float)m_nowForce / (float)m_maxForce;
			// Caps the ratio, so a current force of 150 with a maximum of 100 gives 1.5, which is
			// cut to 1.
			if (rate > 1.0f) {
				rate = 1.0f;
			}
			return rate;
		}

		/// <summary>
		/// 現在の軍備力を取得
		/// </summary>
		public int calcTotalNowForce() {
			return m_nowForce;
		}

		/// <summary>
		/// 軍備力の最大値を取得
		/// </summary>
		public int calcTotalMaxForce() {
			return m_maxForce;
		}

		public HeroInfo getHeroInfo(int idx) {
			string log = "getHeroInfo => heross {";
			for (int i = 0; i < m_heros.Count; i++) {
				log += $"index: {i} id: {m_heros[i]}|";
			}
			// Logs every slot's id before the lookup, and reads m_heros[idx] here, so idx must be
			// inside the list.
			Debug.Log(log + "}  get heroID = " + m_heros[idx]);
			
			return GameManager.getInstance.user.userHeroInfo.getHero(m_heros[idx]);
			
		}

		/// <summary>
		/// 部隊長のHeroInfoを返す
		/// </summary>
		public HeroInfo getGeneralHeroInfo()
		{
			// An index at or past the end returns null rather than throwing.
			if (heros.Count <= m_generalIndex)
			{
				return null;
			}

			return GameManager.getInstance.user.userHeroInfo.getHero(m_heros[m_generalIndex]);
		}
		/// <summary>
		/// 敵兵情報の作成
		/// </summary>
		public void createEnemySquad(params string[] ids) {
			this.army = ARMY.ENEMY;
			MasterGameInfo masterInfo = GameManager.getInstance.master;
			Dictionary<string, MasterEnemyInfo> enemyInfo = masterInfo.dicEnemyInfo;
			for (int i = 0; i < ids.Length; i++) {
				// Each id must be a key in dicEnemyInfo. New entries are appended after any
				// existing ones, so enemys must already exist, as createEnemySquadInfo ensures.
				EnemyInfo enemy = EnemyInfo.createEnemyInfo(enemyInfo[ids[i]]);
				m_enemys.Add(enemy);
			}
		}

		public void createEnemySquad_Online(Net.PvPBattleStartRcvMessage message) {
			Net.PvPBattleStartRcvMessage.PvPBattleStartSubMessage.PvpBattleUserSubMessage enemyUserData = null;
			// Finds the opponent by matching this user's id against the host and guest UIDs. If
			// neither matches, it logs an error and returns before the army or the enemy list is
			// touched.
			long selfUserID = GameManager.getInstance.user.userInfo.userID;
			if (message.PvPBattleInfo.Host.UID == selfUserID) {
				//Hostなので敵はGuest;
				enemyUserData = message.PvPBattleInfo.Guest;
				Debug.Log("Use guest data for enemy data.");
			}else if (message.PvPBattleInfo.Guest.UID == selfUserID) {
				//Guestなので敵はHost
				enemyUserData = message.PvPBattleInfo.Host;
				Debug.Log("Use host data for enemy data.");
			}else {
				Debug.LogError("No Self PVPBattle UserData for Use.");
				return;
			}
			this.army = ARMY.ENEMY;
			MasterGameInfo masterInfo = GameManager.getInstance.master;
			// Enemy entries are built only for ONLINE battles; for other battle types the army
			// becomes ENEMY and no entries are added.
			if(GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE) {
				Dictionary<string, MasterCharacterInfo> enemyInfo = masterInfo.dicCharacterInfo;
				Dictionary<long, EquipItemInfo> enemyEquipDic = new Dictionary<long, EquipItemInfo>();
				// EquipmentItemData 事前に敵に設定されている装備データを登録しておく.
				for (int i = 0; i < enemyUserData.UserEquipment.Count; i++) {
					EquipItemInfo tmp = enemyUserData.UserEquipment[i].toEquipItemInfo();
					// Dictionary.Add throws if two equipment entries share a guid.
					enemyEquipDic.Add(tmp.guid, tmp);
				}
				// HeroData ヒーローの情報+ヒーローごとの装備情報を取得.
				for (int i = 0; i < enemyUserData.DeckHero.Count; i++) {
					string enemy_id = enemyUserData.DeckHero[i].HeroID.ToString();
					EquipItemInfo[] enemyEquip_HeroByOrder = new EquipItemInfo[enemyUserData.DeckHero[i].UserEquipmentIDs.Count];
					// A guid not found in the enemy's equipment leaves that array slot null, which
					// keeps positions aligned with UserEquipmentIDs.
					for(int j= 0; j < enemyEquip_HeroByOrder.Length; j++) {
						long equipGuid = enemyUserData.DeckHero[i].UserEquipmentIDs[j];
						if (!enemyEquipDic.ContainsKey(equipGuid)) {
							continue;
						}
						enemyEquip_HeroByOrder[j] = enemyEquipDic[equipGuid];
					}
					// The boolean passed is true when AwakeNum is 5 or more. HeroID is turned into
					// a string so it can key dicCharacterInfo.
					EnemyInfo enemy = EnemyInfo.createEnemyInfo(enemyInfo[enemy_id], enemyUserData.DeckHero[i].AwakeNum >= 5, enemyUserData.DeckHero[i].Level, enemyEquip_HeroByOrder);
					Debug.Log("add enemyID =" + enemy_id + " | enemyInfo == null ? " + (enemy == null));
					m_enemys.Add(enemy);
				}
			}
		}

		public void SetGeneralIndex( int index ) {
			this.m_generalIndex = index;
		}

		public EnemyInfo GetEnemyGeneralInfo() {
			// This uses the same bound check as getGeneralHeroInfo, but on the enemy list.
			if ( enemys.Count <= m_generalIndex ) {
				return null;
			}
			return enemys[ m_generalIndex ];
		}

		/// <summary>
		/// バトル開始時の部隊の平均アクティベートコストを算出
		/// </summary>
		public float GetCostAverage() {
			// Empty or unresolved slots add nothing to the total but still count in the divisor;
			// for example, eight slots holding heroes of cost 4 and 6 give 10 / 8 = 1.25.
			float heroCount = heros.Count;
			float totalCost = 0f;
			for ( int i = 0; i < heroCount; i++ ) {
				HeroInfo heroInfo = this.getHeroInfo( i );
				if ( heroInfo != null ) {
					totalCost += heroInfo.activateCost;
				}
			}
			return totalCost / heroCount;
		}

		public bool DeckInFixedHero( string characterID ) {
			bool flag = false;
			// Stops at the first hero whose characterID matches. Each slot goes through
			// getHeroInfo, so every check also writes a log line.
			for ( int i = 0; i < heros.Count; i++ ) {
				HeroInfo heroInfo = this.getHeroInfo( i );
				if ( heroInfo != null && heroInfo.characterID == characterID ) {
					flag = true;
					break;
				}
			}
			return flag;
		}

		public ARMY army {
			get { return m_army; }
			set { m_army = value; }
		}
		public List<long> heros {
			get { return m_heros; }
			set { m_heros = value; }
		}
		public List<bool> heroEnables { 
			get { return m_heroEnables; }
			set { m_heroEnables = value; }
		}
		public List<EnemyInfo> enemys {
			get { return m_enemys; }
			set { m_enemys = value; }
		}

		public int maxForce {
			get { return m_maxForce; }
			set { m_maxForce = value; }
		}
		public int nowForce {
			get { return m_nowForce; }
			set { m_nowForce = value; }
		}
	}
}
