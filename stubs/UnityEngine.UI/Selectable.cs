// Stand-in for Unity's UnityEngine.UI (uGUI) controls: Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		Graphic m_targetGraphic;

		// A control made in the editor targets the Image on its own object; a control from a prefab has it.
		public Graphic targetGraphic
		{
			get { return m_targetGraphic != null ? m_targetGraphic : m_targetGraphic = GetComponent<Image>(); }
			set { m_targetGraphic = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		public virtual bool IsInteractable()
		{
			return interactable;
		}

		public virtual void Select()
		{
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool m_IsOn;
		private ToggleGroup m_Group;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
				{
					m_Group.UnregisterToggle(this);
				}
				m_Group = value;
				if (m_Group != null)
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn)
					{
						m_Group.NotifyToggleOn(this);
					}
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value); }
		}

		private void Set(bool value)
		{
			if (m_IsOn == value)
			{
				return;
			}
			if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.AnyOtherToggleOn(this))
			{
				return;
			}
			m_IsOn = value;
			if (value && m_Group != null)
			{
				m_Group.NotifyToggleOn(this);
			}
			onValueChanged.Invoke(m_IsOn);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		internal void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
			{
				m_Toggles.Add(toggle);
			}
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		internal bool AnyOtherToggleOn(Toggle toggle)
		{
			return m_Toggles.Exists(other => other != toggle && other.isOn);
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (var other in m_Toggles.ToArray())
			{
				if (other != toggle && other.isOn)
				{
					other.isOn = false;
				}
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float m_MinValue;
		private float m_MaxValue = 1f;
		private bool m_WholeNumbers;
		private float m_Value;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float minValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; Set(m_Value); }
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; Set(m_Value); }
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set { m_WholeNumbers = value; Set(m_Value); }
		}

		public float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		private void Set(float input)
		{
			float low = Math.Min(m_MinValue, m_MaxValue);
			float high = Math.Max(m_MinValue, m_MaxValue);
			float newValue = Math.Clamp(input, low, high);
			if (m_WholeNumbers)
			{
				newValue = (float)Math.Round(newValue);
			}
			if (m_Value == newValue)
			{
				return;
			}
			m_Value = newValue;
			onValueChanged.Invoke(newValue);
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		private float m_Value;
		private float m_Size = 0.2f;

		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				float newValue = Math.Clamp(value, 0f, 1f);
				if (m_Value == newValue)
				{
					return;
				}
				m_Value = newValue;
				onValueChanged.Invoke(newValue);
			}
		}

		public float size
		{
			get { return m_Size; }
			set { m_Size = Math.Clamp(value, 0f, 1f); }
		}
	}

	public class InputField : Selectable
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
