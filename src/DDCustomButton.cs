/*
 * Adds drag callbacks to CustomButton. A drag starts only when a begin callback is set and, with
 * m_isUseState on, the game state allows button events. isDrag then gates the drag and end events,
 * and a state change mid-drag ends the drag early through the end callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace Lambda{
	// ボタンのドラッグでイベントを発行するクラス
	[ExecuteInEditMode]
	public class DDCustomButton : CustomButton, 
	IBeginDragHandler, IDragHandler, IEndDragHandler {

		private bool isDrag = false;

		public bool IsDrag { get { return isDrag; } }

		public delegate void PointerDragEvent (PointerEventData eventData);

		private PointerDragEvent onBeginEvent;
		private PointerDragEvent onDragEvent;
		private PointerDragEvent onEndEvent;

		// ドラッグ開始
		public void OnBeginDrag (PointerEventData eventData) {
			if(m_isUseState)
			{
				if (!(GameManager.getInstance.state.canButtonEvent()))
					return;
			}

			if (this.isDrag) {
				return;
			}

			// Without a begin callback isDrag stays false, so OnDrag and OnEndDrag do nothing for
			// the whole gesture.
			if (onBeginEvent != null) {
				this.isDrag = true;
				onBeginEvent (eventData);
			}
		}

		// ドラッグ中
		public void OnDrag (PointerEventData eventData) {

			if (this.isDrag == false) {
				return;
			}

			if (m_isUseState) {
				if (!(GameManager.getInstance.state.canButtonEvent ())) {
					// Ending here clears isDrag, so the later OnEndDrag finds it false and does
					// not fire the end callback a second time.
					if (onEndEvent != null) {
						this.isDrag = false;
						onEndEvent (eventData);
					}
					return;
				}
			}

			if (onDragEvent != null) {
				onDragEvent (eventData);
			}
		}

		// ドラッグ終了
		public void OnEndDrag (PointerEventData eventData) {

			if (this.isDrag == false) {
				return;
			}
			if (onEndEvent != null) {
				this.isDrag = false;
				onEndEvent (eventData);
			}
		}

		// ドラッグ開始時のイベントを設定
		public void SetOnBegeinDragEvent (PointerDragEvent setEvent) {
			onBeginEvent = setEvent;
		}

		// ドラッグ中のイベントを設定
		public void SetOnDragEvent (PointerDragEvent setEvent) {
			onDragEvent = setEvent;
		}

		// ドラッグ終了時のイベントを設定
		public void SetOnEndDragEvent (PointerDragEvent setEvent) {
			onEndEvent = setEvent;
		}
	}
}
