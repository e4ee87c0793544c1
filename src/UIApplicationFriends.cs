/*
 * Holds the Inspector-assigned parts of a friend-request panel (received-request block,
 * already-sent block, helper texts, party icons and buttons) and exposes each one through a
 * read/write property so other code can fill it in. createInstance loads the panel prefab, places
 * it under a given parent at the local origin, and returns this component. setInfo switches which
 * of the two info blocks is visible. Filling the panel is deferred: a caller stores a callback
 * with setInitialize, and applicationInit later runs that callback with this view. For that reason
 * applicationInit must only be called after setInitialize.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// フレンド申請があったかどうかを表示するView
    /// </summary>
    public class UIApplicationFriends : MonoBehaviour
    {

        /// <summary>
        /// Only one of these two blocks is visible at a time, chosen by setInfo.
        /// </summary>
        [Header("Info Obj")]
        [SerializeField]
        private GameObject _applicationInfo;//申請を受けた内容
        [SerializeField]
        private GameObject _alreadyApplicationInfo;//申請済み


        /// <summary>
        /// These sprite arrays are only stored and exposed through properties. No code in this
        /// class indexes into them.
        /// </summary>
        [Header("Sprite Data(仮)")]
        [SerializeField]
        private Sprite[] _iconIndex;

        [SerializeField]
        private Sprite[] _typeIconIndex;


        [Header("application Obj")]
        [SerializeField]
        private GameObject _friendIcon;

        [SerializeField]
        private TextMeshProUGUI _reinforcementName;

        [SerializeField]
        private TextMeshProUGUI _reinforcementLevelText;

        [SerializeField]
        private TextMeshProUGUI _leaderNameText;

        [SerializeField]
        private TextMeshProUGUI _leaderSkillText;
        [SerializeField]
        private TextMeshProUGUI _userCommentText;//コメント的な
        /// <summary>
        /// The icon, type-icon and level-text arrays are three separate Inspector arrays. Nothing
        /// in this class checks their lengths against each other.
        /// </summary>
        [SerializeField]
        private Image[] _forceCharaIcons;
        [SerializeField]
        private Image[] _forceCharaTypeIcons;

        [SerializeField]
        private TextMeshProUGUI[] _forceCharaLevelTexts;


        [SerializeField]
        private TextMeshProUGUI _sentMessageText;



        [Header("Btn Object")]
        [SerializeField]
        private CustomButton _informationBtn;//情報ボタン

        [SerializeField]
        private CustomButton _applicationFriendsBtn;//フレンド申請ボタン
        [SerializeField]
        private CustomButton _notApplicationFriendsBtn;//フレンド申請拒否ボタン
        [SerializeField]
        private CustomButton _closeBtn;//情報閉じるボタン


        /// <summary>
        /// This holds the callback stored by setInitialize and run by applicationInit. It stays
        /// null until setInitialize is called.
        /// </summary>
        System.Action<UIApplicationFriends> initialize;

        /// <summary>
        /// フレンドアイコンプロパティ
        /// </summary>
        public Sprite[] iconIndex
        {
            get { return _iconIndex; }
            set { _iconIndex = value; }
        }
        public Sprite[] typeIconIndex
        {
            get { return _typeIconIndex; }
            set { _typeIconIndex = value; }
        }
        public GameObject friendIcon
        {
            get { return _friendIcon; }
            set { _friendIcon = value; }
        }

        /// <summary>
        /// 増援助っ人部分のフィールド
        /// </summary>
        public TextMeshProUGUI reinforcementName
        {
            get { return _reinforcementName; }
            set { _reinforcementName = value; }
        }

        public TextMeshProUGUI reinforcementLevelText
        {
            get { return _reinforcementLevelText; }
            set { _reinforcementLevelText = value; }
        }

        public TextMeshProUGUI leaderNameText
        {
            get { return _leaderNameText; }
            set { _leaderNameText = value; }
        }


        public TextMeshProUGUI leaderSkillText
        {
            get { return _leaderSkillText; }
            set { _leaderSkillText = value; }
        }

        public TextMeshProUGUI userCommentText
        {
            get { return _userCommentText; }
            set { _userCommentText = value; }
        }

        public Image[] forceCharaIcons
        {
            get { return _forceCharaIcons; }
            set { _forceCharaIcons = value; }
        }

        /// <summary>
        /// This property exposes _forceCharaTypeIcons even though its name differs from the backing
        /// field.
        /// </summary>
        public Image[] forcementCharaTypeIcons
        {
            get { return _forceCharaTypeIcons; }
            set { _forceCharaTypeIcons = value; }
        }

        public TextMeshProUGUI[] forceCharaLevelTexts
        {
            get { return _forceCharaLevelTexts; }
            set { _forceCharaLevelTexts = value; }
        }

        /// <summary>
        /// 下部メッセージ
        /// </summary>
        public TextMeshProUGUI sentMessageText
        {
            get { return _sentMessageText; }
            set { _sentMessageText = value; }
        }





        /// <summary>
        /// ボタンオブジェクトプロパティ
        /// </summary>
        public CustomButton informationBtn
        {
            get { return _informationBtn; }
            set { _informationBtn = value; }
        }
        public CustomButton applicationFriendsBtn
        {
            get { return _applicationFriendsBtn; }
            set { _applicationFriendsBtn = value; }
        }
        public CustomButton notApplicationFriendsBtn
        {
            get { return _notApplicationFriendsBtn; }
            set { _notApplicationFriendsBtn = value; }
        }
        public CustomButton closeBtn
        {
            get { return _closeBtn; }
            set { _closeBtn = value; }
        }




        /// <summary>
        /// 必要な情報に変えるメソッド
        /// </summary>
        public void setInfo(bool isApplication)
        {
            // The two blocks are always set to opposite states. true shows the received-request
            // block, and false shows the already-applied block.
            _applicationInfo.SetActive(isApplication);
            _alreadyApplicationInfo.SetActive(!isApplication);
        }



        /// <summary>
        /// フレンド申請インスタンス生成
        /// </summary>
        public static UIApplicationFriends createInstance(GameObject parent)
        {
            string path = "Prefabs/UI/Story/ApplicationFriends";
            // The as-cast yields null if the loaded asset is not a GameObject.
            var obj = LoadManager.load(path) as GameObject;
            var instance = GameObject.Instantiate(obj);
            // Passing false means the prefab's local values are kept relative to the new parent
            // instead of preserving its world position. localPosition is then zeroed so the panel
            // sits at the parent's origin.
            instance.transform.SetParent(parent.transform, false);
            instance.transform.localPosition = Vector3.zero;

            // This returns null if the prefab root has no UIApplicationFriends component.
            return instance.GetComponent<UIApplicationFriends>();
        }

        public void setInitialize(System.Action<UIApplicationFriends> call)
        {
            // Calling this again replaces any callback stored earlier.
            initialize = call;
        }
        public void applicationInit()
        {
            // Invoking initialize before setInitialize has stored a delegate throws a
            // NullReferenceException.
            initialize(this);
        }

    }
}
