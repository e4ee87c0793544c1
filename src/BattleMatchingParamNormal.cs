/*
 * Implements the two-player "Normal" matching rules on top of BattleMatchingParamBase. When a room
 * is created, it builds one RoomOptions on first use that seeds the custom properties with initial
 * values and lists the identifying keys for the lobby. When joining, FindMatchedRoomInfo scans a
 * room list and returns the first room that IsMatchRoomInfo accepts. A room is accepted only if it
 * is open, has a free slot, has the requested name when one is given, does not have both host and
 * guest entries set, and stores the same matching type string, master data version and battle ID
 * as this instance. The retry count and interval are fixed at 2 attempts and 0.2 seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using ExitGames.Client.Photon;

namespace Lambda
{
    /// <summary>
    /// ノーマルマッチング用のクラス
    /// </summary>
    class BattleMatchingParamNormal : BattleMatchingParamBase
    {
        //========================================================================================//
        // コンストラクタ
        //========================================================================================//

        /// <summary>
        /// マッチング処理用のデータ
        /// ユーザーデータとバトルIDの設定
        /// </summary>
        /// <param name="pBattleUserID">ユーザー設定用のID</param>
        /// <param name="pBattleID">サーバー応答で決まるバトルID</param>
        public BattleMatchingParamNormal(string pBattleUserID, long pBattleID, object pOptionParam) :
            base(pBattleUserID, pBattleID)
        {
            // そのほかのデータ設定
            this.optionParam = pOptionParam;
        }

        //========================================================================================//
        // アクセッサ
        //========================================================================================//

        /// <summary>
        /// その他のマッチングオプション
        /// </summary>
        public object optionParam
        {
            get; private set;
        }

        /// <summary>
        /// ノーマルマッチングを行う対戦ルーム
        /// </summary>
        public override MatchingType matchingType
        {
            get
            {
                // The name "Normal" is the text written to the room's matching type property and
                // compared in IsMatchRoomInfo.
                return MatchingType.Normal;
            }
        }


        /// <summary>
        /// マッチングカテゴリ切り分け用
        /// </summary>
        public override MatchingCategoryType matchingCategoryType
        {
            get
            {
                return MatchingCategoryType.Default;
            }
        }

        /// <summary>
        /// マッチング試行回数
        /// </summary>
        public override int tryMatchTimes
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// マッチング試行間隔
        /// </summary>
        public override float tryMatchWaitSeconds
        {
            get
            {
                return 0.2f;
            }
        }

        /// <summary>
        /// ルーム詳細情報
        /// </summary>
        public override RoomOptions createRoomOption
        {
            get
            {
                // The options are built once and cached in roomOption, so the master data version
                // and battle ID are captured at first access; a later change to battleId through
                // its protected setter does not reach the cached options.
                if (this.roomOption == null)
                {
                    // マスターデータのバージョン
                    string masterVersion = BattleMatchingManager.GetMatchingMasterDataVersion();
                    // The battle ID goes in as a long and the player cap as a byte.
                    // IsMatchRoomInfo unboxes the battle ID with a (long) cast, so the stored type
                    // must stay long. Host and guest entries are lobby-visible but not seeded
                    // here, so they start absent. The command and pause entries are seeded but not
                    // lobby-visible, so room-list filtering cannot see them.
                    this.roomOption = new RoomOptions()
                    {
                        CustomRoomProperties = new ExitGames.Client.Photon.Hashtable
                            {
                                // マッチングタイプ
                                { ROOM_PROPERTY_MATCHING_TYPE, this.matchingType.ToString() },
                                // マスター
                                { ROOM_PROPERTY_MASTER_DATA_VER, masterVersion },
                                // バトルID
                                { ROOM_PROPERTY_BATTLE_ID, this.battleId },
                                // 最大参加人数
                                { ROOM_PROPERTY_MAX_PLAYER_COUNT, this.maxPlayerCount },
                                // ホストの準備ができたか
                                { ROOM_PROPERTY_IS_HOST_READY, 0 },
                                // ゲストの準備ができたか
                                { ROOM_PROPERTY_IS_GUEST_READY, 0 },

                                // ホストのコマンド情報
                                { ROOM_PROPERTY_HOST_COMMAND_INFO, null },
                                // ゲストのコマンド情報
                                { ROOM_PROPERTY_GUEST_COMMAND_INFO, null },

                                // バトル中ポーズ中かどうか
                                { ROOM_PROPERTY_BATTLE_PAUSE_TIME, 0 },
                            },
                        // Lobbyに表示する情報（キー）
                        CustomRoomPropertiesForLobby = new string[]
                            {
                                // マッチングタイプ
                                ROOM_PROPERTY_MATCHING_TYPE,
                                // マスターバージョン
                                ROOM_PROPERTY_MASTER_DATA_VER,
                                // バトルID
                                ROOM_PROPERTY_BATTLE_ID,
                                // 最大人数
                                ROOM_PROPERTY_MAX_PLAYER_COUNT,
                                // ホストの情報
                                ROOM_PROPERTY_PLAYER_HOST,
                                // ゲストの情報
                                ROOM_PROPERTY_PLAYER_GUEST,
                                // ホストの準備ができたか
                                ROOM_PROPERTY_IS_HOST_READY,
                                // ゲストの準備ができたか
                                ROOM_PROPERTY_IS_GUEST_READY,
                            },
                        // 最大人数
                        MaxPlayers = this.maxPlayerCount,
 
                    };
                }
                return this.roomOption;
            }
        }

        //========================================================================================//
        // パブリックメソッド
        //========================================================================================//

        /// <summary>
        /// ルーム情報を消して再起動した時にも使えるように
        /// </summary>
        public override void ResetRoomCustomProperties()
        {
        }

        /// <summary>
        /// ２人対戦用ルームの最大人数
        /// </summary>
        public override byte maxPlayerCount
        {
            get
            {
                // This value sets MaxPlayers and is also the limit in IsMatchRoomInfo, so only
                // rooms holding 0 or 1 players can pass that check.
                return 2;
            }
        }

        /// <summary>
        /// 設定ルーム種別にあった対戦ルームを返す
        /// 検索条件に合致したルーム情報を返す
        /// </summary>
        public override RoomInfo FindMatchedRoomInfo(RoomInfo[] roomInfos, string tryJoinRoomID)
        {
            // The rooms are scanned in array order and the first acceptable one is returned, so
            // the order of the list decides between several candidates; an empty array returns
            // null.
            for (int index = 0; index < roomInfos.Length; index++)
            {
                if (IsMatchRoomInfo(roomInfos[index], tryJoinRoomID))
                {
                    return roomInfos[index];
                }
            }
            return null;
        }

        /// <summary>
        /// ルーム情報の条件を満たすかの判定
        /// </summary>
        public override bool IsMatchRoomInfo(RoomInfo info, string tryJoinRoomID)
        {
            // 空データ
            if (info == null)
            {
                return false;
            }

            // Openでなければ参加不可
            if (!info.IsOpen)
            {
                return false;
            }

            // ルームの人数が入れなくなれば拒否
            if (info.PlayerCount >= this.maxPlayerCount)
            {
                // With the cap of 2, a room already holding 2 players is rejected and a room with
                // 1 player passes.
                return false;
            }

            // 指定ルームIDと異なるルームなら拒否
            if (!string.IsNullOrEmpty(tryJoinRoomID) && !info.Name.Equals(tryJoinRoomID))
            {
                // A null or empty tryJoinRoomID allows any room name; otherwise the name must
                // match exactly, case-sensitively.
                return false;
            }
          

            // ルーム情報にホストとゲスト情報が両方設定されていたら参加できない
            if (info.CustomProperties[ROOM_PROPERTY_PLAYER_HOST] != null &&
                 info.CustomProperties[ROOM_PROPERTY_PLAYER_GUEST] != null)
            {
                // A room with both host and guest entries set is treated as already paired, even
                // if its player count still shows a free slot.
                return false;
            }

            // ノーマルマッチングではありません
            string matchingType = info.CustomProperties[ROOM_PROPERTY_MATCHING_TYPE] as string;
            // A missing or non-string matching type value becomes null here and fails this
            // comparison.
            if (!this.matchingType.ToString().Equals(matchingType))
            {
                return false;
            }

            // マスターバージョン確認
            matchingType = (info.CustomProperties.ContainsKey(ROOM_PROPERTY_MASTER_DATA_VER) ?
                info.CustomProperties[ROOM_PROPERTY_MASTER_DATA_VER] as string : string.Empty);
            // The matchingType variable is reused here to hold the room's version. A room without
            // the version key compares string.Empty against the current version.
            if (matchingType != BattleMatchingManager.GetMatchingMasterDataVersion())
            {
                return false;
            }

            // バトルチェック
            long cacheBattleId = (long)info.CustomProperties[ROOM_PROPERTY_BATTLE_ID];
            // Only rooms whose battle ID equals this instance's battleId pass, so only players
            // built with the same battle ID end up matched together.
            if (cacheBattleId != this.battleId)
            {
                return false;
            }

            // すべてGOOD
            return true;
        }
    }
}
