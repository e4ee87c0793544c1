/*
 * Tracks a batch of asset bundles built from one map of bundle names to flags, and splits them
 * into bundles to load as assets and bundles to download into the cache. startDownload starts the
 * first item of each list. After that, ResourceOperationOnComplete starts the next asset load and
 * OnDownloadComplete starts the next download, so at most one of each runs at a time. The loading
 * field holds the download in flight, and update polls it. Progress, counts and sizes are read
 * from operatingResources, and completed is raised when every tracked operation is marked done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lambda
{
	public class AssetBundleBulkLoadOperation : AsyncOperation
	{
		public event Action<AssetBundleBulkLoadOperation> completed;

		/// <summary>
		/// Every operation this batch waits on; isDone, progress and all the count and size
		/// properties are computed over this list.
		/// </summary>
		private List<ResourceOperation> operatingResources;
		private List<ResourceOperation> assetLoadList;
		private List<string> downloadList;

		/// <summary>
		/// Download in flight, or null; OnDownloadComplete clears it first and may then store a
		/// retry or the next download in it.
		/// </summary>
		private AssetBundleCacheManager.AssetBundleLoadOperation loading;

		public AssetBundleBulkLoadOperation(Dictionary<string, bool> _downLoadBundles, Action<AssetBundleBulkLoadOperation> _completed)
		{
			completed = _completed;

			operatingResources = new List<ResourceOperation>();
			assetLoadList = new List<ResourceOperation>();
			downloadList = new List<string>();

			loading = null;

			//Download or Load
			foreach (var r in _downLoadBundles) {
				string bundleName = r.Key;
				bool assetLoad = r.Value;

				var ro = new ResourceOperation(bundleName, null, typeof(UnityEngine.Object), (_ro) => {
					// 完了
					ResourceOperationOnComplete(_ro);
				}, true, true, false);

				// Bundles without manifest info are dropped before either list, so they never
				// count toward progress or completion.
				if (ro.manifestInfo == null)
					continue;

				// アセットロードフラグが立っていたらダウンロードとキャッシュ保存をせずにそのまま使う
				if (assetLoad)
				{
					assetLoadList.Add(ro);
					operatingResources.Add(ro);
				}
				else
				{
					// すでにキャッシュに保存されていたらダウンロードしない
					if (!ro.isCached)
					{
						// A bundle that is already cached and not flagged for asset load is not
						// tracked at all, so a map made only of such bundles leaves both lists
						// empty and startDownload completes at once.
						downloadList.Add(bundleName);
						operatingResources.Add(ro);
					}
				}
			};
		}

		// アセットバンドルのダウンロードやアセットロード開始を行う
		// 一つだけ行われているかどうかを返す
		public bool startDownload()
		{
			// Becomes true if at least one asset load or download was started; when both lists are
			// empty, completed is raised and false is returned instead.
			bool ret = false;

			// 残りロードを行うアセットバンドルがなくて
			// 残りダウンロードを行うアセットバンドルもない場合
			if (!assetLoadList.Any() && !downloadList.Any())
			{
				if (completed != null)
				{
					completed(this);
				}
				return false;
			}

			//Load Bundle
			var ro = assetLoadList.Dequeue();
			// A null result means nothing was taken from the list, and that step is skipped.
			if (ro != null)
			{
				// リソースロード
				ResourceManager.loadMain(ro);
				ret = true;
			}

			//Download Bundle
			var bundleName = downloadList.Dequeue();
			if (bundleName != null)
			{
				// Manifest lookup key: slashes become carets and the name is lowercased, so
				// "Chara/Hero" is looked up as "chara^hero".
				var mi = GameManager.getInstance.master.getAssetBundleManifestInfo(bundleName.Replace("/", "^").ToLower());

				//ダウンロードもしくはキャッシュロード
				loading = AssetBundleCacheManager.instance.download(mi, (lo) => {
					//コールバック
					OnDownloadComplete(lo);
				});
				ret = true;
			}

			return ret;
		}

		// 内部でインプロセス状態のアセットバンドルロードがあった場合完了を検知しコールバックに実装
		public void update()
		{
			// Polls the in-flight download; doneCount and doneSize call this as well, so reading
			// those properties can fire the download callback.
			if (loading == null)
			{
				return;
			}
			
			if (loading.reqOperation == null)
			{
				return;
			}
			if (loading.reqOperation.isDone == false)
			{
				return;
			}

			if(loading.callback != null)
			{
				// Fires on every poll after the request finishes, until loading is cleared or
				// replaced.
				loading.callback(loading);
			}
		}

		// アセットバンドルダウンロード処理完了時にコール
		private bool OnDownloadComplete(AssetBundleCacheManager.AssetBundleLoadOperation _lo)
		{
			//現リクエストが終わったらnull
			loading = null;

			// ローディング表示オフ
			APIManager.instance.CloseLoading();

			// Without a web request, the error checks and cache save are skipped and the bundle
			// goes straight to being marked done. Network and HTTP errors both re-request the same
			// manifest entry and return false without marking anything, so the batch stays open
			// until that download succeeds.
			if (_lo.reqOperation != null && _lo.reqOperation.webRequest != null)
			{
				// エラー処理
				// ネットワークに接続できなかった場合は再度ダウンロード開始
				if (_lo.reqOperation.webRequest.isNetworkError)
				{
					// 再度ダウンロード開始
					loading = AssetBundleCacheManager.instance.download(_lo.manifestInfo, (lo) => {
						// コールバック
						OnDownloadComplete(lo);
					});
					return false;
				}
				else if (_lo.reqOperation.webRequest.isHttpError)
				{
					// Httpエラーの場合も再度ダウンロード開始
					loading = AssetBundleCacheManager.instance.download(_lo.manifestInfo, (lo) => {
						// コールバック
						OnDownloadComplete(lo);
					});
					return false;
				}

				//ダウンロードに成功したのでキャッシュに保存する
				var bytes = _lo.reqOperation.webRequest.downloadHandler.data;
				// The bytes are saved before Dispose releases the request and its download
				// handler.
				ResourceCacheManager.instance.save(_lo.manifestInfo, bytes, null);

				//リクエスト破棄
				_lo.reqOperation.webRequest.Dispose();
			}

			// ダウンロード処理成功
			ResourceOperation ra = operatingResources.FirstOrDefault(o => o.AssetBundleName == _lo.manifestInfo.bundleName);
			if (ra != null)
			{
				ra.isDone = true;
				ra.progress = 100;
			}

			// プリフェッチ処理完了かどうか
			if (isDone)
			{
				// プリフェッチ完了なら終了イベント呼び出し
				if (completed != null)
				{
					completed(this);
				}
				return true;
			}
			else
			{
				//次のダウンロード
				var AssetBundleName = downloadList.Dequeue();
				if (AssetBundleName != null)
				{
					var mi = GameManager.getInstance.master.getAssetBundleManifestInfo(AssetBundleName.Replace("/", "^").ToLower());

					//ダウンロードもしくはキャッシュロード
					loading = AssetBundleCacheManager.instance.download(mi, (lo) => {
						//コールバック
						OnDownloadComplete(lo);
					});

					//読み込み待機中だったら失敗とみなす
					if (loading.reqOperation == null)
					{
						// A new download with no web request is handled at once by this same
						// method, which marks it done and moves on to the next name, so a run of
						// such entries is processed in one recursive chain.
						OnDownloadComplete(loading);
					}
				}
			}

			return false;
		}

		// アセットロード完了時にコール
		private void ResourceOperationOnComplete(ResourceOperation ro)
		{
			if (ro != null)
			{
				ro.progress = 100;
				ro.isDone = true;
				ro.setAssets(null);
			}

			// Either completion handler may finish the last operation, so both check isDone before
			// raising completed.
			if (isDone)
			{
				//終了処理呼び出し
				if (completed != null)
				{
					completed(this);
				}
				return;
			}

			// 次のアセットロード開始
			var ro2 = assetLoadList.Dequeue();
			// Asset loads run one after another: each finished load starts the next queued one.
			if (ro2 != null)
			{
				// リソースロード
				ResourceManager.loadMain(ro2);
			}
		}

		public bool isDone
		{
			get
			{
				// True when no tracked operation is still pending, which includes an empty list.
				return !operatingResources.Any(ro => ro.isDone == false);
			}
		}

		// 総ダウンロード進捗
		public float progress
		{
			get
			{
				// Average of per-operation progress on a 0 to 100 scale: operations at 100, 50 and
				// 0 give 50, and an empty batch reports 100.
				return operatingResources.Count > 0 ? operatingResources.Sum( ro => ro.progress ) / operatingResources.Count : 100f;
			}
		}

		// ダウンロード数
		public int totalCount
		{
			get
			{
				return operatingResources.Count;
			}
		}

		// ダウンロード完了数
		public int doneCount
		{
			get
			{
				update();
				return operatingResources.Count(o => o.isDone);
			}
		}

		// 総データサイズ
		public long totalSize
		{
			get
			{
				// Counts only operations whose isCached is false, so cached asset-load bundles add
				// to totalCount but not to the sizes.
				return operatingResources.Where(ro => ro.manifestInfo != null && !ro.isCached).Sum(ro => ro.manifestInfo.filesize);
			}
		}

		// 保存完了済みデータサイズ
		public long doneSize
		{
			get
			{
				update();
				return operatingResources.Where(ro => ro.manifestInfo != null && !ro.isCached && ro.isDone).Sum(ro => ro.manifestInfo.filesize);
			}
		}
	}
}
