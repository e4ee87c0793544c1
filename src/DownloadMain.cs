/*
 * Runs the download scene, which starts once the front UI is ready, downloads the asset bundle
 * manifest and then moves to the Title scene. Start chains startMain and onNextStage, so the scene
 * change waits for initialization to finish. startMain waits for the isFrontInitialize flag that
 * FrontMain sets, then runs initialize, which sets the bundle source URL and loads the manifest.
 * downloadStepLoadAssetBundle keeps up to TogetherCount bundle downloads running at once, using a
 * small array of slots that are refilled as each bundle finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lambda;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using AssetBundles;

public class DownloadMain : MonoBehaviour
{
    public Button m_nextButton;
    public Image m_testLoadSprite;

    /// <summary>
    /// Set by initialize once the download step finishes; startMain polls it every frame.
    /// </summary>
    bool m_initComplete = false;
    string[] bundleNames;
    /// <summary>
    /// Upper limit on bundle loads in flight at the same time, and the size of the slot array in
    /// downloadStepLoadAssetBundle.
    /// </summary>
    const int TogetherCount = 5;

    // Start
    void Start()
    {
        GameManager.getInstance.UI.initScene();

		// SelectMany starts onNextStage only after startMain completes, and AddTo(this) disposes
		// the subscription when this object is destroyed.
		Observable
            .FromCoroutine(startMain)
            .SelectMany(Observable.FromCoroutine(onNextStage))
            .Subscribe(_ =>
            {
			})
			.AddTo(this);
    }

    IEnumerator startMain()
    {
		// FrontMain.Start sets this flag, so startScene runs only after the shared dialogs and
		// canvases exist.
		while (!GameManager.getInstance.UI.isFrontInitialize)
		{
			yield return null;
		}
        GameManager.getInstance.UI.startScene();

        m_initComplete = false;
        // initialize runs as its own coroutine, and the loop below holds startMain until that
        // coroutine raises m_initComplete.
        StartCoroutine(this.initialize());
        while (!m_initComplete)
        {
            yield return null;
        }
    }

    IEnumerator initialize()
    {
		// マスターデータのダウンロード
		yield return StartCoroutine(downloadStepInit());

		m_initComplete = true;
		yield return null;
    }

    IEnumerator onNextStage()
    {
		// Holds for two seconds, then ends the scene and changes to Title inside the fade-out
		// callback, after the fade finishes.
		yield return new WaitForSeconds(2.0f);

        GameManager.getInstance.UI.fade.fadeout(()=>
        {
			GameManager.getInstance.UI.endScene();
			AppManager.getInstance.changeScene("Title", true);
        });
    }

	// 1.AssetBundleManifest取得
	IEnumerator downloadStepInit()
	{
		// ダウンロード先の指定
		string datapath = "https://dev-ab.assets.example/Assets/";
        AssetBundleManager.SetSourceAssetBundleURL(datapath);

		// AssetBundleManifest存在チェック
		var request = AssetBundleManager.Initialize();
		// Initialize can return null, so this yields only when there is a manifest request to wait
		// on.
		if (request != null)
		{
			yield return StartCoroutine(request);
		}

		// AssetBundleManifest解析
		if (AssetBundleManager.AssetBundleManifestObject != null)
		{
		}

		yield return null;
	}

	// 2.ダウンロードするアセットバンドルのリスト作成
	IEnumerator downloadStepCreateLoadList()
	{
		// Needs the manifest loaded by downloadStepInit; if it is missing, this dereference
		// throws.
		bundleNames = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles();

		// abリストの作成
		if (bundleNames != null)
		{
			for(int i = 0; i < bundleNames.Length; i++)
			{
			}
		}

		yield return null;
	}

	// 3.ダウンロードの実行
	IEnumerator downloadStepLoadAssetBundle()
	{
		// Needs bundleNames from downloadStepCreateLoadList.
		int bundleCount = bundleNames.Length;

		AssetBundleManager.bundleList();

		for(int i = 0; i < bundleCount; i++)
		{
		}

		int loadCount = 0;
		// Starts min(bundleCount, TogetherCount) loads. For example, with 3 bundles, loads 0 to 2
		// start and slots 3 and 4 stay -1.
		int initCount = TogetherCount;
		if ( bundleCount < TogetherCount )
		{
			initCount = bundleCount;
		}

		// Each slot holds the index of the bundle it is loading, or -1 when it is empty.
		int[] loadIdxs = new int[TogetherCount];
		for(int i = 0; i < TogetherCount; i++)
		{
			loadIdxs[i] = -1;
		}

		for (int i = 0; i < initCount; ++i)
		{
			AssetBundleManager.LoadAssetBundle(bundleNames[loadCount]);

			loadIdxs[i] = loadCount;
			loadCount++;
		}

		while ( loadCount < bundleCount )
		{
			for(int i = 0; i < loadIdxs.Length; i++)
			{
				// A finished slot takes the next bundle index. With 12 bundles, 0 to 4 start
				// first, and slots then take 5 to 11 as downloads complete. The loop exits once
				// index 11 has started, not once it has finished.
				if ( loadIdxs[i] != -1 && AssetBundleManager.IsAssetBundleDownloaded(bundleNames[loadIdxs[i]]) && loadCount < bundleCount )
				{
					AssetBundleManager.LoadAssetBundle(bundleNames[loadCount]);
					loadIdxs[i] = loadCount;
					loadCount++;
				}
			}
			yield return null;
		}

		int lastLoadCount = 0;
		while ( lastLoadCount > 0 )
		{
			lastLoadCount = 0;
			for(int i = 0; i < loadIdxs.Length; i++)
			{
				if ( loadIdxs[i] != -1 )
				{
					if ( AssetBundleManager.IsAssetBundleDownloaded(bundleNames[loadIdxs[i]]) == false )
					{
						lastLoadCount++;
						yield return null;
					} else {
						loadIdxs[i] = -1;
					}
				}
			}
		}

		// Waits until the manager reports that no downloads are still in progress, which covers
		// the last batch.
		while (AssetBundleManager.downlodingCount() >= 1)
		{
			yield return null;
		}
	}

}
