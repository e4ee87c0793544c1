// Stands in for the game's server (a plain in-process stand-in): the answer to each API kind.
// Replies carry the field names of the game's *RcvMessage classes; numbers stand for enums.
// A reply gives or takes what the request and the master tables say (README: stubs/GameServer/).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// Handlers throw this to end a request with a given error code. Handle catches it and hands
    /// ErrorCD out with an empty reply body; any other exception becomes InvalidParameters instead.
    /// </summary>
    internal sealed class ApiError : Exception
    {
        public ApiError(string errorCD) : base(errorCD)
        {
            ErrorCD = errorCD;
        }

        public string ErrorCD { get; }
    }

    /// <summary>
    /// One line of the shop list that GetShopItem sends. Its field names are serialized as they
    /// stand and become the JSON keys the game reads. Only FillShop creates these, and ShopStock
    /// rewrites CanBuyNum before each listing.
    /// </summary>
    internal sealed class ShopItem
    {
        public string ShopItemID = string.Empty;
        public int ShopID;
        public string Name = string.Empty;
        public string Desc = string.Empty;
        public int ItemCategory;
        public string ItemID = string.Empty;
        public int Num = 1;
        public int ResetType = 0;
        /// <summary>
        /// A negative limit means unlimited stock: SendItemBuy and ShopStock only count purchases
        /// when LimitNum is 0 or more.
        /// </summary>
        public int LimitNum = -1;
        /// <summary>
        /// Stays 99 for unlimited items; for limited ones ShopStock overwrites it with the stock
        /// left.
        /// </summary>
        public int CanBuyNum = 99;
        public int UnlockType = 0;
        public int UnlockValue = 0;
        public int CurrencyItemID;
        public int Price;
        public int DispPriority;
        public bool DateDispFlg = false;
        public bool NoviceFlg = false;
        public string BargainFrom = string.Empty;
        public string BargainTo = string.Empty;
        public int BargainPrice = 0;
        public string RecommendFrom = string.Empty;
        public string RecommendTo = string.Empty;
        /// <summary>
        /// The defaults span a wide window, so an item built without times is listed at any date.
        /// </summary>
        public string StartTime = "2000-01-01 00:00:00";
        public string EndTime = "2099-12-31 23:59:59";
    }

    /// <summary>
    /// A koban pack built by FillShop. StartPurchase accepts only these IDs. CommitPurchase credits
    /// DiaValue as charged koban and FreeDiaValue as free koban.
    /// </summary>
    internal sealed class ShopProduct
    {
        public string ShopProductID = string.Empty;
        public string Name = string.Empty;
        public string Desc = string.Empty;
        public int Price;
        public int Priority;
        public int CanBuyNum = 99;
        public int LimitNum = -1;
        public int DiaValue;
        public int FreeDiaValue;
        public string IconID = "1";
        public string IAPProductID = string.Empty;
        public string IABProductID = string.Empty;
        public string BargainFrom = string.Empty;
        public string BargainTo = string.Empty;
        public int BargainPrice = 0;
        public string RecommendFrom = string.Empty;
        public string RecommendTo = string.Empty;
        public string StartTime = string.Empty;
        public string EndTime = string.Empty;
    }

    /// <summary>
    /// Answers each API call of the game by its kind name. Handle looks the kind up in the handlers
    /// table, parses the JSON body and calls the handler. The handler reads the body through the
    /// static field readers at the end of the class. It changes the one shared Player, checked
    /// against the master tables, and returns an anonymous object that Handle serializes as the
    /// reply. Before any handler runs, money and provisions are brought up to date. A refusal is an
    /// ApiError whose code goes out through Handle. Pending purchases, the last gacha results and
    /// the chosen arena are held only in this object.
    /// </summary>
    internal sealed class GameApi
    {
        // ShopItemInfo.SHOPID and CURRENCYITEMID taken in declaration order: EVENT, KOBAN, MONEY / KOBAN, MONEY.
        private const int ShopKoban = 1;
        private const int ShopMoney = 2;
        private const int CurrencyKoban = 0;
        private const int CurrencyMoney = 1;
        // UIBattleResultController.ResultRewardType: Epsode 1, FirstClear 2, Drop 3, Mission 4.
        private const int RewardEpisode = 1;
        private const int RewardFirstClear = 2;
        private const int RewardMission = 4;
        /// <summary>
        /// The arena category used until GetRoom or CreateRoom names one, and also when GetRoom's
        /// Value is not a number.
        /// </summary>
        private const int DefaultArena = 100;
        // UIStoryBriefingController.StoryStartStatus: NoProblem 0, OutOfTerm 1, NotEnoughtStamina 2.
        private const int NotEnoughStamina = 2;
        // MapDataSetting.SEARCH_COST: the money a search takes once the free ones are used.
        private const int SearchCost = 2000;
        // MapDataSetting.RESET_COST: the money and the provisions an HQ move takes once the free ones are used.
        private const int HQMoveCost = 10000;
        // The gacha spots and the other shared finds that UpdateCurrentPosition places in the map's area.
        private const int GachaSpots = 2;
        private const int SharedFinds = 3;
        /// <summary>
        /// The error codes that handlers throw through ApiError and that Handle passes out as
        /// errorCD.
        /// </summary>
        private const string AlreadyProceeded = "6";
        private const string NeedLogin = "2";
        private const string NoUserData = "4";
        private const string NowProcessing = "5";
        private const string NotEnoughCost = "7";
        private const string HardLimitExceeded = "8";
        private const string InvalidParameters = "9";
        // UIMenuProfileController: a name or comment too long, or holding an NG word.
        private const string TooLong = "100";
        private const string NgWord = "101";
        // The stock of every shop item but the first, which has no limit.
        private const int ShopLimit = 3;
        // What the game shows for a hero by rarity (1 to 5): the experience it gives as a training
        // material (UIHeroTraining) and the money it sells for (UIHeroListController).
        private static readonly int[] TrainerExp = { 0, 500, 1000, 3000, 6000, 16500 };
        /// <summary>
        /// ByRarity reads both tables by index. Entry 0 and any rarity outside 1 to 5 give 0; for
        /// example, rarity 3 gives 3000 experience and sells for 2500.
        /// </summary>
        private static readonly int[] SalePrice = { 0, 800, 1200, 2500, 5000, 12000 };
        // The materials of an m_decompose_result row: category and column prefix.
        private static readonly (int Category, string Column)[] DecomposeMaterials =
        {
            (Player.CategorySpiritIron, "iron"), (Player.CategorySpiritYarn, "yarn"), (Player.CategorySpiritGem, "gem"), (Player.CategoryAmulet, "amulet"),
        };

        // The blacksmith's materials, as his plates offer them: iron, yarn, gem.
        private static readonly int[] ComposeMaterials = { Player.CategorySpiritIron, Player.CategorySpiritYarn, Player.CategorySpiritGem };

        // GetGeoInfo: the prefectures by their government offices (name, AREAID, latitude, longitude).
        private static readonly (string Name, int Area, double Lat, double Lon)[] Prefectures =
        {
            ("北海道", 1, 43.0642, 141.3469), ("青森県", 2, 40.8244, 140.7400), ("岩手県", 2, 39.7036, 141.1527), ("宮城県", 2, 38.2689, 140.8721),
            ("秋田県", 2, 39.7186, 140.1024), ("山形県", 2, 38.2404, 140.3633), ("福島県", 2, 37.7500, 140.4678), ("茨城県", 3, 36.3418, 140.4468),
            ("栃木県", 3, 36.5657, 139.8836), ("群馬県", 3, 36.3911, 139.0608), ("埼玉県", 3, 35.8570, 139.6489), ("千葉県", 3, 35.6051, 140.1233),
            ("東京都", 3, 35.6895, 139.6917), ("神奈川県", 3, 35.4478, 139.6425), ("新潟県", 4, 37.9026, 139.0236), ("富山県", 4, 36.6953, 137.2113),
            ("石川県", 4, 36.5947, 136.6256), ("福井県", 4, 36.0652, 136.2216), ("山梨県", 4, 35.6642, 138.5684), ("長野県", 4, 36.6513, 138.1810),
            ("岐阜県", 5, 35.3912, 136.7223), ("静岡県", 5, 34.9769, 138.3831), ("愛知県", 5, 35.1802, 136.9066), ("三重県", 5, 34.7303, 136.5086),
            ("滋賀県", 6, 35.0045, 135.8686), ("京都府", 6, 35.0210, 135.7556), ("大阪府", 6, 34.6863, 135.5200), ("兵庫県", 6, 34.6913, 135.1830),
            ("奈良県", 6, 34.6851, 135.8329), ("和歌山県", 6, 34.2260, 135.1675), ("鳥取県", 7, 35.5039, 134.2377), ("島根県", 7, 35.4723, 133.0505),
            ("岡山県", 7, 34.6618, 133.9344), ("広島県", 7, 34.3966, 132.4596), ("山口県", 7, 34.1859, 131.4714), ("徳島県", 8, 34.0658, 134.5593),
            ("香川県", 8, 34.3401, 134.0434), ("愛媛県", 8, 33.8416, 132.7657), ("高知県", 8, 33.5597, 133.5311), ("福岡県", 9, 33.6064, 130.4181),
            ("佐賀県", 9, 33.2494, 130.2988), ("長崎県", 9, 32.7448, 129.8737), ("熊本県", 9, 32.7898, 130.7417), ("大分県", 9, 33.2382, 131.6126),
            ("宮崎県", 9, 31.9111, 131.4239), ("鹿児島県", 9, 31.5602, 130.5581), ("沖縄県", 9, 26.2124, 127.6809),
        };

        /// <summary>
        /// One instance is shared by every handler that has nothing to report. It serializes as {}.
        /// </summary>
        private static readonly JObject Empty = new JObject();

        /// <summary>
        /// The single account that every handler reads and changes. No request selects a player.
        /// </summary>
        private readonly Player player;
        /// <summary>
        /// The master tables. Every cost, reward, level and drop below is looked up here by table
        /// and column name.
        /// </summary>
        private readonly Masters masters;
        /// <summary>
        /// Maps an API kind to its handler. Handle refuses any kind that is missing here.
        /// </summary>
        private readonly Dictionary<string, Func<JObject, object>> handlers;
        private readonly List<ShopItem> shopItems = new List<ShopItem>();
        private readonly List<ShopProduct> shopProducts = new List<ShopProduct>();
        /// <summary>
        /// Purchase token to shop product ID, for purchases that were started but not yet committed
        /// or cancelled.
        /// </summary>
        private readonly Dictionary<string, string> purchases = new Dictionary<string, string>();
        /// <summary>
        /// One generator serves map positions, picks, gacha draws and PvP seeds, so results differ
        /// from run to run.
        /// </summary>
        private readonly Random random = new Random();
        /// <summary>
        /// The last draw of each gacha, keyed by GachaID and GachaDetailID joined with "_". It
        /// lives only in memory.
        /// </summary>
        private readonly Dictionary<string, List<object>> lastGacha = new Dictionary<string, List<object>>();
        /// <summary>
        /// Set by GetRoom and CreateRoom, and read later by PvPBattleStart and PvPBattleEnd. Those
        /// two calls therefore rely on a room call having been made first in the same session.
        /// </summary>
        private int arenaCategory = DefaultArena;

        /// <summary>
        /// urlMessage is kept and called on every GetURL request, so its answer can differ from
        /// call to call.
        /// </summary>
        public GameApi(Player player, Masters masters, Func<object> urlMessage)
        {
            this.player = player;
            this.masters = masters;
            // The shop lists are built once from the master tables. After that, only CanBuyNum
            // changes.
            FillShop();

            // Several kinds accept any body and answer fixed or empty objects. SetStoryProgress is
            // served by the same method as SetMissionStatus. Most listing kinds send the player's
            // live lists.
            handlers = new Dictionary<string, Func<JObject, object>>
            {
                { "Ping", b => new { Time = new { Value = Time(DateTime.Now) } } },
                { "GetServerStatus", b => Empty },
                { "GetURL", b => urlMessage() },
                { "CheckVersion", b => Empty },
                { "UpdateVersion", b => Empty },
                { "NotifiNewVersion", b => Empty },
                { "UpdateMaster", b => new { MasterData = new { Version = masters.Version, File = masters.ZipBase64 } } },
                { "Login", Login },
                { "CreateUser", CreateUser },
                { "TakeOver", b => Empty },
                { "SetPassword", SetPassword },
                { "SwitchUser", SwitchUser },
                { "UpdateProfil", UpdateProfil },
                { "EditComment", EditComment },
                { "GetUserData", b => new { UserData = UserData() } },
                { "GetGameOption", b => new { GameOption = player.GameOption } },
                { "SetGameOption", SetGameOption },
                { "GetTutorialStatus", b => new { TutorialStatus = player.Tutorial.Select(t => new { TutorialID = t.Key, Status = t.Value }).ToList() } },
                { "SetTutorialStatus", SetTutorialStatus },
                { "GetFacilityData", b => new { UserFacility = player.Facilities } },
                { "Research", Research },
                { "CompleteResearch", CompleteResearch },
                { "ComposeEquipment", ComposeEquipment },
                { "DecomposeEquipment", DecomposeEquipment },
                { "GetUserEquipmentList", b => new { UserEquipment = player.Equipment } },
                { "UpdateProtectEquipment", UpdateProtectEquipment },
                { "ExecGacha", ExecGacha },
                { "Search", Search },
                { "UpdateHQ", UpdateHQ },
                { "GetGeoInfo", GetGeoInfo },
                { "UpdateCurrentPosition", UpdateCurrentPosition },
                { "GetGachaRate", GetGachaRate },
                { "GetLastGachaResult", GetLastGachaResult },
                { "GetGachaList", b => new { GachaData = player.Gachas } },
                { "EpisodeClear", EpisodeClear },
                { "SetMissionStatus", SetMissionStatus },
                { "SetStoryProgress", SetMissionStatus },
                { "GetStoryProgress", b => new { UserProgress = player.Story } },
                { "GetRoom", GetRoom },
                { "CreateRoom", CreateRoom },
                { "ExitRoom", b => Empty },
                { "PvPBattleStart", PvPBattleStart },
                { "PvPBattleEnd", PvPBattleEnd },
                { "BattleStart", BattleStart },
                { "BattleEnd", b => new { CheckResult = new { Result = 0, BattleID = Str(b, "BattleID") } } },
                { "GetBattleResult", b => new { UserItem = new object[0], UserHero = new object[0], UserEquipment = new object[0] } },
                { "SendBattleResult", b => new { BattleReward = new object[0], MissionReward = new object[0], FirstReward = new object[0] } },
                { "GetDeck", b => new { DeckData = player.Decks } },
                { "EditDeck", EditDeck },
                { "SetLeader", SetLeader },
                { "GetUserItemList", b => new { UserItem = player.Items.Where(i => i.Num > 0).ToList() } },
                { "GetUserItem", b => new { UserItem = FindItem(Long(b, "UserItemID")) } },
                { "UseItem", UseItem },
                { "GetUserHeroList", b => new { UserHero = player.Heroes } },
                { "GetUserHeroSoulList", b => new { UserSoul = player.Souls } },
                { "GetUserHeroDetail", b => new { UserHero = FindHero(b["UserHeroID"] != null ? Long(b, "UserHeroID") : Long(b, "Value")) } },
                { "RemoveHero", RemoveHero },
                { "EquipItem", EquipItem },
                { "GrowHeroStatus", GrowHeroStatus },
                { "SendHeroPresent", SendHeroPresent },
                { "AwakenHero", AwakenHero },
                { "UpdateProtectHero", UpdateProtectHero },
                { "GetHeroSummary", b => new { HeroSummary = player.Summaries } },
                { "GetShopItem", b => new { ShopItem = ShopStock(), ShopProduct = shopProducts } },
                { "SendItemBuy", SendItemBuy },
                { "GetGiftData", b => new { UserGift = player.Gifts } },
                { "OpenGift", OpenGift },
                { "GetNewsList", b => new { NewsList = News().Select(NewsEntry).ToList() } },
                { "GetNewsDetail", GetNewsDetail },
                { "ReadNews", ReadNews },
                { "GetLoginbonus", GetLoginbonus },
                { "GetCurrentPurchaseTransaction", b => new { Result = new { IsExist = purchases.Count > 0, PurchaseToken = purchases.Keys.LastOrDefault() ?? string.Empty, Status = 0 } } },
                { "StartPurchase", StartPurchase },
                { "CancelPurchase", b => Purchase(true, CancelPurchase(Str(b, "PurchaseToken"))) },
                { "CancelAllPurchase", b => { purchases.Clear(); return Purchase(true, string.Empty); } },
                { "CommitPurchase", CommitPurchase },
                { "CheckReceipt", b => Purchase(purchases.ContainsKey(Str(b, "PurchaseToken")), Str(b, "PurchaseToken")) },
                { "GetSupportInfo", b => new { SupportInfo = new { SupportID = player.PrintableID, MailAddress = "support@game-server.example" } } },
                { "RequestFriend", b => Empty },
                { "AgreeFriend", b => Empty },
                { "ShowSupport", b => Empty },
                { "HomeInfo", b => Empty },
            };
        }

        /// <summary>Returns the reply body JSON, or "" with errorCD set.</summary>
        public string Handle(string kind, string body, out string errorCD)
        {
            // The reply is either JSON with an empty errorCD, or an empty string with errorCD set;
            // never both.
            errorCD = string.Empty;
            Func<JObject, object> handler;
            // An unknown kind is refused before anything is updated, so it does not trigger
            // production either.
            if (!handlers.TryGetValue(kind, out handler))
            {
                errorCD = InvalidParameters;
                return string.Empty;
            }
            try
            {
                // Production runs before the handler, so any spending check sees the up-to-date
                // totals. Its results stay even when the handler then fails.
                player.Money = Produce("1", player.Money, ref player.MoneyLastUpdate);
                player.Provisions = Produce("2", player.Provisions, ref player.ProvisionLastUpdate);
                // Nothing is rolled back. A handler that throws after changing the player leaves
                // those changes in place, which is why the Spend helpers check before they
                // subtract.
                return JsonConvert.SerializeObject(handler(ParseBody(body)));
            }
            catch (ApiError e)
            {
                // The code the handler chose, for example NotEnoughCost when a balance is too low.
                errorCD = e.ErrorCD;
            }
            catch (Exception)
            {
                // Malformed JSON, a field that will not convert, or any other failure is reported
                // as InvalidParameters.
                errorCD = InvalidParameters;
            }
            return string.Empty;
        }

        // Money and provisions grow before any request reads or spends them, as the game counts them
        // (UserBasicInfo.UpdateFacilityMaterial): the market's (facility 1) or the field's (2) yield_min a minute at its
        // level, up to its soft_limit. The count goes on from the last whole unit made, or starts over at the limit.
        private int Produce(string facilityId, int amount, ref DateTime lastUpdate)
        {
            // Without the facility, or without a master row for its level, the limit is 0 and the
            // amount is returned unchanged. The clock is also reset to now.
            Facility facility = player.Facilities.FirstOrDefault(f => f.FacilityID == facilityId);
            MasterRow row = facility == null ? null : FacilityRow(facility);
            DateTime now = DateTime.Now;
            int limit = row == null ? 0 : row.Int("soft_limit");
            // The count is truncated to whole units. For example, yield_min 3 over 10.5 minutes
            // makes (int)31.5 = 31.
            int made = row == null ? 0 : (int)(row.Int("yield_min") * (now - lastUpdate).TotalMinutes);
            // An example: with soft_limit 1000, an amount of 990 and 31 made, the total reaches
            // 1021. The amount becomes exactly 1000 and the clock restarts now.
            if (row == null || amount + made >= limit)
            {
                lastUpdate = now;
                // An amount already above the limit, such as one raised by a grant or a purchase,
                // is kept and not cut down to the limit.
                return Math.Max(amount, limit);
            }
            // The clock moves forward only by the time the whole units took. In the example, 31 /
            // 3 = 10.33 minutes, so the remaining 0.17 minutes count toward the next unit.
            lastUpdate = lastUpdate.AddMinutes((double)made / row.Int("yield_min"));
            return amount + made;
        }

        /// <summary>The facility's row of m_facility at its level.</summary>
        private MasterRow FacilityRow(Facility facility)
        {
            // Matches both the ID and the current level. A level missing from m_facility gives
            // null, which callers treat as no limit, no cost and no time.
            return masters.Rows("m_facility").FirstOrDefault(r => r.Str("facility_id") == facility.FacilityID && r.Int("facility_lv") == facility.FacilityLevel);
        }

        // ---- user ----

        // ErrorCD 2 (Need Login) on Login tells the game the account has moved to another device.
        private object Login(JObject b)
        {
            string uuid = Str(b, "UUID");
            // A moved account is refused before the UUID is looked at.
            if (player.Moved)
            {
                throw new ApiError(NeedLogin);
            }
            // No account is created yet, or the device sends a different UUID.
            if (string.IsNullOrEmpty(player.UUID) || uuid != player.UUID)
            {
                throw new ApiError(NoUserData);
            }
            // The three IDs the game keeps are all derived from PrintableID; the battle ID only
            // adds a "U". The display and function flags are fixed.
            return new
            {
                UID = new
                {
                    UID = player.UID,
                    PasswordRegisted = player.Password.Length > 0,
                    PrintableID = player.PrintableID,
                    BattleUserID = "U" + player.PrintableID,
                    SwitchingID = player.PrintableID,
                    DontShowYahooMapIcon = 0,
                    DontShowMillativeIcon = 1,
                    FunctionStatus1 = 0,
                    FunctionStatus2 = 0,
                    FunctionStatus3 = 0,
                    FunctionStatus4 = 0,
                },
            };
        }

        private object CreateUser(JObject b)
        {
            // Creating again un-moves the account and issues a new UUID, so the device that held
            // the old UUID can no longer log in.
            player.Moved = false;
            player.UUID = Guid.NewGuid().ToString();
            // The UID is assigned only the first time and is kept across later creations.
            // CreatedAt is not reset here.
            if (player.UID == 0)
            {
                player.UID = 100000001;
            }
            return new { Create = new { UUID = player.UUID, UID = player.UID, CreatedAt = Time(player.CreatedAt) } };
        }

        private object SetPassword(JObject b)
        {
            // Stored as sent. An empty value clears the password, and SwitchUser then refuses
            // every switch.
            player.Password = Str(b, "Value");
            return Empty;
        }

        private object SwitchUser(JObject b)
        {
            // There is one player, so a switch succeeds only to this same account. An unknown ID
            // gives 10001; a missing or wrong password gives 10002.
            if (string.IsNullOrEmpty(player.UUID) || Str(b, "NewUserID") != player.PrintableID)
            {
                throw new ApiError("10001");
            }
            // On success the current UUID is returned, and the device logs in with it from then
            // on.
            if (player.Password.Length == 0 || Str(b, "Password") != player.Password)
            {
                throw new ApiError("10002");
            }
            return new { SwitchResult = new { NewUUID = player.UUID } };
        }

        // The profile popups' limits (最大10文字, 最大17文字): longer is refused with 100, and a word of m_ngword for
        // names or for chat (its type: whole, start, end or anywhere, spaces aside) with 101, as the menu reads them.
        private object UpdateProfil(JObject b)
        {
            string name = Str(b, "Name");
            string comment = Str(b, "Comment");
            // Lengths are counted in .NET chars. Both checks run before anything is stored, so a
            // refused request changes nothing.
            if (name.Length > 10 || comment.Length > 17)
            {
                throw new ApiError(TooLong);
            }
            // The name is checked against rows flagged for names, and the comment against rows
            // flagged for chat.
            if (HasNgWord(name, "name") || HasNgWord(comment, "chat"))
            {
                throw new ApiError(NgWord);
            }
            // An empty name or comment means the old value is kept, not cleared.
            if (name.Length > 0)
            {
                player.Name = name;
            }
            if (comment.Length > 0)
            {
                player.Comment = comment;
            }
            // The favourite hero and its awakened flag change together, and only when a positive
            // ID is sent.
            if (Long(b, "FaviorHeroID") > 0)
            {
                player.FaviorHeroID = Long(b, "FaviorHeroID");
                player.FaviorIsAwaken = Bool(b, "FaviorIsAwaken");
            }
            return new { UserProfils = new { Name = player.Name, Comment = player.Comment, FaviorHeroID = player.FaviorHeroID, FaviorIsAwaken = player.FaviorIsAwaken } };
        }

        private bool HasNgWord(string text, string use)
        {
            // Both the ASCII space and the full-width ideographic space are removed, so spacing
            // cannot split a word. For example, type 3 "abc" matches "x ab c" once it becomes
            // "xabc". The word itself is not stripped.
            text = text.Replace(" ", string.Empty).Replace("　", string.Empty);
            // The column named by use ("name" or "chat") must be 1. Empty words are skipped,
            // because StartsWith, EndsWith and IndexOf would match them in any text.
            return masters.Rows("m_ngword").Where(r => r.Int(use) == 1 && r.Str("word").Length > 0).Any(r =>
            {
                string word = r.Str("word");
                switch (r.Int("type"))
                {
                    case 0: return text.Equals(word, StringComparison.OrdinalIgnoreCase);
                    case 1: return text.StartsWith(word, StringComparison.OrdinalIgnoreCase);
                    case 2: return text.EndsWith(word, StringComparison.OrdinalIgnoreCase);
                    case 3: return text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
                    default: return false;
                }
            });
        }

        private object EditComment(JObject b)
        {
            // Takes Comment when the field is present, else Value. An empty result leaves the
            // stored comment as it is.
            string comment = b["Comment"] != null ? Str(b, "Comment") : Str(b, "Value");
            if (comment.Length > 0)
            {
                player.Comment = comment;
            }
            return Empty;
        }

        private object SetGameOption(JObject b)
        {
            // Only a JSON object is taken; anything else leaves the options as they are.
            var option = b["GameOption"] as JObject;
            if (option != null)
            {
                foreach (JProperty property in option.Properties())
                {
                    // Merges key by key. Keys the request does not send keep their stored values,
                    // and keys that are sent are overwritten with the raw JSON value.
                    player.GameOption[property.Name] = property.Value;
                }
            }
            return Empty;
        }

        private object SetTutorialStatus(JObject b)
        {
            string id = Str(b, "TutorialID");
            if (id.Length == 0)
            {
                throw new ApiError(InvalidParameters);
            }
            // A missing Status is stored as 0.
            player.Tutorial[id] = Int(b, "Status");
            // The main tutorial moves on as the game reads it (MyPageMapMain): to the story's turn (400) once the gacha
            // tutorial has ended, to the arena's (500) once the story tutorial's battle has begun (STORY1 in_battle: the
            // story screen takes a player who left that battle back to the episode).
            if (id == "GACHA" && player.Tutorial[id] == -1 && player.Tutorial["MAIN"] == 320)
            {
                player.Tutorial["MAIN"] = 400;
            }
            else if (id == "STORY1" && player.Tutorial[id] == 50 && player.Tutorial["MAIN"] == 400)
            {
                player.Tutorial["MAIN"] = 500;
            }
            return Empty;
        }

        private object UserData(IEnumerable<UserArena> arenas = null)
        {
            // All due-time checks in this snapshot use the same moment.
            DateTime now = DateTime.Now;
            // Unread news is counted against the same filter the news list uses, so hidden rows
            // never count.
            var news = News().Select(r => r.Str("news_id")).ToList();
            return new
            {
                Name = player.Name,
                Level = player.Level,
                CurrentEXP = player.CurrentEXP,
                Money = player.Money,
                MoneyLastUpdate = Time(player.MoneyLastUpdate),
                Provisions = player.Provisions,
                ProvisionLastUpdate = Time(player.ProvisionLastUpdate),
                Stamina = player.Stamina,
                StaminaLastUpdate = Time(player.StaminaLastUpdate),
                ChargedKoban = player.ChargedKoban,
                FreeKoban = player.FreeKoban,
                UnreadNewsCount = news.Count(id => !player.ReadNews.Contains(id)),
                UnopenGiftCount = player.Gifts.Count(g => !g.IsOpen),
                CompleteResearch = player.Facilities.Any(f => f.CompletionTime.Length > 0 && ParseTime(f.CompletionTime) <= now),
                BlacksmithLevel = player.BlacksmithLevel,
                BlacksmithEXP = player.BlacksmithEXP,
                FaviorHeroID = player.FaviorHeroID,
                FaviorIsAwaken = player.FaviorIsAwaken,
                DefaultPvEDeckNO = player.DefaultPvEDeckNO,
                DefaultPvPDeckNO = player.DefaultPvPDeckNO,
                AdditionalHeroUpperLimit = 0,
                AdditionalEquipmentUpperLimit = 0,
                AdditionalItemUpperLimit = 0,
                HQLat = player.HQLat,
                HQLon = player.HQLon,
                FreeMoveHQ = player.FreeMoveHQ,
                FreeSearch = player.FreeSearch,
                UserArena = (arenas ?? player.Arenas).ToList(),
            };
        }

        /// <summary>
        /// The Before/After block several replies carry. The number fields are copied when it is
        /// built, but the lists are read when Handle serializes the reply. Changes to heroes,
        /// equipment or item counts made later in the same request therefore show in both blocks.
        /// The gift list is always empty here, and items at 0 are left out.
        /// </summary>
        private object Common(IEnumerable<UserArena> arenas = null)
        {
            return new
            {
                UserData = UserData(arenas),
                UserItem = player.Items.Where(i => i.Num > 0).ToList(),
                UserEquipment = player.Equipment,
                UserHero = player.Heroes,
                UserSoul = player.Souls,
                UserGift = new object[0],
                HeroSummary = player.Summaries,
            };
        }

        // ---- facilities ----

        private Facility FindFacility(string id)
        {
            // Every facility call that names an unknown facility ends here with InvalidParameters.
            Facility facility = player.Facilities.FirstOrDefault(f => f.FacilityID == id);
            if (facility == null)
            {
                throw new ApiError(InvalidParameters);
            }
            return facility;
        }

        private object Research(JObject b)
        {
            Facility facility = FindFacility(Str(b, "Value"));
            MasterRow row = FacilityRow(facility);
            // The level's expense, in money (m_item 20001, 銭), as the upgrade dialog shows it.
            int expense = row != null && row.Str("expense_type") == "20001" ? row.Int("expense_num") : 0;
            // The money is taken before the timer is set, so a refusal leaves the facility
            // untouched.
            SpendMoney(expense);
            // The time column is in seconds. Without a row, the upgrade is due at once.
            facility.CompletionTime = Time(DateTime.Now.AddSeconds(row != null ? row.Int("time") : 0));
            return new { UserFacility = facility };
        }

        private object CompleteResearch(JObject b)
        {
            Facility facility = FindFacility(Str(b, "FacilityID"));
            // Finishing at once costs a koban for each started five minutes left (FacilityUpdateController's rate);
            // without koban, the upgrade is still under way until its time (the game shows any error alike).
            double left = facility.CompletionTime.Length > 0 ? (ParseTime(facility.CompletionTime) - DateTime.Now).TotalMinutes : 0;
            if (!Bool(b, "UseKobanFlg") && left > 0)
            {
                throw new ApiError(NowProcessing);
            }
            // For example, 12 minutes left costs ceil(2.4) = 3 koban, 5 minutes costs 1, and a
            // finished timer costs 0 even when UseKobanFlg is set.
            int koban = left > 0 ? (int)Math.Ceiling(left / 5) : 0;
            SpendKoban(koban);
            // The level rises by one unless it is already the highest level m_facility lists for
            // this facility. A facility with no rows at all still rises.
            var levels = masters.Rows("m_facility").Where(r => r.Str("facility_id") == facility.FacilityID).Select(r => r.Int("facility_lv")).ToList();
            if (levels.Count == 0 || facility.FacilityLevel < levels.Max())
            {
                facility.FacilityLevel++;
            }
            facility.CompletionTime = string.Empty;
            return new { UserFacility = facility };
        }

        // ---- equipment ----

        // The piece follows the materials sent (the plates' iron, yarn and gem): the kind sent most (of equal ones, the
        // first) makes a weapon, armour or accessory (equipment_category 1, 2, 3), and their amount the rarity: the ID of
        // the m_compose_require_amulet_num range it falls in (whose amulets the screen asks), the category's row of the
        // highest rarity up to it. Each material gives the blacksmith one exp, against m_blacksmith_exp_table.
        private object ComposeEquipment(JObject b)
        {
            // Totals per material, in ComposeMaterials order (iron, yarn, gem). For example, iron
            // 30, yarn 50 and gem 50 give [30, 50, 50] and an amount of 130.
            var sent = ComposeMaterials.Select(c => List(b, "ComsumeItem").Where(i => Int(i, "ItemCategory") == c).Sum(i => Int(i, "Num"))).ToList();
            int amount = sent.Sum();
            // Only the first amulet entry is looked at.
            JObject amulet = List(b, "ComsumeItem").FirstOrDefault(i => Int(i, "ItemCategory") == Player.CategoryAmulet);
            // Without an amulet in the request, any range holding the amount fits, and the first
            // such row in table order wins.
            MasterRow range = masters.Rows("m_compose_require_amulet_num")
                .FirstOrDefault(r => (amulet == null || r.Str("amulet_id") == Str(amulet, "ItemID")) && r.Int("min") <= amount && amount <= r.Int("max"));
            // When no range holds the amount, the rarity falls back to 1.
            int rarity = range != null ? range.Int("ID") : 1;
            // IndexOf(Max) takes the first of equal maxima. In the example both 50s tie, index 1
            // wins, and the piece is category 2, armour.
            var rows = masters.Rows("m_equipment").Where(r => r.Int("equipment_category") == sent.IndexOf(sent.Max()) + 1).OrderBy(r => r.Int("rarity")).ToList();
            // The highest rarity up to the target, and the last row of it in table order. If every
            // row is rarer than the target, the least rare row is used. The result is null only
            // when the category has no rows.
            MasterRow row = rows.LastOrDefault(r => r.Int("rarity") <= rarity) ?? rows.FirstOrDefault();

            var categories = new List<int>();
            foreach (JObject consumed in List(b, "ComsumeItem"))
            {
                int category = Int(consumed, "ItemCategory");
                string itemId = Str(consumed, "ItemID");
                // Only entries the player holds are taken off the inventory.
                if (player.Items.Any(i => i.ItemCategory == category && i.ItemID == itemId))
                {
                    player.AddItem(category, itemId, -Int(consumed, "Num"));
                }
                // Each consumed category is listed once, in order of first appearance. The reply
                // then shows the player's remaining items of those categories.
                if (!categories.Contains(category))
                {
                    categories.Add(category);
                }
            }
            // With no m_equipment row for the category, a basic weapon is made instead.
            UserEquipment equipment = row != null
                ? player.AddEquipment(row)
                : AddPlainEquipment();
            // The blacksmith gains one exp per material unit sent. For example, 130 units added to
            // 20 stored exp climb from 150 against m_blacksmith_exp_table.
            var smith = Climb("m_blacksmith_exp_table", "blacksmith_level", player.BlacksmithLevel, player.BlacksmithEXP + amount);
            (player.BlacksmithLevel, player.BlacksmithEXP) = (smith.Level, (int)smith.Exp);
            return new
            {
                UserEquipment = equipment,
                Material = categories.Select(c => new { MaterialCategory = c, Detail = player.Items.Where(i => i.ItemCategory == c).ToList() }).ToList(),
            };
        }

        private UserEquipment AddPlainEquipment()
        {
            // A fixed piece with equipment ID "1" in category 1 (weapon), under a new ID from the
            // player's counter.
            var equipment = new UserEquipment { UserEquipmentID = player.NewId(), EquipmentID = "1", EquipmentCategory = 1 };
            player.Equipment.Add(equipment);
            return equipment;
        }

        // Each piece gives the materials m_decompose_result names for its category and rarity.
        private object DecomposeEquipment(JObject b)
        {
            var gained = new List<UserItem>();
            // IDs are handled one by one with no rollback. If an unknown ID comes after valid
            // ones, the earlier pieces are already gone and their materials already given when the
            // request is refused.
            foreach (long id in Longs(b, "UserEquipmentIDs"))
            {
                UserEquipment equipment = player.Equipment.FirstOrDefault(e => e.UserEquipmentID == id);
                if (equipment == null)
                {
                    throw new ApiError(InvalidParameters);
                }
                player.Equipment.Remove(equipment);
                // The piece is also taken off every hero who wore it.
                player.Heroes.ForEach(h => h.UserEquipmentIDs.Remove(id));
                MasterRow row = masters.Rows("m_equipment").FirstOrDefault(r => r.Str("equipment_id") == equipment.EquipmentID);
                // A piece with no master row counts as rarity 0 and gets the result row for rarity
                // 0, if there is one.
                int rarity = row != null ? row.Int("rarity") : 0;
                MasterRow result = masters.Rows("m_decompose_result").FirstOrDefault(r => r.Int("equipment_category") == equipment.EquipmentCategory && r.Int("rarity") == rarity);
                if (result == null)
                {
                    // Without a result row, the piece is still destroyed and gives nothing.
                    continue;
                }
                foreach (var material in DecomposeMaterials)
                {
                    // The columns are the prefix plus "_num" and "_id", for example iron_num and
                    // iron_id.
                    int num = result.Int(material.Column + "_num");
                    if (num <= 0)
                    {
                        continue;
                    }
                    UserItem item = player.AddItem(material.Category, result.Str(material.Column + "_id"), num);
                    // Sums per held item. If two pieces each give 5 of the same iron, the reply
                    // shows one entry of 10.
                    UserItem sum = gained.FirstOrDefault(g => g.UserItemID == item.UserItemID);
                    if (sum == null)
                    {
                        sum = new UserItem { UserItemID = item.UserItemID, ItemCategory = item.ItemCategory, ItemID = item.ItemID };
                        gained.Add(sum);
                    }
                    sum.Num += num;
                }
            }
            // The player's totals after all gains, for the same items and in the same order.
            var held = gained.Select(g => player.Items.First(i => i.UserItemID == g.UserItemID)).ToList();
            // ModifiedMaterial shows what was gained and ResultMaterial what is now held, both
            // grouped by category.
            return new { ModifiedMaterial = ByCategory(gained), ResultMaterial = ByCategory(held) };
        }

        private static List<object> ByCategory(List<UserItem> items)
        {
            // Groups keep the order in which each category first appears.
            return items.GroupBy(i => i.ItemCategory).Select(g => (object)new { MaterialCategory = g.Key, Detail = g.ToList() }).ToList();
        }

        private object UpdateProtectEquipment(JObject b)
        {
            foreach (JObject info in List(b, "ProtectInfo"))
            {
                long id = Long(info, "UserEquipmentID");
                // Unknown IDs are ignored. A missing IsProtect reads as false, which unprotects
                // the piece.
                foreach (UserEquipment equipment in player.Equipment.Where(e => e.UserEquipmentID == id))
                {
                    equipment.IsProtected = Bool(info, "IsProtect");
                }
            }
            return Empty;
        }

        private object EquipItem(JObject b)
        {
            UserHero hero = FindHero(Long(b, "UserHeroID"));
            long equipmentId = Long(b, "UserEquipmentID");
            if (!Bool(b, "IsEquip"))
            {
                // Unequipping removes the ID if the hero has it and does not check anything else.
                hero.UserEquipmentIDs.Remove(equipmentId);
                return Empty;
            }
            UserEquipment equipment = player.Equipment.FirstOrDefault(e => e.UserEquipmentID == equipmentId);
            if (equipment == null)
            {
                throw new ApiError(InvalidParameters);
            }
            // The piece is taken off any other hero first, so it is worn by one hero at most.
            player.Heroes.ForEach(h => h.UserEquipmentIDs.Remove(equipmentId));
            // One piece per category: a hero who wears weapon 7 and is given weapon 9 drops 7 and
            // then gains 9. IDs no longer in the equipment list are not matched and stay.
            hero.UserEquipmentIDs.RemoveAll(id => player.Equipment.Any(e => e.UserEquipmentID == id && e.EquipmentCategory == equipment.EquipmentCategory));
            hero.UserEquipmentIDs.Add(equipmentId);
            return Empty;
        }

        // ---- map ----

        // A move takes a free one, else HQMoveCost in both money and provisions (refused unless both cover it).
        private object UpdateHQ(JObject b)
        {
            // The snapshot is taken before any charge. Its money and provisions are the old
            // values.
            object before = UserData();
            if (player.FreeMoveHQ > 0)
            {
                player.FreeMoveHQ--;
            }
            else if (player.Money < HQMoveCost || player.Provisions < HQMoveCost)
            {
                throw new ApiError(NotEnoughCost);
            }
            else
            {
                SpendMoney(HQMoveCost);
                SpendProvisions(HQMoveCost);
            }
            // Missing coordinates read as 0.
            player.HQLat = Double(b, "Latitude");
            player.HQLon = Double(b, "Longitude");
            return new { Pos = new { Latitude = player.HQLat, Longitude = player.HQLon, HistoryGachaID = 0L }, Before = before, After = UserData() };
        }

        // The prefecture of the point sent: that of the nearest government office.
        private object GetGeoInfo(JObject b)
        {
            // east is the cosine of the latitude. It shrinks longitude gaps to their ground width;
            // at latitude 35 one degree of longitude counts as about 0.82.
            double lat = Double(b, "Latitude"), lon = Double(b, "Longitude"), east = Math.Cos(lat * Math.PI / 180);
            // Squared distances are compared, so no square root is needed. Any point, even far
            // outside the table's range, gets the nearest office, and on a tie the earlier row
            // wins.
            var p = Prefectures.OrderBy(x => Math.Pow(x.Lat - lat, 2) + Math.Pow((x.Lon - lon) * east, 2)).First();
            return new { GeoInfo = new { AreaID = p.Area, Address = p.Name } };
        }

        /// <summary>A point of the request's area (SWLat/SWLon to NELat/NELon).</summary>
        private object Position(JObject area, long historyGachaId = 0)
        {
            // Uniform in the rectangle the request gives. Missing corners read as 0, which puts
            // the point at 0, 0.
            double lat = Double(area, "SWLat") + (Double(area, "NELat") - Double(area, "SWLat")) * random.NextDouble();
            double lon = Double(area, "SWLon") + (Double(area, "NELon") - Double(area, "SWLon")) * random.NextDouble();
            return new { Latitude = lat, Longitude = lon, HistoryGachaID = historyGachaId };
        }

        // What others left in the area the request names, as the map shows it (MapDataSetting.GetShareItemAPI): souls of
        // m_hero that their searches shared (ObjectType 0) and, at each gacha spot (GachaPos), the soul its summon
        // shared there (ObjectType 2, the spot's HistoryGachaID); each is gone within the hour (DespawnTime).
        private object UpdateCurrentPosition(JObject b)
        {
            var finds = new List<object>();
            var spots = new List<object>();
            // Five finds: the first GachaSpots (2) are gacha spots and the remaining SharedFinds
            // (3) are plain shared finds.
            for (int i = 0; i < GachaSpots + SharedFinds; i++)
            {
                // Each find draws its own hero, so the same hero can appear more than once.
                MasterRow hero = Pick(masters.Heroes());
                if (hero == null)
                {
                    // With an empty m_hero, both lists stay empty.
                    break;
                }
                bool spot = i < GachaSpots;
                // A spot's new ID goes into both its position and its placed item, which ties the
                // two together.
                long historyId = spot ? player.NewId() : 0;
                object pos = Position(b, historyId);
                if (spot)
                {
                    spots.Add(pos);
                }
                // DespawnTime is 1 to 60 minutes from now, because random.Next excludes its upper
                // bound of 61. Every find gets a new UserObjectID.
                finds.Add(new
                {
                    PlacedItem = new
                    {
                        ItemCategory = Player.CategorySoul,
                        ItemID = hero.Str("hero_id"),
                        ObjectType = spot ? 2 : 0,
                        UserObjectID = player.NewId(),
                        Num = 1,
                        DespawnTime = Time(DateTime.Now.AddMinutes(random.Next(1, 61))),
                        HistoryGachaID = historyId,
                        event_effect_flg = false,
                    },
                    Pos = pos,
                });
            }
            return new { SearchResult = finds, GachaPos = spots };
        }

        private MasterRow Pick(IEnumerable<MasterRow> rows)
        {
            var list = rows.ToList();
            // Uniform over the rows, or null when there are none.
            return list.Count > 0 ? list[random.Next(list.Count)] : null;
        }

        // A search takes a free one, else SearchCost money. It drops, in the searched area, a soul of a hero of
        // m_hero and one of an item of m_item that the player holds as items.
        private object Search(JObject b)
        {
            // A free search is used first. Without one, SpendMoney refuses before any drop is
            // made.
            if (player.FreeSearch > 0)
            {
                player.FreeSearch--;
            }
            else
            {
                SpendMoney(SearchCost);
            }
            var drops = new List<object>();
            MasterRow hero = Pick(masters.Heroes());
            if (hero != null)
            {
                player.AddSoul(hero, 1);
                drops.Add(Placed(Player.CategorySoul, hero.Str("hero_id"), b));
            }
            // Only m_item rows whose category is one that the player keeps as items can drop.
            MasterRow item = Pick(masters.Rows("m_item").Where(r => Player.ItemCategories.Contains(r.Int("item_category"))));
            if (item != null)
            {
                player.AddItem(item.Int("item_category"), item.Str("item_id"), 1);
                drops.Add(Placed(item.Int("item_category"), item.Str("item_id"), b));
            }
            return new { SearchResult = drops };
        }

        private object Placed(int category, string itemId, JObject area)
        {
            // Drops are always ObjectType 0 with a new object ID and a random point in the
            // request's area.
            return new
            {
                PlacedItem = new { ItemCategory = category, ItemID = itemId, ObjectType = 0, UserObjectID = player.NewId(), Num = 1, event_effect_flg = false },
                Pos = Position(area),
            };
        }

        // ---- gacha ----

        private Gacha FindGacha(JObject b)
        {
            // Both IDs must match a gacha in the player's list.
            Gacha gacha = player.Gachas.FirstOrDefault(g => g.GachaID == Str(b, "GachaID") && g.GachaDetailID == Str(b, "GachaDetailID"));
            if (gacha == null)
            {
                throw new ApiError(InvalidParameters);
            }
            return gacha;
        }

        private object GetGachaRate(JObject b)
        {
            Gacha gacha = FindGacha(b);
            var pool = masters.Heroes();
            // Every hero in the pool has the same weight, which matches ExecGacha's uniform draw.
            // With 4 heroes, three of rarity 3 and one of rarity 5, each hero gets 0.25, rarity 3
            // gets 0.75 and rarity 5 gets 0.25. An empty pool gives 0 and empty lists.
            double rate = pool.Count > 0 ? 1.0 / pool.Count : 0;
            return new
            {
                GachaRate = new[]
                {
                    new
                    {
                        Title = gacha.Name,
                        RarityRate = pool.GroupBy(r => r.Int("rarity")).OrderBy(g => g.Key).Select(g => new { Rarity = g.Key, Rate = g.Count() * rate }).ToList(),
                        ItemRate = pool.Select(r => new { ItemCategory = Player.CategoryHero, ItemID = r.Str("hero_id"), Rate = rate }).ToList(),
                    },
                },
            };
        }

        // The price comes off the currency the gacha names (koban, or an item the player holds); each draw gives a
        // hero of the pool, placed in the screen's area. The result is kept for GetLastGachaResult.
        private object ExecGacha(JObject b)
        {
            Gacha gacha = FindGacha(b);
            MasterRow currency = masters.Rows("m_item").FirstOrDefault(r => r.Str("item_id") == gacha.CurrencyItemID);
            // A currency with no m_item row is treated as koban.
            int category = currency != null ? currency.Int("item_category") : Player.CategoryKoban;
            // The held item is matched by ItemID alone, whatever its category.
            UserItem item = player.Items.FirstOrDefault(i => i.ItemID == gacha.CurrencyItemID);
            bool koban = category == Player.CategoryKoban || category == Player.CategoryFreeKoban;
            if (koban)
            {
                SpendKoban(gacha.Price);
            }
            else
            {
                // Holding none counts as 0, so a price of 0 passes either way.
                if ((item != null ? item.Num : 0) < gacha.Price)
                {
                    throw new ApiError(NotEnoughCost);
                }
                if (item != null)
                {
                    item.Num -= gacha.Price;
                }
            }
            var pool = masters.Heroes();
            var result = new List<object>();
            // Draws are made with replacement, DrawTimes of them. With an empty pool the price is
            // still taken and the result is empty.
            for (int i = 0; i < gacha.DrawTimes && pool.Count > 0; i++)
            {
                UserHero hero = player.AddHero(pool[random.Next(pool.Count)]);
                result.Add(new
                {
                    PlacedItem = new { UserItemID = hero.UserHeroID, ItemCategory = Player.CategoryHero, ItemID = hero.HeroID.ToString(), Num = 1 },
                    Pos = Position(b),
                });
            }
            // Replaces the previous result of this gacha.
            lastGacha[gacha.GachaID + "_" + gacha.GachaDetailID] = result;
            return new { GachaResult = result };
        }

        private object GetLastGachaResult(JObject b)
        {
            List<object> result;
            // Gives an empty list when this gacha has not been drawn since this object was made.
            return new { GachaResult = lastGacha.TryGetValue(Str(b, "GachaID") + "_" + Str(b, "GachaDetailID"), out result) ? result : new List<object>() };
        }

        // ---- story ----

        // The episode's cost (m_episode) comes off the stamina, which has recovered as the game counts it.
        private object BattleStart(JObject b)
        {
            MasterRow episode = masters.Rows("m_episode").FirstOrDefault(r => r.Str("episode_id") == Str(b, "Value"));
            if (episode == null)
            {
                throw new ApiError(InvalidParameters);
            }
            int max = MaxStamina();
            // Stamina is brought up to date first, so the check below sees what has recovered
            // until now.
            player.RecoverStamina(max);
            // Too little stamina is a normal reply with Result 2 and an empty BattleID, not an
            // error. Nothing is taken.
            if (player.Stamina < episode.Int("cost"))
            {
                return new { CheckResult = new { Result = NotEnoughStamina, BattleID = string.Empty }, UserData = UserData() };
            }
            // At or above the maximum, the recovery clock starts now. Below it, the clock keeps
            // running, so part of a minute already spent toward recovery is not lost.
            if (player.Stamina >= max)
            {
                player.StaminaLastUpdate = DateTime.Now;
            }
            // For example, a maximum of 50, stamina 50 and cost 8: the clock restarts and 42 is
            // left.
            player.Stamina -= episode.Int("cost");
            // BattleEnd later echoes whatever BattleID the game sends and does not check it.
            return new { CheckResult = new { Result = 0, BattleID = "B" + player.NewId() }, UserData = UserData() };
        }

        // The episode's m_reward set (reward_set_id), its first-clear set once (first_reward_set_id) and its user_exp are
        // credited, as the result screen shows them.
        private object EpisodeClear(JObject b)
        {
            MasterRow episode = masters.Rows("m_episode").FirstOrDefault(r => r.Str("episode_id") == Str(b, "EpisodeID"));
            if (episode == null)
            {
                throw new ApiError(InvalidParameters);
            }
            StoryProgress progress = player.Progress(episode.Str("episode_id"));
            // This must be read before the flag is set below; otherwise the first-clear reward
            // would never be given.
            bool firstClear = !progress.IsCleared;
            progress.IsCleared = true;
            MergeMissions(progress, Bools(b, "MissionResult"));
            (player.Level, player.CurrentEXP) = Climb("m_user_level", "level", player.Level, player.CurrentEXP + episode.Int("user_exp"));

            // The episode's own set is given on every clear. The level and exp are already raised
            // above through m_user_level.
            var rewards = new List<object>
            {
                new { RewardType = RewardEpisode, Reward = new[] { Reward(GrantRewardSet(episode.Str("reward_set_id"))) } },
            };
            if (firstClear)
            {
                rewards.Add(new { RewardType = RewardFirstClear, Reward = new[] { Reward(GrantRewardSet(episode.Str("first_reward_set_id"))) } });
            }
            // The mission entry appears whenever the first three missions are all cleared, and it
            // carries no items.
            if (progress.MissionStatus.Count >= 3 && progress.MissionStatus.Take(3).All(m => m))
            {
                rewards.Add(new { RewardType = RewardMission, Reward = new[] { Reward(new UserItem[0]) } });
            }
            return new { RewardInfo = rewards };
        }

        /// <summary>Gives the rows of an m_reward set; what they gave, as items (the result screen shows each by its category).</summary>
        private UserItem[] GrantRewardSet(string rewardId)
        {
            var given = new List<UserItem>();
            // Rows are given in index order. An ID with no rows gives nothing and returns an empty
            // array.
            foreach (MasterRow row in masters.Rows("m_reward").Where(r => r.Str("reward_id") == rewardId).OrderBy(r => r.Int("index")))
            {
                Grant(row.Int("disp_item_category"), row.Str("disp_item_id"), row.Int("disp_item_num"));
                // A display record only. It has no UserItemID; Grant above is what actually
                // changes the player.
                given.Add(new UserItem { ItemCategory = row.Int("disp_item_category"), ItemID = row.Str("disp_item_id"), Num = row.Int("disp_item_num") });
            }
            return given.ToArray();
        }

        /// <summary>
        /// Where exp, counted within the level as the game shows it, takes a level of a level table (the user's m_user_level,
        /// the blacksmith's m_blacksmith_exp_table): each row with a next level (next 1) takes its req_next_exp to the next;
        /// the last level keeps none.
        /// </summary>
        private (int Level, long Exp) Climb(string table, string levelColumn, int level, long exp)
        {
            MasterRow row;
            // The row is looked up again for each level. For example, with level 3 needing 100 and
            // level 4 needing 150, 280 exp becomes 180 at level 4 and then 30 at level 5.
            while ((row = masters.Rows(table).FirstOrDefault(r => r.Int(levelColumn) == level)) != null && row.Int("next") == 1
                && exp >= row.Int("req_next_exp"))
            {
                exp -= row.Int("req_next_exp");
                level++;
            }
            // If level 5 has next 0, the 30 is dropped and exp is 0. If it has next 1, 30 is kept.
            // A level with no row keeps the exp unchanged.
            return (level, row != null && row.Int("next") != 1 ? 0 : exp);
        }

        private static object Reward(UserItem[] items)
        {
            // Only the item list is filled; heroes, equipment and souls are always empty.
            return new { UserItem = items, UserHero = new object[0], UserEquipment = new object[0], UserSoul = new object[0] };
        }

        private object SetMissionStatus(JObject b)
        {
            string episodeId = Str(b, "EpisodeID");
            if (episodeId.Length == 0)
            {
                throw new ApiError(InvalidParameters);
            }
            MergeMissions(player.Progress(episodeId), Bools(b, "MissionStatus"));
            return Empty;
        }

        private static void MergeMissions(StoryProgress progress, List<bool> missions)
        {
            // The stored list grows with false entries to fit. Each entry is OR-ed, so a mission
            // once cleared stays cleared. For example, [true, false] merged with [false, true,
            // true] becomes [true, true, true].
            for (int i = 0; i < missions.Count; i++)
            {
                while (progress.MissionStatus.Count <= i)
                {
                    progress.MissionStatus.Add(false);
                }
                progress.MissionStatus[i] = progress.MissionStatus[i] || missions[i];
            }
        }

        // ---- PvP ----

        private object RoomInfo(string roomId, int category, int matchType, long hostUid)
        {
            // Arena creates the record when it is missing, so even looking at a room adds the
            // arena to the player.
            UserArena arena = Arena(category);
            return new
            {
                RoomID = roomId,
                Season = 1,
                MatchType = matchType,
                ArenaCategory = category,
                ArenaRank = arena.ArenaRank,
                ArenaRate = arena.ArenaRate,
                HostUID = hostUid,
                GuestUID = 0L,
            };
        }

        private object GetRoom(JObject b)
        {
            int category;
            // The chosen category is remembered for the battle calls that follow.
            arenaCategory = int.TryParse(Str(b, "Value"), out category) ? category : DefaultArena;
            return new { RoomInfo = RoomInfo(string.Empty, arenaCategory, 0, 0) };
        }

        private object CreateRoom(JObject b)
        {
            // A missing ArenaCategory reads as 0.
            arenaCategory = Int(b, "ArenaCategory");
            return new { RoomInfo = RoomInfo(Str(b, "RoomID"), arenaCategory, Int(b, "MatchType"), player.UID) };
        }

        private object PvPBattleStart(JObject b)
        {
            // Both sides are built from the player's own deck. The guest is an NPC with UID 0, and
            // a new seed is drawn for each start.
            UserArena arena = Arena(arenaCategory);
            return new
            {
                PvPBattleInfo = new
                {
                    RoomID = Str(b, "RoomID"),
                    ArenaCategory = arenaCategory,
                    ArenaRank = arena.ArenaRank,
                    StartTimeUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    Host = BattleUser(player.UID, player.Name, false, arena),
                    Guest = BattleUser(0, "NPC", true, arena),
                    Seed = random.Next(),
                },
            };
        }

        private object BattleUser(long uid, string name, bool npc, UserArena arena)
        {
            // The default PvP deck is used if it exists, else the first deck, else an empty one.
            Deck deck = player.Decks.FirstOrDefault(d => d.DeckNo == player.DefaultPvPDeckNO) ?? player.Decks.FirstOrDefault() ?? new Deck();
            // Heroes are taken in slot order. Slots emptied by RemoveHeroes (ID 0) and heroes no
            // longer held are left out.
            var heroes = deck.DeckHeroInfos.OrderBy(d => d.Index).Select(d => player.Heroes.FirstOrDefault(h => h.UserHeroID == d.UserHeroID)).Where(h => h != null).ToList();
            // Only the equipment those heroes wear is sent.
            var equipmentIds = heroes.SelectMany(h => h.UserEquipmentIDs).ToList();
            return new
            {
                UID = uid,
                Name = name,
                ArenaRank = arena.ArenaRank,
                ArenaRate = arena.ArenaRate,
                Level = player.Level,
                DeckNo = deck.DeckNo,
                SpecialSkillID = string.Empty,
                LeaderIndex = deck.LeaderIndex,
                Address = "東京都",
                IsNPC = npc,
                DeckHero = heroes,
                UserEquipment = player.Equipment.Where(e => equipmentIds.Contains(e.UserEquipmentID)).ToList(),
            };
        }

        // The rate moves by the m_arena_rank row of the player's rank: its win_adjust_point for a win (Result 1), its
        // lose_adjust_point for a loss (-1), down to 0; a draw leaves it. The rank is then the row whose rates hold the rate.
        private object PvPBattleEnd(JObject b)
        {
            UserArena arena = Arena(arenaCategory);
            // The arena is changed in place, so the Before block needs this copy; otherwise it
            // would show the new values.
            var before = new UserArena { ArenaCategory = arena.ArenaCategory, ArenaRank = arena.ArenaRank, ArenaRate = arena.ArenaRate, MaxArenaRank = arena.MaxArenaRank, MaxArenaRate = arena.MaxArenaRate };
            var ranks = masters.Rows("m_arena_rank").Where(r => r.Int("arena_category") == arena.ArenaCategory).ToList();
            MasterRow rank = ranks.FirstOrDefault(r => r.Int("rank") == arena.ArenaRank);
            int result = Int(b, "Result");
            // Any positive Result counts as a win and any negative one as a loss. For example,
            // rate 30 with win 20 and lose 50 gives +20, or -min(30, 50) = -30 down to 0. Without
            // a rank row, nothing changes.
            int change = rank == null || result == 0 ? 0 : result > 0 ? rank.Int("win_adjust_point") : -Math.Min(arena.ArenaRate, rank.Int("lose_adjust_point"));
            arena.ArenaRate += change;
            // The first row whose range holds the new rate sets the rank. If no row holds it, the
            // rank stays.
            MasterRow reached = ranks.FirstOrDefault(r => r.Int("min_rate") <= arena.ArenaRate && arena.ArenaRate <= r.Int("max_rate"));
            arena.ArenaRank = reached != null ? reached.Int("rank") : arena.ArenaRank;
            // The maximum rate and rank only ever rise.
            arena.MaxArenaRate = Math.Max(arena.MaxArenaRate, arena.ArenaRate);
            arena.MaxArenaRank = Math.Max(arena.MaxArenaRank, arena.ArenaRank);
            // The changed arena is listed first in both blocks, followed by the player's other
            // arenas.
            var others = player.Arenas.Where(a => a != arena).ToList();
            return new
            {
                Result = new { RateChanges = change, RankChanges = arena.ArenaRank - before.ArenaRank, Destroyed = Int(b, "Destroyed"), Broken = Int(b, "Broken"), MyLeaderIconID = 0, RivalLeaderIconID = 0 },
                Before = Common(new[] { before }.Concat(others)),
                After = Common(new[] { arena }.Concat(others)),
                RewardInfo = new object[0],
            };
        }

        private UserArena Arena(int category)
        {
            UserArena arena = player.Arenas.FirstOrDefault(a => a.ArenaCategory == category);
            if (arena == null)
            {
                // A new arena starts at rank 1 with a maximum rank of 1.
                arena = new UserArena { ArenaCategory = category, ArenaRank = 1, MaxArenaRank = 1 };
                player.Arenas.Add(arena);
            }
            return arena;
        }

        // ---- deck ----

        private object EditDeck(JObject b)
        {
            // Missing fields read as 0, and slots are sorted by Index. The heroes named are not
            // checked against the player's list.
            var deck = new Deck
            {
                DeckNo = Int(b, "DeckNo"),
                LeaderIndex = Int(b, "LeaderIndex"),
                DeckHeroInfos = List(b, "DeckHeroInfos")
                    .Select(h => new DeckHero { Index = Int(h, "Index"), UserHeroID = Long(h, "UserHeroID") })
                    .OrderBy(h => h.Index)
                    .ToList(),
            };
            // Checked before anything is stored, so a refusal changes no deck.
            if (deck.DeckNo < 0)
            {
                throw new ApiError(InvalidParameters);
            }
            // A deck with the same number is replaced whole, and the list stays sorted by deck
            // number.
            player.Decks.RemoveAll(d => d.DeckNo == deck.DeckNo);
            player.Decks.Add(deck);
            player.Decks.Sort((x, y) => x.DeckNo.CompareTo(y.DeckNo));
            return new { DeckData = deck };
        }

        private object SetLeader(JObject b)
        {
            // Only the deck has to exist; the leader index is stored as sent.
            Deck deck = player.Decks.FirstOrDefault(d => d.DeckNo == Int(b, "DeckNo"));
            if (deck == null)
            {
                throw new ApiError(InvalidParameters);
            }
            deck.LeaderIndex = Int(b, "LeaderIndex");
            return Empty;
        }

        // ---- items ----

        private UserItem FindItem(long userItemId)
        {
            UserItem item = player.Items.FirstOrDefault(i => i.UserItemID == userItemId);
            if (item == null)
            {
                throw new ApiError(InvalidParameters);
            }
            return item;
        }

        private object UseItem(JObject b)
        {
            UserItem item = FindItem(Long(b, "UserItemID"));
            // "7" is the same code as NotEnoughCost.
            if (item.Num <= 0)
            {
                throw new ApiError("7");
            }
            // One unit is used whatever the item is; only stamina-heal items have an effect here.
            item.Num--;
            if (item.ItemCategory == Player.CategoryStaminaHeal)
            {
                player.RecoverStamina(MaxStamina());
                // The heal is added on top of recovered stamina and is not capped at the maximum.
                // The recovery clock then starts over.
                player.Stamina += StaminaHeal(item.ItemID);
                player.StaminaLastUpdate = DateTime.Now;
            }
            return new { UserItem = item };
        }

        // Value type 1 heals value1 points, value type 2 heals value1 percent of the level's maximum.
        private int StaminaHeal(string itemId)
        {
            MasterRow row = masters.Rows("m_item").FirstOrDefault(r => r.Int("item_category") == Player.CategoryStaminaHeal && r.Str("item_id") == itemId);
            if (row == null)
            {
                return 0;
            }
            if (row.Int("value_type") == 2)
            {
                // The result is rounded up. For example, 30 percent of 50 is 15, and 33 percent of
                // 50 is 16.5, which becomes 17.
                return (int)Math.Ceiling(MaxStamina() * row.Int("value1") / 100.0);
            }
            return row.Int("value1");
        }

        private int MaxStamina()
        {
            MasterRow level = masters.Rows("m_user_level").FirstOrDefault(r => r.Int("level") == player.Level);
            // A level with no row gives a maximum of 0.
            return level != null ? level.Int("stamina") : 0;
        }

        private object SendItemBuy(JObject b)
        {
            ShopItem item = shopItems.FirstOrDefault(s => s.ShopItemID == Str(b, "ShopItemID"));
            int num = Int(b, "Num");
            if (item == null || num <= 0)
            {
                throw new ApiError(InvalidParameters);
            }
            // 0 for an item never bought.
            int bought = player.ShopBought.GetValueOrDefault(item.ShopItemID);
            // For example, LimitNum 3 with 2 bought leaves 1, so asking for 2 is refused.
            if (item.LimitNum >= 0 && item.LimitNum - bought < num)
            {
                throw new ApiError(HardLimitExceeded);
            }
            int price = item.Price * num;
            // CurrencyMoney is paid in money; any other currency is paid in koban.
            if (item.CurrencyItemID == CurrencyMoney)
            {
                SpendMoney(price);
            }
            else
            {
                SpendKoban(price);
            }
            // Purchases are counted only for limited items, which is all that ShopStock reads.
            if (item.LimitNum >= 0)
            {
                player.ShopBought[item.ShopItemID] = bought + num;
            }
            // Each purchase gives the item's own Num, times the count bought.
            player.AddItem(item.ItemCategory, item.ItemID, item.Num * num);
            return Empty;
        }

        // An item of limited stock can be bought LimitNum times in all (ResetType 0: never restocked).
        private List<ShopItem> ShopStock()
        {
            foreach (ShopItem item in shopItems.Where(i => i.LimitNum >= 0))
            {
                // The shared ShopItem objects are rewritten before each listing. For example,
                // LimitNum 3 with 1 bought gives CanBuyNum 2; unlimited items keep 99.
                item.CanBuyNum = Math.Max(0, item.LimitNum - player.ShopBought.GetValueOrDefault(item.ShopItemID));
            }
            return shopItems;
        }

        private void FillShop()
        {
            var rows = masters.Rows("m_item");
            // Up to two stamina-heal items and then one spirit iron, each in m_item order. Missing
            // rows simply shorten the list.
            var picks = rows.Where(r => r.Int("item_category") == Player.CategoryStaminaHeal).Take(2)
                .Concat(rows.Where(r => r.Int("item_category") == Player.CategorySpiritIron).Take(1))
                .ToList();
            for (int i = 0; i < picks.Count; i++)
            {
                MasterRow row = picks[i];
                // The last pick is sold for koban only when there are at least two picks; a single
                // pick is sold for money.
                bool koban = i == picks.Count - 1 && picks.Count > 1;
                string name = row.Str("name_printable").Length > 0 ? row.Str("name_printable") : row.Str("name");
                // With three picks: S1 is a heal item for 100 money, unlimited; S2 is a heal item
                // for 100 money with a limit of 3; S3 is iron for 10 koban with a limit of 3.
                // Their DispPriority is 3, 2 and 1.
                shopItems.Add(new ShopItem
                {
                    ShopItemID = "S" + (i + 1),
                    ShopID = koban ? ShopKoban : ShopMoney,
                    Name = name,
                    Desc = row.Str("desc"),
                    ItemCategory = row.Int("item_category"),
                    ItemID = row.Str("item_id"),
                    CurrencyItemID = koban ? CurrencyKoban : CurrencyMoney,
                    Price = koban ? 10 : 100,
                    LimitNum = i == 0 ? -1 : ShopLimit,
                    DispPriority = picks.Count - i,
                });
            }

            // Each pack is price, charged koban and bonus free koban. For example, P2 costs 600
            // and gives 300 charged and 10 free, under product ID "koban_300" with Priority 2.
            int[][] packs = { new[] { 120, 60, 0 }, new[] { 600, 300, 10 }, new[] { 1200, 600, 40 } };
            for (int i = 0; i < packs.Length; i++)
            {
                shopProducts.Add(new ShopProduct
                {
                    ShopProductID = "P" + (i + 1),
                    Name = "小判" + packs[i][1] + "枚",
                    Price = packs[i][0],
                    Priority = packs.Length - i,
                    DiaValue = packs[i][1],
                    FreeDiaValue = packs[i][2],
                    IAPProductID = "koban_" + packs[i][1],
                    IABProductID = "koban_" + packs[i][1],
                });
            }
        }

        // ---- heroes ----

        private UserHero FindHero(long userHeroId)
        {
            UserHero hero = player.Heroes.FirstOrDefault(h => h.UserHeroID == userHeroId);
            if (hero == null)
            {
                throw new ApiError(InvalidParameters);
            }
            return hero;
        }

        private void RemoveHeroes(IEnumerable<long> ids)
        {
            foreach (long id in ids)
            {
                // The hero goes from the hero list, and its deck slots are kept but emptied.
                player.Heroes.RemoveAll(h => h.UserHeroID == id);
                foreach (DeckHero slot in player.Decks.SelectMany(d => d.DeckHeroInfos).Where(s => s.UserHeroID == id))
                {
                    // 0 marks an empty slot, which BattleUser then skips.
                    slot.UserHeroID = 0;
                }
            }
        }

        private MasterRow HeroRow(string heroId)
        {
            // Matched by the string ID; callers pass HeroID.ToString().
            return masters.Rows("m_hero").FirstOrDefault(r => r.Str("hero_id") == heroId);
        }

        private static int ByRarity(int[] table, MasterRow hero)
        {
            int rarity = hero != null ? hero.Int("rarity") : 0;
            // A hero with no master row counts as rarity 0, which gives 0.
            return rarity > 0 && rarity < table.Length ? table[rarity] : 0;
        }

        /// <summary>
        /// Where exp, counted from the start of the level, takes a hero through its m_hero_exp_table rows (of its table, or
        /// of the one the column names), as the game walks them (HeroInfo.getLevelInfoFromExp): the level, the exp into it
        /// and the exp of the levels passed.
        /// </summary>
        private (int Level, int Exp, int Passed) Walk(MasterRow hero, int level, int exp, string table = "exp_table_id")
        {
            // The column names which table to follow: the level table, or the kizuna table for
            // presents. A missing hero row gives table 0.
            int tableId = hero != null ? hero.Int(table) : 0;
            // reached counts rows rather than reading current_level, so the table is taken to have
            // one row per level without gaps.
            int reached = level - 1;
            int total = 0;
            int passed = 0;
            // For example, level 2 with 250 exp, where level 2 needs 100 and level 3 needs 200.
            // The first row brings the total to 100, and 250 is not below it, so passed becomes
            // 100.
            foreach (MasterRow row in masters.Rows("m_hero_exp_table").Where(r => r.Int("exp_table_id") == tableId && r.Int("current_level") >= level).OrderBy(r => r.Int("current_level")))
            {
                total += row.Int("req_next_exp");
                reached++;
                if (exp < total)
                {
                    // The second row brings the total to 300, and 250 is below it, so the result
                    // is level 3 with 150 exp into it and 100 passed.
                    return (reached, exp - passed, passed);
                }
                passed = total;
            }
            // When the rows run out, the hero stays at the last row's level with 0 exp and the
            // surplus is dropped. With no rows at all, the level is kept.
            return (Math.Max(reached, level), 0, passed);
        }

        private MasterRow Evolve(int awakeNum)
        {
            // Null past the last awakening in the table.
            return masters.Rows("m_character_evolve").FirstOrDefault(r => r.Int("evolveCount") == awakeNum);
        }

        private void SpendProvisions(int amount)
        {
            // Every Spend helper checks before it subtracts, so a refusal takes nothing. An amount
            // of 0 always passes.
            if (player.Provisions < amount)
            {
                throw new ApiError(NotEnoughCost);
            }
            player.Provisions -= amount;
        }

        private void SpendMoney(int amount)
        {
            if (player.Money < amount)
            {
                throw new ApiError(NotEnoughCost);
            }
            player.Money -= amount;
        }

        private void SpendKoban(int amount)
        {
            // Free and charged koban count together. Which of the two is spent first is decided by
            // Player.SpendKoban.
            if (player.FreeKoban + player.ChargedKoban < amount)
            {
                throw new ApiError(NotEnoughCost);
            }
            player.SpendKoban(amount);
        }

        // Each hero sells for what the game shows (UIHeroListController.getSumMoney): its rarity's price and a
        // twentieth of the experience of the levels it passed.
        private object RemoveHero(JObject b)
        {
            // All IDs are resolved before anything is paid, so one unknown ID refuses the whole
            // sale.
            var heroes = Longs(b, "UserHeroIDs").Select(FindHero).ToList();
            foreach (UserHero hero in heroes)
            {
                MasterRow row = HeroRow(hero.HeroID.ToString());
                // Integer division. For example, rarity 2 sells for 1200 plus Passed / 20, and a
                // level 1 hero gives only its rarity's price.
                player.Money += ByRarity(SalePrice, row) + (hero.Level > 1 ? Walk(row, hero.Level, hero.Exp).Passed / 20 : 0);
            }
            RemoveHeroes(heroes.Select(h => h.UserHeroID).ToList());
            return new { UserData = UserData() };
        }

        // The materials give the experience the game previews (UIHeroTraining.getExp): their rarity's, plus a fifth
        // of the experience of the levels they passed, plus a fifth of that for the base hero's job; half of it is
        // taken in provisions. The level stops at the awakening's cap (m_character_evolve).
        private object GrowHeroStatus(JObject b)
        {
            UserHero hero = FindHero(Long(b, "BaseUserHeroID"));
            MasterRow row = HeroRow(hero.HeroID.ToString());
            // The base hero is dropped from its own materials. Every material is resolved before
            // anything changes.
            var materials = Longs(b, "SubUserHeroID").Where(id => id != hero.UserHeroID).Select(FindHero).ToList();
            int exp = 0;
            foreach (UserHero material in materials)
            {
                MasterRow materialRow = HeroRow(material.HeroID.ToString());
                // The Passed part is counted only for materials above level 1, and it is cut to a
                // whole number.
                int gain = ByRarity(TrainerExp, materialRow) + (material.Level > 1 ? Walk(materialRow, material.Level, material.Exp).Passed / 5 : 0);
                bool sameJob = row != null && materialRow != null && row.Int("job_type") == materialRow.Int("job_type");
                // Integer arithmetic: 1000 becomes 1200, and 1001 becomes 1201.
                exp += sameJob ? gain * 120 / 100 : gain;
            }
            // Provisions are taken before any material is removed, so a refusal keeps every hero.
            // For example, 3001 exp costs 1500 provisions.
            SpendProvisions(exp / 2);
            RemoveHeroes(materials.Select(m => m.UserHeroID).ToList());
            var reached = Walk(row, hero.Level, hero.Exp + exp);
            MasterRow evolve = Evolve(hero.AwakeNum);
            // With no row for the current awakening, there is no cap.
            int cap = evolve != null ? evolve.Int("maxLevel") : int.MaxValue;
            hero.Level = Math.Min(reached.Level, cap);
            // A hero stopped at the cap keeps 0 exp, and the surplus is lost.
            hero.Exp = reached.Level >= cap ? 0 : reached.Exp;
            // Growth always reports SuccessRank 1.
            return new { Result = new { SuccessRank = 1 }, UserHero = hero };
        }

        // Takes the provisions the next awakening names (m_character_evolve conditions1).
        private object AwakenHero(JObject b)
        {
            UserHero hero = FindHero(Long(b, "BaseUserHeroID"));
            // With no row for the next awakening, the cost is 0.
            MasterRow next = Evolve(hero.AwakeNum + 1);
            SpendProvisions(next != null ? next.Int("conditions1") : 0);
            long material = Long(b, "SubUserHeroID");
            // A missing SubUserHeroID reads as 0, and RemoveHeroes then matches no hero.
            if (material != hero.UserHeroID)
            {
                RemoveHeroes(new[] { material });
            }
            hero.AwakeNum++;
            hero.IsDispAwaken = true;
            HeroSummary summary = player.Summary(hero.HeroID.ToString());
            // The status is raised to at least awakened and never lowered.
            summary.HeroStatus = Math.Max(summary.HeroStatus, Player.HeroStatusAwakened);
            return new { UserHero = hero };
        }

        // The kizuna exp the present screen previews (UIHeroConcededView.getSumExp): per item, its value1 times the number
        // given, times 1 where its value2 is the hero's area (m_hero area_id), else 0.4, cut to a whole number. The level
        // walks the hero's kizuna table (kizuna_exp_table_id of m_hero_exp_table) as the preview does.
        private object SendHeroPresent(JObject b)
        {
            // Whether the summary of an unknown hero ID is created is decided by Player.Summary.
            HeroSummary summary = player.Summary(Str(b, "HeroID"));
            MasterRow hero = HeroRow(summary.HeroID);
            var changed = new List<UserItem>();
            int exp = 0;
            foreach (JObject given in List(b, "Items"))
            {
                // There is no rollback: an unknown item later in the list is refused after earlier
                // items were already taken.
                UserItem item = FindItem(Long(given, "UserItemID"));
                // The count is clamped to what is held and to at least 0. Asking for 5 of 3 gives
                // 3.
                int num = Math.Min(item.Num, Math.Max(0, Int(given, "Num")));
                item.Num -= num;
                MasterRow row = masters.Rows("m_item").FirstOrDefault(r => r.Str("item_id") == item.ItemID);
                float area = hero != null && row != null && row.Int("value2") == hero.Int("area_id") ? 1.0f : 0.4f;
                // For example, value1 10 with 2 given to a hero from another area: 10 × 2 × 0.4 =
                // 8.
                exp += (int)((row != null ? row.Int("value1") : 0) * num * area);
                changed.Add(item);
            }
            // Walks from the stored kizuna level and exp, with the new exp added.
            var reached = Walk(hero, summary.KizunaLevel, summary.KizunaEXP + exp, "kizuna_exp_table_id");
            summary.KizunaLevel = reached.Level;
            summary.KizunaEXP = reached.Exp;
            return new { HeroSummary = summary, UserItem = changed };
        }

        private object UpdateProtectHero(JObject b)
        {
            foreach (JObject info in List(b, "ProtectInfo"))
            {
                long id = Long(info, "UserHeroID");
                // Unknown IDs are ignored. A missing IsProtect reads as false, which unprotects
                // the hero.
                foreach (UserHero hero in player.Heroes.Where(h => h.UserHeroID == id))
                {
                    hero.IsProtected = Bool(info, "IsProtect");
                }
            }
            return Empty;
        }

        // ---- gifts ----

        // A gift past its OpenLimit is expired and dropped; the others are opened and what they hold is given.
        private object OpenGift(JObject b)
        {
            // Taken before any gift is opened; see Common for which parts change later.
            object before = Common();
            var ids = Longs(b, "GiftIDs");
            var opened = new List<long>();
            var expired = new List<long>();
            var heroIds = new List<long>();
            // Only unopened gifts named in the request are handled. Unknown or already opened IDs
            // appear in no result list.
            foreach (UserGift gift in player.Gifts.Where(g => !g.IsOpen && ids.Contains(g.GiftID)))
            {
                // A gift with no limit never expires.
                if (gift.OpenLimit.Length > 0 && ParseTime(gift.OpenLimit) < DateTime.Now)
                {
                    expired.Add(gift.GiftID);
                    continue;
                }
                gift.IsOpen = true;
                gift.OpenDate = Time(DateTime.Now);
                // The hero count before the grant, so the heroes added by the grant can be told
                // apart.
                int heroes = player.Heroes.Count;
                Grant(gift.ItemCategory, gift.ItemID, gift.Num);
                // Collects the IDs of the heroes past the earlier count.
                heroIds.AddRange(player.Heroes.Skip(heroes).Select(h => h.UserHeroID));
                opened.Add(gift.GiftID);
            }
            // Removed after the loop, because changing the list while Where enumerates it would
            // throw.
            player.Gifts.RemoveAll(g => expired.Contains(g.GiftID));
            return new { Result = new { Opened = opened, Unopened = new long[0], Expired = expired, UserHeroIds = heroIds }, Before = before, After = Common() };
        }

        /// <summary>Gives what a gift, reward or drop names: koban (free), money, provisions, heroes, souls, equipment or items.</summary>
        private void Grant(int category, string itemId, int num)
        {
            // Both lookups use the same ID whatever the category; a soul, hero or equipment grant
            // needs a matching row.
            MasterRow hero = HeroRow(itemId);
            MasterRow equipment = masters.Rows("m_equipment").FirstOrDefault(r => r.Str("equipment_id") == itemId);
            // Either koban category is credited as free koban.
            if (category == Player.CategoryKoban || category == Player.CategoryFreeKoban)
            {
                player.FreeKoban += num;
            }
            else if (category == Player.CategoryMoney)
            {
                player.Money += num;
            }
            else if (category == Player.CategoryFood)
            {
                player.Provisions += num;
            }
            else if (category == Player.CategorySoul && hero != null)
            {
                // A soul or hero whose ID has no m_hero row, and equipment with no m_equipment
                // row, fall through to AddItem.
                player.AddSoul(hero, num);
            }
            else if (category == Player.CategoryHero && hero != null)
            {
                for (int i = 0; i < num; i++)
                {
                    player.AddHero(hero);
                }
            }
            else if (category == Player.CategoryEquipment && equipment != null)
            {
                for (int i = 0; i < num; i++)
                {
                    player.AddEquipment(equipment);
                }
            }
            else
            {
                // Any other category is kept as a plain item.
                player.AddItem(category, itemId, num);
            }
        }

        // ---- news ----

        private IEnumerable<MasterRow> News()
        {
            // A missing valid column counts as valid; only an explicit "0" hides a row.
            return masters.Rows("m_news").Where(r => r.Str("news_id").Length > 0 && r.Str("valid") != "0");
        }

        private object NewsEntry(MasterRow row)
        {
            string id = row.Str("news_id");
            // A missing category defaults to 1. The display window doubles as the start and end
            // time.
            return new
            {
                NewsID = id,
                Priority = row.Int("priority"),
                Category = row.Int("category", 1),
                Banner = row.Str("banner"),
                BannerPriority = row.Int("priority"),
                Title = row.Str("title"),
                DispFrom = row.Str("disp_from"),
                DispTo = row.Str("disp_to"),
                StartTime = row.Str("disp_from"),
                EndTime = row.Str("disp_to"),
                DispNewLimit = string.Empty,
                IsIncludeList = true,
                IsReaded = player.ReadNews.Contains(id),
            };
        }

        private object GetNewsDetail(JObject b)
        {
            string id = Str(b, "Value");
            // An unknown ID gives an empty list, not an error.
            return new
            {
                NewsDetail = masters.Rows("m_news_content").Where(r => r.Str("news_id") == id)
                    .Select(r => new { NewsID = id, Kind = r.Int("kind"), Content = r.Str("content"), Setting = r.Str("setting") })
                    .ToList(),
            };
        }

        private object ReadNews(JObject b)
        {
            string id = Str(b, "Value");
            // Only news that the list shows can be marked as read.
            MasterRow row = News().FirstOrDefault(r => r.Str("news_id") == id);
            if (row == null)
            {
                throw new ApiError(InvalidParameters);
            }
            player.ReadNews.Add(id);
            return new { NewsData = NewsEntry(row) };
        }

        // Once a day, each m_loginbonus campaign open now gives the reward of its next day (m_loginbonus_reward),
        // into the gift box when gift_flg says so; a campaign whose days are all taken is offered no more.
        // A second ask on the same day is answered "Already Proceeded"; the client's error branch
        // means "no bonus".
        private object GetLoginbonus(JObject b)
        {
            // The day is compared in local time, so the next bonus comes after local midnight.
            if (player.LastLoginbonus.HasValue && player.LastLoginbonus.Value.Date == DateTime.Today)
            {
                throw new ApiError(AlreadyProceeded);
            }
            // The day counts as taken even if no campaign gives anything.
            player.LastLoginbonus = DateTime.Now;
            // The Before block is taken after marking the day but before any grant.
            object before = LoginbonusDetails();
            var campaigns = new List<object>();
            foreach (MasterRow campaign in masters.Rows("m_loginbonus").Where(r => Within(r.Str("start_time"), r.Str("end_time"))))
            {
                string id = campaign.Str("loginbonus_id");
                int day;
                // A campaign not seen before leaves day at 0, so it starts at day 1.
                player.LoginbonusDays.TryGetValue(id, out day);
                day++;
                MasterRow reward = masters.Rows("m_loginbonus_reward").FirstOrDefault(r => r.Str("loginbonus_id") == id && r.Int("login_cnt") == day);
                // When there is no row for the next day, the day is not saved, so a finished
                // campaign stays at its last day.
                if (reward == null)
                {
                    continue;
                }
                player.LoginbonusDays[id] = day;
                // The reward goes into the gift box, unopened, only when gift_flg is 1; otherwise
                // it is given at once.
                if (reward.Int("gift_flg") == 1)
                {
                    player.Gifts.Add(new UserGift { GiftID = player.NewId(), ItemCategory = reward.Int("item_category"), ItemID = reward.Str("item_id"), Num = reward.Int("num"), Desc = "ログインボーナス", RcvDate = Time(DateTime.Now) });
                }
                else
                {
                    Grant(reward.Int("item_category"), reward.Str("item_id"), reward.Int("num"));
                }
                // Every day so far is marked; day 3 gives [1, 2, 3].
                campaigns.Add(new { LoginbonusID = id, CurrentLoginCnt = day, MarkLoginCntList = Enumerable.Range(1, day).ToList() });
            }
            return new { LoginbonusData = campaigns, Before = before, After = LoginbonusDetails() };
        }

        private object LoginbonusDetails()
        {
            // Only UserData is filled; every list is sent empty.
            return new
            {
                UserData = UserData(),
                UsrtItem = new int[0],
                UserEquipment = new int[0],
                UserHero = new int[0],
                UserSoul = new int[0],
                UserGift = new int[0],
                HeroSummary = new int[0],
            };
        }

        private static bool Within(string start, string end)
        {
            DateTime now = DateTime.Now;
            // An empty bound is open, and both bounds are inclusive, in local time.
            return (start.Length == 0 || ParseTime(start) <= now) && (end.Length == 0 || now <= ParseTime(end));
        }

        // ---- purchases ----

        private object StartPurchase(JObject b)
        {
            string productId = Str(b, "ShopProductID");
            if (!shopProducts.Any(p => p.ShopProductID == productId))
            {
                throw new ApiError(InvalidParameters);
            }
            // A new token each time, so one product can have several pending purchases.
            string token = "T" + player.NewId();
            purchases[token] = productId;
            return Purchase(true, token);
        }

        private string CancelPurchase(string token)
        {
            // An unknown token is ignored, and the reply still reports success.
            purchases.Remove(token);
            return token;
        }

        private object CommitPurchase(JObject b)
        {
            string token = Str(b, "PurchaseToken");
            string productId;
            // An unknown or already committed token is reported as a failure, and nothing is
            // credited.
            if (!purchases.TryGetValue(token, out productId))
            {
                return Purchase(false, token);
            }
            // Removed before crediting, so a token credits only once.
            purchases.Remove(token);
            // StartPurchase only stores product IDs that exist, so this lookup finds one.
            ShopProduct product = shopProducts.First(p => p.ShopProductID == productId);
            player.ChargedKoban += product.DiaValue;
            player.FreeKoban += product.FreeDiaValue;
            return Purchase(true, token);
        }

        private object Purchase(bool result, string token)
        {
            // Always reports the current koban totals, with empty error fields.
            return new
            {
                Result = new
                {
                    Result = result,
                    PurchaseToken = token,
                    ChargedKoban = player.ChargedKoban,
                    FreeKoban = player.FreeKoban,
                    Error = new
                    {
                        Code = string.Empty,
                        Message = string.Empty,
                        CheckStatus = new { IsExist = false, PurchaseToken = token, Status = 0 },
                    },
                },
            };
        }

        // ---- request fields ----

        private static JObject ParseBody(string body)
        {
            // An empty body or a literal null is read as an empty object.
            if (string.IsNullOrWhiteSpace(body) || body.Trim() == "null")
            {
                return new JObject();
            }
            // A body that is not a JSON object throws, and Handle reports it as InvalidParameters.
            return JObject.Parse(body);
        }

        private static string Str(JObject b, string name)
        {
            JToken token = b[name];
            // A field that is not a string is turned into text; for example, 12 becomes "12".
            return token == null || token.Type == JTokenType.Null ? string.Empty : token.ToString();
        }

        private static long Long(JObject b, string name)
        {
            JToken token = b[name];
            // An empty value reads as 0. Text that will not convert throws and ends the request as
            // InvalidParameters.
            return token == null || token.Type == JTokenType.Null || token.ToString().Length == 0 ? 0 : token.Value<long>();
        }

        private static int Int(JObject b, string name)
        {
            // An unchecked cast: values beyond the int range wrap around.
            return (int)Long(b, name);
        }

        private static double Double(JObject b, string name)
        {
            JToken token = b[name];
            // A missing or null field reads as 0.
            return token == null || token.Type == JTokenType.Null ? 0 : token.Value<double>();
        }

        private static bool Bool(JObject b, string name)
        {
            JToken token = b[name];
            // A missing or null field reads as false.
            return token != null && token.Type != JTokenType.Null && token.Value<bool>();
        }

        private static IEnumerable<JObject> List(JObject b, string name)
        {
            var array = b[name] as JArray;
            // Elements that are not objects are skipped, and a missing field gives an empty
            // sequence.
            return array == null ? Enumerable.Empty<JObject>() : array.OfType<JObject>();
        }

        private static List<long> Longs(JObject b, string name)
        {
            var array = b[name] as JArray;
            // Every element must convert to a number, or the request fails.
            return array == null ? new List<long>() : array.Select(t => t.Value<long>()).ToList();
        }

        private static List<bool> Bools(JObject b, string name)
        {
            var array = b[name] as JArray;
            return array == null ? new List<bool>() : array.Select(t => t.Value<bool>()).ToList();
        }

        internal static string Time(DateTime time)
        {
            // Local time with no time zone, in 24-hour form. ParseTime reads exactly this form.
            return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static DateTime ParseTime(string text)
        {
            // A stored time in any other form throws, and the request then fails as
            // InvalidParameters.
            return DateTime.ParseExact(text, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
