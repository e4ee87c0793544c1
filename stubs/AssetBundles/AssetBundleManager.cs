// Stand-in for Unity's AssetBundleManager sample (namespace AssetBundles) with the game's additions bundleList() and
// downlodingCount(). No bundle list exists here: the manifest lists no bundles, nothing is downloaded, and an asset load
// cannot start (LoadAssetAsync gives null, which the game's loader reports as a failed load).
using System;
using System.Collections;

namespace AssetBundles
{
	public sealed class BundleManifest
	{
		internal BundleManifest() { }

		public string[] GetAllAssetBundles() { return new string[0]; }
	}

	public abstract class AssetBundleLoadAssetOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }

		protected abstract bool IsDone();
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

	public static class AssetBundleManager
	{
		static string s_baseDownloadingURL = "";

		public static BundleManifest AssetBundleManifestObject { get; private set; }

		public static void SetSourceAssetBundleURL(string absolutePath) { s_baseDownloadingURL = absolutePath; }

		// Nothing to wait for: the manifest is ready at once and lists no bundles.
		public static AssetBundleLoadAssetOperation Initialize()
		{
			AssetBundleManifestObject = new BundleManifest();
			return null;
		}

		public static string[] bundleList() { return new string[0]; }

		public static void LoadAssetBundle(string assetBundleName) { }

		public static bool IsAssetBundleDownloaded(string assetBundleName) { return false; }

		public static int downlodingCount() { return 0; }

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type) { return null; }
	}
}
