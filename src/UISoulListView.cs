/*
 * Holds references to the soul list screen's widgets and carries out what the controller asks:
 * resetting the detail panel to an unknown state, syncing sort controls with a sort condition,
 * sizing and filling the infinite scroll, and showing a selected soul. Showing a soul fills the
 * character info panel, sets a cut-in image that may arrive after an asynchronous load, and
 * toggles a mask from the hero's status.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace Lambda {
	/// <summary>
	/// 魂一覧画面のビュー動作.
	/// </summary>
	public class UISoulListView : MonoBehaviour {
		[Header("Set Obj")]
		[SerializeField]
		private UIHeroInfomationsViewer _infomationsViewer;
		[SerializeField]
		private Image _charaImage;
		[SerializeField]
		private GameObject _mask;
        [SerializeField]
        private Toggle _sortToggle;
        public Toggle sortToggle
        {
            get { return _sortToggle; }
            set { _sortToggle = value; }
        }
        [SerializeField]
        private GameObject _descTextObj;
        public GameObject descTextObj
        {
            get { return _descTextObj; }
            set { _descTextObj = value; }
        }
        [SerializeField]
        private CustomButton _sortButton;
        public CustomButton sortButton
        {
            get { return _sortButton; }
            set { _sortButton = value; }
        }
        [SerializeField]
        private TextMeshProUGUI _sortText;
        public TextMeshProUGUI sortText
        {
            get { return _sortText; }
            set { _sortText = value; }
        }
        [SerializeField]
        private InfiniteScroll _infiniteScroll;
        public InfiniteScroll infiniteScroll
        {
            get { return _infiniteScroll; }
            set { _infiniteScroll = value; }
        }
        [SerializeField]
		private ItemControllerLimited _itemControllerLimited;
        [SerializeField]
		private ScrollRect _scrollRect;
		

		/// <summary>
		/// 画面初期化.
		/// </summary>
		public void initialize() {
			initSelectedCharaInfo();
		}

		/// <summary>
		/// スクロール位置初期化.
		/// </summary>
		public void initScrollPosition() {
			// A vertical normalized position of 1 is the top of a ScrollRect.
			_scrollRect.verticalNormalizedPosition = 1;
		}

		/// <summary>
		/// ステータスを未選択状態に初期化.
		/// </summary>
		public void initSelectedCharaInfo() {
			_infomationsViewer.setUnknown();
			ImageContainer charaImage = UIResourceStorage.getInstance().getImage(string.Empty, UIResourceStorage.ImageResourceCategory.CharaCutIn);
			// If storage returns null, the previous sprite stays.
			if (charaImage != null) _charaImage.sprite = charaImage.sprite;
			_mask.gameObject.SetActive(false);
		}

		/// <summary>
		/// 絞り込み・ソートの初期化.
		/// </summary>
		public void initSortUI(UserSortInfo.SortCondition sortCond) {
            // Toggle on means ascending; the graphic and descending label show only when
            // descending, matching the controller's toggle handler.
            _sortToggle.isOn = sortCond.isAsc;
            _sortToggle.targetGraphic.enabled = !sortCond.isAsc;
            _descTextObj.SetActive(!sortCond.isAsc);
            _sortText.text = UISortUtility.sortTypeDic[sortCond.sortType];
        }

		/// <summary>
		/// スクロールの最大数を指定.
		/// </summary>
		/// <param name="columnCount">Column count.</param>
		public void setMaxColumn(int columnCount) {
			// Receives the column count the controller derives by ceiling division.
			_itemControllerLimited.setMax(columnCount);
		}

		/// <summary>
		/// スクロール初期化.
		/// </summary>
		/// <param name="prefab">Prefab.</param>
		/// <param name="BaseList">Base list.</param>
		/// <param name="ROWCOUNT">ROW COUNT.</param>
		/// <param name="callBack">Call back.</param>
		public void scrollInit(GameObject prefab, List<DataInfoBase> BaseList, int ROWCOUNT, System.Action<UIBaseInfo> callBack) {
			// The prefab's UIBaseInfo component is the template; ROWCOUNT icons fill each column
			// and callBack sets up each created icon.
			_infiniteScroll.initialize(prefab.GetComponent<UIBaseInfo>(), BaseList, ROWCOUNT, callBack);
		}


        /// <summary>
        /// ゲージを出力.
        /// </summary>
        /// <returns>The gauge.</returns>
        /// <param name="amount">Amount.</param>
        /// <param name="maxAmount">Max amount.</param>
        public float hasGauge(int amount, int maxAmount) {
            // Fraction of the maximum, e.g. 3 of 10 gives 0.3; an amount of zero or below returns
            // 0 without dividing.
            return amount > 0 ? (float)amount / maxAmount : 0;
        }

        /// <summary>
        /// 選択されたデータを表示.
        /// </summary>
        /// <param name="selectedCharaData">Selected chara data.</param>
        public void setSelectedCharaInfo(UserEquipCharacterInfo selectedCharaData, UserEquipCharacterInfo selectCharaData) {

            //CharacterInfo
            _infomationsViewer.setCharacterInfo(selectCharaData.characterId);

            //画像の設定
            UIResourceStorage resource = UIResourceStorage.getInstance();
            // Returns the image at once when already available; otherwise the delegate runs after
            // loading and re-checks before applying it.
            ImageContainer charaImage = resource.getImageWithLoad(selectedCharaData.characterId, UIResourceStorage.ImageResourceCategory.CharaCutIn, delegate {
                if(selectedCharaData == null) {
                    return;
                }
                // The late image is applied only if the two captured arguments still share a
                // character id.
                if(selectedCharaData.characterId != selectCharaData.characterId) {
                    return;
                }
                ImageContainer loadCharaImage = resource.getImage(selectedCharaData.characterId, UIResourceStorage.ImageResourceCategory.CharaCutIn);
                if (loadCharaImage != null) _charaImage.sprite = loadCharaImage.sprite;
            });
            // Immediate sprite when the image was already available.
            if (charaImage != null) _charaImage.sprite = charaImage.sprite;
			
            //Mask
			Dictionary<string, UserHeroSummaryInfo> hero = GameManager.getInstance.user.dicUserHeroSummaryInfo;
			// A hero status equal to 1 shows the mask; the selected id must be a key in the
			// summary dictionary, or the indexer throws.
			int saleStatus = 1;
			_mask.SetActive(hero[selectCharaData.characterId].HeroStatus == saleStatus);
            // Refreshes the scroll columns after the selection changes.
            _infiniteScroll.UpdateColumn();
        }       
    }
}
