/*
 * Shows one hero in scrolling lists: portrait, job icon, cost, level or soul gauge, lock,
 * selection frame and mask. The bound data is stored as DataInfoBase and cast to
 * UserEquipCharacterInfo wherever it is used. Most setters look up the live hero by guid in
 * userHeroInfo. Images load through UIResourceStorage: a cached image is applied at once, and a
 * later load is applied only if a cancel callback agrees. That callback rejects the image when the
 * Image is gone or the icon now shows another character. The owner's initialize, init, state
 * change and click actions supply the behaviour for each list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	
	/// <summary>
	/// 武将専用のアイコン
	/// </summary>
	public class UIHeroIcon : UIBaseInfo
	{
		/// <summary>
		/// Returning false discards an image whose load finished after the icon changed.
		/// </summary>
		public delegate bool SetImageCancelCallBack();

		/// <summary>
		/// Must hold a UserEquipCharacterInfo, because every reader casts it to that type.
		/// </summary>
		private DataInfoBase _heroInfoData;

		[SerializeField] private Image _charaIcon;				// 武将のアイコン
		[SerializeField] private Image _jobTypeIcon;			// 武将の職種
		[SerializeField] private TMPro.TextMeshProUGUI _costCountText;		// コストの値を表示させます。
		[SerializeField] private TMPro.TextMeshProUGUI _charaLevelText;		// キャラのレベル
		[SerializeField] private GameObject _lockIcon;
		[SerializeField] private GameObject _selectIcon;
		[SerializeField] private GameObject _selectFlame;



		/// <summary>
		/// ゲージの設定
		/// </summary>
		[SerializeField]private GameObject _gaugeObj;
		[SerializeField]private Image _gaugeBar;

        [SerializeField] private CustomButton _button;

		[SerializeField] private GameObject _costObject;

		// 武将を保護している場合に表示させるアイコンです。
		[SerializeField] private GameObject _maskObj;

		/// <summary>
		/// Gives the same stored data without a cast.
		/// </summary>
		public DataInfoBase heroInfoDara
		{
			get{return this._heroInfoData;} set{this._heroInfoData = value;}
		}
		public CustomButton button
		{
			get { return this._button; }
			set { this._button = value; }
        }

		/// <summary>
		/// ゲージを表示させるかどうかの判定
		/// </summary>
		/// <param name="isOn">If set to <c>true</c> is on.</param>
		public void gaugeSet(bool isOn)
		{
			// The gauge takes the level text's place. The fill is soulAmount out of 100 on a
			// horizontal filled image, so a soulAmount of 50 gives 0.5.
			this._gaugeObj.SetActive(isOn);
			_charaLevelText.gameObject.SetActive(!isOn);

			if(isOn)
			{
				UserEquipCharacterInfo selectedData = (UserEquipCharacterInfo) _heroInfoData;

				_gaugeBar.type = Image.Type.Filled;
				_gaugeBar.fillMethod = Image.FillMethod.Horizontal;
				_gaugeBar.fillAmount = hasGauge(_gaugeBar, selectedData.soulAmount, 100);
			}
		}

		/// <summary>
		/// 武将スクロールの際に保護中武将を保護するかどうかの判定
		/// </summary>
		/// <param name="maskOn"></param>
		public void setmaskObj(bool maskOn)
		{
			// The mask shows only when maskOn is true and the hero is protected, sits in any
			// squad, or is the favourite. The `break` leaves only the inner loop, but the flag
			// stays set.
			bool maskFlag = false;

			if(maskOn)
			{
				UserEquipCharacterInfo selectedData = (UserEquipCharacterInfo) _heroInfoData;
				var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(selectedData.guid);
				// 保護中の場合
				if(heroInfo.isProtect)
				{
					maskFlag = true;
				}

				// 部隊に編成されているキャラクターだったら
				List<SquadInfo> squads = GameManager.getInstance.user.userSquadInfo.squads;
				foreach(SquadInfo squad in squads) 
				{
					foreach(long guid in squad.heros)
					{
						if(guid == heroInfo.guid)
						{
							maskFlag = true;
							break;
						}
					}
				}

				// お気に入りの場合
				long favID = GameManager.getInstance.user.userHeroInfo.favoriteCharaId;

				if(favID == selectedData.guid)
				{
					maskFlag = true;
				}
			}

			this._maskObj.SetActive(maskFlag);
		}

    	/// <summary>
    	/// ゲージを持っているか判定
    	/// </summary>
    	/// <param name="amount">現在値</param>
    	/// <param name="maxAmount">完遂時の値</param>
    	public float hasGauge(Image gauge, int amount, int maxAmount)
        {
			// The same ratio as the popup's gauge: 0 for non-positive amounts, otherwise amount
			// divided by maxAmount.
			return (amount > 0) ? ((float)amount / maxAmount) : 0f;
        }

        /// <summary>
        /// The owner's initializeAction runs first. Then the selection marks and mask are hidden,
        /// and the button is bound to `onClickButton`. A listener is added on every call.
        /// </summary>
        public override void initialize()
		{
			if(initializeAction != null)
			{
				initializeAction(this);
			}
			// 選択中明示、選択したアイコンを外す

			_selectFlame.SetActive(false);
			_selectIcon.SetActive(false);
			_maskObj.SetActive(false);

            _button.onClick.AddListener(() =>
            {
                onClickButton();
            });
		}

		public override void refreshIcon()
		{
			// The owner's state change action recomputes this icon's look.
			if(_stateChangeAction != null)
			{
				_stateChangeAction(this);
			}
		}
               		
		/// <summary>
		/// アイコンの情報を設定します。
		/// </summary>
		/// <param name="guid"></param>
		/// <param name="maskOn"></param>
		public void iconSetting(long guid, bool maskOn = false)
		{
			// Builds minimal data holding only the guid and the hero's current characterID, then
			// takes the DataInfoBase path.
			UserEquipCharacterInfo selectedData = new UserEquipCharacterInfo();
			selectedData.guid = guid;
			selectedData.characterId = GameManager.getInstance.user.userHeroInfo.getHero(guid).characterID;

			iconSetting((DataInfoBase)selectedData, maskOn);
		}

		/// <summary>
		/// アイコンの情報を設定します。
		/// </summary>
		/// <param name="data"></param>
		/// <param name="maskOn"></param>
		public void iconSetting(DataInfoBase data, bool maskOn = false)
		{
			// The data is stored before the load starts, so the cancel check compares against the
			// latest assignment. Only characterId is compared, not guid.
			_heroInfoData = data;

			UserEquipCharacterInfo selectedData = (UserEquipCharacterInfo)_heroInfoData;

			var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(selectedData.guid);

			// 別の武将を代入している途中だったら、こっちの処理は動きません
			LoadSetIconImage(heroInfo.characterID, heroInfo.isAwaken,
				()=>
				{
					//後から読み込まれると役職と画像が入り交じる可能性があるので、
					// 要素をチェックします。
					if(_charaIcon == null)
					{
						return false;
					}

					UserEquipCharacterInfo thisData =  (UserEquipCharacterInfo)_heroInfoData;
					if(thisData.characterId != selectedData.characterId)
					{
						return false;
					}
					return true;
				}
			);
		}

		/// <summary>
		/// Same pattern as the portrait: the job icon is dropped if the icon was rebound to another
		/// character while loading.
		/// </summary>
		public void jobTypeSetting()
		{
			UserEquipCharacterInfo selectedData = (UserEquipCharacterInfo)_heroInfoData;

			var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(selectedData.guid);

			LoadSetJobTypeIconImage(heroInfo.jobType,
				()=>
				{
					//後から読み込まれると役職と画像が入り交じる可能性があるので、
					// 要素をチェックします。
					if(_jobTypeIcon == null)
					{
						return false;
					}

					UserEquipCharacterInfo thisData =  (UserEquipCharacterInfo)_heroInfoData;
					if(thisData.characterId != selectedData.characterId)
					{
						return false;
					}
					return true;
				}
			);
		}
		/// <summary>
		/// 武将のJobIconの設定の設定
		/// </summary>
		/// <param name="jobType"></param>
		/// <param name="cancelCallback"></param>
		public void	LoadSetJobTypeIconImage(JOBTYPE jobType, SetImageCancelCallBack cancelCallback = null)
		{
			UIResourceStorage resource = UIResourceStorage.getInstance();
			UIResourceStorage.ImageResourceCategory resourceCategory = UIResourceStorage.ImageResourceCategory.JobIconSmall;
			// The resource key is the enum's numeric value as a string. Both the load callback and
			// the immediate result go through `SetJobIconImage`, which ignores null, so a load
			// that is not cached yet changes nothing right away.
			var image = resource.getImageWithLoad(((int)jobType).ToString(),
				resourceCategory,
				()=>
				{
					if(cancelCallback != null && cancelCallback() == false)
					{
						return;
					}
					// ロードと、saveを同時にやっている。
					SetJobIconImage(resource.getImage(((int)jobType).ToString(), resourceCategory));
					return;
				}
			);

			SetJobIconImage(image);
		}


		/// <summary>
		/// 武将のアイコン画像を設定します。
		/// </summary>
		/// <param name="characterID"></param>
		/// <param name="isAwake"></param>
		/// <param name="cancelCallBack"></param>
		public void LoadSetIconImage(string characterID, bool isAwake, SetImageCancelCallBack cancelCallBack = null)
		{
			// Awakened heroes use the awakened icon set.
			UIResourceStorage.ImageResourceCategory resourceCategory = (isAwake)?   UIResourceStorage.ImageResourceCategory.AwakenCharaIcon :  UIResourceStorage.ImageResourceCategory.CharaIcon;
			UIResourceStorage resource = UIResourceStorage.getInstance();
			var image = resource.getImageWithLoad(characterID, resourceCategory,
				()=>
				{
					if(cancelCallBack != null && cancelCallBack() == false)
					{
						return;
					}
					// ロードと、saveを同時にやっている。
					SetIconImage(resource.getImage(characterID, resourceCategory));
					return;
				}
			);

			//既に読み込み済みの画像が返ってきた場合は、ここで設定します。
			SetIconImage(image);
		}

		public void SetIconImage(ImageContainer image)
		{
			if(image == null){
				return;
			}

			// The material comes from the container together with the sprite.
			_charaIcon.sprite = image.sprite;
			_charaIcon.material = image.material;
		}

		public void SetJobIconImage(ImageContainer image)
		{
			if(image == null){
				return;
			}

			_jobTypeIcon.sprite = image.sprite;
		}

		public void setLevel(long guid)
		{
			HeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(guid);
			_charaLevelText.text = "Lv." + heroInfo.level.ToString();
		}

		/// <summary>
		/// 武将のコスト表示
		/// </summary>
		/// <param name="guid"></param>
		public void setCostCount(long guid)
		{
			HeroInfo heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(guid);

			// A cost of 99 marks an unset cost and is shown as "-".
			int costUnset = 99;
			string costUnsetString = "-";
			_costCountText.text = (heroInfo.activateCost == costUnset) ? costUnsetString : heroInfo.activateCost.ToString();
		}

		public void setLockStates()
		{
			List<HeroInfo> heros = GameManager.getInstance.user.userHeroInfo.heros;
			UserEquipCharacterInfo selectedData = (UserEquipCharacterInfo)_heroInfoData;
			// The lock icon follows the hero's protect flag. The hero must be in the list.
			_lockIcon.SetActive( heros.FirstOrDefault(n => n.guid == selectedData.guid).isProtect );
		}

		/// <summary>
		/// 選択中明示
		/// </summary>
		/// <param name="selectedData"></param>
		public void setSelectedObj(UserEquipCharacterInfo selectedData)
		{
			UserEquipCharacterInfo charaInfoData = (UserEquipCharacterInfo)_heroInfoData;
			// Selected means the same guid; passing null clears both marks.
			_selectFlame.SetActive((selectedData != null) ? (selectedData.guid == charaInfoData.guid) : false);
			_selectIcon.SetActive((selectedData != null) ? (selectedData.guid == charaInfoData.guid) : false);
		}

		public void setSelectedObjs(List<UserEquipCharacterInfo> selectedDataList)
		{
			UserEquipCharacterInfo charaData = (UserEquipCharacterInfo)_heroInfoData;
			// Marked when any entry in the list has this guid; an empty list clears the marks.
			_selectFlame.SetActive(selectedDataList.Any(n => n.guid == charaData.guid));
			_selectIcon.SetActive(selectedDataList.Any(n => n.guid == charaData.guid));
		}

		/// <summary>
		/// Unlike the other actions, this one is called without a null check, so the owner must
		/// register `_initIconAction` before binding data.
		/// </summary>
		public override void setItemIcon(DataInfoBase itemData)
		{
			//用意されたイベントを実行させます。
			_initIconAction(this, itemData);
		}

		/// <summary>
		/// テキストを任意で書き換え
		/// </summary>
		/// <param name="text"></param>
		public void SetLevelText(string text)
		{
			_charaLevelText.text = text;
		}

		/// <summary>
		/// 選択中フレームの有効か無効化
		/// </summary>
		public void SetActive_SelectFrame(bool isActive)
		{
			_selectFlame.SetActive(isActive);
			_selectIcon.SetActive(isActive);
		}

		public void SetActive_CostIcon(bool isActive)
		{
			// Guarded so prefabs without a cost object or job icon still work.
			if(_costObject != null) {
				_costObject.SetActive(isActive);
			}
		}

		public void SetActive_JobIcon(bool isActive)
		{
			if(_jobTypeIcon != null) {
				_jobTypeIcon.gameObject.SetActive(isActive);
			}
		}

		public void enableButton(bool enable)
		{
			// Turns off the button component itself rather than its interactable state.
			_button.enabled = enable;
		}

        public void onClickButton()
        {
            // The owner's callback receives this icon.
            if(callBack != null)
            {
                callBack(this);
            }
        }
	}



}
