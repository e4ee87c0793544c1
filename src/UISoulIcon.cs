/*
 * Icon in a soul selection list: it shows a soul image, a gauge of soul amount against the
 * character's required pieces, a selected marker, and a tap button. `initialize` runs the
 * inherited `initializeAction`, hides the marker, and routes taps to the inherited `callBack`.
 * `soulIconSetting` binds a `UserEquipCharacterInfo` and loads its image and gauge, and
 * `setSelectedObj` compares later selections with that stored entry. `LoadSetIconImage` and
 * `SetIconImage` set only the image, by character id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// 武将選択画面で使うキャラアイコン
    /// 他よりselectedObjが多い
    /// </summary>
    public class UISoulIcon : UIBaseInfo
    {
        [HeaderAttribute("SetObj"), SerializeField]
        private Image _soulImage;
        [SerializeField]
        private GameObject _selectedObj;
        [SerializeField]
        private Image _soulGauge;

        /// <summary>
        /// `soulIconSetting` and `setSelectedObj` cast this to `UserEquipCharacterInfo`, so another
        /// `DataInfoBase` type throws `InvalidCastException` there.
        /// </summary>
        private DataInfoBase _soulData;
        public DataInfoBase soulData { get { return _soulData; } set { _soulData = value; } }

        [SerializeField]
        private CustomButton _button;

        // Width of the gauge as laid out in the prefab, read on the first gaugeSet call.
        private float _gaugeFullWidth = -1f;

        /// <summary>
        /// The width is the ratio scaled by the gauge's laid-out width, with no clamp. A
        /// value of 1.0 sets the full width.
        /// </summary>
        public void gaugeSet( int amount, int maxAmount)
        {
            if (_gaugeFullWidth < 0f)
            {
                _gaugeFullWidth = _soulGauge.rectTransform.sizeDelta.x;
            }
            // Example: a ratio of 0.5 with a laid-out width of 200 sets a width of 100.
            _soulGauge.rectTransform.sizeDelta = new Vector2(_gaugeFullWidth * hasGauge(amount, maxAmount) , _soulGauge.rectTransform.sizeDelta.y);
        }

        float hasGauge( int amount, int maxAmount)
        {
            return (amount > 0) ? ( (float)amount / (float) maxAmount) : 0f;
        }

        /// <summary>
        /// initialize iconUI
        /// 1. set method that performed when button tapped
        /// </summary>
        public override void initialize()
        {
            if( initializeAction != null)
            {
                initializeAction(this);
            }

            _selectedObj.SetActive(false);
            // `callBack` is read at tap time, so an assignment made after `initialize` still
            // applies.
            _button.onClick.AddListener(() => { if (callBack != null) { callBack(this); } });
        }

        public override void refreshIcon()
        {
            // Refreshing is delegated entirely to `_stateChangeAction`.
            _stateChangeAction(this);
        }

        /// <summary>
        /// 魂用アイコンの初期設定
        /// </summary>
        public void soulIconSetting(DataInfoBase data)
        {
            _soulData = data;

            // This cast is captured by the load callback and compared later with the entry held at
            // that time.
            UserEquipCharacterInfo soulData = (UserEquipCharacterInfo)_soulData;
            var master = GameManager.getInstance.master;
            // masterData
            var characterData = master.dicCharacterInfo;

            UIResourceStorage resource = UIResourceStorage.getInstance();
            UIResourceStorage.ImageResourceCategory resourceCategory = UIResourceStorage.ImageResourceCategory.CharaSoulIcon;

            ImageContainer container = resource.getImageWithLoad(soulData.characterId.ToString(), resourceCategory, () => 
            { 
                if (_soulImage == null)
                {
                    return;
                }

                UserEquipCharacterInfo holdData = (UserEquipCharacterInfo)_soulData;
                // The deferred image applies only if the icon still holds an entry for the same
                // character, so an icon rebound to another character before loading ends keeps its
                // newer image.
                if (holdData == null || soulData.characterId != holdData.characterId)
                {
                    return;
                }

                ImageContainer loadedContainer = resource.getImage(soulData.characterId, resourceCategory);
                _soulImage.sprite = loadedContainer.sprite;
                _soulImage.material = loadedContainer.material;
            });

            if (container != null)
            {
                _soulImage.sprite = container.sprite;
                _soulImage.material = container.material;
            }

            // Each soul counts as 50 toward `need_piece`, which is looked up by the character id
            // as a string: 4 souls give 200, so a `need_piece` of 400 fills half the gauge.
            gaugeSet( soulData.soulAmount * 50, characterData[soulData.characterId.ToString()].need_piece);
        }

        /// <summary>
        /// 魂を選択し終わった時の選択演出を表示
        /// </summary>
        public void setSelectedObj( UserEquipCharacterInfo selectedData)
        {
            UserEquipCharacterInfo holdData = (UserEquipCharacterInfo)_soulData;
            // The marker shows only when `selectedData` has the stored entry's `characterId`, and
            // null hides it; `soulIconSetting` must have stored an entry first.
            _selectedObj.SetActive( (selectedData != null) ? (selectedData.characterId == holdData.characterId) : false);
        }

        public override void setItemIcon(DataInfoBase soulData)
        {
            // Binding is delegated entirely to `_initIconAction`.
            _initIconAction(this, soulData);
        }

        public delegate bool SetImageCancelCallBack();
        public void LoadSetIconImage(string characterID, SetImageCancelCallBack cancelCallBack = null)
        {
            UIResourceStorage.ImageResourceCategory resourceCategory = UIResourceStorage.ImageResourceCategory.CharaSoulIcon;

            UIResourceStorage resource = UIResourceStorage.getInstance();
            ImageContainer container = resource.getImageWithLoad(characterID, resourceCategory, () =>
            {
                // The deferred image applies unless `cancelCallBack` exists and returns false;
                // without one it always applies.
                if(cancelCallBack != null && cancelCallBack() == false )
                {
                    return;
                }
                SetIconImage(resource.getImage(characterID, resourceCategory));
            });
            // A null container from a pending load is ignored, so the current sprite stays until
            // the callback.
            SetIconImage(container);
        }
        public void SetIconImage(ImageContainer image)
        {
            if (image == null)
            {
                return;
            }
            _soulImage.sprite = image.sprite;
            _soulImage.material = image.material;
        }
  

        public void SetActive_SelectedObj(bool isActive)
        {
            // Null-checked, so icons whose prefab lacks the marker ignore this call.
            if( _selectedObj != null)
            {
                _selectedObj.gameObject.SetActive(isActive);
            }
        }
        public void SetEnableButton(bool enable)
        {
            // Null-checked; this toggles the button component's `enabled` flag.
            if (_button != null)
            {
                _button.enabled = enable;
            }
        }
    }
}
