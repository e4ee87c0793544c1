// Stand-in for Unity's UnityEngine.Rect (2D rectangle value: position plus size).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Only position and size are stored; Unity's Rect also offers xMin, xMax, center, Contains and
	/// Overlaps.
	/// </summary>
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override bool Equals(object other) => other is Rect r && Equals(r);

		public bool Equals(Rect other) => x == other.x && y == other.y && width == other.width && height == other.height;

		public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(x:" + x.ToString("F2", c) + ", y:" + y.ToString("F2", c) + ", width:" + width.ToString("F2", c) + ", height:" + height.ToString("F2", c) + ")";
		}
	}
}
