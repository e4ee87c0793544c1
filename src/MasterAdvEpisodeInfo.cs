/*
 * Holds one exploration-event episode's master-data row: the IDs that tie it to a chapter and
 * section, its scenario and battle references, AP cost, difficulty, reward sets, three mission
 * IDs, experience gains, unlock condition and five time bounds. Every property is a plain get/set
 * over a private field with no validation or conversion, so an instance carries exactly what a
 * caller assigns. GetMissionIds gathers the three mission fields into one array. The nested
 * OpenCondType enum gives the value set for open_cond_type, and the static dicDayOfTheWeek table
 * turns Japanese weekday names into integers.
 */
using System;
using System.Collections.Generic;

namespace Lambda
{
	/// <summary>
	/// 探索イベントのエピソード詳細情報（探索中に表示するもの</summary>
	public class MasterAdvEpisodeInfo
	{
		/// <summary>エピソードのID</summary>
		private string m_episode_id;
		/// <summary>進行度上限IDのID</summary>
		private string m_chapter_id;
		/// <summary>進行度下限IDのID</summary>
		private string m_section_id;
		/// <summary>エピソード番号</summary>
		private int m_episode_no;
		/// <summary>エピソード名</summary>
		private string m_episode_title;
		/// <summary>エピソード日付(日本時間)</summary>
		private string m_episode_date_jp;
		/// <summary>エピソード日付</summary>
		private string m_episode_date;
		/// <summary>シナリオ1</summary>
		private string m_scenario_1;
		/// <summary>バトルデータ</summary>
		private string m_battle_setting;
		/// <summary>シナリオ2</summary>
		private string m_scenario_2;
		/// <summary>消費AP</summary>
		private int m_cost;
		/// <summary>難易度</summary>
		private int m_difficulty;
		/// <summary>報酬セット（初回以後）</summary>
		private string m_reward_set_id;
		/// <summary>報酬セット（初回のみ）</summary>
		private string m_first_reward_set_id;
		/// <summary>探索ミッションセットID</summary>
		private string m_ep_mission_set_id;
		/// <summary>探索ミッションID１</summary>
		private int m_mission_id1;
		/// <summary>探索ミッションID２</summary>
		private int m_mission_id2;
		/// <summary>探索ミッションID３</summary>
		private int m_mission_id3;
		/// <summary>増えるプレイヤー経験値</summary>
		private int m_user_exp;
		/// <summary>増える英雄の経験値</summary>
		private int m_hero_exp;
		/// <summary>増える絆経験値</summary>
		private int m_kizuna_exp;
		/// <summary>挑戦可能回数</summary>
		private int m_challengable_count;
		/// <summary>解放条件タイプ</summary>
		private OpenCondType m_open_cond_type;
		/// <summary>解放条件ID</summary>
		private string m_open_cond_id;
		/// <summary>探索中表示タイプ（探索終了後）</summary>
		private bool m_appear_with_closed;
		/// <summary>探索曜日制限</summary>
		private int m_dow_limitation;
		/// <summary>表示開始日時</summary>
		private System.DateTime m_start_time;
		/// <summary>表示終了日時</summary>
		private System.DateTime m_end_time;
		/// <summary>挑戦終了日時</summary>
		private System.DateTime m_challenge_end_time;
		/// <summary>探索開始日時</summary>
		private System.DateTime m_open_time;
		/// <summary>探索終了日時</summary>
		private System.DateTime m_close_time;

		/// <summary>探索出現曜日の日本語から数値へ変換するDictionary</summary>
		public static Dictionary<string, int> dicDayOfTheWeek = new Dictionary<string, int>
		{
			{"無制限" , -1},
			{"日",(int)DayOfWeek.Sunday},
			{"月",(int)DayOfWeek.Monday},
			{"火",(int)DayOfWeek.Tuesday},
			{"水",(int)DayOfWeek.Wednesday},
			{"木",(int)DayOfWeek.Thursday},
			{"金",(int)DayOfWeek.Friday},
			{"土",(int)DayOfWeek.Saturday},
		};

