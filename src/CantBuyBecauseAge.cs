/*
 * Panel shown when a purchase goes over the amount limit for the chosen age. It displays that age
 * segment and its limit text from SelectAge, and lets the user go back to the item list or on to
 * age selection to change the age.
 */
using Lambda.Net;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	public class CantBuyBecauseAge : MonoBehaviour
	{
		[SerializeField] private CustomButton m_cancelBtn = null;
		[SerializeField] private CustomButton m_changeBtn = null;
		[SerializeField] private TextMeshProUGUI m_ageText = null;
		[SerializeField] private TextMeshProUGUI m_limitText = null;
		private BuyKobanPopup m_buyKobanPopup = null;
		public void initialize(BuyKobanPopup buyKobanPopup)
		{
			m_buyKobanPopup = buyKobanPopup;
			
			// 戻る
			m_cancelBtn.onClick.AddListener(onClickCancelBtn);
			
			m_changeBtn.onClick.AddListener(onClickChangeBtn);
		}

		public void setAgeSegment(SelectAge.AgeSegment segment)
		{
			// A segment not listed here leaves the previous texts in place.
			switch (segment)
			{
				case SelectAge.AgeSegment.Under15:
					m_ageText.text = SelectAge.Under15AgeText;
					m_limitText.text = SelectAge.Under15LimitText;
					break;
				case SelectAge.AgeSegment.Between16to19:
					m_ageText.text = SelectAge.Between16to19AgeText;
					m_limitText.text = SelectAge.Between16to19LimitText;
					break;
				case SelectAge.AgeSegment.Over20:
					m_ageText.text = SelectAge.Over20AgeText;
					m_limitText.text = SelectAge.Over20LimitText;
					break;
			}
		}

		void onClickCancelBtn()
		{
			m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.ItemList);
		}
		void onClickChangeBtn()
		{
			// Goes straight to age selection so a wrong age can be corrected.
			m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.SelectAge);
		}
	}
}
