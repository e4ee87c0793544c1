/*
 * Merges the user's weapon, protector and accessory equipment, in that order, into one list and
 * passes it to the sell controller. initialize forwards the supplied user's base info and update
 * request. updateSellTab rebuilds the same list from the GameManager's current user and
 * re-initializes the controller with null for both.
 */
using System.Collections.Generic;
using UnityEngine;
using Lambda.UGUILibrary;


namespace Lambda
{
    public class BlackSmithEquipItemSellManager : MonoBehaviour
    {
        #region setObj
        
        [Header("Set Obj")]
        [SerializeField] BlackSmithEquipItemSellController _equipItemSell;

        #endregion


        public void initialize(UserGameInfo userData, System.Action requestUpdate)
        {
            List<EquipItemInfo> itemInfoList = new List<EquipItemInfo>();
            itemInfoList.AddRange(userData.userItemInfo.equipWeaponList);
            itemInfoList.AddRange(userData.userItemInfo.equipProtectorList);
            itemInfoList.AddRange(userData.userItemInfo.equipAccessoryList);

            _equipItemSell.initialize(itemInfoList, userData.userBaseInfo, requestUpdate);
        }


        public void updateSellTab()
        {
            UserGameInfo userData = GameManager.getInstance.user;

            List<EquipItemInfo> itemInfoList = new List<EquipItemInfo>();
            itemInfoList.AddRange(userData.userItemInfo.equipWeaponList);
            itemInfoList.AddRange(userData.userItemInfo.equipProtectorList);
            itemInfoList.AddRange(userData.userItemInfo.equipAccessoryList);

            // Unlike initialize, base info and the update request are passed as null here, so this
            // call supplies only the rebuilt item list.
            _equipItemSell.initialize(itemInfoList, null, null);
        }
    }
}
