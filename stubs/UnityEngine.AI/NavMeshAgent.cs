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
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public int avoidancePriority { get; set; } = 50;
		public bool updateRotation { get; set; } = true;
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

		public bool pathPending
		{
			get { return false; }
		}

		public bool isOnNavMesh
		{
			get { return true; }
		}

		public Vector3 nextPosition
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Vector3 destination
		{
			get { return m_HasDestination ? m_Destination : transform.position; }
			set { SetDestination(value); }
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

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			return NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
		}

		public void ResetPath()
		{
			m_HasDestination = false;
			m_HasPath = false;
			velocity = Vector3.zero;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			ResetPath();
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
