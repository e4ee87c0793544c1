/*
 * Message bodies exchanged with the game server, each marked Serializable so JsonUtility can read
 * or write their public fields. The profile and tutorial receive types also have methods that copy
 * received values into the user state on GameManager.getInstance.user. The option, tutorial-send
 * and item types only hold fields, and GameOptionSubMessage is shared by the option send and
 * receive messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda.Net
{
    /************************
     * User
     ************************/
    //プロフィール編集リクエスト
    [Serializable()]
    public class UpdateProfilRcvMessage : BaseMessageDto
    {
        /// <summary>
        /// Values to apply to the local user; UpdateUserInfo is called on this inner object, not on
        /// the outer message.
        /// </summary>
        public UserProfilSubMessage UserProfils;
        /// <summary>
        /// プロフィール編集
        /// </summary>
        [Serializable()]
        public class UserProfilSubMessage
        {
            public string Name;
            public string Comment;
            public long FaviorHeroID;
            public bool FaviorIsAwaken;

            /// <summary>
            /// Copies only the fields the server filled. An empty Name or Comment keeps the old
            /// value, and a FaviorHeroID of 0 or less leaves both favorite fields unchanged, so the
            /// awaken flag is applied only together with a positive ID. For example, ID 12 with
            /// FaviorIsAwaken true sets both fields, while ID 0 sets neither. An exception at any
            /// step ends the update without a report, and any assignments already made stay in
            /// place.
            /// </summary>
            public void UpdateUserInfo()
            {
                UserInfo userInfo = GameManager.getInstance.user.userInfo;
                UserBasicInfo userBaseInfo = GameManager.getInstance.user.userBaseInfo;
                UserHeroInfo userHeroInfo = GameManager.getInstance.user.userHeroInfo;

                try
                {
                    if (!string.IsNullOrEmpty(Name))
                    {
                        userInfo.userName = Name;
                    }
                    if(!string.IsNullOrEmpty(Comment))
                    {
                        userBaseInfo.userComment = Comment;
                    }
                    if(FaviorHeroID>0)
                    {
                        userHeroInfo.favoriteCharaId = FaviorHeroID;
                        userHeroInfo.favoriteHeroIsAwaken = FaviorIsAwaken;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
    /************************
     * Option
     ************************/
    // 設定 DBの情報
    [Serializable()]
    public class GameOptionSubMessage
    {
        public bool AutoSaleEquipment1;
        public bool AutoSaleEquipment2;
        public bool AutoSaleEquipment3;
        public bool AutoSaleEquipment4;
        public bool AutoSaleEquipment5;
        public bool AutoSaleHero1;
        public bool AutoSaleHero2;
        public bool AutoSaleHero3;
        public bool AutoSaleHero4;
        public bool AutoSaleHero5;
        public bool AutoReloadHere;
        public bool NotifyMoneyMax;
        public bool NotifyProvisionsMax;
        public bool NotifyFacilityUpdate;
        public bool NotifyEventOpen;
        public bool NotifyWeeklyEventOpen;
    }
    //設定 サーバ側に送る情報
    [Serializable()]
    public class SetGameOptionSendMessage : BaseMessageDto
    {
        public GameOptionSubMessage GameOption;
    }

    //設定 サーバから受け取る情報
    [Serializable()]
    public class GetGameOptionRcvMessage : BaseMessageDto
    {
        public GameOptionSubMessage GameOption;
    }

    /// <summary>
    /// チュートリアル情報
    /// </summary>
    [Serializable()]
    public class GetTutorialStatusRcvMessage : BaseMessageDto
    {
        /// <summary>
        /// One entry per tutorial; each TutorialID is matched against TUTORIAL enum names, ignoring
        /// case.
        /// </summary>
        public List<TutrialStatusSubMessage> TutorialStatus;

        /// <summary>
        /// サーバから返ってきたチュートリアル情報を更新
        /// </summary>
        public void updateUserInfo()
        {
            // A null list changes nothing. Each entry is parsed and stored on its own, so an ID
            // that is not a TUTORIAL name throws inside the try and only that entry is skipped
            // while the loop goes on.
            if (TutorialStatus != null)
            {
                foreach (TutrialStatusSubMessage tss in TutorialStatus)
                {
                    try
                    {
                        TUTORIAL tutorial = (TUTORIAL)Enum.Parse(typeof(TUTORIAL), tss.TutorialID, true);
                        int status = tss.Status;
                        GameManager.getInstance.user.setTutorialStatus(tutorial, status);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        [Serializable()]
        public class TutrialStatusSubMessage
        {
            public string TutorialID;
            public int  Status;
        }
    }

    [Serializable()]
    public class SetTutorialSendMessage : BaseMessageDto
    {
        public string TutorialID;
        public int  Status;
    }
    #region "アイテム"
    [Serializable()]
    public class UseItemSendMessage : BaseMessageDto
    {
        public long UserItemID;
        public long TargetID;
    }
    [Serializable()]
    public class UseItemRcvMessage : BaseMessageDto
    {
        public ItemSubMessage UserItem;
    }
    #endregion
}
