using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Lambda.Net;

namespace Lambda
{
	/// <summary>
	/// Talks to the asset server (NetEnv.AssetURLBase): fetches and reads the bundle manifest,
	/// downloads bundles, and keeps the bundles loaded in this run by manifest key (lower case,
	/// "^" for "/"). Bundles are stored and loaded as the server sends them: the bundle keys in
	/// NetEnv are placeholders, so no decryption is done.
	/// </summary>
	public class AssetBundleCacheManager
	{
		/// <summary>
		/// One bundle download. reqOperation is null when the bundle was already in the disk
		/// cache, so there was nothing to fetch.
		/// </summary>
		public class AssetBundleLoadOperation
		{
			public AssetBundleManifestInfo manifestInfo;
			public UnityWebRequestAsyncOperation reqOperation;
			public Action<AssetBundleLoadOperation> callback;

			/// <summary>
			/// 0 to 100, as ResourceOperation.progress.
			/// </summary>
			public float progress
			{
				get { return reqOperation == null ? 100f : reqOperation.progress * 100f; }
			}

			/// <summary>
			/// Reports the finished download to whoever asked for it.
			/// </summary>
			public void OnCompleteCallBack(ResourceOperation resourceOperation)
			{
				if (callback != null)
				{
					callback(this);
				}
			}
		}

		/// <summary>
		/// File name of the manifest under AssetURLBase.
		/// </summary>
		public const string MANIFEST_NAME = "manifest";

		private static AssetBundleCacheManager s_instance;

		public static AssetBundleCacheManager instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new AssetBundleCacheManager();
				}
				return s_instance;
			}
		}

		private Dictionary<string, AssetBundle> m_bundles = new Dictionary<string, AssetBundle>();

		public CygnusWebRequestAsyncOperation loadAssetBundleManifest()
		{
			UnityWebRequest request = UnityWebRequest.Get(NetEnv.instance.AssetURLBase + "/" + MANIFEST_NAME);
			return new CygnusWebRequestAsyncOperation(request.SendWebRequest());
		}

		/// <summary>
		/// The manifest text (after ResourceManager has inflated it) is a header line and then one
		/// bundle a line, tab-separated: key, hash, crc, size in bytes, asset names and dependency
		/// keys, the last two as comma lists. It replaces the master's manifest table.
		/// </summary>
		public void parseAssetBundleManifest(string text)
		{
			var manifest = new Dictionary<string, AssetBundleManifestInfo>();
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			for (int i = 1; i < lines.Length; i++)
			{
				if (string.IsNullOrEmpty(lines[i])) continue;
				string[] columns = lines[i].Split('\t');
				var info = new AssetBundleManifestInfo(columns[0], splitList(columns[4]), default(Hash128), columns[1], columns[2], splitList(columns[5]), null, Util.TryParseToLong(columns[3]));
				manifest[info.bundleName] = info;
			}
			GameManager.getInstance.master.dicAssetBundleManifestInfo = manifest;
		}

		private static string[] splitList(string list)
		{
			return list.Length == 0 ? new string[0] : list.Split(',');
		}

		/// <summary>
		/// Starts the download of a bundle that is not in the disk cache. Returns null for no
		/// manifest entry.
		/// </summary>
		public AssetBundleLoadOperation download(AssetBundleManifestInfo manifestInfo, Action<AssetBundleLoadOperation> callback)
		{
			if (manifestInfo == null)
			{
				return null;
			}
			var operation = new AssetBundleLoadOperation();
			operation.manifestInfo = manifestInfo;
			operation.callback = callback;
			if (!ResourceCacheManager.instance.isCached(manifestInfo))
			{
				operation.reqOperation = UnityWebRequest.Get(NetEnv.instance.AssetURLBase + "/" + manifestInfo.bundleName).SendWebRequest();
			}
			return operation;
		}

		/// <summary>
		/// Makes a bundle of the downloaded or cached bytes, keeps it under the operation's bundle
		/// key for CachedBundle, and hands it to the callback.
		/// </summary>
		public void decodeAndLoad(ResourceOperation resourceOperation, byte[] data, Action<ResourceOperation, AssetBundle> callback)
		{
			AssetBundleCreateRequest request = AssetBundle.LoadFromMemoryAsync(data);
			request.completed += _ =>
			{
				m_bundles[resourceOperation.AssetBundleName] = request.assetBundle;
				callback(resourceOperation, request.assetBundle);
			};
		}

		/// <summary>
		/// The bundle loaded in this run, or null. Takes a bundle name in either form ("a/b" or
		/// the manifest key "a^b").
		/// </summary>
		public static AssetBundle CachedBundle(string name)
		{
			AssetBundle bundle;
			instance.m_bundles.TryGetValue(name.Replace("/", "^").ToLower(), out bundle);
			return bundle;
		}
	}
}
