/*
 * List item for one news entry. The UIBaseInfo hooks initialize, setItemIcon and refreshIcon
 * forward to actions the owner sets. setPlate stores the UserNewsInfo, fills in the title and
 * date, and updates the new icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda {
	public class UINewsPlate : UIBaseInfo {

		[Header ("Set Obj")]
		[SerializeField] private TextMeshProUGUI _titleText;
		[SerializeField] private TextMeshProUGUI _dateText;
		[SerializeField] private CustomButton _button;
		[SerializeField] private GameObject _newIcon;

		private UserNewsInfo _userNewsInfo;
		public UserNewsInfo getUserNewsInfo { get { return _userNewsInfo; } }
		private void setUserNewsInfo (UserNewsInfo newsInfo) { _userNewsInfo = newsInfo; }

		private void Start () {
			_button.onClick.AddListener (() => {
				onClickPlate ();
			});
		}

		public override void initialize () {
			if (initializeAction != null) initializeAction (this);
		}

		public override void refreshIcon () {
			if (_stateChangeAction != null) _stateChangeAction (this);
		}

		public override void setItemIcon (DataInfoBase plateInfo) {
			if (_initIconAction != null) _initIconAction (this, plateInfo);
		}
		
		public void setPlate (UserNewsInfo userNewsInfo) {
			setUserNewsInfo (userNewsInfo);
			_titleText.text = _userNewsInfo.title;
			_dateText.text = _userNewsInfo.dispFrom;

			setNewIcon ();
		}

		public void setNewIcon () {
			// New means unread and Util.Now still before dispNewLimit; a read item never shows the
			// icon, and an unread one loses it at the first refresh after the limit.
			bool isNew = !_userNewsInfo.isReaded && _userNewsInfo.dispNewLimit > Util.Now;
			_newIcon.SetActive (isNew);
		}

		private void onClickPlate () {
			if (callBack != null) callBack (this);
		}
	}
}
