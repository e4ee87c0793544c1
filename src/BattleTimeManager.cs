/*
 * A battle clock that measures seconds elapsed since Init, using
 * BattleMain.timeLastViewUpdate_Seconds. It drives registered TimeAction objects: each one is
 * initialised with the elapsed time at registration and updated with the elapsed time on every
 * UpdateFrame. An action is removed once its invokeFlag is set. Pausing records the gap since the
 * last frame, and on resume in an offline battle that gap is passed to every action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    public class BattleTimeManager
    {
        [SerializeField]
        bool _updateFlag;
        public bool updateFlag { get { return _updateFlag; } set { _updateFlag = value; } }
        [SerializeField]
        List<TimeAction> m_timeActions = new List<TimeAction>();
        [SerializeField]
        float _startTime;
        [SerializeField]
        float _durationFrame;
        [SerializeField]
        float _oldFrame;
        [SerializeField]
        float _nowFrame;
        [SerializeField]
        int _timeCount;
        [SerializeField]
        bool _isPause;

        [SerializeField]
        float _diffTime;

        bool _isBattleStart;

        [ContextMenu("Init")]

        public void Init(bool isBattleStart = false)
        {
            m_timeActions.Clear();
            _startTime = BattleMain.timeLastViewUpdate_Seconds;
            _nowFrame = BattleMain.timeLastViewUpdate_Seconds;
            _durationFrame = 0;
            _timeCount = 0;
            _updateFlag = true;
            _isPause = false;
            _isBattleStart = isBattleStart;
        }

        /// <summary>
        /// The action gets the elapsed time as of the last UpdateFrame, so an action registered
        /// right after Init gets 0.
        /// </summary>
        public void SetTimeAction(TimeAction action)
        {
            action.Init(_durationFrame);
            m_timeActions.Add(action);
        }

        /// <summary>
        /// Updates stay off until Init sets the flag again.
        /// </summary>
        public void Clear()
        {
            m_timeActions.Clear();
            _updateFlag = false;
        }

        public void UpdateFrame()
        {
            if (_updateFlag == false)
            {
                return;
            }

            // Any update while paused first resumes, which applies the pause gap.
            if (_isPause)
            {
                ChangePause(false);
            }

            _oldFrame = _nowFrame;
            _nowFrame = BattleMain.timeLastViewUpdate_Seconds;


            // Example: with a start of 100.0 and a current time of 103.5, the elapsed time is 3.5
            // and timeCount is 3.
            _durationFrame = _nowFrame - _startTime;


            // Count is read on each pass, so an action added from inside another action's callback
            // is also updated in this same loop.
            for (int i = 0; i < m_timeActions.Count; i++)
            {
                m_timeActions[i].UpdateFrame(_durationFrame);
            }

            // Removal runs backwards so that RemoveAt does not skip the next entry, and only after
            // all updates.
            for (int i = m_timeActions.Count - 1; i >= 0; i--)
            {
                if (m_timeActions[i].invokeFlag)
                {
                    m_timeActions.RemoveAt(i);
                }
            }

        }

        public void ChangePause(bool mode)
        {
            if (_isPause == mode)
            {
                return;
            }
            _isPause = mode;
            if (_isPause)
            {
                // The start terms cancel, so this is the current time minus the last frame; for
                // example, a last frame at 50 and a pause at 52 give 2.
                _diffTime = BattleMain.timeLastViewUpdate_Seconds - _startTime - (_oldFrame - _startTime);
            }
            else
            {
                // Online battles apply no gap to the actions.
                if( BattleMain.IsOnlineBattle ){
                }else{
                for (int i = 0; i < m_timeActions.Count; i++)
                {
                    m_timeActions[i].InvokeFrameAddDiffTime(_diffTime);
                }
                }
            }
        }

        /// <summary>
        /// Truncates the elapsed seconds, for example 3.9 to 3.
        /// </summary>
        public int timeCount { get { return (int)_durationFrame; } }


    }

}
