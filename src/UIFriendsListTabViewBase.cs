/*
 * Plain MonoBehaviour that only stores Inspector references: four tab buttons, an infinite scroll,
 * an ordering toggle with up and down objects and a sort button, and an ItemControllerLimited. It
 * has no Unity callbacks and no logic. Other code reads and replaces these references through the
 * matching read-write properties.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lambda 
{
    public class UIFriendsListTabViewBase : MonoBehaviour
    {
        [Header("Set Obj")]
        [SerializeField]
        private CustomButton _myFriendsListTabBtn;
        
        [SerializeField]
        private CustomButton _applyingFriendsListTabBtn;

        [SerializeField]
        private CustomButton _approvalFriendsListTabBtn;

        [SerializeField]
        private CustomButton _findFriendsTabBtn;

        [SerializeField]
        private InfiniteScroll _infiniteScroll;

        /// <summary>
        /// Nothing here links the toggle to the up and down objects; this class does not switch
        /// them.
        /// </summary>
        [Header("[現状一覧画面の時のみ使用]")]
        [SerializeField]
        private Toggle _orderToggle;

        [SerializeField]
        private GameObject _upObj;

        [SerializeField]
        private GameObject _downObj;

        [SerializeField]
        private CustomButton _sortPopUpBtn;

        /// <summary>
        /// The Header only draws a label in the Inspector; it does not change how the field is
        /// serialized.
        /// </summary>
        [Header("---------------------")]
        [SerializeField]
        private ItemControllerLimited _itemControllerLimited;


        /// <summary>
        /// Every property returns or overwrites its field directly with no checks, so an unassigned
        /// slot reads as null.
        /// </summary>
        public CustomButton myFriendsListTabBtn
        {
            get { return this._myFriendsListTabBtn; }
            set { this._myFriendsListTabBtn = value; }
        }

        public CustomButton applyingFriendsListTabBtn
        {
            get { return this._applyingFriendsListTabBtn; }
            set { this._applyingFriendsListTabBtn = value; }
        }

        public CustomButton approvalFriendsListTabBtn
        {
            get { return this._approvalFriendsListTabBtn; }
            set { this._approvalFriendsListTabBtn = value; }
        }

        public CustomButton findFriendsTabBtn
        {
            get { return this._findFriendsTabBtn; }
            set { this._findFriendsTabBtn = value; }
        }

        public InfiniteScroll infiniteScroll
        {
            get { return this._infiniteScroll; }
            set { this._infiniteScroll = value; }
        }

        public Toggle orderToggle
        {
            get { return this._orderToggle; }
            set { this._orderToggle = value; }
        }

        public GameObject upObj
        {
            get { return this._upObj; }
            set { this._upObj = value; }
        }

        public GameObject downObj
        {
            get { return this._downObj; }
            set { this._downObj = value; }
        }

        /// <summary>
        /// The property is spelled sortPopupBtn, while the field is _sortPopUpBtn.
        /// </summary>
        public CustomButton sortPopupBtn
        {
            get { return this._sortPopUpBtn; }
            set { this._sortPopUpBtn = value; }
        }

        public ItemControllerLimited itemControllerLimited
        {
            get { return this._itemControllerLimited; }
            set { this._itemControllerLimited = value; }
        }
    }
}
