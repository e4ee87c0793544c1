/*
 * Holds one player's data for use in a room. It can be built from a battle-start server message,
 * and the base class reads host and guest entries back from room properties with JsonUtility,
 * which is why the type is marked Serializable and uses public fields.
 */
using UnityEngine;
using Lambda.Net;

namespace Lambda
{
    /// <summary>
    /// ルーム内で利用するユーザー情報
    /// </summary>
    [System.Serializable]
    public class PhotonUserInfo
    {
        /// <summary>
        /// デッキ情報配列
        /// </summary>
        public string[] deckData;

        /// <summary>
        /// photonのPlayerID格納用
        /// </summary>
        public int photonPlayerID;
        /// <summary>
        /// ゲーム設定用ユーザーID
        /// </summary>
        public string battleUserID;
        /// <summary>
        /// サーバー通信データのユーザーID
        /// </summary>
        public long userID;
        /// <summary>
        /// ユーザー名
        /// </summary>
        public string userName;
        /// <summary>
        /// ユーザーレベル
        /// </summary>
        public int userLevel;
        /// <summary>
        /// リーダーカードのインデックス
        /// </summary>
        public int generalIndex;
        /// <summary>
        /// 地域を返す
        /// </summary>
        public string region;

        /// <summary>
        /// 文字列に変換
        /// </summary>
        public override string ToString()
        {
            string deckStrs = string.Empty;
            // Each deck entry is followed by ';', so {"7","9"} becomes "7;9;".
            for (int index = 0; index < deckData.Length; index++)
            {
                deckStrs = deckStrs + deckData[index] + ";";
            }
            return string.Format(" playerID={0}, userID={1}, userName={2}; userName={3}; \ndeckData={4}",
                photonPlayerID, userID, battleUserID, userName, deckStrs);
        }  

        /// <summary>
        /// PhotonUserInfoを作って返す
        /// </summary>
        public static PhotonUserInfo createPhotonUserInfo(PvPBattleStartRcvMessage.PvPBattleStartSubMessage.PvpBattleUserSubMessage battleStartRcvMessaage_User)
        {
            PhotonUserInfo pui = new PhotonUserInfo();
            PvPBattleStartRcvMessage.PvPBattleStartSubMessage.PvpBattleUserSubMessage bsrmsui = battleStartRcvMessaage_User;
            var deckHero = bsrmsui.DeckHero;
            pui.deckData = new string[deckHero.Count];
            for (int index = 0; index < deckHero.Count; index++)
            {
                // Each hero ID is stored in text form, giving one string per deck entry in the
                // message's order.
                pui.deckData[index] = bsrmsui.DeckHero[index].HeroID.ToString();
            }
            // photonPlayerID is set to int.MaxValue and battleUserID to an empty string; neither
            // is taken from the message.
            pui.photonPlayerID = int.MaxValue;
            pui.battleUserID = string.Empty;
            pui.userID = bsrmsui.UID;
            pui.userName = bsrmsui.Name;
            pui.userLevel = bsrmsui.Level;
            pui.generalIndex = bsrmsui.LeaderIndex;
            // region is filled from the message's Address field.
            pui.region= bsrmsui.Address;
            return pui;
        }

    }
}
