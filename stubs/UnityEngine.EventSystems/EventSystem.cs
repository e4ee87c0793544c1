// Stand-in for Unity's UnityEngine.EventSystems.EventSystem and input modules (the pointer is never over UI; Host.Tap
// sends a tap's click).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();
		private static EventSystem s_Current;

		public static EventSystem current
		{
			get
			{
				s_EventSystems.RemoveAll(system => system == null);
				if (s_Current == null && s_EventSystems.Count > 0)
				{
					s_Current = s_EventSystems[0];
				}
				return s_Current;
			}
			set
			{
				s_Current = value;
			}
		}

		public int pixelDragThreshold { get; set; } = 10;

		public BaseInputModule currentInputModule
		{
			get { return GetComponent<BaseInputModule>(); }
		}

		public bool IsPointerOverGameObject()
		{
			// Unity's returns true when its raycasters hit an object under the pointer, but here
			// it is always false.
			return false;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_EventSystems.Contains(this))
			{
				s_EventSystems.Add(this);
			}
		}

		protected override void OnDisable()
		{
			s_EventSystems.Remove(this);
			if (s_Current == this)
			{
				s_Current = null;
			}
			base.OnDisable();
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
	}

	public class StandaloneInputModule : BaseInputModule
	{
	}
}
