/*
 * Unit icon for the edit screen, keyed by a hero GUID: each setter looks the hero up again and
 * fills the level, attack, force, cost, job icon and character picture. The selected frame follows
 * the isSortieSelected flag, which the caller sets before calling onClickSortieSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
	public class UIEditUnitIcon : MonoBehaviour
	{
		#region Fields

		#region Unity menber variables

		[Header("Set Obj")]

		[SerializeField]
		private GameObject _selectedObj = null;

		[SerializeField]
		private GameObject _selectedFrame = null;

		[SerializeField]
		private GameObject _sortieObj = null;

		[SerializeField]
		private GameObject _sortieFrame = null;

		[SerializeField]
		private Image _charaIcon = null;

		[SerializeField]
		private GameObject _mask = null;

		[SerializeField]
		private TextMeshProUGUI _level = default;

		[SerializeField]
		private TextMeshProUGUI _offence = default;

		[SerializeField]
		private TextMeshProUGUI _force = default;

		[SerializeField]
		private TextMeshProUGUI _cost = default;

		[SerializeField]
		private Image _jobTypeIcon = null;

		[Header("Btn Obj")]
		[SerializeField]
		private CustomButton _button = null;

        #endregion
        #region variables

        /// <summary>
        /// GUID of the hero this icon stands for.
        /// </summary>
        private long _data;

        private bool _isSortieSelected;
        #endregion

        #endregion

        #region Properties
        public CustomButton button
		{
			get { return _button; }
			set { _button = value; }
		}

        public long data { get => _data; set => _data = value; }

        public bool isSortieSelected { get => _isSortieSelected; set => _isSortieSelected = value; }

        #endregion

        #region Methods
        /// <summary>
        /// ユニットアイコンが持つ情報の初期化を行います
        /// </summary>
        public void initialize()
		{
			// Clears the flag and hides the selected object and frame, so a reused icon starts
			// unselected.
			_isSortieSelected = false;


			_selectedObj.SetActive(false);
			_selectedFrame.SetActive(false);
        }

		public void onClickSortieSelected()
		{
			// Only mirrors the flag: the caller must set isSortieSelected first, since nothing
			// here toggles it.
			_selectedObj.SetActive(_isSortieSelected);
			_selectedFrame.SetActive(_isSortieSelected);
		}

		public void setStatus(long guid)
		{
			// The GUID must belong to one of the user's heroes; the result is not checked for
			// null.
			HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(guid);

			_level.text			= "Lv." + hero.level;
			_offence.text		= hero.attack.ToString();
			_force.text			= hero.force.ToString();
            _cost.text          = hero.activateCost.ToString();
		}

		public void setJobTypeIcon(long guid)
		{
			var resource				= UIResourceStorage.getInstance();
			var hero					= GameManager.getInstance.user.userHeroInfo.getHero(guid);
			
			// The callback checks for null because the icon may be destroyed before the job icon
			// finishes loading.
			var item = resource.getImageWithLoad(((int)hero.jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconSmall, () =>
			{
				if (_jobTypeIcon == null)
				{
					return;
				}
				var i = resource.getImage(((int)hero.jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconSmall);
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

		public void setIconImage(long guid)
		{
			var resources				= UIResourceStorage.getInstance();
			var hero					= GameManager.getInstance.user.userHeroInfo.getHero(guid);

			// Awakened heroes use the awakened icon, the same choice UIEditCharaIcon
			// makes.
			var resourceCategory		= hero.isAwaken
				? UIResourceStorage.ImageResourceCategory.AwakenCharaIcon
				: UIResourceStorage.ImageResourceCategory.CharaIcon;

			// A picture that is already loaded is applied at once below; otherwise this callback
			// applies it when loading finishes.
			var item = resources.getImageWithLoad(hero.characterID, resourceCategory, () =>
			{
				if (_charaIcon == null)
				{
					return;
				}
				var i = resources.getImage(hero.characterID, resourceCategory);
				if (i != null)
				{
					_charaIcon.sprite = i.sprite;
					_charaIcon.material = i.material;
				}
			});
			if (item != null)
			{
				_charaIcon.sprite = item.sprite;
				_charaIcon.material = item.material;
			}
		}
		

		#endregion
	}
}
