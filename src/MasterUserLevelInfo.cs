/*
 * Holds the limits and the castle and fort stats for one user level as Unity-serialized private
 * fields. Each field is exposed through a get/set property that stores values unchanged. Nothing
 * here links one level to another or checks ranges, so zero or negative values are kept as given.
 */
namespace Lambda
{
	/**
	 * ユーザーレベル情報
	 */
	public class MasterUserLevelInfo
	{
		/////////// インスタンス変数 ///////////
		[UnityEngine.SerializeField] private int    _level;                          //!< レベル
		[UnityEngine.SerializeField] private int    _exp;                            //!< 経験値
		[UnityEngine.SerializeField] private int    _stamina; 	                     	//!< スタミナ
		[UnityEngine.SerializeField] private int    _haveHero;                       //!< 上限持ち武将
		[UnityEngine.SerializeField] private int    _haveEquipment;                  //!< 上限装備品
		[UnityEngine.SerializeField] private int    _friend; 	                    //!< フレンド最大数
		/// <summary>
		/// Castle and fort each carry their own HP and attack pair, exposed through the capitalized
		/// properties castleHP, castleATK, fortHP and fortATK.
		/// </summary>
		[UnityEngine.SerializeField] private int    _castleHp;                       //!< 城HP
		[UnityEngine.SerializeField] private int    _castleAtk;                      //!< 城の攻撃力
		[UnityEngine.SerializeField] private int    _fortHp;                         //!< 砦HP
		[UnityEngine.SerializeField] private int    _fortAtk;                        //!< 砦の攻撃力
		/// <summary>
		/// Exposed as next. No member of this class reads or derives it, so it changes only through
		/// the setter or serialization.
		/// </summary>
		[UnityEngine.SerializeField] private bool   _next;

		/**
		 * コンストラクタ
		 */
		public MasterUserLevelInfo()
		{
		}
		/**
		 * レベル
		 */
		public int level
		{
			set { _level = value; }
			get { return _level; }
		}
		/**
		 * 経験値
		 */
		public int exp
		{
			set { _exp = value; }
			get { return _exp; }
		}
		/**
		 * スタミナ
		 */
		public int stamina
		{
			set { _stamina = value; }
			get { return _stamina; }
		}
		/**
		 * 上限持ち武将
		 */
		public int haveHero
		{
			set { _haveHero = value; }
			get { return _haveHero; }
		}
		/**
		 * 上限装備品
		 */
		public int haveEquipment
		{
			set { _haveEquipment = value; }
			get { return _haveEquipment; }
		}
		/**
		 * フレンド最大数
		 */
		public int friend
		{
			set { _friend = value; }
			get { return _friend; }
		}

		/**
		 * 城HP
		 */
		public int castleHP
		{
			set { _castleHp = value; }
			get { return _castleHp; }
		}

		/**
		 * 城攻撃力
		 */
		public int castleATK
		{
			set { _castleAtk = value; }
			get { return _castleAtk; }
		}

		/**
		 * 砦HP
		 */
		public int fortHP
		{
			set { _fortHp = value; }
			get { return _fortHp; }
		}
		
		/**
		 * 砦攻撃力
		 */
		public int fortATK
		{
			set { _fortAtk = value; }
			get { return _fortAtk; }
		}

		/**
		 * next
		 */
		public bool next
		{
			set { _next = value; }
			get { return _next; }
		}
	}
}
