// Stand-in for Unity's UnityEngine.LayerMask (layer bit mask and the layer name table).

namespace UnityEngine
{
	public struct LayerMask
	{
		private const int LayerCount = 32;
		private const int FirstUserLayer = 8;

		private static readonly string[] s_names = CreateBuiltinNames();

		private int m_Mask;

		public int value
		{
			get => m_Mask;
			set => m_Mask = value;
		}

		public static implicit operator int(LayerMask mask) => mask.m_Mask;

		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= LayerCount)
			{
				return string.Empty;
			}
			return s_names[layer] ?? string.Empty;
		}

		// The project's own layer table is not known here: a name used for the first time takes the next free user layer (8..31).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			for (int i = 0; i < LayerCount; i++)
			{
				if (s_names[i] == layerName)
				{
					return i;
				}
			}
			for (int i = FirstUserLayer; i < LayerCount; i++)
			{
				if (s_names[i] == null)
				{
					s_names[i] = layerName;
					return i;
				}
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}

		internal static void s_SetLayerName(int layer, string layerName)
		{
			s_names[layer] = layerName;
		}

		private static string[] CreateBuiltinNames()
		{
			string[] names = new string[LayerCount];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			return names;
		}
	}
}
