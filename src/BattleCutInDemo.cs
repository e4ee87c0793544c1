/*
 * Base class for battle cut-ins. createCutIn loads the prefab, stores the callbacks, and runs the
 * optional setup before init and initAfter. The cut-in removes itself when it finishes.
 */
using System;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 戦闘中のカットイン演出（開始、終了、結果、延長、コストアップ、奥義）の基底。
	/// プレハブを読み込んで再生し、タイムラインが終われば終了コールバックを呼んで消える。
	/// </summary>
	public class BattleCutInDemo : TimeLineDemoController
	{
		protected static T createCutIn<T>(string assetPath, Action createCallback, Action endCallback, Action<T> setup = null) where T : BattleCutInDemo
		{
			GameObject prefab = (GameObject)LoadManager.load(assetPath);
			GameObject go = Instantiate(prefab);
			go.name = prefab.name;

			T demo = go.GetComponent<T>();
			demo.m_createCallback = createCallback;
			demo.m_endCallback = endCallback;
			demo.m_finishAfterRemove = true;
			if (setup != null)
			{
				// Setup runs before init, so the fields it sets, such as a cut-in sprite, are in
				// place before any playback.
				setup(demo);
			}
			demo.init();
			demo.initAfter();
			// initAfterが再生しなかった時はここで再生する
			if (!demo.m_playOnAwake)
			{
				demo.play();
			}
			return demo;
		}
	}
}
