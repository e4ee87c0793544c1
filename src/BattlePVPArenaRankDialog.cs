/*
 * Builds a PvP arena rank list dialog. It copies rank and reward master data from the game manager
 * into lists, pairs each rank with the rewards whose reward_id string matches the rank's
 * reward_id, and feeds the resulting view data to an infinite scroll. Init starts the InitCR
 * coroutine, which must run InitLoadMasterData before the per-rank reward lookup, because
 * GetMasterRewardInfos_ByRewardID returns null until rewardInfos is filled. The scroll receives
 * initItemIcon as its callback, and that callback sets the row's parentUI to this dialog, so rows
 * can call back into it. Update refreshes the season-end countdown text every frame. OnDestroy
 * clears the icon cache, closes any loading dialog and asks Unity to unload unused assets.
 */
using Lambda.UGUILibrary;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace Lambda
{
    /// <summary>
    /// PvPバトル＞ランキング＞ランク一覧
    /// </summary>
    public class BattlePVPArenaRankDialog :  UIDialogBase
    {

        #region Serialize
        /// <summary>
        /// Sprite cache keyed by ViewData.GetCharaIconKey, so the same hero in awake and normal
        /// form gets separate entries; it is created on first use in LoadAndUpdateCharaIcon and
        /// cleared in OnDestroy.
        /// </summary>
        public Dictionary<string, Sprite> charaIconSpriteDict { get; private set; } // キャラアイコンスプライト
        [SerializeField] private TextMeshProUGUI m_text_time_until_season_end;                  // 次のマッチングまでの時間
        [SerializeField] private ItemControllerLimited _itemControllerLimited;          // スクロールアイテムコントローラー
        [SerializeField] private InfiniteScroll _infinityScroll;                        // 無限スクロール
        [SerializeField] private BattlePVPArenaRank_ListItem m_arenaRankListitemPref;       // スクロール子要素プレハブ 
        [SerializeField] private CustomButton m_closeBtn;                               // 閉じるボタン
        DialogLoading loadDialog = null;
        /// <summary>
        /// Reused across InitScroll calls; it holds the rows as DataInfoBase because that is the
        /// element type handed to the infinite scroll.
        /// </summary>
        private List<DataInfoBase> _scrollItemList;
        [SerializeField] private int loadImageCount_perFrame = 5;  // 1フレームあたりのロードする画像の量
        [SerializeField] private int preloadImageCountMax = 30;    // 詳細ダイアログ用に保存しておく量

        /// <summary>
        /// Filled by copying the master dictionary's values with no sorting, so rows appear in the
        /// dictionary's enumeration order.
        /// </summary>
        private List<MasterArenaRankInfo> arenaRanks;
        /// <summary>
        /// Flat list of every reward from the nested reward dictionary;
        /// GetMasterRewardInfos_ByRewardID searches it linearly.
        /// </summary>
        private List<MasterRewardInfo> rewardInfos;
        #endregion Serialize

        #region Action
        /// <summary>
        /// マスタデータ読み込み
        /// </summary>
        private void InitLoadMasterData()
        {
            // A fresh list is made on each call, so running initialisation again does not
            // duplicate ranks.
            arenaRanks = new List<MasterArenaRankInfo>();
            foreach (MasterArenaRankInfo info in GameManager.getInstance.master.dicArenaRankInfo.Values)
            {
                arenaRanks.Add(info);
            }

            
            rewardInfos = new List<MasterRewardInfo>();
            // Each outer value is an inner dictionary keyed by int; null inner dictionaries are
            // skipped and the rest are flattened into one list.
            foreach (Dictionary<int, MasterRewardInfo> pair1 in GameManager.getInstance.master.dicRewardInfo.Values)
            {
                if (pair1 != null)
                {
                    foreach(MasterRewardInfo info in pair1.Values)
                    {
                        rewardInfos.Add(info);
                    }
                }
            }
        }

        /// <summary>
        /// 報酬IDから報酬情報一覧を取得
        /// </summary>
        /// <param name="pRewardID"></param>
        public List<MasterRewardInfo> GetMasterRewardInfos_ByRewardID(int pRewardID)
        {
            // Null before InitLoadMasterData has run; after that the result is always a list,
            // possibly empty.
            if(rewardInfos == null)
            {
                return null;
            }

            // The string reward_id is compared with the int's decimal text, so ID 12 matches "12"
            // but not "012". FindAll returns an empty list when nothing matches.
            return rewardInfos.FindAll((obj) => 
            {
                return obj.reward_id == pRewardID.ToString();
            });
        }

        /// <summary> 更新 </summary>
        public void Update()
        {
            // Runs every frame while the component is active, keeping the season-end countdown
            // text current.
            UINetworkBattle.UpdateTime_UtilSeasonEnd(m_text_time_until_season_end, true);
        }


        /// <summary>
        /// ダイアログ初期化
        /// </summary>
        public void Init()
        {
            // Returns at once, and the setup in InitCR may carry on across frames, so callers
            // should not assume the list is ready when Init returns.
            StartCoroutine(InitCR());
        }

        /// <summary>
        /// ダイアログ初期化
        /// </summary>
        public IEnumerator InitCR()
        {
            //静的なマスタを持ってくる
            InitLoadMasterData();

            // ビューモデルを作る
            List<BattlePVPArenaRank_ListItem.ViewData> viewDataList = new List<BattlePVPArenaRank_ListItem.ViewData>();
            // Builds one ViewData per rank; the rank's reward_id selects its reward list, and the
            // player fields stay at their defaults here.
            for(int i = 0; i < arenaRanks.Count; i++)
            {
                BattlePVPArenaRank_ListItem.ViewData viewData = new BattlePVPArenaRank_ListItem.ViewData();
                viewData.m_masterDataRef = arenaRanks[i];
                viewData.m_rewardInfos = GetMasterRewardInfos_ByRewardID(arenaRanks[i].reward_id);
                viewDataList.Add(viewData);
            }


            // Sets the countdown text immediately rather than waiting for the next Update.
            UINetworkBattle.UpdateTime_UtilSeasonEnd(m_text_time_until_season_end, true);

            // リソース読み込み
            yield return LoadResourceDatas(viewDataList);

            // 無限スクロール初期化
            InitScroll(viewDataList);

            InitMyArenaRankItem();

            // 閉じるボタンのコールバックを設定
            m_closeBtn.onClick.AddListener(() =>
            {
                // AddListener appends, so each run of InitCR adds another call to OnClose.
                OnClose();
            });
        }

        /// <summary>
        /// Myアリーナ情報
        /// </summary>
        public void InitMyArenaRankItem()
        {
        }

        /// <summary>
        /// スクロール初期化
        /// </summary>
        /// <param name="viewDataList"></param>
        public void InitScroll(List<BattlePVPArenaRank_ListItem.ViewData> viewDataList)
        {
            if(_scrollItemList == null)
            {
                _scrollItemList = new List<DataInfoBase>();
            }
            // The list is created on first use and cleared on every call, so re-initialising
            // replaces the previous rows instead of adding to them.
            _scrollItemList.Clear();
            // Copies references to the ViewData items into the base-typed list; the scroll sees
            // the same objects, not copies.
            viewDataList.ForEach(product =>
            {
                _scrollItemList.Add(product);
            });

            _itemControllerLimited.setMax(viewDataList.Count);
            _infinityScroll.OnDestroyColumn();
            // Passes initItemIcon as the per-row callback, which is how rows receive this dialog
            // as parentUI.
            _infinityScroll.initialize(m_arenaRankListitemPref, _scrollItemList, 1, initItemIcon);
        }

        private void initItemIcon(UIBaseInfo icon)
        {
            // Direct cast, so an item of any other type throws InvalidCastException; the scroll is
            // built from a BattlePVPArenaRank_ListItem prefab.
            BattlePVPArenaRank_ListItem dataIcon = (BattlePVPArenaRank_ListItem)icon;
            dataIcon.parentUI = this;
        }

        /// <summary>
        /// リソースをロード
        /// </summary>
        public IEnumerator LoadResourceDatas(List<BattlePVPArenaRank_ListItem.ViewData> viewDatas)
        {
            if (viewDatas  == null)
            {
                yield break;
            }
        }

        /// <summary>
        /// Shows a row's hero icon from the cache when its key is present; for example, hero "1001"
        /// in awake form gives the key "1001t". The dictionary is created the first time this runs.
        /// </summary>
        public void LoadAndUpdateCharaIcon(BattlePVPArenaRank_ListItem listItem, BattlePVPArenaRank_ListItem.ViewData viewData)
        {
            string key = viewData.GetCharaIconKey();
            if (charaIconSpriteDict == null)
            {
                charaIconSpriteDict = new Dictionary<string, Sprite>();
            }

            if (charaIconSpriteDict.ContainsKey(key))
            {
                listItem.UdpateCharaIcon(charaIconSpriteDict[key]);
            }
            else
            {
                string heroCharaID = viewData.m_user_heroCharaID;
                bool isAwake = viewData.m_user_isHeroAwake;
                // Awake heroes use the awakened icon category, and all others use the normal one.
                UIResourceStorage.ImageResourceCategory imgType = isAwake ? UIResourceStorage.ImageResourceCategory.AwakenCharaIcon : UIResourceStorage.ImageResourceCategory.CharaIcon;
                Image img = null;
                if (img != null)
                {
                    listItem.UdpateCharaIcon(img.sprite);
                }
            }
        }

        #endregion Action

        void OnDestroy()
        {
            // Clears the sprite cache so its references no longer keep those sprites loaded when
            // UnloadUnusedAssets runs below.
            if (charaIconSpriteDict != null)
            {
                charaIconSpriteDict.Clear();
            }
            if (loadDialog != null)
            {
                // Closes a loading dialog still held by this one.
                loadDialog.Close();
            }
            Resources.UnloadUnusedAssets();
        }

        #region ClickCallback

        /// <summary>
        /// リストItemをクリック
        /// </summary>
        /// <param name="listItem"></param>
        public void OnClickListItem(BattlePVPArenaRank_ListItem listItem)
        {
            if (listItem == null)
            {
                return;
            }
        }
        #endregion ClickCallback

    }
}
