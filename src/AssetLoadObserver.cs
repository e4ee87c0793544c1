/*
 * Wraps LoadManager.loadAsync in a UniRx observable. Subscribing runs Fetch as a coroutine, which
 * starts the load and waits frame by frame until the load callback sets isDone. It then emits the
 * asset once and completes.
 */
using System;
using UniRx;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// LoadManagerでAssetBundleされたアセットを、UniRxのObserverで受け取れるようにしたやつ
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AssetLoadObserver<T> where T : UnityEngine.Object
    {
        private bool isDone;
        private T obj;
        private Action<T> onCompletion;
        private string assetBundleName;
        private string assetName;
        private string filePath;

        public AssetLoadObserver(string assetBundleName, string assetName, string filePath, Action<T> onCompletion = null)
        {
            this.assetBundleName = assetBundleName;
            this.assetName = assetName;
            this.filePath = filePath;
            this.onCompletion = onCompletion;
        }

        public IObservable<T> Observe()
        {
            return Observable
                .FromCoroutine<T>((observer, cancellation) => Fetch(observer, cancellation));
        }
        /// <summary>
        /// isDone and obj are instance fields written by the load callback, which is how the wait
        /// loop learns that the load finished.
        /// </summary>
        System.Collections.IEnumerator Fetch(IObserver<T> observer, CancellationToken cancel)
        {
            LoadManager.loadAsync(assetBundleName, assetName, filePath, typeof(T), (state) =>
            {
                // A null state, which the bundle route passes when it has no request, or an asset
                // of another type gives null, and that null is still emitted.
                obj = state != null ? state.m_object as T : null;
                isDone = true;
            });
            
            // Wait until loading has finished
            while (!cancel.IsCancellationRequested && !isDone) {
                yield return null;
            }

            // On cancellation nothing is emitted and onCompletion is not called.
            if (cancel.IsCancellationRequested) {
                yield break;
            }
            observer.OnNext(obj);
            observer.OnCompleted();
            if (onCompletion != null) {
                onCompletion(obj);
            }
        }
    }
}
