/*
 * Describes one character entry in a dictionary screen. It stores only an ID, a registration state
 * and a selection flag, and works out everything else when asked. The highest owned level comes
 * from scanning the user's hero list. Rarity, sex, job type, cost, name, description and skill
 * text are all read through the master character table, keyed by the stored ID. Nothing is cached,
 * so each property read repeats its lookup against the current GameManager data.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.Text;

namespace Lambda
{
    /// <summary>
    /// 図鑑武将情報.
    /// </summary>
    [Serializable]
    public class DictionaryCharacterInfo : DataInfoBase
    {
        string m_characterID;
        UIMenuCharaDictionaryController.CHARASTATE m_charaState;
        bool m_isSelected;

        /// <summary>
        /// Instances start with a placeholder ID and the UNK state until a caller assigns real
        /// values.
        /// </summary>
        public DictionaryCharacterInfo()
        {
            m_characterID = "unknown";
            m_charaState = UIMenuCharaDictionaryController.CHARASTATE.UNK;
            m_isSelected = false;
        }

        /// <summary>
        /// 武将ID.
        /// </summary>
        public string characterID
        {
            get { return m_characterID; }
            set { m_characterID = value; }
        }

        /// <summary>
        /// 図鑑登録状態.
        /// </summary>
        public UIMenuCharaDictionaryController.CHARASTATE charaState
        {
            get { return m_charaState; }
            set { m_charaState = value; }
        }

        /// <summary>
        /// 選択状態.
        /// </summary>
        public bool isSelected
        {
            get { return m_isSelected; }
            set { m_isSelected = value; }
        }

        /// <summary>
        /// 所属している最高レベルの将魂情報を取得.
        /// </summary>
        public int level
        {
            get
            {
                // 該当する武将IDの将魂情報を全て抜き出し、レベル順にソートしたものの最初の要素が武将の最高レベル
                HeroInfo firstHero = GameManager.getInstance.user.userHeroInfo.heros
                    .Where(y => y.characterID.ToString() == characterID)
                    .OrderByDescending(z => z.level)
                    .FirstOrDefault();
                // FirstOrDefault gives null when the user owns no hero with this ID, and the type
                // test is false for null, so that case falls through to 0. With owned levels 3, 12
                // and 7 for this ID, the descending sort puts 12 first and 12 is returned.
                if (firstHero is HeroInfo)
                {
                    return firstHero.level;
                }
                return 0;
            }
        }

        /// <summary>
        /// 武将マスタ情報.
        /// </summary>
        public MasterCharacterInfo character
        {
            get
            {
                // Every master-backed property below goes through this indexer: rarity, sex,
                // jobType, cost, name, desc and both skill properties. All of them therefore need
                // characterID to be a key of dicCharacterInfo.
                return GameManager.getInstance.master.dicCharacterInfo[characterID];
            }
        }

        /// <summary>
        /// レアリティ.
        /// </summary>
        public int rarity
        {
            get { return character.rarity; }
        }

        /// <summary>
        /// 性別.
        /// </summary>
        public HEROSEXTYPE sex
        {
            get { return character.sex; }
        }

        /// <summary>
        /// 兵種.
        /// </summary>
        public JOBTYPE jobType
        {
            get { return character.type; }
        }

        /// <summary>
        /// 基礎兵種.
        /// </summary>
        public JOBTYPE baseJobType
        {
            // Returns a constant without consulting the master entry, so every character reports
            // the same base job type whatever its jobType is.
            get { return JOBTYPE.ASHIGARU; }
        }

        /// <summary>
        /// 武将戦力コスト.
        /// </summary>
        public int cost
        {
            get { return character.activateCost; }
        }

        /// <summary>
        /// 武将名.
        /// </summary>
        public string name
        {
            get { return character.name1; }
        }

        /// <summary>
        /// 武将のスキル名を返す
        /// </summary>
        public string skillName
        {
            get
            {
                // The key is checked first so that a character whose skillID has no skill master
                // entry gets the fixed fallback text instead of reaching the indexer below.
                if (!GameManager.getInstance.master.dicSkillInfo.ContainsKey(character.skillID))
                {
                    return "なし";
                }
                return GameManager.getInstance.master.dicSkillInfo[character.skillID].skillName;
            }
        }
        /// <summary>
        /// 武将のスキル情報
        /// </summary>
        public string skillInfo
        {
            get
            {
                // Same guard as skillName, but a missing skill gives an empty string instead of
                // the fallback text.
                if (!GameManager.getInstance.master.dicSkillInfo.ContainsKey(character.skillID))
                {
                    return string.Empty;
                }
                return GameManager.getInstance.master.dicSkillInfo[character.skillID].skillName;
            }
        }
        /// <summary>
        /// 説明文.
        /// </summary>
        public string desc
        {
            get { return character.desc; }
        }

        /// <summary>
        /// レアリティ印字用の武将ID（武将IDから2文字目を取り除く）
        /// </summary>
        public string rarityId
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                // Remove(1, 1) drops the character at index 1, so an ID "A1B2" becomes "AB2". The
                // ID needs at least two characters, or Remove throws ArgumentOutOfRangeException.
                return builder.Append(m_characterID.Remove(1, 1)).ToString();
            }
        }
    }
}
