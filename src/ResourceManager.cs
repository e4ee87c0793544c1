/*
 * Queues and drives asynchronous asset loads, choosing for each request between an AssetBundle
 * already in memory, a locally cached bundle file, a network download, or Unity's Resources
 * folder. The static load and loadAll build a ResourceOperation and pass it to loadMain, which
 * adds it to operatingResources (or parks it in requestQueue when its bundle is busy or too many
 * loads run) and attaches one handle: abr, rop, rcop or abao. Update runs every frame: it finishes
 * a pending manifest fetch, restarts at most one queued request, then polls each unfinished
 * operation's handle and moves it through decoding and asset loading until CallComplete fires and
 * it is removed. DownloadAllAssetBundles builds a map of bundles to prefetch, and the
 * WaitDownloadAllAssetBundles coroutine waits on that bulk operation while updating the progress
 * UI.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;

namespace Lambda
{
    /// <summary>
    /// An execution order of -1 runs this component's Awake and Update before scripts left at the
    /// default order 0, so _instance and the lists exist before those scripts call load from their
    /// own Awake.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class ResourceManager : MonoBehaviour
    {

        /// <summary>
        /// Set by Awake; the instance getter creates it lazily when it is still null.
        /// </summary>
        public static ResourceManager _instance;

        public static ResourceManager instance
        {
            get
            {
                // Initialize adds this component to a new active GameObject, which runs Awake at
                // once, so _instance is set before the return below. If an object named
                // "ResourceManager" already exists while _instance is null, Initialize does
                // nothing and the getter returns null.
                if (_instance == null)
                {
                    Initialize();
                }

                return _instance;
            }
        }

        public static ResourceManager getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Returns true only when it created the object. It returns false whenever any scene object
        /// is named "ResourceManager", whether or not that object carries this component.
        /// </summary>
        public static bool Initialize()
        {
            if (GameObject.Find("ResourceManager") == null)
            {
                GameObject resourceManager = new GameObject("ResourceManager", typeof(ResourceManager));
                // DontDestroyOnLoad keeps the manager and its in-flight operations alive across
                // scene loads.
                UnityEngine.Object.DontDestroyOnLoad(resourceManager);
            }
            else
            {
                return false;
            }

            return true;
        }

        void Start()
        {
        }

        // エディターだとAwakeじゃないとダメかも
        public void Awake()
        {
            // Each ResourceManager that awakes overwrites the static instance with itself and
            // starts with empty lists, so operations held by an earlier instance are not carried
            // over.
            _instance = this;

            operatingResources = new List<ResourceOperation>();
            manifestOperation = null;

            requestQueue = new List<ResourceOperation>();

        }

        void Update()
        {
            // The resource cache is ticked first each frame, ahead of the polling below that reads
            // rcop.cacheFileInfo.isReady.
            Lambda.ResourceCacheManager.instance.update();

            // manifestOperation is started by reloadAssetBundleManifest and is handled here once,
            // on the frame it reports done.
            if (manifestOperation != null && manifestOperation.isDone)
            {
                UnityWebRequest request = manifestOperation.webRequest.webRequest;
                if (request.isNetworkError || request.isHttpError)
                {
                    // A failed fetch is replaced while its retryCount is below 3, and each
                    // replacement carries the count plus one. Starting from 0, this allows at most
                    // four attempts.
                    if (manifestOperation.retryCount < 3)
                    {
                        request.Dispose();
                        var newOperation = AssetBundleCacheManager.instance.loadAssetBundleManifest();
                        newOperation.retryCount = manifestOperation.retryCount + 1;
                        manifestOperation = newOperation;
                    }
                    else
                    {
                        // After the last failure the manifest dictionary is at least made empty,
                        // so later code such as DownloadAllAssetBundles can read its Keys without
                        // a null check.
                        if (GameManager.getInstance.master.dicAssetBundleManifestInfo == null)
                        {
                            GameManager.getInstance.master.dicAssetBundleManifestInfo = new Dictionary<string, AssetBundleManifestInfo>();
                        }

                        request.Dispose();
                        manifestOperation = null;
                    }
                }
                else
                {
                    // The response body is deflate-compressed text. It is inflated through
                    // Ionic.Zlib, read whole into one string and handed to
                    // parseAssetBundleManifest.
                    byte[] _data = request.downloadHandler.data;
                    using (var ms = new MemoryStream(_data))
                    {
                        using (var aes = new AesManaged())
                        {
                            using (var stream = new Ionic.Zlib.DeflateStream(ms, Ionic.Zlib.CompressionMode.Decompress))
                            {
                                using (StreamReader reader = new StreamReader(stream))
                                {
                                    var buf = reader.ReadToEnd();
                                    AssetBundleCacheManager.instance.parseAssetBundleManifest(buf);
                                }
                            }
                        }
                    }
                    // The request is disposed and the field cleared, so this branch does not run
                    // again for the same response.
                    request.Dispose();
                    manifestOperation = null;
                }

            }

            // At most one queued request is resubmitted per frame, and only while fewer than
            // RequestConcurency (10) operations are tracked. loadMain may put it straight back
            // into the queue.
            if (operatingResources.Count() < RequestConcurency &&
                requestQueue.Any()
                )
            {
                loadMain(requestQueue.Dequeue());
            }

            if (operatingResources.Count(or => !or.isDone) == 0)
            {
                return;
            }

            // The loop works on a snapshot because the branches below remove entries from
            // operatingResources. Removing them while enumerating the live list would throw.
            var activeOperations = operatingResources.Where(or => !or.isDone).ToList();
            var StandbyOperations = operatingResources.Where(or => !or.isOperating).ToList();

            foreach (var or in activeOperations)
            {
                // An operation is skipped until the decodeAndLoad callback clears isDecoding.
                if (or.isDecoding) continue;

                // abr is the final stage, an asynchronous load from a bundle already in memory.
                // Progress is copied while it runs and set to 100 when it finishes.
                if (or.abr != null)
                {
                    or.progress = or.abr.progress;
                    if (!or.abr.isDone) continue;

                    or.isDone = true;
                    or.progress = 100f;

                    UnityEngine.Object asset = null;
                    // A named request picks the first loaded asset with exactly that name. With no
                    // name or no match, every loaded asset is returned through setAssets instead.
                    if (or.assetname != null && or.assetname != "")
                    {
                        asset = or.abr.allAssets.FirstOrDefault(ast => ast.name == or.assetname);
                    }
                    if (asset != null)
                    {
                        // When a Sprite is asked for but the bundle holds a Texture2D, the
                        // manifest's spriteset maps sprite names to Rects. For entries "b" and
                        // "a", two sprites are cut from the texture in key order, "a" then "b",
                        // each pivoted at its bottom-left corner.
                        if (or.type == typeof(Sprite))
                        {
                            if (asset.GetType() == typeof(UnityEngine.Texture2D))
                            {
                                AssetBundleManifestInfo _manifestInfo = GameManager.getInstance.master.getAssetBundleManifestInfo(or.AssetBundleName);
                                Dictionary<string, UnityEngine.Rect> _spriteset = _manifestInfo != null ? _manifestInfo.spriteset(or.assetname) : new Dictionary<string, Rect>();

                                if (_spriteset.Any())
                                {
                                    Texture2D _texture = (Texture2D)asset;

                                    List<UnityEngine.Object> _sprites = new List<UnityEngine.Object>();
                                    foreach (var ss in _spriteset.OrderBy(x => x.Key))
                                    {
                                        Sprite _sprite = Sprite.Create(_texture, ss.Value, Vector2.zero);
                                        _sprite.name = ss.Key;
                                        _sprites.Add(_sprite);

                                    }

                                    or.setAssets(_sprites.ToArray());
                                }
                                else
                                {
                                    // When there are no sprite rects, the whole texture becomes a
                                    // single sprite through ToSprite.
                                    or.setAsset(((Texture2D)asset).ToSprite());
                                }


                            }
                            else
                            {
                                or.setAsset(Convert.ChangeType(asset, or.type));
                            }
                        }
                        else
                        {
                            // An asset that is already an instance of the requested type is passed
                            // on unchanged, and only other assets go through Convert.ChangeType.
                            or.setAsset(or.type.IsInstanceOfType(asset) ? asset : Convert.ChangeType(asset, or.type));
                        }
                    }
                    else
                    {
                        or.setAssets((UnityEngine.Object[])or.abr.allAssets);
                    }

                    // The handle is cleared before completion so the operation carries no stale
                    // request.
                    or.abr = null;

                    or.CallComplete();

                    operatingResources.Remove(or);

                    continue;
                }

                // rop is the Resources.LoadAsync request started at the end of loadMain. Its
                // result is stored as the single asset.
                if (or.rop != null)
                {
                    or.progress = or.rop.progress;
                    if (!or.rop.isDone) continue;
                    or.isDone = true;
                    or.progress = 100f;
                    or.setAsset(or.rop.asset);
                    or.rop = null;
                    or.CallComplete();

                    operatingResources.Remove(or);
                    continue;
                }

                // rcop reads a bundle file from the local cache. Decoding waits until the file is
                // ready and every dependency listed in the manifest is present as an in-memory
                // bundle.
                if (or.rcop != null)
                {
                    or.progress = or.rcop.progress;
                    if (or.rcop.cacheFileInfo.isReady)
                    {
                        bool ready = true;
                        AssetBundleManifestInfo _ManifestInfo = GameManager.getInstance.master.getAssetBundleManifestInfo(or.AssetBundleName);
                        if (_ManifestInfo.dependencies != null)
                        {
                            foreach (string s in _ManifestInfo.dependencies)
                            {
                                AssetBundle _ab = AssetBundleCacheManager.CachedBundle(s);
                                if (_ab == null)
                                {
                                    ready = false;
                                }
                            }
                        }
                        // When a dependency is missing, rcop is kept and the check repeats on the
                        // next frame.
                        if (!ready)
                        {
                            continue;
                        }
                        or.progress = 90f;
                        or.isDecoding = true;
                        // The callback can finish in three ways. A dependency load queues
                        // LoadAllAssetsAsync for the whole bundle; a load-only request completes
                        // with just the bundle; otherwise the named asset is loaded, or the
                        // request fails when the bundle lacks it. Setting isDone back to false
                        // keeps the operation in the abr branch on later frames.
                        AssetBundleCacheManager.instance.decodeAndLoad(or, or.rcop.cacheFileInfo.data, (_or, _bundle) =>
                        {
                            _or.bundle = _bundle;

                            _or.isDecoding = false;
                            if (_or.loadByDependency)
                            {
                                _or.isDone = false;
                                _or.abr = _bundle.LoadAllAssetsAsync();
                            }
                            else if (_or.isLoadOnly)
                            {
                                _or.isDone = true;
                                _or.progress = 100f;
                                _or.CallComplete();
                                operatingResources.Remove(_or);
                            }
                            else
                            {
                                if (_bundle.Contains(_or.assetname))
                                {
                                    _or.isDone = false;
                                    _or.abr = _bundle.LoadAssetWithSubAssetsAsync(_or.assetname, _or.type);
                                }
                                else
                                {
                                    _or.isDone = true;
                                    _or.progress = 100f;
                                    _or.isError = true;
                                    _or.CallComplete();
                                    operatingResources.Remove(_or);
                                }
                            }
                        });
                        // rcop is cleared as soon as decoding starts, so later frames wait on
                        // isDecoding instead of decoding again.
                        or.rcop = null;
                        continue;
                    }
                    continue;
                }

                // abao is a network download of the bundle described by its manifestInfo.
                if (or.abao != null)
                {
                    or.progress = or.abao.progress;
                    if (!or.abao.reqOperation.isDone) continue;

                    // On a network or HTTP error the loading indicator is closed, the request is
                    // disposed and a new download of the same bundle replaces abao.
                    if (or.abao.reqOperation.webRequest.isNetworkError)
                    {
                        APIManager.instance.CloseLoading();
                        or.abao.reqOperation.webRequest.Dispose();
                        or.abao = AssetBundleCacheManager.instance.download(or.abao.manifestInfo, (AssetBundleCacheManager.AssetBundleLoadOperation ao) => { });
                    }
                    else if (or.abao.reqOperation.webRequest.isHttpError)
                    {
                        APIManager.instance.CloseLoading();
                        or.abao.reqOperation.webRequest.Dispose();
                        or.abao = AssetBundleCacheManager.instance.download(or.abao.manifestInfo, (AssetBundleCacheManager.AssetBundleLoadOperation ao) => { });
                    }
                    else
                    {
                        // Only direct requests wait for their dependencies to be in memory.
                        // Dependency loads are decoded as soon as their download completes.
                        if (!or.loadByDependency)
                        {
                            var ready = true;
                            AssetBundleManifestInfo ManifestInfo = GameManager.getInstance.master.getAssetBundleManifestInfo(or.AssetBundleName);
                            if (ManifestInfo.dependencies != null)
                            {
                                foreach (var abname in ManifestInfo.dependencies)
                                {
                                    var bundle = AssetBundleCacheManager.CachedBundle(abname);
                                    if (bundle == null)
                                    {
                                        ready = false;
                                    }
                                }
                            }
                            if (!ready)
                            {
                                continue;
                            }
                        }
                        or.progress = 90f;
                        or.isDecoding = true;
                        // The bytes are read and saved to the local cache before Dispose, since
                        // the download handler cannot be read after the request is disposed.
                        var data = or.abao.reqOperation.webRequest.downloadHandler.data;
                        ResourceCacheManager.instance.save(or.abao.manifestInfo, data);
                        or.abao.reqOperation.webRequest.Dispose();

                        AssetBundleCacheManager.instance.decodeAndLoad(or, data, (_or, _bundle) =>
                        {
                            _or.bundle = _bundle;

                            _or.isDecoding = false;
                            if (_or.isLoadOnly)
                            {
                                _or.isDone = true;
                                _or.progress = 100f;
                                _or.CallComplete();
                                operatingResources.Remove(_or);
                            }
                            else
                            {
                                if (_bundle.Contains(_or.assetname))
                                {
                                    _or.isDone = false;
                                    _or.abr = _bundle.LoadAssetWithSubAssetsAsync(_or.assetname, _or.type);
                                }
                                else
                                {
                                    _or.isDone = true;
                                    _or.progress = 100f;
                                    _or.isError = true;
                                    _or.CallComplete();
                                    operatingResources.Remove(_or);
                                }
                            }
                        });

                        // The download's own completion callback receives the ResourceOperation
                        // before abao is cleared.
                        or.abao.OnCompleteCallBack(or);
                        or.abao = null;
                    }
                    continue;
                }

                // An operation with no handle reaches this point, such as one returned early by
                // loadMain because another operation was already fetching the same bundle. It
                // continues once that bundle is in memory.
                var bundle2 = AssetBundleCacheManager.CachedBundle(@or.AssetBundleName);
                if (bundle2 != null)
                {
                    or.bundle = bundle2;
                    if (or.isLoadOnly)
                    {
                        or.isDone = true;
                        or.progress = 100f;
                        or.CallComplete();

                        operatingResources.Remove(or);
                        continue;
                    }
                    // The named asset is loaded with its sub-assets. When the bundle lacks that
                    // name, the request completes as an error.
                    if (bundle2.Contains(or.assetname))
                    {
                        or.isDone = false;
                        or.abr = bundle2.LoadAssetWithSubAssetsAsync(or.assetname, or.type);
                    }
                    else
                    {
                        or.isDone = true;
                        or.progress = 100f;
                        or.isError = true;
                        or.CallComplete();

                        operatingResources.Remove(or);
                    }

                    continue;
                }
                // If no other operation for this bundle is still operating, nothing will bring the
                // bundle into memory, so the request fails. Otherwise it keeps waiting at progress
                // 0.
                var isOperating = operatingResources.Any(_or => _or.bundlename == or.bundlename && _or.isOperating);
                if (!isOperating)
                {
                    or.bundle = null;
                    or.isDone = true;
                    or.isError = true;
                    or.progress = 100f;
                    or.CallComplete();
                    operatingResources.Remove(or);
                    continue;
                }

                or.progress = 0f;
            }
        }

        /// <summary>
        /// Only one bulk operation is held at a time; bulkLoad replaces it.
        /// </summary>
        private AssetBundleBulkLoadOperation m_bulkOperation;
        public AssetBundleBulkLoadOperation bulkOperation
        {
            get
            {

                return m_bulkOperation;
            }
            set
            {
                m_bulkOperation = value;
            }
        }
        /// <summary>
        /// The new bulk operation is stored on the static instance, which DownloadAllAssetBundles
        /// and WaitDownloadAllAssetBundles then read.
        /// </summary>
        public AssetBundleBulkLoadOperation bulkLoad(Dictionary<string, bool> _bundleNames, Action<AssetBundleBulkLoadOperation> _completeCallback)
        {
            AssetBundleBulkLoadOperation bulkOperation = new AssetBundleBulkLoadOperation(_bundleNames, _completeCallback);
            instance.bulkOperation = bulkOperation;
            return bulkOperation;
        }


        /// <summary>
        /// An unfinished bulk operation is returned as it is instead of starting another. Map keys
        /// use "/" paths; the value is true for entries from InitialDownloadFiles and false for all
        /// others.
        /// </summary>
        public AssetBundleBulkLoadOperation DownloadAllAssetBundles(bool dlall = false)
        {
            if (bulkOperation != null && !bulkOperation.isDone) return bulkOperation;

            // True only for Wi-Fi or wired networks, not for carrier data. Only then is each owned
            // hero's full character bundle added.
            var hasInternet = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;

            var downloadDic = new Dictionary<string, bool>();
            // Manifest keys store "^" where paths have "/". They are converted here, and converted
            // back before each getAssetBundleManifestInfo lookup.
            var manifestKeys = GameManager.getInstance.master.dicAssetBundleManifestInfo.Keys.Select(bn => bn.Replace("^", "/")).ToList();

            foreach (var ifDl in InitialDownloadFiles)
            {
                var bundleName = ifDl.Replace("/", "^");
                var manifestInfo = GameManager.getInstance.master.getAssetBundleManifestInfo(bundleName);
                if (manifestInfo != null && !downloadDic.ContainsKey(ifDl))
                {
                    downloadDic.Add(ifDl, true);
                }
            }

            foreach (var bundleName in manifestKeys)
            {
                // Directory prefixes are matched without regard to case, so
                // "Scenario/story/ch_0100" is selected by "scenario".
                if (InitialDownloadDirs.Any(d => bundleName.ToLower().StartsWith(d.ToLower())))
                {
                    var abName = bundleName.Replace("/", "^");
                    var manifestInfo = GameManager.getInstance.master.getAssetBundleManifestInfo(abName);
                    if (manifestInfo != null && !downloadDic.ContainsKey(bundleName))
                    {
                        downloadDic.Add(bundleName, false);
                    }
                }
            }

            // For a hero with id 123, "character/123/icon", "character/123/cutin" and
            // "character/123/battle" are added when the manifest has them.
            foreach (var hero in GameManager.getInstance.user.userHeroInfo.heros)
            {
                var icon = string.Format("character/{0}/icon", hero.id);
                if (manifestKeys.Contains(icon) && !downloadDic.ContainsKey(icon))
                {
                    downloadDic.Add(icon, false);
                }
                var cutin = string.Format("character/{0}/cutin", hero.id);
                if (manifestKeys.Contains(cutin) && !downloadDic.ContainsKey(cutin))
                {
                    downloadDic.Add(cutin, false);
                }
                var battle = string.Format("character/{0}/battle", hero.id);
                if (manifestKeys.Contains(battle) && !downloadDic.ContainsKey(battle))
                {
                    downloadDic.Add(battle, false);
                }

                if (hasInternet)
                {
                    var character = string.Format("character/{0}", hero.id);
                    if (manifestKeys.Contains(character) && !downloadDic.ContainsKey(character))
                    {
                        downloadDic.Add(character, false);
                    }
                }
            }

            // dlall adds every remaining manifest bundle, flagged false.
            if (dlall)
            {
                foreach (var bundleName in manifestKeys)
                {
                    if (!downloadDic.ContainsKey(bundleName))
                    {
                        downloadDic.Add(bundleName, false);
                    }
                }
            }

            return bulkLoad(downloadDic, null);
        }

        /// <summary>
        /// The coroutine ends at once when there is no bulk operation, when it is already done, or
        /// when it counts no files.
        /// </summary>
        public IEnumerator WaitDownloadAllAssetBundles(bool showProgress = true)
        {
            if (bulkOperation == null)
            {
                yield break;
            }

            if (bulkOperation.isDone)
            {
                yield break;
            }

            if (bulkOperation.totalCount <= 0)
            {
                yield break;
            }

            // With known byte sizes, this branch reports doneSize against totalSize each frame.
            // Unlike the branch below, it does not call bulkOperation.update() itself.
            if (bulkOperation.totalSize > 0)
            { // ファイルサイズ情報が取れてる場合はDLの件数とサイズ、プログレスバーをだす
                if (showProgress)
                {
                    APIManager.instance.ShowDownloading();
                }

                while (!bulkOperation.isDone)
                {

                    if (showProgress)
                    {
                        long total = bulkOperation.totalSize;
                        long current = bulkOperation.doneSize;

                        APIManager.instance.UpdateDownloadProgress(current, total);

                    }

                    yield return null;

                }

                if (showProgress)
                {
                    APIManager.instance.CloseDownloading();
                }


            }
            else
            { // ファイルサイズ情報が取れなかった場合、件数、ローディングを出す。
                if (showProgress)
                {
                    APIManager.instance.ShowLoading();
                }

                while (!bulkOperation.isDone)
                {
                    // Without size information, the coroutine advances the bulk operation itself,
                    // once per frame.
                    bulkOperation.update();
                    yield return null;
                }


                if (showProgress)
                {
                    APIManager.instance.CloseLoading();
                }

            }
        }

        /// <summary>
        /// Requests one asset, with loadAll false. _dodownload false rules out the network step;
        /// _loadByDependency marks the internal requests that loadMain makes for dependencies.
        /// </summary>
        public static ResourceOperation load<T>(string _bundle, string _resource, Action<ResourceOperation> _completed = null, bool _dodownload = true, bool _loadByDependency = false) where T : UnityEngine.Object
        {
            return loadWrap(false, typeof(T), _bundle, _resource, _completed, _dodownload, _loadByDependency);
        }
        public static ResourceOperation loadAll<T>(string _bundle, string _resource, Action<ResourceOperation> _completed = null, bool _dodownload = true, bool _loadByDependency = false) where T : UnityEngine.Object
        {
            return loadWrap(true, typeof(T), _bundle, _resource, _completed, _dodownload, _loadByDependency);
        }

        /// <summary>
        /// Returns whatever loadMain returns, which is null when every source fails.
        /// </summary>
        public static ResourceOperation loadWrap(bool _loadAll, Type _type, string _bundle, string _resource, Action<ResourceOperation> _completed, bool _dodownload, bool _loadByDependency)
        {
            ResourceOperation ro = new ResourceOperation(_bundle, _resource, _type, _completed, _loadAll, _dodownload, _loadByDependency);
            return loadMain(ro);
        }

        /// <summary>
        /// Sources are tried in order: in-memory bundle, local cache file, download, then
        /// Resources. Each success attaches one handle for Update to poll, except a synchronous
        /// Resources.LoadAll, which completes at once.
        /// </summary>
        public static ResourceOperation loadMain(ResourceOperation ro)
        {
            var _bundlename = ro.bundlename;
            var _assetname = ro.assetname;
            var _type = ro.type;
            var _completed = ro.callback;
            var _loadAll = ro.loadAll;
            var _dodownload = ro.dodownload;
            var _loadByDependency = ro.loadByDependency;

            // Only one tracked operation per bundle name is allowed. A second request goes to
            // requestQueue, while a dependency request for a bundle already in progress is
            // returned untracked.
            if (instance.operatingResources.Any(or => or.bundlename == _bundlename))
            {
                if (_loadByDependency)
                {
                    return ro;
                }
                instance.requestQueue.Add(ro);
                return ro;
            }

            instance.operatingResources.Add(ro);

            // The manifest lookup uses AssetBundleName, while the cache and queue checks use
            // bundlename.
            AssetBundleManifestInfo manifestInfo = GameManager.getInstance.master.getAssetBundleManifestInfo(ro.AssetBundleName);

            if (manifestInfo != null)
            {
                AssetBundle cachebundle = AssetBundleCacheManager.CachedBundle(_bundlename);
                if (cachebundle != null)
                {
                    ro.bundle = cachebundle;
                    // When loadAll is set, when no name is given, or when the bundle contains the
                    // name, all assets load and Update's abr branch picks the named one. Otherwise
                    // the asset is loaded directly if the manifest lists it; if neither applies,
                    // the request falls through.
                    if (_loadAll || string.IsNullOrEmpty(_assetname) || cachebundle.Contains(_assetname))
                    {
                        ro.abr = cachebundle.LoadAllAssetsAsync(_type);
                        return ro;
                    }
                    else if (manifestInfo.assets.Contains(_assetname))
                    {
                        ro.abr = cachebundle.LoadAssetAsync(_assetname, _type);
                        return ro;
                    }
                }
            }

            // Counts other operations that are operating or hold a Resources request. With 11 such
            // operations, 11 > 10 moves this one from the live list to the queue.
            if (instance.operatingResources.Where(or => or != ro && (or.isOperating || or.rop != null)).Count() > RequestConcurency)
            {
                instance.operatingResources.Remove(ro);
                instance.requestQueue.Add(ro);
                return ro;
            }

            // An asset name that the manifest does not list sends the request past the bundle
            // steps to the Resources fallback.
            if (manifestInfo != null && !string.IsNullOrEmpty(_assetname))
            {
                if (!manifestInfo.assets.Contains(_assetname))
                {
                    manifestInfo = null;
                }
            }

            if (manifestInfo != null)
            {
                // Another operation is already fetching this bundle, so this one returns without a
                // handle. Update's fallback completes it once the bundle is in memory, or fails it
                // if that fetch stops.
                if (instance.operatingResources.Any(or => or.bundlename == _bundlename && or.isOperating))
                {
                    return ro;
                }

                {
                    // Each dependency that is not in memory, and is not already requested as a
                    // whole bundle (empty asset name) in the live list or the queue, is requested
                    // through loadAll with loadByDependency set.
                    if (manifestInfo.dependencies.Any())
                    {
                        foreach (var dependency in manifestInfo.dependencies)
                        {
                            var dependencyName = dependency.Replace("^", "/");

                            var depbundle = AssetBundleCacheManager.CachedBundle(dependencyName);
                            if (depbundle != null)
                            {
                                continue;
                            }

                            if (instance.operatingResources.Any(op => op.bundlename == dependencyName && string.IsNullOrEmpty(op.assetname)) ||
                                instance.requestQueue.Any(rq => rq.bundlename == dependencyName && string.IsNullOrEmpty(rq.assetname))
                            )
                            {
                                continue;
                            }

                            loadAll<UnityEngine.Object>(dependencyName, null, null, true, true);
                        }
                    }
                }

                // The local cache is tried before the network; a null operation falls through to
                // the download step.
                ResourceCacheManager.ResourceCacheOperation rcop = ResourceCacheManager.instance.load(manifestInfo, cfi =>
                {
                });

                if (rcop != null)
                {
                    ro.rcop = rcop;
                    return ro;
                }

                if (_dodownload)
                {
                    {
                        AssetBundleCacheManager.AssetBundleLoadOperation abao = AssetBundleCacheManager.instance.download(manifestInfo,
                        ao =>
                        {
                        });
                        if (abao != null)
                        {
                            ro.abao = abao;
                            return ro;
                        }
                    }
                }
            }

            // The Resources fallback needs an asset name. loadAll is synchronous and invokes
            // _completed directly, while a single asset loads asynchronously through rop.
            if (!string.IsNullOrEmpty(_assetname))
            {
                string resoucespath = ro.resourcesPath;

                if (_loadAll)
                {
                    object[] assets = Resources.LoadAll(resoucespath, _type);
                    ro.setAssets(assets);
                    ro.isDone = true;
                    if (_completed != null)
                    {
                        _completed(ro);
                    }
                    instance.operatingResources.Remove(ro);
                }
                else
                {
                    ResourceRequest rop = Resources.LoadAsync(resoucespath, _type);
                    ro.rop = rop;
                }

                return ro;
            }

            // No source applies: the operation completes as an error through CallComplete, and the
            // caller receives null instead of the operation.
            instance.operatingResources.Remove(ro);

            ro.isDone = true;
            ro.progress = 100f;
            ro.isError = true;

            ro.CallComplete();
            return null;
        }

        /// <summary>
        /// Starts a manifest fetch that Update parses when it finishes, replacing any fetch still
        /// pending.
        /// </summary>
        public CygnusWebRequestAsyncOperation reloadAssetBundleManifest()
        {
            manifestOperation = AssetBundleCacheManager.instance.loadAssetBundleManifest();
            return manifestOperation;
        }

        static public List<String> DirectoriesForAssetBundledByFile = new List<string>()
            {
                "bg", "sound/bgm", "banner", "gacha",
                "tutorial/mask", "battle/map/map_pve", "battle/map/map_pvp", "battle/map/stageprefab", "battle/map/structure/fbx","battle/map/structure/materials","battle/map/structure/prefabs", "battle/map/map_effect/animation","battle/map/map_effect/fbx","battle/map/map_effect/materials","battle/map/map_effect/prefabs","battle/map/map_effect/textures","battle/unitmodel/materials"
            };
        static public List<String> DirectoriesForAssetBundledBySubDirectory = new List<string>() {
                "scenario/character",
                "scenario/event",
                "scenario/story" ,
                "scenario/etc"
            };
        static public List<String> DirectoriesForAssetBundledByDirectory = new List<string>()
            {
                "sound/se", "common","menu/nameinput"
            };

        static List<string> TutorialInitialDownloadFiles = new List<string>()
        {
            "common", "sound/se", "font", 
            "scenario/story/ch_0100","menu/nameinput","tutorial/mask","tutorial/mask/tutorialmask_battle_00","tutorial/mask/tutorialmask_battle_00",
                
            "bg/10005_01","bg/10015_01","bg/10020_01","bg/10021_01","bg/10034_01",
            "sound/bgm/m13_battle_boss","bgm/m10_battle_npc1","bgm/m11_battle_npc2","bgm/m7_conversation1","bgm/m8_conversation2","bgm/m9_conversation3",
            "battle/map/common","battle/unitmodel/common",
            "character/500000241","character/900000040","character/910000010"
        };

        static List<string> TutorialInitialDownloadDirs = new List<string>()
        {
            "battle","tutorial/mask",
            "character/500000310","character/500001860","character/400000600","character/300000170",
            "character/900000050","character/500000240","character/400000880","character/500000330",
            "character/400000590","character/400000510","character/300001360","character/100001010"
        };
        /// <summary>
        /// Exact bundle names, prefetched with the flag true by DownloadAllAssetBundles whenever
        /// the manifest contains them.
        /// </summary>
        static List<string> InitialDownloadFiles = new List<string>()
        {
            "common",
            "sound/se",
            "item", "item/common",
            "equip", "equip/common",
            "font",
            "ui/demo", "ui/popup"
        };
        /// <summary>
        /// Prefixes matched without regard to case against every manifest bundle path. Matches are
        /// prefetched with the flag false.
        /// </summary>
        static List<string> InitialDownloadDirs = new List<string>()
        {
            "scenario", "sound/bgm",
            "character/200000970", "character/200000120", "character/310000300", "character/200000990",
            "character/410000520", "character/100001060", "character/300000400", "character/300000290",
            "character/300000780", "character/410000260", "character/unknown", "character/loading",
            "ui/cutin/lootbox",
            "ui/cutin/awakening",
            "ui/cutin/present",
            "ui/cutin/synthesis"
        };


        /// <summary>
        /// Live operations. Each is removed when it completes, errors, or is moved to requestQueue.
        /// </summary>
        private List<ResourceOperation> operatingResources;
        private CygnusWebRequestAsyncOperation manifestOperation;

        /// <summary>
        /// Requests waiting for their bundle to be free or for a concurrency slot. Update passes
        /// one entry back to loadMain per frame.
        /// </summary>
        public List<ResourceOperation> requestQueue;
        /// <summary>
        /// The concurrency limit that Update checks before resubmitting from the queue and loadMain
        /// checks before starting a cache, download or Resources load.
        /// </summary>
        public const int RequestConcurency = 10;

    }
}
