/*
 * Describes a Photon battle room and reads it back. It names the custom-property keys, declares
 * the matching settings each subclass must supply (room options, player cap, retry count and
 * interval, and room filtering), and provides readers that pull typed values out of a Room's
 * CustomProperties. Subclasses build RoomOptions under these same key strings and the readers look
 * those keys up again, so a key must stay identical on both sides. GetBattleMatchingRoom combines
 * every reader's result into one BattleMatchingRoomInfo, which is cached on the instance and
 * overwritten by each call that passes a non-null room.
 */
using UnityEngine;
using System;
using ExitGames.Client.Photon;

namespace Lambda
{
    /// <summary>
    /// Photonルーム設定用
    /// </summary>
    public abstract class BattleMatchingParamBase
    {
        /// <summary>
        /// ルーム設定用のカスタムデータのkey値
        /// </summary>
        protected const string ROOM_PROPERTY_MATCHING_TYPE = "MatchingType";
        /// <summary>
        /// These strings are the keys that subclasses write into the room's custom properties and
        /// that the getters below read back, so renaming one changes which stored value is found.
        /// </summary>
        protected const string ROOM_PROPERTY_MASTER_DATA_VER = "MasterDataVer";
        protected const string ROOM_PROPERTY_BATTLE_ID = "BattleId";
        protected const string ROOM_PROPERTY_MAX_PLAYER_COUNT = "MaxPlayerCount";
        public const string ROOM_PROPERTY_PLAYER_HOST = "Player_Host";
        public const string ROOM_PROPERTY_PLAYER_GUEST = "Player_Guest";
        public const string ROOM_PROPERTY_IS_HOST_READY = "Player_Host_Ready";
        public const string ROOM_PROPERTY_IS_GUEST_READY = "Player_Guest_Ready";
        public const string ROOM_PROPERTY_HOST_COMMAND_INFO = "Player_Host_Cmd";
        public const string ROOM_PROPERTY_GUEST_COMMAND_INFO = "Player_Guest_Cmd";
        public const string ROOM_PROPERTY_BATTLE_PAUSE_TIME = "Battle_Play_Pause_Time";


        /// <summary>
        /// ルーム情報データ
        /// </summary>
        private BattleMatchingRoomInfo battleRoomInfo = null;

        /// <summary>
        /// マッチング種別
        /// </summary>
        public enum MatchingType
        {
            /// <summary>
            /// Rooms store a matching type as its member name through ToString, not as its number,
            /// so renaming a member changes which rooms are considered the same type.
            /// </summary>
            Normal = 0,
            JoinOnly = 1,
            CreateOnly = 2,
        }

        /// <summary>
        /// ルーム種別を取得
        /// </summary>
        public abstract MatchingType matchingType { get; }

        /// <summary>
        /// マッチング種別カテゴリ切り分け用
        /// </summary>
        public enum MatchingCategoryType
        {
            Default = 100,
        }

        /// <summary>
        /// ルーム種別を取得
        /// </summary>
        public abstract MatchingCategoryType matchingCategoryType { get; }

        /// <summary>
        /// ルーム詳細情報の取得
        /// </summary>
        public abstract RoomOptions createRoomOption { get; }

        /// <summary>
        /// ルームの最大人数
        /// </summary>
        public abstract byte maxPlayerCount { get; }

        /// <summary>
        /// マッチング試行回数  
        /// </summary>
        public abstract int tryMatchTimes { get; }

        /// <summary>
        /// マッチング試行間隔 
        /// </summary>
        public abstract float tryMatchWaitSeconds { get; }

        /// <summary>
        /// 自分が入れるルームをルームリストから検索して返す
        /// ルームがなければnullを返す
        /// </summary>
        public abstract RoomInfo FindMatchedRoomInfo(RoomInfo[] infoArray, string tryJoinRoomID);

        /// <summary>
        /// 指定のJoin試行対象のルームが自分の対戦できるルームかを返す
        /// </summary>
        public abstract bool IsMatchRoomInfo(RoomInfo info, string tryJoinRoomID);


        /// <summary>
        /// バトルマッチングルーム用の引数
        /// 基底はバトルID
        /// </summary>
        /// <param name="pBattleUserID">prefに設定した値を入れる</param>
        /// <param name="pBattleID">サーバーから設定してもらった値を入れる</param>
        public BattleMatchingParamBase(string pBattleUserID,long pBattleID)
        {
            // The battle user ID is the prefix of createRoomId, and the battle ID is the value
            // that room filtering compares against each room's battle ID property.
            this.battleUserId = pBattleUserID;
            this.battleId = pBattleID;
        }

  
        /// <summary>
        /// バトルユーザーのprefで使うuserID設定用
        /// </summary>
        public string battleUserId
        {
            get; protected set;
        }
    
        /// <summary>
        /// バトル結果情報に登録された同じ部屋情報に振り分けるbattleID
        /// </summary>
        public long battleId
        {
            get; protected set;
        }

        /// <summary>
        /// 自分がルームを作成したか
        /// </summary>
        public bool isCreateRoom
        {
            get; set;
        }

        /// <summary>
        /// Joinが失敗した回数
        /// 入れるルームが見つからなかった回数
        /// </summary>
        public int joinfailedTimes
        {
            get; set;
        }

        /// <summary>
        /// ルームリスト取得が失敗した回数
        /// </summary>
        public int getRoomTimes
        {
            get; set;
        }

        /// <summary>
        /// ルームの詳細データ
        /// </summary>
        protected RoomOptions roomOption
        {
            // Holds the options built on first access to a subclass's createRoomOption;
            // BattleMatchingParamNormal returns this same instance on every later read.
            get; set;

        }
    

