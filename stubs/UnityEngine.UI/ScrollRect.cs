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
			Elastic
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		private float m_HorizontalPosition;
		private float m_VerticalPosition = 1f;
		private Scrollbar m_HorizontalScrollbar;

		public MovementType movementType { get; set; } = MovementType.Elastic;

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
			onValueChanged.Invoke(normalizedPosition);
		}
	}
}
