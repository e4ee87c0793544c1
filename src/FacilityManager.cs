/*
 * Runs the facilities screen. On Start it sets the page title and requests facility data. On
 * success it initialises the market and rice-field controllers, passing them the type-name
 * dictionary and two callbacks. One callback records each controller's state; the other toggles
 * the common header, footer and both controllers together. On an API error it fades out all UI.
 * Every frame, Update calls checkState on each controller whose last reported state is
 * DURINGEXECUTION.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Lambda.UGUILibrary;
using Lambda.Net;

namespace Lambda
{
  public class FacilityManager : MonoBehaviour
  {
    #region SetObj

    [Header("SetObj")]
    [SerializeField]
    private FacilityUpdateController _riceFieldController;

    [SerializeField]
    private FacilityUpdateController _marketController;
    #endregion


    #region Inten's
    bool _updateFlg;

    bool _isFilledData = false;

    // コンテンツに必要な情報
    List<FacilityInfo> _userFacilities;

    /// <summary>
    /// 引数を渡して使用してください。
    /// </summary>
    Dictionary<string, string> _facilityTypeDic;
    /// <summary>
    /// Facility type keys, used both as the controllers' ids and as keys of _facilityTypeDic.
    /// </summary>
    const string RICEFIELD = "2";
    const string MARKET = "1";

    FacilityUpdateController.FacilityState _facilityStateRiceField;
    FacilityUpdateController.FacilityState _facilityStateMarket;

    #endregion

    #region Start

    void Start()
    {
      // Built before startMain runs, because both controllers receive it in the API callback.
      _facilityTypeDic = new Dictionary<string, string>
        {
           { MARKET    ,"市" }
         , { RICEFIELD ,"畑"}
        };

      var header = GameManager.getInstance.UI.uiCommonHeader;
      UIPageTitleUtility.setPage("施設", "銭や兵糧の生産施設拡張");
      var mainStartCoroutine = startMain();
      StartCoroutine(mainStartCoroutine);
    }

    IEnumerator startMain()
    {
      UnityEngine.Events.UnityAction<APIResult> _finishCallback = (APIResult _result) =>
            {
              if (_result.isError)
              {
                UIController.fadeoutAllUI();
              }
              else
              {
                // Cached only on success; controllers are initialised after the API has refreshed
                // the user's facility data.
                _userFacilities = GameManager.getInstance.user.userFacilities;

                _marketController.initialize(MARKET,_facilityTypeDic
                  ,(FacilityUpdateController.FacilityState facilityState)=> { _facilityStateMarket = facilityState;}
                  ,(bool isInteractable)=> { setButtonInteractable(isInteractable); }
                  );

                _riceFieldController.initialize(RICEFIELD,_facilityTypeDic
                  ,(FacilityUpdateController.FacilityState facilityState) => { _facilityStateRiceField = facilityState; }
                  ,(bool isInteractable) => { setButtonInteractable(isInteractable); }
                  );

                _isFilledData = true;
                //ポインティング表示
                StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.FACILITY));
              }
            };
      yield return APICall.GetFacilityData(_finishCallback);      
    }

    /// <summary>
    /// Either controller can call this, and it disables or enables the header, footer and both
    /// controllers at once, so one facility's state locks the whole screen.
    /// </summary>
    void setButtonInteractable(bool isInteractable)
    {
      var uiManager = GameManager.getInstance.UI;
      uiManager.setInteractableCommonHeader(isInteractable);
      uiManager.setInteractiveMypageFooter(isInteractable);      
      _marketController.setButtonInteractable(isInteractable);
      _riceFieldController.setButtonInteractable(isInteractable);
    }

    #endregion

    #region ReData　
    public void setFlg()
    {
      _updateFlg = true;
    }

    /// <summary>
    /// Polls only controllers whose last reported state is DURINGEXECUTION; the state fields change
    /// only through the callbacks given at initialisation.
    /// </summary>
    private void Update()
    {
      if (_facilityStateRiceField == FacilityUpdateController.FacilityState.DURINGEXECUTION)
      {
        _riceFieldController.checkState();
      }
      if (_facilityStateMarket == FacilityUpdateController.FacilityState.DURINGEXECUTION)
      {        
        _marketController.checkState();
      }
    }
    #endregion

  }
}
