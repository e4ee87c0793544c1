// Stand-in for Unity's UnityEngine.RectTransformUtility (screen/rectangle conversions by plain geometry; a null camera
// means a screen-space overlay).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			return cam.WorldToScreenPoint(worldPoint);
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Ray ray = cam == null
				? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward)
				: cam.ScreenPointToRay(screenPoint);
			Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
			if (!plane.Raycast(ray, out float enter))
			{
				return false;
			}
			Vector3 world = ray.GetPoint(enter);
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}
