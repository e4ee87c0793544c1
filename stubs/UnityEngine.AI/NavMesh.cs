// Stand-in for Unity's UnityEngine.AI (NavMesh): no navigation mesh is modelled, every point is on the mesh and every path is the straight line.

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus
	{
		PathComplete,
		PathInvalid
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public float distance { get; set; }
		public int mask { get; set; }
		public bool hit { get; set; }
	}

	public sealed class NavMeshPath
	{
		private Vector3[] m_Corners = new Vector3[0];

		public Vector3[] corners
		{
			get { return (Vector3[])m_Corners.Clone(); }
		}

		public NavMeshPathStatus status { get; private set; } = NavMeshPathStatus.PathInvalid;

		internal void SetStraight(Vector3 sourcePosition, Vector3 targetPosition)
		{
			m_Corners = new[] { sourcePosition, targetPosition };
			status = NavMeshPathStatus.PathComplete;
		}
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		private const int WalkableAreaMask = 1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// maxDistance and areaMask are ignored and a hit is always found, while Unity returns
			// false when no mesh lies within maxDistance.
			hit = new NavMeshHit
			{
				position = sourcePosition,
				distance = 0f,
				mask = WalkableAreaMask,
				hit = true
			};
			return true;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.SetStraight(sourcePosition, targetPosition);
			return true;
		}
	}

	public sealed class NavMeshObstacle : Behaviour
	{
		public bool carving { get; set; }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
	}
}
