// Stand-in for Unity's UnityEngine.Rect (2D rectangle value: position plus size).
using System;
using System.Globalization;

namespace UnityEngine
{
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

		public Rect(Vector2 position, Vector2 size)
		{
			x = position.x;
			y = position.y;
			width = size.x;
			height = size.y;
		}

		public static Rect zero => new Rect(0f, 0f, 0f, 0f);

		public Vector2 position
		{
			get => new Vector2(x, y);
			set
			{
				x = value.x;
				y = value.y;
			}
		}

		public Vector2 size
		{
			get => new Vector2(width, height);
			set
			{
				width = value.x;
				height = value.y;
			}
		}

		public Vector2 center
		{
			get => new Vector2(x + width / 2f, y + height / 2f);
			set
			{
				x = value.x - width / 2f;
				y = value.y - height / 2f;
			}
		}

		public Vector2 min => new Vector2(xMin, yMin);
		public Vector2 max => new Vector2(xMax, yMax);

		public float xMin
		{
			get => Math.Min(x, x + width);
			set
			{
				float oldMax = xMax;
				x = value;
				width = oldMax - x;
			}
		}

		public float yMin
		{
			get => Math.Min(y, y + height);
			set
			{
				float oldMax = yMax;
				y = value;
				height = oldMax - y;
			}
		}

		public float xMax
		{
			get => Math.Max(x, x + width);
			set => width = value - x;
		}

		public float yMax
		{
			get => Math.Max(y, y + height);
			set => height = value - y;
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point) => Contains((Vector2)point);

		public static bool operator ==(Rect lhs, Rect rhs) => lhs.Equals(rhs);
		public static bool operator !=(Rect lhs, Rect rhs) => !lhs.Equals(rhs);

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
