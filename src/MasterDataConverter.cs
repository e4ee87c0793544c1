/*
 * Turns tab-separated master tables into typed info objects and stores them on
 * GameManager.getInstance.master, with one loader per table. Most tables have a Load…Master
 * wrapper that reads the first TextAsset at a Resources path, and a Load…MasterMain method that
 * parses the text. The Main method can also be reached by file name through loadMaster, which
 * dispatches through masterUpdateProcList. Each Main method follows the same path: loadTSV drops
 * fully blank rows, createKeys maps the first row's column names to indices, and the getValue_*
 * helpers read each later row by column name. When the row or column is absent, a helper returns
 * its default. Each loader's result replaces the field the master held for that table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lambda
{
    /// <summary>
    /// マスターデータコンバータ
    /// </summary>
    public class MasterDataConverter
    {
        /// <summary>
        /// Shared signature of the Main loaders: each takes the whole table text, stores its result
        /// on the master as a side effect and returns nothing.
        /// </summary>
        private delegate void masterUpdateProc(string text);

        /// <summary>
        /// Maps the file name a table arrives under to the Main method that parses it. loadMaster
        /// looks names up here exactly as written, because the default string comparer is
        /// case-sensitive. A caller must therefore pass the name with its .txt suffix and matching
        /// case. Several map entries point to Main methods whose resource wrappers use different
        /// base names, so the file name and the resource path of the same table need not match.
        /// </summary>
        private static Dictionary<string, masterUpdateProc> masterUpdateProcList = new Dictionary<string, masterUpdateProc>()
        {
            {"m_ngword.txt", LoadNgWordMasterMain},
            {"m_sound.txt", LoadSoundMasterMain},
            {"m_blacksmith.txt", LoadBlacksmithMasterMain},
            {"m_blacksmith_exp_table.txt", LoadBlackSmithExpTableMasterMain},
            {"m_compose_require_amulet_num.txt", LoadComposeRequireAmuletNumMasterMain},
            {"m_decompose_result.txt", LoadDecomposeResultMasterMain},
            {"m_attribute.txt", LoadAttributeMasterMain},
            {"m_equipment_special_effect.txt", LoadEquipmentSpecialEffectMasterMain},
            {"m_job_attribute.txt", LoadJobAttributeMasterMain},
            {"m_hero.txt", LoadCharacterMasterMain},
            {"m_job.txt", LoadJobMasterMain},
            {"m_hero_exp_table.txt", LoadMasterHeroExpTableMain},
            {"m_special_skill.txt", LoadActiveSkillMasterMain},
            {"m_special_effect_select.txt", LoadSkillDetailMasterMain},
            {"m_enemy.txt", LoadEnemyMasterMain},
            {"m_enemy_set.txt", LoadEnemyPlaceMasterMain},
            {"m_enemy_hq.txt", LoadEnemyHqMasterMain},
            {"m_item.txt", LoadItemMasterMain},
            {"m_set_item.txt", LoadSetItemMasterMain},
            {"m_equipment.txt", LoadEquipmentMasterMain},
            {"m_equipment_attribute.txt", LoadEquipmentAttributeMasterMain},
            {"m_equipment_attribute_value.txt", LoadEquipmentAttributeValueMasterMain},
            {"m_equipable_job.txt", LoadEquipableJobMasterMain},
            {"m_news.txt", LoadNewsMasterMain},
            {"m_news_content.txt", LoadNewsContentMasterMain},
            {"m_user_level.txt", LoadMasterUserLevelTebleMain},
            {"m_arena.txt", LoadArenaMasterMain},
            {"m_arena_rank.txt", LoadArenaRankMasterMain},
            {"m_arena_season.txt", LoadArenaSeasonMasterMain},
			{"m_arena_open.txt", LoadArenaOpenMasterMain},
            {"m_chapter.txt", LoadAdvChapterMasterMain},
            {"m_section.txt", LoadAdvSectionMasterMain},
            {"m_episode.txt", LoadAdvEpisodeMasterMain},
            {"m_mission.txt", LoadMissionMasterMain},
            {"m_reward.txt", LoadRewardMasterMain},
            {"m_facility.txt", LoadFacilityMasterMain},
            {"m_facility_type.txt", LoadFacilityTypeMasterMain},
            {"m_banner.txt", LoadBannerMasterMain},
            {"m_loginbonus.txt", LoadLoginBonusMasterMain},
            {"m_loginbonus_reward.txt", LoadLoginBonusRewordMasterMain},
			{"m_help_category.txt", LoadHelpCategoryMasterMain},
			{"m_help_detail.txt", LoadHelpDetailMasterMain},
        };

        /// <summary>
        /// TSVを読み込み、空行を除いた行のリストを返す
        /// </summary>
        /// <param name="tsv">Tsv.</param>
        private static List<string[]> loadTSV(string tsv)
        {
            //	最終列のみ、または最後の行のみに空白データがあった場合、
            //	TSVReaderの処理によってはそのデータが無視される場合があったので、
            //	ここで対策をしておく

            TSVReader reader = new TSVReader();
            // The reader returns rows as string arrays in file order. After filtering, the first
            // surviving row becomes the header that every loader passes to createKeys.
            List<string[]> array = reader.readTSV(tsv);

            List<string[]> newArray = new List<string[]>();
            // A row is kept when at least one cell is non-empty. A row whose cells are all null or
            // empty, or that has no cells, is dropped. Blank lines between or after records
            // therefore never reach a loader as all-default entries.
            foreach (string[] item in array)
            {
                //ここからは、テンフィルの場合は一旦行を飛ばします
                for (int i = 0; i < item.Length; i++)
                {
                    if (!string.IsNullOrEmpty(item[i]))
                    {
                        //1つでも要素に入っていれば取り出す事にします
                        newArray.Add(item);
                        // Stop at the first non-empty cell so that each row is added once, not
                        // once per filled cell.
                        break;
                    }
                }
            }

            // If the text has no non-empty row, the list is empty, and the csvDatas[0] read that
            // every loader does first then throws ArgumentOutOfRangeException.
            return newArray;
        }

        /// <summary>
        /// Returns the text of a TextAsset found under a Resources path. The path is relative to a
        /// Resources folder and has no file extension, as in the wrappers' default arguments.
        /// </summary>
        private static string readTSVFromResource(string resource)
        {
            // LoadAll can return several assets for one path. Only element 0 is read, and an empty
            // result makes the index throw before any parsing starts.
            UnityEngine.Object[] objArray = Resources.LoadAll(resource, typeof(TextAsset));
            return ((TextAsset)objArray[0]).text;
        }

        /// <summary>
        /// キャラクターマスター
        /// </summary>
        public static void LoadCharacterMaster(string fname = "Data/hero")
        {
            // Wrapper pattern used throughout the class: fetch the resource text here, then let
            // the Main method parse it. A missing resource therefore fails in readTSVFromResource,
            // and a bad table fails in the Main method.
            LoadCharacterMasterMain(readTSVFromResource(fname));
        }
        public static void LoadCharacterMasterMain(string tsv)
        {
            // Row 0 is always the header, and data rows start at index 1. A table with only a
            // header parses to an empty dictionary.
            List<string[]> csvDatas = loadTSV(tsv);
            Dictionary<string,int> keys = new Dictionary<string, int>();
            // The empty dictionary created on the line above is replaced here. From this point
            // every cell is found by header name, so the column order in the file does not matter,
            // but the header spelling does.
            keys = createKeys(csvDatas[0]);
            Dictionary<string, MasterCharacterInfo> dicInfos = new Dictionary<string, MasterCharacterInfo>();
            // Each data row becomes one MasterCharacterInfo. A column absent from the header, or
            // beyond the end of a short row, gets the getter's default (0, empty string, false or
            // enum value 0) instead of an error.
            for ( int i = 1; i < csvDatas.Count ; i++)
            {
                MasterCharacterInfo info = new MasterCharacterInfo();
                info.sex = getValue_enum<HEROSEXTYPE>(csvDatas, keys, i, "sex");
                info.characterID     = getValue_str( csvDatas, keys, i, "hero_id");
                info.rarity     = getValue_int( csvDatas, keys, i, "rarity");
                info.sex      = getValue_enum<HEROSEXTYPE>(csvDatas, keys, i, "sex");
                info.name1      = getValue_str( csvDatas, keys, i, "name1");
                info.name2      = getValue_str( csvDatas, keys, i, "name2");
                info.name3      = getValue_str( csvDatas, keys, i, "name3");
                info.ruby       = getValue_str( csvDatas, keys, i, "ruby");
                info.persona    = getValue_str( csvDatas, keys, i, "persona");
                info.type       = getValue_enum<JOBTYPE>(csvDatas, keys, i, "job_type");
                info.activateCost   = getValue_int(csvDatas, keys, i, "activate_cost");
                info.baseForce  = getValue_int( csvDatas, keys, i, "force");
                info.baseATK    = getValue_int( csvDatas, keys, i, "offense");
                info.baseDEF    = getValue_int( csvDatas, keys, i, "defense");
                info.skillID    = getValue_str( csvDatas, keys, i, "a_skill_id");
                info.area       = getValue_enum<AREAID>(csvDatas, keys, i, "area_id");
                info.lord       = getValue_int( csvDatas, keys, i, "lord_id");
				info.pickup_flaver = getValue_str(csvDatas, keys, i, "pickup_flaver");
				info.desc		= getValue_str(csvDatas, keys, i, "desc");
	    		info.avatar_id	= getValue_int( csvDatas, keys, i, "avatar_id");
				info.exp_table_id = getValue_int(csvDatas, keys, i, "exp_table_id");
				info.kizuna_exp_table_id = getValue_int(csvDatas, keys, i, "kizuna_exp_table_id");
                info.book_flg = getValue_bool(csvDatas, keys, i, "book_flg");
                info.need_piece = getValue_int( csvDatas, keys, i, "need_piece");
				// Keyed by hero_id. Dictionary.Add throws on a repeated ID, including two rows
				// whose hero_id is empty, because both become the empty string. The exception ends
				// the load of the whole table.
				dicInfos.Add( info.characterID , info );
            }
            // The dictionary is assigned only after every row has parsed, so an exception part way
            // through leaves the master's previous character dictionary in place.
            GameManager.getInstance.master.dicCharacterInfo = dicInfos;
        }
        /// <summary>
        /// ユニット系統マスター
        /// </summary>
        public static void LoadJobMaster(string fname = "Data/character_job")
        {
            LoadJobMasterMain(readTSVFromResource(fname));
        }
        public static void LoadJobMasterMain(string tsv)
        {
            List<string[]> csvDatas = loadTSV(tsv);
            Dictionary<string,int> keys = new Dictionary<string, int>();
            // As in every loader, the header must contain each column name only once, or
            // createKeys throws before any row is read.
            keys = createKeys(csvDatas[0]);
            Dictionary<JOBTYPE, MasterJobInfo> dicInfos = new Dictionary<JOBTYPE, MasterJobInfo>();
            for ( int i = 1; i < csvDatas.Count ; i++)
            {
                MasterJobInfo info = new MasterJobInfo();
                // job_type is read twice, here as the dictionary key and on the next line as
                // unitType, so jobType and unitType always hold the same value.
                info.jobType = getValue_enum<JOBTYPE>(csvDatas, keys, i, "job_type");
                info.unitType        = getValue_enum<JOBTYPE>(csvDatas, keys, i, "job_type");
                info.unitName        = getValue_str( csvDatas, keys, i, "name");
                info.unitShortName   = getValue_str( csvDatas, keys, i, "short_name");
                info.imageID         = getValue_str( csvDatas, keys, i, "image_id");
                info.activateDelay   = getValue_int( csvDatas, keys, i, "activate_delay");
                info.standbyDelay    = getValue_int( csvDatas, keys, i, "standby_delay");
                info.hpRate          = getValue_int( csvDatas, keys, i, "hp_rate");
                info.defRate         = getValue_int( csvDatas, keys, i, "defense_rate");
                info.atkRate         = getValue_int( csvDatas, keys, i, "offense_rate");
                info.structAtkRate    = getValue_int( csvDatas, keys, i, "struct_offense_rate");
                info.atkSpeedRate    = getValue_int( csvDatas, keys, i, "atk_speed");
                info.atkType         = getValue_int( csvDatas, keys, i, "atk_type");
				info.hitRange		 = getValue_int( csvDatas, keys, i, "hit_range");
                info.damageDelay     = getValue_int( csvDatas, keys, i, "damage_delay");
                info.atkRangeMax     = getValue_int( csvDatas, keys, i, "atk_range_max");
                info.atkRangeMin     = getValue_int( csvDatas, keys, i, "atk_range_min");
                info.moveSpeed       = getValue_int( csvDatas, keys, i, "mov_speed");
                // mov_type and target_type are read as integers and converted to their enums, so a
                // number with no named member still loads.
                info.moveType        = getValue_enum<MoveAreaType>(csvDatas, keys, i, "mov_type");
                info.targetType      = getValue_enum<AttackTargetType>(csvDatas, keys, i, "target_type");
                info.targetChange    = getValue_bool( csvDatas, keys, i, "target_change");
                info.searchRange     = getValue_int( csvDatas, keys, i, "search_range");
                info.desc            = getValue_str( csvDatas, keys, i, "desc");
                // One entry per job type. A repeated job_type value, or two rows that both lack
                // the column (both become (JOBTYPE)0), makes Add throw.
                dicInfos.Add( info.jobType , info );
            }
            // The whole job dictionary is replaced at once after the loop.
            GameManager.getInstance.master.dicJobInfo= dicInfos;
        }
        /// <summary>
        /// スキルマスター読み込み
        /// </summary>
        public static void LoadSkillMaster(string fname = "Data/m_special_skill")
        {
            LoadActiveSkillMasterMain(readTSVFromResource(fname));
        }
        public static void LoadActiveSkillMasterMain(string tsv)
        {
            List<string[]> csvDatas = loadTSV(tsv);
            Dictionary<string,int> keys = new Dictionary<string, int>();
            keys = createKeys(csvDatas[0]);
            Dictionary<string,MasterSkillInfo> dicInfos = new Dictionary<string, MasterSkillInfo>();
            for ( int i = 1; i < csvDatas.Count ; i++)
            {
                // Unlike the getValue_* helpers, this line reads the ID cell directly. A header
                // without sp_skill_id throws KeyNotFoundException, and a row too short to reach
                // that column throws IndexOutOfRangeException. Rows whose ID cell is empty are
                // skipped rather than keyed.
                if (string.IsNullOrEmpty(csvDatas[i][keys["sp_skill_id"]]))
                {
                    continue; // IDが空なら読み飛ばし
                }

                MasterSkillInfo info = new MasterSkillInfo();
                info.skillID = csvDatas[i][keys["sp_skill_id"]];
                info.skillName = getValue_str(csvDatas , keys , i , "sp_skill_name");
                info.skillDesc = getValue_str(csvDatas, keys, i, "desc");
                info.skillCost = getValue_int(csvDatas, keys, i, "cost");

                // Five extra-skill slots are filled from columns ex_skill_id_1 through
                // ex_skill_id_5. setIdx runs from 0 to 4 and the column suffix is setIdx + 1. A
                // slot whose column is missing or empty holds an empty string, never null.
                string[] exID = new string[5];
                for (int setIdx = 0; setIdx < exID.Length; setIdx++)
                {
                    exID[setIdx] = getValue_str(csvDatas, keys, i, "ex_skill_id_" + (setIdx + 1).ToString());
                }
                info.exSkillIDs = exID;

                // Header lookup is exact and case-sensitive. Activate_time and Area_type must
                // match the file's capitalization, and "effect type" must contain its space. Any
                // mismatch silently yields the default 0 or empty string.
                info.activateTime = getValue_int(csvDatas , keys , i , "Activate_time");
                info.enchantTime = getValue_int(csvDatas , keys , i , "enchant_time");
                // The value is derived rather than read: an enchant_time of 5 gives a coolTime of
                // 6.
                info.coolTime = info.enchantTime + 1.0f; // 使わないけど設定
                // A plain cast from int, so any integer is accepted, including one with no
                // RANGETYPE member. A missing Area_type column gives (RANGETYPE)0.
                info.rangeType = (RANGETYPE)getValue_int(csvDatas, keys, i, "Area_type"); // RANGETYPEをジェネリクスで取れる方法が分からなかった
                info.rangeValue1 = getValue_int(csvDatas, keys, i, "value1");
                info.rangeValue2 = getValue_int(csvDatas, keys, i, "value2");
                info.effectType = getValue_str(csvDatas, keys, i, "effect type");
                info.stayTime = getValue_int(csvDatas, keys, i, "stay_effect_time");

                // Keyed by skill ID. Empty IDs were skipped above, so only a repeated non-empty ID
                // can make Add throw here.
                dicInfos.Add( info.skillID , info );
            }
            GameManager.getInstance.master.dicSkillInfo = dicInfos;
        }
        /// <summary>
        /// スキル効果量マスター
        /// </summary>
        public static void LoadSkillDetailMaster(string fname = "Data/m_special_effect_select")
        {
            LoadSkillDetailMasterMain(readTSVFromResource(fname));
        }
        public static void LoadSkillDetailMasterMain(string tsv)
        {
            List<string[]> csvDatas = loadTSV(tsv);
            Dictionary<string,int> keys = new Dictionary<string, int>();
            keys = createKeys(csvDatas[0]);
            Dictionary<string,MasterSkillDetailInfo> dicInfos = new Dictionary<string, MasterSkillDetailInfo>();
            for ( int i = 1; i < csvDatas.Count ; i++)
            {
                // Rows without an ex_skill_id are skipped. getValue_str also returns an empty
                // string when the column is missing, so a table lacking that column loads as an
                // empty dictionary instead of throwing.
                if (string.IsNullOrEmpty(getValue_str(csvDatas, keys, i, "ex_skill_id")))
                {
                    continue;
                }

                MasterSkillDetailInfo info = new MasterSkillDetailInfo();

                info.exSkillID = getValue_str(csvDatas, keys, i, "ex_skill_id");
                // target_id, enchant_id and type_id are read as integers and cast directly to
                // their enum types, so unknown numbers pass through unchanged.
                info.skillTarget = (SkillManager.SkillTarget)getValue_int(csvDatas, keys, i, "target_id");
                // unit_id and value1 to value3 are parsed as long through getValue_long, so they
                // can hold values beyond the int range.
                info.unitID = getValue_long(csvDatas, keys, i, "unit_id");
                info.enchantID = (SkillKind)getValue_int(csvDatas, keys, i, "enchant_id");
                info.calcType = (CalcuType)getValue_int(csvDatas, keys, i, "type_id");
                info.value1 = getValue_long(csvDatas, keys, i, "value1");
                info.value2 = getValue_long(csvDatas, keys, i, "value2");
                info.value3 = getValue_long(csvDatas, keys, i, "value3");

                // One detail row per ex_skill_id. A repeated ID makes Add throw and ends the load
                // of the table.
                dicInfos.Add( info.exSkillID , info );
            }
            GameManager.getInstance.master.dicSkillDetailInfo = dicInfos;
        }

        /// <summary>
        /// 施設タイプ
        /// </summary>
        public static void LoadFacilityTypeMaster(string fname = "Data/facility_type")
        {
            LoadFacilityTypeMasterMain(readTSVFromResource(fname));
        }
        public static void LoadFacilityTypeMasterMain(string tsv)
        {
            List<string[]> csvDatas = loadTSV(tsv);
            Dictionary<string,int> keys = new Dictionary<string, int>();
            keys = createKeys(csvDatas[0]);

            // Groups facility types by facility_type. Each type maps to the list of its rows in
            // file order, and facility_id is kept only as a field.
            Dictionary<string,List<MasterFacilityTypeInfo>> dicInfos = new Dictionary<string, List<MasterFacilityTypeInfo>>();
            for ( int i = 1; i < csvDatas.Count ; i++)
            {
                MasterFacilityTypeInfo info = new MasterFacilityTypeInfo();
                info.facilityID = getValue_str(csvDatas, keys, i, "facility_id");
				info.facilityType = getValue_str(csvDatas, keys, i, "facility_type");
                info.name = getValue_str(csvDatas, keys, i, "name");
                info.desc= getValue_str(csvDatas, keys, i, "desc");

				// The first row of a type creates its list and later rows append to it. For
				// example, rows of types A, B, A in that order give A → [row 1, row 3] and B →
				// [row 2].
				if( dicInfos.ContainsKey ( info.facilityType ) )
				{
					dicInfos [info.facilityType].Add (info);
				}
				else
				{
					List<MasterFacilityTypeInfo> facilities = new List<MasterFacilityTypeInfo> ();

					facilities.Add (info);

					dicInfos.Add (info.facilityType, facilities);
				}
            }

            // Assigned after grouping is complete, so a failure leaves the earlier type dictionary
            // in place.
            GameManager.getInstance.master.dicFacilityTypeInfo = dicInfos;
        }

        /// <summary>
        /// 施設データ
        /// </summary>
        public static void LoadFacilityMaster(string fname = "Data/facility")
        {
            LoadFacilityMasterMain(readTSVFromResource(fname));
        }
        public static void LoadFacilityMasterMain(string tsv)
        {
            List<string[]> csvDatas = loadTSV(tsv);
            Dictionary<string,int> keys = new Dictionary<string, int>();
            keys = createKeys(csvDatas[0]);

            // Maps each facility_id to all of that facility's rows. It is built in two passes:
            // first every row is collected into masters, then the rows are grouped.
            Dictionary<string, List<MasterFacilityInfo>> dicInfos = new Dictionary<string, List<MasterFacilityInfo>>();

            List<MasterFacilityInfo> masters = new List<MasterFacilityInfo>();
            for ( int i = 1; i < csvDatas.Count ; i++)
            {
                MasterFacilityInfo info = new MasterFacilityInfo ();
                info.facility_id = getValue_str (csvDatas, keys, i, "facility_id");
                info.facility_lv = getValue_int (csvDatas, keys, i, "facility_lv");
                info.resource_type = getValue_str (csvDatas, keys, i, "resource_type");
                info.yield_min = getValue_int (csvDatas, keys, i, "yield_min");
                info.soft_limit = getValue_int (csvDatas, keys, i, "soft_limit");
                info.expense_type = getValue_str (csvDatas, keys, i, "expense_type");
                info.expense_num = getValue_int (csvDatas, keys, i, "expense_num");
                info.time = getValue_int (csvDatas, keys, i, "time");
                info.value1 = getValue_int (csvDatas, keys, i, "value1");
                info.value2 = getValue_int (csvDatas, keys, i, "value2");
                info.value3 = getValue_int (csvDatas, keys, i, "value3");
                info.unlock_flg = getValue_bool (csvDatas, keys, i, "unlock_flg");
                info.unlock_type = getValue_int (csvDatas, keys, i, "unlock_type");
                info.unlock_facility = getValue_int (csvDatas, keys, i, "unlock_facility");
                info.unlock_lv = getValue_int (csvDatas, keys, i, "unlock_lv");

				masters.Add (info);
            }

            var orderMasters = from master  in masters
                                   orderby master.facility_id 
                                   select master;

            // Grouping walks the rows in file order. The first row of each ID collects every
            // matching row with FindAll, and later rows of that ID are skipped by the ContainsKey
            // check. Each list keeps file order, so its levels are ordered only if the file lists
            // them in order.
            foreach (MasterFacilityInfo info  in masters) 
			{
				if( dicInfos.ContainsKey ( info.facility_id ) ) { continue; }

				// FindAll scans the whole list once per distinct ID, so the work grows with the
				// number of rows times the number of distinct facility IDs.
				List<MasterFacilityInfo> menuList = masters.FindAll ( n => n.facility_id == info.facility_id );

                dicInfos.Add( info.facility_id , menuList );
			}

            // The master receives the grouped dictionary only after both passes succeed.
            GameManager.getInstance.master.dicFacilityInfo = dicInfos;
        }

        /// <summary>
        /// 経験値
        /// </summary>
        public static void LoadMasterUserLevelTeble(string fname = "Data/user_level")
        {
            LoadMasterUserLevelTebleMain(readTSVFromResource(fname));
        }
        public static void LoadMasterUserLevelTebleMain(string tsv)
        {
            List<string[]> csvDatas = loadTSV(tsv);
            Dictionary<string,int> keys = new Dictionary<string, int>();
            keys = createKeys(csvDatas[0]);

            // Unlike most loaders, this one installs the new dictionary on the master before
            // parsing. The master's table fills row by row, and an exception part way through
            // leaves it partly filled.
            GameManager.getInstance.master.dicUserLevelInfo = new Dictionary<int, MasterUserLevelInfo>();
            for ( int i = 1; i < csvDatas.Count ; i++)
            {
                MasterUserLevelInfo info = new MasterUserLevelInfo();

                info.level = getValue_int (csvDatas, keys, i, "level");
                info.exp = getValue_int (csvDatas, keys, i, "req_next_exp");
                info.stamina = getValue_int (csvDatas, keys, i, "stamina");
                info.haveHero = getValue_int (csvDatas, keys, i, "have_hero");
                info.haveEquipment = getValue_int (csvDatas, keys, i, "have_equip");
                info.friend = getValue_int (csvDatas, keys, i, "friend");
                // hq_hp, hq_offense, sub_hp and sub_offense are the same column names that the
                // enemy HQ loader reads into its own castle and fort fields.
                info.castleHP = getValue_int (csvDatas, keys, i, "hq_hp");
                info.castleATK = getValue_int (csvDatas, keys, i, "hq_offense");
                info.fortHP = getValue_int (csvDatas, keys, i, "sub_hp");
                info.fortATK = getValue_int (csvDatas, keys, i, "sub_offense");
				// next is read as a bool in this table, whereas the blacksmith experience table
				// reads its next column as an int.
				info.next = getValue_bool (csvDatas, keys, i, "next");
                // A repeated level overwrites the earlier row, so the last row for a level wins
                // and no exception is thrown.
                if (GameManager.getInstance.master.dicUserLevelInfo.ContainsKey (info.level) == true) {
                    GameManager.getInstance.master.dicUserLevelInfo[info.level] = info;
                }
                else {
                    GameManager.getInstance.master.dicUserLevelInfo.Add (info.level, info);
                }
            }
        }

		/// <summary>
		/// キャラレベルに必要な経験値
		/// </summary>
		public static void LoadMasterHeroExpTable(string fname = "Data/hero_exp_table")
		{
			LoadMasterHeroExpTableMain(readTSVFromResource(fname));
		}
		public static void LoadMasterHeroExpTableMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);

			// Kept as a flat list in file order, with rows for every exp_table_id in one list and
			// no key or sort. Finding a level's requirement means filtering on both exp_table_id
			// and current_level.
			List<MasterHeroExpTable> listHeroExpTable = new List<MasterHeroExpTable>();
			for (int i = 1; i < csvDatas.Count; i++)
			{
				MasterHeroExpTable info = new MasterHeroExpTable();

                info.exp_table_id	= getValue_int(csvDatas, keys, i, "exp_table_id");
                info.current_level = getValue_int(csvDatas, keys, i, "current_level");
				info.req_next_exp = getValue_int(csvDatas, keys, i, "req_next_exp");
				listHeroExpTable.Add(info);
			}

			GameManager.getInstance.master.listHeroExpTable = listHeroExpTable;
		}

        /// <summary>
        /// 戦具育成成長
        /// </summary>
        public static void LoadMasterEvolveTable(string fname = "PreloadMaster/m_character_evolve")
        {
            // The default path is under PreloadMaster rather than Data. This table has no entry in
            // masterUpdateProcList, so it loads only through this wrapper or a direct call to the
            // Main method.
            LoadMasterEvolveTableMain(readTSVFromResource(fname));
        }
        public static void LoadMasterEvolveTableMain(string tsv)
        {
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);
			Dictionary<int, MasterCharacterEvolveInfo> dicInfo = new Dictionary<int, MasterCharacterEvolveInfo>();

			for (int i = 1; i < csvDatas.Count; i++)
			{
                MasterCharacterEvolveInfo info = new MasterCharacterEvolveInfo();

                info.evolveCount	    = getValue_int(csvDatas, keys, i, "evolveCount");
				info.maxLevel			= getValue_int(csvDatas, keys, i, "maxLevel");
				info.conditions1 		= getValue_int(csvDatas, keys, i, "conditions1");
				info.conditions2        = getValue_int(csvDatas, keys, i, "conditions2");
                // Keyed by evolveCount. A repeated count, or two rows missing the column (both 0),
                // makes Add throw.
                dicInfo.Add (info.evolveCount, info);
			}
            GameManager.getInstance.master.characterEvolveDic = dicInfo;
		}			

		/// <summary>
		/// NGワードマスター
		/// </summary>
		public static void LoadNgWordMaster(string fname = "Data/m_ng_word")
		{
			LoadNgWordMasterMain(readTSVFromResource(fname));
		}
		public static void LoadNgWordMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);
			Dictionary<string, MasterNgWordInfo> dicInfo = new Dictionary<string, MasterNgWordInfo>();

			for (int i = 1; i < csvDatas.Count; i++)
			{
				MasterNgWordInfo info = new MasterNgWordInfo();

				info.id = getValue_str (csvDatas, keys, i, "id");
				info.word = getValue_str (csvDatas, keys, i, "word");
				info.type = getValue_int (csvDatas, keys, i, "type");
				// name and chat are read per word as booleans. getValue_bool uses false as its
				// default when the column is absent.
				info.name = getValue_bool (csvDatas, keys, i, "name");
				info.chat = getValue_bool (csvDatas, keys, i, "chat");

				// Keyed by the string id. A repeated or doubly empty id makes Add throw and stops
				// the load.
				dicInfo.Add (info.id, info);
			}

			GameManager.getInstance.master.dicNgWordInfo = dicInfo;
		}											

		/// <summary>
		/// 覚醒値マスター
		/// </summary>
		public static void LoadBlackSmithExpTableMaster(string fname = "Data/m_blacksmith_exp_table")
		{
			LoadBlackSmithExpTableMasterMain(readTSVFromResource(fname));
		}
		public static void LoadBlackSmithExpTableMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);
			// Flat list in file order with no key. Repeated blacksmith_level values are all kept.
			List<MasterBlackSmithExpTableInfo> listInfo = new List<MasterBlackSmithExpTableInfo>();

			for (int i = 1; i < csvDatas.Count; i++)
			{
				MasterBlackSmithExpTableInfo info = new MasterBlackSmithExpTableInfo();

				info.blacksmith_level = getValue_int (csvDatas, keys, i, "blacksmith_level");
				info.req_next_exp = getValue_int (csvDatas, keys, i, "req_next_exp");
				info.next = getValue_int (csvDatas, keys, i, "next");

				listInfo.Add (info);
			}

			GameManager.getInstance.master.listBlackSmithExpTableInfo = listInfo;
		}											

		/// <summary>
		/// 属性マスター
		/// </summary>
		public static void LoadAttributeMaster(string fname = "Data/m_element")
		{
			LoadAttributeMasterMain(readTSVFromResource(fname));
		}
		public static void LoadAttributeMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);
			Dictionary<string, MasterAttributeInfo> dicInfo = new Dictionary<string, MasterAttributeInfo>();
		
			for (int i = 1; i < csvDatas.Count; i++)
			{
				MasterAttributeInfo info = new MasterAttributeInfo();

				info.attribute_id = getValue_str (csvDatas, keys, i, "attribute_id");
				info.name = getValue_str (csvDatas, keys, i, "name");

				// Keyed by attribute_id. A repeated ID makes Add throw.
				dicInfo.Add (info.attribute_id, info);
			}

			GameManager.getInstance.master.dicAttributeInfo = dicInfo;
		}		

		/// <summary>
		/// 特殊スキルマスター
		/// </summary>
		public static void LoadEquipmentSpecialEffectMaster(string fname = "Data/m_equipment_special_effect")
		{
			LoadEquipmentSpecialEffectMasterMain(readTSVFromResource(fname));
		}
		public static void LoadEquipmentSpecialEffectMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);
			Dictionary<string, MasterEquipmentSpecialEffectInfo> dicInfo = new Dictionary<string, MasterEquipmentSpecialEffectInfo>();

			for (int i = 1; i < csvDatas.Count; i++)
			{
				MasterEquipmentSpecialEffectInfo info = new MasterEquipmentSpecialEffectInfo();

				info.special_effect_id = getValue_str (csvDatas, keys, i, "special_effect_id");
				info.name = getValue_str (csvDatas, keys, i, "name");
                // effect_type and effect_value are stored as integers without conversion to an
                // enum.
                info.effect_type = getValue_int(csvDatas, keys, i, "effect_type");
                info.effect_value = getValue_int(csvDatas, keys, i, "effect_value");

				// Keyed by special_effect_id. A repeated ID makes Add throw.
				dicInfo.Add (info.special_effect_id, info);
			}

			GameManager.getInstance.master.dicEquipmentSpecialEffectInfo = dicInfo;
		}							

		/// <summary>
		/// 戦士属性マスター
		/// </summary>
		public static void LoadJobAttributeMaster(string fname = "Data/m_job_element")
		{
			LoadJobAttributeMasterMain(readTSVFromResource(fname));
		}
		public static void LoadJobAttributeMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);
			List<MasterJobAttributeInfo> listInfo = new List<MasterJobAttributeInfo>();

			for (int i = 1; i < csvDatas.Count; i++)
			{
				MasterJobAttributeInfo info = new MasterJobAttributeInfo();

				// job_id is read as an integer and cast to JOBTYPE. The grouping below uses that
				// enum value as the key.
				info.job_id = getValue_enum<JOBTYPE>(csvDatas, keys, i, "job_id");
				info.attribute_id = getValue_str (csvDatas, keys, i, "attribute_id");

				listInfo.Add(info);
			}


			Dictionary<JOBTYPE, List<MasterJobAttributeInfo>> listInfo2 = new Dictionary<JOBTYPE, List<MasterJobAttributeInfo>> ();

			// Same two-pass grouping as the facility master. The first row of each job gathers all
			// rows for that job through FindAll, later rows are skipped, and each list keeps file
			// order. For example, rows (job 1, a), (job 2, b), (job 1, c) give 1 → [a, c] and 2 →
			// [b].
			foreach (MasterJobAttributeInfo info in listInfo) 
			{
				if( listInfo2.ContainsKey ( info.job_id ) ) { continue; }

				List<MasterJobAttributeInfo> menuList = listInfo.FindAll ( n => n.job_id == info.job_id );

				listInfo2.Add( info.job_id , menuList );
			}

			// The grouped dictionary replaces the master's field only after both passes complete.
			GameManager.getInstance.master.listJobAttributeInfo = listInfo2;
		}								

		/// <summary>
		/// 敵キャラマスター
		/// </summary>
		public static void LoadEnemyMaster(string fname = "Data/enemy")
		{
			LoadEnemyMasterMain(readTSVFromResource(fname));
		}
		public static void LoadEnemyMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string,int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);

 			// Installed before parsing, as in the user level table. A row that throws leaves the
 			// master holding only the enemies read before it.
 			GameManager.getInstance.master.dicEnemyInfo = new Dictionary<string, MasterEnemyInfo>();

			for ( int i = 1; i < csvDatas.Count ; i++)
			{
				MasterEnemyInfo info = new MasterEnemyInfo();

				info.id = getValue_str(csvDatas, keys, i, "enemy_id");
				info.name1 = getValue_str(csvDatas, keys, i, "name1");
				info.name2 = getValue_str(csvDatas, keys, i, "name2");
				info.name3 = getValue_str(csvDatas, keys, i, "name3");
				info.imageID = getValue_str(csvDatas, keys, i, "image_id");
				info.ruby = getValue_str(csvDatas, keys, i, "ruby");
				// Explicit defaults apply here: a missing activate_cost column gives 1, and a
				// missing job_type column gives (JOBTYPE)100 instead of 0.
				info.activateCost = getValue_int(csvDatas, keys, i, "activate_cost", 1);
				info.jobType = getValue_enum<JOBTYPE>(csvDatas, keys, i, "job_type", 100);
				info.force = getValue_int(csvDatas, keys, i, "force");
				info.attack = getValue_int(csvDatas, keys, i, "offense");
				info.defence = getValue_int(csvDatas, keys, i, "defense");
				// a_skill_id is read as an int here, while the character master reads a column of
				// the same name as a string.
				info.skillId = getValue_int(csvDatas, keys, i, "a_skill_id");

                // Keyed by enemy_id. A repeated ID makes Add throw, with earlier rows already
                // stored on the master.
                GameManager.getInstance.master.dicEnemyInfo.Add ( info.id , info);
			}
		}

		/// <summary>
		/// 敵配置
		/// </summary>
		public static void LoadEnemyPlaceMaster(string fname = "Data/enemy_set")
		{
			LoadEnemyPlaceMasterMain(readTSVFromResource(fname));
		}
		public static void LoadEnemyPlaceMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string,int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);

			// A fresh dictionary goes straight onto the master, so the table is filled in place.
			GameManager.getInstance.master.dicEnemyPlaceInfo = new Dictionary<string, List<MasterEnemyPlaceInfo>>();

			for ( int i = 1; i < csvDatas.Count ; i++)
			{
				MasterEnemyPlaceInfo info = new MasterEnemyPlaceInfo();

				info.enemySetId   = getValue_str(csvDatas, keys, i, "enemy_set_id");
				// set_no is stored but has no effect on ordering. Each set's list follows file
				// order.
				info.placementNo  = getValue_int(csvDatas, keys, i, "set_no");
				info.enemyID      = getValue_str(csvDatas, keys, i, "enemy_id");
				info.generalFlag  = getValue_bool(csvDatas, keys, i, "general_flag");

				// Groups rows by enemy_set_id: the first row of a set creates a one-element list,
				// and later rows of that set append to it.
				if( GameManager.getInstance.master.dicEnemyPlaceInfo.ContainsKey( info.enemySetId ) )
				{
					GameManager.getInstance.master.dicEnemyPlaceInfo[info.enemySetId].Add( info );
				}
				else
				{
					GameManager.getInstance.master.dicEnemyPlaceInfo.Add( info.enemySetId , new List<MasterEnemyPlaceInfo>(){ info } );
				}
			}
		}

		/// <summary>
		/// 敵本陣・城・砦
		/// </summary>
		public static void LoadEnemyHqMaster(string fname = "Data/enemy_hq")
		{
			LoadEnemyHqMasterMain(readTSVFromResource(fname));
		}
		public static void LoadEnemyHqMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string,int> keys = new Dictionary<string, int>();
			keys = createKeys(csvDatas[0]);

			// Installed on the master before the loop, so a failing row leaves a partial table.
			GameManager.getInstance.master.dicEnemyHqInfo = new Dictionary<string, MasterEnemyHqInfo>();

			for ( int i = 1; i < csvDatas.Count ; i++)
			{
				MasterEnemyHqInfo info = new MasterEnemyHqInfo();

				info.enemySetID = getValue_str(csvDatas, keys, i, "enemy_set_id");
				info.castleHP = getValue_int(csvDatas, keys, i, "hq_hp");
				info.castleATK = getValue_int(csvDatas, keys, i, "hq_offense");
				info.fortHP = getValue_int(csvDatas, keys, i, "sub_hp");
				info.fortATK = getValue_int(csvDatas, keys, i, "sub_offense");

				// A repeated enemy_set_id replaces the earlier HQ row, so the last row for a set
				// wins and no exception is thrown.
				if( GameManager.getInstance.master.dicEnemyHqInfo.ContainsKey( info.enemySetID ) )
				{
					GameManager.getInstance.master.dicEnemyHqInfo[info.enemySetID] = info;
				}
				else
				{
					GameManager.getInstance.master.dicEnemyHqInfo.Add( info.enemySetID , info );
				}
			}
		}

		/// <summary>
		/// アリーナカテゴリーマスター
		/// </summary>
        public static void LoadArenaMaster(string fname = "Data/arena")
        {
            LoadArenaMasterMain(readTSVFromResource(fname));
        }
		public static void LoadArenaMasterMain ( string tsv ) {
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

            Dictionary<int, MasterArenaInfo> dicInfos = new Dictionary<int, MasterArenaInfo>();

            for (int i = 1; i < csvDatas.Count; i++) {
                MasterArenaInfo info = new MasterArenaInfo ();

				info.arena_category  = getValue_int (csvDatas, keys, i, "arena_category");
				info.name            = getValue_str (csvDatas, keys, i, "name");
				info.desc            = getValue_str (csvDatas, keys, i, "desc");
				info.is_resettable   = getValue_bool (csvDatas, keys, i, "is_resettable");
				info.reset_rate_limit= getValue_int (csvDatas, keys, i, "reset_rate_limit");

                // Keyed by the integer arena_category. A repeated category, or two rows lacking
                // the column (both 0), makes Add throw.
                dicInfos.Add (info.arena_category, info);
            }

			GameManager.getInstance.master.dicArenaInfo = dicInfos;
        }

		/// <summary>
		/// アリーナランクでーたの取得
		/// </summary>
        public static void LoadArenaRankMaster(string fname)
        {
            // This wrapper has no default path, so the caller must name the resource.
            LoadArenaRankMasterMain(readTSVFromResource(fname));
        }
		public static void LoadArenaRankMasterMain ( string tsv ) {
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterArenaRankInfo> dicInfos = new Dictionary<string, MasterArenaRankInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterArenaRankInfo info = new MasterArenaRankInfo ();

				info.arena_id = getValue_str (csvDatas, keys, i, "arena_id");
				info.arena_category = getValue_int (csvDatas, keys, i, "arena_category");
				info.arena_rank = getValue_int (csvDatas, keys, i, "rank");
				info.name = getValue_str (csvDatas, keys, i, "name");
				info.desc = getValue_str (csvDatas, keys, i, "desc");
				info.min_rate = getValue_int (csvDatas, keys, i, "min_rate");
				info.max_rate = getValue_int (csvDatas, keys, i, "max_rate");
				info.win_adjust_point = getValue_int (csvDatas, keys, i, "win_adjust_point");
				info.lose_adjust_point = getValue_int (csvDatas, keys, i, "lose_adjust_point");
				info.reward_id= getValue_int (csvDatas, keys, i, "reward_id");

				// Keyed by the arena_id string. arena_category and rank are carried as fields and
				// are not part of the key, so the same rank may appear in several categories.
				dicInfos.Add (info.arena_id, info);
			}

			GameManager.getInstance.master.dicArenaRankInfo = dicInfos;
		}

		/// <summary>
		/// アリーナシーズン
		/// </summary>
        public static void LoadArenaSeasonMaster(string fname = "Data/arena")
        {
            LoadArenaSeasonMasterMain(readTSVFromResource(fname));
        }
		public static void LoadArenaSeasonMasterMain( string tsv ) {
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			List<MasterArenaSeasonInfo> listArenaSeasonInfo = new List<MasterArenaSeasonInfo> ();
			for (int i = 1; i < csvDatas.Count; i++) {
				MasterArenaSeasonInfo info = new MasterArenaSeasonInfo ();

				info.arena_category = getValue_int (csvDatas, keys, i, "arena_category");
				info.season = getValue_int (csvDatas, keys, i, "season");
				info.name = getValue_str (csvDatas, keys, i, "name");
				// No default is passed, so an absent start_time or end_time column gives new
				// DateTime(), which equals DateTime.MinValue.
				info.start_time = getValue_datetime (csvDatas, keys, i, "start_time");
				info.end_time = getValue_datetime (csvDatas, keys, i, "end_time");

				// Seasons are kept in file order with no key, so all categories and seasons share
				// one list.
				listArenaSeasonInfo.Add (info);
			}

			GameManager.getInstance.master.listArenaSeasonInfo = listArenaSeasonInfo;
		}

		/// <summary>
		/// アリーナ開催期間
		/// </summary>
		public static void LoadArenaOpenMaster(string fname)
		{
			LoadArenaOpenMasterMain (readTSVFromResource(fname));
		}
		public static void LoadArenaOpenMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			// Each row is only a start and end pair. The list keeps file order and is neither
			// sorted nor merged.
			List<MasterArenaOpenInfo> listArenaOpenInfo = new List<MasterArenaOpenInfo> ();
			for (int i = 1; i < csvDatas.Count; i++) {
				MasterArenaOpenInfo info = new MasterArenaOpenInfo ();

				info.start_time = getValue_datetime (csvDatas, keys, i, "start_time");
				info.end_time = getValue_datetime (csvDatas, keys, i, "end_time");

				listArenaOpenInfo.Add (info);
			}

			GameManager.getInstance.master.listArenaOpenInfo = listArenaOpenInfo;
		}

		/// <summary>
		/// アイテムマスター
		/// </summary>
		public static void LoadItemMaster(string fname = "Data/m_item")
		{
			LoadItemMasterMain(readTSVFromResource(fname));
		}
		public static void LoadItemMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterItemInfo> dicInfos = new Dictionary<string, MasterItemInfo> ();
			for (int i = 1; i < csvDatas.Count; i++) {
				MasterItemInfo info = new MasterItemInfo ();

				// item_category and value_type are read as integers and converted to their enums
				// without checking that a member exists.
				info.ItemCategory  = getValue_enum<ITEMCATEGORY>(csvDatas, keys, i, "item_category");
				info.ItemId        = getValue_str (csvDatas, keys, i, "item_id");
				info.ItemName      = getValue_str (csvDatas, keys, i, "name");
                info.ItemNamePrintable  = getValue_str(csvDatas, keys, i, "name_printable");
                info.ItemDescription = getValue_str (csvDatas, keys, i, "desc");
				info.NumLimit      = getValue_int (csvDatas, keys, i, "num_limit");
				info.ValueType     = getValue_enum<ITEMVALUETYPE>(csvDatas, keys, i, "value_type");
				info.Value1        = getValue_int (csvDatas, keys, i, "value1");
				info.Value2        = getValue_int (csvDatas, keys, i, "value2");
				info.ImageId       = getValue_str (csvDatas, keys, i, "image_id");
				info.FrameId       = getValue_str (csvDatas, keys, i, "frame_id");
				// The date_disp_flg column is stored in DispFlg.
				info.DispFlg       = getValue_bool (csvDatas, keys, i, "date_disp_flg");
				info.StartTime     = getValue_datetime (csvDatas, keys, i, "start_time");
				info.EndTime       = getValue_datetime (csvDatas, keys, i, "end_time");

				// Keyed by item_id. A repeated ID makes Add throw and stops the load.
				dicInfos.Add (info.ItemId, info);
			}
			GameManager.getInstance.master.dicItemInfo = dicInfos;
		}
		/// <summary>
		/// セットアイテムマスター
		/// </summary>
		public static void LoadSetItemMaster(string fname = "Data/set_item")
		{
			LoadSetItemMasterMain(readTSVFromResource(fname));
		}
		public static void LoadSetItemMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, List<MasterSetItemInfo>> dicInfos = new Dictionary<string, List<MasterSetItemInfo>> ();

			// Every row is collected first, then grouped by set_item_id below.
			List<MasterSetItemInfo> lists = new List<MasterSetItemInfo> ();
			for (int i = 1; i < csvDatas.Count; i++) {
				MasterSetItemInfo info = new MasterSetItemInfo ();

				info.SetItemID     = getValue_str (csvDatas, keys, i, "set_item_id");
				info.ItemCategory  = getValue_enum<ITEMCATEGORY>(csvDatas, keys, i, "item_category_type");
				info.ItemID        = getValue_str (csvDatas, keys, i, "item_id");
				info.Num           = getValue_int (csvDatas, keys, i, "num");

				lists.Add (info);
			}

			var orderLsits = from list in lists
				orderby list.SetItemID select list;

			// Two-pass grouping: the first row of each set collects all rows with the same
			// SetItemID through FindAll, and later rows are skipped. For example, rows S1/x, S2/y,
			// S1/z give S1 → [x, z] and S2 → [y], each in file order.
			foreach (MasterSetItemInfo info in lists) 
			{
				if( dicInfos.ContainsKey ( info.SetItemID ) ) { continue; }

				List<MasterSetItemInfo> infos = lists.FindAll ( n => n.SetItemID == info.SetItemID);

				dicInfos.Add (info.SetItemID, infos );
			}

			GameManager.getInstance.master.dicSetItemInfo = dicInfos;
		}
		/// <summary>
		/// 装備データ
		/// </summary>
		public static void LoadEquipmentMaster(string fname = "Data/equipment")
		{
			LoadEquipmentMasterMain(readTSVFromResource(fname));
		}
		public static void LoadEquipmentMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterEquipmentInfo> dicInfos = new Dictionary<string, MasterEquipmentInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterEquipmentInfo info = new MasterEquipmentInfo ();

				info.EquipmentId         = getValue_str (csvDatas, keys, i, "equipment_id");
				info.EquipmentCategory   = getValue_enum<EQUIPMENTCATEGORY>(csvDatas, keys, i, "equipment_category");
				info.Name                = getValue_str (csvDatas, keys, i, "name");
				// image_id is an int in this table, whereas most other tables keep their image IDs
				// as strings.
				info.imageId             = getValue_int (csvDatas, keys, i, "image_id");
				info.Desc                = getValue_str (csvDatas, keys, i, "desc");
				info.Rarity              = getValue_int (csvDatas, keys, i, "rarity");
				info.ForceMin            = getValue_int (csvDatas, keys, i, "force_min");
				info.ForceMax            = getValue_int (csvDatas, keys, i, "force_max");
				info.OffenseMin          = getValue_int (csvDatas, keys, i, "offense_min");
				info.OffenseMax          = getValue_int (csvDatas, keys, i, "offense_max");
				info.DefenseMin          = getValue_int (csvDatas, keys, i, "defense_min");
				info.DefenseMax          = getValue_int (csvDatas, keys, i, "defense_max");

				// Keyed by equipment_id. A repeated ID makes Add throw.
				dicInfos.Add (info.EquipmentId, info);
			}

			GameManager.getInstance.master.dicEquipmentInfo = dicInfos;
		}
		/// <summary>
		/// 装備属性マスター
		/// </summary>
		public static void LoadEquipmentAttributeMaster(string fname = "Data/m_equipment_element")
		{
			LoadEquipmentAttributeMasterMain(readTSVFromResource(fname));
		}
		public static void LoadEquipmentAttributeMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			// Maps each equipment_id to its attribute IDs in file order. Repeated
			// equipment/attribute pairs are kept as separate entries, not merged.
			Dictionary<string, List<string>> dicInfos = new Dictionary<string, List<string>> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				string equipmentid         = getValue_str (csvDatas, keys, i, "equipment_id");
				string attributeid		   = getValue_str (csvDatas, keys, i, "attribute_id");

				// The list is created on an ID's first row, so later rows only append and no
				// exception is raised for repeated equipment IDs.
				if (dicInfos.ContainsKey (equipmentid) == false) {
					dicInfos.Add (equipmentid, new List<string> () );
				}

				dicInfos [equipmentid].Add (attributeid);
			}

			GameManager.getInstance.master.dicEquipmentAttributeInfo = dicInfos;
		}							
		/// <summary>
		/// 装備可能職業マスター
		/// </summary>
		public static void LoadEquipableJobMaster(string fname = "Data/m_equipable_job")
		{
			LoadEquipableJobMasterMain(readTSVFromResource(fname));
		}
		public static void LoadEquipableJobMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			// Each equipment_id maps to its job types in file order. job_type is kept as a raw
			// string here, not converted to JOBTYPE.
			Dictionary<string, List<string>> dicInfos = new Dictionary<string, List<string>> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				string equipmentid         = getValue_str (csvDatas, keys, i, "equipment_id");
				string jobType              = getValue_str (csvDatas, keys, i, "job_type");

				if (dicInfos.ContainsKey (equipmentid) == false) {
					dicInfos.Add (equipmentid, new List<string> () );
				}

				dicInfos [equipmentid].Add (jobType);
			}

			GameManager.getInstance.master.dicEquipableJobInfo = dicInfos;
		}				
		/// <summary>
		/// 装備属性値マスター
		/// </summary>
		public static void LoadEquipmentAttributeValueMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);
			Dictionary<string, MasterEquipmentAttributeValueInfo> dicInfos = new Dictionary<string, MasterEquipmentAttributeValueInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterEquipmentAttributeValueInfo info = new MasterEquipmentAttributeValueInfo ();

				info.EquipmentId         = getValue_str (csvDatas, keys, i, "equipment_id");
				info.ForceBoost		     = getValue_int (csvDatas, keys, i, "force_boost");
				info.OffenseBoost		 = getValue_int (csvDatas, keys, i, "offense_boost");
				info.DefenseBoost		 = getValue_int (csvDatas, keys, i, "defense_boost");

				// One boost row per equipment_id. A repeated ID makes Add throw.
				dicInfos.Add (info.EquipmentId, info);
			}
			GameManager.getInstance.master.dicEquipmentAttributeValueInfo = dicInfos;
		}

		/// <summary>
		/// 錬金レベルマスター
		/// </summary>
		public static void LoadBlacksmithMaster(string fname = "Data/m_blacksmith")
		{
			LoadBlacksmithMasterMain(readTSVFromResource(fname));
		}
		public static void LoadBlacksmithMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			List<MasterBlacksmithInfo> list = new List<MasterBlacksmithInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				int blacksmithLevel				 = getValue_int (csvDatas, keys, i, "blacksmith_level");
				int usableMaterial				= getValue_int (csvDatas, keys, i, "usable_material");

				// Each row becomes one level/material pair through the constructor. The list keeps
				// file order and allows repeated levels.
				MasterBlacksmithInfo info = new MasterBlacksmithInfo (blacksmithLevel, usableMaterial);

				list.Add (info);
			}

			GameManager.getInstance.master.masterBlacksmithInfo = list;
		}						

		/// <summary>
		/// 合成必要護符の数マスター
		/// </summary>
		public static void LoadComposeRequireAmuletNumMaster(string fname = "Data/compose_require_amulet_num")
		{
			LoadComposeRequireAmuletNumMasterMain(readTSVFromResource(fname));
		}
		public static void LoadComposeRequireAmuletNumMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterComposeRequireAmuletNumInfo> dicInfos = new Dictionary<string, MasterComposeRequireAmuletNumInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				string amuletID				   = getValue_str (csvDatas, keys, i, "amulet_id");
				int id				           = getValue_int (csvDatas, keys, i, "ID");
				int min		                   = getValue_int (csvDatas, keys, i, "min");
	            int max		                   = getValue_int (csvDatas, keys, i, "max");
	            int amuletNum		           = getValue_int (csvDatas, keys, i, "amulet_num");

				MasterComposeRequireAmuletNumInfo info = new MasterComposeRequireAmuletNumInfo (amuletID , id, min, max, amuletNum);

				// Composite key made of amulet_id, an underscore and ID. A row with amulet_id X
				// and ID 3 is stored under "X_3", and a repeated pair makes Add throw.
				dicInfos.Add (amuletID + "_" + id, info);
			}

			GameManager.getInstance.master.dicComposeRequireAmuletNum = dicInfos;
		}													

		/// <summary>
		/// 分解結果マスター
		/// </summary>
		public static void LoadDecomposeResultMaster(string fname = "Data/decompose_result")
		{
			LoadDecomposeResultMasterMain(readTSVFromResource(fname));
		}
		public static void LoadDecomposeResultMasterMain(string tsv)
		{
			List<string[]> csvDatas = loadTSV(tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterDecomposeResultInfo> dicInfos = new Dictionary<string, MasterDecomposeResultInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				// equipment_category is read as an int and converted to EQUIPMENTCATEGORY before
				// it becomes part of the key.
				EQUIPMENTCATEGORY equipmentCategory	   = getValue_enum<EQUIPMENTCATEGORY>(csvDatas, keys, i, "equipment_category");
				int rarity							   = getValue_int (csvDatas, keys, i, "rarity");
				string ironID							= getValue_str (csvDatas, keys, i, "iron_id");
				int ironNum							   = getValue_int (csvDatas, keys, i, "iron_num");
				string yarnID							= getValue_str (csvDatas, keys, i, "yarn_id");
				int yarnNum							   = getValue_int (csvDatas, keys, i, "yarn_num");
				string gemID							= getValue_str (csvDatas, keys, i, "gem_id");
				int gemNum							   = getValue_int (csvDatas, keys, i, "gem_num");
	            string amuletID							= getValue_str (csvDatas, keys, i, "amulet_id");
	            int amuletNum							= getValue_int (csvDatas, keys, i, "amulet_num");

				MasterDecomposeResultInfo info = new MasterDecomposeResultInfo (equipmentCategory, rarity, 
					ironID, ironNum, yarnID, yarnNum, gemID, gemNum, amuletID, amuletNum);

				// String concatenation calls the enum's ToString, which gives the member name when
				// the number is defined and the digits otherwise. For example, category N with
				// rarity 4 becomes "N_4".
				dicInfos.Add (equipmentCategory + "_" + rarity, info);
			}

			GameManager.getInstance.master.dicDecomposeResultInfo = dicInfos;
		}									

		/// <summary>
		/// サウンドマスター
		/// </summary>
		public static void LoadSoundMaster (string fname = "PreloadMaster/m_sound")
		{
			// The default path is under PreloadMaster, like the evolve table.
			LoadSoundMasterMain(readTSVFromResource(fname));
		}
		public static void LoadSoundMasterMain (string tsv)
		{
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterSoundInfo> dicInfos = new Dictionary<string, MasterSoundInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterSoundInfo info = new MasterSoundInfo ();

				info.id			                       = getValue_str (csvDatas, keys, i, "id");
				info.type		                       = getValue_str (csvDatas, keys, i, "type");
                info.assetBundle                       = getValue_str(csvDatas, keys, i, "assetBundleName");
                info.asset                             = getValue_str(csvDatas, keys, i, "assetName");
				info.path                              = getValue_str (csvDatas, keys, i, "filename");
				info.isInitLoad                        = getValue_bool (csvDatas, keys, i, "isInitLoad");
				info.isloop                            = getValue_bool (csvDatas,keys ,i, "isLoop");
				info.isFade                            = getValue_bool (csvDatas,keys ,i, "isFade");

				// valid_from and valid_for are both parsed as DateTime. Each falls back to new
				// DateTime() when its column is absent.
				info.validfrom                         = getValue_datetime (csvDatas, keys, i, "valid_from");
				info.validfor                          = getValue_datetime (csvDatas, keys, i, "valid_for");


				// Keyed by the sound id. A repeated id makes Add throw.
				dicInfos.Add (info.id, info);
			}

			GameManager.getInstance.master.dicSoundInfo = dicInfos;
		}

		/// <summary>
		/// ニュースマスター
		/// </summary>
		public static void LoadNewsMaster (string fname = "Data/news")
		{
			LoadNewsMasterMain(readTSVFromResource(fname));
		}
		public static void LoadNewsMasterMain (string tsv)
		{
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterNewsInfo> dicInfos = new Dictionary<string, MasterNewsInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterNewsInfo info = new MasterNewsInfo ();

				info.news_id = getValue_str (csvDatas, keys, i, "news_id");
				info.news_url = getValue_str (csvDatas, keys, i, "news_url");
				info.priority = getValue_int (csvDatas, keys, i, "priority");
				info.category = getValue_int (csvDatas, keys, i, "category");
				info.banner = getValue_str (csvDatas, keys, i, "banner");
				info.title = getValue_str (csvDatas, keys, i, "title");
				// disp_from and disp_to fall back to new DateTime() when absent, like the other
				// time columns without an explicit default.
				info.disp_from = getValue_datetime (csvDatas, keys, i, "disp_from");
				info.disp_to = getValue_datetime (csvDatas, keys, i, "disp_to");
				info.broadcast = getValue_bool (csvDatas, keys, i, "broadcast");
				info.valid = getValue_bool (csvDatas, keys, i, "valid");

				// Keyed by news_id. A repeated ID makes Add throw.
				dicInfos.Add (info.news_id, info);
			}
			GameManager.getInstance.master.dicNewsInfo = dicInfos;
		}

		/// <summary>
		/// ニュース内容マスター
		/// </summary>
		public static void LoadNewsContentMaster (string fname = "Data/news_content")
		{
			LoadNewsContentMasterMain(readTSVFromResource(fname));
		}
		public static void LoadNewsContentMasterMain (string tsv)
		{
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterNewsContentInfo> dicInfos = new Dictionary<string, MasterNewsContentInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterNewsContentInfo info = new MasterNewsContentInfo ();

				info.id = getValue_str (csvDatas, keys, i, "id");
				info.news_id = getValue_str (csvDatas, keys, i, "news_id");
				info.kind = getValue_int (csvDatas, keys, i, "kind");
				info.content = getValue_str (csvDatas, keys, i, "content");
				info.setting = getValue_str (csvDatas, keys, i, "setting");

				// Keyed by news_id rather than by the row's own id, so each news item can have
				// only one content row. A second row with the same news_id makes Add throw.
				dicInfos.Add (info.news_id, info);
			}

			GameManager.getInstance.master.dicNewsContentInfo = dicInfos;
		}
		/// <summary>
		/// バナーマスター
		/// </summary>
		public static void LoadBannerMaster (string fname = "Data/banner")
		{
			LoadBannerMasterMain(readTSVFromResource(fname));
		}
		public static void LoadBannerMasterMain (string tsv)
		{
            List<string[]> csvDatas = loadTSV (tsv);
            Dictionary<string, int> keys = new Dictionary<string, int> ();

            keys = createKeys (csvDatas [0]);

            Dictionary<string, MasterBannerInfo> dicInfos = new Dictionary<string, MasterBannerInfo> ();

            for (int i = 1; i < csvDatas.Count; i++) {
                MasterBannerInfo info = new MasterBannerInfo ();

                info.banner_id = getValue_str (csvDatas, keys, i, "banner_id");
                info.banner_place_id = getValue_int (csvDatas, keys, i, "banner_place_id");
                info.order = getValue_int (csvDatas, keys, i, "order");
                info.image_path = getValue_str (csvDatas, keys, i, "image_path");
                info.image_name = getValue_str (csvDatas, keys, i, "image_name");
                info.sequence_id = getValue_int (csvDatas, keys, i, "sequence_id");
                info.value_1 = getValue_int (csvDatas, keys, i, "value_1");
                info.value_2 = getValue_int (csvDatas, keys, i, "value_2");
                info.start_date = getValue_datetime (csvDatas, keys, i, "start_time");
                info.end_date = getValue_datetime (csvDatas, keys, i, "end_time");
                // day_of_week defaults to -1 when the column is absent, which distinguishes a
                // missing column from an explicit 0.
                info.day_of_week = getValue_int(csvDatas, keys, i, "day_of_week", -1);

                // Keyed by banner_id. A repeated ID makes Add throw.
                dicInfos.Add (info.banner_id, info);
            }

            GameManager.getInstance.master.dicBannertInfo = dicInfos;
		}

		/// <summary> 
		/// ログインボーナスマスター
		/// </summary> 
		public static void LoadLoginBonusMaster ()
		{
			// This wrapper takes no parameter, so the resource path is fixed.
			var fileName = "Data/login_bonus";

			LoadLoginBonusMasterMain (readTSVFromResource (fileName));
		}
		public static void LoadLoginBonusMasterMain (string tsv)
		{
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();
	
			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterLoginBonusInfo> dicInfos = new Dictionary<string, MasterLoginBonusInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterLoginBonusInfo info = new MasterLoginBonusInfo ();

				info.loginbonus_id = getValue_str (csvDatas, keys, i, "loginbonus_id");
				info.title_image_id = getValue_str (csvDatas, keys, i, "title_image_id");
				info.bg_image_id = getValue_str (csvDatas, keys, i, "bg_image_id");
				info.hero_id = getValue_str (csvDatas, keys, i, "hero_id");
				info.time_flg = getValue_int (csvDatas, keys, i, "time_flg");
				info.start_date = getValue_datetime (csvDatas, keys, i, "start_time");
				info.end_date = getValue_datetime (csvDatas, keys, i, "end_time");

				// Keyed by loginbonus_id. A repeated ID makes Add throw.
				dicInfos.Add (info.loginbonus_id, info);
			}
			GameManager.getInstance.master.dicLoginBonusInfo = dicInfos;
		}

		/// <summary> 
		/// ログインボーナス報酬マスター
		/// </summary> 
		public static void LoadLoginBonusRewordMaster ()
		{
			var fileName = "Data/login_bonus_reword";

			LoadLoginBonusRewordMasterMain (readTSVFromResource (fileName));
		}
		public static void LoadLoginBonusRewordMasterMain (string tsv)
		{
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			// A single MasterLoginBonusRewordInfo receives every row. Each reward is passed to its
			// Add method together with its loginbonus_id, and how rows are organized per bonus is
			// up to that type.
			MasterLoginBonusRewordInfo info = new MasterLoginBonusRewordInfo ();

			for (int i = 1; i < csvDatas.Count; i++) {
				string loginbonus_id = getValue_str (csvDatas, keys, i, "loginbonus_id");

				MasterLoginBonusRewordInfo.LoginBonusReword reword = new MasterLoginBonusRewordInfo.LoginBonusReword ();

				reword.m_login_cnt = getValue_int (csvDatas, keys, i, "login_cnt");
				reword.m_item_category = getValue_int (csvDatas, keys, i, "item_category");
				reword.m_item_id = getValue_str (csvDatas, keys, i, "item_id");
				reword.m_num =  getValue_int (csvDatas, keys, i, "num");
				reword.m_gift_flg =  getValue_bool (csvDatas, keys, i, "gift_flg");

				info.Add (loginbonus_id, reword);

			}
			GameManager.getInstance.master.loginBonusRewordInfo = info;
		}

		/// <summary> 
		/// ヘルプカテゴリーマスター
		/// </summary> 
		public static void LoadHelpCategoryMasterMain (string tsv)
		{
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<int, MasterHelpCategoryInfo> dicInfos = new Dictionary<int, MasterHelpCategoryInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterHelpCategoryInfo info = new MasterHelpCategoryInfo ();

				info.help_category_no = getValue_int (csvDatas, keys, i, "help_category_no");
				info.desc = getValue_str (csvDatas, keys, i, "desc");
				info.disp_order = getValue_int (csvDatas, keys, i, "disp_order");
				info.start_time = getValue_datetime (csvDatas, keys, i, "start_time");
				info.end_time = getValue_datetime (csvDatas, keys, i, "end_time");

				// Keyed by the integer help_category_no. A repeated number makes Add throw.
				dicInfos.Add (info.help_category_no, info);
			}

			GameManager.getInstance.master.dicHelpCategoryInfo = dicInfos;
		}

		/// <summary> 
		/// ヘルプ詳細マスター
		/// </summary> 
		public static void LoadHelpDetailMasterMain (string tsv)
		{
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterHelpDetailInfo> dicInfos = new Dictionary<string, MasterHelpDetailInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterHelpDetailInfo info = new MasterHelpDetailInfo ();

				info.help_category_no = getValue_int (csvDatas, keys, i, "help_category_no");
				// help_detail_no is a string and serves as the key. help_category_no is stored as
				// an int, the same type the category table uses as its key.
				info.help_detail_no = getValue_str (csvDatas, keys, i, "help_detail_no");
				info.desc = getValue_str (csvDatas, keys, i, "desc");
				info.disp_order = getValue_int (csvDatas, keys, i, "disp_order");
				info.contents = getValue_str (csvDatas, keys, i, "contents");
				info.start_time = getValue_datetime (csvDatas, keys, i, "start_time");
				info.end_time = getValue_datetime (csvDatas, keys, i, "end_time");

				dicInfos.Add (info.help_detail_no, info);
			}

			GameManager.getInstance.master.dicHelpDetailInfo = dicInfos;
		}
		/// <summary>
		/// アドベンチャーチャプター
		/// </summary>
		public static void LoadAdvChapterMaster(string fname = "Data/m_chapter")
		{
			LoadAdvChapterMasterMain(readTSVFromResource(fname));
		}
		public static void LoadAdvChapterMasterMain ( string tsv ) {
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterAdvChapterInfo> dicInfos = new Dictionary<string, MasterAdvChapterInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterAdvChapterInfo info = new MasterAdvChapterInfo ();

				info.chapter_id  = getValue_str (csvDatas, keys, i, "chapter_id");
				// category_no is read as an int and converted to the nested StoryCategoryNo enum.
				info.category_no = getValue_enum<MasterAdvChapterInfo.StoryCategoryNo>(csvDatas, keys, i, "category_no");
				info.category_title = getValue_str (csvDatas, keys, i, "category_title");
				info.chapter_no  = getValue_int (csvDatas, keys, i, "chapter_no");
				info.chapter_title = getValue_str (csvDatas, keys, i, "chapter_title");

				// Keyed by chapter_id. A repeated ID makes Add throw.
				dicInfos.Add (info.chapter_id, info);
			}

			GameManager.getInstance.master.dicAdvChapterInfo = dicInfos;
		}

		/// <summary>
		/// アドベンチャーセクション
		/// </summary>
		public static void LoadAdvSectionMaster(string fname = "Data/m_section")
		{
			LoadAdvSectionMasterMain(readTSVFromResource(fname));
		}
		public static void LoadAdvSectionMasterMain ( string tsv ) {
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

			Dictionary<string, MasterAdvSectionInfo> dicInfos = new Dictionary<string, MasterAdvSectionInfo> ();

			for (int i = 1; i < csvDatas.Count; i++) {
				MasterAdvSectionInfo info = new MasterAdvSectionInfo ();

				info.section_id  = getValue_str (csvDatas, keys, i, "section_id");
				info.chapter_id = getValue_str (csvDatas, keys, i, "chapter_id");
				info.section_no  = getValue_int (csvDatas, keys, i, "section_no");
				info.section_title = getValue_str (csvDatas, keys, i, "section_title");
				// Both section date columns are kept as raw strings, not parsed as DateTime.
				info.section_date_jp = getValue_str (csvDatas, keys, i, "section_date_jp");
				info.section_date = getValue_str (csvDatas, keys, i, "section_date");

				dicInfos.Add (info.section_id, info);
			}

			GameManager.getInstance.master.dicAdvSectionInfo = dicInfos;
		}

		/// <summary>
		/// アドベンチャーエピソード
		/// </summary>
		public static void LoadAdvEpisodeMaster(string fname = "Data/m_episode")
		{
			LoadAdvEpisodeMasterMain(readTSVFromResource(fname));
		}
        public static void LoadAdvEpisodeMasterMain ( string tsv ) { 
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);

            Dictionary<string, MasterAdvEpisodeInfo> dicInfos = new Dictionary<string, MasterAdvEpisodeInfo>();
            for (int i = 1; i < csvDatas.Count; i++) {
                MasterAdvEpisodeInfo info = new MasterAdvEpisodeInfo ();

				info.episode_id              = getValue_str (csvDatas, keys, i, "episode_id");
				info.chapter_id              = getValue_str (csvDatas, keys, i, "chapter_id");
				info.section_id              = getValue_str (csvDatas, keys, i, "section_id");
				info.episode_no              = getValue_int (csvDatas, keys, i, "episode_no");
                info.episode_title           = getValue_str (csvDatas, keys, i, "episode_title");
				info.episode_date_jp         = getValue_str (csvDatas, keys, i, "episode_date_jp");
				info.episode_date            = getValue_str (csvDatas, keys, i, "episode_date");
				info.scenario_1              = getValue_str (csvDatas, keys, i, "scenario_1");
				info.battle_setting          = getValue_str (csvDatas, keys, i, "battle_setting");
				info.scenario_2              = getValue_str (csvDatas, keys, i, "scenario_2");
				info.cost                    = getValue_int (csvDatas, keys, i, "cost");
				info.difficulty              = getValue_int (csvDatas, keys, i, "difficulty");
				info.reward_set_id           = getValue_str (csvDatas, keys, i, "reward_set_id");
				info.first_reward_set_id     = getValue_str (csvDatas, keys, i, "first_reward_set_id");
				info.ep_mission_set_id       = getValue_str (csvDatas, keys, i, "ep_mission_set_id");
				info.mission_id1             = getValue_int (csvDatas, keys, i, "mission_id1");
				info.mission_id2             = getValue_int (csvDatas, keys, i, "mission_id2");
				info.mission_id3             = getValue_int (csvDatas, keys, i, "mission_id3");
				info.user_exp                = getValue_int (csvDatas, keys, i, "user_exp");
				info.hero_exp                = getValue_int (csvDatas, keys, i, "hero_exp");
				info.kizuna_exp              = getValue_int (csvDatas, keys, i, "kizuna_exp");
				info.challengable_count      = getValue_int (csvDatas, keys, i, "challengable_count");
				// open_cond_type is read as an int and converted to the nested OpenCondType enum.
				// open_cond_id stays a string.
				info.open_cond_type          = getValue_enum<MasterAdvEpisodeInfo.OpenCondType>(csvDatas, keys, i, "open_cond_type");
				info.open_cond_id            = getValue_str (csvDatas, keys, i, "open_cond_id");
				info.appear_with_closed      = getValue_bool (csvDatas, keys, i, "appear_with_closed");
				info.dow_limitation          = getValue_int (csvDatas, keys, i, "dow_limitation");
                // Absent start_time or open_time gives DateTime.MinValue, the same as new
                // DateTime(). Absent end_time, challenge_end_time or close_time gives
                // DateTime.MaxValue, so a missing end column leaves that side of the window at the
                // latest representable time.
                info.start_time              = getValue_datetime (csvDatas, keys, i, "start_time", System.DateTime.MinValue);
                info.end_time                = getValue_datetime (csvDatas, keys, i, "end_time", System.DateTime.MaxValue);
                info.challenge_end_time      = getValue_datetime (csvDatas, keys, i, "challenge_end_time", System.DateTime.MaxValue);
                info.open_time               = getValue_datetime (csvDatas, keys, i, "open_time", System.DateTime.MinValue);
                info.close_time              = getValue_datetime (csvDatas, keys, i, "close_time", System.DateTime.MaxValue);

				// Keyed by episode_id. A repeated ID makes Add throw and stops the load.
				dicInfos.Add (info.episode_id, info);
			}
			
			GameManager.getInstance.master.dicAdvEpisodeInfo = dicInfos;
		}

		/// <summary>
		/// ミッションマスター
		/// </summary>
		public static void LoadMissionMaster(string fname = "Data/m_mission")
		{
			LoadMissionMasterMain(readTSVFromResource(fname));
		}
		public static void LoadMissionMasterMain ( string tsv ) {
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);
            Dictionary<int, MasterMissionInfo> dicInfos = new Dictionary<int, MasterMissionInfo>();
            for (int i = 1; i < csvDatas.Count; i++) {
                MasterMissionInfo info = new MasterMissionInfo ();

				info.missionID               = getValue_int (csvDatas, keys, i, "mission_id");
				info.missionType             = getValue_int (csvDatas, keys, i, "mission_type");
				info.missionValue1           = getValue_str (csvDatas, keys, i, "mission_value1");
				info.missionValue2           = getValue_str (csvDatas, keys, i, "mission_value2");
				info.missionValue3           = getValue_str (csvDatas, keys, i, "mission_value3");
				info.missionDesc             = getValue_str (csvDatas, keys, i, "mission_desc");

				// Keyed by the integer mission_id. A repeated ID, or two rows lacking the column
				// (both 0), makes Add throw.
				dicInfos.Add (info.missionID, info);
			}

			GameManager.getInstance.master.dicMissionInfo = dicInfos;
		}

		/// <summary>
		/// 報酬マスター
		/// </summary>
		public static void LoadRewardMaster(string fname = "Data/m_reward")
		{
			LoadRewardMasterMain(readTSVFromResource(fname));
		}
		public static void LoadRewardMasterMain ( string tsv ) {
			List<string[]> csvDatas = loadTSV (tsv);
			Dictionary<string, int> keys = new Dictionary<string, int> ();

			keys = createKeys (csvDatas [0]);
			// Two-level map from reward_id to a map from index to row. All rows that share a
			// reward_id fill one inner dictionary.
			Dictionary<string, Dictionary<int, MasterRewardInfo>> dicInfos = new Dictionary<string, Dictionary<int, MasterRewardInfo>>();

            for (int i = 1; i < csvDatas.Count; i++) {
                MasterRewardInfo info = new MasterRewardInfo ();

				info.reward_id               = getValue_str (csvDatas, keys, i, "reward_id");
				info.index                   = getValue_int (csvDatas, keys, i, "index");
                info.disp_item_category      = getValue_enum<ITEMCATEGORY>(csvDatas, keys, i, "disp_item_category");
				info.disp_item_id            = getValue_str (csvDatas, keys, i, "disp_item_id");
				info.disp_item_num           = getValue_int (csvDatas, keys, i, "disp_item_num");
			
                // A repeated index within one reward_id throws from the inner Add. The same index
                // under different reward_ids is allowed.
                if (dicInfos.ContainsKey(info.reward_id)) {
                    dicInfos[info.reward_id].Add(info.index, info);
                }
                else {
                    dicInfos.Add(info.reward_id, new Dictionary<int, MasterRewardInfo>() { { info.index, info } });
                }
            }

			GameManager.getInstance.master.dicRewardInfo = dicInfos;
		}

        /// <summary>
        /// キー作成
        /// </summary>
        public static Dictionary<string,int> createKeys ( string[] keys )
        {
            // Maps each header cell to its zero-based column index. For example, a header of id,
            // name, rarity gives id → 0, name → 1, rarity → 2.
            Dictionary<string,int> ret = new Dictionary<string,int>();

            for ( int i = 0 ; i < keys.Length ; i++ )
            {
                // A column name that appears twice makes Add throw, so duplicate headers fail the
                // whole table before any row is read.
                ret.Add ( keys[i] , i );
            }
            return ret;
        }

		/// <summary>
		/// チェック
		/// </summary>
		private static bool rowCheck( List<string[]> loadText , Dictionary<string,int> keys , int index , string key )
		{
			// Rejects a row index past the end of the table.
			if (loadText.Count <= index) {
				return false;
			}

			// Rejects a column name that is not in the header. This is what lets every getter
			// treat a missing column as "use the default".
			if (keys.ContainsKey (key) == false) {
				return false;
			}

			// Rejects a row too short to reach the column, which happens when a line ends before
			// its last cells. For example, a row of 3 cells asked for column index 5 returns
			// false.
			if (loadText[index].Length <= keys[key]) {
				return false;
			}

			// Only when all three checks pass is it valid to index loadText[index][keys[key]].
			return true;
		}

        /// <summary>
        /// int型取得
        /// </summary>
        public static int getValue_int (List<string[]> loadText, Dictionary<string, int> keys, int index , string key , int defaultVal = 0)
        {
			// When rowCheck fails, defaultVal is returned outright. Otherwise the cell and the
			// same default are passed to Util.TryParseToInt, so a missing row or column always
			// yields the default.
			return rowCheck ( loadText , keys , index , key ) ? 
                Util.TryParseToInt(loadText [index][keys [key]],defaultVal) : defaultVal;
		}


		/// <summary>
		/// long型取得
		/// </summary>
		public static long getValue_long (List<string[]> loadText, Dictionary<string, int> keys, int index , string key , long defaultVal = 0)
		{
			// Same pattern as getValue_int, using Util.TryParseToLong for columns that need the
			// long range.
			return rowCheck ( loadText , keys , index , key ) ? 
				Util.TryParseToLong(loadText [index][keys [key]],defaultVal) : defaultVal;
		}

        /// <summary>
        /// string型取得
        /// </summary>
        public static string getValue_str (List<string[]> loadText, Dictionary<string, int> keys, int index, string key, string defaultVal = "")
        {
            // Null or empty cells are treated like missing ones and yield defaultVal. An empty
            // string comes back only when the default is itself empty.
            return rowCheck ( loadText , keys , index , key ) ? 
                (string.IsNullOrEmpty(loadText [index][keys [key]] ) ? defaultVal : loadText [index][keys [key]]) : defaultVal;
		}

        /// <summary>
        /// bool型取得
        /// </summary>
		public static bool getValue_bool (List<string[]> loadText, Dictionary<string, int> keys, int index, string key, bool defaultVal = false)
        {
			// Same pattern as getValue_int, passing the cell and default to Util.TryParseToBool.
			return rowCheck ( loadText , keys , index , key ) ? 
				Util.TryParseToBool(loadText [index][keys [key]],defaultVal) : defaultVal;
		}

		/// <summary>
		/// DateTime型取得
		/// </summary>
		public static DateTime getValue_datetime (List<string[]> loadText, Dictionary<string, int> keys, int index, string key, DateTime defaultVal = new DateTime())
		{
			// The default parameter new DateTime() equals DateTime.MinValue, so callers that pass
			// no default get that value for a missing row or column.
			return rowCheck ( loadText , keys , index , key ) ? 
				Util.TryParseToDateTime(loadText [index][keys [key]],defaultVal) : defaultVal;
		}

		/// <summary>
		/// enum型取得
		/// </summary>
		public static T getValue_enum<T> (List<string[]> loadText, Dictionary<string, int> keys, int index, string key, int defaultVal = 0)
		{
			// Reads the column as an int, using defaultVal as the int default, then converts it
			// with Enum.ToObject, which accepts any integer. A cell holding 100 becomes (T)100
			// whether or not T names that value. T is unconstrained, so a non-enum type makes
			// Enum.ToObject throw ArgumentException.
			return (T)Enum.ToObject(typeof(T), getValue_int(loadText, keys, index, key, defaultVal));
		}
	
		/// <summary>
		/// マスターの後読
		/// </summary>
		public static void loadMaster(string master_name, string master_tsv)
		{
			// Dispatches a table given as text by its file name. A name with no entry in
			// masterUpdateProcList leaves every master field unchanged.
			if (masterUpdateProcList.ContainsKey(master_name)) {
				// Any exception from the loader, such as a duplicate key, an empty table or a
				// missing required column, is caught and dropped. Loaders that assign their result
				// at the end keep the previous data. Loaders that install a new dictionary first
				// (user level, enemy, enemy place, enemy HQ) keep only the rows parsed before the
				// error.
				try {
					// アップデートプロセス起動
					// tsvを渡して、マスターの更新処理を呼び出し
					masterUpdateProcList [master_name] (master_tsv);
				}
                catch (Exception) {
					// 読み込みエラー・・
				}
			}
			else {
				// 読み込みエラー・・プロセスが見つかりません。
			}
		}
    }
}
