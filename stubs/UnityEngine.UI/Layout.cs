// Stand-in for Unity's UnityEngine.UI (uGUI) layout holders: CanvasScaler, LayoutElement.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public enum ScreenMatchMode
		{
			Expand
		}

		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);

		public float scaleFactor { get; set; } = 1f;

		public ScreenMatchMode screenMatchMode { get; set; }

		public float matchWidthOrHeight { get; set; }
	}

	public class LayoutElement : UIBehaviour
	{
		public virtual float preferredWidth { get; set; } = -1f;

		public virtual float preferredHeight { get; set; } = -1f;
	}
}
