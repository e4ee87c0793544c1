/*
 * Keeps every master table in memory and answers typed lookups and rules derived from them. Keyed
 * lookups go through the null-tolerant find helper. Range and level rules (arena rank and season,
 * user level caps, blacksmith unlock level, amulet count) scan table values with LINQ. Hero force,
 * attack and defence share one pipeline: the base value is multiplied by a level clamped in
 * growByLevel, scaled by the job rate, truncated to int, and the equipment values are summed on
 * top. Tables are swapped whole through their setters, so each method reads whatever instance was
 * last assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lambda
{
	/// <summary>
	/// マスター情報
	/// Holds every master table (filled by MasterDataConverter, from Resources at start and from the
	/// UpdateMaster zip) and answers the lookups and the rules computed from them. Lookups of a
	/// missing key return null (a list: empty), as callers check for that.
	/// </summary>
	public class MasterGameInfo
	{
		/// <summary>サウンド種別（m_sound の type）</summary>
		private const string SOUND_TYPE_BGM = "BGM";
		/// <summary>
		/// These strings must equal the type column exactly; soundInfoByType compares with ==,
		/// which is ordinal and case-sensitive, so a row typed "bgm" appears in neither view.
		/// </summary>
		private const string SOUND_TYPE_SE = "SE";

		/////////// マスターテーブル ///////////
		private string m_version;
		/// <summary>
		/// clear creates every dictionary empty and the setters below can replace them. The find
		/// helper tolerates a null table, but methods that scan Values directly need their table
		/// non-null.
		/// </summary>
		private Dictionary<string, MasterCharacterInfo> m_dicCharacterInfo;						// 武将
		private Dictionary<JOBTYPE, MasterJobInfo> m_dicJobInfo;								// 兵種
		private Dictionary<string, MasterSkillInfo> m_dicSkillInfo;								// 奥義
		private Dictionary<string, MasterSkillDetailInfo> m_dicSkillDetailInfo;				// 奥義効果
		private Dictionary<int, MasterCharacterEvolveInfo> m_characterEvolveDic;				// 覚醒段階
		/// <summary>
		/// Rows of all exp tables together; growByLevel filters them by exp_table_id and uses the
		/// highest current_level as that hero's level cap.
		/// </summary>
		private List<MasterHeroExpTable> m_listHeroExpTable;									// 武将経験値
		private Dictionary<string, MasterItemInfo> m_dicItemInfo;								// アイテム
		private Dictionary<string, List<MasterSetItemInfo>> m_dicSetItemInfo;					// セットアイテム
		private Dictionary<string, MasterEquipmentInfo> m_dicEquipmentInfo;					// 装備
		private Dictionary<string, List<string>> m_dicEquipmentAttributeInfo;					// 装備ID → 属性ID
		private Dictionary<string, MasterEquipmentAttributeValueInfo> m_dicEquipmentAttributeValueInfo;	// 装備属性値
		private Dictionary<string, MasterEquipmentSpecialEffectInfo> m_dicEquipmentSpecialEffectInfo;		// 装備特殊効果
		private Dictionary<string, List<string>> m_dicEquipableJobInfo;						// 装備ID → 装備可能兵種
		private Dictionary<JOBTYPE, List<MasterJobAttributeInfo>> m_listJobAttributeInfo;		// 兵種属性
		private Dictionary<string, MasterAttributeInfo> m_dicAttributeInfo;					// 属性
		private Dictionary<string, List<MasterFacilityTypeInfo>> m_dicFacilityTypeInfo;		// 施設タイプ
		/// <summary>
		/// facilityInfo picks a level row with List.Find, so when two rows share a facility_lv, the
		/// first row in the list wins.
		/// </summary>
		private Dictionary<string, List<MasterFacilityInfo>> m_dicFacilityInfo;				// 施設ID → レベル毎の行
		private Dictionary<int, MasterUserLevelInfo> m_dicUserLevelInfo;						// ユーザーレベル
		private Dictionary<string, MasterEnemyInfo> m_dicEnemyInfo;							// 敵
		private Dictionary<string, List<MasterEnemyPlaceInfo>> m_dicEnemyPlaceInfo;			// 敵セットID → 配置
		private Dictionary<string, MasterEnemyHqInfo> m_dicEnemyHqInfo;						// 敵セットID → 城・砦
		private Dictionary<string, MasterAdvChapterInfo> m_dicAdvChapterInfo;					// チャプター
		private Dictionary<string, MasterAdvSectionInfo> m_dicAdvSectionInfo;					// セクション
		private Dictionary<string, MasterAdvEpisodeInfo> m_dicAdvEpisodeInfo;					// エピソード
		private Dictionary<int, MasterMissionInfo> m_dicMissionInfo;							// ミッション
		/// <summary>
		/// GetRewardInfoList sorts by each row's index field, not by this inner key, so the output
		/// order follows index.
		/// </summary>
		private Dictionary<string, Dictionary<int, MasterRewardInfo>> m_dicRewardInfo;		// 報酬ID → 表示順 → 報酬
		private Dictionary<int, MasterArenaInfo> m_dicArenaInfo;								// アリーナカテゴリ
		private Dictionary<string, MasterArenaRankInfo> m_dicArenaRankInfo;					// アリーナランク
		private List<MasterArenaSeasonInfo> m_listArenaSeasonInfo;							// アリーナシーズン
		private List<MasterArenaOpenInfo> m_listArenaOpenInfo;								// アリーナ開催期間
		private Dictionary<string, MasterNewsInfo> m_dicNewsInfo;								// お知らせ
		private Dictionary<string, MasterNewsContentInfo> m_dicNewsContentInfo;				// お知らせ内容
		private Dictionary<string, MasterBannerInfo> m_dicBannertInfo;						// バナー
		private Dictionary<string, MasterLoginBonusInfo> m_dicLoginBonusInfo;					// ログインボーナス
		/// <summary>
		/// A single object rather than a table; clear replaces it with a fresh empty instance
		/// instead of null.
		/// </summary>
		private MasterLoginBonusRewordInfo m_loginBonusRewordInfo;							// ログインボーナス報酬
		private Dictionary<int, MasterHelpCategoryInfo> m_dicHelpCategoryInfo;				// ヘルプカテゴリ
		private Dictionary<string, MasterHelpDetailInfo> m_dicHelpDetailInfo;					// ヘルプ詳細
		private Dictionary<string, MasterNgWordInfo> m_dicNgWordInfo;							// NGワード
		private List<MasterBlacksmithInfo> m_masterBlacksmithInfo;							// 鍛冶屋レベル
		private List<MasterBlackSmithExpTableInfo> m_listBlackSmithExpTableInfo;				// 鍛冶屋経験値
		/// <summary>
		/// getComposeRequireAmuletNum never looks up this key; it scans the values for amulet_id
		/// and the min/max range.
		/// </summary>
		private Dictionary<string, MasterComposeRequireAmuletNumInfo> m_dicComposeRequireAmuletNum;	// 護符ID_ID → 必要な護符の数
		/// <summary>
		/// The key is built in getDecomposeResultNum as the enum's ToString text, an underscore,
		/// then the rarity number.
		/// </summary>
		private Dictionary<string, MasterDecomposeResultInfo> m_dicDecomposeResultInfo;		// 装備分類_レアリティ → 分解結果
		private Dictionary<string, MasterSoundInfo> m_dicSoundInfo;							// サウンド
		private Dictionary<string, AssetBundleManifestInfo> m_dicAssetBundleManifestInfo;		// アセットバンドルのマニフェスト

		/// <summary>コンストラクタ</summary>
		public MasterGameInfo()
		{
			// Running clear here means every table except the manifest starts non-null and empty.
			clear();
		}

		/// <summary>
		/// Empties every table and the version, so the next UpdateMaster sends an empty version and
		/// receives every file. The manifest goes back to null, which callers read as "not loaded yet".
		/// </summary>
		public void clear()
		{
			m_version = string.Empty;
			// clear assigns new instances instead of emptying the old ones. A table reference a
			// caller took before clear keeps its old rows.
			m_dicCharacterInfo = new Dictionary<string, MasterCharacterInfo>();
			m_dicJobInfo = new Dictionary<JOBTYPE, MasterJobInfo>();
			m_dicSkillInfo = new Dictionary<string, MasterSkillInfo>();
			m_dicSkillDetailInfo = new Dictionary<string, MasterSkillDetailInfo>();
			m_characterEvolveDic = new Dictionary<int, MasterCharacterEvolveInfo>();
			m_listHeroExpTable = new List<MasterHeroExpTable>();
			m_dicItemInfo = new Dictionary<string, MasterItemInfo>();
			m_dicSetItemInfo = new Dictionary<string, List<MasterSetItemInfo>>();
			m_dicEquipmentInfo = new Dictionary<string, MasterEquipmentInfo>();
			m_dicEquipmentAttributeInfo = new Dictionary<string, List<string>>();
			m_dicEquipmentAttributeValueInfo = new Dictionary<string, MasterEquipmentAttributeValueInfo>();
			m_dicEquipmentSpecialEffectInfo = new Dictionary<string, MasterEquipmentSpecialEffectInfo>();
			m_dicEquipableJobInfo = new Dictionary<string, List<string>>();
			m_listJobAttributeInfo = new Dictionary<JOBTYPE, List<MasterJobAttributeInfo>>();
			m_dicAttributeInfo = new Dictionary<string, MasterAttributeInfo>();
			m_dicFacilityTypeInfo = new Dictionary<string, List<MasterFacilityTypeInfo>>();
			m_dicFacilityInfo = new Dictionary<string, List<MasterFacilityInfo>>();
			m_dicUserLevelInfo = new Dictionary<int, MasterUserLevelInfo>();
			m_dicEnemyInfo = new Dictionary<string, MasterEnemyInfo>();
			m_dicEnemyPlaceInfo = new Dictionary<string, List<MasterEnemyPlaceInfo>>();
			m_dicEnemyHqInfo = new Dictionary<string, MasterEnemyHqInfo>();
			m_dicAdvChapterInfo = new Dictionary<string, MasterAdvChapterInfo>();
			m_dicAdvSectionInfo = new Dictionary<string, MasterAdvSectionInfo>();
			m_dicAdvEpisodeInfo = new Dictionary<string, MasterAdvEpisodeInfo>();
			m_dicMissionInfo = new Dictionary<int, MasterMissionInfo>();
			m_dicRewardInfo = new Dictionary<string, Dictionary<int, MasterRewardInfo>>();
			m_dicArenaInfo = new Dictionary<int, MasterArenaInfo>();
			m_dicArenaRankInfo = new Dictionary<string, MasterArenaRankInfo>();
			m_listArenaSeasonInfo = new List<MasterArenaSeasonInfo>();
			m_listArenaOpenInfo = new List<MasterArenaOpenInfo>();
			m_dicNewsInfo = new Dictionary<string, MasterNewsInfo>();
			m_dicNewsContentInfo = new Dictionary<string, MasterNewsContentInfo>();
			m_dicBannertInfo = new Dictionary<string, MasterBannerInfo>();
			m_dicLoginBonusInfo = new Dictionary<string, MasterLoginBonusInfo>();
			m_loginBonusRewordInfo = new MasterLoginBonusRewordInfo();
			m_dicHelpCategoryInfo = new Dictionary<int, MasterHelpCategoryInfo>();
			m_dicHelpDetailInfo = new Dictionary<string, MasterHelpDetailInfo>();
			m_dicNgWordInfo = new Dictionary<string, MasterNgWordInfo>();
			m_masterBlacksmithInfo = new List<MasterBlacksmithInfo>();
			m_listBlackSmithExpTableInfo = new List<MasterBlackSmithExpTableInfo>();
			m_dicComposeRequireAmuletNum = new Dictionary<string, MasterComposeRequireAmuletNumInfo>();
			m_dicDecomposeResultInfo = new Dictionary<string, MasterDecomposeResultInfo>();
			m_dicSoundInfo = new Dictionary<string, MasterSoundInfo>();
			m_dicAssetBundleManifestInfo = null;
		}

		#region Tables
		/// <summary>マスターのバージョン（UpdateMaster で送り、受け取る）</summary>
		public string Version { get { return m_version; } set { m_version = value; } }

		/// <summary>
		/// A setter stores the given instance itself, so later changes a caller makes to that
		/// dictionary show up in every lookup.
		/// </summary>
		public Dictionary<string, MasterCharacterInfo> dicCharacterInfo { get { return m_dicCharacterInfo; } set { m_dicCharacterInfo = value; } }
		public Dictionary<JOBTYPE, MasterJobInfo> dicJobInfo { get { return m_dicJobInfo; } set { m_dicJobInfo = value; } }
		public Dictionary<string, MasterSkillInfo> dicSkillInfo { get { return m_dicSkillInfo; } set { m_dicSkillInfo = value; } }
		public Dictionary<string, MasterSkillDetailInfo> dicSkillDetailInfo { get { return m_dicSkillDetailInfo; } set { m_dicSkillDetailInfo = value; } }
		public Dictionary<int, MasterCharacterEvolveInfo> characterEvolveDic { get { return m_characterEvolveDic; } set { m_characterEvolveDic = value; } }
		public List<MasterHeroExpTable> listHeroExpTable { get { return m_listHeroExpTable; } set { m_listHeroExpTable = value; } }
		public Dictionary<string, MasterItemInfo> dicItemInfo { get { return m_dicItemInfo; } set { m_dicItemInfo = value; } }
		public Dictionary<string, List<MasterSetItemInfo>> dicSetItemInfo { get { return m_dicSetItemInfo; } set { m_dicSetItemInfo = value; } }
		public Dictionary<string, MasterEquipmentInfo> dicEquipmentInfo { get { return m_dicEquipmentInfo; } set { m_dicEquipmentInfo = value; } }
		public Dictionary<string, List<string>> dicEquipmentAttributeInfo { get { return m_dicEquipmentAttributeInfo; } set { m_dicEquipmentAttributeInfo = value; } }
		public Dictionary<string, MasterEquipmentAttributeValueInfo> dicEquipmentAttributeValueInfo { get { return m_dicEquipmentAttributeValueInfo; } set { m_dicEquipmentAttributeValueInfo = value; } }
		public Dictionary<string, MasterEquipmentSpecialEffectInfo> dicEquipmentSpecialEffectInfo { get { return m_dicEquipmentSpecialEffectInfo; } set { m_dicEquipmentSpecialEffectInfo = value; } }
		public Dictionary<string, List<string>> dicEquipableJobInfo { get { return m_dicEquipableJobInfo; } set { m_dicEquipableJobInfo = value; } }
		public Dictionary<JOBTYPE, List<MasterJobAttributeInfo>> listJobAttributeInfo { get { return m_listJobAttributeInfo; } set { m_listJobAttributeInfo = value; } }
		public Dictionary<string, MasterAttributeInfo> dicAttributeInfo { get { return m_dicAttributeInfo; } set { m_dicAttributeInfo = value; } }
		public Dictionary<string, List<MasterFacilityTypeInfo>> dicFacilityTypeInfo { get { return m_dicFacilityTypeInfo; } set { m_dicFacilityTypeInfo = value; } }
		public Dictionary<string, List<MasterFacilityInfo>> dicFacilityInfo { get { return m_dicFacilityInfo; } set { m_dicFacilityInfo = value; } }
		public Dictionary<int, MasterUserLevelInfo> dicUserLevelInfo { get { return m_dicUserLevelInfo; } set { m_dicUserLevelInfo = value; } }
		public Dictionary<string, MasterEnemyInfo> dicEnemyInfo { get { return m_dicEnemyInfo; } set { m_dicEnemyInfo = value; } }
		public Dictionary<string, List<MasterEnemyPlaceInfo>> dicEnemyPlaceInfo { get { return m_dicEnemyPlaceInfo; } set { m_dicEnemyPlaceInfo = value; } }
		public Dictionary<string, MasterEnemyHqInfo> dicEnemyHqInfo { get { return m_dicEnemyHqInfo; } set { m_dicEnemyHqInfo = value; } }
		public Dictionary<string, MasterAdvChapterInfo> dicAdvChapterInfo { get { return m_dicAdvChapterInfo; } set { m_dicAdvChapterInfo = value; } }
		public Dictionary<string, MasterAdvSectionInfo> dicAdvSectionInfo { get { return m_dicAdvSectionInfo; } set { m_dicAdvSectionInfo = value; } }
		public Dictionary<string, MasterAdvEpisodeInfo> dicAdvEpisodeInfo { get { return m_dicAdvEpisodeInfo; } set { m_dicAdvEpisodeInfo = value; } }
		public Dictionary<int, MasterMissionInfo> dicMissionInfo { get { return m_dicMissionInfo; } set { m_dicMissionInfo = value; } }
		public Dictionary<string, Dictionary<int, MasterRewardInfo>> dicRewardInfo { get { return m_dicRewardInfo; } set { m_dicRewardInfo = value; } }
		public Dictionary<int, MasterArenaInfo> dicArenaInfo { get { return m_dicArenaInfo; } set { m_dicArenaInfo = value; } }
		public Dictionary<string, MasterArenaRankInfo> dicArenaRankInfo { get { return m_dicArenaRankInfo; } set { m_dicArenaRankInfo = value; } }
		public List<MasterArenaSeasonInfo> listArenaSeasonInfo { get { return m_listArenaSeasonInfo; } set { m_listArenaSeasonInfo = value; } }
		public List<MasterArenaOpenInfo> listArenaOpenInfo { get { return m_listArenaOpenInfo; } set { m_listArenaOpenInfo = value; } }
		public Dictionary<string, MasterNewsInfo> dicNewsInfo { get { return m_dicNewsInfo; } set { m_dicNewsInfo = value; } }
		public Dictionary<string, MasterNewsContentInfo> dicNewsContentInfo { get { return m_dicNewsContentInfo; } set { m_dicNewsContentInfo = value; } }
		public Dictionary<string, MasterBannerInfo> dicBannertInfo { get { return m_dicBannertInfo; } set { m_dicBannertInfo = value; } }
		public Dictionary<string, MasterLoginBonusInfo> dicLoginBonusInfo { get { return m_dicLoginBonusInfo; } set { m_dicLoginBonusInfo = value; } }
		public MasterLoginBonusRewordInfo loginBonusRewordInfo { get { return m_loginBonusRewordInfo; } set { m_loginBonusRewordInfo = value; } }
		public Dictionary<int, MasterHelpCategoryInfo> dicHelpCategoryInfo { get { return m_dicHelpCategoryInfo; } set { m_dicHelpCategoryInfo = value; } }
		public Dictionary<string, MasterHelpDetailInfo> dicHelpDetailInfo { get { return m_dicHelpDetailInfo; } set { m_dicHelpDetailInfo = value; } }
		public Dictionary<string, MasterNgWordInfo> dicNgWordInfo { get { return m_dicNgWordInfo; } set { m_dicNgWordInfo = value; } }
		public List<MasterBlacksmithInfo> masterBlacksmithInfo { get { return m_masterBlacksmithInfo; } set { m_masterBlacksmithInfo = value; } }
		public List<MasterBlackSmithExpTableInfo> listBlackSmithExpTableInfo { get { return m_listBlackSmithExpTableInfo; } set { m_listBlackSmithExpTableInfo = value; } }
		public Dictionary<string, MasterComposeRequireAmuletNumInfo> dicComposeRequireAmuletNum { get { return m_dicComposeRequireAmuletNum; } set { m_dicComposeRequireAmuletNum = value; } }
		public Dictionary<string, MasterDecomposeResultInfo> dicDecomposeResultInfo { get { return m_dicDecomposeResultInfo; } set { m_dicDecomposeResultInfo = value; } }
		public Dictionary<string, MasterSoundInfo> dicSoundInfo { get { return m_dicSoundInfo; } set { m_dicSoundInfo = value; } }

		/// <summary>
		/// null until the manifest has been read (ResourceManager and DebugView wait on that).
		/// </summary>
		public Dictionary<string, AssetBundleManifestInfo> dicAssetBundleManifestInfo { get { return m_dicAssetBundleManifestInfo; } set { m_dicAssetBundleManifestInfo = value; } }

		/// <summary>
		/// BGM の行だけを id で引く（dicSoundInfo から毎回作る読み取り用の表）
		/// </summary>
		public Dictionary<string, MasterSoundInfo> dicBGMSoundInfo
		{
			// The returned dictionary is a separate object, so adding to or removing from it does
			// not change dicSoundInfo.
			get { return soundInfoByType(SOUND_TYPE_BGM); }
		}

		/// <summary>
		/// SE の行だけを id で引く（dicSoundInfo から毎回作る読み取り用の表）
		/// </summary>
		public Dictionary<string, MasterSoundInfo> dicSESoundInfo
		{
			get { return soundInfoByType(SOUND_TYPE_SE); }
		}

		private Dictionary<string, MasterSoundInfo> soundInfoByType(string type)
		{
			// A null sound table gives an empty view instead of null, so callers can enumerate
			// without a check.
			if (m_dicSoundInfo == null) {
				return new Dictionary<string, MasterSoundInfo>();
			}
			// Keys come from an existing dictionary and are already unique, so ToDictionary cannot
			// fail on duplicates. A row whose type is neither BGM nor SE is in neither view.
			return m_dicSoundInfo.Where(pair => pair.Value.type == type).ToDictionary(pair => pair.Key, pair => pair.Value);
		}
		#endregion

		#region Lookups
		/// <summary>
		/// 武将マスター
		/// </summary>
		public MasterCharacterInfo getCharacterInfo(string characterId)
		{
			return find(m_dicCharacterInfo, characterId);
		}

		/// <summary>
		/// アイテムマスター
		/// </summary>
		public MasterItemInfo GetItemInfo(string itemId)
		{
			return find(m_dicItemInfo, itemId);
		}

		/// <summary>
		/// 装備マスター
		/// </summary>
		public MasterEquipmentInfo GetEquipmentInfo(string equipmentId)
		{
			return find(m_dicEquipmentInfo, equipmentId);
		}

		/// <summary>
		/// 敵マスター
		/// </summary>
		public MasterEnemyInfo getEnemyInfo(string enemyId)
		{
			return find(m_dicEnemyInfo, enemyId);
		}

		/// <summary>
		/// エピソードマスター
		/// </summary>
		public MasterAdvEpisodeInfo AdvEpisodeInfo(string episodeId)
		{
			return find(m_dicAdvEpisodeInfo, episodeId);
		}

		/// <summary>
		/// エピソードが属するチャプターのカテゴリ。エピソードかチャプターが無ければ None。
		/// </summary>
		public MasterAdvChapterInfo.StoryCategoryNo GetStoryCategoryNo(string episodeId)
		{
			// Two hops: episode id to episode, then the episode's chapter_id to chapter. A miss at
			// either step gives None, not null.
			MasterAdvEpisodeInfo episode = AdvEpisodeInfo(episodeId);
			if (episode == null) {
				return MasterAdvChapterInfo.StoryCategoryNo.None;
			}
			// A null chapter_id also ends here as None, because find returns null for a null key.
			MasterAdvChapterInfo chapter = find(m_dicAdvChapterInfo, episode.chapter_id);
			if (chapter == null) {
				return MasterAdvChapterInfo.StoryCategoryNo.None;
			}
			return chapter.category_no;
		}

		/// <summary>
		/// アセットバンドルのマニフェスト情報（マニフェスト未読込なら null）
		/// </summary>
		public AssetBundleManifestInfo getAssetBundleManifestInfo(string bundleName)
		{
			return find(m_dicAssetBundleManifestInfo, bundleName);
		}

		/// <summary>
		/// 施設のあるレベルの行
		/// </summary>
		public MasterFacilityInfo facilityInfo(string facilityId, int level)
		{
			// Example: facility "F" with rows for levels 1 to 3; asking for level 4 finds the list
			// but no row, and returns null.
			List<MasterFacilityInfo> levels = find(m_dicFacilityInfo, facilityId);
			if (levels == null) {
				return null;
			}
			return levels.Find(x => x.facility_lv == level);
		}

		/// <summary>
		/// ユーザーレベルの行
		/// </summary>
		public MasterUserLevelInfo userLevelInfo(int level)
		{
			MasterUserLevelInfo info;
			// Returns null for any level without a row, such as 0 or a level past the last row.
			// All the user-level rules below depend on that null.
			return (m_dicUserLevelInfo != null && m_dicUserLevelInfo.TryGetValue(level, out info)) ? info : null;
		}

		/// <summary>
		/// ミッションマスター
		/// </summary>
		public MasterMissionInfo GetMissionInfo(int missionId)
		{
			MasterMissionInfo info;
			return (m_dicMissionInfo != null && m_dicMissionInfo.TryGetValue(missionId, out info)) ? info : null;
		}

		/// <summary>
		/// 報酬セットの行を表示順に並べて返す。報酬IDが無ければ空のリスト（呼び出し側は Any() で見る）。
		/// </summary>
		public List<MasterRewardInfo> GetRewardInfoList(string rewardId)
		{
			// A missing reward id gives a new empty list rather than null. Each call builds a new
			// list, so callers may change it freely.
			Dictionary<int, MasterRewardInfo> rewards = find(m_dicRewardInfo, rewardId);
			if (rewards == null) {
				return new List<MasterRewardInfo>();
			}
			// OrderBy is a stable sort, so rows with equal index keep the dictionary's enumeration
			// order.
			return rewards.Values.OrderBy(x => x.index).ToList();
		}

		/// <summary>
		/// 武士ポイント（アリーナレート）が min_rate 以上 max_rate 以下に入るランク
		/// </summary>
		public MasterArenaRankInfo GetArenaRankInfo(int arenaRate)
		{
			// Both bounds are inclusive. Example: rank 1 covers 0–999 and rank 2 covers 1000–1999;
			// a rate of 1000 gives rank 2. Overlapping ranges resolve to the lowest arena_rank. A
			// rate outside every range gives null.
			return m_dicArenaRankInfo.Values
				.Where(x => x.min_rate <= arenaRate && arenaRate <= x.max_rate)
				.OrderBy(x => x.arena_rank)
				.FirstOrDefault();
		}

		/// <summary>
		/// ランク番号からランク情報
		/// </summary>
		public MasterArenaRankInfo GetArenaRankInfoByRank(int arenaRank)
		{
			// Returns the first match in dictionary enumeration order, or null when no row has
			// that rank.
			return m_dicArenaRankInfo.Values.FirstOrDefault(x => x.arena_rank == arenaRank);
		}

		/// <summary>
		/// 指定カテゴリの、now を含むシーズン。start_time と end_time はどちらも含む
		/// （UINetworkBattle が m_arena_open の開催期間を見るのと同じ判定）。
		/// </summary>
		public MasterArenaSeasonInfo GetCurrentMasterArenaSeasonByCategory(int arenaCategory, DateTime now)
		{
			// DateTime comparison looks only at ticks and ignores Kind, so now must be in the same
			// time basis as the table's times. Overlapping seasons of one category resolve to the
			// first in list order.
			return m_listArenaSeasonInfo.FirstOrDefault(x => x.arena_category == arenaCategory && x.start_time <= now && now <= x.end_time);
		}

		/// <summary>
		/// ヘルプカテゴリに属する詳細（表示期間と並び順は呼び出し側で見る）
		/// </summary>
		public IEnumerable<MasterHelpDetailInfo> GetHelpDetailInfo(int helpCategoryNo)
		{
			// The query is deferred and runs on enumeration, so it reflects the table at that
			// moment and repeats the scan each time it is enumerated.
			return m_dicHelpDetailInfo.Values.Where(x => x.help_category_no == helpCategoryNo);
		}

		/// <summary>
		/// 装備できる兵種（JOBTYPE の数値を文字列で）。装備IDが無ければ null。
		/// </summary>
		public List<string> GetEquipableJobInfo(string equipmentId)
		{
			// find returns the stored list itself, so a caller that edits it changes the master
			// data.
			return find(m_dicEquipableJobInfo, equipmentId);
		}

		/// <summary>
		/// The class constraint lets a miss return null. For value-type keys such as int or
		/// JOBTYPE, the key == null test is always false, and only the table null check and
		/// TryGetValue matter.
		/// </summary>
		private static TValue find<TKey, TValue>(Dictionary<TKey, TValue> dic, TKey key) where TValue : class
		{
			TValue value;
			if (dic == null || key == null || !dic.TryGetValue(key, out value)) {
				return null;
			}
			return value;
		}
		#endregion

		#region User level
		/// <summary>
		/// 次のレベルまでに必要な経験値。ユーザーの経験値はレベル内の値（UserGameInfo.nextExpRate、
		/// UIStoryBattleResultView）なので、その行の req_next_exp をそのまま返す。
		/// 最終レベル（next が立っていない行）と表に無いレベルは次が無いので 0
		/// （UIStoryBattleResultView は 0 を満了の表示として扱う）。
		/// </summary>
		public int GetUserNextExp(int level)
		{
			// Example: level 5 with next set and exp 300 gives 300. A last-level row (next false)
			// and a level without a row both give 0.
			MasterUserLevelInfo info = userLevelInfo(level);
			if (info == null || !info.next) {
				return 0;
			}
			return info.exp;
		}

		/// <summary>
		/// そのレベルから次のレベルへ上がれるか（その行の next）
		/// </summary>
		public bool GetUserNextLevel(int level)
		{
			MasterUserLevelInfo info = userLevelInfo(level);
			// A missing level counts as unable to rise, the same as a row with next false.
			return info != null && info.next;
		}

		/// <summary>
		/// そのレベルの武将所持上限（表に無いレベルは 0）
		/// </summary>
		public int GetUserHaveHero(int level)
		{
			MasterUserLevelInfo info = userLevelInfo(level);
			// Example: a row with haveHero 100 gives 100; a level without a row gives 0.
			return info != null ? info.haveHero : 0;
		}

		/// <summary>
		/// 今のユーザーの武将所持上限：レベルの上限に、サーバーから届く追加分（UserBasicInfo.additionalHeroUpperLimit）を足す
		/// </summary>
		public int GetUserHeroUpperLimit()
		{
			// Reads the GameManager singleton, so its user and userBaseInfo must be set before
			// this call. Example: a level cap of 100 plus an additional 20 gives 120. With no
			// level row, only the additional amount is returned.
			UserGameInfo user = GameManager.getInstance.user;
			return GetUserHaveHero(user.level) + user.userBaseInfo.additionalHeroUpperLimit;
		}

		/// <summary>
		/// 今のユーザーの装備所持上限：レベルの上限に追加分（UserBasicInfo.additionalEquipmentUpperLimit）を足す
		/// </summary>
		public int GetUserEquipmentUpperLimit()
		{
			UserGameInfo user = GameManager.getInstance.user;
			MasterUserLevelInfo info = userLevelInfo(user.level);
			// Same rule for equipment: the level row's haveEquipment, or 0 without a row, plus the
			// server's additional amount.
			return (info != null ? info.haveEquipment : 0) + user.userBaseInfo.additionalEquipmentUpperLimit;
		}

		/// <summary>
		/// 味方の城（isCastle）か砦に、ユーザーレベルの耐久力と攻撃力を入れる。表に無いレベルなら buildInfo はそのまま。
		/// </summary>
		public BuildInfo setUserLevelBuildInfo(int level, BuildInfo buildInfo, bool isCastle)
		{
			MasterUserLevelInfo info = userLevelInfo(level);
			if (info != null) {
				// Writes into the passed instance and returns that same instance, so the caller's
				// object changes even if it ignores the return value.
				setBuildStatus(buildInfo, isCastle ? info.castleHP : info.fortHP, isCastle ? info.castleATK : info.fortATK);
			}
			return buildInfo;
		}

		/// <summary>
		/// 敵の城（isCastle）か砦に、敵セット（エピソードの battle_setting）の耐久力と攻撃力を入れる。無ければ buildInfo はそのまま。
		/// </summary>
		public BuildInfo setEnemyHqInfo(string enemySetId, BuildInfo buildInfo, bool isCastle)
		{
			// A null or unknown enemySetId misses in find and leaves buildInfo untouched.
			MasterEnemyHqInfo info = find(m_dicEnemyHqInfo, enemySetId);
			if (info != null) {
				setBuildStatus(buildInfo, isCastle ? info.castleHP : info.fortHP, isCastle ? info.castleATK : info.fortATK);
			}
			return buildInfo;
		}

		private static void setBuildStatus(BuildInfo buildInfo, int hp, int attack)
		{
			// Setting nowForce to the same value as maxForce makes the building start at full
			// durability. Any damage already on the passed instance is overwritten.
			buildInfo.maxForce = hp;
			buildInfo.nowForce = hp;
			buildInfo.attack = attack;
		}
		#endregion

		#region Blacksmith
		/// <summary>
		/// 錬石が使えるようになる鍛冶屋レベル：usable_material が MasterBlacksmithInfo.usable_material_num[錬石]
		/// に届く一番低いレベル（霊鉄 1、霊糸 2、霊珠 4）。表に無い錬石は最初から使えるので 0、
		/// どのレベルでも届かなければ int.MaxValue。
		/// </summary>
		public int getUsableMaterialLevel(ITEMCATEGORY materialCategory)
		{
			int needNum;
			// A material category not in usable_material_num needs no unlock, so the result is 0.
			if (!MasterBlacksmithInfo.usable_material_num.TryGetValue(materialCategory, out needNum)) {
				return 0;
			}
			// Example: needNum 2 with rows (level 1, usable 1), (level 2, usable 2), (level 3,
			// usable 3) picks level 2. The table's order does not matter because of OrderBy.
			MasterBlacksmithInfo info = m_masterBlacksmithInfo
				.Where(x => x.usable_material >= needNum)
				.OrderBy(x => x.blacksmith_level)
				.FirstOrDefault();
			// With int.MaxValue, any real blacksmith level compares below the result.
			return info != null ? info.blacksmith_level : int.MaxValue;
		}

		/// <summary>
		/// 装備を分解したときに得る素材の数（m_decompose_result の「装備分類_レアリティ」の行）。
		/// 行が無いか、素材が霊鉄・霊糸・霊珠・護符のどれでもなければ null。
		/// </summary>
		public int? getDecomposeResultNum(EQUIPMENTCATEGORY equipmentCategory, int rarity, ITEMCATEGORY materialCategory)
		{
			// Example: rarity 3 builds the key "<category name>_3", where the name is the enum's
			// ToString text. A key with no row returns null before the material is checked.
			MasterDecomposeResultInfo info = find(m_dicDecomposeResultInfo, equipmentCategory + "_" + rarity);
			if (info == null) {
				return null;
			}
			// Null here means "not one of these four materials", which is distinct from a row that
			// holds 0.
			switch (materialCategory) {
				case ITEMCATEGORY.SPIRIT_IRON:
					return info.ironNum;
				case ITEMCATEGORY.SPIRIT_YARN:
					return info.yarnNum;
				case ITEMCATEGORY.SPIRIT_GEM:
					return info.gemNum;
				case ITEMCATEGORY.AMULET:
					return info.amuletNum;
			}
			return null;
		}

		/// <summary>
		/// 錬石を materialNum 個使うときに要る護符の数：その護符の行のうち min 以上 max 以下に入る行の amulet_num。
		/// 入る行が無ければ 0。
		/// </summary>
		public int getComposeRequireAmuletNum(string amuletId, int materialNum)
		{
			// Example: rows (min 1, max 10, amulet 1) and (min 11, max 20, amulet 2); materialNum
			// 15 gives 2, and 0 gives 0 because no row covers it. Overlapping ranges resolve to
			// the first match in dictionary order.
			MasterComposeRequireAmuletNumInfo info = m_dicComposeRequireAmuletNum.Values
				.FirstOrDefault(x => x.amulet_id == amuletId && x.min <= materialNum && materialNum <= x.max);
			return info != null ? info.amulet_num : 0;
		}
		#endregion

		#region Hero status
		/*
		 * 武将ステータス
		 * The tables give a hero its level 1 values (m_hero force / offense / defense) and nothing
		 * about growth, so the plainest rule is used: the value grows in proportion to the level
		 * (base x level), with the level capped at the last level of the hero's exp table
		 * (m_hero_exp_table). The job rates of m_job are then applied as EnemyInfo applies them to
		 * enemies (force x hpRate, defence x defRate, attack x atkRate against actors or
		 * x structAtkRate against buildings, truncated), and the equipped items' own values are
		 * added on top, so the "+" that UIHeroInfoView shows is what the items carry. Attack asked
		 * for neither target is the display value and has no job rate. The files give no rule that
		 * differs for PvP, so isPVP does not change the value.
		 */

		/// <summary>武力</summary>
		public int GetCharacterStatus_Force(string characterId, int level, EquipItemInfo[] equips, bool isPVP)
		{
			// The id overload only resolves the master row; an unknown id arrives as null and
			// yields 0.
			return GetCharacterStatus_Force(getCharacterInfo(characterId), level, equips, isPVP);
		}

		public int GetCharacterStatus_Force(MasterCharacterInfo info, int level, EquipItemInfo[] equips, bool isPVP)
		{
			if (info == null) {
				return 0;
			}
			// The job row is found by the hero's JOBTYPE. Without a row the rate stays 1, so only
			// the level growth and equipment apply.
			MasterJobInfo job = find(m_dicJobInfo, info.type);
			float rate = job != null ? job.hpRate : 1f;
			// Example: baseForce 100, level 10, cap 50, hpRate 1.2 gives 1000 × 1.2 = 1200, plus
			// equipment force 30, for 1230. A cast such as (int)95.95 truncates to 95.
			return (int)(growByLevel(info, info.baseForce, level) * rate) + equipTotal(equips, x => x.force);
		}

		/// <summary>攻撃力（isTargetActor: 兵への攻撃、isTargetBuild: 城・砦への攻撃、どちらでもなければ表示用）</summary>
		public int GetCharacterStatus_Attack(string characterId, int level, EquipItemInfo[] equips, bool isTargetActor, bool isTargetBuild, bool isPVP)
		{
			return GetCharacterStatus_Attack(getCharacterInfo(characterId), level, equips, isTargetActor, isTargetBuild, isPVP);
		}

		public int GetCharacterStatus_Attack(MasterCharacterInfo info, int level, EquipItemInfo[] equips, bool isTargetActor, bool isTargetBuild, bool isPVP)
		{
			if (info == null) {
				return 0;
			}
			MasterJobInfo job = find(m_dicJobInfo, info.type);
			float rate = 1f;
			// The building flag is checked first, so a call with both flags true uses
			// structAtkRate.
			if (job != null && isTargetBuild) {
				rate = job.structAtkRate;
			}
			else if (job != null && isTargetActor) {
				rate = job.atkRate;
			}
			// Example: baseATK 20 at level 5 against actors with atkRate 1.5 gives (int)150 = 150,
			// plus the equipment offence.
			return (int)(growByLevel(info, info.baseATK, level) * rate) + equipTotal(equips, x => x.offence);
		}

		/// <summary>防御力</summary>
		public int GetCharacterStatus_Defence(string characterId, int level, EquipItemInfo[] equips, bool isPVP)
		{
			return GetCharacterStatus_Defence(getCharacterInfo(characterId), level, equips, isPVP);
		}

		public int GetCharacterStatus_Defence(MasterCharacterInfo info, int level, EquipItemInfo[] equips, bool isPVP)
		{
			if (info == null) {
				return 0;
			}
			MasterJobInfo job = find(m_dicJobInfo, info.type);
			// Example: baseDEF 30 at level 4 with defRate 0.9 gives (int)108 = 108, plus the
			// equipment defence.
			float rate = job != null ? job.defRate : 1f;
			return (int)(growByLevel(info, info.baseDEF, level) * rate) + equipTotal(equips, x => x.defence);
		}

		/// <summary>
		/// 表示用のステータス一式（武力・攻撃力・防御力は上の値、攻撃力は表示用）。武将が無ければ 0 のステータス。
		/// </summary>
		public CharactorStatus getCharactorStatusFromLevel(string characterId, int level, EquipItemInfo[] equips = null)
		{
			// An unknown id returns this status with its default field values.
			CharactorStatus status = new CharactorStatus();
			MasterCharacterInfo info = getCharacterInfo(characterId);
			if (info == null) {
				return status;
			}
			// equips defaults to null, which equipTotal counts as 0, so a call without equipment
			// gives the bare levelled values.
			status.m_force = GetCharacterStatus_Force(info, level, equips, false);
			status.m_attackPower = GetCharacterStatus_Attack(info, level, equips, false, false, false);
			status.m_defencePower = GetCharacterStatus_Defence(info, level, equips, false);
			status.m_activeSkillID = info.skillID;
			return status;
		}

		/// <summary>
		/// base x level; the level is at least 1 and at most the last level of the hero's exp table
		/// (not capped when the table has no rows).
		/// </summary>
		private int growByLevel(MasterCharacterInfo info, int baseValue, int level)
		{
			// Scans the whole hero exp table on each call. For an exp_table_id with no rows,
			// DefaultIfEmpty yields int.MaxValue, so the level is not capped.
			int lastLevel = m_listHeroExpTable
				.Where(x => x.exp_table_id == info.exp_table_id)
				.Select(x => x.current_level)
				.DefaultIfEmpty(int.MaxValue)
				.Max();
			// Example: rows up to current_level 60 give 60 for level 80; level 0 or below gives 1.
			int nLevel = Math.Max(1, Math.Min(level, lastLevel));
			return baseValue * nLevel;
		}

		private static int equipTotal(EquipItemInfo[] equips, Func<EquipItemInfo, int> value)
		{
			if (equips == null) {
				return 0;
			}
			// Null slots in the array are skipped; an empty array sums to 0.
			return equips.Where(x => x != null).Sum(value);
		}
		#endregion
	}
}
