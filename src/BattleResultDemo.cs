/*
 * Spawns the battle result cut-in from its prefab. Once it exists, it shows the win object or the
 * lose object to match the result.
 */
using System;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 城を落とした（落とされた）時の勝敗の演出。勝ちと負けで表示を切り替える。
	/// </summary>
	public class BattleResultDemo : BattleCutInDemo
	{
		[Header("<Result>")]
		public GameObject m_winObject;
		public GameObject m_loseObject;

		/// <param name="camera">表示するカメラ。nullならプレハブのm_cameraTypeのカメラ。</param>
		/// <param name="stateControl">演出中をStateManagerへ伝えるか</param>
		public static BattleResultDemo create(BATTLERESULT result, Action createCallback, Action endCallback, Camera camera, bool stateControl)
		{
			return createCutIn<BattleResultDemo>("CutIn/Prefabs/BattleResult", createCallback, endCallback, (demo) =>
			{
				// A given camera switches the demo to the personal camera type and replaces the
				// prefab's own camera.
				if (camera != null)
				{
					demo.m_cameraType = CAMERATYPE.PERSONAL;
					demo.m_camera = camera;
				}
				demo.m_stateControl = stateControl;
				// Any result other than WIN shows the lose object, so exactly one of the two
				// objects is active.
				demo.m_winObject.SetActive(result == BATTLERESULT.WIN);
				demo.m_loseObject.SetActive(result != BATTLERESULT.WIN);
			});
		}
	}
}
