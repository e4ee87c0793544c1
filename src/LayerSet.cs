using System.Linq;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// The canvases of one screen layer; UI prefabs are parented to a canvas, or to a panel inside
	/// one, by name.
	/// </summary>
	public class LayerSet : MonoBehaviour
	{
		public GameObject[] m_Canvases;

		void Awake()
		{
			// Where no canvases are listed, the set's canvases are the ones under it.
			if (m_Canvases == null || m_Canvases.Length == 0)
			{
				m_Canvases = GetComponentsInChildren<Canvas>(true).Select(x => x.gameObject).ToArray();
			}
		}

		/// <summary>
		/// The scene's default layer set: the object tagged GameTagName.LayerSet.
		/// </summary>
		public static LayerSet getLayerSet()
		{
			GameObject obj = GameObject.FindWithTag(GameTagName.LayerSet);
			return obj != null ? obj.GetComponent<LayerSet>() : null;
		}

		/// <summary>
		/// The canvas with the given name, or null.
		/// </summary>
		public GameObject getParentCanvas(string canvasName)
		{
			return m_Canvases.Where(x => x != null && x.name == canvasName).FirstOrDefault();
		}

		/// <summary>
		/// The first object with the given name directly under one of the canvases, or null.
		/// </summary>
		public GameObject getParentCanvasPanel(string panelName)
		{
			foreach (GameObject canvas in m_Canvases)
			{
				Transform panel = canvas != null ? canvas.transform.Find(panelName) : null;
				if (panel != null)
				{
					return panel.gameObject;
				}
			}
			return null;
		}
	}
}
