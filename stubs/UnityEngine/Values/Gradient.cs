// Stand-in for Unity's UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (colour keys and alpha keys,
// evaluated by linear blending).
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

		public Color Evaluate(float time)
		{
			Color c = EvaluateColor(time);
			c.a = EvaluateAlpha(time);
			return c;
		}

		private Color EvaluateColor(float time)
		{
			if (m_colorKeys.Length == 0)
			{
				return Color.white;
			}
			if (time <= m_colorKeys[0].time)
			{
				return m_colorKeys[0].color;
			}
			for (int i = 1; i < m_colorKeys.Length; i++)
			{
				GradientColorKey k1 = m_colorKeys[i];
				if (time <= k1.time)
				{
					GradientColorKey k0 = m_colorKeys[i - 1];
					float span = k1.time - k0.time;
					return Color.Lerp(k0.color, k1.color, span > 0f ? (time - k0.time) / span : 1f);
				}
			}
			return m_colorKeys[m_colorKeys.Length - 1].color;
		}

		private float EvaluateAlpha(float time)
		{
			if (m_alphaKeys.Length == 0)
			{
				return 1f;
			}
			if (time <= m_alphaKeys[0].time)
			{
				return m_alphaKeys[0].alpha;
			}
			for (int i = 1; i < m_alphaKeys.Length; i++)
			{
				GradientAlphaKey k1 = m_alphaKeys[i];
				if (time <= k1.time)
				{
					GradientAlphaKey k0 = m_alphaKeys[i - 1];
					float span = k1.time - k0.time;
					return Mathf.Lerp(k0.alpha, k1.alpha, span > 0f ? (time - k0.time) / span : 1f);
				}
			}
			return m_alphaKeys[m_alphaKeys.Length - 1].alpha;
		}

		private static T[] Sorted<T>(T[] keys, Func<T, float> time)
		{
			T[] copy = (T[])keys.Clone();
			Array.Sort(copy, (a, b) => time(a).CompareTo(time(b)));
			return copy;
		}
	}
}
