/*
 * Kinds of per-item stored value; NONE is -1 and the valid kinds run from 1 to 4.
 */
namespace Lambda  
{
    // アイテム個別情報保存変数　の 種類
	public enum ITEMVALUETYPE
	{
		NONE                       = -1,
		STAMINA_HEAL_VALUE         =  1,
		STAMINA_HEAL_RATIO         =  2,
		SPECIALITY_INFO            =  3,
		GACHA_ID                   =  4,
    }
}
