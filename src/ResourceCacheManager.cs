using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// Keeps downloaded asset bundles on disk, one file per bundle version:
	/// persistentDataPath/AssetBundleCache/&lt;manifest hashedDir&gt;/&lt;manifest hash&gt;. A bundle
	/// counts as cached only in the version the manifest names, so a new hash means a new
	/// download, and saving it removes the older version. Loads are read from disk in update(),
	/// which ResourceManager calls once a frame.
	/// </summary>
	public class ResourceCacheManager
	{
		public class CacheFileInfo
		{
			public bool isReady;
			public byte[] data;
		}

		public class ResourceCacheOperation
		{
			/// <summary>
			/// 0 to 100, as ResourceOperation.progress.
			/// </summary>
			public float progress;
			public CacheFileInfo cacheFileInfo = new CacheFileInfo();
			public string path;
			public Action<CacheFileInfo> callback;
		}

		private static ResourceCacheManager s_instance;

		public static ResourceCacheManager instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new ResourceCacheManager();
				}
				return s_instance;
			}
		}

		private List<ResourceCacheOperation> m_loading = new List<ResourceCacheOperation>();

		private static string cacheRoot
		{
			get { return Path.Combine(Application.persistentDataPath, "AssetBundleCache"); }
		}

		private static string filePath(AssetBundleManifestInfo manifestInfo)
		{
			return Path.Combine(cacheRoot, manifestInfo.hashedDir, manifestInfo.hashStr);
		}

		public bool isCached(AssetBundleManifestInfo manifestInfo)
		{
			return FileUtility.IsFileExists(filePath(manifestInfo));
		}

		/// <summary>
		/// Returns null when the bundle is not cached in this version. Otherwise the file is read
		/// on the next update(), which marks cacheFileInfo ready and calls the callback.
		/// </summary>
		public ResourceCacheOperation load(AssetBundleManifestInfo manifestInfo, Action<CacheFileInfo> callback)
		{
			if (!isCached(manifestInfo))
			{
				return null;
			}
			var op = new ResourceCacheOperation();
			op.path = filePath(manifestInfo);
			op.callback = callback;
			m_loading.Add(op);
			return op;
		}

		public void save(AssetBundleManifestInfo manifestInfo, byte[] data, Action callback = null)
		{
			string path = filePath(manifestInfo);
			FileUtility.DeleteDirectory(Path.GetDirectoryName(path));
			FileUtility.WriteBytes(path, data);
			if (callback != null)
			{
				callback();
			}
		}

		public void update()
		{
			if (m_loading.Count == 0)
			{
				return;
			}
			var operations = m_loading;
			m_loading = new List<ResourceCacheOperation>();
			foreach (var op in operations)
			{
				op.cacheFileInfo.data = FileUtility.ReadBytes(op.path);
				op.cacheFileInfo.isReady = true;
				op.progress = 100f;
				if (op.callback != null)
				{
					op.callback(op.cacheFileInfo);
				}
			}
		}

		/// <summary>
		/// Deletes every cached bundle, one top folder of the cache a frame so that a large cache
		/// does not hold up a single frame. With showLoading the loading display is up meanwhile.
		/// </summary>
		public IEnumerator deleteUpdate(bool showLoading)
		{
			if (showLoading)
			{
				APIManager.instance.ShowLoading();
			}
			if (Directory.Exists(cacheRoot))
			{
				foreach (string dir in Directory.GetDirectories(cacheRoot))
				{
					FileUtility.DeleteDirectory(dir);
					yield return null;
				}
			}
			if (showLoading)
			{
				APIManager.instance.CloseLoading();
			}
		}
	}
}
