// Stand-in for Unity's UnityEngine.Random (seedable xorshift128 generator: Range with Unity's exclusive/inclusive
// rules, value, insideUnitSphere).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s_x;
		private static uint s_y;
		private static uint s_z;
		private static uint s_w;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		public static void InitState(int seed)
		{
			s_x = (uint)seed;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
		}

		public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
			{
				return (int)(minInclusive + (long)(NextUInt() % (ulong)((long)maxExclusive - minInclusive)));
			}
			if (minInclusive > maxExclusive)
			{
				return (int)(minInclusive - (long)(NextUInt() % (ulong)((long)minInclusive - maxExclusive)));
			}
			return minInclusive;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 direction = OnUnitSphere();
				float radius = (float)Math.Pow(value, 1.0 / 3.0);
				return direction * radius;
			}
		}

		private static Vector3 OnUnitSphere()
		{
			float z = Range(-1f, 1f);
			float angle = Range(0f, 2f * Mathf.PI);
			float r = (float)Math.Sqrt(1f - z * z);
			return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
		}

		private static uint NextUInt()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y;
			s_y = s_z;
			s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}
	}
}
