/*
 * Defines the serializable message shapes the client exchanges with its server, and a few helpers
 * that turn received shapes into the game's own info objects. Every class is marked Serializable
 * and uses public fields, which is what Unity's JsonUtility reads and writes; properties are
 * skipped by it. Because of that, times arrive as strings and are parsed through Util helpers only
 * when a getter or converter runs. Converters such as toUserNewsInfo, ToShopItemInfo and
 * toEquipItemInfo build new objects. UpdateUserInfo and UpdateUserData instead write straight into
 * the user state reached through GameManager.getInstance, so that user object must exist before
 * either is called.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace Lambda
{
  namespace Net
  {
    [System.Serializable]
    public class UpdateCurrentPositionRcvMessage : BaseMessageDto
    {
      /// <summary>
      /// Declares no fields of its own and takes all of them from
      /// SearchRcvMessage.SearchResultSubMessage. A search result carried in a position update
      /// therefore has the same shape as one from a search reply.
      /// </summary>
      [System.Serializable]
      public class SearchResultSubMessage : SearchRcvMessage.SearchResultSubMessage { }
      public List<SearchResultSubMessage> SearchResult;
      /// <summary>
      /// Reuses the shared PosSubMessage type for each position, so it parses the same way wherever
      /// positions appear.
      /// </summary>
      public List<PosSubMessage> GachaPos;
    }
    [System.Serializable]
    public class ExecGachaSendMessage : BaseMessageDto
    {
      public string GachaID;
      public string GachaDetailID;
      public double SWLat;
      public double SWLon;
      public double NELat;
      public double NELon;
    }
    [System.Serializable]
    public class ExecGachaRcvMessage : BaseMessageDto
    {
      /// <summary>
      /// Holds one draw result in three parts: which reward was picked, the item that was placed,
      /// and where it was placed.
      /// </summary>
      [System.Serializable]
      public class ExecGachaSubMessage
      {
        [System.Serializable]
        public class RewardInfoMessage
        {
          public Int32 RewardType;
          public Int32 RewardIndex;
        }
        public RewardInfoMessage RewardInfo;
        public ItemSubMessage PlacedItem;
        public PosSubMessage Pos;
      }
      /// <summary>
      /// Holds one ExecGachaSubMessage per result in the reply.
      /// </summary>
      public List<ExecGachaSubMessage> GachaResult;
    }
    [System.Serializable]
    public class GetGachaRateSendMessage : BaseMessageDto
    {
      public string GachaID;
      public string GachaDetailID;
    }
    [System.Serializable]
    public class GetGachaRateRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class RarityRateSubMessage
      {
        public Int32 Rarity;
        public double Rate;
      }
      [System.Serializable]
      public class ItemRateSubMessage
      {
        public Int32 ItemCategory;
        public string ItemID;
        public double Rate;
      }
      /// <summary>
      /// Holds one titled rate table, which splits the odds two ways: by rarity and by single item.
      /// </summary>
      [System.Serializable]
      public class RateSubMessage
      {
        public string Title;
        public List<RarityRateSubMessage> RarityRate;
        public List<ItemRateSubMessage> ItemRate;
      }
      /// <summary>
      /// Holds several rate tables, each with its own Title, rather than one flat list.
      /// </summary>
      public List<RateSubMessage> GachaRate;
    }
    /// <summary>
    /// Carries the same two ID fields as GetGachaRateSendMessage. The class name is kept exactly as
    /// written, so code that refers to it by name must use this spelling.
    /// </summary>
    [System.Serializable]
    public class GetLastGachaResutlSendMessage : BaseMessageDto
    {
      public string GachaID;
      public string GachaDetailID;
    }
    [System.Serializable]
    public class GetGachaListRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class GachaDataSubMessage
      {
        public string GachaID;
        public string GachaDetailID;
        public string Name;
        public string CurrencyItemID;
        public Int32 Price;
        public Int32 Step;
        public Int32 Priority;
        public Boolean ShareFlg;
        public Int32 DrawTimes;
        public string WarningLabel;
        /// <summary>
        /// StartTime and EndTime stay as raw strings here. Unlike the news and shop messages, this
        /// class has no parsing getters, so callers must parse them themselves.
        /// </summary>
        public string StartTime;
        public string EndTime;
      }
      public List<GachaDataSubMessage> GachaData;
    }

    /// <summary>
    /// Outer envelope with three string fields. Body is a string and not a typed object, so any
    /// message class in this file must be turned into text on its own before it is placed there.
    /// </summary>
    [System.Serializable]
    public class SendMessage
    {
      public string Kind;
      public string ID;
      public string Body;

      public override string ToString()
      {
        // string.Format prints a null field as empty text. Kind "Login", ID null and Body "{}"
        // give "Kind::Login,ID::,Body::{}".
        return string.Format("Kind::{0},ID::{1},Body::{2}", Kind, ID, Body);
      }
    }

    /// <summary>
    /// Extends the envelope with an error code and SystemMessage. SystemMessage is kept as raw JSON
    /// text and is parsed on demand by systemMessage.
    /// </summary>
    [System.Serializable]
    public class RcvMessage : SendMessage
    {
      public string ErrorCD;
      public string SystemMessage;

      [System.Serializable]
      public class AppVersionMessage
      {
        public string Version;
        public bool IsCritical;
        public string DownloadURL;
      }

      [System.Serializable]
      public class MaintenanceInfoMessage
      {
        public bool IsMaintenance;
        public string StartTime;
        public string EndTime;
        public string Message;

        /// <summary>
        /// These getters parse on every read and pass a default DateTime as the fallback argument
        /// to Util.TryParseToDateTime.
        /// </summary>
        public DateTime startTime { get { return Util.TryParseToDateTime(StartTime, new DateTime()); } }
        public DateTime endTime { get { return Util.TryParseToDateTime(EndTime, new DateTime()); } }
      }

      [System.Serializable]
      public class SystemSubMessage
      {
        public AppVersionMessage AppVersion;
        public MaintenanceInfoMessage MaintenanceInfo;
      }

      /// <summary>
      /// Runs JsonUtility.FromJson on each access and returns a new SystemSubMessage every time.
      /// Edits made to the returned object are not kept, and a caller that reads it often should
      /// hold on to one result.
      /// </summary>
      public SystemSubMessage systemMessage { get { return JsonUtility.FromJson<SystemSubMessage>(SystemMessage); } }

      public override string ToString()
      {
        // Adds ErrorCD after ID and leaves SystemMessage out of the text.
        return string.Format("Kind::{0},ID::{1},ErrorCD::{2}, Body::{3}", Kind, ID, ErrorCD, Body);
      }
    }

    [System.Serializable]
    public class GetNewsListRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class NewsListSubMessage
      {
        public string NewsID;
        public int Priority;
        public int Category;
        public string Banner;
        public int BannerPriority;
        public string Title;
        public string DispFrom;   // ニュース一覧に表示されるお知らせ
        public string DispTo;     // ニュース一覧に表示されるお知らせ
        public string StartTime;  // バナー表示に表示されるお知らせ
        public string EndTime;    // バナー表示に表示されるお知らせ
        public string DispNewLimit;
        public bool IsIncludeList;
        public bool IsReaded;

        /// <summary>
        /// startTime and endTime always yield a DateTime, using a default one as fallback.
        /// dispNewLimit instead passes null as its fallback and returns a nullable value.
        /// </summary>
        public System.DateTime startTime { get { return Util.TryParseToDateTime(StartTime, new DateTime()); } }
        public System.DateTime endTime { get { return Util.TryParseToDateTime(EndTime, new DateTime()); } }
        public System.DateTime? dispNewLimit { get { return Util.TryParseToDateTimeNullable(DispNewLimit, null); } }

        /// <summary>
        /// Copies every field into a new UserNewsInfo. The two time fields go through the parsing
        /// getters, while DispFrom and DispTo are copied as unparsed strings.
        /// </summary>
        public UserNewsInfo toUserNewsInfo()
        {
          UserNewsInfo userNewsInfo = new UserNewsInfo();
          userNewsInfo.newsID = this.NewsID;
          userNewsInfo.priority = this.Priority;
          // Enum.ToObject does not check that the number names a defined member. A Category of 99
          // becomes a NEWSCATEGORY holding 99, with no exception.
          userNewsInfo.category = (NEWSCATEGORY)Enum.ToObject(typeof(NEWSCATEGORY), this.Category);
          userNewsInfo.banner = this.Banner;
          userNewsInfo.bannerPriority = this.BannerPriority;
          userNewsInfo.title = this.Title;
          userNewsInfo.dispFrom = this.DispFrom;
          userNewsInfo.dispTo = this.DispTo;
          userNewsInfo.startTime = this.startTime;
          userNewsInfo.endTime = this.endTime;
          userNewsInfo.dispNewLimit = this.dispNewLimit;
          userNewsInfo.isIncludeList = this.IsIncludeList;
          userNewsInfo.isReaded = this.IsReaded;

          return userNewsInfo;
        }
      }
      public List<NewsListSubMessage> NewsList;
    }
    [System.Serializable]
    public class GetNewsDetailRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class NewsDataSubMessage
      {
        public string NewsID;
        public Int32 Kind;
        public string Content;
        public string Setting;

        /// <summary>
        /// Copies the four fields as they are. Kind stays a plain integer here and is not turned
        /// into an enum.
        /// </summary>
        public UserNewsDetailInfo toUserNewsDetailInfo()
        {
          UserNewsDetailInfo userNewsDetailInfo = new UserNewsDetailInfo();
          userNewsDetailInfo.newsID = this.NewsID;
          userNewsDetailInfo.kind = this.Kind;
          userNewsDetailInfo.content = this.Content;
          userNewsDetailInfo.setting = this.Setting;

          return userNewsDetailInfo;
        }
      }
      public List<NewsDataSubMessage> NewsDetail;

    }
    [System.Serializable]
    public class ReadNewsRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class NewsDataSubMessage : GetNewsListRcvMessage.NewsListSubMessage { }
      public NewsDataSubMessage NewsData;
    }


    [System.Serializable]
    public class PurchaseRcvMessage : BaseMessageDto
    {
      /// <summary>
      /// Purchase state as returned by the server. It is reused as the base of
      /// GetCurrentPurchaseTransactionRcvMessage.ResultSumMessage.
      /// </summary>
      [System.Serializable]
      public class CheckPurchaseResult
      {
        public bool IsExist;         // 既にサーバーのDBにpurchase_tokenが存在したらtrue 新規ならfalse
        public string PurchaseToken;
        public Int32 Status;        // 支払い状態              0...未払い 1...支払い済み　2...キャンセル
      }

      [System.Serializable]
      public class PurchaseError
      {
        public string Code;
        public string Message;
        /// <summary>
        /// Nests a CheckPurchaseResult inside the error, so an error reply can still report the
        /// token and its payment status.
        /// </summary>
        public CheckPurchaseResult CheckStatus;
      }

      [System.Serializable]
      public class ResultSubMessage
      {
        /// <summary>
        /// Besides the outcome flag, the reply carries both coin balances, so the client can update
        /// its totals from this message alone.
        /// </summary>
        public bool Result;
        public string PurchaseToken;    // StartPurchase時に生成されたもの GoogleStore固有の文字列
        public Int32 ChargedKoban;  // 現在の課金コイン
        public Int32 FreeKoban;     // 現在の無償コイン
        public PurchaseError Error;
      }

      public ResultSubMessage Result;
    }

    [System.Serializable]
    public class GetCurrentPurchaseTransactionRcvMessage : BaseMessageDto
    {
      /// <summary>
      /// Adds nothing to CheckPurchaseResult. It only gives that shape a name inside this reply
      /// class.
      /// </summary>
      [System.Serializable]
      public class ResultSumMessage : PurchaseRcvMessage.CheckPurchaseResult
      {

      }

      public ResultSumMessage Result;
    }
    [System.Serializable]
    public class StartPurchaseSendMessage : BaseMessageDto
    {
      /// <summary>
      /// Names the product to buy by ShopProductID. The cancel, commit and receipt messages that
      /// follow name a purchase by PurchaseToken instead.
      /// </summary>
      public string ShopProductID;
    }
    [System.Serializable]
    public class CancelPurchaseSendMessage : BaseMessageDto
    {
      public string PurchaseToken;
    }

    [System.Serializable]
    public class CommitPurchaseSendMessage : BaseMessageDto
    {
      public string PurchaseToken;
    }
    [System.Serializable]
    public class CheckReceiptSendMessage : BaseMessageDto
    {
      public string PurchaseToken;
      public string Receipt;
      public string Signature;
    }

    [System.Serializable]
    public class ServerStatusMessage : BaseMessageDto
    {
      public string StatusCode;
      /// <summary>
      /// Returns -1 when StatusCode is null or empty. Otherwise Convert.ToInt32 parses it, so "200"
      /// gives 200. Text such as "OK" throws FormatException, and a value past the Int32 range
      /// throws OverflowException; neither is caught here.
      /// </summary>
      public int GetStatusCode() {
        if (string.IsNullOrEmpty(StatusCode)) {
          return -1;
        }
        return System.Convert.ToInt32( StatusCode );
      }
      public override string ToString()
      {
        return string.Format( "StatusCode::{0}" , StatusCode );
      }
    }
    /// <summary>
    /// Has exactly the fields of LoginSendMessage, so creating a user sends the same body as a
    /// login. Declaring it before its base class is legal in C#.
    /// </summary>
    [System.Serializable]
    public class CreateUserSendMessage : LoginSendMessage
    {
    }
    [System.Serializable]
    public class CreateUserRcvMessage : BaseMessageDto
    {
      public UserInfoSubMessage Create;
    }

    /// <summary>
    /// Holds the account identifiers and a set of int flags. The semicolon after the closing brace
    /// is an empty declaration and has no effect.
    /// </summary>
    [System.Serializable]
    public class UIDMessage
    {
      public long UID;
      public bool PasswordRegisted;
      public string PrintableID;
      public string BattleUserID;
      public string SwitchingID;//他端末からデータを引き継ぐ際に必要となるパスワード
      public int DontShowYahooMapIcon;
      public int DontShowMillativeIcon;
      public int FunctionStatus1;
      public int FunctionStatus2;
      public int FunctionStatus3;
      public int FunctionStatus4;
    };



    [System.Serializable]
    public class LoginSendMessage : BaseMessageDto
    {
      public string UUID;
      public string OS;
      public string UA;
      public string AppVersion;
      public string BuildNo;
    };
    [System.Serializable]
	public class LoginRcvMessage : BaseMessageDto
	{
		/// <summary>
		/// A login reply wraps the identifiers in a UIDMessage rather than holding them directly.
		/// </summary>
		public UIDMessage UID;
	};
	[System.Serializable]
	public class SwitchResultMessage
	{
		public string NewUUID;
	};
	[System.Serializable]
	public class SwitchUserSendMessage : BaseMessageDto
	{
		/// <summary>
		/// Sends the current UUID together with a user ID and password. The reply's SwitchResult
		/// then carries the new UUID to use.
		/// </summary>
		public string UUID;
		public string NewUserID;
		public string Password;
	};
	[System.Serializable]
	public class SwitchUserRcvMessage : BaseMessageDto
	{
		public SwitchResultMessage SwitchResult;
	};

    [System.Serializable]
    public class GetShopItemRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class ShopItemSubMessage
      {
        public string ShopItemID;
        public Int32 ShopID;
        public string Name;
        public string Desc;
        public Int32 ItemCategory;
        public string ItemID;
        public Int32 Num;     // 個数
        public Int32 ResetType;  // リセット種別 // 0...無し 1...日 2...週 3...月
        public Int32 LimitNum;  // 回数制限
        public Int32 CanBuyNum;
        public Int32 UnlockType;  // 解禁条件種別  0...無し 1...到達ラウンド
        public Int32 UnlockValue;
        public Int32 CurrencyItemID;
        public Int32 Price;
        public Int32 DispPriority;
        public bool DateDispFlg;
        public bool NoviceFlg;
        public string BargainFrom;
        public string BargainTo;
        public Int32 BargainPrice;
        public string RecommendFrom;
        public string RecommendTo;
        public string StartTime;
        public string EndTime;

        /// <summary>
        /// Converts a shop item into a ShopItemInfo. Integer codes become enums, and the time
        /// strings become DateTime values through the parser with a default fallback. Any exception
        /// while doing so leads to null instead of a partly filled object, so callers must check
        /// for null.
        /// </summary>
        public ShopItemInfo ToShopItemInfo()
        {
          try
          {
            ShopItemInfo shopItemInfo = new ShopItemInfo();

            shopItemInfo.shopItemId = this.ShopItemID;
            shopItemInfo.name = this.Name;
            shopItemInfo.desc = this.Desc;
            // As with the news category, Enum.ToObject accepts numbers that are not named in the
            // target enum, so an unknown ShopID or ResetType does not reach the catch block.
            shopItemInfo.shopId = (ShopItemInfo.SHOPID)System.Enum.ToObject(typeof(ShopItemInfo.SHOPID), this.ShopID);
            shopItemInfo.itemCategory = (ITEMCATEGORY)System.Enum.ToObject(typeof(ITEMCATEGORY), this.ItemCategory);
            shopItemInfo.itemId = this.ItemID;
            shopItemInfo.num = this.Num;
            shopItemInfo.resetType = (ShopItemInfo.RESETTYPE)System.Enum.ToObject(typeof(ShopItemInfo.RESETTYPE), this.ResetType);
            shopItemInfo.limitNum = this.LimitNum;
            shopItemInfo.canBuyNum = this.CanBuyNum;
            shopItemInfo.unlockType = (ShopItemInfo.UNLOCKTYPE)System.Enum.ToObject(typeof(ShopItemInfo.UNLOCKTYPE), this.UnlockType);
            shopItemInfo.unlockValue = this.UnlockValue;
            shopItemInfo.currencyItemId = (ShopItemInfo.CURRENCYITEMID)System.Enum.ToObject(typeof(ShopItemInfo.CURRENCYITEMID), this.CurrencyItemID);
            shopItemInfo.price = this.Price;
            shopItemInfo.dispPriority = this.DispPriority;
            shopItemInfo.dateDispFlg = this.DateDispFlg;
            shopItemInfo.noviceFlg = this.NoviceFlg;
            shopItemInfo.bargainFrom = Util.TryParseToDateTime(this.BargainFrom, new DateTime());
            shopItemInfo.bargainTo = Util.TryParseToDateTime(this.BargainTo, new DateTime());
            shopItemInfo.bargainPrice = this.BargainPrice;
            shopItemInfo.recommendFrom = Util.TryParseToDateTime(this.RecommendFrom, new DateTime());
            shopItemInfo.recommendTo = Util.TryParseToDateTime(this.RecommendTo, new DateTime());
            shopItemInfo.startTime = Util.TryParseToDateTime(this.StartTime, new DateTime());
            shopItemInfo.endTime = Util.TryParseToDateTime(this.EndTime, new DateTime());
            // Called only after every field has been assigned, so whatever it computes sees the
            // complete copy. An exception thrown from it also falls into the catch below and
            // discards the object.
            shopItemInfo.setNextRestockTime();

            return shopItemInfo;
          }
          catch (System.Exception)
          {
            // nop
          }
          return null;
        }

      };
      [System.Serializable]
      public class ShopProductSubMessage
      {
        public string ShopProductID;
        public string Name;
        public string Desc;
        public Int32 Price;
        public Int32 Priority;
        public Int32 CanBuyNum;
        public Int32 LimitNum;
        public Int32 DiaValue;
        public Int32 FreeDiaValue;
        public string IconID;
        public string IAPProductID;
        public string IABProductID;
        public string BargainFrom;
        public string BargainTo;
        public Int32 BargainPrice;
        public string RecommendFrom;
        public string RecommendTo;
        public string StartTime;
        public string EndTime;

        /// <summary>
        /// These return null when the fallback is used. That differs from ShopItemSubMessage, whose
        /// times become non-nullable DateTime values.
        /// </summary>
        public DateTime? bargainFrom { get { return Util.TryParseToDateTimeNullable(this.BargainFrom, null); } }
        public DateTime? bargainTo { get { return Util.TryParseToDateTimeNullable(this.BargainTo, null); } }
        public DateTime? recommendFrom { get { return Util.TryParseToDateTimeNullable(this.RecommendFrom, null); } }
        public DateTime? recommendTo { get { return Util.TryParseToDateTimeNullable(this.RecommendTo, null); } }
        public DateTime? startTime { get { return Util.TryParseToDateTimeNullable(this.StartTime, null); } }
        public DateTime? endTime { get { return Util.TryParseToDateTimeNullable(this.EndTime, null); } }

        /// <summary>
        /// Copies the product into a BuyKobanData and maps Priority onto dispPriority. The time
        /// fields come from the nullable getters above. Any exception makes it return null.
        /// </summary>
        public BuyKobanData ToBuyKobanData()
        {
          try
          {
            BuyKobanData buyKobanData = new BuyKobanData();

            buyKobanData.shopProductID = this.ShopProductID;
            buyKobanData.name = this.Name;
            buyKobanData.desc = this.Desc;
            buyKobanData.price = this.Price;
            buyKobanData.dispPriority = this.Priority;
            buyKobanData.canBuyNum = this.CanBuyNum;
            buyKobanData.limitNum = this.LimitNum;
            buyKobanData.diaValue = this.DiaValue;
            buyKobanData.freeDiaValue = this.FreeDiaValue;
            buyKobanData.iconID = this.IconID;
            buyKobanData.IAPProductID = this.IAPProductID;
            buyKobanData.IABProductID = this.IABProductID;
            buyKobanData.bargainFrom = this.bargainFrom;
            buyKobanData.bargainTo = this.bargainTo;
            buyKobanData.bargainPrice = this.BargainPrice;
            buyKobanData.recommendFrom = this.recommendFrom;
            buyKobanData.recommendTo = this.recommendTo;
            buyKobanData.startTime = this.startTime;
            buyKobanData.endTime = this.endTime;

            return buyKobanData;
          }
          catch (System.Exception)
          {
            // nop
          }
          return null;
        }
      };
      /// <summary>
      /// A single reply carries both the item lines and the purchasable products.
      /// </summary>
      public List<ShopItemSubMessage> ShopItem;
      public List<ShopProductSubMessage> ShopProduct;
    }

    [System.Serializable]
    public class SendItemBuySendMessage : BaseMessageDto
    {
      /// <summary>
      /// ShopID is a string in this request, although ShopItemSubMessage carries ShopID as Int32.
      /// </summary>
      public string ShopID;
      public string ShopItemID;
      public Int32 Num;
    }
    [System.Serializable]
    public class StoryMessage : BaseMessageDto
	{

	}
    [System.Serializable]
    public class EpisodeClearSendMessage : BaseMessageDto
    {
      public string EpisodeID;
      public string BattleID;
      /// <summary>
      /// A list of flags with no keys, so they can only be matched up by their position in the
      /// list.
      /// </summary>
      public List<bool> MissionResult;

    }
    [System.Serializable]
    public class EpisodeClearRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class RewardInfoSubMessage
      {
        public Int32 RewardType;
        /// <summary>
        /// Each reward type holds a list of RewardSubMessage groups, and each group can carry
        /// items, heroes, equipment and souls at once.
        /// </summary>
        public List<RewardSubMessage> Reward;
      }

      public List<RewardInfoSubMessage> RewardInfo;
    }
    [System.Serializable]
    public class SetStoryProgressSendMessage : BaseMessageDto
    {
      public string EpisodeID;
      public List<bool> MissionStatus;
    }
    [System.Serializable]
    public class SetMissionStatusSendMessage : BaseMessageDto
    {
      public string EpisodeID;
      public List<bool> MissionStatus;
    }

    /// <summary>
    /// Reports, for each episode, its mission flags and a separate cleared flag.
    /// </summary>
    [System.Serializable]
    public class GetStoryProgressRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class MissionStatusSubMessage
      {
        public string EpisodeID;
        public List<bool> MissionStatus;
        public bool IsCleared;
      }

      public List<MissionStatusSubMessage> UserProgress;
    }

    /// <summary>
    /// Carries only the equipment's user ID, for requests that need to name a piece without its
    /// stats.
    /// </summary>
    [System.Serializable]
    public class EquipmentsIDSubmessage
    {
      public long UserEquipmentID;
    }
    [System.Serializable]
    public class EquipmentSubMessage
    {
      public long UserEquipmentID;

      public string EquipmentID;
      public Int32 EquipmentCategory;
      public Int32 Force;
      public Int32 Offense;
      public Int32 Defense;
      public Int32 Atk_spd;
      public Int32 Range;
      public bool IsProtected;

      /// <summary>
      /// Builds a new EquipItemInfo. UserEquipmentID becomes guid, Offense and Defense go into
      /// offence and defence, and the category number is turned into EQUIPMENTCATEGORY without a
      /// range check.
      /// </summary>
      public EquipItemInfo toEquipItemInfo()
      {
        EquipItemInfo equipInfo = new EquipItemInfo();

        equipInfo.equipmentType = (EQUIPMENTCATEGORY)System.Enum.ToObject( typeof( EQUIPMENTCATEGORY ), EquipmentCategory );
        equipInfo.guid = UserEquipmentID;
        equipInfo.equipmentId = EquipmentID;
        equipInfo.force = Force;
        equipInfo.offence = Offense;
        equipInfo.defence = Defense;
        equipInfo.atk_spd = Atk_spd;
        equipInfo.range = Range;
        equipInfo.isProtect = IsProtected;

        return equipInfo;
      }
    }

    [System.Serializable]
    public class ItemSubMessage
    {
      public long UserItemID;
      public Int32 ItemCategory;
      public string ItemID;
      public Int32 Num;

      /// <summary>
      /// Builds a new ItemInfo with the numeric category turned into ITEMCATEGORY.
      /// </summary>
      public ItemInfo toUserItemInfo()
      {
        ItemInfo itemInfo = new ItemInfo();

        itemInfo.userItemId = this.UserItemID;
        itemInfo.itemCategory = (ITEMCATEGORY)System.Enum.ToObject(typeof(ITEMCATEGORY), ItemCategory);
        itemInfo.itemId = this.ItemID;
        itemInfo.num = this.Num;

        return itemInfo;
      }
    }
    [System.Serializable]
    public class UserInfoSubMessage
    {
      public string UUID;
      public long UID;
      public string CreatedAt;

      /// <summary>
      /// Merges the reply into the live UserInfo instead of replacing it. Each field is written
      /// only when it holds a value: UID must be above zero and the strings must not be empty, so a
      /// reply that omits a field keeps the local one.
      /// </summary>
      public void UpdateUserInfo()
      {
        // This lookup sits outside the try block, so a failure here reaches the caller and is not
        // swallowed.
        UserInfo local_user = GameManager.getInstance.user.userInfo;

        try
        {
          if (UID > 0)
          {
            local_user.userID = UID;
          }
          if (string.IsNullOrEmpty(UUID) == false)
          {
            local_user.uuid = UUID;
          }
          if (string.IsNullOrEmpty(CreatedAt) == false)
          {
            // 0 is passed as the fallback to the Unix-time parser.
            local_user.created_at = Util.TryParseToUnixTime(CreatedAt, 0);
          }
        }
        catch (System.Exception)
        {
          // nop
        }
      }
    }

    [System.Serializable]
    public class RewardSubMessage
    {
      public List<ItemSubMessage> UserItem;
      public List<UserHeroSubMessage> UserHero;
      public List<EquipmentSubMessage> UserEquipment;
      public List<UserSoulSubMessage> UserSoul;
    };


    /// <summary>
    /// Snapshot of the user's holdings. OpenGiftRcvMessage uses it twice, as Before and After.
    /// </summary>
    [System.Serializable]
    public class commonInfoSubMessage
    {
      public UserDataSubMessage UserData;
      public List<ItemSubMessage> UserItem;
      public List<EquipmentSubMessage> UserEquipment;
      public List<UserHeroSubMessage> UserHero;
      public List<UserSoulSubMessage> UserSoul;
      public List<UserGiftSubMessage> UserGift;
      public List<HeroSummarySubMessage> HeroSummary;
    };


    [System.Serializable]
    public class PingRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class PingRcvSubMessage
      {
        public string Value;
      }
      /// <summary>
      /// Holds the server's time as an unparsed string inside Value.
      /// </summary>
      public PingRcvSubMessage Time;
    }

    [System.Serializable]
    public class MasterData
    {
      public string Version;
      public string File;
    }

    [System.Serializable]
    public class UpdateMasterRcvMessage : BaseMessageDto
    {
      /// <summary>
      /// Holds the master-data Version and File as two plain strings.
      /// </summary>
      public MasterData MasterData;
    }


    /// <summary>
    /// Derives from BaseMessageDto even though it is only used nested inside
    /// GetSupportInfoRcvMessage.
    /// </summary>
    [System.Serializable]
    public class SupportInfoSubMessage : BaseMessageDto
    {
      public string SupportID;
      public string MailAddress;
    }

    [System.Serializable]
    public class GetSupportInfoRcvMessage : BaseMessageDto
    {
      public SupportInfoSubMessage SupportInfo;
    }

    [System.Serializable]
    public class UserDataSubMessage : BaseMessageDto
    {
      public string Name;
      public Int32 Level;
      public Int64 CurrentEXP;
      public Int32 Money;
      public string MoneyLastUpdate;
      public Int32 Provisions;
      public string ProvisionLastUpdate;
      public Int32 Stamina;
      public string StaminaLastUpdate;
      public Int32 ChargedKoban;
      public Int32 FreeKoban;
      public Int32 UnreadNewsCount;
      public Int32 UnopenGiftCount;
      public Boolean CompleteResearch;
      public Int32 BlacksmithLevel;
      public Int32 BlacksmithEXP;
      public Int64 FaviorHeroID;
      public Boolean FaviorIsAwaken;
      public Int32 DefaultPvEDeckNO;
      public Int32 DefaultPvPDeckNO;
      public Int32 AdditionalHeroUpperLimit;
      public Int32 AdditionalEquipmentUpperLimit;
      public Int32 AdditionalItemUpperLimit;
      public double HQLat;
      public double HQLon;
      public Int32 FreeMoveHQ;
      public Int32 FreeSearch;
      [System.Serializable]
      public class UserArenaSubMessage
      {
        public Int32 ArenaCategory;
        public Int32 ArenaRank;
        public Int32 ArenaRate;
        public Int32 MaxArenaRank;
        public Int32 MaxArenaRate;
      }
      public List<UserArenaSubMessage> UserArena;
      /// <summary>
      /// Spreads one reply across several parts of the live user state: headquarters, the
      /// blacksmith fields, name, basic stats, favorite hero and arena records. It then asks the
      /// common header to refresh. Everything is overwritten with no emptiness checks, unlike
      /// UpdateUserInfo, so an omitted field lands as zero or null.
      /// </summary>
      public void UpdateUserData()
      {
        UserGameInfo local_user = GameManager.getInstance.user;
        UserInfo local_info = GameManager.getInstance.user.userInfo;
        UserBasicInfo local_basic = GameManager.getInstance.user.userBaseInfo;
        UserHeroInfo local_hero = GameManager.getInstance.user.userHeroInfo;
        UserHeadQuarters local_hq = GameManager.getInstance.user.userHeadQuarters;

        // Replaces basePosition with a new LatLon object instead of changing the existing one.
        local_hq.basePosition = new MapUtility.LatLon(this.HQLat, this.HQLon);
        local_hq.searchCount = this.FreeSearch;
        local_hq.moveCount = this.FreeMoveHQ;

        local_user.blackSmithLevel = this.BlacksmithLevel;
        local_user.blackSmithExp = this.BlacksmithEXP;

        local_info.userName = this.Name;

        local_basic.level = this.Level;
        // Narrows Int64 to int. In an unchecked context, 2147483648 wraps to -2147483648.
        local_basic.exp = (int)this.CurrentEXP;
        local_basic.money = this.Money;
        // The three LastUpdate strings fall back to a default DateTime when the parse fallback is
        // used.
        local_basic.moneyLastUpdate = Util.TryParseToDateTime(this.MoneyLastUpdate, new System.DateTime());

        local_basic.provisions = this.Provisions;
        local_basic.provisionsLastUpdate = Util.TryParseToDateTime(this.ProvisionLastUpdate, new System.DateTime());

        local_basic.stamina = this.Stamina;
        local_basic.staminaLastUpdate = Util.TryParseToDateTime(this.StaminaLastUpdate, new System.DateTime());

        local_basic.chargedKoban = this.ChargedKoban;
        local_basic.freeKoban = this.FreeKoban;

        local_basic.unreadNewsCount = this.UnreadNewsCount;
        local_basic.unopenGiftCount = this.UnopenGiftCount;
        local_basic.completeResearch = this.CompleteResearch;

        local_basic.additionalHeroUpperLimit = this.AdditionalHeroUpperLimit;
        local_basic.additionalEquipmentUpperLimit = this.AdditionalEquipmentUpperLimit;

        local_hero.favoriteCharaId = this.FaviorHeroID;
        local_hero.favoriteHeroIsAwaken = this.FaviorIsAwaken;

        // Builds a new dictionary and swaps it in whole. A null UserArena therefore leaves an
        // empty dictionary, which clears the old arena records.
        Dictionary<Int32, UserArenaInfo> dicArenaInfo = new Dictionary<Int32, UserArenaInfo>();
        if (UserArena != null)
        {
          foreach (var arenaInfo in this.UserArena)
          {
            UserArenaInfo userArenaInfo = new UserArenaInfo();

            userArenaInfo.ArenaCategory = arenaInfo.ArenaCategory;
            userArenaInfo.ArenaRate = arenaInfo.ArenaRate;
            userArenaInfo.ArenaRank = arenaInfo.ArenaRank;
            userArenaInfo.MaxArenaRate = arenaInfo.MaxArenaRate;
            userArenaInfo.MaxArenaRank = arenaInfo.MaxArenaRank;

            // A repeated ArenaCategory makes Add throw. By then the earlier assignments have
            // already happened, but dicArenaInfo and the header refresh are not reached.
            dicArenaInfo.Add(userArenaInfo.ArenaCategory, userArenaInfo);
          }
        }
        // Written through the same path that local_basic was read from.
        GameManager.getInstance.user.userBaseInfo.dicArenaInfo = dicArenaInfo;

        // Both checks let this run before the UI or its header exists; in that case the refresh is
        // simply skipped.
        if (GameManager.getInstance.UI != null && GameManager.getInstance.UI.uiCommonHeader != null)
        {
          GameManager.getInstance.UI.uiCommonHeader.requestUpdate();
        }
      }
    }

    [System.Serializable]
    public class GetUserDataRcvMessage : BaseMessageDto
    {
      public UserDataSubMessage UserData;
    }


    [System.Serializable]
    public class GetUserItemListRcvMessage : BaseMessageDto
    {
      // アイテム一覧
      public List<ItemSubMessage> UserItem;
    }

    [System.Serializable]
    public class GetUserItemSendMessage : BaseMessageDto
    {
      public long UserItemID;
    }

    [System.Serializable]
    public class GetUserItemRcvMessage : BaseMessageDto
    {
      public ItemSubMessage UserItem;
    }

    [System.Serializable]
    public class GetUserEquipmentListRcvMessage : BaseMessageDto
    {
      public List<EquipmentSubMessage> UserEquipment;
    }


    [System.Serializable]
    public class UpdateProtectEquipmentSendMessage : BaseMessageDto
    {
      [System.Serializable]
      public class ProtectInfoSubMessage
      {
        public long UserEquipmentID;
        public bool IsProtect;
      }

      public List<ProtectInfoSubMessage> ProtectInfo;
    }

    [System.Serializable]
    public class UpdateProtectEquipmentRcvMessage : BaseMessageDto
    {
      public List<EquipmentSubMessage> UserEquipment;
    }
    [System.Serializable]
    public class GetGiftDataRcvMessage : BaseMessageDto
    {
      public List<UserGiftSubMessage> UserGift;
    }
    [System.Serializable]
    public class UserGiftSubMessage
    {
      /// <summary>
      /// GiftID and UniqueID are separate 64-bit fields.
      /// </summary>
      public Int64 GiftID;
      public Int32 ItemCategory;
      public string ItemID;
      public Int32 Num;
      public Int64 UniqueID;
      public string Desc;
      public bool IsOpen;
      public string RcvDate;     // 付与日
      public string OpenLimit;   // 開封期限
      public string OpenDate;    // 開封日時


      /// <summary>
      /// Each of these parses on every read and gives null as the fallback, so a missing open date
      /// stays null.
      /// </summary>
      public Nullable<System.DateTime> rcvDate { get { return Util.TryParseToDateTimeNullable(this.RcvDate, null); } }
      public Nullable<System.DateTime> openLimit { get { return Util.TryParseToDateTimeNullable(this.OpenLimit, null); } }
      public Nullable<System.DateTime> openDate { get { return Util.TryParseToDateTimeNullable(this.OpenDate, null); } }

      /// <summary>
      /// Builds a new UserGiftInfo. The three dates are copied through the nullable getters above,
      /// and the category number becomes ITEMCATEGORY without a range check.
      /// </summary>
      public UserGiftInfo toUserGiftInfo()
      {
        UserGiftInfo userGiftInfo = new UserGiftInfo();

        userGiftInfo.giftId = this.GiftID;
        userGiftInfo.itemCategory = (ITEMCATEGORY)System.Enum.ToObject(typeof(ITEMCATEGORY), this.ItemCategory);
        userGiftInfo.itemId = this.ItemID;
        userGiftInfo.desc = this.Desc;
        userGiftInfo.num = this.Num;
        userGiftInfo.uniqueId = this.GiftID;
        userGiftInfo.isOpen = this.IsOpen;
        userGiftInfo.rcvDate = this.rcvDate;
        userGiftInfo.openLimit = this.openLimit;
        userGiftInfo.openDate = this.openDate;

        return userGiftInfo;
      }
    }

    [System.Serializable]
    public class OpenGiftSendMessage : BaseMessageDto
    {
      /// <summary>
      /// Carries a list of gift IDs, so several gifts can be opened in one request.
      /// </summary>
      public List<Int64> GiftIDs;
    }
    [System.Serializable]
    public class OpenGiftRcvMessage : BaseMessageDto
    {
      [System.Serializable]
      public class OpenGiftSubMessage
      {
        /// <summary>
        /// The reply sorts the requested IDs into opened, unopened and expired lists, and adds the
        /// IDs of any heroes that were obtained.
        /// </summary>
        public List<Int64> Opened;       // 開封成功ID
        public List<Int64> Unopened;     // 開封失敗ID(ストレージの容量不足)
        public List<Int64> Expired;      // 有効期限切れID
        public List<Int64> UserHeroIds;  // 取得したUserHeroのId
      }
      public OpenGiftSubMessage Result;
      /// <summary>
      /// Before and After carry full snapshots of the user's holdings, so the client can compare
      /// them to see what opening the gifts changed.
      /// </summary>
      public commonInfoSubMessage Before;
      public commonInfoSubMessage After;

    }
    [System.Serializable]
    public class UpdateProfilSendMessage : BaseMessageDto
    {
      /// <summary>
      /// Sends the name, comment and favorite hero in one message. FaviorHeroID and FaviorIsAwaken
      /// use the same names and types as UserDataSubMessage.
      /// </summary>
      public string Name;
      public string Comment;
      public Int64 FaviorHeroID;
      public bool FaviorIsAwaken;
    }
  }
}