		/// <summary>コンストラクタ</summary>
		public MasterAdvEpisodeInfo ()
		{
		}
	
		/// <summary>
		/// エピソードのミッションIDをすべて返す
		/// </summary>
		/// <returns>int[] ミッションIDのリスト</returns>
		public int[] GetMissionIds()
		{
			// Builds a new three-element array on every call, always in the order mission_id1,
			// mission_id2, mission_id3. Unset slots stay 0, the int default, and are not filtered
			// out: with only mission_id1 = 5 assigned, the result is {5, 0, 0}. The ints are
			// copied into the array, so changing it leaves the fields untouched.
			return new int[]
			{
				this.m_mission_id1,
				this.m_mission_id2,
				this.m_mission_id3,
			};
		}

		public string episode_id
		{
			get { return m_episode_id; }
			set {
				m_episode_id = value;
			}
		}

		/// <summary>
		/// chapter_id and section_id use the same property names as MasterAdvSectionInfo. Here they
		/// are plain strings, and nothing in this class checks that they match any section record.
		/// </summary>
		public string chapter_id
		{
			get { return m_chapter_id; }
			set {
				m_chapter_id = value;
			}
		}

		public string section_id
		{
			get { return m_section_id; }
			set {
				m_section_id = value;
			}
		}

		public int episode_no
		{
			get { return m_episode_no; }
			set {
				m_episode_no = value;
			}
		}

		public string episode_title
		{
			get { return m_episode_title; }
			set {
				m_episode_title = value;
			}
		}

		/// <summary>
		/// Both episode dates are kept as raw strings, not DateTime, and nothing here parses or
		/// compares them.
		/// </summary>
		public string episode_date_jp
		{
			get { return m_episode_date_jp; }
			set {
				m_episode_date_jp = value;
			}
		}

		public string episode_date
		{
			get { return m_episode_date; }
			set {
				m_episode_date = value;
			}
		}

		public string scenario_1
		{
			get { return m_scenario_1; }
			set {
				m_scenario_1 = value;
			}
		}

		public string battle_setting
		{
			get { return m_battle_setting; }
			set {
				m_battle_setting = value;
			}
		}

		public string scenario_2
		{
			get { return m_scenario_2; }
			set {
				m_scenario_2 = value;
			}
		}

		/// <summary>
		/// cost and difficulty are ints with no range check, so zero or negative values pass
		/// through unchanged.
		/// </summary>
		public int cost
		{
			get { return m_cost; }
			set {
				m_cost = value;
			}
		}

		public int difficulty
		{
			get { return m_difficulty; }
			set {
				m_difficulty = value;
			}
		}

		/// <summary>
		/// The first-clear reward set and the repeat reward set are separate string IDs. This class
		/// does not choose between them.
		/// </summary>
		public string reward_set_id
		{
			get { return m_reward_set_id; }
			set {
				m_reward_set_id = value;
			}
		}

		public string first_reward_set_id
		{
			get { return m_first_reward_set_id; }
			set {
				m_first_reward_set_id = value;
			}
		}

		public string ep_mission_set_id
		{
			get { return m_ep_mission_set_id; }
			set {
				m_ep_mission_set_id = value;
			}
		}

		/// <summary>
		/// Each mission ID is also reachable through GetMissionIds, which reads these fields when
		/// it is called. Values set after a call show up only in later calls.
		/// </summary>
		public int mission_id1
		{
			get { return m_mission_id1; }
			set {
				m_mission_id1 = value;
			}
		}

		public int mission_id2
		{
			get { return m_mission_id2; }
			set {
				m_mission_id2 = value;
			}
		}

		public int mission_id3
		{
			get { return m_mission_id3; }
			set {
				m_mission_id3 = value;
			}
		}

