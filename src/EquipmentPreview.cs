/*
 * Shows one equipment item's icon, name, stats, lock state and which job types may equip it, or a
 * placeholder when given no item. Icons come from UIResourceStorage in two steps. If an image is
 * already available it is applied at once; otherwise a load callback applies it later. Each
 * callback checks _equipmentData, so a late load cannot overwrite the item shown now. Subclasses
 * override setVisiblePlateInfo to show or hide extra plate info as the item appears or disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
  public class EquipmentPreview : MonoBehaviour
  {

    [Header("Set Obj")]
    [SerializeField]
    Image _equipmentImage;
    [SerializeField]
    TextMeshProUGUI _equipmentName;
    [SerializeField]
    TextMeshProUGUI _offenceValue;
    [SerializeField]
    TextMeshProUGUI _forceValue;    
    [SerializeField]
    GameObject _lockIcon;
    [SerializeField]
    List<jobTypeIconStruct> _jobTypeIconList;

    /// <summary>
    /// The item most recently passed in, or null. The load callbacks compare against it to discard
    /// stale results.
    /// </summary>
    protected EquipItemInfo _equipmentData;

    /// <summary>
    /// Pairs a job type with its icon and a mask; an active mask marks that job as unable to equip
    /// the item.
    /// </summary>
    [Serializable]
    public struct jobTypeIconStruct
    {
      public JOBTYPE jobType;
      public Image jobTypeImage;
      public Image jobTypeMask;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void initPreview()
    {
      // The casts pick the (EquipItemInfo, HeroInfo) overload, because a bare (null, null) call
      // would be ambiguous between the two overloads.
      updatePreview((EquipItemInfo)null, (HeroInfo)null);
    }

    /// <summary>
    /// 装備なしの状態で渡す用
    /// </summary>
    public void updatePreview(HeroInfo hero , EquipItemInfo equipment)
    {
      // Swaps the arguments into the order of the main overload.
      updatePreview( equipment, hero);
    }

    /// <summary>
    /// プレビューの更新
    /// </summary>
    public void updatePreview(EquipItemInfo equipment = null , HeroInfo hero = null)
    {

      // Stored before any image request, so callbacks from earlier calls can see that the preview
      // has moved on.
      this._equipmentData = equipment;
      // 装備なしの場合
      if (equipment == null)
      {
        // With no item, every job is masked.
        _jobTypeIconList.ForEach(n => {
          n.jobTypeMask.gameObject.SetActive(true);
        });
        setVisiblePlateInfo(false);

        var noEquipmenImage = UIResourceStorage.getInstance()
          .getImageWithLoad(
            "0",
            UIResourceStorage.ImageResourceCategory.EquipmentIcon,
            ()=>
            {
              // Drops the placeholder if the Image is gone or an item has been set since the
              // request.
              if(this._equipmentImage == null || this._equipmentData != null) { return; }
              var imgcont = UIResourceStorage.getInstance()
              .getImage("0", UIResourceStorage.ImageResourceCategory.EquipmentIcon);
              if(imgcont != null)
              {
                this._equipmentImage.sprite = imgcont.sprite;
                this._equipmentImage.material = imgcont.material;
              }
            }
          );
        if (noEquipmenImage != null)
        {
            _equipmentImage.sprite = noEquipmenImage.sprite;
            _equipmentImage.material = noEquipmenImage.material;
        }
        _equipmentName.text = string.Empty;
        _offenceValue.text = "-";
        _forceValue.text = "-";
        // The lock icon is optional in the prefab, so it is null-checked.
        if (_lockIcon!=null)
        {
          _lockIcon.SetActive(false);
        }
        return;        
      }

      // Indexer lookup: an equipment id that is missing from the master data throws
      // KeyNotFoundException.
      var equipmentInfo = GameManager.getInstance.master.dicEquipmentInfo[equipment.equipmentId];
      var resource = UIResourceStorage.getInstance();
      _equipmentName.text = equipmentInfo.Name;
      _offenceValue.text = "+" + equipment.offence;
      _forceValue.text = "+" + equipment.force;
      if (_lockIcon != null)
      {
        _lockIcon.SetActive(equipment.isProtect);
      }

      var equipJobs = GameManager.getInstance.master.GetEquipableJobInfo(equipment.equipmentId);
      if (equipJobs != null)
      {
        foreach (jobTypeIconStruct n in _jobTypeIconList)
        {
          // The enum's integer value is compared as a string with the equipable job ids: a jobType
          // of 3 matches "3", and a match hides that icon's mask.
          string jb = ((int)n.jobType).ToString();
          bool isOn = equipJobs.Any(a => a == jb);
          n.jobTypeMask.gameObject.SetActive(!isOn);
        }

      }else
      {        
        // No job info means every job is shown as unable to equip the item.
        _jobTypeIconList.ForEach(n=> {
          n.jobTypeMask.gameObject.SetActive(true);
        });
      }

      var resourceCategory = UIResourceStorage.ImageResourceCategory.EquipmentIcon;      
      var imageContainer = resource.getImageWithLoad(
          equipment.equipmentId , 
          resourceCategory,
          ()=>
          {
            if( _equipmentImage == null) { return; }            
            // Ignores the loaded image if the preview was cleared or switched to another equipment
            // id in the meantime.
            if( _equipmentData == null || _equipmentData.equipmentId != equipment.equipmentId)
            {
              // 更新が遅いときばっかになるだろうので考慮してませぬ。                            
              return;
            }
            var imgcont = resource.getImage(equipment.equipmentId, resourceCategory);
            if (imgcont != null)
            {
              _equipmentImage.sprite = imgcont.sprite;
              _equipmentImage.material = imgcont.material;
            }
          }
        );



      if (imageContainer != null)
      {
        _equipmentImage.sprite = imageContainer.sprite;
        _equipmentImage.material = imageContainer.material;
      }
      // Plate info is shown only after the item's texts and icon are set.
      setVisiblePlateInfo(true);
    }

    protected virtual void setVisiblePlateInfo(bool isVisible)
    {
    }


  }

}
