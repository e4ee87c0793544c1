// Stand-in for Unity's UnityEngine.Matrix4x4 (the game only uses identity: the diagonal fields it sets).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4
	{
		public float m00;
		public float m11;
		public float m22;
		public float m33;

		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };
	}
}
