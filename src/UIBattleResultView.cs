/*
 * Shows the result header: a marker object for the battle outcome, the episode's title plate, and
 * a next button. The button forwards each click to whatever callback the controller last set.
 * SetInit picks the outcome marker and loads the title image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Lambda
{
    public class UIBattleResultView : MonoBehaviour
    {

        [Header("Images")]
        [SerializeField]
        private GameObject[] _resultStatusObjest;
        [SerializeField]
        private Image _titleImage;


        [SerializeField]
        private CustomButton _nextButton;

        private Action _buttonCallBack;


        public CustomButton nextButton
        {
            get
            {
                return _nextButton;
            }
        }


        // Use this for initialization
        void Start()
        {
            // The listener is added once. Because it reads _buttonCallBack at click time, a later
            // SetNextButtonCallBack takes effect, and clicks before any callback is set are
            // ignored.
            _nextButton.onClick.AddListener(() =>
            {
                if (_buttonCallBack != null)
                {
                    _buttonCallBack();
                }
            });
        }

        public void SetInit(string epsodeID, BattleManager.ResultType resultType)
        {
            string path = "EP_01000102";
            // For episode EP_01000102 no outcome marker is shown. Otherwise the ResultType's
            // integer value indexes _resultStatusObjest.
            if (epsodeID == path)
            {
                //ボイス演出中は勝敗画像非表示
            }
            else
            {
                if (_resultStatusObjest[(int)resultType] != null)
                {
                    _resultStatusObjest[(int)resultType].gameObject.SetActive(true);
                }
            }
            SetTitleImage(epsodeID);

        }

        public void SetTitleImage(string epsodeID)
        {
            MasterAdvChapterInfo.StoryCategoryNo category = GameManager.getInstance.master.GetStoryCategoryNo(epsodeID);

            // If the plate is already available it is applied right away. The load callback
            // fetches it again from storage and applies it, skipping this if the Image is gone.
            ImageContainer container = UIResourceStorage.getInstance().getImageWithLoad(epsodeID, UIResourceStorage.ImageResourceCategory.StoryPlate, () =>
            {
                if (_titleImage != null)
                {
                    ImageContainer nextContainer = UIResourceStorage.getInstance().getImage(epsodeID, UIResourceStorage.ImageResourceCategory.StoryPlate);
                    if (nextContainer != null)
                    {
                        _titleImage.sprite = nextContainer.sprite;
                    }
                }
            });
            if (container != null)
            {
                _titleImage.sprite = container.sprite;
            }



        }

        public void SetNextButtonCallBack(Action callback)
        {
            _buttonCallBack = callback;
        }


    }

}
