/*
 * Holds the scene-assigned references of the equipment tab and exposes them as properties: the
 * upper-limit anchor, info plate, tab and sort buttons, order toggle with its arrow objects, sort
 * label, infinite scroll and row limiter. Its only behavior is resetting the scroll to the top.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Lambda
{
    /// <summary>
    /// マイメニューの装備タブ　ビューコントローラー
    /// </summary>
    public class UIMenuEquipmentView : MonoBehaviour
    {
        [Header("[Set Obj]")]
        [SerializeField]
        GameObject _equipmentUpperLimitPosition;
        /// <summary>
        /// Parent for the upper-limit viewer that the controller creates at runtime.
        /// </summary>
        public GameObject equipmentUpperLimitPosition
        {
            get { return _equipmentUpperLimitPosition; }
        }
        
        [Header("[Selected Obj]")]
        [SerializeField]
        private UIMenuEquipmentInfoPlate _equipmentInfoPlate;
        /// <summary>
        /// Preview plate whose sell button the controller wires to the sell dialog.
        /// </summary>
        public UIMenuEquipmentInfoPlate equipmentInfoPlate
        {
            get { return _equipmentInfoPlate; }
        }

        //タブボタン
        [Header("Btn Obj")]
        [SerializeField]
        private CustomButton _equipmentBtn;
        public CustomButton equipmentBtn
        {
            get { return _equipmentBtn; }
            set { _equipmentBtn = value; }
        }
        [SerializeField]
        private CustomButton _localSpecialityBtn;
        public CustomButton localSpecialityBtn
        {
            get { return _localSpecialityBtn; }
            set { _localSpecialityBtn = value; }
        }
        [SerializeField]
        private CustomButton _materialBtn;
        public CustomButton materialBtn
        {
            get { return _materialBtn; }
            set { _materialBtn = value; }
        }
        [SerializeField]
        private CustomButton _belongingItemBtn;
        public CustomButton belongingItemBtn
        {
            get { return _belongingItemBtn; }
            set { _belongingItemBtn = value; }
        }
        /// <summary>
        /// Opens the sort popup; the label below shows the current sort type.
        /// </summary>
        [SerializeField]
        private CustomButton _sortBtn;
        public CustomButton sortBtn
        {
            get { return _sortBtn; }
            set { _sortBtn = value; }
        }

        //ソート用オブジェクト
        [Header("Sort Obj")]
        [SerializeField]
        private Toggle _orderToggle;
        /// <summary>
        /// On means ascending; the controller shows upObj when on and downObj when off.
        /// </summary>
        public Toggle orderToggle
        {
            get { return _orderToggle; }
            set { _orderToggle = value; }
        }
        [SerializeField]
        private GameObject _upObj;
        public GameObject upObj
        {
            get { return _upObj; }
            set { _upObj = value; }
        }
        [SerializeField]
        private GameObject _downObj;
        public GameObject downObj
        {
            get { return _downObj; }
            set { _downObj = value; }
        }
        [SerializeField]
        private TextMeshProUGUI _sortText;
        public TextMeshProUGUI sortText
        {
            get { return _sortText; }
            set { _sortText = value; }
        }

        [Header("Scroll Obj")]
        [SerializeField]
        private InfiniteScroll _infiniteScroll;
        /// <summary>
        /// Grid of icons, rebuilt by destroying columns and reinitializing with four icons per row.
        /// </summary>
        public InfiniteScroll infiniteScroll
        {
            get { return _infiniteScroll; }
            set { _infiniteScroll = value; }
        }
        [SerializeField]
        private ItemControllerLimited _itemControllerLimited;
        /// <summary>
        /// Receives the row count, at least 1, computed from the refined item count.
        /// </summary>
        public ItemControllerLimited itemControllerLimited
        {
            get { return _itemControllerLimited; }
            set { _itemControllerLimited = value; }
        }
        [SerializeField]
        private ScrollRect _scrollRect;
        
        public void initScrollPosition()
        {
            // A vertical normalized position of 1 is the top of the scroll content.
            _scrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
