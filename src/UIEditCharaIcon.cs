/*
 * Character icon for an edit list that holds a DataInfoBase entry and fills the character picture,
 * status texts and job icon. initialize, refreshIcon and setItemIcon pass this icon to actions set
 * elsewhere, and a click passes it to the click callback. The picture may finish loading after the
 * icon has been given a different character, so a cancel check compares the data at load time with
 * the data when loading ends.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

namespace Lambda
{
	public class UIEditCharaIcon : UIBaseInfo
	{
		#region Fields

		#region Unity menber variables

		[Header("SetObj")]
		[SerializeField]
		private Image _charaIcon = null;

		[SerializeField]
		private Image _mask = null;

		[SerializeField]
		private GameObject _sortieObj = null;

		[SerializeField]
		private GameObject _sortieFrame = null;

		[SerializeField]
		private GameObject _selectedObj = null;

		[SerializeField]
		private GameObject _selectedFrame = null;

		[SerializeField]
		private TextMeshProUGUI _cost = default;

		[SerializeField]
		private Image _jobTypeIcon = null;

		[SerializeField]
		private TextMeshProUGUI _offence = default;

		[SerializeField]
		private TextMeshProUGUI _force = default;



		[SerializeField]
		private CustomButton _button = null;

		[SerializeField]
		private TextMeshProUGUI _level = default;
		#endregion
		#region variables

		/// <summary>
		/// Data entry currently shown; iconSetting expects a UserEquipCharacterInfo here.
		/// </summary>
		private DataInfoBase _data;

		#endregion

		#endregion

		#region Properties
		public Image charaIcon
		{
			get {return _charaIcon;}
			set {_charaIcon = value;}
		}

		public Image mask 
		{
			get {return _mask;}
			set {_mask = value;}
		}

		public GameObject sortieObj 
		{
			get { return _sortieObj; }
			set { _sortieObj = value; }
		}
		
		public GameObject sortieText 
		{
			get { return _sortieFrame; }
			set { _sortieFrame = value; }
		}
		
		public GameObject selectedObj 
		{
			get { return _selectedObj; }
			set { _selectedObj = value; }
		}
		
		public GameObject selectedFrame
		{
			get { return _selectedFrame; }
			set { _selectedFrame = value; }
		}

		public CustomButton button
		{
			get { return _button; }
			set { _button = value; }
		}

        

        #endregion

        #region Methods
        /// <summary>
        /// UIアイコンが持つ情報の初期化を行います
        /// </summary>
        public override void initialize()
		{
			if(initializeAction != null)
			{
				initializeAction(this);
			}
		}

		/// <summary>
		/// UIアイコンの情報を更新します
		/// </summary>
		public override void refreshIcon()
		{
			if (_stateChangeAction != null)
			{
				_stateChangeAction(this);
			}
		}

        public DataInfoBase data { get => _data; set => _data = value; }

        public void iconSetting(DataInfoBase data)
        {
			_data = data;
			// The cast throws if the data given is not a UserEquipCharacterInfo.
			UserEquipCharacterInfo selectedData = (UserEquipCharacterInfo)_data;
			HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(selectedData.guid);
			// The cancel check drops a late image if the icon was destroyed or now holds another
			// character, e.g. an icon reused for hero B while hero A's picture was still loading.
			LoadSetIconImage(hero.characterID, hero.isAwaken, () =>
			{
				if (_charaIcon == null)
				{
					return false;
				}
				UserEquipCharacterInfo justData = (UserEquipCharacterInfo)_data;
				if (justData.characterId != selectedData.characterId)
				{
					return false;
				}
				return true;
			});
		}
		public void LoadSetIconImage(string characterID, bool isAwake, SetImageCancelCallBack cancelCallBack = null)
		{
			// Awakened heroes use the awakened icon category.
			var resourceCategory = isAwake ? UIResourceStorage.ImageResourceCategory.AwakenCharaIcon : UIResourceStorage.ImageResourceCategory.CharaIcon;
			var resource = UIResourceStorage.getInstance();

			var container = resource.getImageWithLoad(characterID, resourceCategory, () =>
			{
				// Without a cancel check every finished load is applied; with one, it runs only
				// when the check returns true.
				if (cancelCallBack != null && !cancelCallBack()) {
					return;
				}

				SetIconImage(resource.getImage(characterID, resourceCategory));
			});
			
			// Applies an image that is already loaded; SetIconImage ignores null, so a pending
			// load leaves the icon unchanged here.
			SetIconImage(container);
		}

		/// <summary>
		/// Returns true when a finished load may still set the image, false to drop it.
		/// </summary>
		public delegate bool SetImageCancelCallBack();

		public void SetIconImage(ImageContainer image)
		{
			if(image == null){return;}

			_charaIcon.sprite		= image.sprite;
			_charaIcon.material		= image.material;
		}

		public void setStatus(long guid)
		{
			// The GUID must belong to one of the user's heroes; the result is used without a null
			// check.
			HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(guid);

			_level.text			= "Lv." + hero.level;
			_offence.text		= hero.attack.ToString();
			_force.text			= hero.force.ToString();
            _cost.text          = hero.activateCost.ToString();
		}

		public void setJobTypeIcon(JOBTYPE jobType)
		{

			UIResourceStorage resource	= UIResourceStorage.getInstance();
			
			// Job icons are keyed by the job enum's numeric value as a string.
			var item = resource.getImageWithLoad(((int)jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconSmall, () =>
			{
				var i = resource.getImage(((int)jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconSmall);
				if (i != null)
				{
					_jobTypeIcon.sprite = i.sprite;
				}
			});
			if (item != null)
			{
				_jobTypeIcon.sprite = item.sprite;
			}
		}

		/// <summary>
		/// UIアイコンの画像を設定を行います
		/// </summary>
		public override void setItemIcon(DataInfoBase itemData)
		{
			// 設定された処理を呼ぶ
			_initIconAction(this, itemData);
		}

		public void onClickIcon()
		{
			if (callBack != null)
			{
				callBack(this);
			}
		}
		#endregion

	}
}
