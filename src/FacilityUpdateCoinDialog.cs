/*
 * Defines two auto-destroying popups that are built from prefabs through CreatePopup.
 * FacilityUpdateBuyMoneyDialog shows the koban left after paying a given amount. Its decide button
 * opens the koban purchase popup on the front canvas, then runs the caller's callback and closes.
 * FacilityUpdateCompletionDialog shows a facility's image, name, description and its old and new
 * level figures. Its close button runs the caller's callback before closing. Each create returns
 * null if the prefab could not be instantiated; otherwise initialize must be called to fill the
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
  /// <summary>
  /// 施設アップデートの際に料金が足りないッッッッときのダイアログ表示
  /// </summary>
  public class FacilityUpdateBuyMoneyDialog : BGManagedPopup
  {
    const string Prefab_Path_FacilityUpdatebuyMoneyDialog = "Prefabs/UI/FacilityUpdate/FacilityUpdateBuyMoneyDialog";

    #region SetObj
    [Header("SetObj")]
    /// <summary>
    /// 購入後の所持金
    /// </summary>
    [SerializeField]
    TextMeshProUGUI m_moneyText;

    /// <summary>
    /// 閉じる 
    /// </summary>
    [SerializeField]
    CustomButton m_cancelButton;

    /// <summary>
    /// ショップへボタン //決定ボタンの役割を果たしています。
    /// </summary>
    [SerializeField]
    CustomButton m_decideButton;
    #endregion

    /// <summary>
    /// 生成
    /// </summary>
    public static FacilityUpdateBuyMoneyDialog create(
      Transform popUpParent
      , Vector3 localPos
      , int siblingIndex = 0
      , bool autoSetSiblingIndex = true
      , bool setParentLayer = false)
    {
      FacilityUpdateBuyMoneyDialog dialog = FacilityUpdateBuyMoneyDialog.CreatePopup<FacilityUpdateBuyMoneyDialog>(
        Prefab_Path_FacilityUpdatebuyMoneyDialog
        , popUpParent
        , siblingIndex
        , localPos
        , autoSetSiblingIndex
        , setParentLayer);

      // Callers must handle null when popup creation fails.
      if (dialog == null)
      {
        return null;
      }
      dialog.isAutoDestroy = true;
      // A zero sizeDelta makes the rect exactly match its anchors, so its size comes from the
      // anchor setup alone.
      dialog.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

      UIManager UI = GameManager.getInstance.UI;
      return dialog;
    }
    
    /// <summary>
    /// 生きてるとき
    /// </summary>
    void Awake()
    {
      // Listeners are registered once per instance in Awake, so initialize may be called before
      // any click without adding duplicates.
      this.m_cancelButton.onClick.AddListener(() => 
      {        
        OnClose(this.gameObject);
      });
      this.m_decideButton.onClick.AddListener(() => 
      {
        onClickShopButton();
        // The dialog closes only when a callback was given; without one it stays open after the
        // shop popup opens.
        if(_callBack != null)
        {
          _callBack();
          OnClose(this.gameObject);
        }
      });
    }

    Action _callBack;

    public void initialize(int needMoney, Action callBack)
    {
      this._callBack = callBack;
      // Shows the balance after paying, which can be negative: 50 koban against a cost of 80
      // displays "-30".
      this.m_moneyText.text = (GameManager.getInstance.user.koban - needMoney).ToString();      
    }
    #region 外注

    private void onClickShopButton()
    {
      var commonLayerSet = GameManager.getInstance.UI.myPageMapMain.commonLayerSet;

      // Looks up the front canvas by name among the common layer's canvases; if it is not found,
      // an error dialog is shown instead of the shop.
      var CoinShop = System.Linq.Enumerable.Where(commonLayerSet.m_Canvases,
        x => x.name == "UIFrontCanvas").FirstOrDefault();
      if (CoinShop != null)
      {
        BuyKobanPopup.createPopup(CoinShop.transform, null);
      }
      else
      {
        DialogUtility.ShowErrorDialogBackTitle();
      }

    }
    #endregion
  }
}

/// <summary>
/// 施設アップデート完了ダイアログ。
/// </summary>
namespace Lambda
{
  /// <summary>
  /// 施設アップデート完了ダイアログ
  /// </summary>
  public class FacilityUpdateCompletionDialog : BGManagedPopup
  {
    const int HOUR = 60;   
    #region SetObj
    [Header("SetObj")]
    /// <summary>
    /// 施設イラスト
    /// </summary>
    [SerializeField]
    Image m_facilityImage;

    /// <summary>
    /// 施設名
    /// </summary>
    [SerializeField]
    TextMeshProUGUI m_facilityName;

    /// <summary>
    /// 施設説明
    /// </summary>
    [SerializeField]
    TextMeshProUGUI m_facilityDesc;

    /// <summary>
    /// Before施設LV
    /// </summary>
    [SerializeField]
    TextMeshProUGUI m_oldFacilityLevel;

    /// <summary>
    /// After施設LV
    /// </summary>
    [SerializeField]
    TextMeshProUGUI m_newFacilityLevel;

    /// <summary>
    /// Before施設Vol
    /// </summary>
    [SerializeField]
    TextMeshProUGUI m_oldFacilityVolume;

    /// <summary>
    /// After施設Vol
    /// </summary>
    [SerializeField]
    TextMeshProUGUI m_newFacilityVolume;

    /// <summary>
    ///  Before施設CapacityLimit
    /// </summary>
    [SerializeField]
    TextMeshProUGUI m_oldFacilityLimit;

    /// <summary>
    /// After施設CapacityLimit
    /// </summary>
    [SerializeField]
    TextMeshProUGUI m_newFacilityLimit;

    /// <summary>
    /// 金Icon
    /// </summary>
    [SerializeField]
    Image m_facilityVolumeIcon;

    /// <summary>
    /// 兵糧Icon
    /// </summary>
    [SerializeField]
    Image m_facilityLimitIcon;

    /// <summary>
    /// Resourceから取得した金 兵糧Icon
    /// </summary>
    [SerializeField]
    Sprite[] m_productsImage;

    /// <summary>
    /// 閉じる'Btn
    /// </summary>
    [SerializeField]
    CustomButton m_closeButton;

    /// <summary>
    /// プレハブへのアドレス
    /// </summary>
    public const string Prefab_Path_FacilityUpdateCompletionDialog = "Prefabs/UI/FacilityUpdate/FacilityUpdateCompletionDialog";
    #endregion

    /// <summary>
    /// 生成
    /// </summary>
    public static FacilityUpdateCompletionDialog create(Transform popUpParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
    {
      FacilityUpdateCompletionDialog dialog = FacilityUpdateCompletionDialog.CreatePopup<FacilityUpdateCompletionDialog>(
        Prefab_Path_FacilityUpdateCompletionDialog
        , popUpParent
        , siblingIndex
        , localPos
        , autoSetSiblingIndex
        , setParentLayer);

      if (dialog == null)
      {
        return null;
      }

      dialog.isAutoDestroy = true;
      dialog.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

      UIManager UI = GameManager.getInstance.UI;
      return dialog;
    }

    /// <summary>
    /// 生きている時
    /// </summary>
    void Awake()
    {
      // The callback runs before OnClose, so it still sees the dialog alive.
      this.m_closeButton.onClick.AddListener(
        () =>
        {
          if (this._callBack != null)
          {
            _callBack();
          }
          OnClose(this.gameObject);
        }
      );

    }

    Action _callBack;

    /// <summary>
    /// 初期化
    /// </summary>
    public void initialize(FacilityInfo facilityInfo, MasterFacilityInfo oldMasterInfo, MasterFacilityInfo newMasterInfo , Action callBack)
    {
      this._callBack = callBack;
      // The image is applied now if already available; otherwise the load callback sets it later,
      // unless the Image has been destroyed by then.
      var imageContainer = UIResourceStorage.getInstance().getImageWithLoad(facilityInfo.id, UIResourceStorage.ImageResourceCategory.FacilityIcon
         ,
          () =>
          {
            if (this.m_facilityImage == null) { return; }
            var imageContainer2 = UIResourceStorage.getInstance().getImage(facilityInfo.id, UIResourceStorage.ImageResourceCategory.FacilityIcon);
            if (imageContainer2 != null)
            {
              this.m_facilityImage.sprite = imageContainer2.sprite;
            }
          });
      if (imageContainer != null)
      {
        this.m_facilityImage.sprite = imageContainer.sprite;
      }

      Dictionary<string, List<MasterFacilityTypeInfo>> dicFacilityTypeInfo = GameManager.getInstance.master.dicFacilityTypeInfo;

      // Same lookup as ContentsView.initUI: a missing type key throws, and a missing id leaves
      // null, which throws on the next line.
      MasterFacilityTypeInfo getMasterFacilityTypeInfo = dicFacilityTypeInfo[facilityInfo.facilityType].FirstOrDefault(n => n.facilityID == facilityInfo.id);
      this.m_facilityName.text = getMasterFacilityTypeInfo.name;

      this.m_facilityDesc.text = getMasterFacilityTypeInfo.desc;

      this.m_oldFacilityLevel.text = "Lv." + oldMasterInfo.facility_lv;
      // The new level is written without the "Lv." prefix, unlike the old level.
      this.m_newFacilityLevel.text = newMasterInfo.facility_lv.ToString();
      // Per-minute yield times 60 gives the hourly figure, for example 25 becomes 1,500.
      this.m_oldFacilityVolume.text = (oldMasterInfo.yield_min * HOUR).ToString("N0");
      this.m_newFacilityVolume.text = (newMasterInfo.yield_min * HOUR).ToString("N0");
      this.m_oldFacilityLimit.text = oldMasterInfo.soft_limit.ToString("N0");
      this.m_newFacilityLimit.text = newMasterInfo.soft_limit.ToString("N0");

      // The facility id is parsed to an int, with 0 as the fallback, and used as an index into
      // m_productsImage, so the array needs an entry for every facility id. Both icons get the
      // same sprite.
      this.m_facilityVolumeIcon.sprite = this.m_productsImage[Util.TryParseToInt(facilityInfo.id, 0)];
      this.m_facilityLimitIcon.sprite = this.m_productsImage[Util.TryParseToInt(facilityInfo.id, 0)];

    }
  }

}
