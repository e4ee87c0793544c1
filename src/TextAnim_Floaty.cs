/*
 * Shows a text label that floats upward and fades out, then hides it. Start captures the label's
 * resting position, sets an end height 20 units above it and hides the label. PlayAnim cancels any
 * running tween on this object, shows the new text and animates a value from 0 to 1 over
 * _animTime. That value moves the label up while fading its alpha, and the label is hidden when
 * the tween completes.
 */
using TMPro;
using UnityEngine;

namespace Lambda
{
    public class TextAnim_Floaty : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _text;

        [SerializeField]
        private LTDescr _ltdescr;

        [Header("Param")]
        [SerializeField]
        private Vector2 _tempPos;

        [SerializeField]
        private float _initPosY;

        [SerializeField]
        private float _endPosY;

        [SerializeField]
        private float _animTime = 1f;

        void Start()
        {
            // Start overwrites _tempPos, _initPosY and _endPosY, so any inspector values for them
            // are replaced at startup.
            _tempPos = _text.gameObject.transform.localPosition;
            _initPosY = _text.gameObject.transform.localPosition.y;
            _endPosY = _initPosY + 20f;
            _text.gameObject.SetActive(false);
        }

        public void SetInit(string viewText)
        {
            _text.gameObject.SetActive(true);
            _text.text = viewText;
        }

        public void PlayAnim(string viewText)
        {
            // _ltdescr is never cleared, so after the first play every later call cancels all
            // LeanTween tweens on this GameObject before restarting.
            if (_ltdescr != null) { LeanTween.cancel(gameObject); }
            SetInit(viewText);
            float diff = _endPosY - _initPosY;
            _ltdescr = LeanTween.value(gameObject, 0f, 1f, _animTime)
            .setOnUpdate(
                (float value)=>
                {
                    // Position and alpha move together. For example, with a start y of 100 and
                    // value 0.5, the label sits at y 110 with alpha 0.5; x is kept from the
                    // position captured in Start.
                    _tempPos.y = _initPosY + diff * value;
                    _text.transform.localPosition = (Vector3)_tempPos;
                    _text.alpha = 1f - value;
                }
            )
            .setOnComplete(
                ()=>{
                    _text.gameObject.SetActive(false);
                }
            )
            ;
        }

        /// <summary>
        /// Lets the animation be played from the component's context menu in the editor.
        /// </summary>
        [ContextMenu("AnimPlay")]
        public void DEBUG_AnimPlay(){
            PlayAnim("300");
        }
    }
}
