/*
 * Display model for one character entry: mostly stored values set by callers, plus a few getters
 * that read live data on every call. level, attack and force look up the user's hero by m_guid and
 * fall back to master base values or constants when no hero is found; character, jobType and cost
 * read the master record by m_characterId. Every other property returns what was last assigned.
 */
using System;
using System.Text;


namespace Lambda
{
	[System.Serializable]
	public class UserEquipCharacterInfo:DataInfoBase
	{
		private string                                 m_characterId;        //キャラマスタから紐づけする　×仕様書ではintだが、stringの可能性も
		private long                                   m_guid;               // ユーザーが持っているあるキャラのUUID
		
		private string                                 m_name;
		private string                                 m_nameKana;
		private int                                    m_charaType;          //ジョブ
		private int                                    m_skillId;            //キャラマスタスキルから紐づけする
		private string                                 m_skill;
		
		private string                                 m_skillInfo;			//キャラマスタスキルから取ってくる
		private string                                 m_weaponName;
		private string                                 m_weaponInfo;
		
		private string                                 m_protectorName;
		private string                                 m_protectorInfo;
		
		private string                                 m_accessoryName;
		private string                                 m_accessoryInfo;
		
		private int                                    m_level;
		private int                                    m_maxLevel;
		
		private int                                    m_attack;
		private int                                    m_defence;
		private int                                    m_hp;
		private int                                    m_force;
		
		private int                                    m_exp;
		private int                                    m_maxExp;
		
		private int                                    m_soulAmount;
		private int                                    m_rarity;
		
		private int								       m_friendly;
		private int                                    m_maxFriendly;     
		private int                                    m_friendlyExp;
		private int								       m_max_friendlyExp;
		
		private int                                    m_revolution;
		
		private DateTime                              m_getdate;
		private JOBTYPE                               m_jobType;
		
		private string                                m_tips;
		private bool                                  m_isSelected ;
		private UIMenuCharaDictionaryController.CHARASTATE m_state;

		private int                                    m_cost ;

		private string  					          m_illustrator ;


		/// <summary>
		/// Fetched from master on every access; attack and force check it for null before use.
		/// </summary>
		public MasterCharacterInfo character{
			get{
				return GameManager.getInstance.master.getCharacterInfo( m_characterId );
			}
		}
		
		public string characterId {
			get {
				return m_characterId;
			}
			set {
				m_characterId = value;
			}
		}

		//RarityがSRUか
		public string rarityId
		{ 
			// Drops the second character of characterId, e.g. "AB12" gives "A12"; an ID shorter
			// than two characters makes Remove throw ArgumentOutOfRangeException, and a null ID
			// throws NullReferenceException.
			get
			{ 
				StringBuilder sb = new StringBuilder();
				return sb.Append(characterId.Remove(1,1)).ToString();
			}
		}
		
		public long guid {
			get {
				return m_guid;
			}
			set {
				m_guid = value;
			}
		}
		
		public string characterName {
			get {
				return m_name;
			}
			set {
				m_name = value;
			}
		}
		
		public string characterNameKana {
			get {
				return m_nameKana;
			}
			set {
				m_nameKana = value;
			}
		}
		public int characterType {
			get {
				return m_charaType;
			}
			set {
				m_charaType = value;
			}
		}
		
		public string skill {
			get {
				return m_skill;
			}
			set {
				m_skill = value;
			}
		}
		
		public string skillInfo {
			get {
				return m_skillInfo;
			}
			set {
				m_skillInfo = value;
			}
		}
		
		public string weaponName {
			get {
				return m_weaponName;
			}
			set {
				m_weaponName = value;
			}
		}
		
		public string weaponInfo {
			get {
				return m_weaponInfo;
			}
			set {
				m_weaponInfo = value;
			}
		}
		
		public string protectorName {
			get {
				return m_protectorName;
			}
			set {
				m_protectorName = value;
			}
		}
		
		public string protectorInfo {
			get {
				return m_protectorInfo;
			}
			set {
				m_protectorInfo = value;
			}
		}
		
		public string accessoryName {
			get {
				return m_accessoryName;
			}
			set {
				m_accessoryName = value;
			}
		}
		
		public string accessoryInfo {
			get {
				return m_accessoryInfo;
			}
			set {
				m_accessoryInfo = value;
			}
		}
		
