/*
 * Keeps one SortCondition for each SORT_SCENE screen in a dictionary, holding the sort direction,
 * sort type and filter lists. When load reports nothing loaded, the constructor fills a condition
 * for every scene. Each Get or Set method indexes the dictionary by scene, so a scene without an
 * entry throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda {
    public class UserSortInfo {

		public enum SORT_SCENE {
			hero,
			heroDictionary,
			soul,
			deckedit,
			training,
			equipmentSelect,
			equipmentList,
			userEquipment,
			decompose,
		}

		/// <summary>
		/// Default condition: descending, sorted by RARITY, with every filter an empty list rather
		/// than null.
		/// </summary>
		[System.Serializable]
		public class SortCondition {
			public bool isAsc;
			public SORTTYPE sortType;
			public List<JOBTYPE> jobTypeFilter;
			public List<string> jobElementTypeFilter;
			public List<HEROSEXTYPE> heroSexTypeFilter;
			public List<AREAID> heroLocalityIdFilter;
			public List<EQUIPMENTCATEGORY> equipmentCategoryFilter;

			public SortCondition() {
				isAsc = false;
				jobTypeFilter = new List<JOBTYPE>();
				jobElementTypeFilter = new List<string>();
				heroSexTypeFilter = new List<HEROSEXTYPE>();
				heroLocalityIdFilter = new List<AREAID>();
				equipmentCategoryFilter = new List<EQUIPMENTCATEGORY>();
				sortType = SORTTYPE.RARITY;
			}
		}

        private Dictionary<SORT_SCENE, SortCondition> sortConditions;

        public UserSortInfo()
        {
            // When load returns true, the defaults are skipped and sortConditions is left as load
            // set it.
            if (load())
            {
                return;
            }

            sortConditions = new Dictionary<SORT_SCENE, SortCondition>();
            // A new SortCondition is made before each Add so no two scenes share an instance;
            // reusing tmp without new would make a change to one scene show in all of them.
            // Dictionary.Add throws on a duplicate key, so each scene is added once.
            var tmp = new SortCondition();
            sortConditions.Add(SORT_SCENE.hero, tmp);
            tmp = new SortCondition();
            sortConditions.Add(SORT_SCENE.heroDictionary, tmp);
            tmp = new SortCondition();
            sortConditions.Add(SORT_SCENE.soul, tmp);
            tmp = new SortCondition();
            sortConditions.Add(SORT_SCENE.deckedit, tmp);
            tmp = new SortCondition();
            sortConditions.Add(SORT_SCENE.training, tmp);
            //装備画面のソート条件全体をNONEで登録
            tmp = new SortCondition();
            // equipmentList and equipmentSelect start ascending, with NONE and RARITY
            // respectively; decompose and userEquipment keep the default descending order with
            // RARITY.
            tmp.isAsc = true;
            tmp.sortType = SORTTYPE.NONE;
            sortConditions.Add(SORT_SCENE.equipmentList, tmp);
            tmp = new SortCondition();
            tmp.isAsc = true;
            tmp.sortType = SORTTYPE.RARITY;
            sortConditions.Add(SORT_SCENE.equipmentSelect, tmp);
            tmp = new SortCondition();
            tmp.sortType = SORTTYPE.RARITY;
            sortConditions.Add(SORT_SCENE.decompose, tmp);
            tmp = new SortCondition();
            tmp.sortType = SORTTYPE.RARITY;
            sortConditions.Add(SORT_SCENE.userEquipment, tmp);
            save();
        }

		public bool save()
        {
			return false;
		}

		public bool load()
        {
			return false;
		}

		public SortCondition GetSortCondition(SORT_SCENE scene)
        {
			// Returns the stored object itself, so editing its fields changes this scene's
			// settings directly.
			return sortConditions[scene];
		}

		public bool GetIsASC(SORT_SCENE scene)
        {
			return sortConditions[scene].isAsc;
		}

		/// <summary>
		/// An assignment expression yields the assigned value, so each Set method returns exactly
		/// what was passed in.
		/// </summary>
		public bool SetIsASC(SORT_SCENE scene, bool _isAsc)
        {
			return sortConditions[scene].isAsc = _isAsc;
		}

		public SORTTYPE GetSortType(SORT_SCENE scene)
        {
			return sortConditions[scene].sortType;
		}

		public SORTTYPE SetSortType(SORT_SCENE scene, SORTTYPE _sortType)
        {
			return sortConditions[scene].sortType = _sortType;
		}

		public List<JOBTYPE> GetJobTypeFilter(SORT_SCENE scene)
        {
			return sortConditions[scene].jobTypeFilter;
		}

		/// <summary>
		/// Stores the caller's list reference, not a copy, so later changes the caller makes to
		/// that list show up in this scene's condition; the Get methods likewise return the live
		/// list.
		/// </summary>
		public List<JOBTYPE> SetJobTypeFilter(SORT_SCENE scene, List<JOBTYPE> _jobTypeFilter)
        {
			return sortConditions[scene].jobTypeFilter = _jobTypeFilter;
		}

		public List<string> GetJobElementTypeFilter(SORT_SCENE scene)
        {
			return sortConditions[scene].jobElementTypeFilter;
		}

		public List<string> SetJobElementTypeFilter(SORT_SCENE scene, List<string> _elementTypeFilter)
        {
			return sortConditions[scene].jobElementTypeFilter = _elementTypeFilter;
		}

		public List<HEROSEXTYPE> GetHeroSexTypeFilter(SORT_SCENE scene)
        {
			return sortConditions[scene].heroSexTypeFilter;
		}

		public List<HEROSEXTYPE> SetHeroSexTypeFilter(SORT_SCENE scene, List<HEROSEXTYPE> _sexTypeFilter)
        {
			return sortConditions[scene].heroSexTypeFilter = _sexTypeFilter;
		}

        /// <summary>
        /// ローカル地域フィルタのIDリストを取得
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public List<AREAID> GetHeroLocalityIdFilter(SORT_SCENE scene)
        {
            return sortConditions[scene].heroLocalityIdFilter;
        }

        /// <summary>
        /// ローカル地域フィルタのIDリストを設定
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="_localIdFilter">ローカル地域IDリスト</param>
        /// <returns></returns>
        public List<AREAID> SetHeroLocalityIdFilter(SORT_SCENE scene, List<AREAID> _localIdFilter)
        {
            return sortConditions[scene].heroLocalityIdFilter = _localIdFilter;
        }

		public List<EQUIPMENTCATEGORY> GetEquipmentCategoryFilter(SORT_SCENE scene)
        {
			return sortConditions[scene].equipmentCategoryFilter;
		}

		public List<EQUIPMENTCATEGORY> SetEquipmentCategoryFilter(SORT_SCENE scene, List<EQUIPMENTCATEGORY> _equipmentCategoryFilter)
        {
			return sortConditions[scene].equipmentCategoryFilter = _equipmentCategoryFilter;
		}
	}
}
