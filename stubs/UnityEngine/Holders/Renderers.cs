// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer,
// MeshFilter and Mesh (renderer settings and mesh data holders; draw nothing).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// A blank material, as the prefab a renderer stands for had one.
		private Material m_sharedMaterial = new Material();
		private Material m_instance;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get => m_sharedMaterial;
			set
			{
				m_sharedMaterial = value;
				m_instance = null;
			}
		}

		public Material material
		{
			get
			{
				if (m_instance == null && m_sharedMaterial != null)
				{
					m_instance = new Material(m_sharedMaterial);
					m_instance.name = m_sharedMaterial.name + " (Instance)";
					m_sharedMaterial = m_instance;
				}
				return m_instance;
			}
			set
			{
				m_sharedMaterial = value;
				m_instance = value;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer
	{
		private List<Vector3> m_positions = new List<Vector3>();

		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public int positionCount
		{
			get => m_positions.Count;
			set
			{
				while (m_positions.Count > value)
				{
					m_positions.RemoveAt(m_positions.Count - 1);
				}
				while (m_positions.Count < value)
				{
					m_positions.Add(Vector3.zero);
				}
			}
		}

		public void SetPositions(Vector3[] positions)
		{
			int count = System.Math.Min(positions.Length, m_positions.Count);
			for (int i = 0; i < count; i++)
			{
				m_positions[i] = positions[i];
			}
		}
	}

	public class MeshFilter : Component
	{
		private Mesh m_mesh;

		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
				{
					m_mesh = new Mesh();
				}
				return m_mesh;
			}
			set => m_mesh = value;
		}
	}

	public class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];
		private Vector2[] m_uv = new Vector2[0];
		private int[] m_triangles = new int[0];

		public Vector3[] vertices
		{
			get => (Vector3[])m_vertices.Clone();
			set => m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
		}

		public Vector2[] uv
		{
			get => (Vector2[])m_uv.Clone();
			// Any length is stored as given. Unity rejects a uv array whose length differs from
			// the vertex count.
			set => m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone();
		}

		public int[] triangles
		{
			get => (int[])m_triangles.Clone();
			// Indices are stored without any check against the vertex count. Unity rejects
			// triangles that refer to vertices beyond the end of the vertex array.
			set => m_triangles = value == null ? new int[0] : (int[])value.Clone();
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_uv = new Vector2[0];
			m_triangles = new int[0];
		}
	}
}
