// Stand-in for Unity's UnityEngine.AI.NavMeshAgent: walks straight toward its destination at `speed` with the frame loop.
using System;

namespace UnityEngine.AI
{
	public sealed class NavMeshAgent : MonoBehaviour
	{
		[NonSerialized] private Vector3 m_Destination;
		[NonSerialized] private bool m_HasDestination;
		[NonSerialized] private bool m_HasPath;
		[NonSerialized] private Vector3 m_Velocity;

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public bool isStopped { get; set; }

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public bool hasPath
		{
			get { return m_HasPath; }
		}

		public float remainingDistance
		{
			get { return m_HasDestination ? (m_Destination - transform.position).magnitude : 0f; }
		}

		public NavMeshPath path
		{
			get
			{
				var current = new NavMeshPath();
				if (hasPath)
				{
					current.SetStraight(transform.position, m_Destination);
				}
				return current;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			m_Destination = target;
			m_HasDestination = true;
			m_HasPath = remainingDistance > stoppingDistance;
			return true;
		}

		private void Update()
		{
			if (!hasPath || isStopped)
			{
				velocity = Vector3.zero;
				return;
			}
			Vector3 toTarget = m_Destination - transform.position;
			float distance = toTarget.magnitude;
			// The agent moves at full speed from its first frame, without the acceleration and
			// turning of Unity's agent.
			float step = speed * Time.deltaTime;
			Vector3 move;
			if (step >= distance)
			{
				move = toTarget;
				transform.position = m_Destination;
			}
			else
			{
				move = toTarget * (step / distance);
				transform.position = transform.position + move;
			}
			velocity = Time.deltaTime > 0f ? move * (1f / Time.deltaTime) : Vector3.zero;
			if (remainingDistance <= stoppingDistance)
			{
				m_HasPath = false;
				velocity = Vector3.zero;
			}
		}
	}
}
