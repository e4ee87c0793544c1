/*
 * Loads three ScriptableObject data sets from Resources under "Debug_ScriptableObjects" the first
 * time a getter needs one, and keeps each in a field. Each getter returns null when its load
 * fails. The two episode lookups scan their list and return the first entry whose epsodeID
 * matches. The Load methods can be called early to fill the fields in advance.
 */
using UnityEngine;

namespace Lambda
{
    public class ScriptableDataManager
    {
        /// <summary>
        /// Each field stays null until its Load method finds the asset.
        /// </summary>
        [SerializeField] private BattleSquadDatas _battleSquadDatas;
        [SerializeField] private BattleAutoCommandDatas _battleAutoCommandDatas;
        [SerializeField] private SoldierModelSetting _soldierModelSetting;

        /// <summary>
        /// Returns null both when the asset cannot be loaded and when no ally squad has this
        /// episode ID.
        /// </summary>
        public BattleSquadDatas.BattleSquadData GetBattleSquadData(string epsodeID)
        {
            if (_battleSquadDatas == null)
            {
                if (!LoadBattleSquadDatas())
                {
                    return null;
                }
            }

            // Linear scan; if IDs repeat, the first matching entry is returned.
            for (int i = 0; i < _battleSquadDatas.allySquadDatas.Count; i++)
            {
                if (_battleSquadDatas.allySquadDatas[i].epsodeID == epsodeID)
                {
                    return _battleSquadDatas.allySquadDatas[i];
                }
            }

            return null;
        }

        /// <summary>
        /// On failure returns false and leaves the field unchanged, so the next getter call tries
        /// again.
        /// </summary>
        public bool LoadBattleSquadDatas()
        {
            BattleSquadDatas holder =
                Resources.Load<BattleSquadDatas>("Debug_ScriptableObjects/BattleSquadDatas");

            if (holder == null)
            {
                return false;
            }

            _battleSquadDatas = holder;
            return true;
        }

        /// <summary>
        /// Same lazy-load and first-match scan as GetBattleSquadData, over the auto-command list.
        /// </summary>
        public AutoCommandDatas GetBattleAutoCommandDatas(string epsodeID)
        {
            if (_battleAutoCommandDatas == null)
            {
                if (!LoadBattleAutoCommandDatas())
                {
                    return null;
                }
            }

            for (int i = 0; i < _battleAutoCommandDatas.autoCommandDatas.Count; i++)
            {
                if (_battleAutoCommandDatas.autoCommandDatas[i].epsodeID == epsodeID)
                {
                    return _battleAutoCommandDatas.autoCommandDatas[i];
                }
            }

            return null;
        }

        /// <summary>
        /// As with LoadBattleSquadDatas, a failed load leaves the field null so it is retried
        /// later.
        /// </summary>
        public bool LoadBattleAutoCommandDatas()
        {
            BattleAutoCommandDatas holder =
                Resources.Load<BattleAutoCommandDatas>("Debug_ScriptableObjects/BattleAutoCommandDatas");

            if (holder == null)
            {
                return false;
            }

            _battleAutoCommandDatas = holder;
            return true;
        }
        
        /// <summary>
        /// Loads the setting on first use, then leaves the per-job lookup to
        /// SoldierModelSetting.GetModelSetting.
        /// </summary>
        public ModelSetting GetSoldierModelSetting(JOBTYPE jobType)
        {
            if (_soldierModelSetting == null)
            {
                if (!LoadSoldierModelSetting())
                {
                    return null;
                }
            }

            return _soldierModelSetting.GetModelSetting(jobType);
        }

        public bool LoadSoldierModelSetting()
        {
            SoldierModelSetting holder =
                Resources.Load<SoldierModelSetting>("Debug_ScriptableObjects/SoldierModelSetting");

            if (holder == null)
            {
                return false;
            }

            _soldierModelSetting = holder;
            return true;
        }
    }
}
