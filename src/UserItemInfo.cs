/*
 * Holds the user's inventory lists and looks items up by itemId and equipment by guid. The three
 * equip*List properties are views over the single equipmentList, split by equipmentType: their
 * getters copy out the matching entries, and their setters swap in that category's entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lambda
{
	[Serializable]
	public class UserItemInfo
    {
        private List<EquipItemInfo> m_equipmentList;
        private List<ItemInfo> m_itemList;
		private List<EquipMaterialInfo> m_localSpecialityItemList;
		private List<EquipMaterialInfo> m_materialItemList;
		private List<EquipEnpuInfo> m_enpuItemList;

		public UserItemInfo() {
            m_equipmentList = new List<EquipItemInfo>();
			m_itemList = new List<ItemInfo>();
			m_localSpecialityItemList = new List<EquipMaterialInfo>();
			m_materialItemList = new List<EquipMaterialInfo>();
			m_enpuItemList = new List<EquipEnpuInfo>();
		}

		/// <summary>
		/// Returns the first item whose itemId matches, or null when none does.
		/// </summary>
		public ItemInfo getUserItemInfo(string itemId)
        {
			var selectInfo = m_itemList.Where(x => x.itemId == itemId);
			if (selectInfo.Any())
            {
				return selectInfo.FirstOrDefault();
			}
			return null;
		}

        public EquipItemInfo getEquipment(long userEquipmentID)
        {
            var selectInfo = equipmentList.Where(n => n.guid == userEquipmentID);
            if (selectInfo.Any())
            {
                return selectInfo.FirstOrDefault();
            }
            return null;
        }

        public List<EquipItemInfo> equipmentList
        {
            get { return m_equipmentList; }
            set { m_equipmentList = value; }
        }

        public List<ItemInfo> itemList
        {
            get { return m_itemList; }
            set { m_itemList = value; }
        }

        /// <summary>
        /// Each get builds a new list, so adding to or removing from it leaves equipmentList
        /// unchanged; write changes back through the setter.
        /// </summary>
        public List<EquipItemInfo> equipWeaponList
        {
            get { return equipmentList.Where(eq => (eq.equipmentType == EQUIPMENTCATEGORY.WEAPON)).ToList(); }
            // Removes all weapons, then appends value at the end, so [W1, P1, W2] set to [W3]
            // becomes [P1, W3]. Entries are appended whatever their equipmentType, and a null
            // value throws after the removal has already happened.
            set
            {
                equipmentList.RemoveAll(eq => (eq.equipmentType == EQUIPMENTCATEGORY.WEAPON));
                equipmentList.AddRange(value);
            }
        }

        public List<EquipItemInfo> equipProtectorList
        {
            get { return equipmentList.Where(eq => (eq.equipmentType == EQUIPMENTCATEGORY.PROTECTOR)).ToList(); }
            set
            {
                equipmentList.RemoveAll(eq => (eq.equipmentType == EQUIPMENTCATEGORY.PROTECTOR));
                equipmentList.AddRange(value);
            }
        }


        public List<EquipItemInfo> equipAccessoryList
        {
            get { return equipmentList.Where(eq => (eq.equipmentType == EQUIPMENTCATEGORY.ACCESSORY)).ToList(); }
            set
            {
                equipmentList.RemoveAll(eq => (eq.equipmentType == EQUIPMENTCATEGORY.ACCESSORY));
                equipmentList.AddRange(value);
            }
        }
    }
}
