/*
 * A scroll row for the arena rank list. ViewData carries one rank's master entry, its reward list
 * and player fields. setItemIcon writes the rank number, the rate range and the name to the text
 * fields, then fills the reward slots from that data. initialize runs the inherited
 * initializeAction with this row, and the detail button, wired in Start, forwards clicks to
 * parentUI.OnClickListItem.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Lambda
{

    /// <summary>
    /// リストItemつき
    /// </summary>
    public class BattlePVPArenaRank_ListItem : UIBaseInfo
    {
        #region Class
        /// <summary>
        /// Serializable row model; it derives from DataInfoBase so it can sit in the scroll's item
        /// list.
        /// </summary>
        [System.Serializable]
        public class ViewData : DataInfoBase
        {
            public MasterArenaRankInfo m_masterDataRef;                // ランクのマスタ
            /// <summary>
            /// setItemIcon reads Count on this list, so it must not be null; the dialog fills it
            /// with FindAll, which yields an empty list when no reward matches.
            /// </summary>
            public List<MasterRewardInfo> m_rewardInfos;               // ランク報酬

            //プレイヤーの情報
            public string m_user_heroCharaID;
            public bool m_user_isHeroAwake;
            public int m_user_rank;
            public int m_user_arenaRate;
            public int m_user_arenaRank;
            public string m_user_arenaRankName;


            public string GetCharaIconKey()
            {
                // The key is the hero ID plus "t" or "f" for awake state, so "1001" gives "1001t"
                // or "1001f". A null ID concatenates as empty, leaving just "t" or "f".
                return m_user_heroCharaID + (m_user_isHeroAwake ? "t" : "f");
            }

        }
        #endregion Class

        #region Inspector

        [SerializeField] public TextMeshProUGUI m_txt_rank;
        [SerializeField] private TextMeshProUGUI m_txt_rankRateRange;
        [SerializeField] private TextMeshProUGUI m_txt_kaikyu;

        [SerializeField] private BattlePVPArenaRank_RewardIcon m_prefab_rewardIcon;
        /// <summary>
        /// Fixed set of reward slots; rewards beyond the slot count are not shown.
        /// </summary>
        [SerializeField] public List<BattlePVPArenaRank_RewardIcon> m_rewardIcons;
        [SerializeField] public CustomButton m_btn_showDetail;

        #endregion Inspector

        #region Property
        /// <summary>
        /// Set by setItemIcon and null until the row first receives data.
        /// </summary>
        public ViewData viewData { get; private set; }
        /// <summary>
        /// Assigned by the dialog's scroll callback; clicks do nothing while it is null.
        /// </summary>
        public BattlePVPArenaRankDialog parentUI { get; set; }
        #endregion Property

        #region Unity
        void Start()
        {
            // Registered once in Start, so a row whose data is replaced keeps a single listener.
            m_btn_showDetail.onClick.AddListener(OnClickListItem);
        }

        #endregion Unity

        #region Action
        /// <summary>
        /// UI初期化
        /// </summary>
        public override void initialize()
        {
            // Runs the inherited initialize hook with this row, but only when one is set.
            if (this.initializeAction != null)
            {
                this.initializeAction(this);
            }
        }

        /// <summary>
        /// アイテムアイコンを設定
        /// </summary>
        public override void setItemIcon(DataInfoBase itemData)
        {
            // The as cast yields null for a non-ViewData item, and the next line would then throw
            // NullReferenceException.
            viewData = itemData as ViewData;

            m_txt_rank.text = "" + viewData.m_masterDataRef.arena_rank;
            // For example, min_rate 1000 and max_rate 1499 show as "1000 ～ 1499".
            m_txt_rankRateRange.text = "" + viewData.m_masterDataRef.min_rate + " ～ " + viewData.m_masterDataRef.max_rate;
            m_txt_kaikyu.text = "" + viewData.m_masterDataRef.name;

            // For example, 3 slots and 2 rewards fill and show slots 0 and 1 and hide slot 2; with
            // no rewards, all slots are hidden.
            for (int i = 0; i < m_rewardIcons.Count; i++)
            {
                if (i < viewData.m_rewardInfos.Count)
                {
                    m_rewardIcons[i].UpdateByViewData(viewData, viewData.m_rewardInfos[i]);
                    m_rewardIcons[i].gameObject.SetActive(true);
                }
                else
                {
                    m_rewardIcons[i].gameObject.SetActive(false);
                }
            }

            refreshIcon();
        }

        /// <summary>
        /// アイコンを再設定
        /// </summary>
        public override void refreshIcon()
        {
            if (viewData == null)
            {
                return;
            }
            if (parentUI != null)
            {
            }
        }

        public void UdpateCharaIcon(Sprite pCharaSprite)
        {

        }
        #endregion Action

        #region ClickCallback
        /// <summary>
        /// リストアイテムをクリック
        /// </summary>
        private void OnClickListItem()
        {
            if (parentUI != null)
            {
                parentUI.OnClickListItem(this);
            }
        }
        #endregion ClickCallback
    }
}
