/*
 * Keeps a chosen material count between 0 and the smaller of the owned amount and 99. The count
 * changes through plus and minus buttons, a slider, reset and max. Each change rewrites the count
 * text and slider and then invokes the callback set through setSurveillanceUseMaterialAmount, so
 * that callback must be set before any change. sumPrice multiplies the count by the unit price.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

namespace Lambda{
public class SyntheticMaterialController : MonoBehaviour {
    #region SetObj

    [HeaderAttribute("SetObj")]
    [SerializeField] TextMeshProUGUI _userEquipMaterialAmountText;
    [SerializeField] TextMeshProUGUI _useMaterialAmountText;
    [SerializeField] CustomButton _plusBtn;
    [SerializeField] CustomButton _minusBtn;

    public CustomButton plusBtn{
        get { return _plusBtn; }
        set { _plusBtn = value; }
    }
    public CustomButton minusBtn{
        get { return _minusBtn; }
        set { _minusBtn = value; }
    }

    #endregion

    #region Data

    [SpaceAttribute(10)]
    [HeaderAttribute("Data")]
    [SerializeField] Slider _useMaterialSlider;
    int _userEquipMaterialAmount;
    int _useMaterialAmount;
    int _price;
    /// <summary>
    /// Example: a price of 30 and a count of 4 give 120.
    /// </summary>
    public int sumPrice{
        get { return _price * _useMaterialAmount; }
    }
    public int useMaterialAmount{
        get { return _useMaterialAmount; }
    } 

    private const int MAXCOUNT = 99;

    #endregion

    #region Init

    Action surveillanceUseMaterialAmount;

    /// <summary>
    /// せっかくなので初期化の責任は自身に持たせる
    /// </summary>
    public void setSurveillanceUseMaterialAmount(Action call){ 
        surveillanceUseMaterialAmount = call; 
    }

    public void initialize(int userEquipMaterialAmount,int materialPrice = 0){
        // The price is taken only while it is still 0, so later calls keep the first nonzero
        // price.
        if(_price == 0)
            _price = materialPrice;
        _userEquipMaterialAmount = userEquipMaterialAmount;
        _useMaterialAmount = 0;
        _useMaterialAmountText.text = _useMaterialAmount.ToString();
        _userEquipMaterialAmountText.text = _userEquipMaterialAmount.ToString() + "個所有";
        _useMaterialSlider.value = 0;

        // Caps the slider at the owned amount, or at 99: owning 150 gives a maximum of 99.
        if(_userEquipMaterialAmount < MAXCOUNT)
            _useMaterialSlider.maxValue = _userEquipMaterialAmount;
        else
            _useMaterialSlider.maxValue = MAXCOUNT;

        _plusBtn.onClick.AddListener(()=>{ changeUseMaterialCount(true); });
        _minusBtn.onClick.AddListener(()=>{ changeUseMaterialCount(false); });
    }

    #endregion

    #region Methods

    public void changeUseMaterialCount(bool isPlus){
        if(isPlus){
            if(_useMaterialAmount < MAXCOUNT){
                // Below 99 owned, the count stops at the owned amount; at 99 or more, the outer
                // check stops it at 99. The text, slider and callback are updated even when the
                // count did not change, for example at 5 of 5 owned.
                if(_userEquipMaterialAmount < MAXCOUNT){
                    if(_useMaterialAmount < _userEquipMaterialAmount)
                        _useMaterialAmount ++;
                }else{
                    _useMaterialAmount ++;
                }
                _useMaterialAmountText.text = _useMaterialAmount.ToString();
                _useMaterialSlider.value = _useMaterialAmount;
                surveillanceUseMaterialAmount();
            }else return;
        }else{
            // The decrement stops at 0, and at 0 nothing is updated or reported.
            if(_useMaterialAmount > 0){
                _useMaterialAmount --;
                _useMaterialAmountText.text = _useMaterialAmount.ToString();
                _useMaterialSlider.value = _useMaterialAmount;
                surveillanceUseMaterialAmount();
            }else return;
        };
    }

    public void onClickResetBtn(){
        _useMaterialAmount = 0;
        _useMaterialAmountText.text = _useMaterialAmount.ToString();
        _useMaterialSlider.value = _useMaterialAmount;
        surveillanceUseMaterialAmount();
    }

    public void onClickMaxBtn(){
        if(_userEquipMaterialAmount < MAXCOUNT)
            _useMaterialAmount = _userEquipMaterialAmount;
        else
            _useMaterialAmount = MAXCOUNT;
        _useMaterialAmountText.text = _useMaterialAmount.ToString();
        _useMaterialSlider.value = _useMaterialAmount;
        surveillanceUseMaterialAmount();
    }

    public void onChangeValue(){
        // The slider's float value is truncated toward zero; the slider itself is not rewritten
        // here.
        _useMaterialAmount = (int)_useMaterialSlider.value;
        _useMaterialAmountText.text = _useMaterialAmount.ToString();
        surveillanceUseMaterialAmount();
    }

    #endregion
}
}
