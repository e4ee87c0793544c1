/*
 * Age selection panel. Each configured button opens ConfirmAge preset to its segment, and the back
 * button returns to the purchase confirmation. The static age and limit texts here are shared with
 * ConfirmAge and CantBuyBecauseAge.
 */
using System;
using Lambda.Net;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	public class SelectAge : MonoBehaviour
	{
		public enum AgeSegment
		{
			Under15,
			Between16to19,
			Over20
		}

		[Serializable]
		public struct AgeSegmentBtn
		{
			public AgeSegment segment;
			public CustomButton btn;
		}

		public static string Under15AgeText = "～ 15歳";
		public static string Under15LimitText = "1か月\u30005,000円まで";
		public static string Between16to19AgeText = "16～19歳";
		public static string Between16to19LimitText = "1か月\u300030,000円まで";
		public static string Over20AgeText = "20歳 ～";
		public static string Over20LimitText = "制限なし";
		/// <summary>
		/// Pairs set in the inspector; the segment of each entry is what its button passes on.
		/// </summary>
		[SerializeField] private AgeSegmentBtn[] m_ageSegumentBtns = null;
		[SerializeField] private CustomButton m_backBtn = null;
		private BuyKobanPopup m_buyKobanPopup = null;

		public void initialize(BuyKobanPopup buyKobanPopup)
		{
			m_buyKobanPopup = buyKobanPopup;
			// aboutAge
			foreach (var ageSegumentBtn in m_ageSegumentBtns)
			{
				// The foreach variable is fresh on each iteration in C#, so every listener keeps
				// the segment of its own entry.
				ageSegumentBtn.btn.onClick.AddListener(() =>
				{
					onClickAgeBtn(ageSegumentBtn.segment);
				});
			}
			
			// 戻る
			m_backBtn.onClick.AddListener(onClickBackBtn);
		}
		
		void onClickAgeBtn(AgeSegment segment)
		{
			m_buyKobanPopup.confirmAge.setAgeSegment(segment);
			m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.ConfirmAge);
		}

		void onClickBackBtn()
		{
			m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.KobanBuyConfirm);
		}
	}
}
