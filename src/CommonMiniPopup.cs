using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	/// <summary>
	/// Small popup with one message and a close button; DialogUtility.ShowCommmonMiniPopup wires the
	/// button.
	/// </summary>
	public class CommonMiniPopup : BGManagedPopup
	{
		[SerializeField] TextMeshProUGUI m_contentText = null;
		[SerializeField] Button m_closeBtn = null;

		public Button closeBtn
		{
			get { return m_closeBtn; }
		}

		public void setContentText(string text)
		{
			m_contentText.text = text;
		}
	}
}
