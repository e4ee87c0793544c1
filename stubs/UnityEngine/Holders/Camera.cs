// Stand-in for Unity's UnityEngine.Camera and CameraClearFlags (camera settings holder with plain screen/world
// projection; renders nothing).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Camera holds settings only and maps points between screen and world with a plain pinhole or
	/// orthographic projection sized by Screen, with no rendering.
	/// </summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3
	}

	public class Camera : Behaviour
	{
		private float m_aspect = -1f;

		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (camera != null && camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;

		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		public float aspect
		{
			get => m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight;
			set => m_aspect = value;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float ndcX, ndcY;
			if (orthographic)
			{
				ndcX = local.x / (orthographicSize * aspect);
				ndcY = local.y / orthographicSize;
			}
			else
			{
				float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				ndcX = local.x / (local.z * tanHalf * aspect);
				ndcY = local.y / (local.z * tanHalf);
			}
			return new Vector3((ndcX + 1f) * 0.5f * pixelWidth, (ndcY + 1f) * 0.5f * pixelHeight, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float ndcX = position.x / pixelWidth * 2f - 1f;
			float ndcY = position.y / pixelHeight * 2f - 1f;
			float z = position.z;
			Vector3 local;
			if (orthographic)
			{
				local = new Vector3(ndcX * orthographicSize * aspect, ndcY * orthographicSize, z);
			}
			else
			{
				float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				local = new Vector3(ndcX * z * tanHalf * aspect, ndcY * z * tanHalf, z);
			}
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 pos)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
	}
}
