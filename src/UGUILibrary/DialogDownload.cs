/*
 * Shows a download progress dialog on the static_loading layer. Its slider eases toward
 * taskCompleteRate and its dot labels pulse, with each view update running the dot animation
 * before the base update.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Lambda.UGUILibrary
{
    public class DialogDownload : DialogTaskBase
    {
        [SerializeField] protected Slider slider_taskInfo;
        [SerializeField] protected TextMeshProUGUI[] text_dots;

        private bool isUpdateScale = false;
        public override DialogLayerType layerType
        {
            get
            {
                return DialogLayerType.static_loading;
            }
        }

        protected override void UpdateTaskProgressData()
        {
            base.UpdateTaskProgressData();
            // Closes 20% of the remaining gap per call, so going from 0 toward 1 the slider reads
            // 0.2, 0.36, 0.488.
            slider_taskInfo.value = Mathf.Lerp(slider_taskInfo.value, taskCompleteRate, 0.2f);
        }

        protected override void UpdateDialogView()
        {
            UpdateLoadingView();
            base.UpdateDialogView();
        }

        private const float loopScale = 3f;                 //3个点；
        private float startColorRate = 0.5f;
        private float loopTime = 0.5f;

        private void Awake()
        {
            // Makes the slider display-only, so dragging it does not change the value.
            slider_taskInfo.interactable = false;
        }

        private void UpdateLoadingView()
        {
            int textCount = text_dots.Length;
            float time = Time.time % (loopTime * loopScale);
            float timeRate = time / (loopTime * loopScale);
            float leftRate = 1f - startColorRate;
            float startRate = 1f / 3;
            for (int i = 0; i < textCount; i++)
            {
                // With three dots over a 1.5 s cycle, the phases are 1/3, 1/2 and 2/3. At timeRate
                // 1/3, dot 0 gets sin(0) = 0 and brightness 0.5. The divisor is textCount - 1, so
                // two or more dots are assumed.
                float rate = 1f * i / ((textCount - 1) * loopScale) + startRate;
                float flagBase = Mathf.Abs(rate - timeRate);        
                float flag = Mathf.Sin(Mathf.PI * flagBase);

                // Multiplying Color.white also scales alpha, so each dot goes from half to full
                // opacity.
                text_dots[i].color = Color.white * (startColorRate + leftRate * flag);

                if(isUpdateScale)
                {
                    text_dots[i].transform.localScale = Vector3.one * (startColorRate + leftRate * flag); ;
                }
            }         
        }
    }
}
