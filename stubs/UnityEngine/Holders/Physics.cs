// Stand-in for Unity's UnityEngine physics: Collider, BoxCollider, Collider2D, Rigidbody, Physics and Physics2D. A ray
// cast hits the box colliders of the active objects on the layers of its mask (the nearest one); there is no physics
// simulation, and 2D ray casts hit nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>The distance along the ray at which it enters the collider, if it does.</summary>
		internal virtual bool Intersect(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Center;
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 size { get => m_Size; set => m_Size = value; }

		// The box in the object's own space, where the ray is a line through two points.
		internal override bool Intersect(Ray ray, out float distance)
		{
			Vector3 a = transform.InverseTransformPoint(ray.origin), b = transform.InverseTransformPoint(ray.origin + ray.direction);
			float[] origin = { a.x, a.y, a.z }, step = { b.x - a.x, b.y - a.y, b.z - a.z };
			float[] center = { m_Center.x, m_Center.y, m_Center.z }, size = { m_Size.x, m_Size.y, m_Size.z };
			float enter = 0f, exit = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = step[i], min = center[i] - size[i] / 2f, max = center[i] + size[i] / 2f;
				if (d == 0f)
				{
					if (o < min || o > max) enter = float.PositiveInfinity;
					continue;
				}
				float t0 = (min - o) / d, t1 = (max - o) / d;
				enter = Mathf.Max(enter, Mathf.Min(t0, t1));
				exit = Mathf.Min(exit, Mathf.Max(t0, t1));
			}
			distance = enter;
			return enter <= exit;
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public class Rigidbody : Component
	{
		public void AddForce(Vector3 force)
		{
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			float nearest = maxDistance;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Intersect(ray, out float distance) && distance <= nearest)
				{
					nearest = distance;
					hitInfo = new RaycastHit { point = ray.GetPoint(distance), collider = collider };
				}
			}
			return hitInfo.collider != null;
		}
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return default;
		}
	}
}
