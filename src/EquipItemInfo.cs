/*
 * Represents one owned equipment piece. Its fields carry per-piece numbers, while name,
 * description, rarity and the conversion amounts are looked up in master data by equipment ID. The
 * guid links the piece to heroes: isEquipment reports whether any of the user's heroes holds this
 * guid in the slot that matches the equipment category. The four conversion amounts query the
 * master decompose table with this piece's category and its derived rarity, so they depend on both
 * equipmentId and equipmentType being set.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace Lambda
{
    /// <summary>
    /// 装備アイテム情報.
    /// </summary>
    [Serializable]
    public class EquipItemInfo : DataInfoBase
    {
        /// <summary>
        /// UserItemIDを取得
        /// </summary>
        private long m_guid;

        /// <summary>
        /// 装備ID.
        /// </summary>
        private string m_equipmentId;

        /// <summary>
        /// 装備分類ID.
        /// </summary>
        private EQUIPMENTCATEGORY m_equipmentType;

        /// <summary>
        /// 戦力値.
        /// </summary>
        private int m_force;

        /// <summary>
        /// 攻撃.
        /// </summary>
        private int m_offence;

        /// <summary>
        /// 防御.
        /// </summary>
        private int m_defence;

        /// <summary>
        /// 攻撃速度
        /// </summary>
        private int m_atk_spd;

        /// <summary>
        /// 射程.
        /// </summary>
        private int m_range;

        /// <summary>
        /// 装備固定状態.
        /// </summary>
		private bool m_isProtect;

        /// <summary>
        /// 取得日時.
        /// </summary>
        private DateTime m_getDate;

        /// <summary>
        /// 錬成完了演出用の固定フラグ
        /// </summary>
		private bool m_isProtect2;

        /// <summary>
        /// Stored as given through the ability property; unlike name and flavorText, it is not
        /// taken from the equipment master.
        /// </summary>
        private string m_ability;

        /// <summary>
        /// 選択状態
        /// </summary>
        private bool m_isSelected;

        /// <summary>
        /// デフォルトコンストラクタ.
        /// </summary>
        public EquipItemInfo()
            : base()
        {
        }

        /// <summary>
        /// 引数付きコンストラクタ.
        /// </summary>
        public EquipItemInfo(long guid, string equipmentId, EQUIPMENTCATEGORY equipmentType, int force, int offence, int defence, int atk_spd, int range, bool isProtected)
            : base()
        {
            // The constructor fills only the stats and the protect flag. getDate stays
            // DateTime.MinValue, ability stays null, and the second protect flag and the selection
            // flag stay false until assigned.
            m_guid = guid;
            m_equipmentId = equipmentId;
            m_equipmentType = equipmentType;
            m_force = force;
            m_offence = offence;
            m_defence = defence;
            m_atk_spd = atk_spd;
            m_range = range;
            m_isProtect = isProtected;
        }

        /// <summary>
        /// UserItemIDを取得.
        /// </summary>
        public long guid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        /// <summary>
        /// 装備ID.
        /// </summary>
        public string equipmentId
        {
            get { return m_equipmentId; }
            set { m_equipmentId = value; }
        }

        /// <summary>
        /// 装備分類ID.
        /// </summary>
        public EQUIPMENTCATEGORY equipmentType
        {
            get { return m_equipmentType; }
            set { m_equipmentType = value; }
        }

        /// <summary>
        /// 戦力値.
        /// </summary>
        public int force
        {
            get { return m_force; }
            set { m_force = value; }
        }

        /// <summary>
        /// 攻撃.
        /// </summary>
		public int offence
		{
			get { return m_offence; }
			set { m_offence = value; }
		}

        /// <summary>
        /// 防御.
        /// </summary>
        public int defence
        {
            get { return m_defence; }
            set { m_defence = value; }
        }

        /// <summary>
        /// 攻撃速度
        /// </summary>
        public int atk_spd
        {
            get { return m_atk_spd; }
            set { m_atk_spd = value; }
        }

        /// <summary>
        /// 射程.
        /// </summary>
        public int range
        {
            get { return m_range; }
            set { m_range = value; }
        }

        /// <summary>
        /// 装備固定状態.
        /// </summary>
		public bool isProtect
		{
			get { return m_isProtect; }
			set { m_isProtect = value; }
		}

        /// <summary>
        /// 装備名.
        /// </summary>
        public string name
        {
            // Looks up the master entry on every access; the name is not cached on this object.
            get { return GameManager.getInstance.master.GetEquipmentInfo(equipmentId).Name; }
        }

        /// <summary>
        /// 説明.
        /// </summary>
        public string flavorText
        {
            get { return GameManager.getInstance.master.GetEquipmentInfo(equipmentId).Desc; }
        }

        /// <summary>
        /// 効果.
        /// </summary>
        public string ability
        {
            get
            {
                return m_ability;
            }
            set { m_ability = value; }
        }

        /// <summary>
        /// 錬石（鉄）換算値.
        /// </summary>
        public int reitetsuAmount
        {
            // Rarity comes from the master lookup below, so a piece with no master entry is
            // queried with rarity 0. The four amounts differ only in the item category they pass.
            get { return GameManager.getInstance.master.getDecomposeResultNum(this.equipmentType, this.rarity, ITEMCATEGORY.SPIRIT_IRON).Value; }
        }

        /// <summary>
        /// 錬石（糸）換算値.
        /// </summary>
        public int reishiAmount
        {
            get { return GameManager.getInstance.master.getDecomposeResultNum(this.equipmentType, this.rarity, ITEMCATEGORY.SPIRIT_YARN).Value; }
        }

        /// <summary>
        /// 錬石（珠）換算値.
        /// </summary>
        public int reijuAmount
        {
            get { return GameManager.getInstance.master.getDecomposeResultNum(this.equipmentType, this.rarity, ITEMCATEGORY.SPIRIT_GEM).Value; }
        }

        /// <summary>
        /// 円舞換算値.
        /// </summary>
        public int enpuAmount
        {
            get { return GameManager.getInstance.master.getDecomposeResultNum(this.equipmentType, this.rarity, ITEMCATEGORY.AMULET).Value; }
        }

        /// <summary>
        /// 錬成完了演出用の固定フラグ
        /// </summary>
		public bool isProtect2
		{
			get { return m_isProtect2; }
			set { m_isProtect2 = value; }
		}

        /// <summary>
        /// 選択フラグ
        /// </summary>
        public bool isSelected
        {
            get { return m_isSelected; }
            set { m_isSelected = value; }
        }

        /// <summary>
        /// 装備中フラグ
        /// </summary>
        public bool isEquipment
        {
            get
            {
                // Only the hero slot that matches this piece's category is compared with the guid.
                // A weapon with guid 42 counts as equipped when some hero's equipWeaponID is 42,
                // but a hero whose equipArmorID is 42 would not count.
                List<HeroInfo> heros = GameManager.getInstance.user.userHeroInfo.heros;
                switch (this.equipmentType)
                {
                    case EQUIPMENTCATEGORY.WEAPON: //武器
                        return heros.Any(n => n.equipWeaponID == m_guid);
                    case EQUIPMENTCATEGORY.PROTECTOR: //防具
                        return heros.Any(n => n.equipArmorID == m_guid);
                    case EQUIPMENTCATEGORY.ACCESSORY: //アクセサリ
                        return heros.Any(n => n.equipAccessoryID == m_guid);
                }
                // Categories other than weapon, protector and accessory are never reported as
                // equipped.
                return false;
            }
        }

        /// <summary>
        /// レアリティ.
        /// </summary>
        public int rarity
        {
            get
            {
                MasterEquipmentInfo information = GameManager.getInstance.master.GetEquipmentInfo(this.equipmentId);
                // A missing master entry gives rarity 0 rather than an exception.
                if (information == null)
                {
                    return 0;
                }
                return information.Rarity;
            }
        }

        /// <summary>
        /// 取得日時.
        /// </summary>
        public DateTime getDate
        {
            get { return m_getDate; }
            set { m_getDate = value; }
        }
    }
}
