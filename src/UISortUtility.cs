/*
 * Static helpers that narrow and order hero, encyclopedia hero and equipment lists by the filters
 * and sort key of a UserSortInfo.SortCondition, plus lazily built lookup tables of fixed display
 * labels and fixed enum lists. Each refine method applies its filter lists in turn: a filter with
 * no entries is skipped, entries within one filter are alternatives, and separate filters must all
 * match. The sort methods pick a key from SORTTYPE, flip only the primary key by isAsc, and return
 * null for a type they do not handle. Filtering and sorting build new lists through LINQ and never
 * modify the list passed in.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Lambda
{
    // ソート+絞り込みのユーティリティクラスです

    public class UISortUtility
    {
        // ソートID -> ソート文言の対応表です (ロケールを使用しない箇所で使う。ここではロケールに依存しない箇所で使っているため実装している)
        private static Dictionary<SORTTYPE, string> _sortTypeDic;
        /// <summary>
        /// Built on first read and then shared, so every caller gets the same mutable Dictionary
        /// instance and a change made through it is seen by all later readers. Holds labels for
        /// seven sort types.
        /// </summary>
        public static Dictionary<SORTTYPE, string> sortTypeDic
        {
            get
            {
                // The null check makes the table build once; the static getters do no locking.
                if (_sortTypeDic == null)
                {
                    _sortTypeDic = new Dictionary<SORTTYPE, string>
                    {
                        {SORTTYPE.RARITY, "レアリティ順"},
                        {SORTTYPE.GET, "取得順"},
                        {SORTTYPE.LEVEL, "レベル順"},
                        {SORTTYPE.COST, "指揮値順"},
                        {SORTTYPE.NAME, "名前順"},
                        {SORTTYPE.FORCE, "耐久力順"},
                        {SORTTYPE.OFFENSE, "攻撃力順"}
                    };
                }
                return _sortTypeDic;
            }
        }

        // 性別ID -> 性別文言の対応表です (ロケールを使用しない箇所で使う。ここではロケールに依存しない箇所で使っているため実装している)
        private static Dictionary<HEROSEXTYPE, string> _sexTypeDic;
        /// <summary>
        /// Holds only MAN and WOMAN, so indexing it with any other HEROSEXTYPE value throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<HEROSEXTYPE, string> sexTypeDic
        {
            get
            {
                if (_sexTypeDic == null)
                {
                    _sexTypeDic = new Dictionary<HEROSEXTYPE, string>
                    {
                        {HEROSEXTYPE.MAN, "男性"},
                        {HEROSEXTYPE.WOMAN, "女性"}
                    };
                }
                return _sexTypeDic;
            }
        }

        // 装備品種別ID -> 装備品文言の対応表です (ロケールを使用しない箇所で使う。ここではロケールに依存しない箇所で使っているため実装している)
        private static Dictionary<EQUIPMENTCATEGORY, string> _equipmentTypeDic;
        /// <summary>
        /// Holds labels for three categories: WEAPON, PROTECTOR and ACCESSORY.
        /// </summary>
        public static Dictionary<EQUIPMENTCATEGORY, string> equipmentTypeDic
        {
            get
            {
                if (_equipmentTypeDic == null)
                {
                    _equipmentTypeDic = new Dictionary<EQUIPMENTCATEGORY, string>
                    {
                        {EQUIPMENTCATEGORY.WEAPON, "武器"},
                        {EQUIPMENTCATEGORY.PROTECTOR, "防具"},
                        {EQUIPMENTCATEGORY.ACCESSORY, "装飾品"}
                    };
                }
                return _equipmentTypeDic;
            }
        }

        private static List<JOBTYPE> _jobTypeList;
        /// <summary>
        /// The thirteen job types in the order they are added here; callers that show this list get
        /// that order. It is built once and the same mutable List is returned each time.
        /// </summary>
        public static List<JOBTYPE> jobTypeList
        {
            get
            {
                if (_jobTypeList == null)
                {
                    // The list is filled in a local variable and only then stored in the field, so
                    // the field never holds a partly filled list.
                    List<JOBTYPE> tempList = new List<JOBTYPE>();
                    tempList.Add(JOBTYPE.ASHIGARU);
                    tempList.Add(JOBTYPE.ARCHER);
                    tempList.Add(JOBTYPE.GUNNER);
                    tempList.Add(JOBTYPE.SPEAR);
                    tempList.Add(JOBTYPE.RIDER);
                    tempList.Add(JOBTYPE.RIDER_STRONG);
                    tempList.Add(JOBTYPE.SAMURAI);
                    tempList.Add(JOBTYPE.DESTROYER);
                    tempList.Add(JOBTYPE.CANNON);
                    tempList.Add(JOBTYPE.NINJA);
                    tempList.Add(JOBTYPE.ONMYOU);
                    tempList.Add(JOBTYPE.HITOJITI);
                    tempList.Add(JOBTYPE.KUNREN);
                    _jobTypeList = tempList;
                }
                return _jobTypeList;
            }
        }

        private static List<JOBTYPE> _decimateJobTypeList;
        /// <summary>
        /// A two-entry list, HITOJITI and KUNREN, both of which also appear at the end of
        /// jobTypeList.
        /// </summary>
        public static List<JOBTYPE> decimateJobTypeList
        {
            get
            {
                if (_decimateJobTypeList == null)
                {
                    List<JOBTYPE> tempList = new List<JOBTYPE>();
                    tempList.Add(JOBTYPE.HITOJITI);
                    tempList.Add(JOBTYPE.KUNREN);
                    _decimateJobTypeList = tempList;
                }
                return _decimateJobTypeList;
            }
        }

        private static List<SORTTYPE> _decimateHeroSortTypeList;
        /// <summary>
        /// Four sort types: GET, LEVEL, FORCE and OFFENSE, in that order; sortHero has a case for
        /// each of them.
        /// </summary>
        public static List<SORTTYPE> decimateHeroSortTypeList
        {
            get
            {
                if (_decimateHeroSortTypeList == null)
                {
                    List<SORTTYPE> tempList = new List<SORTTYPE>();
                    tempList.Add(SORTTYPE.GET);
                    tempList.Add(SORTTYPE.LEVEL);
                    tempList.Add(SORTTYPE.FORCE);
                    tempList.Add(SORTTYPE.OFFENSE);
                    _decimateHeroSortTypeList = tempList;
                }
                return _decimateHeroSortTypeList;
            }
        }

        private static List<SORTTYPE> _decimateEquipmentSortTypeList;
        /// <summary>
        /// Three sort types: LEVEL, COST and NAME, in that order; sortHero has a case for each of
        /// them.
        /// </summary>
        public static List<SORTTYPE> decimateEquipmentSortTypeList
        {
            get
            {
                if (_decimateEquipmentSortTypeList == null)
                {
                    List<SORTTYPE> tempList = new List<SORTTYPE>();
                    tempList.Add(SORTTYPE.LEVEL);
                    tempList.Add(SORTTYPE.COST);
                    tempList.Add(SORTTYPE.NAME);
                    _decimateEquipmentSortTypeList = tempList;
                }
                return _decimateEquipmentSortTypeList;
            }
        }


        #region 武将

        // 武将の絞り込みを行います
        public static List<UserEquipCharacterInfo> refineHero(List<UserEquipCharacterInfo> refineList, UserSortInfo.SortCondition sortCond)
        {
            // 兵種による絞り込み
            var jobTypeList = sortCond.jobTypeFilter;
            // An empty filter list means no restriction here, not "match nothing". A null filter
            // list would make Any throw ArgumentNullException.
            if(jobTypeList.Any())
            {
                // Keeps a hero whose jobType equals any selected entry; with filter [ARCHER,
                // NINJA], both archers and ninjas stay and every other job is dropped.
                refineList = refineList.Where(n => jobTypeList.Any(m => m == n.jobType)).ToList();
            }

            // LOCALITYによる絞り込み
            var heroLocalityIdList = sortCond.heroLocalityIdFilter;
            if (heroLocalityIdList.Any())
            {
                // Compares the selected locality ids with the area of the hero's character record.
                refineList = refineList.Where(n => heroLocalityIdList.Any(m => m == n.character.area)).ToList();
            }

            // 性別による絞り込み
            var heroSexTypeList = sortCond.heroSexTypeFilter;
            if (heroSexTypeList.Any())
            {
                // Sex is read from the nested character record here, while refineDicHero reads it
                // directly from the encyclopedia entry.
                refineList = refineList.Where(n => heroSexTypeList.Any(m => m == n.character.sex)).ToList();
            }

            // When all three filters are empty, this is the same list instance the caller passed
            // in; otherwise it is a new list.
            return refineList;
        }

        // 図鑑の武将を絞り込みます
        public static List<DictionaryCharacterInfo> refineDicHero(List<DictionaryCharacterInfo> refineList, UserSortInfo.SortCondition sortCond)
        {
            // 兵種による絞り込み
            var jobTypeList = sortCond.jobTypeFilter;
            // Same three filters as refineHero, in the same order; each non-empty filter narrows
            // the result further.
            if (jobTypeList.Any())
            {
                refineList = refineList.Where(n => jobTypeList.Any(m => m == n.jobType)).ToList();
            }

            // LOCALITYによる絞り込み
            var heroLocalityIdList = sortCond.heroLocalityIdFilter;
            if (heroLocalityIdList.Any())
            {
                refineList = refineList.Where(n => heroLocalityIdList.Any(m => m == n.character.area)).ToList();
            }

            // 性別による絞り込み
            var heroSexTypeList = sortCond.heroSexTypeFilter;
            if (heroSexTypeList.Any())
            {
                // Reads sex from the DictionaryCharacterInfo itself rather than from its character
                // record.
                refineList = refineList.Where(n => heroSexTypeList.Any(m => m == n.sex)).ToList();
            }

            // As in refineHero, the caller's own list comes back when no filter has entries.
            return refineList;
        }
        #endregion


        #region 装備品

        // 装備品の絞り込みを行います
        public static List<EquipItemInfo> refineEquipment(List<EquipItemInfo> refineList, UserSortInfo.SortCondition sortCond)
        {
            // 種別による絞り込み
            var equipmentCategoryList = sortCond.equipmentCategoryFilter;
            // Category is matched against equipmentType; with filter [WEAPON], protectors and
            // accessories are removed.
            if (equipmentCategoryList.Any())
            {
                refineList = refineList.Where(n => equipmentCategoryList.Any(m => m == n.equipmentType)).ToList();
            }

            // 兵種による絞り込み
            var jobTypeList = sortCond.jobTypeFilter;
            // Equipment carries no job of its own, so the job filter looks up which jobs can equip
            // each item in master data and keeps the item if any of those jobs is selected.
            if (jobTypeList.Any()) {
                // The master dictionary is fetched once, before filtering, rather than once per
                // item.
                var equipableJobMaster = GameManager.getInstance.master.dicEquipableJobInfo;
                refineList = refineList.Where(equipment => jobTypeList.Any(jobType =>
                {
                    // An item with no entry in the master dictionary is dropped whenever the job
                    // filter has entries, since the lambda returns false for every selected job.
                    if (equipableJobMaster.ContainsKey(equipment.equipmentId))
                    {
                        var equipableJobTypeList = equipableJobMaster[equipment.equipmentId];
                        // The master stores job types as strings, so each one goes through
                        // parseToJobType on every comparison; the work grows with selected jobs
                        // times equipable jobs per item.
                        return equipableJobTypeList.Any(equipableJobType => parseToJobType(equipableJobType) == jobType);
                    }
                    return false;
                })).ToList();
            }
            return refineList;
        }

        // 兵種の文字列を変換する
        static JOBTYPE parseToJobType(string jobType) {
            // Passes 0 as the second argument to Util.TryParseToInt and casts the resulting int to
            // JOBTYPE. An int with no named JOBTYPE member still casts, and it then equals no
            // named job in the filter.
            return (JOBTYPE)(Util.TryParseToInt(jobType,0));
        }

        // 装備品をソートします。このソート方法は変更する可能性があります。
        public static List<EquipItemInfo> sortEquipment(List<EquipItemInfo> refineList, SORTTYPE sortType, bool isAsc)
        {
            // Every case sorts by equipmentType first and always ascending, so items stay grouped
            // by category; isAsc flips only the second key. LEVEL, COST and NAME have no case here
            // and fall to default.
            switch (sortType)
            {
                case SORTTYPE.RARITY:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // Ties on rarity are broken by equipmentId and then guid, both
                            // ascending; two weapons of equal rarity with ids 10 and 12 come out
                            // 10 first in either direction.
                            return refineList.OrderBy(n => n.equipmentType).ThenBy(n => n.rarity).ThenBy(n => n.equipmentId).ThenBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderBy(n => n.equipmentType).ThenByDescending(n => n.rarity).ThenBy(n => n.equipmentId).ThenBy(n => n.guid).ToList();
                        }

                    }
                case SORTTYPE.GET:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // The guid is the key for acquisition order here; equipmentId only
                            // decides between items with equal guids.
                            return refineList.OrderBy(n => n.equipmentType).ThenBy(n => n.guid).ThenBy(n => n.equipmentId).ToList();
                        }
                        else
                        {
                            return refineList.OrderBy(n => n.equipmentType).ThenByDescending(n => n.guid).ThenBy(n => n.equipmentId).ToList();
                        }
                    }
                case SORTTYPE.OFFENSE:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // The equipment attack value is read from the offence member, whereas
                            // sortHero reads attack for the same sort type.
                            return refineList.OrderBy(n => n.equipmentType).ThenBy(n => n.offence).ThenBy(n => n.equipmentId).ThenBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderBy(n => n.equipmentType).ThenByDescending(n => n.offence).ThenBy(n => n.equipmentId).ThenBy(n => n.guid).ToList();
                        }
                    }
                case SORTTYPE.FORCE:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // The force value is the second key; equipmentId and guid break ties,
                            // both ascending.
                            return refineList.OrderBy(n => n.equipmentType).ThenBy(n => n.force).ThenBy(n => n.equipmentId).ThenBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderBy(n => n.equipmentType).ThenByDescending(n => n.force).ThenBy(n => n.equipmentId).ThenBy(n => n.guid).ToList();
                        }
                    }
                // A null result is returned for any unhandled sort type, so callers must check it
                // before using the list.
                default:
                    {
                        // エラー
                        return null;
                    }
            }
        }
        #endregion

        #region 装備持ち武将

        // 武将をソートします。このソート方法は変更する可能性があります。
        public static List<UserEquipCharacterInfo> sortHero(List<UserEquipCharacterInfo> refineList, SORTTYPE sortType, bool isAsc)
        {
            // The primary key follows isAsc, while the tie-breakers rarityId and guid are always
            // ascending; descending level therefore still lists lower rarityId first among heroes
            // of equal level.
            switch (sortType)
            {
                case SORTTYPE.RARITY:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // Rarity ties are broken only by guid.
                            return refineList.OrderBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderByDescending(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                    }
                case SORTTYPE.GET:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // A single key; because LINQ OrderBy is a stable sort, heroes with
                            // equal guids keep their input order.
                            return refineList.OrderBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderByDescending(n => n.guid).ToList();
                        }
                    }
                case SORTTYPE.LEVEL:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // Example: levels [5, 9, 9] with rarityIds [1, 3, 2] in descending
                            // order give level 9 (rarity 2), level 9 (rarity 3), then level 5.
                            return refineList.OrderBy(n => n.level).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderByDescending(n => n.level).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                    }
                case SORTTYPE.COST:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // Cost is the primary key; rarityId and then guid break ties, both
                            // ascending.
                            return refineList.OrderBy(n => n.cost).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderByDescending(n => n.cost).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                    }
                case SORTTYPE.NAME:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // Orders by the character's ruby string using the default string
                            // comparer, which is culture-sensitive.
                            return refineList.OrderBy(n => n.character.ruby).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderByDescending(n => n.character.ruby).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                    }
                case SORTTYPE.FORCE:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // Force is the primary key; rarityId and guid break ties, both
                            // ascending.
                            return refineList.OrderBy(n => n.force).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderByDescending(n => n.force).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                    }
                case SORTTYPE.OFFENSE:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // OFFENSE orders heroes by their attack member.
                            return refineList.OrderBy(n => n.attack).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                        else
                        {
                            return refineList.OrderByDescending(n => n.attack).ThenBy(n => n.rarityId).ThenBy(n => n.guid).ToList();
                        }
                    }
                // This is reached by any SORTTYPE value without a case above, and it returns null.
                default:
                    {
                        // エラー
                        return null;
                    }
            }
        }

        #endregion


        #region 図鑑の武将

        // 図鑑の武将をソートします。このソート方法は変更する可能性があります。
        public static List<DictionaryCharacterInfo> sortDicHero(List<DictionaryCharacterInfo> refineList, SORTTYPE sortType, bool isAsc)
        {
            // Encyclopedia entries have no guid tie-breaker, so entries with equal keys keep their
            // input order through the stable LINQ sort. Only RARITY, COST and NAME are handled.
            switch (sortType)
            {
                case SORTTYPE.RARITY:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // Rarity is the only key, so entries of equal rarity stay in their
                            // incoming order.
                            var ret = refineList.OrderBy(n => n.rarityId);
                            return ret.ToList();
                        }
                        else
                        {
                            var ret = refineList.OrderByDescending(n => n.rarityId);
                            return ret.ToList();
                        }
                    }
                case SORTTYPE.COST:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // Example for the descending branch: costs [3, 5, 5] with rarityIds
                            // [2, 4, 1] come out as cost 5 with rarity 1, cost 5 with rarity 4,
                            // then cost 3.
                            var ret = refineList.OrderBy(n => n.cost).ThenBy(n => n.rarityId);
                            return ret.ToList();
                        }
                        else
                        {
                            var ret = refineList.OrderByDescending(n => n.cost).ThenBy(n => n.rarityId);
                            return ret.ToList();
                        }
                    }
                case SORTTYPE.NAME:
                    {
                        // オプションにより降順、昇順で切り替えます
                        if (isAsc)
                        {
                            // Orders by the ruby string of the character, then by ascending
                            // rarityId when names are equal.
                            var ret = refineList.OrderBy(n => n.character.ruby).ThenBy(n => n.rarityId);
                            return ret.ToList();
                        }
                        else
                        {
                            var ret = refineList.OrderByDescending(n => n.character.ruby).ThenBy(n => n.rarityId);
                            return ret.ToList();
                        }
                    }
                // GET, LEVEL, FORCE, OFFENSE and any other value reach here and get null instead
                // of a list.
                default:
                    {
                        // エラー
                        return null;
                    }
            }
        }

        #endregion
    }
}
