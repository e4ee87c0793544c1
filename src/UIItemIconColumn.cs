/*
 * Builds and refreshes one row of item icons under this object. columnInit creates icons from a
 * prefab, updateItem reassigns data to the icons already created, and updateIcon asks each one to
 * refresh its state. _itemIconList keeps every icon columnInit has created, so later calls show or
 * hide these icons rather than make new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda{
    /// <summary>
    /// アイテムアイコンの列クラス
    /// </summary>
    public class UIItemIconColumn : MonoBehaviour
    {
        private UIItemDef.NowScene _nowScene;
        private List<UIBaseInfo> _itemIconList = new List<UIBaseInfo>();
        
        /// <summary>
        /// Creates one icon per item, capped at rowCount, handing callBack over before initialize
        /// and setting the data before refreshIcon. New icons are appended, so a second call adds
        /// more: after 3 items and then 2 items with rowCount 5, five icons exist, the first two
        /// show the new items and the other three are hidden.
        /// </summary>
        public void columnInit(UIBaseInfo prefab,int rowCount , DataInfoBase[] equipItemList ,Action<UIBaseInfo> callBack )
        {
            for(int i = 0; i < rowCount; i++)
            {
                if(i < equipItemList.Length)
                {
                    UIBaseInfo prefeb = Instantiate<UIBaseInfo>(prefab) ;
                    prefeb.transform.SetParent(this.gameObject.transform , false );
                    prefeb.transform.localPosition = Vector3.zero;
                    prefeb.setInitializeAction(callBack);
                    prefeb.initialize();
                    prefeb.setItemIcon(equipItemList[i]);
                    prefeb.refreshIcon();
                    _itemIconList.Add(prefeb);
                }
            }

            for(int i=0;i < _itemIconList.Count; i++)
            {
                if(equipItemList.Length > i)
                {
                    _itemIconList[i].gameObject.SetActive(true);
                    _itemIconList[i].setItemIcon(equipItemList[i]);
                }
                else
                {
                    _itemIconList[i].gameObject.SetActive(false);
                }
            }
        }

        public void updateIcon()
        {
            for(int i = 0; i < _itemIconList.Count; i++)
            {
                _itemIconList[i].refreshIcon();
            }
        }

        /// <summary>
        /// Never creates icons: with 3 icons and 5 items, only the first 3 items are shown, and any
        /// surplus icons are hidden.
        /// </summary>
        public void updateItem(int itemCount , DataInfoBase[] equipItemList) 
        {
            for (int i = 0; i<_itemIconList.Count; i++)
            {
                if (equipItemList.Length > i)
                {
                    _itemIconList[i].gameObject.SetActive(true);
                    _itemIconList[i].setItemIcon(equipItemList[i]);
                }
                else
                {
                    _itemIconList[i].gameObject.SetActive(false);
                }
            }
        }

        public void OnDestroy()
        {

        }
    }
}
