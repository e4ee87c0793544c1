// Stand-in for Unity's UnityEngine.UI (uGUI) layout holders: CanvasScaler, LayoutElement; HorizontalLayoutGroup lays its
// children out in a row.
using System.Linq;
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

	/// <summary>Lays its active children out side by side, centred on it, each as wide as its rectangle and spacing apart, as
	/// Unity's layout does before a frame is drawn.</summary>
	public class HorizontalLayoutGroup : UIBehaviour
	{
		public float spacing { get; set; }

		void LateUpdate()
		{
			var children = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Cast<RectTransform>().ToList();
			float x = -(children.Sum(c => c.sizeDelta.x) + spacing * (children.Count - 1)) / 2f;
			foreach (RectTransform child in children)
			{
				child.anchoredPosition = new Vector2(x + child.sizeDelta.x * child.pivot.x, child.anchoredPosition.y);
				x += child.sizeDelta.x + spacing;
			}
		}
	}
}
