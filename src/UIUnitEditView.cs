/*
 * Holds the deck edit screen's widget references and exposes them as properties, so the controller
 * can attach listeners and rebuild the scroll. It also has drawing helpers for the controller:
 * resetting the sort controls, redrawing slot icons, placing the general marker, filling the ougi
 * panel and switching the general-select overlay. The ougi panel is filled in steps: a hero guid
 * gives the master character, which gives a skill ID, which gives the name and description. The
 * icon comes from UIResourceStorage, either straight away or once loading finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lambda.Net;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Lambda
{
  public class UIUnitEditView : MonoBehaviour
  {
    [Header("Set Obj")]
    [SerializeField]
    TextMeshProUGUI _useFoodAvgText;

    [SerializeField]
    List<UIEditUnitIcon> _sortieCharaList;

    [SerializeField]
    InfiniteScroll _infiniteScroll;

    [SerializeField]
    ItemControllerLimited _itemControllerLimited;

    [SerializeField]
    Toggle _sortToggle;

    [SerializeField]
    GameObject _descTextObj;

    [SerializeField]
    CustomButton _sortButton;

    [SerializeField]
    TextMeshProUGUI _sortText;

    [SerializeField]
    ScrollRect _scrollRect;

    /// <summary>
    /// Shown and hidden together with _generalFade by SetActive_GeneralSelectMode.
    /// </summary>
    [SerializeField]
    GameObject[] _generalSelectFrames;

    [Header("[Button Set]")]
    [Header("GeneralSetting")]
    [SerializeField]
    CustomButton _generalSettingButton;
    /// <summary>
    /// Marker that MoveGeneralIcon places on the general's slot.
    /// </summary>
    [SerializeField]
    GameObject _generalIcon;
    [SerializeField]
    GameObject _generalFade;

    [Header("OugiData")]
    [SerializeField]
    Image _ougiImage;
    [SerializeField]
    TextMeshProUGUI _ougiName;
    [SerializeField]
    TextMeshProUGUI _ougiDesc;

    // ボタン
    public CustomButton generalSettingButton
    {
      get
      {
        return _generalSettingButton;
      }
    }

    public List<UIEditUnitIcon> sortieCharaList
    {
      get { return _sortieCharaList; }
      set { _sortieCharaList = value; }
    }

    public InfiniteScroll infiniteScroll
    {
      get { return _infiniteScroll; }
      set { _infiniteScroll = value; }
    }

    public ItemControllerLimited itemControllerLimited
    {
      get { return _itemControllerLimited; }
      set { _itemControllerLimited = value; }
    }

    public Toggle sortToggle
    {
      get { return _sortToggle; }
      set { _sortToggle = value; }
    }

    public GameObject descTextObj
    {
      get { return _descTextObj; }
      set { _descTextObj = value; }
    }

    public CustomButton sortButton
    {
      get { return _sortButton; }
      set { _sortButton = value; }
    }

    public TextMeshProUGUI sortText
    {
      get { return _sortText; }
      set { _sortText = value; }
    }

    public void initScrollPosition()
    {
      // In ScrollRect coordinates 1 is the top, so a rebuilt list starts at its first row.
      _scrollRect.verticalNormalizedPosition = 1.0f;
    }

    public void refreshUnitIcon()
    {
      // Each slot redraws itself from its own isSortieSelected flag, so the controller calls this
      // after changing those flags.
      for (int i = 0; i < _sortieCharaList.Count; ++i)
      {
        _sortieCharaList[i].onClickSortieSelected();
      }
    }

    public void initSortUI(UserSortInfo.SortCondition sortCond)
    {
      // As in the controller's toggle listener, the graphic and descending text show only for
      // descending order; the label lookup throws if sortType has no entry in sortTypeDic.
      _sortToggle.isOn = sortCond.isAsc;
      _sortToggle.targetGraphic.enabled = !sortCond.isAsc;
      _descTextObj.SetActive(!sortCond.isAsc);
      _sortText.text = UISortUtility.sortTypeDic[sortCond.sortType];
    }

    public void initStatesText()
    { }

    public void initUnitStates(bool isBefore)
    { }

    public void setBuffIcon(int beforeAtk, int beforeDef, int beforeHP, int afterAtk, int afterDef, int afterHP)
    { }

    public void setUnitStates(bool isBefore, int atk, int def, int hp)
    { }

    // 総大将アイコンの自動移動
    public void MoveGeneralIcon(int generalIndex)
    {
      // An index outside the slot range, such as -1, leaves the marker where it is.
      if (generalIndex < 0 || _sortieCharaList.Count <= generalIndex)
      {
        return;
      }

      // The marker takes the slot's local position.
      Vector3 idxPos = _sortieCharaList[generalIndex].gameObject.transform.localPosition;
      _generalIcon.transform.localPosition = idxPos;
    }

    // 武将IDから王技データ検索して王技UI更新
    public void SetOugiData_HeroId(long heroID)
    {
      // Looks up the hero, then its master entry by characterID; with no master entry the panel is
      // left unchanged.
      HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(heroID);
      MasterCharacterInfo heroMaster = GameManager.getInstance.master.getCharacterInfo(hero.characterID);
      if (heroMaster != null)
      {
        // The master characterID doubles as the key for the icon image.
        SetOugiData_SkillID(heroMaster.skillID, heroMaster.characterID, hero.isAwaken);
      }
    }

    // 王技スキルIDから王技UI更新
    public void SetOugiData_SkillID(string skillID, string heroID, bool isAwaken)
    {
      // With no skill dictionary the panel is left unchanged; an unknown skill ID still sets the
      // icon but shows placeholder text and an empty description.
      if (GameManager.getInstance.master.dicSkillInfo == null) return;
      if (GameManager.getInstance.master.dicSkillInfo.ContainsKey(skillID))
      {
        MasterSkillInfo skillInfo = GameManager.getInstance.master.dicSkillInfo[skillID];
        SetIconImage(_ougiImage, heroID, isAwaken);
        _ougiName.text = skillInfo.skillName;
        _ougiDesc.text = skillInfo.skillDesc;
      }
      else
      {
        // 技なしの場合
        SetIconImage(_ougiImage, heroID, isAwaken);
        _ougiName.text = "なし";
        _ougiDesc.text = string.Empty;
      }
    }

    // リソースストレージにある場合はそのまま設定、なければロードしてから差し替える。
    public void SetIconImage(Image heroImage, string heroID, bool isAwaken)
    {
      UIResourceStorage resource = UIResourceStorage.getInstance();
      // Awakened heroes use the awakened icon category, and other heroes use the normal one.
      UIResourceStorage.ImageResourceCategory resourceCategory = isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaIcon : UIResourceStorage.ImageResourceCategory.CharaIcon;

      ImageContainer container = resource.getImageWithLoad(heroID, resourceCategory, () =>
                   {
                     ImageContainer loadedContainer = resource.getImage(heroID, resourceCategory);
                     heroImage.sprite = loadedContainer.sprite;
                     heroImage.material = loadedContainer.material;
                   });
      // A null result means the image is not ready yet; it is assigned later by the callback,
      // which reads it from storage with getImage.
      if (container == null)
      {
        return;
      }
      heroImage.sprite = container.sprite;
      heroImage.material = container.material;
    }

    // 総大将選択中の状態変化
    public void SetActive_GeneralSelectMode(bool isActive)
    {
      // The fade and every select frame are switched together.
      _generalFade.gameObject.SetActive(isActive);
      foreach (GameObject frame in _generalSelectFrames)
      {
        frame.SetActive(isActive);
      }
    }
  }
}