		public int user_exp
		{
			get { return m_user_exp; }
			set {
				m_user_exp = value;
			}
		}

		public int hero_exp
		{
			get { return m_hero_exp; }
			set {
				m_hero_exp = value;
			}
		}

		public int kizuna_exp
		{
			get { return m_kizuna_exp; }
			set {
				m_kizuna_exp = value;
			}
		}

		public int challengable_count
		{
			get { return m_challengable_count; }
			set {
				m_challengable_count = value;
			}
		}

		/// <summary>
		/// OpenCondType values are not contiguous: None is -1, Episode 1, PlayerLevel 2, Bond1 to
		/// Bond5 are 101 to 105 (bond level n is 100 + n), and CANT_CHALENGE is 999. Until this is
		/// set, the field holds 0, which matches no named member and is not None.
		/// </summary>
		public OpenCondType open_cond_type
		{
			get { return m_open_cond_type; }
			set {
				m_open_cond_type = value;
			}
		}
		public string open_cond_id
		{
			get { return m_open_cond_id; }
			set
			{
				m_open_cond_id = value;
			}
		}

		/// <summary>
		/// Defaults to false until assigned.
		/// </summary>
		public bool appear_with_closed
		{
			get { return m_appear_with_closed;}
			set 
			{
				m_appear_with_closed = value;
			}
		}

		/// <summary>
		/// 探索曜日制限
		/// </summary>
		public int dow_limitation
		{
			// Stored as a plain int with no lookup or range check. dicDayOfTheWeek maps the
			// weekday characters to DayOfWeek values, Sunday 0 through Saturday 6, and its
			// no-restriction key to -1. For example, looking up "水" yields 3.
			get	{ return m_dow_limitation; }
			set 
			{
				m_dow_limitation = value; 
			}
		}

		/// <summary>
		/// 表示開始日時
		/// </summary>
		public System.DateTime start_time
		{
			// The five DateTime bounds (display start/end, challenge end, open/close) are each
			// DateTime.MinValue until assigned. No order between them is enforced here.
			get	{ return m_start_time; }
			set 
			{
				m_start_time = value; 
			}
		}

		/// <summary>
		/// 表示終了日時
		/// </summary>
		public System.DateTime end_time
		{
			get	{ return m_end_time; }
			set 
			{ 
				m_end_time = value;
			}
		}

		/// <summary>
		/// 挑戦終了日時
		/// </summary>
		public System.DateTime challenge_end_time
		{
			get	{ return m_challenge_end_time; }
			set
			{ 
				m_challenge_end_time = value;
			}
		}

		/// <summary>
		/// 探索開始日時
		/// </summary>
		public System.DateTime open_time
		{
			get	{ return m_open_time; }
			set 
			{
				m_open_time = value; 
			}
		}

		/// <summary>
		/// 探索終了日時
		/// </summary>
		public System.DateTime close_time
		{
			get	{ return m_close_time; }
			set 
			{
				m_close_time = value; 
			}
		}

		/// <summary>探索開始条件タイプ</summary>
		public enum OpenCondType
		{
			/// <summary>なし</summary>
			None = -1,
			
			/// <summary>挑戦不可</summary>
			CANT_CHALENGE = 999,
			
			/// <summary>指定エピソードの閉ざし</summary>
			Episode = 1,
			
			/// <summary>指定プレイヤーレベル到達</summary>
			PlayerLevel = 2,
			
			/// <summary>自動取得絆Lv1(初回取得)</summary>
			Bond1 = 101,
			
			/// <summary>自動取得絆Lv2(2回目取得)</summary>
			Bond2 = 102,
			
			/// <summary>自動取得絆Lv3(3回目取得)</summary>
			Bond3 = 103,
			
			/// <summary>自動取得絆Lv4(4回目取得)</summary>
			Bond4 = 104,
			
			/// <summary>自動取得絆Lv5(5回目取得)</summary>
			Bond5 = 105,
		}
	}
}
