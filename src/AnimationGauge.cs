/*
 * Animates the width of a gauge image between fill rates with LeanTween, either directly or by
 * wrapping around the gauge several times before settling on the final rate. Start captures the
 * full-size width, SetInit sets the starting rate without animation, and setGaugeRate cancels any
 * running tween and starts a new one from the stored rate. Wraps are reported through the fulled
 * callback and the end through the animation-end callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class AnimationGauge : MonoBehaviour
    {
        [Header("※ゲージ画像のサイズは最大長にしておくか、UseGaugeMaxSizeを使用してください")]
        [SerializeField] Image m_gaugeImage = null;

        [SerializeField]
        float m_animTime = 1f;

        [SerializeField]
        float m_gaugeMaxSize = 1f;

        [Header("下記gaugeMaxSizeでゲージの最大widthを決める場合trueにしてください")]
        [SerializeField]
        bool m_useGaugeMaxSize = false;

        /// <summary>
        /// The fill rate the next tween starts from; only SetInit and a tween's completion write
        /// it.
        /// </summary>
        float m_gaugeRate = 0;

        System.Action<float> m_onGaugeFulled;

        System.Action<float> m_onAnimationEnd;

        LTDescr nowTween = null;

        Vector2 m_defaultSize = Vector2.zero;

        public float gaugeMaxSize
        {
            get { return m_gaugeMaxSize; }
        }

        void Start()
        {
            nowTween = null;
            // All later widths are fractions of this captured size.
            m_defaultSize = m_gaugeImage.rectTransform.sizeDelta;
            if (m_useGaugeMaxSize)
            {
                m_defaultSize.x = m_gaugeMaxSize;
            }
        }

        public void SetInit(float maxValue, float nowValue)
        {
            SetInit(nowValue / maxValue);
        }

        public void SetInit(float gageRate)
        {
            // Non-finite rates, such as those from a zero maxValue in the two-argument overload,
            // become 0.
            if (float.IsNaN(gageRate) || float.IsInfinity(gageRate))
            {
                gageRate = 0;
            }
            m_gaugeRate = gageRate;
        }

        public void setAnimationTime(float animationTime)
        {
            m_animTime = animationTime;
        }

        public void cancel()
        {
            if (nowTween != null)
            {
                // The second argument runs the cancelled tween's completion, so m_gaugeRate jumps
                // to that tween's target before a new tween reads it.
                LeanTween.cancel(nowTween.uniqueId, true);
            }
        }

        public void setOnGaugeFulled(System.Action<float> onGaugeFulled)
        {
            m_onGaugeFulled = onGaugeFulled;
        }

        public void setOnAnimationEnd(System.Action<float> onAnimationEnd)
        {
            m_onAnimationEnd = onAnimationEnd;
        }

        public void setGaugeRate(float rate)
        {
            setGaugeRate(0, rate);
        }

        public void setGaugeRate(int num, float rate)
        {
            if (float.IsNaN(rate) || float.IsInfinity(rate))
            {
                rate = 0;
            }

            cancel();

            // With no wraps the tween goes straight from the stored rate to the target; this
            // branch also keeps the division by num below from ever seeing zero.
            if (num == 0)
            {
                nowTween = LeanTween.value(m_gaugeRate, rate, m_animTime)
                    .setOnUpdate((float value) =>
                    {
                        setImageFillRate(value);
                    })
                    .setOnComplete(() =>
                    {
                        m_gaugeRate = rate;

                        if (m_onAnimationEnd != null)
                        {
                            m_onAnimationEnd(rate);
                        }
                    })
                    ;
            }
            else
            {
                int fillGaugeNum = 0;

                if (rate == 0)
                {
                    // The tween is split into fillGaugeNum equal slices: num wraps, plus one more
                    // slice for a nonzero remainder.
                    fillGaugeNum = num;
                }
                else
                {
                    fillGaugeNum = num + 1;
                }

                float lastValue = m_gaugeRate;
                float fillRate = 0.0f;

                nowTween = LeanTween.value(0f, 1f, m_animTime)
                    .setOnUpdate((float value) =>
                    {
                        if (value < (float)num / fillGaugeNum)
                        {
                            // Over the first num/fillGaugeNum of the tween this runs from
                            // m_gaugeRate up to num, taken modulo 1. Example: num 2, rate 0.5 and
                            // a stored 0.25 give fillGaugeNum 3; at value 1/3 the result is 1.75 *
                            // 1.5 * 1/3 + 0.25 = 1.125, shown as 0.125.
                            fillRate = ((num - m_gaugeRate) * ((float)fillGaugeNum / num) * value + m_gaugeRate) % 1;

                            if (float.IsNaN(fillRate) || float.IsInfinity(fillRate))
                            {
                                fillRate = 0;
                            }
                            setImageFillRate(fillRate);
                        }
                        else
                        {
                            // The last slice rescales value to 0..1 and fills from empty up to
                            // rate; with rate 0 the slice has no width and the NaN guard below
                            // yields 0.
                            fillRate = (value - (float)num / fillGaugeNum) / (1 - (float)num / fillGaugeNum) * rate;

                            if (float.IsNaN(fillRate) || float.IsInfinity(fillRate))
                            {
                                fillRate = 0;
                            }
                            setImageFillRate(fillRate);
                        }

                        // A drop in fill since the previous update means the gauge wrapped, so the
                        // fulled callback fires on each such drop.
                        if (lastValue > fillRate)
                        {
                            if (m_onGaugeFulled != null)
                            {
                                m_onGaugeFulled(rate);
                            }
                        }

                        lastValue = fillRate;
                    })
                    .setOnComplete(() =>
                    {
                        m_gaugeRate = rate;

                        if (m_onAnimationEnd != null)
                        {
                            m_onAnimationEnd(rate);
                        }
                    })
                    ;
            }
        }

        private void setImageFillRate(float fillRate)
        {
            if (m_gaugeImage != null)
            {
                m_gaugeImage.rectTransform.sizeDelta = new Vector2(m_defaultSize.x * fillRate, m_defaultSize.y);
            }
        }

        private void OnDestroy()
        {
            cancel();
        }
    }
}
