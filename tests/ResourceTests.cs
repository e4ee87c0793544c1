/*
 * Exercises ResourceCacheManager with bundles that differ only in their hash string. It covers
 * saving, the isCached check, the load that completes on update, clearing through deleteUpdate,
 * and a new hash replacing the cached version.
 */
using System.Collections;
using Lambda;
using UnityEngine;
using Xunit;

/// <summary>The on-disk cache of downloaded asset bundles.</summary>
public class ResourceTests
{
	/// <summary>
	/// Everything but the hash is fixed, so two bundles built here name the same asset at different
	/// versions.
	/// </summary>
	static AssetBundleManifestInfo Bundle(string hash)
	{
		return new AssetBundleManifestInfo("bg^10005_01", new[] { "10005_01" }, default(Hash128), hash, "0", null, null, 3);
	}

	[Fact]
	public void SavedBundleIsFoundAndReadBackUntilTheCacheIsCleared()
	{
		Engine.Reset();
		ResourceCacheManager cache = ResourceCacheManager.instance;
		AssetBundleManifestInfo bundle = Bundle("0a1b2c");

		// Before any save, load returns null instead of an operation.
		Assert.Null(cache.load(bundle, null));
		cache.save(bundle, new byte[] { 1, 2, 3 });
		Assert.True(cache.isCached(bundle));
		ResourceCacheManager.CacheFileInfo read = null;
		ResourceCacheManager.ResourceCacheOperation op = cache.load(bundle, info => read = info);
		Assert.False(op.cacheFileInfo.isReady);
		// The read completes only inside update, so isReady flips between the two asserts.
		cache.update();
		Assert.True(op.cacheFileInfo.isReady);
		Assert.Equal(new byte[] { 1, 2, 3 }, read.data);

		IEnumerator clear = cache.deleteUpdate(false);
		// deleteUpdate is a coroutine, pumped to its end by hand here.
		while (clear.MoveNext()) { }
		Assert.False(cache.isCached(bundle));
	}

	[Fact]
	public void NewVersionOfABundleNeedsDownloadingAndReplacesTheOldOne()
	{
		Engine.Reset();
		ResourceCacheManager cache = ResourceCacheManager.instance;
		AssetBundleManifestInfo old = Bundle("0a1b2c");
		AssetBundleManifestInfo current = Bundle("ffee00");
		cache.save(old, new byte[] { 1 });

		Assert.False(cache.isCached(current));
		cache.save(current, new byte[] { 2 });
		Assert.True(cache.isCached(current));
		// Saving the new hash drops the old version from the cache.
		Assert.False(cache.isCached(old));
	}
}
