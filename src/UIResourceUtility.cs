/*
 * Maps item categories onto icon image categories of the UIResourceStorage singleton, and onto
 * master-data name and description lookups through GameManager. The three icon methods share one
 * category-to-image-category mapping: getIcon reads what storage already holds, loadIcon asks
 * storage to load and reports back through a callback, and getIconWithLoad hands both jobs to
 * storage in one call. The name and description helpers resolve the id against the item, equipment
 * or character tables and return fixed placeholder text when no record matches. Every method is
 * static, so callers need no instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Lambda
{
	public class UIResourceUtility
	{
		/// <summary>
		/// Prefabのパス
		/// </summary>
        private static string Prefab_Path_SpiritIronIcon = string.Empty;
		private static string Prefab_Path_SpiritYarnIcon = string.Empty;
		private static string Prefab_Path_SpiritGemIcon = string.Empty;
		private static string Prefab_Path_AmuletIcon = string.Empty;

        /// <summary>
        /// 画像取得
        /// </summary>
        public static ImageContainer getIcon(ITEMCATEGORY category, string id = "")
		{
			// If the storage singleton is not available, no icon can be served and the caller gets
			// null, so callers must handle a null result.
			UIResourceStorage storage = UIResourceStorage.getInstance();
			if(storage == null)
			{
				return null;
			}

			// KOBAN and FREE_KOBAN share the KobanIcon category, and every other item-like
			// category, the spirit materials included, resolves to ItemIcon. A category not listed
			// here falls through to the null return below.
			switch (category)
            {
				case ITEMCATEGORY.KOBAN:
				case ITEMCATEGORY.FREE_KOBAN:
					return storage.getImage(id, UIResourceStorage.ImageResourceCategory.KobanIcon);
				case ITEMCATEGORY.MONEY:
				case ITEMCATEGORY.FOOD:
				case ITEMCATEGORY.STAMINA_HEAL:
				case ITEMCATEGORY.SPECIALITY:
					return storage.getImage(id, UIResourceStorage.ImageResourceCategory.ItemIcon);
				case ITEMCATEGORY.SPIRIT_IRON:
					return storage.getImage(id, UIResourceStorage.ImageResourceCategory.ItemIcon);
				case ITEMCATEGORY.SPIRIT_YARN:
					return storage.getImage(id, UIResourceStorage.ImageResourceCategory.ItemIcon);
				case ITEMCATEGORY.SPIRIT_GEM:
					return storage.getImage(id, UIResourceStorage.ImageResourceCategory.ItemIcon);
				case ITEMCATEGORY.AMULET:
				case ITEMCATEGORY.GACHA_TICKET:
				case ITEMCATEGORY.HERO_HAS_LIMIT:
				case ITEMCATEGORY.EQUIPMENT_HAS_LIMIT:
				case ITEMCATEGORY.ITEM_SET:
					return storage.getImage(id, UIResourceStorage.ImageResourceCategory.ItemIcon);
				case ITEMCATEGORY.EQUIPMENT:
					return storage.getImage(id, UIResourceStorage.ImageResourceCategory.EquipmentIcon);
				case ITEMCATEGORY.SOUL:
					return storage.getImage(id, UIResourceStorage.ImageResourceCategory.CharaSoulIcon);
				case ITEMCATEGORY.HERO:
					return storage.getImage(id, UIResourceStorage.ImageResourceCategory.CharaIcon);
			}

			return null;
        }

		/// <summary>
		/// 画像ロード
		/// </summary>
		public static void loadIcon(ITEMCATEGORY category, string id, UnityEngine.Events.UnityAction loadCallback)
		{
			// Without storage the callback is still called, at once and on the caller's stack, so
			// code that waits for it to refresh the UI still runs.
			UIResourceStorage storage = UIResourceStorage.getInstance();
			if(storage == null)
			{
				if(loadCallback != null)
				{
					loadCallback();
				}
				return;
			}

			// This mapping repeats the one in getIcon and getIconWithLoad. Adding a category to
			// one of them without the others makes the icon load under one image category but be
			// read under another, or not at all.
			switch (category)
			{
				case ITEMCATEGORY.KOBAN:
				case ITEMCATEGORY.FREE_KOBAN:
					storage.loadImage(id, UIResourceStorage.ImageResourceCategory.KobanIcon, loadCallback);
					return;
				case ITEMCATEGORY.MONEY:
				case ITEMCATEGORY.FOOD:
				case ITEMCATEGORY.STAMINA_HEAL:
				case ITEMCATEGORY.SPECIALITY:
				case ITEMCATEGORY.SPIRIT_IRON:
				case ITEMCATEGORY.SPIRIT_YARN:
				case ITEMCATEGORY.SPIRIT_GEM:
				case ITEMCATEGORY.AMULET:
				case ITEMCATEGORY.GACHA_TICKET:
				case ITEMCATEGORY.HERO_HAS_LIMIT:
				case ITEMCATEGORY.EQUIPMENT_HAS_LIMIT:
				case ITEMCATEGORY.ITEM_SET:
					storage.loadImage(id, UIResourceStorage.ImageResourceCategory.ItemIcon, loadCallback);
					return;
				case ITEMCATEGORY.EQUIPMENT:
					storage.loadImage(id, UIResourceStorage.ImageResourceCategory.EquipmentIcon, loadCallback);
					return;
				case ITEMCATEGORY.SOUL:
					storage.loadImage(id, UIResourceStorage.ImageResourceCategory.CharaSoulIcon, loadCallback);
					return;
				case ITEMCATEGORY.HERO:
					storage.loadImage(id, UIResourceStorage.ImageResourceCategory.CharaIcon, loadCallback);
					return;
				// Categories with no icon get an immediate callback, so a caller that waits for
				// completion is never left waiting.
				default:
					if(loadCallback != null)
					{
						loadCallback();
					}
					return;
			}
		}

		/// <summary>
		/// 画像取得（ロードされていなかった場合、ロードを行う）
		/// </summary>
		public static ImageContainer getIconWithLoad(ITEMCATEGORY category, string id, UnityEngine.Events.UnityAction loadCallback)
		{
			// As in getIcon, a missing storage gives null. Unlike loadIcon, the callback is not
			// called in that case.
			UIResourceStorage storage = UIResourceStorage.getInstance();
			if(storage == null)
			{
				return null;
			}

			// Same mapping as getIcon. For a category not listed here, null is returned and
			// loadCallback is never passed on or called.
			switch (category)
			{
				case ITEMCATEGORY.KOBAN:
				case ITEMCATEGORY.FREE_KOBAN:
					return storage.getImageWithLoad(id, UIResourceStorage.ImageResourceCategory.KobanIcon, loadCallback);
				case ITEMCATEGORY.MONEY:
				case ITEMCATEGORY.FOOD:
				case ITEMCATEGORY.STAMINA_HEAL:
				case ITEMCATEGORY.SPECIALITY:
				case ITEMCATEGORY.SPIRIT_IRON:
				case ITEMCATEGORY.SPIRIT_YARN:
				case ITEMCATEGORY.SPIRIT_GEM:
				case ITEMCATEGORY.AMULET:
				case ITEMCATEGORY.GACHA_TICKET:
				case ITEMCATEGORY.HERO_HAS_LIMIT:
				case ITEMCATEGORY.EQUIPMENT_HAS_LIMIT:
				case ITEMCATEGORY.ITEM_SET:
					return storage.getImageWithLoad(id, UIResourceStorage.ImageResourceCategory.ItemIcon, loadCallback);
				case ITEMCATEGORY.EQUIPMENT:
					return storage.getImageWithLoad(id, UIResourceStorage.ImageResourceCategory.EquipmentIcon, loadCallback);
				case ITEMCATEGORY.SOUL:
					return storage.getImageWithLoad(id, UIResourceStorage.ImageResourceCategory.CharaSoulIcon, loadCallback);
				case ITEMCATEGORY.HERO:
					return storage.getImageWithLoad(id, UIResourceStorage.ImageResourceCategory.CharaIcon, loadCallback);
			}

			return null;
		}

		/// <summary>
		/// アイテム名の取得
		/// </summary>
		public static string getItemName(ITEMCATEGORY category, string id = "")
		{
            MasterGameInfo master = GameManager.getInstance.master;

			// Currency, material, ticket and limit categories are all named from the item table by
			// id. For example, FREE_KOBAN with an id that has no record returns the item
			// placeholder string.
			switch (category)
			{
				case ITEMCATEGORY.KOBAN:
                case ITEMCATEGORY.FREE_KOBAN:
                case ITEMCATEGORY.MONEY:
				case ITEMCATEGORY.FOOD:
				case ITEMCATEGORY.STAMINA_HEAL:
				case ITEMCATEGORY.SPECIALITY:
				case ITEMCATEGORY.SPIRIT_IRON:
				case ITEMCATEGORY.SPIRIT_YARN:
				case ITEMCATEGORY.SPIRIT_GEM:
				case ITEMCATEGORY.AMULET:
				case ITEMCATEGORY.GACHA_TICKET:
				case ITEMCATEGORY.HERO_HAS_LIMIT:
				case ITEMCATEGORY.EQUIPMENT_HAS_LIMIT:
                case ITEMCATEGORY.ITEM_SET:
					var itemInfo = GameManager.getInstance.master.GetItemInfo(id);
					if(itemInfo != null)
					{
						return itemInfo.ItemNamePrintable;
					}
					// Placeholder shown when the item table has no record for id. This includes
					// the default empty id.
					return "[dummy]アイテム名";
				case ITEMCATEGORY.EQUIPMENT:
					var equipmentInfo = GameManager.getInstance.master.GetEquipmentInfo(id);
					if(equipmentInfo != null)
					{
                        return equipmentInfo.Name;
					}
					return "[dummy]武具名";
				// SOUL and HERO both read the character table, so a soul is shown under its
				// character's name1.
				case ITEMCATEGORY.SOUL:
				case ITEMCATEGORY.HERO:
					{
						var charaInfo = GameManager.getInstance.master.getCharacterInfo(id);
						if(charaInfo != null)
						{
							return charaInfo.name1;
						}
						return "[dummy]武将名";
					}
            }

			// Categories not listed get an empty string rather than a placeholder.
			return string.Empty;
        }

		/// <summary>
		/// アイテム説明の取得
		/// </summary>
		public static string getItemDesc(ITEMCATEGORY category, string id = "")
		{
			MasterGameInfo master = GameManager.getInstance.master;

			// Unlike getItemName, SOUL is grouped here with the item table, so a soul's
			// description comes from the item record for id, not from the character record.
			switch (category)
			{
				case ITEMCATEGORY.KOBAN:
                case ITEMCATEGORY.FREE_KOBAN:
                case ITEMCATEGORY.MONEY:
				case ITEMCATEGORY.FOOD:
				case ITEMCATEGORY.STAMINA_HEAL:
				case ITEMCATEGORY.SPECIALITY:
				case ITEMCATEGORY.SOUL:
				case ITEMCATEGORY.SPIRIT_IRON:
				case ITEMCATEGORY.SPIRIT_YARN:
				case ITEMCATEGORY.SPIRIT_GEM:
				case ITEMCATEGORY.AMULET:
				case ITEMCATEGORY.GACHA_TICKET:
				case ITEMCATEGORY.HERO_HAS_LIMIT:
				case ITEMCATEGORY.EQUIPMENT_HAS_LIMIT:
                case ITEMCATEGORY.ITEM_SET:
					var itemInfo = GameManager.getInstance.master.GetItemInfo(id);
					if(itemInfo != null)
					{
						return itemInfo.ItemDescription;
					}
					return "[dummy]アイテムの説明";
				case ITEMCATEGORY.EQUIPMENT:
					var equipmentInfo = GameManager.getInstance.master.GetEquipmentInfo(id);
					if(equipmentInfo != null)
					{
						return equipmentInfo.Desc;
					}
					return "[dummy]武具の説明";
				// Only HERO reads the character table for its description text.
				case ITEMCATEGORY.HERO:
					{
						var charaInfo = GameManager.getInstance.master.getCharacterInfo(id);
						if(charaInfo != null)
						{
							return charaInfo.desc;
						}
						return "[dummy]武将の説明";
					}
			}

			// Any category not handled above returns an empty description.
			return string.Empty;
        }
    }
}
