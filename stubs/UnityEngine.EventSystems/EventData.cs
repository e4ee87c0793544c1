// Stand-in for Unity's UnityEngine.EventSystems event data: BaseEventData, PointerEventData.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			/// <summary>
			/// Unity also has Right and Middle.
			/// </summary>
			Left
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
		public Camera pressEventCamera { get; set; }
	}
}
