// Stand-in for Unity's UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (holder of colour keys and alpha keys).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	/// <summary>
	/// Only holds keys; unlike Unity's Gradient it has no Evaluate, so no colour is blended from
	/// them.
	/// </summary>
	[Serializable]
	public class Gradient
	{
		private GradientColorKey[] m_colorKeys =
		{
			new GradientColorKey(Color.white, 0f),
			new GradientColorKey(Color.white, 1f)
		};

		private GradientAlphaKey[] m_alphaKeys =
		{
			new GradientAlphaKey(1f, 0f),
			new GradientAlphaKey(1f, 1f)
		};

		public GradientColorKey[] colorKeys
		{
			get => (GradientColorKey[])m_colorKeys.Clone();
			set => m_colorKeys = Sorted(value ?? new GradientColorKey[0], k => k.time);
		}

		public GradientAlphaKey[] alphaKeys
		{
			get => (GradientAlphaKey[])m_alphaKeys.Clone();
			set => m_alphaKeys = Sorted(value ?? new GradientAlphaKey[0], k => k.time);
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		private static T[] Sorted<T>(T[] keys, Func<T, float> time)
		{
			T[] copy = (T[])keys.Clone();
			Array.Sort(copy, (a, b) => time(a).CompareTo(time(b)));
			return copy;
		}
	}
}