		/// <summary>
		/// Level of the owned hero with this guid, or 1 when the user has no such hero.
		/// </summary>
		public int level {
            get
            {
                HeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(m_guid);
                if (heroInfo != null)
                {
                    return heroInfo.level;
                }
                return 1;
            }
        }
		
		public int maxLevel {
			get {
				return m_maxLevel;
			}
			set {
				m_maxLevel = value;
			}
		}

		/// <summary>
		/// Prefers the owned hero's attack, which follows that hero's isFixedDatas rule, then the
		/// master baseATK, then 0.
		/// </summary>
		public int attack 
        {
            get
            {
                HeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(m_guid);
                if (heroInfo != null)
                {
                    return heroInfo.attack;
                }
				if ( character != null ) {
					return character.baseATK;
				}
				return 0;
            }
        }
		
		/// <summary>
		/// Stored value only, unlike attack and force, which are computed live.
		/// </summary>
		public int defence {
			get {
				return m_defence;
			}
			set {
				m_defence = value;
			}
		}
		
		public int hp {
			get {
				return m_hp;
			}
			set {
				m_hp = value;
			}
		}
		
		/// <summary>
		/// Same fallback chain as attack: hero force, then master baseForce, then 0.
		/// </summary>
		public int force {
            get
            {
                HeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(m_guid);
                if (heroInfo != null)
                {
                    return heroInfo.force;
                }
				if ( character != null ) {
					return character.baseForce;
				}
				return 0;
            }
        }

		
		public int exp {
			get {
				return m_exp;
			}
			set {
				m_exp = value;
			}

		}
		
		public int maxExp {
			get {
				return m_maxExp;
			}
			set {
				m_maxExp = value;
			}
		}
		
		public int soulAmount {
			get {
				return m_soulAmount;
			}
			set {
				m_soulAmount = value;
			}
		}
		
		public int rarity {
			get {
				return m_rarity;
			}
			set {
				m_rarity = value;
			}
		}
		
		/// <summary>
		/// Friendship values here are stored copies set by callers and are not linked to
		/// HeroInfo.friendshipLevel.
		/// </summary>
		public int friendly{
			get { return m_friendly;}
			set{ m_friendly = value;}
		}
		
		public int maxFriendly{
			get{return m_maxFriendly;}
			set{m_maxFriendly = value;}
		}
		
		public int friendlyExp{
			get{return m_friendlyExp;}
			set{m_friendlyExp = value;}
		}

		public int maxFriendlyExp{
			get{return m_max_friendlyExp;}
			set{m_max_friendlyExp = value;}
		}

		public int revolution {
			get {
				return m_revolution;
			}
			set {
				m_revolution = value;
			}
		}

		private bool m_isLock;
		public bool isLock
		{
			get
			{
				return m_isLock;
			}
			set
			{
				m_isLock = value;
			}
		}

		private bool m_isRevolutionIcon;
		public bool isRevolutionIcon
		{
			get
			{
				return m_isRevolutionIcon;
			}
			set
			{
				m_isRevolutionIcon = value;
			}
		}

		/// <summary>
		/// Holds the DateTime default until assigned.
		/// </summary>
		public DateTime getDate {
			get {
				return m_getdate;
			}
			set {
				m_getdate = value;
			}
		}

		public int skillId{
			get{ return m_skillId;}
			set{ m_skillId = value;}
		}

        /// <summary>
        /// Indexes dicCharacterInfo directly with no ContainsKey check, so an unknown or null
        /// characterId is left to the dictionary indexer; cost below does the same.
        /// </summary>
        public JOBTYPE jobType
        {
            get
            {
                return GameManager.getInstance.master.dicCharacterInfo[m_characterId].type;
            }
        }

		public string tips {
            get
            {
                return m_tips;
            }
            set {
				m_tips = value;
			}
		}

		public bool  isSelected {
			get {
				return  m_isSelected;
			}
			set {
				 m_isSelected = value;
			}
		}

		public UIMenuCharaDictionaryController.CHARASTATE state 
		{
			get 
			{
				return  m_state;
			}
			set 
			{
				m_state = value;
			}
		}
		
		/// <summary>
		/// Read from master on every call; there is no setter.
		/// </summary>
		public int cost
		{ 
			get
			{ 
				return GameManager.getInstance.master.dicCharacterInfo[m_characterId].activateCost;
			}
		}

		public string illustrator
		{
			get { return m_illustrator; }
			set { m_illustrator = value; }
		}
	}
}
