// Stand-in for Unity's UnityEngine.UI (uGUI) ScrollRect: holds scroll positions and mirrors them to its scrollbars (no layout or inertia).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		private float m_HorizontalPosition;
		private float m_VerticalPosition = 1f;
		private Scrollbar m_HorizontalScrollbar;
		private Scrollbar m_VerticalScrollbar;

		public RectTransform content { get; set; }

		public RectTransform viewport { get; set; }

		public bool horizontal { get; set; } = true;

		public bool vertical { get; set; } = true;

		public MovementType movementType { get; set; } = MovementType.Elastic;

		public Vector2 velocity { get; set; }

		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
			set
			{
				m_HorizontalScrollbar = value;
				if (value != null)
				{
					value.value = m_HorizontalPosition;
				}
			}
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set
			{
				m_VerticalScrollbar = value;
				if (value != null)
				{
					value.value = m_VerticalPosition;
				}
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_HorizontalPosition; }
			set { SetPosition(value, m_VerticalPosition); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_VerticalPosition; }
			set { SetPosition(m_HorizontalPosition, value); }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(m_HorizontalPosition, m_VerticalPosition); }
			set { SetPosition(value.x, value.y); }
		}

		public void StopMovement()
		{
			velocity = Vector2.zero;
		}

		private void SetPosition(float horizontalPosition, float verticalPosition)
		{
			if (movementType != MovementType.Unrestricted)
			{
				horizontalPosition = Math.Clamp(horizontalPosition, 0f, 1f);
				verticalPosition = Math.Clamp(verticalPosition, 0f, 1f);
			}
			if (horizontalPosition == m_HorizontalPosition && verticalPosition == m_VerticalPosition)
			{
				return;
			}
			m_HorizontalPosition = horizontalPosition;
			m_VerticalPosition = verticalPosition;
			if (m_HorizontalScrollbar != null)
			{
				m_HorizontalScrollbar.value = horizontalPosition;
			}
			if (m_VerticalScrollbar != null)
			{
				m_VerticalScrollbar.value = verticalPosition;
			}
			onValueChanged.Invoke(normalizedPosition);
		}
	}
}
