// Stand-in for Unity's UnityEngine.LayerMask (the layer name table).

namespace UnityEngine
{
	public struct LayerMask
	{
		private const int LayerCount = 32;
		private const int FirstUserLayer = 8;

		private static readonly string[] s_names = CreateBuiltinNames();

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
