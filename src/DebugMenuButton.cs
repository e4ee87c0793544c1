/*
 * Sets the battle type for the two battle scenes, then asks AppManager to load the scene named in
 * m_sceneName.
 */
namespace Lambda {

	using UnityEngine;

	/// <summary>
	/// デバッグメニュー移動ボタン
	/// </summary>
	public class DebugMenuButton : MonoBehaviour {
		public string m_sceneName = null;

		public void
		pushButton() {
			// Any other scene name leaves the battle type as it was.
			if( m_sceneName == "BattleMain" ) {
				GameManager.getInstance.battleManager.battleType = BATTLETYPE.OFFLINE;
			}
			else if( m_sceneName == "NetBattle" ) {
				GameManager.getInstance.battleManager.battleType = BATTLETYPE.ONLINE;
			}



			// シーン移動
			var appMgr = AppManager.getInstance;
			appMgr.changeScene( m_sceneName, true, null );

		}
	}
}
