/*
 * Checks that MasterGameInfo's lookups and stat formulas give back what loadMaster parsed. Most
 * tests use tiny tables built inline as tab-separated rows; two use the repository's shipped
 * masterfiles and the preload resources instead. xUnit makes a new instance for every test, so the
 * constructor's Engine.Reset and new MasterGameInfo give each test empty tables, and the field
 * master keeps that very object for reading back. Load and Row build the table text. LoadHeroes
 * supplies the hero, job and experience tables the stat tests share, and Equip builds equipment in
 * which only the category and the bonuses vary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lambda;
using Xunit;

/// <summary>
/// Master tables go in as TSV text through MasterDataConverter.loadMaster (as the UpdateMaster zip
/// feeds them) and come back out through GameManager.getInstance.master.
/// </summary>
public class MasterDataTests
{
	/// <summary>
	/// A fixed instant inside the second arena season of the inline table, so season lookups never
	/// depend on the real clock; the shipped-files test uses it too.
	/// </summary>
	private static readonly DateTime Now = new DateTime(2026, 12, 13, 12, 0, 0);

	private readonly MasterGameInfo master;

	public MasterDataTests()
	{
		Engine.Reset();
		GameManager.getInstance.master = new MasterGameInfo();
		master = GameManager.getInstance.master;
	}

	/// <summary>
	/// Joins the rows with newlines and adds a final newline, so the last row ends like every
	/// other. The first row passed is the header that names the columns.
	/// </summary>
	private static void Load(string fileName, params string[] lines)
	{
		MasterDataConverter.loadMaster(fileName, string.Join("\n", lines) + "\n");
	}

	/// <summary>
	/// Cells are joined with tabs after conversion to text, so numbers and strings can be mixed. An
	/// empty string gives an empty cell, as for hero 2's a_skill_id.
	/// </summary>
	private static string Row(params object[] cells)
	{
		return string.Join("\t", cells);
	}

	/// <summary>
	/// Hero 1 uses job 100, whose rates are all 100. Hero 2 uses job 200, which reads back as
	/// ARCHER. Rates are percentages, so 150 becomes 1.5. Both heroes share experience table 1,
	/// whose four levels end in a zero next-experience row; the level-cap test depends on that row.
	/// </summary>
	private void LoadHeroes()
	{
		Load("m_hero.txt",
			Row("hero_id", "rarity", "name1", "job_type", "force", "offense", "defense", "a_skill_id", "exp_table_id"),
			Row("1", 3, "Hero One", 100, 300, 50, 30, "7", 1),
			Row("2", 4, "Hero Two", 200, 200, 80, 20, "", 1));
		Load("m_job.txt",
			Row("job_type", "name", "hp_rate", "defense_rate", "offense_rate", "struct_offense_rate"),
			Row(100, "Foot", 100, 100, 100, 100),
			Row(200, "Bow", 150, 50, 120, 80));
		Load("m_hero_exp_table.txt",
			Row("exp_table_id", "current_level", "req_next_exp"),
			Row(1, 1, 100),
			Row(1, 2, 200),
			Row(1, 3, 300),
			Row(1, 4, 0));
	}

	/// <summary>
	/// Every piece uses item id 41001, which no equipment table in these tests defines. Only the
	/// guid, category and the force, offence and defence bonuses change between calls.
	/// </summary>
	private static EquipItemInfo Equip(long guid, EQUIPMENTCATEGORY category, int force, int offence, int defence)
	{
		return new EquipItemInfo(guid, "41001", category, force, offence, defence, 0, 0, false);
	}

	[Fact]
	public void LoadedTablesAreReadBackThroughTheLookups()
	{
		LoadHeroes();
		Load("m_item.txt",
			Row("item_category", "item_id", "name", "value_type", "value1"),
			Row(2030, "20301", "Heal", 2, 50));

		// The lookups take the id as a string. baseATK 80 is the offense column as loaded, before
		// any level or job rate.
		MasterCharacterInfo hero = master.getCharacterInfo("2");
		Assert.Equal("Hero Two", hero.name1);
		Assert.Equal(JOBTYPE.ARCHER, hero.type);
		Assert.Equal(80, hero.baseATK);
		Assert.Equal(1.5f, master.dicJobInfo[JOBTYPE.ARCHER].hpRate);
		Assert.Equal(ITEMCATEGORY.STAMINA_HEAL, master.GetItemInfo("20301").ItemCategory);
		Assert.Equal(ITEMVALUETYPE.STAMINA_HEAL_RATIO, master.GetItemInfo("20301").ValueType);

		// Missing ids, a null hero id and tables never loaded in this test all give null rather
		// than throwing.
		Assert.Null(master.getCharacterInfo("99"));
		Assert.Null(master.getCharacterInfo(null));
		Assert.Null(master.GetItemInfo("99999"));
		Assert.Null(master.GetEquipmentInfo("41001"));
		Assert.Null(master.getAssetBundleManifestInfo("bg"));
	}

	[Fact]
	public void HeroStatGrowsWithLevelAndTakesTheJobRates()
	{
		LoadHeroes();

		// base x level, then the job rate: archer force 200 x 3 x 1.5, attack 80 x 3 x 1.2 against
		// actors and x 0.8 against buildings, defence 20 x 3 x 0.5.
		Assert.Equal(900, master.GetCharacterStatus_Force("2", 3, null, isPVP: false));
		Assert.Equal(288, master.GetCharacterStatus_Attack("2", 3, null, isTargetActor: true, isTargetBuild: false, isPVP: false));
		Assert.Equal(192, master.GetCharacterStatus_Attack("2", 3, null, isTargetActor: true, isTargetBuild: true, isPVP: false));
		// With neither target flag set, no attack rate applies: 80 x 3 = 240.
		Assert.Equal(240, master.GetCharacterStatus_Attack("2", 3, null, isTargetActor: false, isTargetBuild: false, isPVP: false));
		Assert.Equal(30, master.GetCharacterStatus_Defence("2", 3, null, isPVP: false));
		// An unknown hero gives 0 instead of throwing.
		Assert.Equal(0, master.GetCharacterStatus_Force("99", 3, null, isPVP: false));
	}

	[Fact]
	public void HeroLevelIsCappedByItsExpTable()
	{
		LoadHeroes();

		// Hero 1's job rates are all 1.0, so force is 300 x level. Level 4 gives 1200. Level 30 is
		// held to 4, the last row of its experience table. Level 0 comes out as level 1, giving
		// 300.
		Assert.Equal(1200, master.GetCharacterStatus_Force("1", 4, null, isPVP: false));
		Assert.Equal(1200, master.GetCharacterStatus_Force("1", 30, null, isPVP: false));
		Assert.Equal(300, master.GetCharacterStatus_Force("1", 0, null, isPVP: false));
	}

	[Fact]
	public void HeroStatAddsTheEquippedItemsAfterTheJobRate()
	{
		LoadHeroes();
		// The null middle slot must be skipped. Only the accessory adds force, while both the
		// weapon and the accessory add attack.
		EquipItemInfo[] equips =
		{
			Equip(1, EQUIPMENTCATEGORY.WEAPON, 0, 15, 0),
			null,
			Equip(3, EQUIPMENTCATEGORY.ACCESSORY, 10, 5, 4),
		};

		// Equipment is added after the job rate: 900 + 10 = 910, 288 + 15 + 5 = 308 (here with
		// isPVP true), and 30 + 4 = 34.
		Assert.Equal(910, master.GetCharacterStatus_Force("2", 3, equips, isPVP: false));
		Assert.Equal(308, master.GetCharacterStatus_Attack("2", 3, equips, isTargetActor: true, isTargetBuild: false, isPVP: true));
		Assert.Equal(34, master.GetCharacterStatus_Defence("2", 3, equips, isPVP: false));

		// For hero 1 at level 2 this gives the same level-scaled values (300 x 2, 50 x 2, 30 x 2)
		// plus skill id 7. The equipped call differs only by the bonuses: 15 + 5 attack and 10
		// force.
		CharactorStatus bare = master.getCharactorStatusFromLevel("1", 2);
		CharactorStatus equipped = master.getCharactorStatusFromLevel("1", 2, equips);
		Assert.Equal(600, bare.m_force);
		Assert.Equal(100, bare.m_attackPower);
		Assert.Equal(60, bare.m_defencePower);
		Assert.Equal("7", bare.m_activeSkillID);
		Assert.Equal(20, equipped.m_attackPower - bare.m_attackPower);
		Assert.Equal(10, equipped.m_force - bare.m_force);
	}

	[Fact]
	public void UserNextExpIsZeroAtTheLastLevel()
	{
		// Level 3's zero req_next_exp and zero next column mark it as the last level.
		Load("m_user_level.txt",
			Row("level", "req_next_exp", "stamina", "have_hero", "have_equip", "hq_hp", "hq_offense", "sub_hp", "sub_offense", "next"),
			Row(1, 100, 20, 50, 100, 3000, 100, 1500, 50, 1),
			Row(2, 200, 22, 55, 110, 3200, 110, 1600, 55, 1),
			Row(3, 0, 24, 60, 120, 3400, 120, 1700, 60, 0));

		// A level past the table gives 0 experience and null info rather than throwing.
		Assert.Equal(100, master.GetUserNextExp(1));
		Assert.Equal(200, master.GetUserNextExp(2));
		Assert.Equal(0, master.GetUserNextExp(3));
		Assert.Equal(0, master.GetUserNextExp(4));
		Assert.True(master.GetUserNextLevel(2));
		Assert.False(master.GetUserNextLevel(3));
		Assert.Equal(55, master.GetUserHaveHero(2));
		Assert.Equal(22, master.userLevelInfo(2).stamina);
		Assert.Null(master.userLevelInfo(4));

		// true fills the building from the hq columns: max and current force both 3200, attack
		// 110. false uses the sub columns, 1600 and 55.
		BuildInfo castle = master.setUserLevelBuildInfo(2, new BuildInfo(), true);
		Assert.Equal(3200, castle.maxForce);
		Assert.Equal(3200, castle.nowForce);
		Assert.Equal(110, castle.attack);
		BuildInfo fort = master.setUserLevelBuildInfo(2, new BuildInfo(), false);
		Assert.Equal(1600, fort.maxForce);
		Assert.Equal(55, fort.attack);
	}

	[Fact]
	public void EnemyHqFillsTheBuildingsOfItsSet()
	{
		Load("m_enemy_hq.txt",
			Row("enemy_set_id", "hq_hp", "hq_offense", "sub_hp", "sub_offense"),
			Row("1000101", 2000, 80, 1000, 40));

		BuildInfo fort = master.setEnemyHqInfo("1000101", new BuildInfo(), false);
		Assert.Equal(1000, fort.maxForce);
		Assert.Equal(40, fort.attack);
		// An enemy set with no row still returns a BuildInfo, and the test expects its maxForce to
		// be 100.
		BuildInfo unknown = master.setEnemyHqInfo("9999999", new BuildInfo(), true);
		Assert.Equal(100, unknown.maxForce);
	}

	[Fact]
	public void DecomposeYieldIsReadByCategoryAndRarity()
	{
		Load("m_decompose_result.txt",
			Row("equipment_category", "rarity", "iron_id", "iron_num", "yarn_id", "yarn_num", "gem_id", "gem_num", "amulet_id", "amulet_num"),
			Row(1, 1, "60001", 5, "61001", 2, "62001", 0, "63001", 0),
			Row(1, 2, "60001", 10, "61001", 4, "62001", 1, "63001", 1),
			Row(2, 2, "60001", 7, "61001", 3, "62001", 2, "63001", 0));

		// Rows are keyed by category number and rarity, and the test reads category 1 as WEAPON
		// and 2 as PROTECTOR. Each material category picks its own num column, so a rarity 2
		// weapon gives 10, 4, 1 and 1.
		Assert.Equal(10, master.getDecomposeResultNum(EQUIPMENTCATEGORY.WEAPON, 2, ITEMCATEGORY.SPIRIT_IRON));
		Assert.Equal(4, master.getDecomposeResultNum(EQUIPMENTCATEGORY.WEAPON, 2, ITEMCATEGORY.SPIRIT_YARN));
		Assert.Equal(1, master.getDecomposeResultNum(EQUIPMENTCATEGORY.WEAPON, 2, ITEMCATEGORY.SPIRIT_GEM));
		Assert.Equal(1, master.getDecomposeResultNum(EQUIPMENTCATEGORY.WEAPON, 2, ITEMCATEGORY.AMULET));
		Assert.Equal(2, master.getDecomposeResultNum(EQUIPMENTCATEGORY.PROTECTOR, 2, ITEMCATEGORY.SPIRIT_GEM));
		// A category with no row, and a category that is none of the four materials, both give
		// null rather than 0.
		Assert.Null(master.getDecomposeResultNum(EQUIPMENTCATEGORY.ACCESSORY, 2, ITEMCATEGORY.SPIRIT_IRON));
		Assert.Null(master.getDecomposeResultNum(EQUIPMENTCATEGORY.WEAPON, 2, ITEMCATEGORY.MONEY));
	}

	[Fact]
	public void BlacksmithMaterialsUnlockByLevelAndAmuletsFollowTheAmountRange()
	{
		Load("m_blacksmith.txt",
			Row("blacksmith_level", "usable_material"),
			Row(1, 1), Row(2, 1), Row(3, 2), Row(4, 2), Row(5, 4));
		Load("m_compose_require_amulet_num.txt",
			Row("amulet_id", "ID", "min", "max", "amulet_num"),
			Row("63001", 1, 1, 10, 1),
			Row("63001", 2, 11, 30, 2));

		// The expected levels are the first rows where usable_material becomes 1, 2 and 4: rows 1
		// and 2 hold 1, rows 3 and 4 hold 2, and row 5 holds 4, giving 1, 3 and 5.
		Assert.Equal(1, master.getUsableMaterialLevel(ITEMCATEGORY.SPIRIT_IRON));
		Assert.Equal(3, master.getUsableMaterialLevel(ITEMCATEGORY.SPIRIT_YARN));
		Assert.Equal(5, master.getUsableMaterialLevel(ITEMCATEGORY.SPIRIT_GEM));

		// min and max are both inclusive, so 10 ends the first band and 11 starts the second. An
		// amount past every band, or an amulet with no rows, needs 0.
		Assert.Equal(1, master.getComposeRequireAmuletNum("63001", 10));
		Assert.Equal(2, master.getComposeRequireAmuletNum("63001", 11));
		Assert.Equal(0, master.getComposeRequireAmuletNum("63001", 31));
		Assert.Equal(0, master.getComposeRequireAmuletNum("63002", 5));
	}

	[Fact]
	public void ArenaSeasonIncludesBothOfItsBoundaryTimes()
	{
		Load("m_arena_season.txt",
			Row("arena_category", "season", "name", "start_time", "end_time"),
			Row(100, 1, "first", "2026-09-01 00:00:00", "2026-11-30 23:59:59"),
			Row(100, 2, "second", "2026-12-01 00:00:00", "2027-02-28 23:59:59"));

		// The last second of season 1 and the first second of season 2 each resolve to their own
		// season. A time after the last season, or a category with no seasons, gives null.
		Assert.Equal(1, master.GetCurrentMasterArenaSeasonByCategory(100, new DateTime(2026, 11, 30, 23, 59, 59)).season);
		Assert.Equal(2, master.GetCurrentMasterArenaSeasonByCategory(100, new DateTime(2026, 12, 1, 0, 0, 0)).season);
		Assert.Equal(2, master.GetCurrentMasterArenaSeasonByCategory(100, Now).season);
		Assert.Null(master.GetCurrentMasterArenaSeasonByCategory(100, new DateTime(2027, 3, 1, 0, 0, 0)));
		Assert.Null(master.GetCurrentMasterArenaSeasonByCategory(200, Now));
	}

	[Fact]
	public void ArenaRankIsFoundByRateAndByRank()
	{
		Load("m_arena_rank.txt",
			Row("arena_id", "arena_category", "rank", "name", "min_rate", "max_rate"),
			Row("100_1", 100, 1, "first", 0, 999),
			Row("100_2", 100, 2, "second", 1000, 1999));

		// min_rate and max_rate are inclusive: 999 is rank 1 and 1000 is rank 2. 2000 lies past
		// every band and gives null, as does an unknown rank number.
		Assert.Equal(1, master.GetArenaRankInfo(999).arena_rank);
		Assert.Equal(2, master.GetArenaRankInfo(1000).arena_rank);
		Assert.Null(master.GetArenaRankInfo(2000));
		Assert.Equal("second", master.GetArenaRankInfoByRank(2).name);
		Assert.Null(master.GetArenaRankInfoByRank(3));
	}

	[Fact]
	public void StoryLookupsFollowEpisodeChapterAndReward()
	{
		Load("m_chapter.txt",
			Row("chapter_id", "category_no", "chapter_no"),
			Row("CH_0100", 1, 0));
		Load("m_episode.txt",
			Row("episode_id", "chapter_id", "battle_setting", "reward_set_id", "mission_id1"),
			Row("EP_01000101", "CH_0100", "1000101", "RW_1", 1001));
		Load("m_reward.txt",
			Row("reward_id", "index", "disp_item_category", "disp_item_id", "disp_item_num"),
			Row("RW_1", 2, 6000, "60001", 5),
			Row("RW_1", 1, 2000, "20001", 500));
		Load("m_mission.txt",
			Row("mission_id", "mission_type", "mission_value1", "mission_desc"),
			Row(1001, 2, "180", "win in time"));

		// battle_setting stays the string from the row; the shipped-files test uses it as the key
		// into the enemy placement and enemy hq tables.
		Assert.Equal("1000101", master.AdvEpisodeInfo("EP_01000101").battle_setting);
		Assert.Null(master.AdvEpisodeInfo("EP_09999999"));
		// The lookup goes from episode to chapter_id to category_no. Category 1 is expected as
		// MainStory, and an unknown episode as None.
		Assert.Equal(MasterAdvChapterInfo.StoryCategoryNo.MainStory, master.GetStoryCategoryNo("EP_01000101"));
		Assert.Equal(MasterAdvChapterInfo.StoryCategoryNo.None, master.GetStoryCategoryNo("EP_09999999"));
		// The reward rows were loaded with index 2 first, yet they come back ordered by index, so
		// 20001 comes before 60001. An unknown or empty reward set gives an empty list, not null.
		Assert.Equal(new[] { "20001", "60001" }, master.GetRewardInfoList("RW_1").Select(x => x.disp_item_id));
		Assert.Empty(master.GetRewardInfoList("RW_9"));
		Assert.Empty(master.GetRewardInfoList(string.Empty));
		Assert.Equal("win in time", master.GetMissionInfo(1001).missionDesc);
		Assert.Null(master.GetMissionInfo(1002));
	}

	[Fact]
	public void FacilityRowIsPickedByIdAndLevel()
	{
		Load("m_facility.txt",
			Row("facility_id", "facility_lv", "resource_type", "yield_min", "soft_limit"),
			Row("1", 1, "20001", 10, 5000),
			Row("1", 2, "20001", 20, 10000));

		// Rows are matched on id and level together, so a known id at an absent level and an
		// absent id both give null.
		Assert.Equal(10000, master.facilityInfo("1", 2).soft_limit);
		Assert.Null(master.facilityInfo("1", 3));
		Assert.Null(master.facilityInfo("2", 1));
	}

	[Fact]
	public void SoundViewsSplitTheSoundTableByType()
	{
		Load("m_sound.txt",
			Row("id", "type", "assetBundleName", "assetName", "isLoop"),
			Row("BGM_MyPage", "BGM", "sound/bgm", "BGM_MyPage", 1),
			Row("SE_OK", "SE", "sound/se", "SE_OK", 0));

		// The type column routes each row into dicBGMSoundInfo or dicSESoundInfo, and isLoop 1
		// reads as true.
		Assert.Equal(new[] { "BGM_MyPage" }, master.dicBGMSoundInfo.Keys);
		Assert.Equal(new[] { "SE_OK" }, master.dicSESoundInfo.Keys);
		Assert.True(master.dicBGMSoundInfo["BGM_MyPage"].isloop);
	}

	[Fact]
	public void ClearEmptiesTheTablesAndTheVersion()
	{
		LoadHeroes();
		// Version and the manifest dictionary are set first so the assertions can show clear
		// resetting them: Version to an empty string and the manifest to null, with the tables
		// left empty.
		master.Version = "abc";
		master.dicAssetBundleManifestInfo = new Dictionary<string, AssetBundleManifestInfo>();

		master.clear();

		Assert.Empty(master.dicCharacterInfo);
		Assert.Empty(master.listHeroExpTable);
		Assert.Equal(string.Empty, master.Version);
		Assert.Null(master.dicAssetBundleManifestInfo);
	}

	[Fact]
	public void ShippedMasterFilesLoadAndReferToEachOther()
	{
		// Every .txt in masterfiles is loaded under its own file name, in whatever order the
		// directory listing gives, so the test relies on load order not mattering.
		string dir = FindRepositoryDir("masterfiles");
		foreach (string path in Directory.GetFiles(dir, "*.txt"))
		{
			MasterDataConverter.loadMaster(Path.GetFileName(path), File.ReadAllText(path));
		}

		Assert.NotEmpty(master.dicCharacterInfo);
		// Each shipped hero must point to a loaded job and an existing experience table, and,
		// unless its skill id is empty, to a defined skill. The hero id is the failure message.
		foreach (MasterCharacterInfo hero in master.dicCharacterInfo.Values)
		{
			Assert.True(master.dicJobInfo.ContainsKey(hero.type), hero.characterID);
			Assert.Contains(master.listHeroExpTable, x => x.exp_table_id == hero.exp_table_id);
			Assert.True(hero.skillID == string.Empty || master.dicSkillInfo.ContainsKey(hero.skillID), hero.characterID);
		}
		// Each prologue episode must resolve its chapter, section, first scenario, enemy
		// placements, enemy hq, every placed enemy, first mission and rewards. Only the second
		// episode must also have a second scenario.
		foreach (string episodeId in new[] { "EP_01000101", "EP_01000102" })
		{
			MasterAdvEpisodeInfo episode = master.AdvEpisodeInfo(episodeId);
			Assert.NotNull(episode);
			Assert.True(master.dicAdvChapterInfo.ContainsKey(episode.chapter_id));
			Assert.True(master.dicAdvSectionInfo.ContainsKey(episode.section_id));
			Assert.NotEmpty(episode.scenario_1);
			Assert.NotEmpty(master.dicEnemyPlaceInfo[episode.battle_setting]);
			Assert.True(master.dicEnemyHqInfo.ContainsKey(episode.battle_setting));
			Assert.All(master.dicEnemyPlaceInfo[episode.battle_setting], x => Assert.NotNull(master.getEnemyInfo(x.enemyID)));
			Assert.NotNull(master.GetMissionInfo(episode.mission_id1));
			Assert.NotEmpty(master.GetRewardInfoList(episode.reward_set_id));
		}
		Assert.NotEmpty(master.AdvEpisodeInfo("EP_01000102").scenario_2);
		Assert.All(master.dicEnemyInfo.Values, x => Assert.True(master.dicJobInfo.ContainsKey(x.jobType), x.id));
		// User levels must run from 1 to 10 with no gap, and level 10, the last, needs 0
		// experience.
		Assert.Equal(Enumerable.Range(1, 10), master.dicUserLevelInfo.Keys.OrderBy(x => x));
		Assert.Equal(0, master.GetUserNextExp(10));
		foreach (string itemId in new[] { "10001", "20001", "20101", "60001", "61001", "62001", "63001" })
		{
			Assert.NotNull(master.GetItemInfo(itemId));
		}
		Assert.Contains(master.dicItemInfo.Values, x => x.ItemCategory == ITEMCATEGORY.STAMINA_HEAL);
		Assert.NotNull(master.facilityInfo("1", 3));
		Assert.NotNull(master.facilityInfo("2", 3));
		// Every equipment row needs a decomposition row for its category and rarity, and an
		// equipable-job entry.
		foreach (MasterEquipmentInfo equipment in master.dicEquipmentInfo.Values)
		{
			Assert.NotNull(master.getDecomposeResultNum(equipment.EquipmentCategory, equipment.Rarity, ITEMCATEGORY.SPIRIT_IRON));
			Assert.NotNull(master.GetEquipableJobInfo(equipment.EquipmentId));
		}
		// Uses the fixed instant above, so the shipped seasons must cover it.
		Assert.NotNull(master.GetCurrentMasterArenaSeasonByCategory(100, Now));
		Assert.NotNull(master.GetArenaRankInfoByRank(1));
		Assert.NotEmpty(master.dicNgWordInfo);
		Assert.NotEmpty(master.GetHelpDetailInfo(1));
		Assert.NotEmpty(master.loginBonusRewordInfo.GetLoginBonusReword("LB0001"));
	}

	[Fact]
	public void PreloadMastersAreReadFromResources()
	{
		// initMasterAsync is called with null and loadMaster is never called. The assertions
		// expect the sound and evolve tables from the preload resources, with evolve keys 0 and 5
		// present and key 0 capped at level 10.
		GameManager.getInstance.initMasterAsync(null);

		Assert.True(master.dicBGMSoundInfo.ContainsKey("BGM_MyPage"));
		Assert.True(master.dicSESoundInfo.ContainsKey("SE_OK"));
		Assert.Equal(10, master.characterEvolveDic[0].maxLevel);
		Assert.True(master.characterEvolveDic.ContainsKey(5));
	}

	/// <summary>
	/// Does the same upward search as BattleTests.MasterFiles, for any folder name. When no folder
	/// is found it throws DirectoryNotFoundException with that name.
	/// </summary>
	private static string FindRepositoryDir(string name)
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
		{
			string candidate = Path.Combine(dir.FullName, name);
			if (Directory.Exists(candidate))
			{
				return candidate;
			}
		}
		throw new DirectoryNotFoundException(name);
	}
}
