/*
 * Reports the end of a Timeline control clip: Start clears m_isEnd, the clip stopping sets it, and
 * isEnd returns it.
 */
namespace Lambda {
	using UnityEngine;
	using UnityEngine.Timeline;

	/// <summary>
	/// カットイン演出用コントローラー
	/// </summary>
	public class DemoEndController : MonoBehaviour, ITimeControl {
		public bool m_isEnd;

		public bool isEnd(){
			return m_isEnd;
		}
		private void Start() {
			m_isEnd = false;
		}
		public void SetTime(double time) {

		}

		public void OnControlTimeStart() {
		}

		public void OnControlTimeStop() {
			m_isEnd = true;
		}
	}
}
