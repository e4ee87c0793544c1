/*
 * Runs a one-shot or repeating timed callback driven by time values the caller supplies. The
 * constructor stores a delay, Init sets the due point to start plus delay, and UpdateFrame, called
 * with a rising current value, fires the callback when the due point lies between the previous and
 * current values. An optional end predicate is checked first on each update; when it returns true,
 * the action is marked done without firing. A looping action re-runs Init from the firing time,
 * while a one-shot action sets invokeFlag after it fires.
 */
using UnityEngine;
using System;

namespace Lambda
{
    /// <summary>
    /// アクションクラス
    /// </summary>
	public class TimeAction
	{
        /// <summary>
        /// アクションデリゲート
        /// </summary>
		public delegate void Action();
        /// <summary>
        /// UpdateFrame calls this without a null check once the due point is reached, and the
        /// constructor's default leaves it null.
        /// </summary>
        public Action _callBack;

        /// <summary>
        /// アクション終了判定デリゲート
        /// </summary>
        public delegate bool EndAction();
        /// <summary>
        /// Optional; when it returns true, UpdateFrame finishes the action without firing.
        /// </summary>
        public EndAction _endCallBack;

		[SerializeField]float _startFrame   = 0f;
		[SerializeField]float _tempInvokeFrame = 0f;
		/// <summary>
		/// Absolute due point, equal to start plus delay; InvokeFrameAddDiffTime can shift it.
		/// </summary>
		[SerializeField]float _invokeFrame  = 0f;
		[SerializeField]float _oldFrame     = 0f;
		/// <summary>
		/// Together with _oldFrame, this holds the previous and current values passed to
		/// UpdateFrame, forming the window tested against the due point.
		/// </summary>
		[SerializeField]float _nowFrame     = 0f;
		/// <summary>
		/// Holds the delay until the first non-firing update, and a firing update leaves it
		/// unchanged.
		/// </summary>
		[SerializeField]float _remainingTime= 0f;
		/// <summary>
		/// Set once the action is finished, either by firing without looping or by the end
		/// predicate.
		/// </summary>
		[SerializeField]bool _invokeFlag   = false;
		[SerializeField]bool _loopFlag     = false;

        public bool invokeFlag
        {
            get
            {
                return _invokeFlag;
            }
        }
        public bool loopFlag
        {
            get
            {
                return _loopFlag;
            }
            set
            {
                _loopFlag = value;
            }
        }

		public TimeAction( Action action = null, float invoke = 0f, bool loop = false, EndAction endAction = null ) {
			_callBack     = action;
			_tempInvokeFrame = invoke;
			_remainingTime =_tempInvokeFrame;
			_loopFlag     = loop;
            _endCallBack  = endAction;
        }

        /// <summary>
        /// アクションの初期化
        /// </summary>
        /// <param name="start"></param>
		public void Init( float start)
        {
            _startFrame = start;
			// For example, start 10 and delay 3 give a due point of 13.
			_invokeFrame = _startFrame + _tempInvokeFrame;
			_oldFrame = 0f;
			_invokeFlag = false;
        }

        /// <summary>
        /// endtimeまでの時間を加算
        /// </summary>
        /// <param name="diffTime"></param>
        public void InvokeFrameAddDiffTime(float diffTime)
        {
            // For example, a due point of 13 plus 2 becomes 15, and a negative value moves it
            // earlier.
            _invokeFrame += diffTime;
        }

        /// <summary>
        /// 時間をアップデートし、終了時間が近かったらコールバックする
        /// </summary>
        /// <param name="nowFrame"></param>
        /// <returns></returns>
        public bool UpdateFrame(float nowFrame)
        {
            // Checked before time; while the predicate is true, every call returns false without
            // advancing _nowFrame.
            if(_endCallBack != null &&  _endCallBack())
            {
                _invokeFlag = true;
                return false;
            }

            _oldFrame = _nowFrame;
            _nowFrame = nowFrame;
            // Both ends are inclusive, so previous 12.9, current 13.2 and due 13 fire. There is at
            // most one firing per call, however far the value jumps.
            if (_oldFrame <= _invokeFrame && _invokeFrame <= _nowFrame) {
                _callBack();
                if ( !loopFlag ) {
                    _invokeFlag = true;
                } else {
                    // The next due point counts from nowFrame, not from the old due point: due 13,
                    // a call at 13.2 and delay 3 give 16.2. A delay of 0 makes the loop fire on
                    // every call.
                    Init(nowFrame);
                }
                return true;
            }
            // Negative when the current value is already past a due point that never fell inside a
            // window.
            _remainingTime = _invokeFrame - _nowFrame;

            return false;
        }

        /// <summary>
        /// 残り時間の取得（int型）
        /// </summary>
        /// <returns></returns>
		public int GetRemainingTime_int() {
			// Truncates toward zero, so 2.7 gives 2 and -0.5 gives 0.
			return (int)_remainingTime;
		}

        /// <summary>
        /// 残り時間の取得（float型）
        /// </summary>
        /// <returns></returns>
        public float GetRemainingTime() {
			return _remainingTime;
		}
	}
}
