using System;

namespace Lambda
{
    /// <summary>
    /// バトルマッチングルームの情報
    /// </summary>
    [System.Serializable]
    public class BattleMatchingRoomInfo
    {
        /// <summary>
        /// マッチングした時間
        /// </summary>
        public string matchingTime = null;
        /// <summary>
        /// ルーム名
        /// </summary>
        public string roomName = null;
        /// <summary>
        /// マッチング種別
        /// </summary>
        public string matchingType = null;
        /// <summary>
        /// マスターデータのバージョン
        /// </summary>
        public string masterDataVer = null;
        /// <summary>
        /// ルームの最大人数
        /// </summary>
        public int maxPlayerCount = 0;
        /// <summary>
        /// ルームと対応するBattleId
        /// </summary>
        public int battleId = 0;
        /// <summary>
        /// ホスト側の情報
        /// </summary>
        public PhotonUserInfo host = null;
        /// <summary>
        /// ゲスト側の情報
        /// </summary>
        public PhotonUserInfo guest = null;
        /// <summary>
        /// ホストの準備ができたか
        /// </summary>
        public int isHostReady = 0;
        /// <summary>
        /// ゲストの準備ができたか
        /// </summary>
        public int isGuestReady = 0;

        /// <summary>
        /// 同じデータである
        /// </summary>
        public bool IsSameData(BattleMatchingRoomInfo compareData, bool isOutputLog = false)
        {
            // Host and guest are compared on their own as well as inside the whole object, so a
            // difference in either player's profile makes the result false.
            bool isSameHost = CompareUtility.Compare_Simple(this.host, compareData.host, isOutputLog);
            bool isSameGuest = CompareUtility.Compare_Simple(this.guest, compareData.guest, isOutputLog);

            // compareData must not be null; its fields are read without a check.
            bool isSameRoom = CompareUtility.Compare_Simple(this,compareData,isOutputLog);

            return isSameHost && isSameGuest && isSameRoom ;
        }
    }
}
