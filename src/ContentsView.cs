/*
 * Fills a facility-upgrade panel with the current and next level's figures and switches between an
 * idle button set (_executionSet) and an in-progress set (_duringExecutionSet). A caller wires the
 * button actions with setButton and calls initUI once, which fills the name and description and
 * hides both sets. It then calls one of the preview methods, which shows the matching set. While
 * an upgrade runs, each call to setDispDuringExecutionPreview recomputes the remaining time and
 * its koban price, and once the time is up it hands control back through the supplied callback and
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using System.Linq;
using Lambda.UGUILibrary;
using Lambda.Net;

namespace Lambda
{
  public class ContentsView : MonoBehaviour
  {
    #region SetObj
    [Header("SetObj")]

    [Header("Btn Set")]
    [SerializeField]
    GameObject _executionSet;

    [SerializeField]
    GameObject _duringExecutionSet;

    [SerializeField]
    [Space(3)]
    CustomButton _completeProductionBtn;

    [SerializeField]
    CustomButton _executionBtn;

    [SerializeField]
    TextMeshProUGUI _completeProfuctionText;

    [SerializeField]
    TextMeshProUGUI _executionText;


    [Header("Data Text")]
    [SerializeField]
    TextMeshProUGUI _facilityName;

    [SerializeField]
    TextMeshProUGUI _facilityDesc;

    [SerializeField]
    TextMeshProUGUI _nowFacilityLevelText;

    [SerializeField]
    TextMeshProUGUI _nextFacilityLevelText;

    [Space(3)]
    [SerializeField]
    TextMeshProUGUI _nowProductionVolume;

    [SerializeField]
    TextMeshProUGUI _nextProductionVolume;

    [Space(3)]
    [SerializeField]
    TextMeshProUGUI _nowProductionLimit;

    [SerializeField]
    TextMeshProUGUI _nextProductionLimit;

    [Space(3)]
    [SerializeField]
    TextMeshProUGUI _needZeniText;

    [SerializeField]
    TextMeshProUGUI _needFoodText;

    [SerializeField]
    TextMeshProUGUI _completionTimeText;

    [SerializeField]
    TextMeshProUGUI _amountTimeText;

    [SerializeField]
    TextMeshProUGUI _needKobanText;
    #endregion

    #region Inten's
    Dictionary<string, List<MasterFacilityTypeInfo>> _dicFacilityTypeInfo;

    Dictionary<string, List<MasterFacilityInfo>> _dicFacilityInfo;

    /// <summary>
    /// Minutes per hour, used to turn a per-minute yield into an hourly figure: yield_min 5 is
    /// shown as 300.
    /// </summary>
    const int HOUR = 60;
    #endregion

    /// <summary>
    /// Buttonで使用
    /// </summary>
    string _getFacilityID;

    #region Color Set
    [Space(10)]
    [Header("Color Set")]
    [SerializeField]
    private Color32 _enabledColor = new Color32(255, 247, 205, 255);

    [SerializeField]
    private Color32 _disabledColor = new Color32(191, 192, 194, 255);

    [SerializeField]
    private Color32 _redColor = new Color32(255, 58, 58, 205);
    #endregion

    #region Do Item's


    /// <summary>
    /// The early return keeps the red colour from being overwritten by the enabled colour below it.
    /// </summary>
    void setReleaceConditionColor(bool isFlg, TextMeshProUGUI text)
    {
      if (isFlg)
      {
        text.color = _redColor;
        return;
      }
      text.color = _enabledColor;

    }
    #endregion

    #region Event

    /// <summary>
    /// ボタンのセット
    /// </summary>
    public void setButton(Action execution, Action<bool> completion, Action updateContentsView)
    {
      // AddListener appends, so calling setButton again makes one click run every registered
      // action; the null checks run at click time, not at registration.
      _executionBtn.onClick.AddListener(
        () =>
        {
          if (execution != null)
          {
            execution();
          }
        }

        );
      _completeProductionBtn.onClick.AddListener(

        () =>
        {
          if (completion != null)
          {
            // This button passes false as the completion flag.
            completion(false);
          }
        }
        );
    }


    public void setFacilityID(string facilityID)
    {
      this._getFacilityID = facilityID;
    }

    /// <summary>
    /// Sends the completion request for _getFacilityID, so setFacilityID must have run first. On an
    /// API error it shows an error dialog and skips callBack; on success it runs callBack.
    /// </summary>
    IEnumerator startComplete(Action callBack, bool isKoban)
    {
      UnityEngine.Events.UnityAction<APIResult> _finishCallback = (APIResult _result) =>
            {
              if (_result.isError)
              {
                DialogUtility.ShowCommonDialog(
                  "エラー",
                  "拡張できませんでした",
                  "閉じる"
                  );
              }
              else
              {
                if(callBack != null)
                {
                  callBack();
                  
                }
              }
            };


      yield return APICall.CompleteResearch(_finishCallback, _getFacilityID , isKoban);
    }


    #endregion

    #region change Set
    /// <summary>
    /// Keeps a button's clickability and its label colour in step, so a disabled button also looks
    /// greyed out.
    /// </summary>
    void changeButtonState(CustomButton button, TextMeshProUGUI text, bool isActive)
    {
      button.interactable = isActive;
      text.color = isActive ? _enabledColor : _disabledColor;
    }

    #region public
    public void setButtonInteractable(bool isIntaractable)
    {
      changeButtonState(_completeProductionBtn, _completeProfuctionText, isIntaractable);
      changeButtonState(_executionBtn, _executionText, isIntaractable);
    }


    #endregion
    #endregion

    #region Preview

    /// <summary>
    ///  施設拡張の情報を表記するUI
    /// </summary>
    public void setProductionPreview(MasterFacilityInfo nowLvFacilityInfo, MasterFacilityInfo nextLvFacilityInfo)
    {
      // 今レベル 
      this._nowFacilityLevelText.text = "Lv." + nowLvFacilityInfo.facility_lv;
      // "N0" formats with digit grouping and no decimals, so 25 per minute becomes 1,500 per hour.
      this._nowProductionVolume.text = (nowLvFacilityInfo.yield_min * HOUR).ToString("N0");
      this._nowProductionLimit.text = nowLvFacilityInfo.soft_limit.ToString("N0");

      // 次レベル 
      this._nextFacilityLevelText.text = "Lv." + nextLvFacilityInfo.facility_lv;
      this._nextProductionVolume.text = (nextLvFacilityInfo.yield_min * HOUR).ToString("N0");
      this._nextProductionLimit.text = nextLvFacilityInfo.soft_limit.ToString("N0");
    }

    /// <summary>
    /// Used when there is no next level: it blanks the next-level column, zeroes the costs and
    /// time, and disables both buttons.
    /// </summary>
    public void setmaxlvProductionPreview(MasterFacilityInfo nowLvFacilityInfo)
    {
      this._nowFacilityLevelText.text = "Lv." + nowLvFacilityInfo.facility_lv;
      this._nowProductionVolume.text = (nowLvFacilityInfo.yield_min * HOUR).ToString("N0");
      this._nowProductionLimit.text = nowLvFacilityInfo.soft_limit.ToString("N0");

      // 次レベル 
      this._nextFacilityLevelText.text = string.Empty;
      this._nextProductionVolume.text = string.Empty;
      this._nextProductionLimit.text = string.Empty;

      this._needFoodText.text = "0";
      this._needKobanText.text = "0";

      this._completionTimeText.text = "あと" + Util.getTimetoString(TimeSpan.Zero.Days, TimeSpan.Zero.Hours, TimeSpan.Zero.Minutes, TimeSpan.Zero.Seconds);


      this.changeButtonState(this._completeProductionBtn, this._completeProfuctionText, false);
      this.changeButtonState(this._executionBtn, this._executionText, false);
      // The label is replaced after changeButtonState, so the new text keeps the disabled colour.
      this._executionText.text = "最大Lvです";

      this._executionSet.SetActive(true);

    }



    private UnityEngine.Coroutine productionCoroutine;

    /// <summary>
    /// 実行中の表示。残り時間から不足しているコインの算出
    /// needコイン = rateKoban * ceiling(残り分 / rateTime)
    /// </summary>
    public void setDispDuringExecutionPreview(FacilityInfo facilityInfo, int rateKoban, int rateTime, IEnumerator productionCompletion, Action changeFacilityState, Action changeButtonInteractable)
    {
      _duringExecutionSet.SetActive(true);

      // Negative once the completion time has passed; both branches below key off this value.
      var remainingTime = ((DateTime)facilityInfo.completionTime - Util.Now);

      TimeSpan totalDispCount = new TimeSpan(0, 0, 1);
      // Below one second, including after expiry, every call invokes changeButtonInteractable
      // again.
      if (remainingTime < totalDispCount)
      {
        changeButtonInteractable();
      }

      if (remainingTime > TimeSpan.Zero)
      {
        _amountTimeText.text = "あと" + Util.getTimetoString(remainingTime.Days, remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);

        // Cost is charged per started block of rateTime minutes. For example, 25 minutes left with
        // rateTime 10 and rateKoban 3 gives Ceiling(2.5) = 3 blocks, so 9 koban.
        int calculationResult = rateKoban * (int)Math.Ceiling(remainingTime.TotalMinutes / rateTime);
        _needKobanText.text = calculationResult.ToString("N0");
      }
      else
      {
        // The state callback runs before the completion coroutine starts. Every call that lands in
        // this branch starts productionCompletion again, so callers must stop calling once the
        // state has changed.
        changeFacilityState();
        _amountTimeText.text = "あと" + Util.getTimetoString( TimeSpan.Zero.Days,  TimeSpan.Zero.Hours, TimeSpan.Zero.Minutes, TimeSpan.Zero.Seconds);
        StartCoroutine(productionCompletion);
      }

    }

    /// <summary>
    /// 探求中でない時の表示
    /// </summary>
    public void setDispExecutionPreview(MasterFacilityInfo nowLvFacilityInfo, MasterFacilityInfo nextLvFacilityInfo)
    {
      _executionSet.SetActive(true);
      // At most one of the two cost texts shows expense_num, whichever expense_type code matches;
      // the other shows "0".
      _needZeniText.text = nowLvFacilityInfo.expense_type == "20001" ? nowLvFacilityInfo.expense_num.ToString("N0") : "0";
      _needFoodText.text = nowLvFacilityInfo.expense_type == "20101" ? nowLvFacilityInfo.expense_num.ToString("N0") : "0";
      int time = nowLvFacilityInfo.time;
      // time is taken as seconds: 3725 becomes 1 hour, 2 minutes and 5 seconds.
      var remainingTime = new TimeSpan(0, 0, time);
      _completionTimeText.text = Util.getTimetoString(remainingTime.Days, remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);

    }

    #endregion

    #region Touch Set
    /// <summary>
    ///　「一度だけ呼べ」　
    /// </summary>
    public void initUI(FacilityInfo facilityInfo, Dictionary<string, string> facilityNameDic)
    {

      Dictionary<string, List<MasterFacilityTypeInfo>> dicFacilityTypeInfo = GameManager.getInstance.master.dicFacilityTypeInfo;

      // Throws KeyNotFoundException if the facility type is missing from the dictionary. If no
      // entry matches the id, FirstOrDefault returns null and the next line throws.
      MasterFacilityTypeInfo getMasterFacilityTypeInfo = dicFacilityTypeInfo[facilityInfo.facilityType].FirstOrDefault(n => n.facilityID == facilityInfo.id);
      this._facilityName.text = getMasterFacilityTypeInfo.name;

      this._facilityDesc.text = getMasterFacilityTypeInfo.desc;

      // Both sets stay hidden until setDispExecutionPreview, setDispDuringExecutionPreview or
      // setmaxlvProductionPreview turns one on.
      _executionSet.SetActive(false);
      _duringExecutionSet.SetActive(false);      
    }

    #endregion

    #region Initilizer

    /// <summary>
    /// データ初期化
    /// </summary>
    public void initialize()
    {
      _dicFacilityInfo = GameManager.getInstance.master.dicFacilityInfo;
      _dicFacilityTypeInfo = GameManager.getInstance.master.dicFacilityTypeInfo;
    } 
    #endregion

  }
}
