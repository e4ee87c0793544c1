/*
 * Item category codes grouped by thousands: 1000s for koban, 2000s for money, food and stamina,
 * then specialities, equipment, souls and heroes, spirit materials, gacha tickets and ownership
 * limits. The numbers are sparse, so an integer cast to this type can be a value with no name.
 */
namespace Lambda
{
	// アイテムカテゴリ列挙型
	public enum ITEMCATEGORY
	{
		NOTHING					 = 0,    // 0
		KOBAN                    = 1000,
		FREE_KOBAN               = 1010,
		MONEY                    = 2000,
		FOOD                     = 2010,
		STAMINA_HEAL             = 2030,
		SPECIALITY               = 3000,
		EQUIPMENT                = 4000,
		SOUL                     = 5000,
		HERO                     = 5010,
		SPIRIT_IRON              = 6000,
		SPIRIT_YARN              = 6100,
		SPIRIT_GEM               = 6200,
		AMULET                   = 6300,
		GACHA_TICKET             = 7000,
		HERO_HAS_LIMIT           = 8000,
		EQUIPMENT_HAS_LIMIT      = 8010,
		/// <summary>
		/// ITEM_SET at 99000 is far above every other category.
		/// </summary>
		ITEM_SET                 = 99000,

	}
}
