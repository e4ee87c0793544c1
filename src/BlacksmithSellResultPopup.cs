/*
 * Displays the spirit iron, yarn and gem counts from a sale and closes from its button.
 * createPopup instantiates the prefab at prefab_path immediately. loadAndCreatePopup yields on the
 * base-class loader for the EquipmentDecomposeResult type and does the same setup in a callback
 * once the popup exists. Both routes set the three counts and attach an identical close listener.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Lambda.UGUILibrary;

namespace Lambda
{
	public class BlacksmithSellResultPopup : BGManagedPopup
	{
		public const string prefab_path = "Prefabs/UI/BlackSmith/BlacksmithSellResultPopup";
		[SerializeField] TextMeshProUGUI m_spiritIronNum;
		[SerializeField] TextMeshProUGUI m_spiritYarnNum;
		[SerializeField] TextMeshProUGUI m_spiritGemNum;
		[SerializeField] CustomButton m_closeBtn;
		/// <summary>
		/// 閉じるボタン
		/// </summary>
		public CustomButton closeBtn {
			get { return m_closeBtn; }
		}



		public static BlacksmithSellResultPopup createPopup(Transform parent,
														    int spiritIronNum, int spiritYarnNum, int spiritGemNum,
															Action onClickClose)
		{
			BlacksmithSellResultPopup popup = UIPopupBase.CreatePopup<BlacksmithSellResultPopup>(prefab_path, parent);

			popup.setContentText(spiritIronNum, spiritYarnNum, spiritGemNum);

			popup.closeBtn.onClick.AddListener(
				() =>
				{
					// The caller's close action runs before the popup's own OnClose, and a null
					// action is skipped.
					if (onClickClose != null) onClickClose();
					popup.OnClose();
				});

			return popup;
		}



		public static IEnumerator loadAndCreatePopup(	Transform parent,
														int spiritIronNum, int spiritYarnNum, int spiritGemNum,
														Action onClickClose)
		{
			Action<BlacksmithSellResultPopup> createCallback =
				(popup) =>
				{
					popup.setContentText(spiritIronNum, spiritYarnNum, spiritGemNum);

					popup.closeBtn.onClick.AddListener(
						() =>
						{
							// Same order as createPopup: the caller's action first, then OnClose.
							if (onClickClose != null) onClickClose();
							popup.OnClose();
						});
				};

			yield return loadAndCreatePopup<BlacksmithSellResultPopup>(PopupType.EquipmentDecomposeResult, parent, 0, Vector3.zero, createCallback);
		}



		public void setContentText(int spiritIronNum, int spiritYarnNum, int spiritGemNum)
		{
			m_spiritIronNum.text = spiritIronNum.ToString();
			m_spiritYarnNum.text = spiritYarnNum.ToString();
			m_spiritGemNum.text = spiritGemNum.ToString();
		}
	}
}
