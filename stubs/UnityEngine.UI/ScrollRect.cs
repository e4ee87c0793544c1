// Stand-in for Unity's UnityEngine.UI (uGUI) ScrollRect: holds scroll positions and mirrors them to its scrollbars and to
// its content (a child of it), along each axis where the content is longer than the ScrollRect's own rectangle (its view);
// a drag moves the content with the pointer along the axes it scrolls, kept within the content (no layout, inertia or
// elastic overshoot).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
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
		private Vector2 m_PointerStartPosition;
		private Vector2 m_ContentStartPosition;

		public RectTransform content { get; set; }

		public bool horizontal { get; set; } = true;

		public bool vertical { get; set; } = true;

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
			if (content != null)
			{
				Rect view = ((RectTransform)transform).rect, rect = content.rect;
				Vector2 position = content.anchoredPosition;
				if (rect.width > view.width) position.x = view.x - horizontalPosition * (rect.width - view.width) - rect.x;
				if (rect.height > view.height) position.y = view.y - verticalPosition * (rect.height - view.height) - rect.y;
				content.anchoredPosition = position;
			}
			onValueChanged.Invoke(normalizedPosition);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			m_PointerStartPosition = eventData.position;
			m_ContentStartPosition = content != null ? content.anchoredPosition : Vector2.zero;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (content == null)
			{
				return;
			}
			Vector3 scale = transform.lossyScale;
			Vector2 position = m_ContentStartPosition + new Vector2((eventData.position.x - m_PointerStartPosition.x) / scale.x, (eventData.position.y - m_PointerStartPosition.y) / scale.y);
			Rect view = ((RectTransform)transform).rect, rect = content.rect;
			SetPosition(horizontal ? Normalized(position.x + rect.x, rect.width, view.x, view.width, m_HorizontalPosition) : m_HorizontalPosition,
				vertical ? Normalized(position.y + rect.y, rect.height, view.y, view.height, m_VerticalPosition) : m_VerticalPosition);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
		}

		// The position, along one axis, of content whose rectangle starts at start: 0 where its start meets the view's, 1
		// where its end meets the view's end; the current one where the content is no longer than the view.
		private static float Normalized(float start, float length, float viewStart, float viewLength, float current)
		{
			return length > viewLength ? (viewStart - start) / (length - viewLength) : current;
		}
	}
}
