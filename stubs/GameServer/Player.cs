// Stands in for the game's server (a plain in-process stand-in): the one player's data it keeps in
// memory, and Server in a file (every public field, and nextId). The entity classes use the field names
// of the game's reply classes, so they are written into replies as they are.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class UserHero
    {
        public long UserHeroID;
        public int HeroID;
        public int AwakeNum;
        public int Level = 1;
        public int Exp;
        public int Force;
        public int Offense;
        public int Defense;
        public bool IsProtected;
        public bool IsDispAwaken;
        public List<long> UserEquipmentIDs = new List<long>();
    }

    public sealed class UserItem
    {
        public long UserItemID;
        public int ItemCategory;
        public string ItemID = string.Empty;
        public int Num;
    }

    public sealed class UserEquipment
    {
        public long UserEquipmentID;
        public string EquipmentID = string.Empty;
        public int EquipmentCategory;
        public int Force;
        public int Offense;
        public int Defense;
        public int Atk_spd;
        public int Range;
        public bool IsProtected;
    }

    public sealed class UserSoul
    {
        public string HeroID = string.Empty;
        public int Num;
    }

    public sealed class HeroSummary
    {
        public string HeroID = string.Empty;
        public int HeroStatus;
        public int KizunaLevel;
        public int KizunaEXP;
    }

    public sealed class DeckHero
    {
        public int Index;
        public long UserHeroID;
    }

    public sealed class Deck
    {
        public int DeckNo;
        public int LeaderIndex;
        public List<DeckHero> DeckHeroInfos = new List<DeckHero>();
    }

    public sealed class Facility
    {
        public string FacilityID = string.Empty;
        public int FacilityLevel;
        public string CompletionTime = string.Empty;
    }

    public sealed class StoryProgress
    {
        public string EpisodeID = string.Empty;
        public List<bool> MissionStatus = new List<bool> { false, false, false };
        public bool IsCleared;
    }

    public sealed class UserGift
    {
        public long GiftID;
        public int ItemCategory;
        public string ItemID = string.Empty;
        public int Num;
        public string Desc = string.Empty;
        public bool IsOpen;
        public string RcvDate = string.Empty;
        public string OpenLimit = string.Empty;
        public string OpenDate = string.Empty;
    }

    public sealed class UserArena
    {
        public int ArenaCategory;
        public int ArenaRank;
        public int ArenaRate;
        public int MaxArenaRank;
        public int MaxArenaRate;
    }

    /// <summary>A gacha the server offers (Player.Gachas).</summary>
    public sealed class Gacha
    {
        public string GachaID = string.Empty;
        public string GachaDetailID = string.Empty;
        public string Name = string.Empty;
        public string CurrencyItemID = string.Empty;
        public int Price;
        public int Step;
        public int Priority;
        public bool ShareFlg;
        public int DrawTimes = 1;
        public string WarningLabel = string.Empty;
        public string StartTime = string.Empty;
        public string EndTime = string.Empty;
    }

    public sealed class Player
    {
        // Item categories and value types as the game numbers them.
        internal const int CategoryKoban = 1000;
        internal const int CategoryFreeKoban = 1010;
        internal const int CategoryMoney = 2000;
        internal const int CategoryFood = 2010;
        internal const int CategoryStaminaHeal = 2030;
        internal const int CategorySpeciality = 3000;
        internal const int CategorySpiritIron = 6000;
        internal const int CategorySpiritYarn = 6100;
        internal const int CategorySpiritGem = 6200;
        internal const int CategoryAmulet = 6300;
        internal const int CategoryEquipment = 4000;
        internal const int CategorySoul = 5000;
        internal const int CategoryHero = 5010;
        internal const int HeroStatusSoul = 1;
        internal const int HeroStatusOwned = 2;
        internal const int HeroStatusAwakened = 3;
        // The categories a player holds as items (UserItem).
        internal static readonly int[] ItemCategories = { CategoryStaminaHeal, CategorySpeciality, CategorySpiritIron, CategorySpiritYarn, CategorySpiritGem, CategoryAmulet };

        // An account from the start, whose transfer ID (PrintableID) and password another device can take over.
        public string UUID = Guid.NewGuid().ToString();
        public long UID = 100000001;
        public string Password = "Switch2026Abc";
        /// <summary>The account has moved to another device: Login answers "moved" until the device starts anew (CreateUser).</summary>
        public bool Moved;
        public DateTime CreatedAt = DateTime.Now;

        public string Name = "Player";
        public string Comment = string.Empty;
        public long FaviorHeroID;
        public bool FaviorIsAwaken;

        public int Level = 1;
        public long CurrentEXP;
        public int Money = 10000;
        public DateTime MoneyLastUpdate = DateTime.Now;
        public int Provisions = 10000;
        public DateTime ProvisionLastUpdate = DateTime.Now;
        public int Stamina = 50;
        public DateTime StaminaLastUpdate = DateTime.Now;
        public int ChargedKoban;
        public int FreeKoban = 300;
        public int BlacksmithLevel = 1;
        public int BlacksmithEXP;
        public int DefaultPvEDeckNO;
        public int DefaultPvPDeckNO;
        public double HQLat = 35.681236;
        public double HQLon = 139.76712;
        public int FreeMoveHQ = 3;
        public int FreeSearch = 3;

        /// <summary>Status per TUTORIAL name (e.g. "MAIN"), one for each tutorial; a new player is at 0 in each.</summary>
        public Dictionary<string, int> Tutorial = new[] { "MAIN", "GACHA", "GACHA_TMP", "STORY1", "BLACKSMITH", "FACILITY", "BATTLE", "PVP", "MYPAGE_HERO" }
            .ToDictionary(name => name, name => 0);
        public JObject GameOption = new JObject();

        public List<UserHero> Heroes = new List<UserHero>();
        public List<UserItem> Items = new List<UserItem>();
        public List<UserEquipment> Equipment = new List<UserEquipment>();
        public List<UserSoul> Souls = new List<UserSoul>();
        public List<HeroSummary> Summaries = new List<HeroSummary>();
        public List<Deck> Decks = new List<Deck>();
        public List<StoryProgress> Story = new List<StoryProgress>();
        public List<Facility> Facilities = new List<Facility>();
        public List<UserArena> Arenas = new List<UserArena>();
        public List<UserGift> Gifts = new List<UserGift>();
        public List<Gacha> Gachas = new List<Gacha>();
        public HashSet<string> ReadNews = new HashSet<string>();
        public DateTime? LastLoginbonus;
        /// <summary>Days taken per login-bonus campaign (loginbonus_id).</summary>
        public Dictionary<string, int> LoginbonusDays = new Dictionary<string, int>();
        /// <summary>How many of each shop item of limited stock (ShopItemID) have been bought.</summary>
        public Dictionary<string, int> ShopBought = new Dictionary<string, int>();

        [JsonProperty]
        private long nextId = 1000000000;

        internal Player()
        {
        }

        internal string PrintableID => UID.ToString("D9");

        internal long NewId()
        {
            return ++nextId;
        }

        internal static Player Create(Masters masters)
        {
            var player = new Player();

            // Half the level's stamina: battles have spent some.
            MasterRow level1 = masters.Rows("m_user_level").FirstOrDefault(r => r.Int("level") == 1);
            if (level1 != null && level1.Int("stamina") > 0)
            {
                player.Stamina = level1.Int("stamina") / 2;
            }

            // Eight heroes in deck 0 (a battle deals its hand from all eight places), all but the sixth; outside it, a
            // second copy of the first two; the souls of the sixth.
            var heroRows = masters.Heroes();
            foreach (MasterRow row in heroRows.Take(5).Concat(heroRows.Skip(6).Take(3)))
            {
                player.AddHero(row);
            }
            var deck = new Deck { DeckNo = 0, LeaderIndex = 0 };
            for (int i = 0; i < player.Heroes.Count; i++)
            {
                deck.DeckHeroInfos.Add(new DeckHero { Index = i, UserHeroID = player.Heroes[i].UserHeroID });
            }
            player.Decks.Add(deck);
            if (player.Heroes.Count > 0)
            {
                player.FaviorHeroID = player.Heroes[0].UserHeroID;
            }
            foreach (MasterRow row in heroRows.Take(2))
            {
                player.AddHero(row);
            }
            foreach (MasterRow row in heroRows.Skip(5).Take(1))
            {
                player.AddSoul(row, 10);
            }

            var items = masters.Rows("m_item");
            foreach (MasterRow row in items.Where(r => r.Int("item_category") == CategoryStaminaHeal).Take(2))
            {
                player.AddItem(CategoryStaminaHeal, row.Str("item_id"), 3);
            }
            foreach (int category in ItemCategories.Where(c => c != CategoryStaminaHeal))
            {
                MasterRow row = items.FirstOrDefault(r => r.Int("item_category") == category);
                if (row != null)
                {
                    player.AddItem(category, row.Str("item_id"), 10);
                }
            }
            // Gifts waiting in the box: koban, money and stamina items (the box's gift tab), souls of the sixth hero (its
            // soul tab).
            void Gift(int category, string itemId, int num)
            {
                player.Gifts.Add(new UserGift { GiftID = player.NewId(), ItemCategory = category, ItemID = itemId, Num = num, Desc = "運営からの贈り物", RcvDate = GameApi.Time(DateTime.Now) });
            }
            foreach (var (category, num) in new[] { (CategoryFreeKoban, 50), (CategoryMoney, 3000), (CategoryStaminaHeal, 2) })
            {
                foreach (MasterRow row in items.Where(r => r.Int("item_category") == category).Take(1))
                {
                    Gift(category, row.Str("item_id"), num);
                }
            }
            foreach (MasterRow row in heroRows.Skip(5).Take(1))
            {
                Gift(CategorySoul, row.Str("hero_id"), 5);
            }

            // A summon paid in koban, once or ten times, and the free one of the gacha tutorial (gacha ID 10).
            MasterRow koban = items.FirstOrDefault(r => r.Int("item_category") == CategoryKoban);
            if (koban != null)
            {
                player.Gachas.Add(new Gacha { GachaID = "1", GachaDetailID = "11", Name = "召喚", CurrencyItemID = koban.Str("item_id"), Price = 300, ShareFlg = true, DrawTimes = 1 });
                player.Gachas.Add(new Gacha { GachaID = "1", GachaDetailID = "12", Name = "召喚", CurrencyItemID = koban.Str("item_id"), Price = 3000, ShareFlg = true, DrawTimes = 10 });
                player.Gachas.Add(new Gacha { GachaID = "10", GachaDetailID = "101", Name = "召喚", CurrencyItemID = koban.Str("item_id"), Price = 0, DrawTimes = 10 });
            }

            foreach (var group in masters.Rows("m_equipment").GroupBy(r => r.Int("equipment_category")).Where(g => g.Key >= 1 && g.Key <= 3).OrderBy(g => g.Key))
            {
                player.AddEquipment(group.First());
            }

            var facilityLevels = masters.Rows("m_facility").GroupBy(r => r.Str("facility_id")).ToDictionary(g => g.Key, g => g.Min(r => r.Int("facility_lv", 1)));
            IEnumerable<string> facilityIds = masters.Rows("m_facility_type").Select(r => r.Str("facility_id"));
            if (!facilityIds.Any())
            {
                facilityIds = facilityLevels.Keys;
            }
            foreach (string id in facilityIds.Where(id => id.Length > 0).Distinct())
            {
                int level;
                player.Facilities.Add(new Facility { FacilityID = id, FacilityLevel = facilityLevels.TryGetValue(id, out level) ? level : 1 });
            }

            var categories = masters.Rows("m_arena").Select(r => r.Int("arena_category")).Where(c => c > 0).ToList();
            if (!categories.Contains(100))
            {
                categories.Insert(0, 100);
            }
            foreach (int category in categories.Distinct())
            {
                MasterRow lowest = masters.Rows("m_arena_rank").Where(r => r.Int("arena_category") == category).OrderBy(r => r.Int("min_rate")).FirstOrDefault();
                int rank = lowest != null ? lowest.Int("rank", 1) : 1;
                int rate = lowest != null ? lowest.Int("min_rate") : 0;
                player.Arenas.Add(new UserArena { ArenaCategory = category, ArenaRank = rank, ArenaRate = rate, MaxArenaRank = rank, MaxArenaRate = rate });
            }

            foreach (string name in new[]
            {
                "AutoSaleEquipment1", "AutoSaleEquipment2", "AutoSaleEquipment3", "AutoSaleEquipment4", "AutoSaleEquipment5",
                "AutoSaleHero1", "AutoSaleHero2", "AutoSaleHero3", "AutoSaleHero4", "AutoSaleHero5", "AutoReloadHere",
                "NotifyMoneyMax", "NotifyProvisionsMax", "NotifyFacilityUpdate", "NotifyEventOpen", "NotifyWeeklyEventOpen",
            })
            {
                player.GameOption[name] = false;
            }
            return player;
        }

        internal UserHero AddHero(MasterRow row)
        {
            var hero = new UserHero
            {
                UserHeroID = NewId(),
                HeroID = row.Int("hero_id"),
                Force = row.Int("force"),
                Offense = row.Int("offense"),
                Defense = row.Int("defense"),
            };
            Heroes.Add(hero);
            HeroSummary summary = Summary(hero.HeroID.ToString());
            summary.HeroStatus = Math.Max(summary.HeroStatus, HeroStatusOwned);
            return hero;
        }

        /// <summary>Souls of the hero of this m_hero row; each need_piece of them become the hero.</summary>
        internal void AddSoul(MasterRow row, int num)
        {
            string heroId = row.Str("hero_id");
            UserSoul soul = Souls.FirstOrDefault(s => s.HeroID == heroId);
            if (soul == null)
            {
                soul = new UserSoul { HeroID = heroId };
                Souls.Add(soul);
            }
            soul.Num += num;
            HeroSummary summary = Summary(heroId);
            summary.HeroStatus = Math.Max(summary.HeroStatus, HeroStatusSoul);
            int need = row.Int("need_piece");
            while (need > 0 && soul.Num >= need)
            {
                soul.Num -= need;
                AddHero(row);
            }
        }

        internal UserItem AddItem(int category, string itemId, int num)
        {
            UserItem item = Items.FirstOrDefault(i => i.ItemCategory == category && i.ItemID == itemId);
            if (item == null)
            {
                item = new UserItem { UserItemID = NewId(), ItemCategory = category, ItemID = itemId };
                Items.Add(item);
            }
            item.Num = Math.Max(0, item.Num + num);
            return item;
        }

        internal UserEquipment AddEquipment(MasterRow row)
        {
            var equipment = new UserEquipment
            {
                UserEquipmentID = NewId(),
                EquipmentID = row.Str("equipment_id"),
                EquipmentCategory = row.Int("equipment_category"),
                Force = row.Int("force_min"),
                Offense = row.Int("offense_min"),
                Defense = row.Int("defense_min"),
            };
            Equipment.Add(equipment);
            return equipment;
        }

        internal HeroSummary Summary(string heroId)
        {
            HeroSummary summary = Summaries.FirstOrDefault(s => s.HeroID == heroId);
            if (summary == null)
            {
                summary = new HeroSummary { HeroID = heroId, KizunaLevel = 1 };
                Summaries.Add(summary);
            }
            return summary;
        }

        internal StoryProgress Progress(string episodeId)
        {
            StoryProgress progress = Story.FirstOrDefault(s => s.EpisodeID == episodeId);
            if (progress == null)
            {
                progress = new StoryProgress { EpisodeID = episodeId };
                Story.Add(progress);
            }
            return progress;
        }

        /// <summary>
        /// The tutorials the main tutorial has passed at its step read done (-1): the battle one with the prologue
        /// (320), then the gacha (400), story (500) and arena (600) ones; all of them once it is over (below 0). The
        /// prologue's second battle, whose result cleared its episode, is behind a player past the battle one.
        /// </summary>
        public void FinishTutorialsBefore(int mainStep)
        {
            bool Passed(int step) => mainStep < 0 || mainStep >= step;
            if (Passed(320))
            {
                Progress("EP_01000102").IsCleared = true;
            }
            foreach (var passed in new Dictionary<string, int> { { "BATTLE", 320 }, { "GACHA", 400 }, { "STORY1", 500 }, { "PVP", 600 } })
            {
                if (Passed(passed.Value))
                {
                    Tutorial[passed.Key] = -1;
                }
            }
        }

        /// <summary>Brings the stamina up to now as the game counts it: a point for each full five minutes, up to the maximum.</summary>
        internal void RecoverStamina(int max)
        {
            int points = (int)((DateTime.Now - StaminaLastUpdate).TotalMinutes / 5);
            if (Stamina < max && points > 0)
            {
                Stamina = Math.Min(Stamina + points, max);
                StaminaLastUpdate = StaminaLastUpdate.AddMinutes(5 * points);
            }
        }

        internal void SpendKoban(int amount)
        {
            int free = Math.Min(FreeKoban, amount);
            FreeKoban -= free;
            ChargedKoban = Math.Max(0, ChargedKoban - (amount - free));
        }
    }
}
