// Stand-in for TextMeshPro (TMPro) TMP_InputField: text with change and end-edit events.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private string m_Text = string.Empty;

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public int characterLimit { get; set; }

		public string text
		{
			get { return m_Text; }
			set
			{
				string newText = value ?? string.Empty;
				if (characterLimit > 0 && newText.Length > characterLimit)
				{
					newText = newText.Substring(0, characterLimit);
				}
				if (m_Text == newText)
				{
					return;
				}
				m_Text = newText;
				onValueChanged.Invoke(m_Text);
			}
		}

		public void ActivateInputField()
		{
		}
	}
}
