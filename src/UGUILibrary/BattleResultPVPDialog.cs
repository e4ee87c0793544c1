/*
 * Shows the result screen after a player-versus-player battle: each side's result values, names
 * and leader hero icons, an animated rank point gauge that can cross several ranks, and then a
 * sliding, scrolling row of reward icons. Init advances the PVP tutorial, stores the close
 * callback, wires the next button and starts InitViewCR, which runs every step in order as one
 * coroutine. The isShowAnimation flag is set for the whole run, blocking both a second run and
 * closing through the next button. The gauge animation also waits for isAnimShowComplete, which is
 * set only when the base dialog reports that its own show animation has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lambda.Net;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda.UGUILibrary {
    public class BattleResultPVPDialog : UIDialogBase {

        //自分のユーザー名
        [SerializeField]
        private TextMeshProUGUI m_text_self_user_name;
        //勝ち負けの表示
        [SerializeField]
        protected TextMeshProUGUI m_text_result_centerbar;
        //自分の勝ち負け結果
        [SerializeField]
        protected TextMeshProUGUI m_text_self_result;
        //自分のアイコン
        [SerializeField]
        protected Image m_text_self_icon;
        [SerializeField]
        private TextMeshProUGUI m_text_rival_user_name;
        //相手の勝ち負け結果
        [SerializeField]
        protected TextMeshProUGUI m_text_rival_result;
        //相手のアイコン
        [SerializeField]
        protected Image m_text_rival_icon;

        //自分のランクポイント
        [SerializeField]
        protected TextMeshProUGUI m_text_self_rankpoint;
        //ランクポイントの増減量
        [SerializeField]
        protected TextMeshProUGUI m_text_self_rankpoint_changed;
        // 自分のランク
        protected TextMeshProUGUI m_text_self_rank;
        //自分のランク名
        [SerializeField]
        protected TextMeshProUGUI m_text_self_rank_name;
        //次のランクへ必要なポイント
        [SerializeField]
        private TextMeshProUGUI m_text_self_rankpoint_toNextLevel;
        // 今のランクでの最低ポイント
        [SerializeField]
        private TextMeshProUGUI m_text_self_rankpoint_toNextLevel_start;
        // 次のランク（・今のランクでの最高ポイント）
        [SerializeField]
        private TextMeshProUGUI m_text_self_rankpoint_toNextLevel_end;
        // 次のランクまでのランクポイント進捗状況
        [SerializeField]
        private Slider m_slider_self_rankpoint_toNextLevel;
        // ランクアップ・ランクダウンの画像
        [SerializeField]
        private Image m_imge_rankUp;
        /// <summary>
        /// Sprite shown by PlayResultAnimation_ArenaRankUp when its isRankUp flag is true;
        /// m_sprite_rankDown is used when it is false.
        /// </summary>
        [SerializeField]
        private Sprite m_sprite_rankUp;
        [SerializeField]
        private Sprite m_sprite_rankDown;

        // ドロップアイテム表示ゾーン
        [SerializeField]
        private ScrollRect _dropItemScrollRect;
        // ドロップアイテム表示アニメーション用
        [SerializeField]
        private GameObject _dropItemAnimParent;
        // ドロップアイテム表示ゾーン
        [SerializeField]
        private GameObject _dropItemContents;
        // ドロップアイテムタイトル
        [SerializeField]
        private TextMeshProUGUI _text_dropItem_title;

        /// <summary>
        /// Prefabs cloned by CreateIcon; GetCreatedIcon picks one by item category.
        /// </summary>
        [Header("Prefabs")]
        [SerializeField]
        private GameObject _heroIconPref;
        [SerializeField]
        private GameObject _soulIconPref;
        [SerializeField]
        private GameObject _itemIconPref;

        /// <summary>
        /// Extra delay before the reward row appears, applied only when rewards exist and the rank
        /// after the battle is higher than the rank before.
        /// </summary>
        [HideInNormalInspector]
        [SerializeField]
        private float _rewardItemAnim_waitRankupAnimTime;

        // 次へ進むボタン
        [SerializeField]
        private Button m_btn_goNext;

        //表示アニメーション
        [HideInNormalInspector]
        [SerializeField]
        private AnimationCurve m_animCurve_imge_scale_rankUp;
        /// <summary>
        /// Both rank-up curves are sampled with a 0 to 1 progress value, at 0 before the effect
        /// starts and then on each tween update.
        /// </summary>
        [HideInNormalInspector]
        [SerializeField]
        private AnimationCurve m_animCurve_imge_alpha_rankUp;

        [SerializeField]
        private int test_arenaRate_before = 0;

        /// <summary>
        /// True from the start of InitViewCR until its last step; it makes a second InitViewCR exit
        /// at once and makes OnClickNextBtn ignore clicks.
        /// </summary>
        [SerializeField]
        private bool isShowAnimation = false;
        /// <summary>
        /// Set by OnShowDialogFinished; PlayUserArenaRateUpAnimationCR checks it every frame and
        /// does not start the gauge until it is true.
        /// </summary>
        [SerializeField]
        private bool isAnimShowComplete = false;

        /// <summary>
        /// Gauge fill time is interpolated between these two by the fraction of the gauge that
        /// changes, e.g. filling half the gauge takes 1 + 0.5 * (3 - 1) = 2 seconds.
        /// </summary>
        public float m_AnimTime_rankPointUp_Min = 1.0f;
        public float m_AnimTime_rankPointUp_Max = 3.0f;
        /// <summary>
        /// Length of each rank-up or rank-down effect, played once for every rank boundary the
        /// gauge crosses before the last segment.
        /// </summary>
        private float m_AnimTime_rankUp = 2.0f;

        //前回のランク 
        [SerializeField]
        private int test_arenaRank_before = 1;
        //今回のランク 
        [SerializeField]
        private int test_arenaRank_after = 3;
        //今回のランクポイント
        [SerializeField]
        private int test_arenaRate_after = 399;

        // アイテム追加・表示処理が動く位置
        [HideInNormalInspector]
        [SerializeField]
        private Vector2 _rewardItemAnim_startPos = new Vector2(800.0f, -125.0f);
        /// <summary>
        /// The reward panel is lerped from _rewardItemAnim_startPos, by default (800, -125), to
        /// this position, by default (0, -125), over _rewardItemAnim_showTime seconds.
        /// </summary>
        [HideInNormalInspector]
        [SerializeField]
        private Vector2 _rewardItemAnim_endPos = new Vector2(0, -125.0f);
        [HideInNormalInspector]
        [SerializeField]
        private float _rewardItemAnim_showTime = 1.0f;
        /// <summary>
        /// Base time for scrolling to the right end, scaled by how many items overflow the visible
        /// count, e.g. 8 items with 5 visible take 1.0 * 3 / 5 = 0.6 seconds.
        /// </summary>
        [SerializeField]
        private float _rewardItemAnim_scrollForwardTime = 1.0f;
        /// <summary>
        /// Pause at the right end before scrolling back.
        /// </summary>
        [SerializeField]
        private float _rewardItemAnim_waitConfirmTime = 1.0f;
        /// <summary>
        /// Time to scroll back from the right end to the left.
        /// </summary>
        [SerializeField]
        private float _rewardItemAnim_scrollBackTime = 0.5f;

        // 表示可能なドロップ品数
        private int Visible_DropItem_Count_Max = 5;
        /// <summary>
        /// Uniform scale applied to each reward icon created with scaleChange_Drop set, which
        /// CreateDropItemIcon always passes.
        /// </summary>
        [SerializeField]
        private float dropItemScale = 0.6f;

        // ランクポイントの変更を反映（増減と色の変更を行います）
        protected int self_rankpoint_changed_value {
            // Write-only: positive values get a "+" prefix, zero and negatives print as they are,
            // e.g. 12 gives "+12", 0 gives "0", -7 gives "-7".
            set {
                if (value > 0) {
                    m_text_self_rankpoint_changed.text = "+" + value;
                } else {
                    m_text_self_rankpoint_changed.text = "" + value;
                }
            }
        }

        #region PUBLIC_METHOD
        /// <summary>
        /// When the PVP tutorial is still at its in-battle step, it is advanced to the step that
        /// leads back to the main page. The view coroutine starts before the callbacks are set up;
        /// it runs synchronously until its first yield, so the next button is already disabled by
        /// the time it is wired.
        /// </summary>
        public void Init(PvPBattleStartRcvMessage battleStartResult, PvPBattleEndRcvMessage battleEndResult, Action onGoNext) {

            //TUTORIAL
            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.PVP) == (int)TUTORIAL_PVP_STEP.in_battle)
                TutorialController.instance.saveTutorialStep(TUTORIAL.PVP, (int)TUTORIAL_PVP_STEP.to_mypage);

            InitView(battleStartResult, battleEndResult);
            // onGoNext is wrapped and stored as the dialog's close-complete callback instead of
            // being called directly here.
            OnCloseCompleteCallback = () => {
                onGoNext();
            };
            // A listener is added on every Init call, so calling Init more than once on the same
            // dialog stacks listeners.
            m_btn_goNext.onClick.AddListener(() => {
                OnClickNextBtn();
            });
        }
        /// <summary>
        /// While the result animation is still running the click does nothing; otherwise the dialog
        /// is closed through the base class.
        /// </summary>
        public void OnClickNextBtn() {
            if (isShowAnimation) {
                return;
            }
            OnClose(null, false);
        }
        /// <summary>
        /// Releases the wait at the start of PlayUserArenaRateUpAnimationCR, so the gauge only
        /// moves once the dialog is fully shown.
        /// </summary>
        protected override void OnShowDialogFinished() {
            isAnimShowComplete = true;
        }

        /// <summary>
        /// 対人戦終了画面
        /// </summary>
        public void InitView(PvPBattleStartRcvMessage battleStartResult, PvPBattleEndRcvMessage battleEndResult) {
            StartCoroutine(InitViewCR(battleStartResult, battleEndResult));
        }
        /// <summary>
        /// Drives the whole screen in order: result values and names, both leader icons, the rank
        /// point section, then rewards, and finally it re-enables the next button.
        /// </summary>
        public IEnumerator InitViewCR(PvPBattleStartRcvMessage battleStartResult, PvPBattleEndRcvMessage battleEndResult) {

            // Guards against running twice; a second call while the first is running ends without
            // touching the view.
            if (isShowAnimation) {
                yield break;
            }
            isShowAnimation = true;

            // The next button stays disabled until the end of this coroutine, so the screen cannot
            // be left mid-animation.
            m_btn_goNext.enabled = false;
            _dropItemAnimParent.gameObject.SetActive(false);
            m_imge_rankUp.enabled = false;
            // Resets the change text to "0" and hides the absolute rank point value, which stays
            // hidden for the rest of the run.
            self_rankpoint_changed_value = 0;
            m_text_self_rankpoint_changed.enabled = true;
            m_text_self_rankpoint.enabled = false;
            m_slider_self_rankpoint_toNextLevel.interactable = false;

            // 勝ち負けの表示
            m_text_self_result.text = "" + battleEndResult.Result.Broken;
            // The self side shows Result.Broken and the rival side shows Result.Destroyed,
            // converted to text as they are.
            m_text_rival_result.text = "" + battleEndResult.Result.Destroyed;

            // The centre bar moves 4 units left when Broken is 1 and Destroyed is not, 4 units
            // right in the opposite case, and stays centred in all other combinations, including
            // both 1 or neither 1.
            if (battleEndResult.Result.Broken == 1 && battleEndResult.Result.Destroyed != 1) {
                m_text_result_centerbar.rectTransform.anchoredPosition = new Vector3(-4f, 15f, 0f);
            } else if (battleEndResult.Result.Broken != 1 && battleEndResult.Result.Destroyed == 1) {
                m_text_result_centerbar.rectTransform.anchoredPosition = new Vector3(4f, 15f, 0f);

            } else {
                m_text_result_centerbar.rectTransform.anchoredPosition = new Vector3(0f, 15f, 0f);

            }

            // Names come from the battle start message, not from the end message.
            m_text_self_user_name.text = "" + battleStartResult.PvPBattleInfo.GetMyData().Name;
            m_text_rival_user_name.text = "" + battleStartResult.PvPBattleInfo.GetRivalData().Name;

            // Each leader hero's AwakeNum of 5 or more selects the awakened icon category in
            // LoadHeroIcon.
            UserHeroSubMessage leaderHero_self = battleStartResult.PvPBattleInfo.GetMyData().GetLeaderHero();
            UserHeroSubMessage leaderHero_rival = battleStartResult.PvPBattleInfo.GetRivalData().GetLeaderHero();
            // The icons load one after another, self first; each waits for its own load callback
            // before the next begins.
            yield return LoadHeroIcon(m_text_self_icon, leaderHero_self.HeroID, leaderHero_self.AwakeNum >= 5);
            yield return LoadHeroIcon(m_text_rival_icon, leaderHero_rival.HeroID, leaderHero_rival.AwakeNum >= 5);

            UserGameInfo userGameInfo = GameManager.getInstance.user;
            // The whole rank point and reward section is skipped when there is no current user,
            // and the coroutine goes straight to re-enabling the button.
            if (GameManager.getInstance.user != null) {

                // Category 100 is the arena entry looked up in both the before and after user
                // data; Find returns null when a list has no such entry.
                int arena_category = 100;
                var userArena_Before = battleEndResult.Before.UserData.UserArena.Find(obj => obj.ArenaCategory == arena_category);
                var userArena_After = battleEndResult.After.UserData.UserArena.Find(obj => obj.ArenaCategory == arena_category);
                // ログには残っているのにサーバーのデータがリセットされていることがあるので分岐
                if (userArena_Before != null && userArena_After != null && battleEndResult.Result.RateChanges > 0) {
                    // The gauge is first drawn at the pre-battle rate and rank, then animated
                    // toward the post-battle values; the change text gets the server's RateChanges
                    // only after the animation completes.
                    InitUserArenaView(userArena_Before.ArenaRate, userArena_Before.ArenaRank);
                    yield return StartCoroutine(PlayUserArenaRateUpAnimationCR(userArena_Before.ArenaRank, userArena_After.ArenaRank, userArena_Before.ArenaRate, userArena_After.ArenaRate, () => {
                        self_rankpoint_changed_value = (int)battleEndResult.Result.RateChanges;
                    }));

                } else if (userArena_Before != null && userArena_After != null && battleEndResult.Result.RateChanges < 0) {
                    // Same animation as the positive case; only a RateChanges of exactly zero, or
                    // a missing before or after entry, falls through to the static display below.
                    InitUserArenaView(userArena_Before.ArenaRate, userArena_Before.ArenaRank);
                    yield return StartCoroutine(PlayUserArenaRateUpAnimationCR(userArena_Before.ArenaRank, userArena_After.ArenaRank, userArena_Before.ArenaRate, userArena_After.ArenaRate, () => {
                         self_rankpoint_changed_value = (int)battleEndResult.Result.RateChanges;
                    }));
                } else {
                    // ログがない場合はそのままデータに入っている行数値を表示
                    int userArena_rate = GameManager.getInstance.user.userBaseInfo.arenaRate;
                    // Fallback path: the displayed rate is userBaseInfo.arenaRate, while the rank
                    // is looked up in master data from the category-100 arena entry's own rate,
                    // defaulting to rank 1 when no master row matches.
                    UserArenaInfo userArenaInfo = GameManager.getInstance.user.userBaseInfo.arenaInfo(arena_category);
                    var masterArenaRankInfo = GameManager.getInstance.master.GetArenaRankInfo(userArenaInfo.ArenaRate);
                    int userArena_rank = masterArenaRankInfo == null ? 1 : masterArenaRankInfo.arena_rank;
                    InitUserArenaView(userArena_rate, userArena_rank);
                    // With no before/after pair the change is shown at once, without animation.
                    self_rankpoint_changed_value = (int)battleEndResult.Result.RateChanges;
                }

                // もしアイテム情報があったら追加する
                if (battleEndResult.RewardInfo != null &&
                    battleEndResult.RewardInfo.Count > 0) {

                    // ランクが変わった場合にランクアップ用アニメーションが終了を待つ
                    if (userArena_Before != null && userArena_After != null && userArena_After.ArenaRank > userArena_Before.ArenaRank) {
                        // Lets the rank-up effect finish before the rewards slide in, then hides
                        // the rank image so it does not sit over them.
                        yield return new WaitForSeconds(_rewardItemAnim_waitRankupAnimTime);
                        m_imge_rankUp.enabled = false;
                    }
                    // The reward panel is activated only here, after being hidden at the start, so
                    // it never shows when there are no rewards.
                    _dropItemAnimParent.gameObject.SetActive(true);
                    yield return ShowRewardItemAnimationCR(battleEndResult);
                }
            }
            // Reached on every path through the coroutine, including when the user is null or
            // there are no rewards.
            isShowAnimation = false;
            m_btn_goNext.enabled = true;

        }

        /// <summary>
        /// Draws the gauge without animation. The range runs from the current rank's min_rate to
        /// the next rank's min_rate; when there is no next rank it uses the current rank's own
        /// min_rate and max_rate, and when only the next rank exists it uses that rank's range.
        /// </summary>
        public void InitUserArenaView(int arenaRate, int arenaRank) {

            MasterArenaRankInfo masterArenaRankInfo_current = GameManager.getInstance.master.GetArenaRankInfoByRank(arenaRank);
            MasterArenaRankInfo masterArenaRankInfo_next = GameManager.getInstance.master.GetArenaRankInfoByRank(arenaRank + 1); ;

            m_text_self_rank_name.text = masterArenaRankInfo_current == null ? string.Empty : masterArenaRankInfo_current.name;
            // "{0:#,0}" prints the integer with group separators and no decimals, e.g. 12345
            // becomes "12,345" under an English culture.
            m_text_self_rankpoint.text = "" + string.Format("{0:#,0}", arenaRate);
            self_rankpoint_changed_value = 0;

            float arenaRate_Min = 0;
            float arenaRate_Max = 0;
            float arenaRate_Len = 1;
            float arenaRate_dif = 0;
            float arenaRate_now = 0;
            if (masterArenaRankInfo_current == null && masterArenaRankInfo_next == null) {
                arenaRate_Min = 0;
                arenaRate_Max = 0;
            }
            if (masterArenaRankInfo_current != null && masterArenaRankInfo_next == null) {
                arenaRate_Min = masterArenaRankInfo_current.min_rate;
                // 次の行数値で感覚をとる
                arenaRate_Max = masterArenaRankInfo_current.max_rate;
            } else if (masterArenaRankInfo_current == null && masterArenaRankInfo_next != null) {
                arenaRate_Min = masterArenaRankInfo_next.min_rate;
                // 次の行数値で感覚をとる
                arenaRate_Max = masterArenaRankInfo_next.max_rate;
            } else {
                arenaRate_Min = masterArenaRankInfo_current.min_rate;
                // 次の行数値で感覚をとる
                arenaRate_Max = masterArenaRankInfo_next.min_rate;
            }

            // Example: rank min 1000, next rank min 1500, rate 1200 gives a length of 500, 300
            // points still needed, 200 points into the rank, and a slider value of 0.4.
            arenaRate_Len = (arenaRate_Max - arenaRate_Min);
            // Clamping keeps the remaining points between 0 and the range length, so a rate
            // already at or past the next rank shows 0 remaining.
            arenaRate_dif = Mathf.Clamp((arenaRate_Max - arenaRate), 0, arenaRate_Len); // もしランクアップしたらこれはゼロになります
            arenaRate_now = Mathf.Clamp(arenaRate - arenaRate_Min, 0, arenaRate_Len);

            float percentage = (1.0f * arenaRate_now) / arenaRate_Len;  //今のランクの何％かを計算する 

            m_slider_self_rankpoint_toNextLevel.value = percentage; //ゲージの増減処理
            // The labels show the raw float bounds, and the remaining-points text uses the same
            // grouped format as the rank point.
            m_text_self_rankpoint_toNextLevel_start.text = "" + arenaRate_Min;
            m_text_self_rankpoint_toNextLevel_end.text = "" + arenaRate_Max;
            m_text_self_rankpoint_toNextLevel.text = "" + string.Format("{0:#,0}", arenaRate_dif);
        }

        // 対人戦アイコンの画像取得
        public IEnumerator LoadHeroIcon(Image imgRef, int rivalHeroID, bool isAwaken) {
            // Awakened heroes use the awakened icon category; the hero ID string is the image key
            // in both categories.
            UIResourceStorage.ImageResourceCategory charaIconCategory = isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaIcon : UIResourceStorage.ImageResourceCategory.CharaIcon;

            //一枚目のカードイラストをロード
            bool cardLoaded = false;
            // loadImage reports completion through a callback, so the coroutine checks the flag
            // once per frame until it is set.
            UIResourceStorage.getInstance().loadImage(rivalHeroID.ToString(), charaIconCategory, () => {
                cardLoaded = true;
            });
            while (!cardLoaded) {
                yield return null;
            }

            // If the storage has no image for the key, the Image keeps whatever sprite and
            // material it already had.
            ImageContainer _image = UIResourceStorage.getInstance().getImage(rivalHeroID.ToString(), charaIconCategory);
            if (_image != null) {
                imgRef.sprite = _image.sprite;
                imgRef.material = _image.material;
            }
        }
        /// <summary>
        /// Falls back to the self icon's current sprite when the battle resource manager has no
        /// icon for the hero.
        /// </summary>
        public UnityEngine.Sprite GetCharacterIcon(int HeroID, bool isAwaken) {
            //画像取得
            Sprite img = GameManager.getInstance.battleManager.resourceManager.getCharaIconImage(HeroID.ToString(), isAwaken);
            if (img == null) {
                return m_text_self_icon.sprite;
            }
            return img;
        }
        /// <summary>
        /// Same fallback as GetCharacterIcon, for the material instead of the sprite.
        /// </summary>
        public Material GetCharacterIconMat(int HeroID, bool isAwaken) {
            //画像取得
            Material img = GameManager.getInstance.battleManager.resourceManager.getCharaIconMaterial(HeroID.ToString(), isAwaken);
            if (img == null) {
                return m_text_self_icon.material;
            }
            return img;
        }
        public MasterArenaRankInfo GetArenaRankInfoByRank(int arena_rank) {
            return GameManager.getInstance.master.GetArenaRankInfoByRank(arena_rank);
        }
        /// <summary>
        /// Animates the gauge rank by rank from the old rate to the new one. It waits for the
        /// dialog's show animation, pauses one second, then collects master rows for every rank
        /// from before to after, inclusive. The ranks are collected upward only when the rank
        /// rises; otherwise, including an unchanged rank, they are collected downward. Ranks
        /// without a master row are left out.
        /// </summary>
        public IEnumerator PlayUserArenaRateUpAnimationCR(int arenaRank_before, int arenaRank_after, int arenaRate_before, int arenaRate_after, Action onComplete = null) {
            while (!isAnimShowComplete) {
                yield return null;
            }

            yield return new WaitForSeconds(1.0f);
            List<MasterArenaRankInfo> animData_arenaRankInfos = new List<MasterArenaRankInfo>();
            bool isRateUp = (arenaRank_after > arenaRank_before);
            if (isRateUp) {
                for (int tmp_rank = arenaRank_before; tmp_rank <= arenaRank_after; tmp_rank++) {
                    MasterArenaRankInfo masterRankInfo = GetArenaRankInfoByRank(tmp_rank);
                    if (masterRankInfo != null) {
                        animData_arenaRankInfos.Add(masterRankInfo);
                    }
                }
            } else {
                for (int tmp_rank = arenaRank_before; tmp_rank >= arenaRank_after; tmp_rank--) {
                    MasterArenaRankInfo masterRankInfo = GetArenaRankInfoByRank(tmp_rank);
                    if (masterRankInfo != null) {
                        animData_arenaRankInfos.Add(masterRankInfo);
                    }
                }
            }

            // Each collected rank is one gauge segment whose range is its min_rate up to the next
            // rank's min_rate, or up to its own max_rate when there is no next rank.
            for (int i = 0; i < animData_arenaRankInfos.Count; i++) {
                MasterArenaRankInfo tmp_arenaInfo = animData_arenaRankInfos[i];
                MasterArenaRankInfo tmp_arenaInfo_next = GetArenaRankInfoByRank(tmp_arenaInfo.arena_rank + 1);

                //ランクも変えてやる
                m_text_self_rank_name.text = tmp_arenaInfo.name;
                //ランクが変わったらランクによって必要なポイント量が変わるのでそのままシークバーの最大値・最小値を変える
                int tmp_arenaInfo_min_rate = tmp_arenaInfo.min_rate;
                int tmp_arenaInfo_max_rate = tmp_arenaInfo.max_rate;
                if (tmp_arenaInfo_next != null) {
                    tmp_arenaInfo_max_rate = tmp_arenaInfo_next.min_rate;
                }

                int tmp_areanRate_before = tmp_arenaInfo_min_rate;
                int tmp_areanRate_after = tmp_arenaInfo_max_rate;

                // Example rise: rank 1 at 950 to rank 2 at 1100, with rank minimums 500, 1000 and
                // 2000. Segment 0 runs from 950 to 1000, reaches the boundary and plays the
                // rank-up effect. Segment 1 runs from 1000 to 1100 and stops short of 2000, so no
                // effect is played.
                if (isRateUp) {
                    // 上昇時
                    // 最初のループでは開始行数はきっても切っても表示対象が事前の行数値になるようにキープさせる
                    if (i == 0) {
                        // The clamp only lifts negative rates to zero; the value can still lie
                        // outside the segment's range, and the percentage clamp further down
                        // absorbs that.
                        tmp_areanRate_before = Mathf.Clamp(arenaRate_before, 0, int.MaxValue);
                    }
                    // 最後のループでは終了行数はきっても切っても表示対象が終了の行数値になるようにキープさせる
                    if (i == (animData_arenaRankInfos.Count - 1)) {
                        tmp_areanRate_after = Mathf.Clamp(arenaRate_after, 0, int.MaxValue);
                    }
                } else {
                    // 減少時
                    // 最初のループでは開始行数はきっても切っても表示対象が事前の行数値になるようにキープさせる
                    if (i == 0) {
                        // On the downward path the start and end arguments are stored low-to-high,
                        // and PlayResultAnimation_ArenaRateUp swaps them so the gauge moves
                        // downward. When the rank is unchanged but the rate rose, this path
                        // receives the values reversed; the change fraction then clamps to 0, the
                        // minimum time is used, and the swap makes the gauge move up.
                        tmp_areanRate_after = Mathf.Clamp(arenaRate_before, 0, int.MaxValue);
                    }
                    // 最後のループでは終了行数はきっても切っても表示対象が終了の行数値になるようにキープさせる
                    if (i == (animData_arenaRankInfos.Count - 1)) {
                        tmp_areanRate_before = Mathf.Clamp(arenaRate_after, 0, int.MaxValue);
                    }
                }

                // Overall before and after rates are passed along so the change text can be
                // computed against the pre-battle rate in every segment.
                yield return PlayResultAnimation_ArenaRateUp(isRateUp, 
                arenaRate_before, 
                arenaRate_after, 
                tmp_areanRate_before, 
                tmp_areanRate_after, 
                tmp_arenaInfo_min_rate, 
                tmp_arenaInfo_max_rate, 
                m_AnimTime_rankPointUp_Min, 
                m_AnimTime_rankPointUp_Max);

                // A rising segment that ends exactly at its upper bound has crossed into the next
                // rank; the effect is skipped on the last segment, but the name still moves to the
                // next rank if one exists.
                if (isRateUp && tmp_areanRate_after == tmp_arenaInfo_max_rate) {
                    //アニメーションが次のランクの最低ランクに到着したら演出再生
                    if (i < animData_arenaRankInfos.Count - 1) {
                        yield return PlayResultAnimation_ArenaRankUp(m_AnimTime_rankUp);
                    }
                    m_text_self_rank_name.text = (tmp_arenaInfo_next != null) ? tmp_arenaInfo_next.name : tmp_arenaInfo.name;

                } else if (!isRateUp && tmp_areanRate_before == tmp_arenaInfo_min_rate) {
                    //アニメーションが次のランクの最低ランクに到着したら演出再生
                    if (i < animData_arenaRankInfos.Count - 1) {
                        // The same check for a falling segment that reaches its rank's minimum,
                        // using the rank-down sprite.
                        yield return PlayResultAnimation_ArenaRankUp(m_AnimTime_rankUp,false);
                    }
                    m_text_self_rank_name.text = tmp_arenaInfo.name;
                }
            }
            yield return null;

            // After any multi-rank run the rank image's scale and colour are reset to plain white
            // at full size.
            if (animData_arenaRankInfos.Count > 1) {
                m_imge_rankUp.transform.localScale = Vector3.one;
                m_imge_rankUp.color = Color.white;
            }
            if (onComplete != null) {
                onComplete();
            }
        }
        /// <summary>
        /// Animates one gauge segment. Start, end and change are expressed as fractions of the
        /// segment range, then clamped to 0..1. The duration grows linearly with the change
        /// fraction, e.g. range 500..1000 and 950 to 1000 gives start 0.9, end 1.0, change 0.1 and
        /// a time of 0.1 * (3 - 1) + 1 = 1.2 seconds.
        /// </summary>
        public IEnumerator PlayResultAnimation_ArenaRateUp(bool isRateUp, int userArenaRate_before, int userArenaRate_after, int animRankStartRate, int animRankEndRate, int animRankMinRate, int animRankMaxRate, float animTimePercent0, float animTimePercent100) {
            m_imge_rankUp.enabled = false;
            yield return null;

            float startPercent = (1.0f * (animRankStartRate - animRankMinRate) / (animRankMaxRate - animRankMinRate));
            float endPercent = (1.0f * (animRankEndRate - animRankMinRate) / (animRankMaxRate - animRankMinRate));
            float changePercent = (1.0f * (animRankEndRate - animRankStartRate) / (animRankMaxRate - animRankMinRate));

            //値を制限
            startPercent = Mathf.Min(Mathf.Max(startPercent, 0), 1);
            endPercent = Mathf.Min(Mathf.Max(endPercent, 0), 1);
            changePercent = Mathf.Min(Mathf.Max(changePercent, 0), 1);

            float animTime = ((changePercent) * (animTimePercent100 - animTimePercent0)) + animTimePercent0;

            //移動範囲が違う
            if (isRateUp) {
                //maxにくるまでアニメ
            } else {
                // ランクポイントが下がる場合は値を入れ替えて同じアニメーションのロジックを適応する
                float tmpPercent = startPercent;
                // For a decrease, swapping the fractions makes the tween run from the higher value
                // down to the lower one.
                startPercent = endPercent;
                endPercent = tmpPercent;
            }

            m_slider_self_rankpoint_toNextLevel.value = startPercent;  //ゲージの開始位置

            m_text_self_rankpoint_toNextLevel_start.text = "" + animRankMinRate;
            m_text_self_rankpoint_toNextLevel_end.text = "" + animRankMaxRate;
            // The remaining-points text starts from animRankStartRate before the tween takes over.
            m_text_self_rankpoint_toNextLevel.text = "" + string.Format("{0:#,0}", animRankMaxRate - animRankStartRate);
            self_rankpoint_changed_value = 0;
            // Each tween update converts the fraction back to a rounded rate, e.g. 0.95 of
            // 500..1000 gives 975, which is 25 points to go and, against a pre-battle rate of 950,
            // a change of "+25".
            LeanTween.value(startPercent, endPercent, animTime).setOnUpdate((float animPercent) => {
                m_slider_self_rankpoint_toNextLevel.value = animPercent; //ゲージの増減処理
                int rate_now = Mathf.RoundToInt(animRankMinRate + (animRankMaxRate - animRankMinRate) * animPercent);
                int rate_dif = animRankMaxRate - rate_now;
                m_text_self_rankpoint_toNextLevel.text = "" + string.Format("{0:#,0}", rate_dif);
                self_rankpoint_changed_value = (rate_now - userArenaRate_before) ;
            }).setOnComplete((object animPercent) => {
                // On completion the values snap to the exact segment end, so the rounding during
                // the tween cannot leave the texts off by one. A rise ends at animRankEndRate; a
                // fall ends at animRankStartRate, which is the lower value.
                if (isRateUp) {
                    m_slider_self_rankpoint_toNextLevel.value = endPercent; //ゲージの増減処理
                    self_rankpoint_changed_value = (animRankEndRate - userArenaRate_before);
                    int rate_dif = animRankMaxRate - animRankEndRate;
                    m_text_self_rankpoint_toNextLevel.text = "" + string.Format("{0:#,0}", rate_dif);
                } else {
                    m_slider_self_rankpoint_toNextLevel.value = endPercent; //ゲージの増減処理
                    self_rankpoint_changed_value = (animRankStartRate - userArenaRate_before);
                    int rate_dif = animRankMaxRate - animRankStartRate;
                    m_text_self_rankpoint_toNextLevel.text = "" + string.Format("{0:#,0}", rate_dif);
                }
            });

            // The coroutine waits for the tween's duration rather than its completion callback,
            // then waits one more frame before the next segment starts.
            yield return new WaitForSeconds(animTime);
            yield return null;

        }

        /// <summary>
        /// Plays the rank-up or rank-down image effect. Scale and alpha are set from the curves at
        /// 0 before the image is shown, then driven by a 0 to 1 tween. The sound effect plays at 15
        /// percent of the duration, e.g. 0.3 seconds into a 2 second effect, and the image is
        /// hidden once the full time plus a frame has passed.
        /// </summary>
        public IEnumerator PlayResultAnimation_ArenaRankUp(float animTime, bool isRankUp = true) {
            m_imge_rankUp.transform.localScale = Vector3.one * m_animCurve_imge_scale_rankUp.Evaluate(0);
            m_imge_rankUp.color = new Color(1, 1, 1, m_animCurve_imge_alpha_rankUp.Evaluate(0));
            m_imge_rankUp.sprite = isRankUp ? m_sprite_rankUp : m_sprite_rankDown;
            m_imge_rankUp.enabled = true;
            yield return null;

            LeanTween.value(0, 1, animTime).setOnUpdate((float rate) => {
                // The null check uses Unity's overloaded comparison, so the tween stops touching
                // the image once it has been destroyed.
                if (m_imge_rankUp != null) {
                    m_imge_rankUp.transform.localScale = Vector3.one * m_animCurve_imge_scale_rankUp.Evaluate(rate);
                    m_imge_rankUp.color = new Color(1, 1, 1, m_animCurve_imge_alpha_rankUp.Evaluate(rate));
                }
            });
            yield return new WaitForSeconds(0.15f * animTime);

            SoundManager.getInstance.playSE("SE_BTL_GEKIHA", -1);

            yield return new WaitForSeconds(0.85f * animTime);
            yield return null;

            m_imge_rankUp.enabled = false;
        }

        #endregion


        #region  REWARD_DROP_ITEM
        /// <summary>
        /// Builds the reward list from the end message. Only FirstClear and BattleClear entries are
        /// used, and only the first entry of each type; later duplicates and other types are
        /// ignored. The returned list follows the message order, while the icons are created
        /// FirstClear first. Icons are instantiated here as a side effect.
        /// </summary>
        public List<UIBattleResultController.RewardDatas> InitRewardItemList(PvPBattleEndRcvMessage message) {
            List<UIBattleResultController.RewardDatas> _waku_datas = new List<UIBattleResultController.RewardDatas>();

            Dictionary<PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType, List<UIBattleResultController.RewardDatas>> _rewards
                = new Dictionary<PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType, List<UIBattleResultController.RewardDatas>>();

            List<PvPBattleEndRcvMessage.RewardInfoSubMessage> rewardInfo = message.RewardInfo; 

            for (int i = 0; i < rewardInfo.Count; i++) {
                switch ((PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType)rewardInfo[i].RewardType) {
                    //初回報酬
                    case PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.FirstClear:
                        if (!_rewards.ContainsKey(PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.FirstClear)) {
                            _rewards.Add(PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.FirstClear, new List<UIBattleResultController.RewardDatas>());
                            // The empty list just added is replaced at once by the converted
                            // rewards.
                            _rewards[PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.FirstClear] = ConvertRewardData(rewardInfo[i].Reward);
                            _waku_datas.AddRange(_rewards[PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.FirstClear]);
                        }
                        break;
                    case PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.BattleClear:
                        {
                            if (!_rewards.ContainsKey(PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.BattleClear)) {
                                _rewards.Add(PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.BattleClear, new List<UIBattleResultController.RewardDatas>());
                                _rewards[PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.BattleClear] = ConvertRewardData(rewardInfo[i].Reward);
                                _waku_datas.AddRange(_rewards[PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.BattleClear]);
                            }
                            break;
                        }
                }


            }

            CreateDropItemIcon(_rewards);
            return _waku_datas;
        }



        // ドロップ品表示アニメーション処理
        public IEnumerator ShowRewardItemAnimationCR(PvPBattleEndRcvMessage message) {
            // Icons already exist once this returns; with zero rewards the coroutine ends and the
            // panel stays where it was.
            List<UIBattleResultController.RewardDatas> rewardDatas = InitRewardItemList(message);
            if (rewardDatas.Count == 0) {
                yield break;
            }

            RectTransform animRectTrans = _dropItemAnimParent.GetComponent<RectTransform>();
            // The panel is reset to the start position before each slide-in.
            animRectTrans.anchoredPosition = _rewardItemAnim_startPos;

            // 出現アニメ
            LeanTween.value(animRectTrans.gameObject, 0, 1, _rewardItemAnim_showTime)
                .setOnComplete(() => { })
                .setOnUpdate((float value) => {
                    // The tween is attached to the panel's GameObject and moves it linearly from
                    // the start position to the end position.
                    animRectTrans.anchoredPosition = Vector2.Lerp(_rewardItemAnim_startPos, _rewardItemAnim_endPos, value);
                });

            yield return new WaitForSeconds(_rewardItemAnim_showTime);

            // 表示枠を超えていたら右までアニメ
            if (rewardDatas.Count > Visible_DropItem_Count_Max) {
                // Scroll time is proportional to the overflow: the base time covers one full
                // screen of five items.
                float rewardItemAnim_scrollForwardTimePlus = (_rewardItemAnim_scrollForwardTime * (rewardDatas.Count - Visible_DropItem_Count_Max)) / Visible_DropItem_Count_Max;

                LeanTween.value(animRectTrans.gameObject, 0, 1, rewardItemAnim_scrollForwardTimePlus)
                    .setOnComplete(() => { })
                    .setOnUpdate((float value) => {
                        // Moving the horizontal scrollbar from 0 to 1 scrolls the content from one
                        // end to the other.
                        _dropItemScrollRect.horizontalScrollbar.value = value;
                    });

                yield return new WaitForSeconds(rewardItemAnim_scrollForwardTimePlus);

                // 右まで動いた後はなくなるまでちょっと待ってから
                yield return new WaitForSeconds(_rewardItemAnim_waitConfirmTime);

                // なくなったら左に戻す
                LeanTween.value(animRectTrans.gameObject, 1, 0, _rewardItemAnim_scrollBackTime)
                .setOnComplete(() => { })
                .setOnUpdate((float value) => {
                    // Returns the scrollbar to 0, the starting end, so the first items are visible
                    // again.
                    _dropItemScrollRect.horizontalScrollbar.value = value;
                });



                yield return new WaitForSeconds(_rewardItemAnim_scrollBackTime);
            }
        }

        /// <summary>
        /// Creates icons under _dropItemContents, FirstClear rewards first and then BattleClear
        /// rewards, each at the reduced drop scale.
        /// </summary>
        public void CreateDropItemIcon(Dictionary<PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType, List<UIBattleResultController.RewardDatas>> _rewards) {
            List<UIBattleResultController.RewardDatas> _waku_datas;
            // 初回報酬表示
            if (_rewards.ContainsKey(PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.FirstClear)) {
                _waku_datas = _rewards[PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.FirstClear];
                for (int i = 0; i < _waku_datas.Count; i++) {
                    CreateIcon(_dropItemContents, _waku_datas[i].masterID, GetItemCategory(_waku_datas[i]), _waku_datas[i].num, true);
                }
            }

            // バトル報酬表示
            if (_rewards.ContainsKey(PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.BattleClear)) {
                _waku_datas = _rewards[PvPBattleEndRcvMessage.RewardInfoSubMessage.ResultRewardType.BattleClear];
                for (int i = 0; i < _waku_datas.Count; i++) {
                    CreateIcon(_dropItemContents, _waku_datas[i].masterID, GetItemCategory(_waku_datas[i]), _waku_datas[i].num, true);
                }
            }
        }

        /// <summary>
        /// Flattens every reward message into display entries, per message in this order: items,
        /// heroes, equipment, souls. Items and souls keep their counts, heroes and equipment count
        /// as 1, and only items carry an item category.
        /// </summary>
        public static List<UIBattleResultController.RewardDatas> ConvertRewardData(List<RewardSubMessage> rewardInfos) {
            List<UIBattleResultController.RewardDatas> list = new List<UIBattleResultController.RewardDatas>();

            foreach (RewardSubMessage info in rewardInfos) {

                for (int i = 0; i < info.UserItem.Count; i++) {
                    UIBattleResultController.RewardDatas data = new UIBattleResultController.RewardDatas();
                    data.type = UIBattleResultController.ResultRewardKind.Item;
                    data.masterID = info.UserItem[i].ItemID;
                    data.itemCategory = (ITEMCATEGORY)info.UserItem[i].ItemCategory;
                    data.num = info.UserItem[i].Num;
                    list.Add(data);
                }
                for (int i = 0; i < info.UserHero.Count; i++) {
                    UIBattleResultController.RewardDatas data = new UIBattleResultController.RewardDatas();
                    data.type = UIBattleResultController.ResultRewardKind.Hero;
                    // The hero ID is numeric here and converted to a string so every entry uses a
                    // string master ID.
                    data.masterID = info.UserHero[i].HeroID.ToString();
                    data.num = 1;
                    list.Add(data);
                }
                for (int i = 0; i < info.UserEquipment.Count; i++) {
                    UIBattleResultController.RewardDatas data = new UIBattleResultController.RewardDatas();
                    data.type = UIBattleResultController.ResultRewardKind.Equip;
                    data.masterID = info.UserEquipment[i].EquipmentID;
                    data.num = 1;
                    list.Add(data);
                }
                for (int i = 0; i < info.UserSoul.Count; i++) {
                    UIBattleResultController.RewardDatas data = new UIBattleResultController.RewardDatas();
                    data.type = UIBattleResultController.ResultRewardKind.Soul;
                    data.masterID = info.UserSoul[i].HeroID;
                    data.num = info.UserSoul[i].Num;
                    list.Add(data);
                }
            }

            return list;
        }
        /// <summary>
        /// Maps the reward kind to the category that CreateIcon and GetCreatedIcon expect; items
        /// return their own stored category, and any other kind falls back to NOTHING.
        /// </summary>
        public ITEMCATEGORY GetItemCategory(UIBattleResultController.RewardDatas data) {
            switch (data.type) {
                case UIBattleResultController.ResultRewardKind.Hero:
                    return ITEMCATEGORY.HERO;

                case UIBattleResultController.ResultRewardKind.Equip:
                    return ITEMCATEGORY.EQUIPMENT;

                case UIBattleResultController.ResultRewardKind.Soul:
                    return ITEMCATEGORY.SOUL;

                case UIBattleResultController.ResultRewardKind.Item:
                    return data.itemCategory;

                default:
                    break;
            }
            return ITEMCATEGORY.NOTHING;
        }

        /// <summary>
        /// ボックスのアイコン生成
        /// </summary>
        public void CreateIcon(GameObject parent, string id, ITEMCATEGORY itemCategory, int num, bool scaleChange_Drop = false) {

            // SetParent with worldPositionStays false keeps the prefab's local layout, and the
            // icon is then placed at the parent's origin.
            GameObject createdObj = GetCreatedIcon(itemCategory);
            GameObject icon = Instantiate(createdObj);

            //親に指定したオブジェクトの子にする
            icon.transform.SetParent(parent.transform, false);
            icon.transform.localPosition = new Vector3(0f, 0f, 0f);

            switch (itemCategory) {
                case ITEMCATEGORY.HERO:
                    {
                        UIHeroIcon heroIcon = icon.GetComponent<UIHeroIcon>();
                        // The loader receives a check that reports whether this icon instance
                        // still exists; after Destroy, Unity's overloaded comparison makes icon !=
                        // null false.
                        heroIcon.LoadSetIconImage(id, false, () => { return icon != null; });
                        // Reward hero icons are display-only: no button, selection frame, cost,
                        // job icon or level text, and no count.
                        heroIcon.enableButton(false);
                        heroIcon.SetActive_SelectFrame(false);
                        heroIcon.SetActive_CostIcon(false);
                        heroIcon.SetActive_JobIcon(false);
                        heroIcon.SetLevelText(string.Empty);
                    }
                    break;
                case ITEMCATEGORY.SOUL:
                    {
                        // Soul icons are also display-only, and the reward count is not shown on
                        // them.
                        UISoulIcon soulIcon = icon.GetComponent<UISoulIcon>();
                        soulIcon.LoadSetIconImage(id, () => { return icon != null; });
                        soulIcon.SetActive_SelectedObj(false);
                        soulIcon.SetEnableButton(false);
                    }
                    break;
                default:
                    {
                        //アイテム
                        UIItemIcon curr = icon.GetComponent<UIItemIcon>();
                        // Every other category, equipment included, uses the item icon, which is
                        // the only kind that shows the reward count.
                        curr.LoadSetIconImage(id, itemCategory, () => { return icon != null; });
                        curr.SetItemCount(num);
                    }
                    break;
            }
            // Scaling is done after setup so it overrides the prefab's own scale.
            if (scaleChange_Drop) {
                icon.transform.localScale = new Vector3(dropItemScale, dropItemScale, dropItemScale);
            }

        }

        /// <summary>
        /// 該当カテゴリのアイコンを返却
        /// </summary>
        public GameObject GetCreatedIcon(ITEMCATEGORY itemCategory) {

            // Only HERO and SOUL have their own prefabs; every other category, including EQUIPMENT
            // and NOTHING, uses the item prefab.
            switch (itemCategory) {
                case ITEMCATEGORY.HERO:
                    return _heroIconPref;
                case ITEMCATEGORY.SOUL:
                    return _soulIconPref;
                default:
                    return _itemIconPref;
            }
        }
        #endregion
    }
}
