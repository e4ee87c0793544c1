/*
 * Plays a one-shot LeanTween animation on a target image, picked by the serialized animation type,
 * and reports the end through one optional callback. PlayAnim cancels any running tween, then
 * starts Anim_Seal or Anim_Star; any other type reports the end at once. Each animation keeps its
 * tween in nowTween and clears it in its completion handler just before calling AnimEnd, so
 * nowTween is set only while a tween runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class IconAnimation : MonoBehaviour
    {
        /// <summary>
        /// Only Seal and Star start a tween in PlayAnim; None, GetIcon and Max go straight to
        /// AnimEnd.
        /// </summary>
        public enum AnimationType
        {
            None = 0,
            GetIcon,
            Seal,
            Star,
            Max,
        }
        [SerializeField]
        private GameObject _animTargetObject;
        [SerializeField]
        private Image _animTargetImage;
        [SerializeField]
        [Header("Data")]
        private AnimationType _animationType;
        [SerializeField]
        private float _animationTime;
        [SerializeField]
        private LeanTweenType _easeType;
        private Action _animEndCallBack;
        private LTDescr nowTween;

        /// <summary>
        /// Scale multiplier for the Star tween value: with the start value 0.1 and size 10, x and y
        /// begin 1 larger than the resting scale.
        /// </summary>
        public float size = 10;

        public void SetInit()
        {
        }

        public void PlayAnim()
        {
            // Cancelling first stops two tweens from driving the same image; the interrupted run
            // still reports its end.
            if (nowTween != null)
            {
                CancelAnim();
            }
            switch (_animationType)
            {
                case AnimationType.Seal:
                    Anim_Seal();
                    return;
                case AnimationType.Star:
                    Anim_Star();
                    return;
            }
            AnimEnd();
        }

        public void CancelAnim()
        {
            // LeanTween is asked to run the completion handler on cancel, and that handler clears
            // nowTween and calls AnimEnd, so the null check below then has nothing left to do and
            // the callback fires once.
            LeanTween.cancel(nowTween.uniqueId, true);
            if (nowTween != null)
            {
                nowTween = null;
                AnimEnd();
            }
        }

        public void AnimEnd()
        {
            if (_animEndCallBack != null)
            {
                _animEndCallBack.Invoke();
            }
        }

        public void SetAnimEndCallBack(Action callBack) { _animEndCallBack = callBack; }

        [ContextMenu("AnimPlay")]
        public void Debug_PlayAnim()
        {
            PlayAnim();
        }

        public void Anim_Seal()
        {
            _animTargetObject.SetActive(true);
            Vector3 tempScale = _animTargetImage.gameObject.transform.localScale;
            // The image starts 0.5 larger on x and y, so diff is always (0.5, 0.5, 0); a resting
            // scale of (1, 1, 1) starts at (1.5, 1.5, 1).
            Vector3 startScale = tempScale + new Vector3(0.5f, 0.5f, 0.0f);
            Vector3 diff = startScale - tempScale;
            _animTargetImage.gameObject.transform.localScale = startScale;
            Color tempColor = _animTargetImage.color;
            tempColor.a = 0;
            _animTargetImage.color = tempColor;
            nowTween = LeanTween.value(this.gameObject, 0.0f, 1.0f, _animationTime)
                .setOnUpdate((float value) =>
                {
                    // At tween value 0.5 in that example, x and y are 1.5 - 0.25 = 1.25 and alpha
                    // is 0.5; the ease only shapes how value moves over time.
                    _animTargetImage.gameObject.transform.localScale = new Vector3(startScale.x - diff.x * value, startScale.y - diff.y * value, startScale.z);
                    tempColor.a = value;
                    _animTargetImage.color = tempColor;
                })
                .setOnComplete(() =>
                {
                    // Completion sets the exact resting scale and full alpha, whatever the last
                    // update left.
                    _animTargetImage.gameObject.transform.localScale = tempScale;
                    tempColor.a = 1;
                    _animTargetImage.color = tempColor;
                    nowTween = null;
                    AnimEnd();
                })
                .setEase(LeanTweenType.easeOutExpo);
        }

        public void Anim_Star()
        {
            _animTargetObject.SetActive(true);
            Vector3 tempScale = _animTargetImage.gameObject.transform.localScale;
            _animTargetImage.gameObject.transform.localScale = tempScale;

            // The value runs from 0.1 down to 0, so the image starts enlarged by 0.1 × size and
            // settles back to its resting scale.
            nowTween = LeanTween.value(this.gameObject, 0.1f, 0.0f, _animationTime)
                .setOnUpdate((float value) =>
                {
                    _animTargetImage.gameObject.transform.localScale = new Vector3(tempScale.x + value * size, tempScale.y + value * size, tempScale.z);
                })
                .setOnComplete(() =>
                {
                    _animTargetImage.gameObject.transform.localScale = tempScale;
                    nowTween = null;
                    AnimEnd();
                })
                .setEase(_easeType);
        }
    }
}
