/*
 * Runs a registered callback once a Button has been held for m_longPressTime seconds. In Start,
 * each pointer-down starts a timer that a pointer-up or pointer-exit ends early, and the sequence
 * restarts until the GameObject is destroyed. When the timer fires, EventStart checks the callback
 * and the pressed flag set by the pointer handlers, disables the Button and calls the callback.
 */
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using System;

using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UIButtonLongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private bool pressed;
	private Button button;

	public delegate void onClickEvent();
	public UIButtonLongPress.onClickEvent m_funcOnClickEvent;

	public double m_longPressTime = 1;

	void Start()
	{
		// ボタン本体を検索する
		this.button = this.gameObject.GetComponent<Button>();
		// 誤動作対策でプレス解除の判定
		var pressingUpStream = button.OnPointerUpAsObservable ();
		pressingUpStream.Subscribe (_=>{});
		var pressingExitStream = button.OnPointerExitAsObservable ();
		pressingExitStream.Subscribe (_=>{});

		button.OnPointerDownAsObservable ()
			.SelectMany (_ => Observable.Timer(TimeSpan.FromSeconds(m_longPressTime)))
			.TakeUntil (pressingUpStream)
			.TakeUntil (pressingExitStream)
			.RepeatUntilDestroy (gameObject)
			.Subscribe (_ => 
				{
					this.EventStart();
				}); 
	}

	public void setLongPressEvent(UIButtonLongPress.onClickEvent callback)
	{
		m_funcOnClickEvent = callback;
	}

	public void EventStart()
	{
		// The callback must be set through setLongPressEvent, and the pointer must still be down.
		if ( m_funcOnClickEvent == null ) { return; }
		if ( !pressed ) { return; }
		// ボタンの無効化
		this.button.enabled = false;
		// ボタン処理を実行
		m_funcOnClickEvent();
	}

	void Update()
	{
	}

	public void OnPointerDown (PointerEventData _eventData) 
	{ 
		pressed = true;
	}

	public void OnPointerUp (PointerEventData _eventData) 
	{ 
		pressed = false;
	}
}
