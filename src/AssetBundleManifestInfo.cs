/*
 * Holds one asset bundle's manifest entry: its name, contained assets, hash, CRC, dependencies,
 * file size and per-asset sprite rectangles, filled through the constructor or the setters. The
 * constructor swaps null dependencies and null sprite sets for empty ones, so the sprite lookups
 * can index the outer map without a null check. hashedDir turns the bundle name into a nested
 * storage path, and toString gives a multi-line text dump.
 */
namespace Lambda
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Security.Cryptography;
	using UnityEngine;

	[Serializable]
	public class AssetBundleManifestInfo
	{
		private string m_bundlename;
		private string m_filename;
		private string[] m_assets;
		private	Hash128 m_hash;
		private string m_hashStr;
		private string m_crc;
		private string[] m_dependencies;
		private long m_filesize;
		private Dictionary<string, Dictionary<string, Rect>> m_spritesets;	// AssetName<SpriteName, Rect>

		public AssetBundleManifestInfo(
			string _bundlename = null,
			string[] _assets = null,
			Hash128 _hash = default(Hash128),
			string _hashStr = null,
			string _crc = null,
			string[] _dependencies = null,
			Dictionary<string, Dictionary<string, Rect>> _spritesets = null,
			long _filesize = 0
			)
		{
			m_bundlename = _bundlename;
			m_assets = _assets;
			m_hash = _hash;
			m_hashStr = _hashStr;
			m_crc = _crc;
			m_dependencies = _dependencies;
			m_spritesets = _spritesets;
			m_filesize = _filesize;

			// Goes through the dependencies property, which reads and writes m_dependencies, so a
			// null argument ends up as an empty array.
			if (dependencies == null)
			{
				dependencies = new string[0];
			}
			if (m_spritesets == null)
			{
				m_spritesets = new Dictionary<string, Dictionary<string, Rect>>();
			}
		}

		public string bundleName
		{
			get
			{
				return m_bundlename;
			}
			set
			{
				m_bundlename = value;
			}
		}
		public string[] assets
		{
			get
			{
				return m_assets;
			}
			set
			{
				m_assets = value;
			}
		}
		public Hash128 hash
		{
			get
			{
				return m_hash;
			}
			set
			{
				m_hash = value;
			}
		}
		public string hashStr
		{
			get
			{
				return m_hashStr;
			}
			set
			{
				m_hashStr = value;
			}
		}
		public string crc
		{
			get
			{
				return m_crc;
			}
			set
			{
				m_crc = value;
			}
		}
		public string[] dependencies
		{
			get
			{
				return m_dependencies;
			}
			set
			{
				m_dependencies = value;
			}
		}
		public long filesize
		{
			get
			{
				return m_filesize;
			}
			set
			{
				m_filesize = value;
			}
		}
		/// <summary>
		/// バンドル名からMD5ハッシュ値をとり、階層化されたディレクトリ名に変換する
		/// </summary>
		public string hashedDir
		{
			get
			{
				// Non-ASCII characters in the name are encoded as '?', so names that differ only
				// in such characters give the same hash and the same directory.
				byte[] bytes = Encoding.ASCII.GetBytes(m_bundlename);
				MD5 crypto = MD5.Create();
				byte[] hash = crypto.ComputeHash(bytes);
				crypto.Clear();

				// バイナリ文字列に変換
				StringBuilder sb = new StringBuilder();
				foreach (byte b in hash)
				{
					sb.Append(b.ToString("x2"));
				}

				string hashedStr = sb.ToString();
				// The 16-byte digest gives 32 lowercase hex characters; for a digest beginning
				// ab12 the result is ab/ab12/ab12 followed by the remaining 28 characters.
				string hashedDir = hashedStr.Substring(0, 2) + "/" + hashedStr.Substring(0, 4) + "/" + hashedStr;

				return hashedDir;
			}
		}
		public Dictionary<string, Dictionary<string, Rect>> spritesets
		{
			get
			{
				return m_spritesets;
			}
			set
			{
				m_spritesets = value;
			}
		}
		public Dictionary<string, Rect> spriteset(string asset)
		{
			// An unknown asset yields a new empty map rather than null, and that map is not stored
			// in spritesets.
			return spritesets.ContainsKey(asset) ? spritesets[asset] : new Dictionary<string, Rect>();
		}
		public Rect spriteset(string asset, string sprite)
		{
			Dictionary<string, Rect> ss = spriteset(asset);
			// A missing asset or sprite gives a zero-sized Rect at the origin.
			return (ss == null) ? new Rect() : ss.ContainsKey(sprite) ? ss[sprite] : new Rect();
		}

		public string toString()
		{
			return string.Format("[Manifest]\n  bundlename: {0}\n  hash: {1}\n  crc: {2}\n  size: {3}\n  assets: {4}\n  depends: {5}",
				m_bundlename,
				m_hash.ToString(),
				m_crc,
				filesize,
				string.Join(",", assets),
				string.Join(",", m_dependencies));
		}
	}
}
