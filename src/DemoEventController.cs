/*
 * Sets isOpen to true when a Timeline control clip starts on this object; the other callbacks
 * leave both flags unchanged.
 */
namespace Lambda {
	using UnityEngine;
	using UnityEngine.Timeline;

	/// <summary>
	/// カットイン演出用コントローラー
	/// </summary>
	public class DemoEventController : MonoBehaviour, ITimeControl {
		public bool isOpen;
		public bool isSuccess;

		public void SetTime(double time) {

		}

		public void OnControlTimeStart() {
			isOpen = true;
		}

		public void OnControlTimeStop() {
		}
	}
}
