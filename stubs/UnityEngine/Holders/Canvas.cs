// Stand-in for Unity's UnityEngine.Canvas, CanvasGroup, RenderMode, TextAnchor and ICanvasRaycastFilter (UI canvas
// settings holders; draw nothing). A root canvas covers the screen, as Unity lays it out: its centre at the screen's,
// so that its objects' positions are screen positions.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		internal override void OnBecameActive()
		{
			if (transform.parent != null && transform.parent.GetComponentInParent<Canvas>() != null) return;
			transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			((RectTransform)transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		}
	}

	public class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;
	}
}
