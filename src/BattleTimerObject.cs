/*
 * Shows a battle countdown as minutes and seconds in a TextMeshPro label, read from the TimeAction
 * passed to SetInit. Each UpdateBattleTimer call formats the whole remaining seconds. When the
 * minute part reaches zero it switches the text to the alert color and shows the alert icon, and
 * it switches back once minutes are non-zero. Without a TimeAction the label shows a placeholder.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
    public class BattleTimerObject : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI _timeText;
        [SerializeField] TimeAction _timeAction;
        [SerializeField] GameObject _assetIconObject;
        [SerializeField] Color _normalColor;
        [SerializeField] Color _AssertColor;
        [SerializeField] int _oldTime = -1;
        /// <summary>
        /// Tracks which color is applied, so the color and the icon change only on a switch between
        /// the two states, not on every call.
        /// </summary>
        [SerializeField] bool _nowColorIsNormal = true;

        float _remainingTime;


        public void SetInit(TimeAction action)
        {
            _timeAction = action;
            SetActiveAssertIconObject(false);
        }

        public float GetRemingTimeMillSeconds()
        {
            if (_timeAction != null)
            {
                _remainingTime = _timeAction.GetRemainingTime();
                return _remainingTime;
            }
            return 0f;
        }


        public void UpdateBattleTimer()
        {
            if (_timeAction == null)
            {
                // The color and the icon are left as they are in this case.
                _timeText.text = "--:--";
                return;
            }
            // 残り時間を計算するため
            _remainingTime = _timeAction.GetRemainingTime();
            // 現在の時間を取得する
            int t = _timeAction.GetRemainingTime_int();
            // 前回と変わっていない場合は処理を行わない
            if(_oldTime == t)
            {
                return;
            }
            // Example: t = 75 gives min 1 and sec 15, shown as "1:15". D2 pads a sec of 5 to "05",
            // while D1 never cuts minutes, so t = 600 shows as "10:00".
            int min = t / 60;
            int sec = t % 60;
            _timeText.text = $"{min:D1}:{sec:D2}";
            // The alert state covers every t below 60, including 0.
            if (min == 0)
            {
                if (_nowColorIsNormal)
                {
                    _timeText.color = _AssertColor;
                    SetActiveAssertIconObject(true);
                    _nowColorIsNormal = false;
                }
            }
            else
            {
                if (!_nowColorIsNormal)
                {
                    _timeText.color = _normalColor;
                    SetActiveAssertIconObject(false);
                    _nowColorIsNormal = true;
                }
            }
        }


        public void SetActiveAssertIconObject(bool isActive)
        {
            if(_assetIconObject != null)
            {
                _assetIconObject.SetActive(isActive);
            }
        }
    }
}
