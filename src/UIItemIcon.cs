/*
 * Displays an item icon and its count. LoadSetIconImage applies whatever icon is available now and
 * passes a callback that reapplies the icon later, unless the caller's cancel check rejects it.
 * SetItemCount shows the count plate.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Lambda
{
    // アイテムアイコンの情報を管理するクラス
    public class UIItemIcon : UIBaseInfo
    {
        public delegate bool SetImageCancelCallBack();

        #region private vars

        [SerializeField] UnityEngine.UI.Image _iconImage;

        [Header("Count")]
        [SerializeField] GameObject _itemCountPlate;
        [SerializeField] TMPro.TextMeshProUGUI _itemCountText;
        #endregion

        #region public function
        public void LoadSetIconImage(string itemID, ITEMCATEGORY category, SetImageCancelCallBack cancelCallBack = null)
        {
            ImageContainer image = UIResourceUtility.getIconWithLoad(category, itemID, () =>
            {
                // The cancel delegate must return true to let the late icon through; returning
                // false drops it.
                if (cancelCallBack != null && cancelCallBack.Invoke() == false)
                {
                    //キャンセルが設定されていて、キャンセルされた場合は反映しない
                    return;
                }
                SetIconImage(UIResourceUtility.getIcon(category, itemID));
            });

            // SetIconImage ignores a null image, so the previous sprite stays until the callback
            // supplies one.
            SetIconImage(image);
        }
        
        public void SetIconImage(ImageContainer image)
        {
            if(image == null)
            {
                return;
            }
            _iconImage.sprite = image.sprite;
            _iconImage.material = image.material;
        }

        public void SetItemCount(int count)
        {
            // Both count parts are optional, and a missing one is simply skipped; count 5 shows
            // "×5".
            if (_itemCountPlate != null)
            {
                _itemCountPlate.SetActive(true);
            }

            if (_itemCountText != null)
            {
                _itemCountText.text = "×" + count;
            }
        }

        #endregion //public function
    }
}
