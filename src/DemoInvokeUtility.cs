/*
 * Collects before-and-after player data around a server exchange, then plays the matching rank,
 * blacksmith, facility, new-hero, synthesis, present and awakening demos. Each DemoKind moves
 * through DiffState in m_dicDiffStates. A request method marks it Requested, and takeSnapshot
 * records the current values. setCommunication marks the exchange as running, and
 * communicationCompleted reads the new values and computes the difference. invokeDemoes waits
 * until every kind has settled, then plays and resets each ready one. takeSnapshot,
 * setCommunication and communicationCompleted each act only on kinds left in the state the step
 * before produces, so callers must keep that order.
 */
using System.Collections;
using UnityEngine.Events;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Lambda
{
    /// <summary>
    /// One instance tracks every DemoKind at once. The kinds advance independently, so a failed
    /// kind does not stop the others from playing.
    /// </summary>
    public class DemoInvokeUtility
    {
        ///<summary>
        /// デモの種類
        ///</summary>
        public enum DemoKind
        {
            /// <summary>
            /// Declaration order is not play order: invokeDemoes plays RankUp, BlacksmithLevelUp,
            /// NewHero, FacilityLevelUp, HeroSynthesis, HeroPresent, then HeroAwakening.
            /// </summary>
            RankUp,
            FacilityLevelUp,
            BlacksmithLevelUp,
            NewHero,
            HeroSynthesis,
            HeroPresent,
            HeroAwakening,
        }

        ///<summary>
        /// デモの状態
        ///</summary>
        private enum DiffState
        {
            /// <summary>
            /// The order of these members matters, because IsWaitState compares them with
            /// less-than.
            /// </summary>
            Nothing,
            Requested,
            LocalDataAcquired,
            InCommunication,
            InReady,
            /// <summary>
            /// requestDemo and requestHeroAwaking only act from Nothing, so they leave a Failed
            /// kind alone. It stays Failed until clearRequests runs, or until requestHeroSynthesis
            /// or requestHeroPresent overwrites it.
            /// </summary>
            Failed = 99, 
           
        }

        private class DiffInt    // 差分取得の際に使用する、int型の変数を扱うクラス
        {
            /// <summary>
            /// Shared by the rank and blacksmith differences, so for the blacksmith these fields
            /// hold levels. An instance is created only when the value rose.
            /// </summary>
            public int beforeRank;
            public int afterRank;
        }

        /// <summary>
        /// One facility whose level changed during the exchange. facilityId is looked up in
        /// m_dicFacilityAnimationType to choose the animation.
        /// </summary>
        private class DiffFacilityLevel
        {
            public string facilityId = string.Empty;
            public int beforeFacilityLevel;
            public int afterFacilityLevel;
        }
        

        ///<summary>進化の差分</summary>
        private class DiffHeroAwakening
        {
            public long targetHeroId;                   // 進化前のヒーローguid
            public long materialHeroId;                 // 素材ヒーローguid
            /// <summary>
            /// takeHeroAwakingSnapshot fills beforeTargetHero and materialHero, and
            /// takeHeroAwakingDiff fills afterTargetHero. All three are set only once the kind
            /// reaches InReady.
            /// </summary>
            public HeroInfo beforeTargetHero = null;    // 進化前のヒーロ情報
            public HeroInfo materialHero = null;        // 素材ヒーロ情報
            public HeroInfo afterTargetHero = null;     // 進化後のヒーロ情報
        }



        /// <summary>
        /// Facility ids that have a level-up animation. A changed facility whose id is not a key
        /// here is skipped without a demo in invokeDemoes.
        /// </summary>
        private Dictionary<string, FacilityLevelUpDemo.LevelUpAnimationType> m_dicFacilityAnimationType;
        /// <summary>
        /// Holds one entry for every DemoKind. The indexer reads throughout this class assume
        /// clearRequests has filled in all seven keys.
        /// </summary>
        private Dictionary<DemoKind, DiffState> m_dicDiffStates;      // 演出の状態を管理するList


        private int m_beforeRank;                                     // 演出リクエスト前の情報を一時期ぶしておくもの
        private List<FacilityInfo> m_beforeFacility;                  // 演出リクエスト前の情報を一時期ぶしておくもの
        private int m_beforeBlacksmithLevel;                          // 演出リクエスト前の情報を一時期ぶしておくもの
        private List<string> m_beforeHasHeroes;                       // 演出リクエスト前の情報を一時期ぶしておくもの


        /// <summary>
        /// Stored as returned by getHero, with no deepCopy, unlike the synthesis and awakening
        /// heroes.
        /// </summary>
        private HeroInfo m_presentHero;                               // プレゼント演出リクエスト時のみ使用
        /// <summary>
        /// Set by requestHeroSynthesis, then replaced by takeHeroSynthesisSnapshot with the result
        /// of deepCopy, so during the demo it holds the pre-synthesis hero.
        /// </summary>
        private HeroInfo m_synthesisHero;                             // 合成演出リクエスト時のみ使用


        private DiffInt m_diffRank;                                   // diffが必要なもの
        private List<DiffFacilityLevel> m_diffFacilityLevel;          // diffが必要なもの
        private DiffInt m_diffBlacksmithLevel;                        // diffが必要なもの
        private List<string> m_diffHasHeroes;                         // diffが必要なもの

        private DiffHeroAwakening m_diffHeroAwakening;                      // 進化の差分

        /// <summary>
        /// The post-exchange result of deepCopy for the same guid. SynthesisDemo receives it
        /// together with m_synthesisHero.
        /// </summary>
        private HeroInfo m_diffSynthesisHero;                         // 合成前後差分ヒーロー情報 

        /// <summary>
        /// clearRequests does not touch this flag, so the last value set applies to later synthesis
        /// demos until setBigSuccessFlg is called again.
        /// </summary>
        private bool m_isBigSuccess;

        public DemoInvokeUtility()
        {
            m_dicFacilityAnimationType = new Dictionary<string, FacilityLevelUpDemo.LevelUpAnimationType>()
            {
                { "1", FacilityLevelUpDemo.LevelUpAnimationType.Market },
                { "2", FacilityLevelUpDemo.LevelUpAnimationType.Field }
            };

            // Creates m_dicDiffStates with every key at Nothing. Without this call, every state
            // lookup by key would throw KeyNotFoundException.
            clearRequests();
        }

        ///<summary>
        /// 大成功フラグの格納
        ///</summary>
        public void setBigSuccessFlg(bool isBigSuccess)
        {
            m_isBigSuccess = isBigSuccess;
        }

        ///<summary>
        /// 演出をリクエストする
        ///</summary>
        public void requestDemo(DemoKind kind)
        {
            switch (kind)
            {
                // Marking these Failed also means invokeDemoes will not wait on them and will not
                // play them.
                case DemoKind.HeroPresent:
                case DemoKind.HeroAwakening:
                    // 個別リクエスト関数からしか行えない
                    m_dicDiffStates[kind] = DiffState.Failed;
                    break;

                default:
                    // Only a kind at Nothing moves to Requested, so a duplicate request, or one
                    // for a kind already in progress or failed, changes nothing. HeroSynthesis
                    // requested this way has no stored hero unless requestHeroSynthesis set one,
                    // and its snapshot then fails.
                    if(m_dicDiffStates[kind] == DiffState.Nothing)
                    {
                        m_dicDiffStates[kind] = DiffState.Requested;
                    }
                    break;
            }
        }

        ///<summary>
        /// リクエストをキャンセルする
        ///</summary>
        public void clearRequests()
        {
            // Replaces the whole dictionary, so a coroutine already waiting in invokeDemoes sees
            // every kind at Nothing and stops waiting.
            m_dicDiffStates = new Dictionary<DemoKind, DiffState>() {
                { DemoKind.RankUp, DiffState.Nothing },
                { DemoKind.FacilityLevelUp, DiffState.Nothing },
                { DemoKind.BlacksmithLevelUp, DiffState.Nothing },
                { DemoKind.NewHero, DiffState.Nothing },
                { DemoKind.HeroSynthesis, DiffState.Nothing },
                { DemoKind.HeroPresent, DiffState.Nothing },
                { DemoKind.HeroAwakening, DiffState.Nothing }
            };

            // Captured before and after values are dropped too, but m_isBigSuccess is kept.
            m_beforeRank = 0;
            m_beforeFacility = null;
            m_beforeBlacksmithLevel = 0;
            m_beforeHasHeroes = null;
            m_diffRank = null;
            m_diffFacilityLevel = null;
            m_diffBlacksmithLevel = null;
            m_diffHasHeroes = null;
            m_synthesisHero = null;
            m_presentHero = null;
            m_diffHeroAwakening = null;
            m_diffSynthesisHero = null;
        }

        ///<summary>
        /// スナップショットを取る
        ///</summary>
        public void takeSnapshot()
        {
            // ToList copies the Requested entries first, because the lambda writes new states into
            // m_dicDiffStates while the loop runs.
            m_dicDiffStates.Where(state => state.Value == DiffState.Requested).ToList().ForEach(kind =>
            {

                switch (kind.Key)
                {

                    case DemoKind.RankUp:
                        m_beforeRank = getRank();
                        break;

                    case DemoKind.FacilityLevelUp:
                        m_beforeFacility = getFacility();
                        break;

                    case DemoKind.BlacksmithLevelUp:
                        m_beforeBlacksmithLevel = getBlacksmithLevel();
                        break;

                    case DemoKind.NewHero:
                        m_beforeHasHeroes = getHasHeroes();
                        break;

                    // These two helpers set their own next state, LocalDataAcquired or Failed, so
                    // return skips the shared update below.
                    case DemoKind.HeroAwakening:
                        takeHeroAwakingSnapshot();
                        return;

                    case DemoKind.HeroSynthesis:
                        takeHeroSynthesisSnapshot();
                        return;

                    // HeroPresent lands here: it needs no snapshot and simply advances.
                    default:
                        break;
                }

                m_dicDiffStates[kind.Key] = DiffState.LocalDataAcquired;
            });
        }

        ///<summary>
        /// 状態を正常変移させる
        ///</summary>
        public void setCommunication(DemoKind kind)    // 通信開始する際に呼ぶ
        {
            // Has no effect on kinds that were not snapshotted or have already failed.
            if (m_dicDiffStates[kind] == DiffState.LocalDataAcquired)
            {
                m_dicDiffStates[kind] = DiffState.InCommunication;
            }
        }

        ///<summary>
        /// 通信が完了したタイミングで状態を遷移させる
        ///</summary>
        public void communicationCompleted(DemoKind kind)
        {
            // Ignores kinds that never reached InCommunication, so a repeated call cannot
            // recompute a diff that is already InReady.
            if (m_dicDiffStates[kind] != DiffState.InCommunication)
            {
                return;
            }

            switch (kind)
            {

                case DemoKind.RankUp:
                    takeRankDiff();
                    break;

                case DemoKind.FacilityLevelUp:
                    takeFacilityLevelDiff();
                    break;

                case DemoKind.BlacksmithLevelUp:
                    takeBlacksmithLevelDiff();
                    break;

                case DemoKind.NewHero:
                    takeHasHeroesDiff();
                    break;

                // As in takeSnapshot, these helpers end the kind at InReady or Failed themselves.
                case DemoKind.HeroAwakening:
                    takeHeroAwakingDiff();
                    return;

                case DemoKind.HeroSynthesis:
                    takeHeroSynthesisDiff();
                    return;


                // HeroPresent takes no diff and becomes InReady directly.
                default:
                    break;
            }

            m_dicDiffStates[kind] = DiffState.InReady;
        }

        ///<summary>
        /// 失敗状態に遷移させる(強制遷移)
        ///</summary>
        public void setFailedState(DemoKind kind)
        {
            // Any kind past Nothing, including one at InReady, is forced to Failed. A kind at
            // Nothing is left alone.
            if (m_dicDiffStates[kind] != DiffState.Nothing)
            {
                m_dicDiffStates[kind] = DiffState.Failed;
            }
        }

        /// <summary>
        /// 演出を行う
        /// </summary>
        /// <returns></returns>
        public IEnumerator invokeDemoes(Action animationEndCallback = null, Action animationStartCallback = null)
        {

            DIULogG("In Demo Start");

            // The coroutine yields one frame at a time until every kind is Nothing, InReady or
            // Failed.
            while (m_dicDiffStates.Any(diffState => IsWaitState(diffState.Value)))
            {
                yield return null;
            }

            DIULogG("Communication Completed");

            // The image loads in this block are started without waiting on them. The demo sections
            // below wait on their own load callbacks before playing.
            if (m_dicDiffStates[DemoKind.NewHero] == DiffState.InReady && m_diffHasHeroes != null)
            {
                m_diffHasHeroes.ForEach(newGetHeroId =>
                {
	                MasterCharacterInfo chara = GameManager.getInstance.master.getCharacterInfo(newGetHeroId);
	                // Characters of type HITOJITI or KUNREN get no images here and no demo in the
	                // loop below.
	                if(chara != null && chara.type != JOBTYPE.HITOJITI && chara.type != JOBTYPE.KUNREN){
		                UIResourceStorage.getInstance().loadImage(newGetHeroId, UIResourceStorage.ImageResourceCategory.CharaStandingPic);
		                UIResourceStorage.getInstance().loadImage(newGetHeroId, UIResourceStorage.ImageResourceCategory.CharaCard);
	                }
                });
            }

            if (m_dicDiffStates[DemoKind.HeroPresent] == DiffState.InReady)
            {
                if (m_presentHero != null)
                {
                    UIResourceStorage.ImageResourceCategory category = m_presentHero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCard : UIResourceStorage.ImageResourceCategory.CharaCard;
                    UIResourceStorage.getInstance().loadImage(m_presentHero.id, category);
                }
                else
                {
                    // A present request with no stored hero is failed here, so the present section
                    // below is skipped.
                    m_dicDiffStates[DemoKind.HeroPresent] = DiffState.Failed;
                }
            }

            // UI画像読み込み
            if (m_dicDiffStates[DemoKind.HeroAwakening] == DiffState.InReady)
            {
                // These heroes are read without null checks. The kind reaches InReady only after
                // takeHeroAwakingSnapshot and takeHeroAwakingDiff have set all three.
                UIResourceStorage.getInstance().loadImage(m_diffHeroAwakening.beforeTargetHero.id, UIResourceStorage.ImageResourceCategory.CharaCard);
                UIResourceStorage.getInstance().loadImage(m_diffHeroAwakening.materialHero.id, UIResourceStorage.ImageResourceCategory.CharaCard);
                // 進化を行うヒーローが進化して手に入る場合
                if( m_diffHeroAwakening.afterTargetHero.isAwaken == true ){
                    UIResourceStorage.getInstance().loadImage(m_diffHeroAwakening.afterTargetHero.id, UIResourceStorage.ImageResourceCategory.AwakenCharaCard);
                }
            }

            // Runs after the wait and the preloads and before the first demo, even when no demo is
            // ready.
            if(animationStartCallback != null){
                animationStartCallback();
            }

            if (m_dicDiffStates[DemoKind.RankUp] == DiffState.InReady)
            {
                // m_diffRank is null when the rank did not rise, and the state is still reset
                // below. Each demo reports its end through its callback, and the coroutine polls
                // the local flag once per frame.
                if (m_diffRank != null)
                {
                    bool animationPlaying = true;

                    RankUpDemo.create(m_diffRank.beforeRank, m_diffRank.afterRank, () =>
                    {
                        animationPlaying = false;
                    });

                    while (animationPlaying)
                    {
                        yield return null;
                    }
                }

                m_beforeRank = 0;
                m_diffRank = null;
                m_dicDiffStates[DemoKind.RankUp] = DiffState.Nothing;

                DIULogG("Player Level Up Animation Completed");
            }

            if (m_dicDiffStates[DemoKind.BlacksmithLevelUp] == DiffState.InReady)
            {
                if (m_diffBlacksmithLevel != null)
                {
                    bool animationPlaying = true;

                    // The blacksmith reuses FacilityLevelUpDemo with its own animation type
                    // instead of an entry in m_dicFacilityAnimationType.
                    FacilityLevelUpDemo.create(m_diffBlacksmithLevel.beforeRank, m_diffBlacksmithLevel.afterRank, FacilityLevelUpDemo.LevelUpAnimationType.Blacksmith, () =>
                    {
                        animationPlaying = false;
                    });

                    while (animationPlaying)
                    {
                        yield return null;
                    }
                }

                m_beforeBlacksmithLevel = 0;
                m_diffBlacksmithLevel = null;
                m_dicDiffStates[DemoKind.BlacksmithLevelUp] = DiffState.Nothing;

                DIULogG("Blacksmith Level Up Animation Completed");
            }

            if (m_dicDiffStates[DemoKind.NewHero] == DiffState.InReady)
            {
                if (m_diffHasHeroes != null)
                {
                    // Heroes play one after another. For each one the coroutine waits for both
                    // images, then the character demo, then the loot box demo, then a touch.
                    foreach(string heroId in m_diffHasHeroes)
                    {
                        MasterCharacterInfo chara = GameManager.getInstance.master.getCharacterInfo(heroId);
                        if(chara != null && chara.type != JOBTYPE.HITOJITI && chara.type != JOBTYPE.KUNREN){
                            // 演出に使う画像ロード待ち
                            bool standingPicLoaded = false;
                            bool cardLoaded = false;
                            UIResourceStorage.getInstance().loadImage(chara.characterID, UIResourceStorage.ImageResourceCategory.CharaStandingPic, () =>
                            {
                                standingPicLoaded = true;
                            });
                            UIResourceStorage.getInstance().loadImage(chara.characterID, UIResourceStorage.ImageResourceCategory.CharaCard, () =>
                            {
                                cardLoaded = true;
                            });
                            // Continues only after both load callbacks have set their flags.
                            while (!standingPicLoaded || !cardLoaded)
                            {
                                yield return null;
                            }

                            // 新キャラデモ
                            bool animationPlaying = true;
                            NewCharacterDemo.create(chara, () =>
                            {
                                animationPlaying = false;
                            });

                            while (animationPlaying)
                            {
                                yield return null;
                            }
                            //ルートBOXデモ
                            animationPlaying = true;
                            
                            LootBoxGetDemo demo = null;

                            // LoadAndCreate runs as a nested coroutine. The first callback hands
                            // over the created demo and the second reports the end of its
                            // animation.
                            yield return LootBoxGetDemo.LoadAndCreate(chara.characterID, (_demo) =>
                            {
                                demo = _demo;
                            }, () =>
                            {
                                animationPlaying = false;
                            },null);

                            while (animationPlaying)
                            {
                                yield return null;
                            }

                            bool isTap = false;
                            // The loot box demo stays on screen until a touch ends or is
                            // cancelled. Only then is it destroyed and the next hero begins.
                            while (!isTap)
                            {
                                TouchUtility touch = GameManager.getInstance.touchUtility;
                                TouchInfo tinfo = touch.GetPhase ();
                                if (tinfo.state == TouchUtility.TouchState.Ended || tinfo.state == TouchUtility.TouchState.Canceled) {
                                    isTap = true;
                                    demo.destroy();
                                }else{
                                    yield return null;
                                }
                            }

                        }
                    }
                }

                m_beforeHasHeroes = null;
                m_diffHasHeroes = null;
                m_dicDiffStates[DemoKind.NewHero] = DiffState.Nothing;

                DIULogG("New Hero Get Animation Completed");
            }

            if (m_dicDiffStates[DemoKind.FacilityLevelUp] == DiffState.InReady)
            {
                // Example: facility "1" going from 3 to 4 plays the Market animation with 3 and 4.
                // A changed facility with an id outside the map plays nothing.
                if (m_diffFacilityLevel != null && m_diffFacilityLevel.Any())
                {
                    foreach (var diffFacilityLevel in m_diffFacilityLevel)
                    {
                        if (m_dicFacilityAnimationType.ContainsKey(diffFacilityLevel.facilityId))
                        {
                            bool animationPlaying = true;
                            FacilityLevelUpDemo.create(diffFacilityLevel.beforeFacilityLevel, diffFacilityLevel.afterFacilityLevel, m_dicFacilityAnimationType[diffFacilityLevel.facilityId], () =>
                            {
                                animationPlaying = false;
                            });

                            while (animationPlaying)
                            {
                                yield return null;
                            }
                        }
                    }
                }
                // The state resets even when no facility matched the map.
                m_dicDiffStates[DemoKind.FacilityLevelUp] = DiffState.Nothing;
                m_beforeFacility = null;
                m_diffFacilityLevel = null;

                DIULogG("Facility Level Up Animation Completed");
            }

            if (m_dicDiffStates[DemoKind.HeroSynthesis] == DiffState.InReady)
            {

                bool imageLoadComplete = false;
                // m_synthesisHero is the pre-synthesis copy, so the card category follows whether
                // the hero was awakened before the synthesis.
                UIResourceStorage.ImageResourceCategory category = m_synthesisHero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCard : UIResourceStorage.ImageResourceCategory.CharaCard;
                UIResourceStorage.getInstance().loadImage(m_synthesisHero.id, category, () =>
                {
                    imageLoadComplete = true;
                });
                while (!imageLoadComplete)
                {
                    yield return null;
                }

                bool animationPlaying = true;
                // The last callback reports a demo failure. It ends the wait and marks the kind
                // Failed, and the check below keeps that state instead of resetting to Nothing.
                yield return SynthesisDemo.loadAndCreate(m_isBigSuccess, m_synthesisHero, m_diffSynthesisHero, null, () =>
                {
                    animationPlaying = false;
                }, () => {
                    animationPlaying = false;
                    m_dicDiffStates[DemoKind.HeroSynthesis] = DiffState.Failed;
                });
                while (animationPlaying)
                {
                    yield return null;
                }

                if(m_dicDiffStates[DemoKind.HeroSynthesis] != DiffState.Failed)
                {
                    m_dicDiffStates[DemoKind.HeroSynthesis] = DiffState.Nothing;
                }
                
                m_synthesisHero = null;
                m_diffSynthesisHero = null;

                DIULogG("Hero SyntesisDemo Animation Completed");
            }

            if (m_dicDiffStates[DemoKind.HeroPresent] == DiffState.InReady)
            {
                bool imageLoadComplete = false;
                // m_presentHero is non-null here, because the preload step failed this kind when
                // it was null.
                UIResourceStorage.ImageResourceCategory category = m_presentHero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCard : UIResourceStorage.ImageResourceCategory.CharaCard;

                UIResourceStorage.getInstance().loadImage(m_presentHero.id, category, () =>
                {
                    imageLoadComplete = true;
                });
                while (!imageLoadComplete)
                {
                    yield return null;
                }

                bool animationPlaying = true;
                yield return PresentDemo.loadAndCreate(m_presentHero, null, () =>
                {
                    animationPlaying = false;
                }, () => {
                    animationPlaying = false;
                    m_dicDiffStates[DemoKind.HeroPresent] = DiffState.Failed;
                });
                while (animationPlaying)
                {
                    yield return null;
                }

                if (m_dicDiffStates[DemoKind.HeroPresent] != DiffState.Failed)
                {
                    m_dicDiffStates[DemoKind.HeroPresent] = DiffState.Nothing;
                }                
                
                m_presentHero = null;

                DIULogG("Hero Awakening Animation Completed");
            }

            if (m_dicDiffStates[DemoKind.HeroAwakening] == DiffState.InReady)
            {
                // Counts outstanding image loads: each load adds one before it starts and its
                // callback subtracts one. Example: two loads when the evolved hero is not
                // awakened, three when it is. The loop below waits until the count is back to 0.
                int loading_num = 0;

                // 進化描画に必要な、進化前後のヒーロー立ち絵読み込み開始
                loading_num += 1;
                UIResourceStorage.getInstance().loadImage(m_diffHeroAwakening.beforeTargetHero.id, UIResourceStorage.ImageResourceCategory.CharaCard, () => {
                    // 立ち絵の読み込みが完了したら、読み込み数を1減らす
                    loading_num -= 1;
                });

                // 進化素材までドバッと消える演出を使う場合は、素材の高画質UIも必要なので、読み込む
                loading_num += 1;
                UIResourceStorage.getInstance().loadImage(m_diffHeroAwakening.materialHero.id, UIResourceStorage.ImageResourceCategory.CharaCard, () => {
                    // 立ち絵の読み込みが完了したら、読み込み数を1減らす
                    loading_num -= 1;
                });

                // 進化を行うヒーローが進化して手に入る場合
                if (m_diffHeroAwakening.afterTargetHero.isAwaken == true)
                {

                    loading_num += 1;
                    UIResourceStorage.getInstance().loadImage(m_diffHeroAwakening.afterTargetHero.id, UIResourceStorage.ImageResourceCategory.AwakenCharaCard, () => {
                        // 立ち絵の読み込みが完了したら、読み込み数を1減らす
                        loading_num -= 1;
                    });
                }
                
                // loading_numが0になるまで処理を待つ
                while (loading_num > 0)
                {
                    yield return null;
                }


                bool animationPlaying = true;
                // 進化デモの開始処理
                yield return AwakeningDemo.loadAndCreate(m_diffHeroAwakening.beforeTargetHero, m_diffHeroAwakening.materialHero, m_diffHeroAwakening.afterTargetHero, null, () =>
                {
                    animationPlaying = false;
                }, () => {
                    animationPlaying = false;
                    m_dicDiffStates[DemoKind.HeroAwakening] = DiffState.Failed;
                });
                while (animationPlaying)
                {
                    yield return null;
                }

                if (m_dicDiffStates[DemoKind.HeroAwakening] != DiffState.Failed)
                {
                    m_dicDiffStates[DemoKind.HeroAwakening] = DiffState.Nothing;
                }

                m_diffHeroAwakening = null;
                // The kind ends at Nothing whatever the demo reported. Unlike synthesis and
                // present, a Failed mark from the failure callback is not kept.
                m_dicDiffStates[DemoKind.HeroAwakening] = DiffState.Nothing;

                DIULogG("Hero Awakening Animation Completed");
            }


            // Runs once every ready demo has finished, including when none were ready.
            if(animationEndCallback != null)
            {
                animationEndCallback();
            }
        }

        ///<summary>
        /// 通信により、状態が変更中の状態か判定する
        ///</summary>
        private bool IsWaitState(DiffState state)
        {
            // Relies on enum order: Requested (1), LocalDataAcquired (2) and InCommunication (3)
            // lie between Nothing (0) and InReady (4). Failed is 99, so it counts as settled.
            return (state != DiffState.Nothing && state < DiffState.InReady);
        }

        // プレイヤーのレベルを取得する
        private int getRank()
        {
            return GameManager.getInstance.user.level;
        }

        // ランク関連のデータ取得
        private void takeRankDiff()
        {
            // A diff exists only for a strict rise. Example: 12 before and 14 after gives a
            // 12-to-14 demo, while 14 and 14, or a drop, sets m_diffRank to null and the demo is
            // skipped.
            int afterRank = getRank();

            if (m_beforeRank < afterRank)
            {
                m_diffRank = new DiffInt();
                m_diffRank.beforeRank = m_beforeRank;
                m_diffRank.afterRank = afterRank;
            }
            else
            {
                m_diffRank = null;
            }
        }

        // ギルドの施設レベルを取得する
        private List<FacilityInfo> getFacility()
        {
            // Each facility goes through Util.Clone, so the list holds the cloned entries
            // rather than the user's own list.
            List<FacilityInfo> res = new List<FacilityInfo>();
            GameManager.getInstance.user.userFacilities.ForEach(facility =>
            {
                res.Add(Util.Clone<FacilityInfo>(facility));
            });
            return res;
        }

        // ギルド施設レベル関連のデータ取得
        private void takeFacilityLevelDiff()
        {
            // Requires m_beforeFacility from takeSnapshot. Facilities are matched by id, and one
            // with no snapshot entry is ignored. Any level change, up or down, is recorded.
            List<FacilityInfo> afterFacility = getFacility();
            m_diffFacilityLevel = new List<DiffFacilityLevel>();
            afterFacility.ForEach(afterFacilityInfo =>
            {
                FacilityInfo beforceFacility = m_beforeFacility.Where(beforeFacility => beforeFacility.id == afterFacilityInfo.id).FirstOrDefault();
                if (beforceFacility != null && beforceFacility.level != afterFacilityInfo.level)
                {
                    DiffFacilityLevel diffFacilityLevel = new DiffFacilityLevel();

                    diffFacilityLevel.facilityId = beforceFacility.id;
                    diffFacilityLevel.beforeFacilityLevel = beforceFacility.level;
                    diffFacilityLevel.afterFacilityLevel = afterFacilityInfo.level;

                    m_diffFacilityLevel.Add(diffFacilityLevel);
                }
            });
        }

        // 鍛冶屋レベルを取得する
        private int getBlacksmithLevel()
        {
            return GameManager.getInstance.user.blackSmithLevel;
        }

        // 鍛冶屋レベル関連のデータ取得
        private void takeBlacksmithLevelDiff()
        {
            // Same rule as takeRankDiff: only a strict rise creates m_diffBlacksmithLevel.
            int afterBlacksmithRank = getBlacksmithLevel();

            if(m_beforeBlacksmithLevel < afterBlacksmithRank)
            {
                m_diffBlacksmithLevel = new DiffInt();
                m_diffBlacksmithLevel.beforeRank = m_beforeBlacksmithLevel;
                m_diffBlacksmithLevel.afterRank = afterBlacksmithRank;
            }
            else
            {
                m_diffBlacksmithLevel = null;
            }
        }

        // 所持済みのキャラの情報を取得する
        private List<string> getHasHeroes()
        {
            // Only summaries whose HeroStatus is 2 or more count, and the result lists their
            // HeroID values.
            List<string> res = new List<string>();
            GameManager.getInstance.user.dicUserHeroSummaryInfo.Values.ToList().ForEach(summaryInfo =>
            {
                if(summaryInfo.HeroStatus >= 2)
                {
                    res.Add(summaryInfo.HeroID);
                }
            });
            return res;
        }

        // 所持キャラ関連のデータ取得
        private void takeHasHeroesDiff()
        {

            // Requires m_beforeHasHeroes from takeSnapshot and keeps ids found only after the
            // exchange. Example: before A, B and after A, B, C gives C. A hero missing from the
            // after list is not reported.
            m_diffHasHeroes = new List<string>();


            List<string> new_heroes_list = getHasHeroes();

            new_heroes_list.ForEach(afterHeroId =>
            {
                if (m_beforeHasHeroes.Any(beforeHeroId => beforeHeroId == afterHeroId) == false)
                {
                    m_diffHasHeroes.Add(afterHeroId);
                }
            });
        }

        ///<summary>
        /// 合成演出の事前リクエスト処理
        ///</summary>
        public void requestHeroSynthesis( long targetGuid ) {
            // Unlike requestDemo, this sets Requested whatever the current state. An unknown guid
            // marks the kind Failed instead.
            HeroInfo rawData = GameManager.getInstance.user.userHeroInfo.getHero(targetGuid);
            if (rawData != null)
            {
                m_synthesisHero = rawData;
            }
            else
            {
                m_dicDiffStates[DemoKind.HeroSynthesis] = DiffState.Failed;
                return;
            }

            m_dicDiffStates[DemoKind.HeroSynthesis] = DiffState.Requested;
        }

        // 合成登録時のスナップショット
        private void takeHeroSynthesisSnapshot()
        {
            // Looks the hero up again by guid at snapshot time and keeps the result of deepCopy as
            // the pre-synthesis hero.
            if (m_synthesisHero != null)
            {
                UserHeroInfo userHeroInfo = GameManager.getInstance.user.userHeroInfo;

                HeroInfo rawData = userHeroInfo.getHero( m_synthesisHero.guid );
                if (rawData != null)
                {
                    m_synthesisHero = rawData.deepCopy();
                }
                else
                {
                    // setFailedState takes effect here because the kind is at Requested, not
                    // Nothing.
                    setFailedState(DemoKind.HeroSynthesis);
                    return;
                }
            }
            else
            {
                setFailedState(DemoKind.HeroSynthesis);
                return;
            }

            m_dicDiffStates[DemoKind.HeroSynthesis] = DiffState.LocalDataAcquired;
        }

        // 合成登録時のデータ取得
        private void takeHeroSynthesisDiff()
        {
            // Reads the same guid again after the exchange. m_synthesisHero keeps the before value
            // and m_diffSynthesisHero receives the after value.
            if (m_synthesisHero != null)
            {
                HeroInfo rawData = GameManager.getInstance.user.userHeroInfo.getHero(m_synthesisHero.guid);

                if (rawData != null)
                {
                    m_diffSynthesisHero = rawData.deepCopy();
                }
                else
                {
                    setFailedState(DemoKind.HeroSynthesis);
                    return;
                }
            }
            else
            {
                setFailedState(DemoKind.HeroSynthesis);
                return;
            }

            m_dicDiffStates[DemoKind.HeroSynthesis] = DiffState.InReady;
        }

        ///<summary>
        /// プレゼント登録演出の事前リクエスト処理
        ///</summary>
        public void requestHeroPresent(long targetGuid)
        {
            // Present has no snapshot or diff step: takeSnapshot and communicationCompleted only
            // advance its state, and the hero stored here is what the demo shows.
            HeroInfo rawData = GameManager.getInstance.user.userHeroInfo.getHero(targetGuid);
            if (rawData != null)
            {
                m_presentHero = rawData;
            }
            else
            {
                m_dicDiffStates[DemoKind.HeroPresent] = DiffState.Failed;
                return;
            }

            m_dicDiffStates[DemoKind.HeroPresent] = DiffState.Requested;
        }

        ///<summary>
        /// 進化演出の事前リクエスト処理
        ///</summary>
        public void requestHeroAwaking(long targetHeroId, long materialHeroId)
		{
			// A second awakening request while one is pending or failed is ignored until the state
			// returns to Nothing.
			if (m_dicDiffStates[DemoKind.HeroAwakening] != DiffState.Nothing)
            {
                return;
            }

            // Only the ids are stored here. The heroes are looked up at snapshot and diff time.
            m_diffHeroAwakening = new DiffHeroAwakening();
            m_diffHeroAwakening.targetHeroId = targetHeroId;
            m_diffHeroAwakening.materialHeroId = materialHeroId;

            m_dicDiffStates[DemoKind.HeroAwakening] = DiffState.Requested;
        }


        // 進化登録時のスナップショット
        private void takeHeroAwakingSnapshot()
        {
            if (m_diffHeroAwakening != null)
            {
                UserHeroInfo userHeroInfo = GameManager.getInstance.user.userHeroInfo;

                // Both target and material must be found at snapshot time. If either lookup fails,
                // the kind becomes Failed and the state update at the end is skipped.
                HeroInfo rawData = userHeroInfo.getHero(m_diffHeroAwakening.targetHeroId);
                if (rawData != null)
                {
                    m_diffHeroAwakening.beforeTargetHero = rawData.deepCopy();
                }
                else
                {
                    setFailedState(DemoKind.HeroAwakening);
                    return;
                }

                HeroInfo rawData2 = userHeroInfo.getHero(m_diffHeroAwakening.materialHeroId);
                if (rawData2 != null)
                {
                    m_diffHeroAwakening.materialHero = rawData2.deepCopy();
                }
                else
                {
                    setFailedState(DemoKind.HeroAwakening);
                    return;
                }
            }
            else
            {
                setFailedState(DemoKind.HeroAwakening);
                return;
            }

            m_dicDiffStates[DemoKind.HeroAwakening] = DiffState.LocalDataAcquired;
        }

        // 進化登録時のデータ取得
        private void takeHeroAwakingDiff()
        {
			if (m_diffHeroAwakening != null) {
				// Only the target is read again after the exchange. The material is not looked up
				// again, so it keeps its snapshot value.
				HeroInfo rawData = GameManager.getInstance.user.userHeroInfo.getHero(m_diffHeroAwakening.targetHeroId);

				if (rawData != null) {
					m_diffHeroAwakening.afterTargetHero = rawData.deepCopy();
				} else {
					setFailedState (DemoKind.HeroAwakening);
					return;
				}
			} else {
				setFailedState(DemoKind.HeroAwakening);
				return;
			}

			m_dicDiffStates[DemoKind.HeroAwakening] = DiffState.InReady;
        }

        /// <summary>
        /// デバッグのロギング
        /// </summary>
        /// <param name="str">表示したい内容</param>
        private void DIULogG(string str)
        {
        }

        /// <summary>
        /// デバッグのロギング
        /// </summary>
        /// <param name="str">表示したい内容</param>
        private void DIULogB(string str)
        {
        }
    }
}
