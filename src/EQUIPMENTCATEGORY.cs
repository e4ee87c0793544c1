/*
 * Equipment kinds numbered from 1; each is one more than the matching UIItemDef.EquipItem index.
 */
namespace Lambda
{
    public enum EQUIPMENTCATEGORY
    {
        WEAPON        = 0x01,
        PROTECTOR     = 0x02,
        ACCESSORY     = 0x03,
        NOEQEUIPMENT  = 0x04,
    }
}
