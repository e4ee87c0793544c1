/*
 * A single scroll row for one gift in the gift list, exposing its UI parts through properties so
 * the controller can fill them. All four overrides do no work of their own: initialize,
 * refreshIcon, setItemIcon and onClickItemIcon each call an action or callback stored in
 * UIBaseInfo, so all behaviour comes from whoever registers those actions.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Lambda.Net;
using Lambda.UGUILibrary;



namespace Lambda
{
    public class GiftItemIcon : UIBaseInfo
    {
        //アイテムアイコン画像
        [SerializeField] private Image _itemThumbnail;
        //アイテム名
        [SerializeField] private TextMeshProUGUI _name;
        //アイテム説明
        [SerializeField] private TextMeshProUGUI _desc;

        //アイテム日時タイトル(例：受取期限 / 受取日時)
        [SerializeField] private TextMeshProUGUI _dateTitle;
        //アイテム日時(受取期限 / 受取日時)
        [SerializeField] private TextMeshProUGUI _date;
        //アイテム期限文章(受取期限あるとき表示 / 受取期限ないとき非表示)
        [SerializeField] private GameObject _limitText;

        //受取ボタン
        [SerializeField] private CustomButton _rcvBtn;
        //受取済み文章
        [SerializeField] private GameObject _receivedObj;

        /// <summary>
        /// Holds the gift shown in this row; GiftController writes it while filling the row and
        /// reads it back when the row is tapped.
        /// </summary>
        [SerializeField] private DataInfoBase _data;

        //画像のget, set
        public Image itemThumnail
        {
            get { return this._itemThumbnail; }
            set { this._itemThumbnail = value; }
        }

        //アイテム名のget, set
        public TextMeshProUGUI nameText
        {
            get { return this._name; }
            set { this._name = value; }
        }

        //アイテム説明のget, set
        public TextMeshProUGUI desc
        {
            get { return this._desc; }
            set { this._desc = value; }
        }

        //アイテム日時タイトルのget, set
        public TextMeshProUGUI dateTitle
        {
            get { return this._dateTitle; }
            set { this._dateTitle = value; }
        }

        //アイテム日時のget, set
        public TextMeshProUGUI date
        {
            get { return this._date; }
            set { this._date = value; }
        }

        //アイテム期限文章のget, set
        public GameObject limitText
        {
            get { return this._limitText; }
            set { this._limitText = value; }
        }

        //受取ボタンのget, set
        public CustomButton rcvBtn
        {
            get { return this._rcvBtn; }
            set { this._rcvBtn = value; }
        }

        //受取済み文章のget, set
        public GameObject receivedObj
        {
            get { return this._receivedObj; }
            set { this._receivedObj = value; }
        }

        //データのget, set
        public DataInfoBase data
        {
            get { return this._data; }
            set { this._data = value; }
        }


        /// <summary>
        /// Does nothing if no initialize action has been set.
        /// </summary>
        public override void initialize()
        {
            if (this.initializeAction != null)
            {
                this.initializeAction(this);
            }
        }

        /// <summary>
        /// Does nothing if no state change action has been set.
        /// </summary>
        public override void refreshIcon()
        {
            if (this._stateChangeAction != null)
            {
                _stateChangeAction(this);
            }
        }

        //セット
        public override void setItemIcon(DataInfoBase itemData)
        {

            // Has no null check, unlike initialize and refreshIcon, so an init action must be
            // registered before any data is set on the row.
            this._initIconAction(this, itemData);

        }


        //アイコンタップ時処理
        public void onClickItemIcon()
        {

            // Hands this row to callBack; the receive button's listener calls this method.
            this.callBack(this);
        }

    }
}
