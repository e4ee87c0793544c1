/*
 * Page-number button for a gift pager: it shows its page number in both its on and off text, shows
 * its on state only when its page is the current one, and passes its page number to the registered
 * click action.
 */
using System;
using UnityEngine;
using TMPro;

namespace Lambda
{
	public class GiftPagerButton : MonoBehaviour
	{
		public CustomButton btn { get { return _btn; } }
		public  GameObject onObj { get {return _onObj; } }
		public TextMeshProUGUI onNumText { get { return _onNumText; } }
		public TextMeshProUGUI offNumText { get { return _offNumText; } }
		[SerializeField]
		private CustomButton _btn = default;
		[SerializeField]
		private GameObject _onObj = default;
		[SerializeField]
		private TextMeshProUGUI _onNumText = default;  // Display text
		[SerializeField]
		private TextMeshProUGUI _offNumText = default;  // Display text


		System.Action<int> _click = null;

		int _btnPage = 0;

		public int pageNum { get { return _btnPage; } }

		void Start()
		{
			btn.onClick.AddListener(onBtnClick);
		}

		void onBtnClick()
		{
			// Nothing happens on click until setBtnClickAction has registered an action.
			_click?.Invoke(_btnPage);
		}

		public void setBtnClickAction(System.Action<int>  action)
		{
			_click = action;
		}


		public void setBtnActive(int pageNum)
		{
			// Shows the on object only when this button's page equals the page passed in.
			_onObj.SetActive(_btnPage == pageNum);
		}





        public void setBtnNum (int pageNum) {
			_btnPage = pageNum;
			onNumText.text = pageNum.ToString();
			offNumText.text = pageNum.ToString();
        }



        public void setUpBtnNum () {
			// Steps one page up or down with no bounds check, so 0 can become -1.
			setBtnNum(_btnPage + 1);

        }



        public void setDownBtnNum () {

			setBtnNum(_btnPage - 1);
        }
		

	}
}
