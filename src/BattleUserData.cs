/*
 * Holds one side's battle data: profile fields, squad, general and deck heroes. Exactly one of
 * three setters fills it. SetPlayerUserData builds the local player's side, using per-episode
 * fixed squad data in offline battles. SetEnemyUserData_OFFLINE builds the enemy from master
 * placement data, and SetEnemyUserData_ONLINE builds it from the PvP start message. The
 * CreateBattleActorInfo overloads then build a BattleActorInfo for each sortie, with a guid made
 * from owner, deck index and a counter.
 */
using System;
using System.Collections.Generic;
using Lambda.Net;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// バトル時の部隊・兵士データ一式クラス
    /// </summary>
    public class BattleUserData
    {
        [SerializeField]
        private ARMY _army;
        [SerializeField]
        private string _name;
        [SerializeField]
        private int _level;
        [SerializeField]
        private string _region;
        [SerializeField]
        private int _arenaRate;
        [SerializeField]
        private string _arenaGradeName;
        [SerializeField]
        private SquadInfo _battleSquadInfo;
        [SerializeField]
        private string _generalActorObjID;
        [SerializeField]
        private HeroInfo _generalHeroInfo;
        [SerializeField]
        private List<int> _sortieCount = new List<int>();
        [SerializeField]
        private List<HeroInfo> _deckHeroInfos = new List<HeroInfo>();

        public void SetPlayerUserData()
        {
            GameManager gameManager = GameManager.getInstance;

            _name = gameManager.user.name;
            _region = gameManager.user.userHeadQuarters.baseName;
            _arenaRate = gameManager.user.userBaseInfo.arenaRate;
            _arenaGradeName = gameManager.master.GetArenaRankInfoByRank(gameManager.user.userBaseInfo.arenaRank).name;
            _level = gameManager.user.level;

            // Outside offline battles, squadData stays null, so the player's selected squad is
            // used.
            BattleSquadDatas.BattleSquadData squadData = null;
            //オフライン　チュートリアルはプレイヤーの部隊はサーバから指定されてるので、固定値取得に切り替える
            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE)
            {
                string episodeID = GameManager.getInstance.battleManager.nowBattleEpisodeID;
                squadData = GameManager.getInstance.scriptable.GetBattleSquadData(episodeID);
            }
            if (squadData != null)
            {
                _battleSquadInfo = SquadInfo.createHeroSquadInfo();
                // Each fixed hero is built from master data and marked isFixedDatas, and the first
                // entry becomes the general. This assumes squadDatas has at least one entry.
                for (int idx = 0; idx < squadData.squadDatas.Count; idx++)
                {
                    HeroInfo squadUnit = new HeroInfo();
                    squadUnit.updateHeroInfoByMaster(squadData.squadDatas[idx]);
                    squadUnit.isFixedDatas = true;
                    // The list is appended to and not cleared, so calling this setter twice on one
                    // instance duplicates the deck.
                    this._deckHeroInfos.Add(squadUnit);
                }
                _generalHeroInfo = _deckHeroInfos[0];
                _generalActorObjID = _generalHeroInfo.objectID;
            }
            else
            {
                _battleSquadInfo = gameManager.user.userSquadInfo.getSelectSquad();

                // Deck indices here follow the order of the selected squad's heroes.
                for (int deckIndex = 0; deckIndex < _battleSquadInfo.heros.Count; deckIndex++)
                {
                    _deckHeroInfos.Add(_battleSquadInfo.getHeroInfo(deckIndex));
                }
                _generalHeroInfo = _battleSquadInfo.getGeneralHeroInfo();
                _generalActorObjID = _generalHeroInfo.objectID;
            }
        }

        public void SetEnemyUserData_OFFLINE(string nowBattleEpisodeID)
        {
            // The dictionary indexer throws when the episode has no placement data.
            List<MasterEnemyPlaceInfo> enemyPlaceInfos = GameManager.getInstance.master.dicEnemyPlaceInfo[nowBattleEpisodeID];

            SquadInfo squad = SquadInfo.createEnemySquadInfo();

            bool isGenerealSearch = false;

            //エネブロから出現する兵科が設定された順に格納され、
            for (int idx = 0; idx < enemyPlaceInfos.Count; idx++)
            {
                // One enemy is created per placement entry in order, so a placement's index
                // becomes its deck index.
                squad.createEnemySquad(new string[] { enemyPlaceInfos[idx].enemyID });

                // If several entries are flagged as general, the last one wins. If none is
                // flagged, the name and general ID are left unchanged.
                if (enemyPlaceInfos[idx].generalFlag == true)
                {
                    isGenerealSearch = true;
                    squad.generalIndex = idx;
                }
            }

            if (isGenerealSearch)
            {
                _generalActorObjID = squad.GetEnemyGeneralInfo().objID;
                _name = squad.GetEnemyGeneralInfo().name;
            }

            _battleSquadInfo = squad;
        }

        public void SetEnemyUserData_ONLINE()
        {
            PvPBattleStartRcvMessage rcvMessage = BattleNetworkSystem.getInstance.pvpBattleStartRcvMessage;
            // When any part of the message is missing, an error is logged and every field stays as
            // it was.
            if (rcvMessage != null && rcvMessage.PvPBattleInfo != null && rcvMessage.PvPBattleInfo.Host != null && rcvMessage.PvPBattleInfo.Guest != null)
            {
                SquadInfo squad = SquadInfo.createEnemySquadInfo();
                squad.createEnemySquad_Online(rcvMessage);

                PvPBattleStartRcvMessage.PvPBattleStartSubMessage.PvpBattleUserSubMessage mySquadData = null;
                PvPBattleStartRcvMessage.PvPBattleStartSubMessage.PvpBattleUserSubMessage enemySquadData = null;

                long collectUserID = GameManager.getInstance.user.userInfo.userID;

                // The local user's ID is compared with the host and guest UIDs to decide which
                // side is the opponent.
                if (rcvMessage.PvPBattleInfo.Host.UID == collectUserID)
                {
                    mySquadData = rcvMessage.PvPBattleInfo.Host;
                    enemySquadData = rcvMessage.PvPBattleInfo.Guest;
                }
                else if (rcvMessage.PvPBattleInfo.Guest.UID == collectUserID)
                {
                    mySquadData = rcvMessage.PvPBattleInfo.Guest;
                    enemySquadData = rcvMessage.PvPBattleInfo.Host;
                }
                else
                {
                    Debug.LogError("PVPBattleStart中のユーザIDは不正な値です。");
                    return;
                }

                _region = enemySquadData.Address;
                _name = enemySquadData.Name;
                _level = enemySquadData.Level;
                // The leader index must be set before GetEnemyGeneralInfo is called two lines
                // below.
                squad.generalIndex = enemySquadData.LeaderIndex;
                _arenaRate = enemySquadData.ArenaRate;
                _arenaGradeName = GameManager.getInstance.master.GetArenaRankInfoByRank(enemySquadData.ArenaRank).name;

                _generalActorObjID = squad.GetEnemyGeneralInfo().objID;

                _battleSquadInfo = squad;
            }
            else
            {
                Debug.LogError("PVPBattleStartの処理データは不正なデータです。");
            }
        }

        public string name
        {
            get
            {
                return _name;
            }
        }

        public int level
        {
            get
            {
                return _level;
            }
        }

        public string region
        {
            get
            {
                return _region;
            }
        }

        public int arenaRate
        {
            get
            {
                return _arenaRate;
            }
        }

        public string arenaGradeName
        {
            get
            {
                return _arenaGradeName;
            }
        }

        public string generalActorObjID
        {
            get
            {
                return _generalActorObjID;
            }
            set
            {
                _generalActorObjID = value;
            }
        }

        public SquadInfo squadInfo
        {
            get
            {
                return _battleSquadInfo;
            }
        }

        public void InitSortieCount()
        {
        }

        public BattleActorInfo CreateBattleActorInfo(int deckIndex)
        {
            // Reads the user's currently selected squad rather than this instance's deck. The guid
            // becomes "ALLY_<characterID>_<count>"; for example, character "C10" with a count of 2
            // gives "ALLY_C10_2". _sortieCount must already have an entry at deckIndex.
            SquadInfo squadInfo = GameManager.getInstance.user.userSquadInfo.getSelectSquad();
            HeroInfo heroInfo = squadInfo.getHeroInfo(deckIndex);
            BattleActorInfo actorInfo = new BattleActorInfo(deckIndex, heroInfo);
            actorInfo.guid = ARMY.ALLY.ToString() + "_" + heroInfo.characterID + "_" + _sortieCount[deckIndex];
            actorInfo.deckIdx = deckIndex;
            return actorInfo;
        }

        /// <summary>コマンドから出撃情報を作る</summary>
        public BattleActorInfo CreateBattleActorInfo(int index, SortieCommand command)
        {
            BattleActorInfo actorInfo = null;
            // For ALLY the deck hero list is used; for any other army, the enemy squad list is
            // used.
            if (_army == ARMY.ALLY)
            {
                HeroInfo heroInfo = GetHeroInfo(command.actorDeckIndex);
                actorInfo = new BattleActorInfo(command.actorDeckIndex, heroInfo);
            }
            else
            {
                try
                {
                    EnemyInfo enmInfo = GetEnemyInfo(command.actorDeckIndex);
                    actorInfo = new BattleActorInfo(command.actorDeckIndex, enmInfo);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            // Example: owner ENEMY, deck index 3 and index 5 give "ENEMY_3_5".
            actorInfo.guid = command.owner + "_" + command.actorDeckIndex + "_" + index;
            actorInfo.deckIdx = command.actorDeckIndex;
            return actorInfo;
        }

        public HeroInfo GetHeroInfo(int deckIndex)
        {
            // Throws when deckIndex is outside the deck list.
            return _deckHeroInfos[deckIndex];
        }

        public EnemyInfo GetEnemyInfo(int deckIndex)
        {
            return squadInfo.enemys[deckIndex];
        }

        public HeroInfo GetGeneralHeroInfo()
        {
            return _generalHeroInfo;
        }

        public EnemyInfo GetGeneralEnemyInfo()
        {
            
            return squadInfo.GetEnemyGeneralInfo();
        }
    }
}