        /// <summary>
        /// ルームの設定値を更新する場合にオーバーライド
        /// </summary>
        public virtual void ResetRoomCustomProperties()
        {
        }

        /// <summary>
        /// ルームの名前
        /// </summary>
        public string createRoomId
        {
            get
            {
                // A new name is produced on every read: the user ID, "_", then local time as 17
                // digits (4 for the year, 2 each for month, day, hour, minute and second, then 3
                // for milliseconds). Two reads within the same millisecond therefore give the same
                // name, and reads at different times give different names.
                return this.battleUserId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            }
        }
    
        // --- 以下はオブジェクトの各パラメータを取得するメソッド
        /// <summary>
        /// Roomオブジェクトからバトル情報を取得
        /// </summary>
        public int GetMyRoomBattleId(Room room)
        {
            // A battle ID stored as a long is read back through its text form, so it is returned
            // only when it fits in an int; a larger value comes back as 0.
            return GetRoomPropertyInt(room, ROOM_PROPERTY_BATTLE_ID);
        }

        /// <summary>
        /// Roomオブジェクトからマスターデータバージョンを取得
        /// </summary>
        public string GetMasterVersion(Room room)
        {
            if (room != null)
            {
                // The as cast gives null when the stored value is not a string, so a non-null room
                // can yield null while a null room yields string.Empty.
                return room.CustomProperties[ROOM_PROPERTY_MASTER_DATA_VER] as string;
            }
            return string.Empty;
        }

        /// <summary>
        /// Roomオブジェクトからマッチング種別を取得
        /// </summary>
        public string GetMatchingType(Room room)
        {
            if (room != null)
            {
                return room.CustomProperties[ROOM_PROPERTY_MATCHING_TYPE] as string;
            }
            return string.Empty;
        }

        /// <summary>
        /// 最大人数の取得
        /// </summary>
        public int GetMaxPlayerCount(Room room)
        {
            return GetRoomPropertyInt(room, ROOM_PROPERTY_MAX_PLAYER_COUNT);
        }

        /// <summary>
        /// ホストの情報を取得
        /// </summary>
        public PhotonUserInfo GetHostUser(Room room)
        {
            if (room != null)
            {
                string s = room.CustomProperties[ROOM_PROPERTY_PLAYER_HOST] as string;
                // The host entry is expected to hold JSON produced from a PhotonUserInfo; each
                // call deserializes it into a new object rather than returning a shared one.
                return UnityEngine.JsonUtility.FromJson<PhotonUserInfo>(s);
            }
            return null;
        }

        /// <summary>
        /// ゲストの情報を取得
        /// </summary>
        public PhotonUserInfo GetGuestUser(Room room)
        {
            if (room != null)
            {
                string s = room.CustomProperties[ROOM_PROPERTY_PLAYER_GUEST] as string;
                return UnityEngine.JsonUtility.FromJson<PhotonUserInfo>(s);
            }
            return null;
        }

        /// <summary>
        /// ホストの準備ができたかを取得 
        /// </summary>
        public int GetIsHostReady(Room room)
        {
            return GetRoomPropertyInt(room, ROOM_PROPERTY_IS_HOST_READY);
        }

        /// <summary>
        /// ゲストの準備ができたかを確認する
        /// </summary>
        public int GetIsGuestReady(Room room)
        {
            return GetRoomPropertyInt(room, ROOM_PROPERTY_IS_GUEST_READY);
        }

        /// <summary>
        /// プロパティーのキー値からint型を返却
        /// </summary>
        public int GetRoomPropertyInt(Room room, string propName)
        {
            if (room != null)
            {
                // Any stored type is converted through ToString and then int.TryParse, so an int,
                // a byte, a long within int range, or a numeric string all read as their number;
                // for example, a stored (byte)2 reads as 2.
                object value = room.CustomProperties[propName];
                string s = value != null ? value.ToString() : null;
                int result;
                if (!string.IsNullOrEmpty(s) && int.TryParse(s, out result))
                {
                    return result;
                }
                // 0 covers a missing, empty, non-numeric or out-of-range value, so it cannot be
                // told apart from a stored 0 such as the initial ready flags.
                return 0;
            }
            // -1 is returned only for a null room, which lets callers tell "no room" apart from
            // "no value".
            return -1;
        }

        /// <summary>
        /// ルーム情報から対戦ルーム用のデータを作成して返す
        /// </summary>
        public BattleMatchingRoomInfo GetBattleMatchingRoom(Room room)
        {
            // 返すデータがなければ作る
            if (this.battleRoomInfo == null)
            {
                // One instance is reused across calls, so a reference kept from an earlier call
                // changes when this method runs again.
                this.battleRoomInfo = new BattleMatchingRoomInfo();
            }
            // 作って返す
            if (room != null)
            {
                battleRoomInfo.roomName = room.Name;
                battleRoomInfo.maxPlayerCount = GetMaxPlayerCount(room);
                battleRoomInfo.matchingType = GetMatchingType(room);
                battleRoomInfo.battleId = GetMyRoomBattleId(room);
                battleRoomInfo.masterDataVer = GetMasterVersion(room);
                battleRoomInfo.host = GetHostUser(room);
                battleRoomInfo.guest = GetGuestUser(room);
                battleRoomInfo.isHostReady = GetIsHostReady(room);
                battleRoomInfo.isGuestReady = GetIsGuestReady(room);
            }
            // With a null room, the previous contents are returned unchanged, or a
            // default-initialised object if this is the first call.
            return battleRoomInfo;
        }
    }
}
