using System.Collections.Generic;

namespace Lambda
{
	/// <summary>
	/// 武将マスター情報（m_hero の1行）
	/// Serializable so that the fixed squads of the debug ScriptableObjects (BattleSquadDatas) can hold
	/// rows of this class.
	/// </summary>
	[System.Serializable]
	public class MasterCharacterInfo
	{
		/// <summary>武将ID</summary>
		[UnityEngine.SerializeField] private string m_characterID = string.Empty;
		/// <summary>武将名（フルネーム）</summary>
		[UnityEngine.SerializeField] private string m_name1 = string.Empty;
		/// <summary>武将名（本名）</summary>
		[UnityEngine.SerializeField] private string m_name2 = string.Empty;
		/// <summary>武将名（略称）</summary>
		[UnityEngine.SerializeField] private string m_name3 = string.Empty;
		/// <summary>読み仮名</summary>
		[UnityEngine.SerializeField] private string m_ruby = string.Empty;
		/// <summary>説明</summary>
		[UnityEngine.SerializeField] private string m_desc = string.Empty;
		/// <summary>人格ID</summary>
		[UnityEngine.SerializeField] private string m_persona = string.Empty;
		/// <summary>ピックアップフレーバー</summary>
		[UnityEngine.SerializeField] private string m_pickup_flaver = string.Empty;
		/// <summary>兵種</summary>
		[UnityEngine.SerializeField] private JOBTYPE m_type;
		/// <summary>レアリティ</summary>
		[UnityEngine.SerializeField] private int m_rarity;
		/// <summary>性別</summary>
		[UnityEngine.SerializeField] private HEROSEXTYPE m_sex;
		/// <summary>出身地</summary>
		[UnityEngine.SerializeField] private AREAID m_area;
		/// <summary>奥義ID</summary>
		[UnityEngine.SerializeField] private string m_skillID = string.Empty;
		/// <summary>出陣コスト</summary>
		[UnityEngine.SerializeField] private int m_activateCost;
		/// <summary>攻撃力（Lv1）</summary>
		[UnityEngine.SerializeField] private int m_baseATK;
		/// <summary>防御力（Lv1）</summary>
		[UnityEngine.SerializeField] private int m_baseDEF;
		/// <summary>武力（Lv1）</summary>
		[UnityEngine.SerializeField] private int m_baseForce;
		/// <summary>武将化に必要な将魂の数</summary>
		[UnityEngine.SerializeField] private int m_need_piece;
		/// <summary>主君ID</summary>
		[UnityEngine.SerializeField] private int m_lord;
		/// <summary>アバターID</summary>
		[UnityEngine.SerializeField] private int m_avatar_id;
		/// <summary>経験値テーブルID</summary>
		[UnityEngine.SerializeField] private int m_exp_table_id;
		/// <summary>絆経験値テーブルID</summary>
		[UnityEngine.SerializeField] private int m_kizuna_exp_table_id;
		/// <summary>図鑑表示フラグ</summary>
		[UnityEngine.SerializeField] private bool m_book_flg;

		/// <summary>コンストラクタ</summary>
		public MasterCharacterInfo ()
		{
		}

		/// <summary>
		/// 武将ID
		/// </summary>
		public string characterID
		{
			get	{ return m_characterID; }
			set	{ m_characterID = value; }
		}

		/// <summary>
		/// 武将名（フルネーム）
		/// </summary>
		public string name1
		{
			get	{ return m_name1; }
			set	{ m_name1 = value; }
		}

		/// <summary>
		/// 武将名（本名）
		/// </summary>
		public string name2
		{
			get	{ return m_name2; }
			set	{ m_name2 = value; }
		}

		/// <summary>
		/// 武将名（略称）
		/// </summary>
		public string name3
		{
			get	{ return m_name3; }
			set	{ m_name3 = value; }
		}

		/// <summary>
		/// 読み仮名
		/// </summary>
		public string ruby
		{
			get	{ return m_ruby; }
			set	{ m_ruby = value; }
		}

