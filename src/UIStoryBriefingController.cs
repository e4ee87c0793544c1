/*
 * Runs the story briefing screen for one episode. initialize resolves the user's story record and
 * the master episode data, wires the battle and formation buttons, and fills the UIStoryBriefing
 * view with battle info, rewards, enemy job icons, images and the party. A battle button press
 * checks stamina and the tutorial step. goBattle then prepares the battle manager and starts a
 * coroutine that calls the battle start API. The _isCommunication flag is shared by both button
 * handlers and the API callback, so no second request or formation change starts while a request
 * is pending. Start keeps the battle button locked until the adventure scene has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;
using TMPro;
using Lambda.Net;

namespace Lambda
{
    public class UIStoryBriefingController : MonoBehaviour
    {
        /// <summary>
        /// Parsed from the server's CheckResult.Result string, so the member names must match that
        /// string; NoProblem is passed to the parser as the fallback value.
        /// </summary>
        enum StoryStartStatus
        {
            NoProblem,          //進行可能
			OutOfTerm,          //期限切れ
			NotEnoughtStamina,  //スタミナ不足
        }

        #region inspector
        [Header("Set Obj")]
        [SerializeField]
        UIStoryBriefing _briefingView;
        /// <summary>
        /// Prefab cloned once for every reward icon that setItemIcon shows.
        /// </summary>
        [SerializeField]
        UIItemIcon m_itemIconPref;

        [Space(3)]
        [Header("Set Data")]
        List<HeroInfo> _userEquipUnitList;
        /// <summary>
        /// The user's record for the episode, or a new record that carries only episodeId, whose
        /// clear and mission flags keep their default values.
        /// </summary>
        UserStoryInfo _episodeData;
        MasterAdvEpisodeInfo _episodeInfo;
        /// <summary>
        /// Image id of the first shown enemy; setEnemyIcon sets it and setEpisodeImages reads it
        /// for the cut-in, and it stays null when no enemy placement resolves.
        /// </summary>
        string _targetEnemyId;
        /// <summary>
        /// True from the moment the battle start request begins; both button handlers do nothing
        /// while it is set.
        /// </summary>
        bool _isCommunication;

        /// <summary>
        /// Assigned only when the my page footer exists; the formation button handler uses it.
        /// </summary>
        MyPageMapMain _main;
        #endregion

        #region public Method
        /// <summary>
        /// Reads the episode id from briefingInfo, while goBattle later reads it from GameManager's
        /// userBriefingInfo. If the master data has no entry for the episode, all UI fades out and
        /// the method returns before any button is wired or the view is filled.
        /// </summary>
        public void initialize(UserBriefingInfo briefingInfo)
        {
            _isCommunication = false;
            if (GameManager.getInstance.UI.uiMyPageFooter != null)
                _main = GameManager.getInstance.UI.uiMyPageFooter.main;

            // Takes the first stored story record with the same episode id; a user with no record
            // gets a blank one built below.
            UserStoryInfo _store = GameManager.getInstance.user.userStoryList.Where(x => x.episodeId == briefingInfo.onProgressStoryInfo.episodeId).FirstOrDefault();
            if (_store != null)
            {
                _episodeData = _store;
            }
            else
            {
                _episodeData = new UserStoryInfo();
                _episodeData.episodeId = briefingInfo.onProgressStoryInfo.episodeId;
            }

            Dictionary<string, MasterAdvEpisodeInfo> dic = GameManager.getInstance.master.dicAdvEpisodeInfo;
            if (dic.ContainsKey(_episodeData.episodeId))
            {
                _episodeInfo = dic[_episodeData.episodeId];
            }
            else
            {
                UIController.fadeoutAllUI();
                return;
            }

            _briefingView.goBattleBtn.onClick.AddListener
            (
                () =>
                {
                    if (!_isCommunication)
                    {
                        // This check only uses the locally cached stamina; the server checks again
                        // and answers with NotEnoughtStamina when stamina falls short.
                        if (GameManager.getInstance.user.userBaseInfo.stamina < _episodeInfo.cost)
                        {
                            GameManager.getInstance.UI.uiCommonHeader.openStaminaHealPopup(null);
                        }
                        else
                        {
                            // ストーリー決定ボタンのチュートステップ進行(未取得の場合のみ)
                            TutorialController.instance.hideTutorialMask();
                            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.STORY1) == (int)TUTORIAL_STORY1_STEP.in_battle)
                            {
                                TutorialController.instance.saveTutorialStep(TUTORIAL.STORY1, (int)TUTORIAL_STORY1_STEP.in_battle);
                            }

                            goBattle();
                        }
                    }
                }
            );
            _briefingView.goBattleBtn.interactable = false; // 演出終了まで戦闘開始ボタン無効
            // setEnemyIcon must run before setEpisodeImages, because it sets _targetEnemyId, which
            // the cut-in image is loaded by.
            setBattleinfo();
            setEnemyIcon();
            setEpisodeImages();
            _briefingView.clearMark.SetActive(_episodeData.isClear);

            List<HeroInfo> userEquipUnitSet = new List<HeroInfo>();
            int generalIndex = 0;
            // イベントの共闘データがあるかチェック
            var packageData = GameManager.getInstance.scriptable.GetBattleSquadData(_episodeData.episodeId);
            // With event squad data the party comes from master data and the squad's first entry
            // is the general; otherwise it comes from the selected squad and that squad's
            // generalIndex.
            if (packageData != null)
            {
                for(int i = 0; i < packageData.squadDatas.Count; i++)
                {
                    var heroInfo = new HeroInfo();
                    // Each event squad entry becomes a new HeroInfo filled from master data rather
                    // than an owned hero.
                    heroInfo.updateHeroInfoByMaster(packageData.squadDatas[i]);
                    userEquipUnitSet.Add(heroInfo);
                }
                generalIndex = 0;   // はじめの1体を主将とする
            }
            else
            {
                // 選択中の編成の所持キャラ情報を参照する
                SquadInfo _squad = GameManager.getInstance.user.userSquadInfo.getSelectSquad();
                // Adds exactly one entry per squad guid, so list indices match squad slot indices,
                // which the general mark loop depends on.
                foreach (var squad in _squad.heros)
                {
                    var userHeroInfo = GameManager.getInstance.user.userHeroInfo.heros
                        .Where(x => x.guid == squad)
                        .FirstOrDefault();
                    // A guid with no owned hero (an empty place) adds null, which setCharaUnit skips.
                    userEquipUnitSet.Add(userHeroInfo);
                }
                generalIndex = _squad.generalIndex;
            }

            _userEquipUnitList = userEquipUnitSet;
            setCharaUnit(_userEquipUnitList, _briefingView.charaUnitIcons, _briefingView.charaUnitObj1);

            //将マーク
            for (int i = 0; i < _briefingView.charaGeneralIconObj.Count() && i < _userEquipUnitList.Count(); i++)
            {
                // The loop stops at the shorter of the mark array and the party list. For example,
                // with 5 marks, 3 units and generalIndex 1, mark 0 is off, mark 1 is on, mark 2 is
                // off, and marks 3 and 4 are left as they were.
                if (i == generalIndex)
                {
                    _briefingView.charaGeneralIconObj[i].SetActive(true);
                }
                else
                {
                    _briefingView.charaGeneralIconObj[i].SetActive(false);
                }
            }

            // 編成ボタン
            if (packageData == null)
            {
                _briefingView.transitFormationBtn.onClick.AddListener(
                    () =>
                    {
                        // 通信中は殺す
                        if (!_isCommunication)
                            onClickTransitFormationBtn();
                    });
            }
            else
            {
                // A fixed event squad can't be edited, so the formation button is hidden.
                _briefingView.transitFormationBtn.gameObject.SetActive(false);
            }
        }
        #endregion

        #region private Method
        /// <summary>
        /// Optional hook for the start effect; goBattle calls it before it sends the battle start
        /// request.
        /// </summary>
        System.Action goBattleCallback;
        public void setGoBattleCallback(System.Action callback)
        {
            goBattleCallback = callback;
        }

        /// <summary>
        /// onTutorial 1 or 2 selects a prologue battle type, and any other value keeps OFFLINE. The
        /// room id is cleared for this battle. The request is sent only when the in-progress
        /// episode id has master data; otherwise all UI fades out.
        /// </summary>
        void goBattle()
        {
            // スタート時演出用のコールバックを呼ぶ
            if (goBattleCallback != null)
                goBattleCallback();

            BATTLETYPE battleType = BATTLETYPE.OFFLINE;

            if (GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onTutorial == 1)
                battleType = BATTLETYPE.PROLOGUE_1;
            if (GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onTutorial == 2)
                battleType = BATTLETYPE.PROLOGUE_2;

            GameManager.getInstance.battleManager.roomID = string.Empty;
            GameManager.getInstance.battleManager.battleType = battleType;


            Dictionary<string, MasterAdvEpisodeInfo> dic = GameManager.getInstance.master.dicAdvEpisodeInfo;
            string key = GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.episodeId;

            if (dic.ContainsKey(key))
            {
                GameManager.getInstance.battleManager.nowBattleEpisodeID = key;
                StartCoroutine(startCommmunicationBattleStart());
            }
            else
            {
                UIController.fadeoutAllUI();
            }
        }
        /// <summary>
        /// Locks the header, footer and back button and sets _isCommunication before the request,
        /// so the screen can't be left and no second request starts while this one runs. Only the
        /// NotEnoughtStamina path clears the flag again; the error, out-of-term and success paths
        /// leave the screen by fade-out or by a scene change.
        /// </summary>
        IEnumerator startCommmunicationBattleStart()
        {
            GameManager.getInstance.UI.setInteractableCommonHeader(false);
			GameManager.getInstance.UI.setInteractiveMypageFooter(false);
			GameManager.getInstance.UI.setInteractableBackButton(false);
            _isCommunication = true;
            //バック後にもう一回押しても通信しないように
            yield return APICall.BattleStart (
                (APIResult _result) => 
                {
                    if(_result.isError)
                    {
                        UIController.fadeoutAllUI();
                    }
                    else
                    {
                        //レスポンスチェック	
                        BattleStartRcvMessage Result = (BattleStartRcvMessage)_result.ResultMessage;
                        // A result string that does not name one of the enum members is treated as
                        // NoProblem.
                        var storyStartStatus = Util.TryParseToEnum<StoryStartStatus>(Result.CheckResult.Result, StoryStartStatus.NoProblem);
                        switch(storyStartStatus)
                        {
                            case StoryStartStatus.NoProblem:
                                // The server's battle id is stored both on the in-progress story
                                // info and on the battle manager before BattleMain is loaded.
                                GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.battleId = Result.CheckResult.BattleID;
                                GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.InBattle;

                                //設定
                                GameManager.getInstance.battleManager.nowBattleServerID = Result.CheckResult.BattleID;
                                //シーン変更
                                AppManager.getInstance.changeScene("BattleMain", true, null);
                                break;
                            case StoryStartStatus.OutOfTerm:
                                // The controls are unlocked and the UI faded out only after the
                                // player closes the popup.
                                DialogUtility.ShowCommmonMiniPopup(transform, "期間外です。", ()=>
                                {
                                    GameManager.getInstance.UI.setInteractableCommonHeader(true);
                                    GameManager.getInstance.UI.setInteractiveMypageFooter(true);
                                    GameManager.getInstance.UI.setInteractableBackButton(true);
                                    UIController.fadeoutAllUI();
                                });
                                break;
                            case StoryStartStatus.NotEnoughtStamina:
                                // The header is refreshed before the heal popup opens; closing the
                                // popup unlocks the controls and clears _isCommunication, so the
                                // battle button works again.
                                GameManager.getInstance.UI.uiCommonHeader.requestUpdate();
                                GameManager.getInstance.UI.uiCommonHeader.openStaminaHealPopup(()=>
                                {
                                    GameManager.getInstance.UI.setInteractableCommonHeader(true);
                                    GameManager.getInstance.UI.setInteractiveMypageFooter(true);
                                    GameManager.getInstance.UI.setInteractableBackButton(true);
                                    _isCommunication = false;
                                });
                                break;
                        } 
                    }
                },
                GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.episodeId
            );
        }

        /// <summary>
        /// Unity runs this as a coroutine. It checks once per frame until AdventureController is no
        /// longer alive, then waits half a second more, and only then enables the battle button.
        /// </summary>
        IEnumerator Start()
        {
            while (AdventureController.isAlive)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
            _briefingView.goBattleBtn.interactable = true;
        }
        void setBattleinfo()
        {
            _briefingView.difficultyText.text = _episodeInfo.difficulty.ToString();
            // N0 adds group separators and no decimals; for example, a cost of 1200 shows as
            // "1,200" under an English culture.
            _briefingView.consumeFoodText.text = _episodeInfo.cost.ToString("N0");
            _briefingView.winConditionText.text = "敵城の攻略";
            MasterMissionInfo _missionInfoT1 = GameManager.getInstance.master.GetMissionInfo(_episodeInfo.mission_id1);
            // A mission id with no master mission data leaves the condition text empty.
            _briefingView.achievementConditionText1.text = (_missionInfoT1 != null) ? _missionInfoT1.missionDesc : string.Empty;
            MasterMissionInfo _missionInfoT2 = GameManager.getInstance.master.GetMissionInfo(_episodeInfo.mission_id2);
            _briefingView.achievementConditionText2.text = (_missionInfoT2 != null) ? _missionInfoT2.missionDesc : string.Empty;
            MasterMissionInfo _missionInfoT3 = GameManager.getInstance.master.GetMissionInfo(_episodeInfo.mission_id3);
            _briefingView.achievementConditionText3.text = (_missionInfoT3 != null) ? _missionInfoT3.missionDesc : string.Empty;

            _briefingView.achievementConditionStar1.SetActive(_episodeData.isMissionClear1);
            _briefingView.achievementConditionStar2.SetActive(_episodeData.isMissionClear2);
            _briefingView.achievementConditionStar3.SetActive(_episodeData.isMissionClear3);

            List<MasterRewardInfo> dropRewardList = GameManager.getInstance.master.GetRewardInfoList(_episodeInfo.reward_set_id);
            // Drop rewards are shown in index order without counts; setItemIcon skips any reward
            // whose display item id is empty or "0".
            if (dropRewardList.Any())
            {
                foreach (MasterRewardInfo reward in dropRewardList.OrderBy(x => x.index))
                {
                    setItemIcon(_briefingView.dropItemIconsPos, reward, false);
                }
            }

            //初回報酬セット
            List<MasterRewardInfo> firstDropRewardList = GameManager.getInstance.master.GetRewardInfoList(_episodeInfo.first_reward_set_id);
            if (firstDropRewardList.Any())
            {
                // Only the lowest-index first clear reward is shown, with its count.
                MasterRewardInfo reward = firstDropRewardList.OrderBy(x => x.index).FirstOrDefault();
                _briefingView.firstRewardGetStamp.SetActive(_episodeData.isClear);
                setItemIcon(_briefingView.firstRewardIconPos, reward, true);
            }
            else
            {
                _briefingView.firstRewardGetStamp.SetActive(false);
            }

            //達成報酬セット
            List<MasterRewardInfo> missionRewardList = GameManager.getInstance.master.GetRewardInfoList(_episodeInfo.ep_mission_set_id);
            if (missionRewardList.Any())
            {
                MasterRewardInfo reward = missionRewardList.OrderBy(x => x.index).FirstOrDefault();
                // The full-star stamp needs all three missions cleared; the lowest-index mission
                // reward is the one shown.
                _briefingView.starCompleteRewardGetStamp.SetActive(_episodeData.isMissionClear1 && _episodeData.isMissionClear2 && _episodeData.isMissionClear3);
                setItemIcon(_briefingView.starCompleteRewardIconPos, reward, true);
            }
            else
            {
                _briefingView.starCompleteRewardGetStamp.SetActive(false);
            }
        }

        /// <summary>
        /// Disables every enemy icon, then takes the enemy placement list keyed by the episode's
        /// battle_setting and walks it in placementNo order, skipping enemies with no master data.
        /// The first resolved enemy fills slot 0 with a large job icon and sets the cut-in id and
        /// the general mark. Each later enemy fills the next slot with a small icon only when its
        /// job type is new. For example, job types 2, 2, 5, 2, 7 fill slots 0, 1 and 2 with 2, 5
        /// and 7.
        /// </summary>
        void setEnemyIcon()
        {
            for (int i = 0; i < _briefingView.enemyUnitIcons.Length; i++)
            {
                _briefingView.enemyUnitIcons[i].enabled = false;
            }

            IEnumerable<KeyValuePair<string, List<MasterEnemyPlaceInfo>>> _myEpisodePlaceInfoData =
                    GameManager.getInstance.master.dicEnemyPlaceInfo.Where((KeyValuePair<string, List<MasterEnemyPlaceInfo>> x) =>
                            {
                                return x.Key == _episodeInfo.battle_setting;
                            });

            if (_myEpisodePlaceInfoData.Any())
            {
                int counter = 0;
                List<string> jobTypeList = new List<string>();
                // The Where filter matches dictionary keys, so at most one entry is found and its
                // list is used.
                foreach (MasterEnemyPlaceInfo placeInfo in _myEpisodePlaceInfoData.FirstOrDefault().Value.OrderBy(x => x.placementNo))
                {
                    MasterEnemyInfo masterEnemy = GameManager.getInstance.master.getEnemyInfo(placeInfo.enemyID);
                    if (masterEnemy == null)
                    {
                        // 存在しない場合はなにもしない
                        continue;
                    }

                    if (counter == 0)
                    {// 一人目
                        _briefingView.enemyUnitIcons[counter].enabled = true;
                        _targetEnemyId = masterEnemy.imageID;
                        _briefingView.generalMark.SetActive(placeInfo.generalFlag);
                        //職アイコン
                        string jobType = ((int)masterEnemy.jobType).ToString();
                        // The callback may run after counter has been incremented, so it captures
                        // this copy of the slot index.
                        int place = counter;
                        // A non-null returned container is applied at once; the callback reads the
                        // image again by key and applies it to the captured slot if the view still
                        // exists.
                        ImageContainer imgCon = UIResourceStorage.getInstance().getImageWithLoad(jobType, UIResourceStorage.ImageResourceCategory.JobIconLarge, () =>
                        {
                            if (_briefingView != null)
                            {
                                ImageContainer resultImg = UIResourceStorage.getInstance().getImage(jobType, UIResourceStorage.ImageResourceCategory.JobIconLarge);
                                if (resultImg != null)
                                {
                                    _briefingView.enemyUnitIcons[place].sprite = resultImg.sprite;
                                    _briefingView.enemyUnitIcons[place].material = resultImg.material;
                                }
                            }
                        });
                        if (imgCon != null)
                        {
                            _briefingView.enemyUnitIcons[counter].sprite = imgCon.sprite;
                            _briefingView.enemyUnitIcons[counter].material = imgCon.material;
                        }
                        jobTypeList.Add(jobType);

                        counter++;
                    }
                    else
                    {//二人目以降は同じ職かどうか
                        string jobType = ((int)masterEnemy.jobType).ToString();
                        // A repeated job type adds no icon and does not move counter, so icons
                        // stay packed from slot 0.
                        if (!jobTypeList.Contains(jobType))
                        {
                            _briefingView.enemyUnitIcons[counter].enabled = true;
                            int place = counter;

                            ImageContainer secondImageCon = UIResourceStorage.getInstance().getImageWithLoad
                            (
                                jobType,
                                UIResourceStorage.ImageResourceCategory.JobIconSmall,
                                () =>
                                {
                                    if (_briefingView != null)
                                    {
                                        ImageContainer resultImg = UIResourceStorage.getInstance().getImage(jobType, UIResourceStorage.ImageResourceCategory.JobIconSmall);
                                        _briefingView.enemyUnitIcons[place].sprite = resultImg.sprite;
                                        _briefingView.enemyUnitIcons[place].material = resultImg.material;
                                    }
                                }
                            );

                            if (secondImageCon != null)
                            {
                                _briefingView.enemyUnitIcons[counter].sprite = secondImageCon.sprite;
                                _briefingView.enemyUnitIcons[counter].material = secondImageCon.material;
                            }

                            jobTypeList.Add(jobType);

                            counter++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the title plate by the episode id and the cut-in by _targetEnemyId. Each one is
        /// applied at once when the returned container is not null, and again from the load
        /// callback; only the sprite is set, not the material.
        /// </summary>
        void setEpisodeImages()
        {
            // エピソード画像
            ImageContainer icEpi = UIResourceStorage.getInstance().getImageWithLoad
            (
                _episodeInfo.episode_id,
                UIResourceStorage.ImageResourceCategory.StoryPlate,
                () =>
                {
                    if(_briefingView != null)
                    {
                        ImageContainer resultImg = UIResourceStorage.getInstance().getImage(_episodeInfo.episode_id, UIResourceStorage.ImageResourceCategory.StoryPlate);
                        if(resultImg != null)
                        {
                            _briefingView.titlePlate.sprite = resultImg.sprite;
                        }
                    } 
                }
            );

            if (icEpi != null)
            {
                _briefingView.titlePlate.sprite = icEpi.sprite;
            }

            // 敵画像
            ImageContainer icBoss = UIResourceStorage.getInstance().getImageWithLoad
            (
                _targetEnemyId, 
                UIResourceStorage.ImageResourceCategory.CharaCutIn,
                () =>
                {
                    if(_briefingView != null)
                    {
                        ImageContainer resultImg = UIResourceStorage.getInstance().getImage(_targetEnemyId, UIResourceStorage.ImageResourceCategory.CharaCutIn);
                        if(resultImg != null)
                        {
                            _briefingView.charaCutin.sprite = resultImg.sprite;
                        }
                    }
                }
            );  

            if (icBoss != null)
            {
                _briefingView.charaCutin.sprite = icBoss.sprite;
            }
        }

        #region Chara Unit
        /// <summary>
        /// Skips null party entries, which leaves that slot's icon as it was. Awakened heroes use
        /// the awakened icon category. place keeps the slot index for the load callback.
        /// </summary>
        void setCharaUnit(List<HeroInfo> userEquipUnitSet, Image[] unitIcons, GameObject[] charaUnitObj)
        {
            List<HeroInfo> userEquipUnitList = userEquipUnitSet;
            for (int i = 0; i < userEquipUnitList.Count; i++)
            {
                if (userEquipUnitList[i] == null) continue;
                var place = i;
                var resourceCat = userEquipUnitList[i].isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaIcon : UIResourceStorage.ImageResourceCategory.CharaIcon;
                //キャラアイコン
                ImageContainer imgCon = UIResourceStorage.getInstance().getImageWithLoad
                (
                    userEquipUnitList[i].characterID,
                    resourceCat,
                    () =>
                    {
                        if(unitIcons != null)
                        {
                            ImageContainer resultImage = UIResourceStorage.getInstance().getImage(userEquipUnitList[place].characterID, resourceCat);
                            unitIcons[place].sprite = resultImage.sprite;
                            unitIcons[place].material = resultImage.material;
                        }
                    }
                );

                if (imgCon != null)
                {
                    unitIcons[i].sprite = imgCon.sprite;
                    unitIcons[i].material = imgCon.material;
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens the character UI and, once it is ready, switches it to the edit tab; this relies
        /// on _main having been set in initialize.
        /// </summary>
        void onClickTransitFormationBtn()
        {
            _main.changeUI(UIControlBase.TYPE.CHARACTER, null, null, false, (ctr) =>
            {
                //編成に飛ばす
                var characterUI = ctr.GetMainUIScript<UIHeroManager>();
                if (characterUI != null)
                {
                    characterUI.changeTab(UIHeroManager.tabState.edit);
                }
            });
        }

        /// <summary>
        /// Returns null without creating anything when the display item id is empty or "0".
        /// Otherwise it clones the prefab, loads the item image, shows the count only when
        /// requested and positive, and scales the icon to 0.42. Passing false to SetParent keeps
        /// the local transform values relative to the new parent.
        /// </summary>
        UIItemIcon setItemIcon(GameObject parentPos, MasterRewardInfo reward, bool isShowNum)
        {
            if (string.IsNullOrEmpty(reward.disp_item_id) || reward.disp_item_id == "0")
            {
                return null;
            }

            UIItemIcon itemIcon = Instantiate(m_itemIconPref) as UIItemIcon;
            itemIcon.LoadSetIconImage(reward.disp_item_id, reward.disp_item_category, null);
            if (isShowNum && reward.disp_item_num > 0)
            {
                itemIcon.SetItemCount(reward.disp_item_num);
            }
            itemIcon.transform.localScale = new Vector3(0.42f, 0.42f, 1.0f);

            itemIcon.transform.SetParent(parentPos.transform, false);
            return itemIcon;
        }
        #endregion
    }
}
