// Stand-in for Unity's UnityEngine.Texture, Texture2D, TextureFormat and TextureWrapMode (size holders; LoadImage
// keeps the encoded bytes and reads the PNG/JPEG size; every pixel reads as white).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		public virtual int width => 0;
		public virtual int height => 0;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		private int m_width;
		private int m_height;

		// Blank placeholder texture for assets that do not exist here.
		public Texture2D() : this(1, 1)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// The mipChain argument is ignored, because no pixel storage or mip levels exist here;
		/// Unity allocates the mip levels when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_width = width;
			m_height = height;
			format = textureFormat;
		}

		public TextureFormat format { get; private set; }

		public override int width => m_width;
		public override int height => m_height;

		internal byte[] encodedData { get; private set; }

		public bool LoadImage(byte[] data)
		{
			if (data == null || !TryReadSize(data, out int w, out int h))
			{
				return false;
			}
			encodedData = (byte[])data.Clone();
			m_width = w;
			m_height = h;
			return true;
		}

		public Color GetPixel(int x, int y)
		{
			return Color.white;
		}

		private static bool TryReadSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				width = ReadBigEndian(data, 16, 4);
				height = ReadBigEndian(data, 20, 4);
				return width > 0 && height > 0;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF)
					{
						i++;
						continue;
					}
					byte marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = ReadBigEndian(data, i + 5, 2);
						width = ReadBigEndian(data, i + 7, 2);
						return width > 0 && height > 0;
					}
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7) || marker == 0xFF)
					{
						i += marker == 0xFF ? 1 : 2;
						continue;
					}
					i += 2 + ReadBigEndian(data, i + 2, 2);
				}
			}
			return false;
		}

		private static int ReadBigEndian(byte[] data, int offset, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++)
			{
				value = (value << 8) | data[offset + i];
			}
			return value;
		}
	}
}
