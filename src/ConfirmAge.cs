/*
 * Confirmation step for an age segment picked in SelectAge. It shows the segment's age and limit
 * texts, goes back to selection on cancel, and on confirm stores the segment in the user's billing
 * info and resumes the pending purchase.
 */
using Lambda.Net;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	public class ConfirmAge : MonoBehaviour
	{
		[SerializeField] private CustomButton m_cancelBtn = null;
		[SerializeField] private CustomButton m_confirmBtn = null;
		[SerializeField] private TextMeshProUGUI m_ageText = null;
		[SerializeField] private TextMeshProUGUI m_limitText = null;
		private BuyKobanPopup m_buyKobanPopup = null;
		/// <summary>
		/// Remembers the segment passed to setAgeSegment; it stays Under15 if that was never
		/// called.
		/// </summary>
		private SelectAge.AgeSegment m_segment = SelectAge.AgeSegment.Under15;

		public void initialize(BuyKobanPopup buyKobanPopup)
		{
			m_buyKobanPopup = buyKobanPopup;
			
			// 戻る
			m_cancelBtn.onClick.AddListener(onClickCancelBtn);
			// 決定
			m_confirmBtn.onClick.AddListener(onClickConfirmBtn);
		}

		public void setAgeSegment(SelectAge.AgeSegment segment)
		{
			m_segment = segment;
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
			m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.SelectAge);
		}

		void onClickConfirmBtn()
		{
			// Continues only when the billing info accepts the segment; otherwise the panel stays
			// open.
			if (GameManager.getInstance.user.userBillingInfo.selectAgeSegment(m_segment))
			{
				m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.KobanBuyConfirm);
				// The confirm panel is activated first, and then continueKobanBuy runs the
				// purchase checks again with the new age.
				m_buyKobanPopup.buyKobanConfirm.continueKobanBuy();
			}
		}
	}
}
