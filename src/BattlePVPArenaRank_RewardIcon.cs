/*
 * Shows one reward slot. It records the reward id it is showing, asks UIItemIcon to load the item
 * image, and passes a callback that reports whether that load still applies. The callback returns
 * false if this component was destroyed, or if a later UpdateByViewData call has replaced
 * m_currentRewardId.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Lambda
{
    /// <summary>
    /// ランク報酬アイコン
    /// </summary>
    public class BattlePVPArenaRank_RewardIcon : MonoBehaviour
    {
        #region Inspector

        [SerializeField] private Transform m_IconParent;
        [SerializeField] public TextMeshProUGUI m_rewardCount;
        [SerializeField] private UIItemIcon m_itemIcon; //キャラのアイコンプレハブ	
        #endregion Inspector

        private string m_currentRewardId;

        #region Action
        public void UpdateByViewData(BattlePVPArenaRank_ListItem.ViewData viewData, MasterRewardInfo pMasterRewardInfo)
        {
            string nowRewardId = pMasterRewardInfo.reward_id;
            // Recorded before the load starts, so the callback below can tell whether a newer call
            // has replaced it.
            m_currentRewardId = nowRewardId;

            // アイコン設定
            m_itemIcon.LoadSetIconImage(pMasterRewardInfo.disp_item_id, pMasterRewardInfo.disp_item_category, () =>
            {
                // Unity's overloaded == reports a destroyed component as null, so a load that
                // finishes after the icon is destroyed gets false.
                if (this == null)
                {
                    return false;
                }
                // nowRewardId is captured per call. Only reward_id is compared, so two calls for
                // rewards that share one reward_id both count as current.
                if (nowRewardId != m_currentRewardId)
                {
                    return false;
                }

                return true;
            });

            // 報酬数
            int rewardCount = 1;
            m_rewardCount.text = "×" + rewardCount;
        }
        #endregion Action

    }
}