		/// <summary>
		/// 説明
		/// </summary>
		public string desc
		{
			get	{ return m_desc; }
			set	{ m_desc = value; }
		}

		/// <summary>
		/// 人格ID
		/// </summary>
		public string persona
		{
			get	{ return m_persona; }
			set	{ m_persona = value; }
		}

		/// <summary>
		/// ピックアップフレーバー
		/// </summary>
		public string pickup_flaver
		{
			get	{ return m_pickup_flaver; }
			set	{ m_pickup_flaver = value; }
		}

		/// <summary>
		/// 兵種
		/// </summary>
		public JOBTYPE type
		{
			get	{ return m_type; }
			set	{ m_type = value; }
		}

		/// <summary>
		/// レアリティ
		/// </summary>
		public int rarity
		{
			get	{ return m_rarity; }
			set	{ m_rarity = value; }
		}

		/// <summary>
		/// 性別
		/// </summary>
		public HEROSEXTYPE sex
		{
			get	{ return m_sex; }
			set	{ m_sex = value; }
		}

		/// <summary>
		/// 出身地
		/// </summary>
		public AREAID area
		{
			get	{ return m_area; }
			set	{ m_area = value; }
		}

		/// <summary>
		/// 奥義ID
		/// </summary>
		public string skillID
		{
			get	{ return m_skillID; }
			set	{ m_skillID = value; }
		}

		/// <summary>
		/// 出陣コスト
		/// </summary>
		public int activateCost
		{
			get	{ return m_activateCost; }
			set	{ m_activateCost = value; }
		}

		/// <summary>
		/// 攻撃力（Lv1）
		/// Level 1 value; MasterGameInfo grows it by level and applies the job rates.
		/// </summary>
		public int baseATK
		{
			get	{ return m_baseATK; }
			set	{ m_baseATK = value; }
		}

		/// <summary>
		/// 防御力（Lv1）
		/// </summary>
		public int baseDEF
		{
			get	{ return m_baseDEF; }
			set	{ m_baseDEF = value; }
		}

		/// <summary>
		/// 武力（Lv1）
		/// </summary>
		public int baseForce
		{
			get	{ return m_baseForce; }
			set	{ m_baseForce = value; }
		}

		/// <summary>
		/// 武将化に必要な将魂の数
		/// </summary>
		public int need_piece
		{
			get	{ return m_need_piece; }
			set	{ m_need_piece = value; }
		}

		/// <summary>
		/// 主君ID
		/// </summary>
		public int lord
		{
			get	{ return m_lord; }
			set	{ m_lord = value; }
		}

		/// <summary>
		/// アバターID
		/// </summary>
		public int avatar_id
		{
			get	{ return m_avatar_id; }
			set	{ m_avatar_id = value; }
		}

		/// <summary>
		/// 経験値テーブルID
		/// Rows of MasterGameInfo.listHeroExpTable with this exp_table_id give the level curve.
		/// </summary>
		public int exp_table_id
		{
			get	{ return m_exp_table_id; }
			set	{ m_exp_table_id = value; }
		}

		/// <summary>
		/// 絆経験値テーブルID
		/// </summary>
		public int kizuna_exp_table_id
		{
			get	{ return m_kizuna_exp_table_id; }
			set	{ m_kizuna_exp_table_id = value; }
		}

		/// <summary>
		/// 図鑑表示フラグ
		/// </summary>
		public bool book_flg
		{
			get	{ return m_book_flg; }
			set	{ m_book_flg = value; }
		}

		/// <summary>
		/// 出身地名
		/// Derived from area; empty for an area with no name (NONE or an undefined number).
		/// </summary>
		public string area_string
		{
			get
			{
				string areaName;
				return m_area != AREAID.NONE && LambdaCommon.dicAreaName.TryGetValue(m_area, out areaName) ? areaName : string.Empty;
			}
		}
	}
}
