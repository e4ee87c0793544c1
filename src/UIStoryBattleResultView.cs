/*
 * Drives the story-battle result screen. SetInit reads the episode's master data and the user's
 * saved story progress, then shows the mission texts and stars, the first-clear and all-mission
 * badges as they stood before the battle, the level bar at its pre-battle values, and one icon per
 * reward set. Callers then reveal results through the PlayAnim_ methods. Each one wraps an
 * IEnumerator in a UniRx micro-coroutine bound to this component and calls a callback when it
 * ends. animCancelFlag makes those methods call back at once and makes running coroutines cancel
 * their animation every frame. SetAnimEndView writes the final state directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;


namespace Lambda
{
    public class UIStoryBattleResultView : MonoBehaviour
    {
        [Header("Objects")]
        [SerializeField] private MissionObject[] _missionObjects;
        [SerializeField] private UserObject _userObject;
        [SerializeField] private IconAnimation _beforeGetFirstIcon;
        [SerializeField] private IconAnimation _beforeGetMissionIcon;
        [SerializeField] private GameObject _firstIconParent;
        [SerializeField] private GameObject _missionIconParent;
        [SerializeField] private GameObject _dropItemContents;
        /// <summary>
        /// Applied only to icons created with scaleChange_Drop set to true, which means the drop
        /// and episode reward icons.
        /// </summary>
        [SerializeField] private float dropItemScale = 0.6f;

        [Header("Texts")]
        [SerializeField] private TextMeshProUGUI _storyClearCondition;


        [Header("Prefabs")]
        [SerializeField] private GameObject _heroIconPref;
        [SerializeField] private GameObject _soulIconPref;
        [SerializeField] private GameObject _itemIconPref;

        /// <summary>
        /// Skip switch exposed through animCancelFlag; the animation coroutines poll it every
        /// frame.
        /// </summary>
        [SerializeField] private bool _animCancelFlag;

        /// <summary>
        /// 画面表示時の初期化
        /// </summary>
        /// <param name="episodeID">episode_id</param>
        /// <param name="beforeLevel">リザルト画面より前の、ユーザーレベル</param>
        /// <param name="beforeExp">リザルト画面より前の、ユーザー所持経験値</param>
        public void SetInit(string episodeID, int beforeLevel, int beforeExp)
        {
            // マスターデータ所得
            MasterAdvEpisodeInfo episodeInfo = GameManager.getInstance.master.AdvEpisodeInfo(episodeID);
            // For an unknown episode the method returns before touching any UI, so whatever the
            // screen showed before is kept.
            if (episodeInfo == null)
            {
                return;
            }

            // ユーザーデータ所得
            bool isFirstClear = false;
            bool isAllClear = false;
            bool[] clears;
            // FirstOrDefault yields null when the user has no record for this episode. In that
            // case there are three uncleared missions and both badges stay hidden.
            var advData = GameManager.getInstance.user.userStoryList.Where(x => x.episodeId == episodeID).FirstOrDefault();
            if(advData == null)
            {
                clears = new bool[3];
            }
            else
            {
                clears = advData.GetClears();
                isFirstClear = advData.isClear;
                isAllClear = advData.isAllMissionClear();
            }
            // The clear condition text is fixed and does not depend on the episode.
            _storyClearCondition.text = "敵の城を破壊する";


            _storyClearCondition.text = "敵の城を破壊する";

            // 初期化
            InitUserData(beforeLevel, beforeExp);       //ユーザー情報
            SetMissionData(episodeInfo.GetMissionIds(), clears);  //ミッション情報

            // リザルト前のミッション状況
            _beforeGetFirstIcon.gameObject.SetActive(isFirstClear);
            _beforeGetMissionIcon.gameObject.SetActive(isAllClear);

            // ドロップアイテムは初回報酬
            // 初回報酬取得
            List<MasterRewardInfo> firstReward = GameManager.getInstance.master.GetRewardInfoList(episodeInfo.first_reward_set_id);
            // An empty reward set shows no icon. Otherwise only the entry with the lowest index is
            // shown, and Any() guarantees FirstOrDefault is not null.
            if(firstReward.Any())
            {
                MasterRewardInfo reward = firstReward.OrderBy(x => x.index).FirstOrDefault();
                CreateIcon(_firstIconParent, reward.disp_item_id, reward.disp_item_category, reward.disp_item_num);
            }
            
            // ミッション報酬取得
            List<MasterRewardInfo> missionRewards = GameManager.getInstance.master.GetRewardInfoList(episodeInfo.ep_mission_set_id);
            if(missionRewards.Any())
            {
                MasterRewardInfo reward = missionRewards.OrderBy(x => x.index).FirstOrDefault();
                CreateIcon(_missionIconParent, reward.disp_item_id, reward.disp_item_category, reward.disp_item_num);
            }
        }

        /// <summary>
        /// userData初期化
        /// </summary>
        /// <param name="beforeLevel">リザルト前のユーザーレベル</param>
        /// <param name="beforeExp">リザルト前のユーザー経験値</param>
        public void InitUserData(int beforeLevel, int beforeExp)
        {
            // addExp is left at its default of 0, so the gained-exp text reads "+0" until the
            // animation results are applied.
            SetUserDataObject(beforeLevel, beforeExp);
        }

        /// <summary>
        /// ユーザー情報の更新
        /// </summary>
        /// <param name="nowLevel">現在のレベル</param>
        /// <param name="nowExp">現在の経験値</param>
        /// <param name="addExp">レベルアップ後に進んだ経験値</param>
        public void SetUserDataObject(int nowLevel, int nowExp, int addExp = 0)
        {
            _userObject.userLevelText.text = nowLevel.ToString();

            // nextExp is treated as the total exp of the current level, so the bar fill is nowExp
            // divided by nextExp.
            int nextExp = GameManager.getInstance.master.GetUserNextExp(nowLevel);

            // Example: with nextExp 200 and nowExp 50, the text shows 150 and the bar is a quarter
            // of userExpBarSize wide.
            _userObject.userNextExpText.text = (nextExp - nowExp).ToString();

            // 0/0 is handled here. A zero nextExp with nonzero nowExp gives an infinite value,
            // which the next check turns into an empty bar.
            float rate = nowExp == 0 && nextExp == 0 ? 0 : (float)nowExp / (float)nextExp;
            if(float.IsNaN(rate) || float.IsInfinity(rate))
            {
                _userObject.userExpBar.rectTransform.sizeDelta = new Vector2(0, _userObject.userExpBar.rectTransform.sizeDelta.y);
            }
            else
            {
                // Only the width changes; the bar keeps its current height.
                _userObject.userExpBar.rectTransform.sizeDelta = new Vector2(rate * _userObject.userExpBarSize, _userObject.userExpBar.rectTransform.sizeDelta.y);
            }
            
            _userObject.getExpText.text = "+" + addExp;
        }

        /// <summary>
        /// ミッション情報初期化
        /// </summary>
        /// <param name="missionIds"></param>
        /// <param name="clears"></param>
        public void SetMissionData(int[] missionIds, bool[] clears)
        {
            // 表示ミスョンの数。if(missionIds.Length <= index)の分岐用
            int missionCount = _missionObjects.Length;

            for (int i = 0; i < missionCount; i++)
            {
                // 規定値
                string missionTitle = "-";
                bool isClear =false;

                // 表示するミッションがない
                if (missionIds.Length <= i)
                {
                    SetDataMissionObject(i, missionTitle, isClear);

                    continue;
                }

                // ミッション情報の取得
                // 本当はこの時点で取得を行いたくないが・・・他に手段が浮かばない
                MasterMissionInfo info = GameManager.getInstance.master.GetMissionInfo(missionIds[i]);

                // 存在しない場合
                if (info == null)
                {
                    SetDataMissionObject(i, missionTitle, isClear);

                    continue;
                }

                // 表示情報 登録
                missionTitle = info.missionDesc;
                // If clears is shorter than the mission list, the remaining missions count as not
                // cleared.
                if (clears.Length > i)
                {
                    isClear = clears[i];
                }

                // 反映
                SetDataMissionObject(i, missionTitle, isClear);
            }
        }

        public void SetDataMissionObject(int index, string text, bool clear)
        {
            // Out-of-range slots are ignored, so callers may pass any index.
            if (_missionObjects.Length <= index)
            {
                return;
            }

            SetActive_MissionStar(index, clear); //MissionStar
            _missionObjects[index].missionText.text = text;
        }

        public void SetActive_MissionStar(int index, bool clear)
        {
            // The star is shown only for a cleared mission and hidden otherwise.
            _missionObjects[index].starImage.gameObject.SetActive(clear);
        }

        /// <summary>
        /// ドロップアイテムのアイコンを作る
        /// </summary>
        public void CreateDropItemIcon(Dictionary<UIBattleResultController.ResultRewardType, List<UIBattleResultController.RewardDatas>> _rewards)
        {
            // With neither reward type present, no icons are created.
            if (!_rewards.ContainsKey(UIBattleResultController.ResultRewardType.Drop) && !_rewards.ContainsKey(UIBattleResultController.ResultRewardType.Epsode))
            {
                return;
            }

            // ドロップ
            if(_rewards.ContainsKey(UIBattleResultController.ResultRewardType.Drop))
            {
                List<UIBattleResultController.RewardDatas> drops = _rewards[UIBattleResultController.ResultRewardType.Drop];
                for(int i = 0; i < drops.Count; ++i)
                {
                    // Drop rewards are created first and episode rewards after them, both in the
                    // same container and both scaled to dropItemScale.
                    CreateIcon(_dropItemContents, drops[i].masterID, GetItemCategory(drops[i]), drops[i].num, true);
                }
            }

            // ストーリー初回クリア
            if (_rewards.ContainsKey(UIBattleResultController.ResultRewardType.Epsode))
            {
                List<UIBattleResultController.RewardDatas> rewards = _rewards[UIBattleResultController.ResultRewardType.Epsode];

                for (int i = 0; i < rewards.Count; i++)
                {
                    CreateIcon(_dropItemContents, rewards[i].masterID, GetItemCategory(rewards[i]), rewards[i].num, true);
                }
            }
        }

        /// <summary>
        /// Hero, equipment and soul rewards map to fixed categories, an item reward keeps its own
        /// category, and any other kind becomes NOTHING. CreateIcon then draws NOTHING with the
        /// generic item icon.
        /// </summary>
        public ITEMCATEGORY GetItemCategory(UIBattleResultController.RewardDatas data)
        {
            switch (data.type)
            {
                case UIBattleResultController.ResultRewardKind.Hero:
                    return ITEMCATEGORY.HERO;
                case UIBattleResultController.ResultRewardKind.Equip:
                    return ITEMCATEGORY.EQUIPMENT;
                case UIBattleResultController.ResultRewardKind.Soul:
                    return ITEMCATEGORY.SOUL;
                case UIBattleResultController.ResultRewardKind.Item:
                    return data.itemCategory;
                default:
                    return ITEMCATEGORY.NOTHING;
            }
        }

        public void CreateIcon(GameObject parent, string id, ITEMCATEGORY itemCategory, int num, bool scaleChange_Drop = false)
        {
            // The prefab chosen here must carry the component fetched below: UIHeroIcon for HERO,
            // UISoulIcon for SOUL, UIItemIcon for everything else.
            GameObject icon = GetCreatedIcon(itemCategory);
            GameObject prefab = Instantiate(icon);
            // With worldPositionStays false, the prefab keeps its local transform under the new
            // parent, and the next line centres it there.
            prefab.transform.SetParent(parent.transform, false);
            prefab.transform.localPosition = new Vector3(0, 0, 0);

            switch (itemCategory)
            {
                case ITEMCATEGORY.HERO:
                    {
                        UIHeroIcon uiHeroIcon = prefab.GetComponent<UIHeroIcon>();
                        // The predicate reports whether the instance still exists; with Unity's
                        // overloaded comparison, prefab != null turns false once the object has
                        // been destroyed.
                        uiHeroIcon.LoadSetIconImage(id, false, () => prefab != null);
                        uiHeroIcon.enableButton(false);
                        uiHeroIcon.SetActive_SelectFrame(false);
                        uiHeroIcon.SetActive_CostIcon(false);
                        uiHeroIcon.SetActive_JobIcon(false);
                        // The hero icon is shown without any level text.
                        uiHeroIcon.SetLevelText(string.Empty);
                    }
                    break;
                case ITEMCATEGORY.SOUL:
                    {
                        UISoulIcon uiSoulIcon = prefab.GetComponent<UISoulIcon>();
                        uiSoulIcon.LoadSetIconImage(id, () => prefab != null);
                        uiSoulIcon.SetActive_SelectedObj(false);
                        uiSoulIcon.SetEnableButton(false);
                    }
                    break;
                default:
                    {
                        UIItemIcon uiItemIcon = prefab.GetComponent<UIItemIcon>();
                        uiItemIcon.LoadSetIconImage(id, itemCategory, () => prefab != null);
                        // Only item icons show the quantity; for hero and soul icons num is not
                        // used.
                        uiItemIcon.SetItemCount(num);
                    }
                    break;
            }

            if (scaleChange_Drop)
            {
                prefab.transform.localScale = new Vector3(dropItemScale, dropItemScale, dropItemScale);
            }
        }

        public GameObject GetCreatedIcon(ITEMCATEGORY itemCategory)
        {
            switch (itemCategory)
            {
                case ITEMCATEGORY.HERO:
                    return _heroIconPref;
                case ITEMCATEGORY.SOUL:
                    return _soulIconPref;
                default:
                    return _itemIconPref;
            }
        }

        public bool animCancelFlag { get { return _animCancelFlag; } set { _animCancelFlag = value; } }

        /// <summary>
        /// Serializable so that the Inspector can fill it; userExpBarSize is the full width that
        /// SetUserDataObject scales by the exp rate.
        /// </summary>
        [System.Serializable]
        public struct UserObject
        {
            public GameObject owner;
            public TextMeshProUGUI userLevelText;
            public Image userExpBar;
            public AnimationGauge userExpAnimationGage;
            public TextMeshProUGUI userNextExpText;
            public TextMeshProUGUI getExpText;
            public float userExpBarSize;
        }

        /// <summary>
        /// Serializable so that each mission slot's parts can be assigned in the Inspector.
        /// </summary>
        [System.Serializable]
        public struct MissionObject
        {
            public GameObject owner;
            public Image starImage;
            public IconAnimation starIconAnim;
            public TextMeshProUGUI missionText;
        }

        /// <summary>
        /// Writes the end state directly. Badges that are already visible stay visible, and stars
        /// are only switched on for true entries, so stars that are already lit never turn off.
        /// </summary>
        public void SetAnimEndView(bool first, bool mission, bool[] missionClears, int nowLevel, int nowExp, int addExp)
        {
            if (!_beforeGetFirstIcon.gameObject.activeSelf)
            {
                _beforeGetFirstIcon.gameObject.SetActive(first);
            }

            if (!_beforeGetMissionIcon.gameObject.activeSelf)
            {
                _beforeGetMissionIcon.gameObject.SetActive(mission);
            }

            for (int i = 0; i < missionClears.Length; i++)
            {
                if (!missionClears[i])
                {
                    continue;
                }

                SetActive_MissionStar(i, missionClears[i]);
            }

            SetUserDataObject(nowLevel, nowExp, addExp);
        }

        /// <summary>
        /// Calls back at once when the badge should not be shown or a skip is active. Otherwise the
        /// callback runs when the animation ends. AddTo(this) disposes the subscription when this
        /// component's GameObject is destroyed, and the callback is then dropped.
        /// </summary>
        public void PlayAnim_FirstIconClear(bool isView, System.Action endCallBack)
        {
            if (!isView || animCancelFlag)
            {
                endCallBack();
                return;
            }

            Observable.FromMicroCoroutine(() => IconAnim(_beforeGetFirstIcon)).Subscribe(_ =>
            {
                endCallBack();
            }).AddTo(this);
        }

        public void PlayAnim_ConditionClear(bool isView, System.Action endCallBack)
        {
            if (!isView || animCancelFlag)
            {
                endCallBack();
                return;
            }

            Observable.FromMicroCoroutine(() => IconAnim(_beforeGetMissionIcon)).Subscribe(_ =>
            {
                endCallBack();
            }).AddTo(this);
        }

        /// <summary>
        /// Plays the queued stars one at a time by calling itself from each completion, and
        /// consumes the caller's queue. For [0, 2] it plays star 0, then star 2, then calls back. A
        /// skip during playback reaches the early return on the next recursion.
        /// </summary>
        public void PlayAnim_MissionIcons(Queue<int> iconIndex, System.Action endCallBack)
        {
            if(iconIndex.Count == 0 || animCancelFlag)
            {
                endCallBack();
                return;
            }

            IconAnimation firstIcon;
            firstIcon = _missionObjects[iconIndex.Dequeue()].starIconAnim;

            Observable.FromMicroCoroutine(() => IconAnim(firstIcon)).Subscribe(_ =>
            {
                if(iconIndex.Count > 0)
                {
                    PlayAnim_MissionIcons(iconIndex, endCallBack);
                }
                else
                {
                    endCallBack();
                }
            }).AddTo(this);
        }
        
        /// <summary>
        /// Completion is signalled through the icon's end callback; while waiting, every frame with
        /// the skip flag set calls CancelAnim again.
        /// </summary>
        public IEnumerator IconAnim(IconAnimation icon)
        {
            bool isEnd = false;
            icon.SetAnimEndCallBack(() =>
            {
                isEnd = true;
            });
            icon.PlayAnim();

            while (!isEnd)
            {
                //スキップで終わらせる
                if (animCancelFlag)
                    icon.CancelAnim();

                yield return null;
            }
        }

        /// <summary>
        /// Returns the exp left over in the level reached. At maximum level or during a skip there
        /// is no animation: the callback gets 0 levels and beforeExp, and the return value is 0.
        /// </summary>
        public int PlayAnim_UserExp(int beforeLevel, int beforeExp, int addExp, System.Action<int, int> endCallBack)
        {
            // 最大レベルなら動かさない
            if (!GameManager.getInstance.master.GetUserNextLevel(beforeLevel) || _animCancelFlag)
            {
                endCallBack(0, beforeExp);
                return 0;
            }

            int nowExp = beforeExp;
            int nextExp = GameManager.getInstance.master.GetUserNextExp(beforeLevel);
            // The gauge starts from the pre-battle exp, before addExp is added on the next line.
            _userObject.userExpAnimationGage.SetInit(nextExp, nowExp);
            nowExp += addExp;

            // 何レベル上がるか
            int countUp = 0;
            // Example: at level 3 with 80 exp, 150 gained and requirements of 100 for level 3 and
            // 120 for level 4, the total of 230 becomes 130 and then 10. The result is 2 levels
            // gained, with the loop stopping once the next requirement is more than the remaining
            // 10.
            while (nextExp <= nowExp)
            {
                nowExp -= nextExp;
                countUp++;
                nextExp = GameManager.getInstance.master.GetUserNextExp(beforeLevel + countUp);
            }

            // The callback receives the number of levels gained and the exp left in the new level
            // once the gauge animation ends.
            Observable.FromMicroCoroutine(() => userGageAnim(countUp, nowExp, nextExp)).Subscribe(_ =>
            {
                endCallBack(countUp, nowExp);
            }).AddTo(this);

            // 到達戦闘Lv
            int nowBattleLv = beforeLevel + countUp;
            if (beforeLevel < 10 && nowBattleLv >= 10)
            {
                TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Reach_Lv10, null);
            }
            if (beforeLevel < 20 && nowBattleLv >= 20)
            {
                TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Reach_Lv20, null);
            }
            if (beforeLevel < 30 && nowBattleLv >= 30)
            {
                TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Reach_Lv30, null);
            }
            if (beforeLevel < 40 && nowBattleLv >= 40)
            {
                TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Reach_Lv40, null);
            }
            if (beforeLevel < 50 && nowBattleLv >= 50)
            {
                TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Reach_Lv50, null);
            }
            return nowExp;
        }

        /// <summary>
        /// The gauge gets the number of level-ups plus the fill fraction of the final level; in the
        /// example above, that is 2 and 10/150, about 0.07.
        /// </summary>
        public IEnumerator userGageAnim(int countUp, int nowExp, int nextExp)
        {
            bool isEnd = false;
            _userObject.userExpAnimationGage.setOnAnimationEnd((float value) =>
            {
                isEnd = true;
            });

            _userObject.userExpAnimationGage.setGaugeRate(countUp, (float)nowExp / (float)nextExp);
            
            while (!isEnd)
            {
                //スキップで終わらせる
                if (animCancelFlag)
                    _userObject.userExpAnimationGage.cancel();

                yield return null;
            }
        }
    }
}
