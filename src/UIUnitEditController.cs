/*
 * Runs a deck edit screen with two parts: a fixed row of deck slot icons and a scrolling grid of
 * the user's heroes. The hero grid is built from the user's heroes minus two job types, then
 * filtered and sorted into _refineList, and shown four to a row. A swap needs a selected slot
 * (_selectedUnitIcon) and a selected list entry (_selectedCharaData) whose guid is not already in
 * the deck. onClickDecide writes the swap into squad 0, locks the surrounding UI and starts the
 * EditDeck coroutine, whose callback either rolls the slot back or clears the selection and
 * redraws. A general-select mode sends slot taps to a general dialog and makes list taps do
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Lambda.Net;

namespace Lambda
{
  public class UIUnitEditController : MonoBehaviour
  {
    [SerializeField]
    UIUnitEditView _unitEditView;
    [SerializeField]
    bool _generalSelectMode;

    [Header("デッキのデータ")]
    List<long> _charaUnit;
    /// <summary>
    /// Data list handed to the infinite scroll; scrollInit clears and refills this same instance
    /// from _refineList.
    /// </summary>
    List<DataInfoBase> _userEquipCharaBaseList = new List<DataInfoBase>();
    /// <summary>
    /// Filtered and sorted view of _userEquipCharaList that the grid actually shows.
    /// </summary>
    List<UserEquipCharacterInfo> _refineList = new List<UserEquipCharacterInfo>();
    /// <summary>
    /// Icons per grid row, used both as the scroll's column count and to work out the number of
    /// rows.
    /// </summary>
    const int ROWCOUNT = 4;
    bool _isFilledData;
    /// <summary>
    /// Unfiltered source rebuilt by dataSet; each entry carries only guid and characterId.
    /// </summary>
    List<UserEquipCharacterInfo> _userEquipCharaList;
    UIEditUnitIcon _selectedUnitIcon;
    UserEquipCharacterInfo _selectedCharaData;
    int _beforeAtk;
    int _beforeDef;
    int _beforeHp;
    int _afterAtk;
    int _afterDef;
    int _afterHp;
    int _deckID;
    /// <summary>
    /// Supplied through setChangeCanvasGroupInteractable and called with the same flag as the
    /// header, footer and back button.
    /// </summary>
    System.Action<bool> changeCanvasGroupInteractable;
    void Start()
    {
      StartCoroutine(startMain());
    }

    /// <summary>
    /// initialize runs before the first yield, so all setup finishes in the frame Start is called.
    /// </summary>
    IEnumerator startMain()
    {
      initialize();
      yield return null;
    }

    void initialize()
    {
      // Builds the data and draws both the slots and the grid before any listener is attached.
      viewUpdate();

      _unitEditView.sortButton.onClick.AddListener(
        () =>
        {
          UserSortInfo.SortCondition sortCond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.deckedit);
          // The sort popup is parented under the canvas named UIFrontCanvas; without it the
          // back-to-title error dialog is shown instead.
          GameObject targetCanvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
          if (targetCanvas != null)
          {
            UISortPopUp sortPopUp = UISortPopUp.create(targetCanvas.transform);
            // Deciding in the popup calls onClickDecideButton, which filters and sorts again from
            // the full source list.
            sortPopUp.initialize("武将ソート", UserSortInfo.SORT_SCENE.deckedit, () => { onClickDecideButton(); }, null, UISortUtility.decimateJobTypeList);
          }
          else
          {
            DialogUtility.ShowErrorDialogBackTitle();
          }
        }
      );

      _unitEditView.sortToggle.onValueChanged.AddListener(
        (isAsc) =>
        {
          UserSortInfo.SortCondition sortCond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.deckedit);
          // The toggle graphic and descending text show only when isAsc is false, matching
          // initSortUI.
          if (isAsc)
          {
            _unitEditView.sortToggle.targetGraphic.enabled = false;
            _unitEditView.descTextObj.SetActive(false);
          }
          else
          {
            _unitEditView.sortToggle.targetGraphic.enabled = true;
            _unitEditView.descTextObj.SetActive(true);
          }
          sortCond.isAsc = isAsc;

          // ソート
          _refineList = UISortUtility.sortHero(_refineList, sortCond.sortType, sortCond.isAsc);
          _unitEditView.sortText.text = UISortUtility.sortTypeDic[sortCond.sortType];

          //	初期化
          _unitEditView.infiniteScroll.OnDestroyColumn();
          scrollInit();
        }
      );

      _unitEditView.generalSettingButton.onClick.AddListener(
        () =>
        {
          PressButton_GeneralSelect();
        }
      );

      // Pairing each slot with its index gives every listener its own slot and position.
      foreach (var unitIcon in _unitEditView.sortieCharaList.Select((value, i) => new { value, i }))
      {
        unitIcon.value.button.onClick.AddListener
        (() =>
          {
            if (_generalSelectMode)
            {
              CreateDialog_GeneralSet(unitIcon.i, unitIcon.value.data);
              return;
            }

            // Tapping an unselected slot selects it, and tapping a selected one clears it.
            unitIcon.value.isSortieSelected = !unitIcon.value.isSortieSelected;
            if (unitIcon.value.isSortieSelected)
            {
              // Switching from one slot to another also drops the list selection, so the check
              // below is then false and no swap runs.
              if (_selectedUnitIcon != null)
              {
                _selectedCharaData = null;
                _selectedUnitIcon.isSortieSelected = false;
              }
              _selectedUnitIcon = unitIcon.value;
              // A list hero chosen before any slot was selected is swapped into this slot
              // immediately.
              if (_selectedCharaData != null)
              {
                onClickDecide();
              }
              else
              {
                // Otherwise the slot's own hero becomes the list selection and the grid redraws to
                // highlight it.
                _selectedCharaData = _userEquipCharaList.FirstOrDefault(n => n.guid == _selectedUnitIcon.data);
                _unitEditView.infiniteScroll.UpdateColumn();
              }
            }
            else
            {
              // Deselecting clears both halves of the selection and every slot flag.
              _selectedUnitIcon = null;
              _selectedCharaData = null;
              _unitEditView.sortieCharaList.ForEach(n => n.isSortieSelected = false);
              _unitEditView.infiniteScroll.UpdateColumn();
              _unitEditView.initUnitStates(false);
            }
            _unitEditView.refreshUnitIcon();
          }
        );
      }
    }

    public void viewUpdate()
    {
      UserSortInfo.SortCondition sortCond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.deckedit);

      // データを貰う&clone用意！
      dataSet();
      // The refine step gets the result of Util.Clone rather than _userEquipCharaList itself; the
      // sort then runs on the refined list.
      _refineList = UISortUtility.refineHero(Util.Clone(_userEquipCharaList), sortCond);
      _refineList = UISortUtility.sortHero(_refineList, sortCond.sortType, sortCond.isAsc);

      //	ソート表示初期化
      _unitEditView.initSortUI(sortCond);
      //	画面初期化
      editInit();
      //	初期化
      _unitEditView.infiniteScroll.OnDestroyColumn();
      // 初期化
      scrollInit();
    }

    /// <summary>
    /// Example: eight heroes of which one is HITOJITI and one is KUNREN give six entries.
    /// </summary>
    void dataSet()
    {
      _userEquipCharaList = new List<UserEquipCharacterInfo>();

      //武将のデータ
      var heros = GameManager.getInstance.user.userHeroInfo.heros;
      for (int i = 0; i < heros.Count; i++)
      {
        if (heros[i].jobType == JOBTYPE.HITOJITI) continue;
        if (heros[i].jobType == JOBTYPE.KUNREN) continue;
        UserEquipCharacterInfo user = new UserEquipCharacterInfo();
        user.guid = heros[i].guid;
        user.characterId = heros[i].id;
        _userEquipCharaList.Add(user);
      }
    }

    void scrollInit()
    {
      _userEquipCharaBaseList.Clear();
      for (var i = 0; i < _refineList.Count; i++)
      {
        _userEquipCharaBaseList.Add(_refineList[i]);
      }
      // Row count example: 9 heroes give 9 / 4 = 2 plus 1 for the remainder, so 3 rows; an empty
      // list is raised to 1 row.
      int row = _refineList.Count / ROWCOUNT;
      if (row == 0)
      {
        row = 1;
      }
      if (_refineList.Count % ROWCOUNT != 0)
      {
        row++;
      }
      _unitEditView.itemControllerLimited.setMax(row);

      string path = "Prefabs/UI/Hero/EditCharaIcon";
      // The cell prefab is loaded on every rebuild and its UIBaseInfo component is handed to the
      // scroll as the cell template.
      GameObject prefab = (GameObject)LoadManager.load(path);

      // setCharaIconInit runs for each cell the scroll creates and attaches the click, draw and
      // update callbacks.
      _unitEditView.infiniteScroll.initialize(prefab.GetComponent<UIBaseInfo>(), _userEquipCharaBaseList, ROWCOUNT, setCharaIconInit);
      _unitEditView.initScrollPosition();
    }

    private void setCharaIconInit(UIBaseInfo icon)
    {
      UIEditCharaIcon charaIcon = (UIEditCharaIcon)icon;
      charaIcon.setOnClick(onClickIcon);
      charaIcon.setInitIconAction(setCharaIconInfo);
      charaIcon.setStateChangeAction(onUpdate);
      charaIcon.button.onClick.AddListener(
        () =>
        {
          charaIcon.onClickIcon();
        }
      );
    }

    // 総大将データの設定
    public void PressButton_GeneralSelect()
    {
      _generalSelectMode = true;
      _unitEditView.SetActive_GeneralSelectMode(true);
    }

    // 総大将設定用ダイアログの生成
    public void CreateDialog_GeneralSet(int index, long guid)
    {
      GameObject targetObject = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
      if (targetObject != null)
      {
        GeneralSetDialog newDialog = GeneralSetDialog.create(targetObject.transform);
        newDialog.SetInit(index, guid, _deckID);
        // 設定ボタン時処理
        newDialog.SetApplyCallBack(
          () =>
          {
            _generalSelectMode = false;
            SetGeneralData();
            _unitEditView.SetActive_GeneralSelectMode(false);
          }
        );

        // キャンセルボタン時処理
        newDialog.SetCancelCallBack(
          () =>
          {
            _generalSelectMode = false;
            _unitEditView.SetActive_GeneralSelectMode(false);
          }
        );
      }
      else
      {
        DialogUtility.ShowErrorDialogBackTitle();
      }
    }

    public void setChangeCanvasGroupInteractable(System.Action<bool> changeCanvasGroupInteractable)
    {
      this.changeCanvasGroupInteractable = changeCanvasGroupInteractable;
    }

    /// <summary>
    /// Called with false before the deck request and with true first thing in its result callback,
    /// so the screen cannot be used while the request is in flight.
    /// </summary>
    void changeCanvasGroupsInteractable(bool isInteractable)
    {
      UIManager managerUI = GameManager.getInstance.UI;
      managerUI.setInteractableCommonHeader(isInteractable);
      managerUI.setInteractiveMypageFooter(isInteractable);
      managerUI.setInteractableBackButton(isInteractable);
      changeCanvasGroupInteractable(isInteractable);
    }

    /// <summary>
    /// Redraws every slot from squad 0; _charaUnit must hold at least as many guids as there are
    /// slots, or indexing throws.
    /// </summary>
    void updateDeckPreView()
    {
      _charaUnit = GameManager.getInstance.user.userSquadInfo.squads[0].heros;

      for (int i = 0; i < _unitEditView.sortieCharaList.Count; i++)
      {
        int count = i;
        //	アイコンを初期化
        _unitEditView.sortieCharaList[count].initialize();
        _unitEditView.sortieCharaList[count].setIconImage(_charaUnit[count]);
        _unitEditView.sortieCharaList[count].setStatus(_charaUnit[count]);
        _unitEditView.sortieCharaList[count].setJobTypeIcon(_charaUnit[count]);
        _unitEditView.sortieCharaList[count].data = _charaUnit[count];
      }
    }

    /// <summary>
    /// Resets the status text, refreshes the ougi panel, then draws every slot from squad 0 the
    /// same way updateDeckPreView does.
    /// </summary>
    public void editInit()
    {
      _charaUnit = GameManager.getInstance.user.userSquadInfo.squads[0].heros;
      var heros = GameManager.getInstance.user.userHeroInfo.heros;
      //	初期ステータス表示
      _unitEditView.initStatesText();
      _unitEditView.setUnitStates(true, _beforeAtk, _beforeDef, _beforeHp);

      Dictionary<string, MasterCharacterInfo> dicChara = GameManager.getInstance.master.dicCharacterInfo;

      // 総大将データの設定
      SetGeneralData();

      for (int i = 0; i < _unitEditView.sortieCharaList.Count; i++)
      {
        int count = i;
        //	アイコンを初期化
        _unitEditView.sortieCharaList[count].initialize();
        _unitEditView.sortieCharaList[count].setIconImage(_charaUnit[count]);
        _unitEditView.sortieCharaList[count].setStatus(_charaUnit[count]);
        _unitEditView.sortieCharaList[count].setJobTypeIcon(_charaUnit[count]);
        _unitEditView.sortieCharaList[count].data = _charaUnit[count];
      }
    }

    /// <summary>
    /// oldID and index are kept for the rollback if the server rejects the change.
    /// </summary>
    IEnumerator deckUpdate(int index, long oldID)
    {
      UnityAction<APIResult> _finishCallback = _result =>
  {
    changeCanvasGroupsInteractable(true);
    if (_result.isError)
    {
      // The rollback runs only when the error dialog is closed, so the swapped guid stays in the
      // squad until then.
      DialogUtility.ShowCommonDialog("エラー", "入れ替えできませんでした", "閉じる",
         () =>
         {
           _charaUnit[index] = oldID;
           GameManager.getInstance.user.userSquadInfo.squads[0].heros = _charaUnit;
         }
         , Lambda.UGUILibrary.DialogCommon.Style.Mini);
    }
    else
    {
      // On success both selections and every slot flag are cleared, then the grid, slots and
      // general panel are redrawn.
      foreach (var n in _unitEditView.sortieCharaList)
      {
        n.isSortieSelected = false;
      }
      _selectedUnitIcon = null;
      _selectedCharaData = null;
      _unitEditView.infiniteScroll.UpdateColumn();
      updateDeckPreView();
      SetGeneralData();
    }
  };
      yield return APICall.EditDeck(_finishCallback, _deckID);
    }

    /// <summary>
    /// Precondition: the selected slot's guid is in _charaUnit and a list entry is selected.
    /// </summary>
    private void onClickDecide()
    {
      // Example: deck [11, 22, 33], selected slot 22 and list guid 55 give index 1, rm_guid 22 and
      // deck [11, 55, 33].
      var index = _charaUnit.IndexOf(_charaUnit.FirstOrDefault(n => n == _selectedUnitIcon.data));
      var rm_guid = _charaUnit[index];
      _charaUnit[index] = _selectedCharaData.guid;

      // The change is written to the squad before the request, and the coroutine gets index and
      // rm_guid to undo it.
      GameManager.getInstance.user.userSquadInfo.squads[0].heros = _charaUnit;
      //押せないように
      changeCanvasGroupsInteractable(false);

      StartCoroutine(deckUpdate(index, rm_guid));
    }


    // 総大将データの設定
    public void SetGeneralData()
    {
      // 選択中の部隊を取得
      var squadInfo = GameManager.getInstance.user.userSquadInfo.getSelectSquad();
      // Uses the currently selected squad, not squad 0; without a squad or a general the ougi
      // panel is left as it was.
      if (squadInfo == null)
      {
        return;
      }

      // 総大将の武将を取得
      HeroInfo heroInfo = squadInfo.getGeneralHeroInfo();
      if (heroInfo == null)
      {
        return;
      }

      // 武将データから設定
      long heroID = heroInfo.guid;
      _unitEditView.SetOugiData_HeroId(heroID);
    }

    /// <summary>
    /// Ignored in general-select mode; otherwise it forwards the cell's data to the overload below.
    /// </summary>
    private void onClickIcon(UIBaseInfo icon)
    {
      if (_generalSelectMode)
      {
        return;
      }

      // 選択した武将素材のUI
      UIEditCharaIcon charaIcon = (UIEditCharaIcon)icon;
      UserEquipCharacterInfo charaData = (UserEquipCharacterInfo)charaIcon.data;

      onClickIcon(charaData);
    }

    private void onClickIcon(UserEquipCharacterInfo charaData)
    {
      bool existsSelectedCharaData = _selectedCharaData != null;
      bool existsSelectedUnitIcon = _selectedUnitIcon != null;
      // Holds true when the tapped hero's guid is already in the deck, and startEdit receives its
      // negation.
      bool notExistsCharaToDeck = _charaUnit.Any(n => n == charaData.guid);
      // Example: tapping slot 22 selects list entry 22; tapping list hero 55 outside the deck then
      // replaces the selection, keeps the slot, and startEdit(true, true, true) swaps 22 for 55.
      if (existsSelectedCharaData)
      {
        var newFlg = _selectedCharaData.guid == charaData.guid;
        // 同キャラ素材の場合
        _selectedCharaData = newFlg ? null : charaData;
        if (existsSelectedUnitIcon)
        {
          // Tapping the same hero again or a hero already in the deck also releases the selected
          // slot.
          if (newFlg || notExistsCharaToDeck)
          {
            _selectedUnitIcon.initialize();
            _selectedUnitIcon = null;
          }
          _unitEditView.infiniteScroll.UpdateColumn();
          existsSelectedUnitIcon = _selectedUnitIcon != null;
          // The second argument is the value from before this tap, so a swap needs an earlier list
          // selection.
          startEdit(existsSelectedUnitIcon, existsSelectedCharaData, !notExistsCharaToDeck);
        }
        else
        {
          _unitEditView.infiniteScroll.UpdateColumn();
          startEdit(existsSelectedUnitIcon, existsSelectedCharaData, !notExistsCharaToDeck);
        }
      }
      else
      {
        // With no earlier list selection the tap only records the hero and redraws.
        _selectedCharaData = charaData;
        _unitEditView.infiniteScroll.UpdateColumn();
      }
    }

    /// <summary>
    /// All three conditions must hold before onClickDecide is called.
    /// </summary>
    void startEdit(bool existsSelectedUnitIcon, bool existsSelectedCharaData, bool notExistsCharaToDeck)
    {
      // 上の選択枠と武将選択時、デッキ内に同じキャラがいないときのみ
      bool canEdit = existsSelectedUnitIcon && existsSelectedCharaData && notExistsCharaToDeck;
      if (canEdit)
      {
        onClickDecide();
      }
    }

    // cell用class初期化用コールバック
    private void setCharaIconInfo(UIBaseInfo icon, DataInfoBase data)
    {
      UIEditCharaIcon charaIcon = (UIEditCharaIcon)icon;
      if (charaIcon == null)
      {
        return;
      }
      charaIcon.iconSetting(data);

      UserEquipCharacterInfo charaData = (UserEquipCharacterInfo)data;

      var hero = GameManager.getInstance.user.userHeroInfo.getHero(charaData.guid);
      var resourceCategory = hero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaIcon : UIResourceStorage.ImageResourceCategory.CharaIcon;
      charaIcon.setStatus(hero.guid);
      charaIcon.setJobTypeIcon(hero.jobType);

      // This branch runs while a swap is pending, with both a slot and a list hero selected.
      if (_selectedUnitIcon != null && _selectedCharaData != null)
      {
        bool sameSelectedChara = _selectedCharaData.guid == charaData.guid;
        // 選択中だったら表示する
        charaIcon.selectedObj.SetActive(sameSelectedChara);
        charaIcon.selectedFrame.SetActive(sameSelectedChara);

        // デッキ内かどうか
        bool isSortie = _charaUnit.Any(n => GameManager.getInstance.user.userHeroInfo.getHero(n).characterID == charaData.characterId);
        // rm_guidと他の武将が同キャラだった時は編成中でもマスクにする
        bool isMask = charaData.characterId != GameManager.getInstance.user.userHeroInfo.getHero(_selectedUnitIcon.data).characterID;
        charaIcon.mask.gameObject.SetActive(isSortie && isMask);
        // 選択中＆デッキ内にいた場合のみ
        bool selectedMask = _charaUnit.Any(n => n == charaData.guid);
        // The slot's own hero does not get the in-deck marker.
        bool notHero = charaData.guid != _selectedUnitIcon.data;
        charaIcon.sortieObj.SetActive(selectedMask && notHero);
        charaIcon.sortieText.SetActive(selectedMask && notHero);
      }
      else
      {
        // デッキ内かどうか
        bool isDeckIn = _charaUnit.Any(n => n == charaData.guid);
        // Compares characterID, so a different copy of a character that is already in the deck is
        // also masked.
        bool isDeckInJobType = _charaUnit.Any(n => GameManager.getInstance.user.userHeroInfo.getHero(n).characterID == charaData.characterId);

        if (_selectedCharaData != null)
        {
          bool sameSelectedChara = _selectedCharaData.guid == charaData.guid;
          // 選択中だったら表示する
          charaIcon.selectedObj.SetActive(sameSelectedChara);
          charaIcon.selectedFrame.SetActive(sameSelectedChara);

          // Selecting a list hero who already sits in a slot also selects that slot; this draw
          // step toggles its flag and redraws the slot row.
          bool isSelectCharaEdit = _unitEditView.sortieCharaList.Any(n => n.data == _selectedCharaData.guid);
          if (sameSelectedChara && isSelectCharaEdit)
          {
            _selectedUnitIcon = _unitEditView.sortieCharaList.FirstOrDefault(n => n.data == _selectedCharaData.guid);
            _selectedUnitIcon.isSortieSelected = !_selectedUnitIcon.isSortieSelected;
            _unitEditView.refreshUnitIcon();
          }

          // デッキ内＆選択キャラではない場合のみ
          bool selectedHero = _selectedCharaData.characterId != charaData.characterId;
          charaIcon.sortieObj.SetActive(isDeckIn && selectedHero);
          charaIcon.sortieText.SetActive(isDeckIn && selectedHero);
          // rm_guidと他の武将が同キャラだった時は編成中でもマスクにする
          charaIcon.mask.gameObject.SetActive(isDeckInJobType && selectedHero);
        }
        else
        {
          // 選択中解除
          charaIcon.selectedObj.SetActive(false);
          charaIcon.selectedFrame.SetActive(false);
          charaIcon.sortieObj.SetActive(isDeckIn);
          charaIcon.sortieText.SetActive(isDeckIn);
          charaIcon.mask.gameObject.SetActive(isDeckInJobType);
        };
        // Masks on deck members let taps through, and masks on other entries block them.
        charaIcon.mask.raycastTarget = !isDeckIn;
      }
    }

    /// <summary>
    /// Cell state changes redraw the cell with its own data.
    /// </summary>
    private void onUpdate(UIBaseInfo icon)
    {
      UIEditCharaIcon charaIcon = (UIEditCharaIcon)icon;
      UserEquipCharacterInfo charaData = (UserEquipCharacterInfo)charaIcon.data;
      setCharaIconInfo(icon, charaIcon.data);
    }

    /// <summary>
    /// Clears only the list selection and rebuilds the grid from the full source list with the
    /// current sort condition.
    /// </summary>
    private void onClickDecideButton()
    {
      UserSortInfo.SortCondition sortCond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.deckedit);
      _selectedCharaData = null;

      _refineList = UISortUtility.refineHero(Util.Clone(_userEquipCharaList), sortCond);
      _refineList = UISortUtility.sortHero(_refineList, sortCond.sortType, sortCond.isAsc);
      _unitEditView.sortText.text = UISortUtility.sortTypeDic[sortCond.sortType];

      //	初期化
      _unitEditView.infiniteScroll.OnDestroyColumn();
      scrollInit();
    }

    private void sumStates()
    {
      var atk = 0;
      var def = 0;
      var hp = 0;
      for (var index = 0; index < _charaUnit.Count; ++index)
      {
        var fd = _userEquipCharaList.FirstOrDefault(n => n.guid == _charaUnit[index]);
        atk += fd.attack;
        def += fd.defence;
        hp += fd.hp;
      }
      _beforeAtk = atk;
      _beforeDef = def;
      _beforeHp = hp;
    }
  }
}
