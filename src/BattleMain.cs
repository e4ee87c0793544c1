/*
 * Runs one battle scene: it loads the battle's resources and stage, plays the opening productions,
 * then advances a fixed-step battle clock every frame until a result is reached. Each step runs
 * the commands from the command manager's received list that have come due. It then either applies
 * a held server snapshot or lets the strategy AI take a step. Commands created here travel through
 * Photon when online; offline they are appended to both the send list and the received list, so
 * the same step loop executes them. Battle time comes from Unity time offline or from UTC online,
 * minus the accumulated pause and zero-speed spans. The suspend, resume and result paths stop the
 * clock, report to the server and change scene.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Lambda;
using Lambda.UGUILibrary;
using Lambda.Battle;
using UnityEngine.Events;
using System.Runtime.InteropServices;
using Lambda.Battle.ViewData;
using UniRx;
using Firebase.Messaging;
using Lambda.Net;
using UnityEngine.UI;

namespace Lambda
{
/// <summary>
/// Awake stores this component in the static field behind getInstance, and OnDestroy clears it.
/// Most static time helpers read getInstance without a null check, so they are only valid while the
/// battle scene object exists. SetPlaySpeedNow is the one static setter that returns early when the
/// instance is null.
/// </summary>
public class BattleMain : MonoBehaviour
{
    /// <summary>
	/// BattleMainアクセス用
	/// </summary>
	private static BattleMain _instance;

    /// ** Param Insntance **
    /// 	
    public Lambda.Battle.ViewData.BattleViewInitData _viewInitData;

    /// <summary>
    /// サーバからの同期更新用
    /// </summary>
    private BattleViewUpdateData _viewUpdateData_sync;

    /// <summary>
    /// 内部ローカル同期更新用
    /// </summary>
    public BattleViewUpdateData _viewUpdateData;

    // ---- For Time Management ---//
    public string m_battleStartDateStr;		//バトル開始日時(文字列)
    public string m_loadAppDateStr;			//起動日時(文字列)
    public string m_loadSceneDateStr;		//シーン読み込み日時(文字列)
    public string m_nowDateStr;				//現在日時(文字列)

    public float m_sinceAppStartup;				// アプリ起動時からの経過時間
    public float m_sinceFromLeveLoad;           // レベル起動からの経過時間
    public float m_sinceBattleStart_Photon;     // バトル開始からの経過時間（フォトン計測）
    public float m_sinceBattleStart_OS;         // バトル開始からの経過時間（OS計測）
    public float m_sinceBattleStart_Unity;      //　バトル開始からの経過時間（Unity計測）

    public float m_battleStart;			//バトル開始時間
    public float m_currentBattleTime;	// バトル経過時間

    public double m_photonTime;		// フォトンの計測時間
    public int m_photonTimeInt;
    // ---------- //

    // ---- For Time Management ---//
    private DateTime loadAppDate; 		//起動日時
    private DateTime loadSceneDate;		//シーン読み込み日時
    /// <summary>
    /// Local wall-clock moment set in StartBattle. timeSinceBattleStart_OS subtracts it from
    /// DateTime.Now, so that reading follows device clock changes and ignores pauses, unlike the
    /// Unity-time and UTC readings.
    /// </summary>
    private DateTime battleStartDate;	//バトル開始日時

    /// <summary>
    /// Elapsed battle seconds captured when PauseBattle runs. ReStartBattle adds (elapsed now minus
    /// this) to m_timeBattlePauseSum for offline battles; for example, a pause at 40 s and a resume
    /// at 55 s grows the sum by 15 s.
    /// </summary>
    private float m_battlePauseTime_Offline;    // バトル中断からの保存した経過時間

    /// <summary>
    /// Start of the current zero-speed span, in elapsed seconds. A value of 0 means no span is
    /// open, and PauseBattle relies on that when it tests for &gt; 0. ResetZeroPlaySpeedTime closes
    /// the span and sets this back to 0.
    /// </summary>
    private float m_battleZeroPlaySpeedTime;    // Zeroスピードからの保存した経過時間

    /// <summary>
    /// Base length of one fixed battle step. The effective step is floor(50 * playSpeed_now), so
    /// speed 1 gives 50 ms steps and speed 0 gives 0, which stops the step loop.
    /// </summary>
    public const int BATTLE_UPDATE_INTERVAL_MILLSECONDS_ORGINAL = 50;    // 50ms unit update
    /// <summary>
    /// Speed restored when leaving zero speed, and also the multiplier in
    /// timeSinceBattleStart_Seconds. It starts at 1 and no member of this class reassigns it, so
    /// battle seconds equal elapsed seconds minus the pause sums.
    /// </summary>
    private float playSpeed_reset = 1.0f;
    /// <summary>
    /// Current speed. It sets the step length and is toggled between 0 and playSpeed_reset by
    /// ChangePlaySpeed commands through SetPlaySpeedNow.
    /// </summary>
    private float playSpeed_now = 1.0f;

    // Time Mesure 1
    private float m_timeBattleStart_Unity;
    /// <summary>
    /// UTC anchor for online battle time, set in StartBattle only when online.
    /// timeSinceBattleEclipsedSeconds measures online elapsed time as Util.UtcNow minus this, so it
    /// keeps running across app suspension.
    /// </summary>
    public DateTime m_timeBattleStartUtcTime_Sync;
    /// <summary>
    /// Total suspended seconds subtracted from battle time. It is reset in StartBattle and
    /// OnDestroy and grows only in ReStartBattle for offline battles.
    /// </summary>
    private float m_timeBattlePauseSum;
    /// <summary>
    /// Subtracted along with the pause sum in timeSinceBattleStart_Seconds_Orignal, so spans spent
    /// at speed 0 do not advance battle time once ResetZeroPlaySpeedTime has closed them.
    /// </summary>
    private float m_timeBattleZeroSpeedSum; // Zeroスピードからの経過時間の合計

    public Camera m_3DCamera;

    public Camera m_UICamera;

    public RectTransform m_HUDTransform;
    public CanvasScaler m_damageCanvasScaler;
    
    [SerializeField]
    private GameObject _uiCanvas;

    public HUDManager m_hudManager;

    public bool m_bMoveSelectMode;
    /// <summary>
    /// Raised at the end of the initialize coroutine. startMain polls it before starting the scene,
    /// and Update returns early until it is set.
    /// </summary>
    private bool m_bInitComp;

    private GameManager m_gm;

    /// <summary>
    /// Filled lazily by the battleHeaderMenu property. That lookup is retried on each access until
    /// a Menu UI is found.
    /// </summary>
    private UIBattleHeaderMenu _battleHeaderMenu = null;

    [SerializeField]
    private GameObject _suddenDeathObject = null;

    /// <summary>
    /// Supplied to StartBattle and invoked at the very start of BattleEndProcess, before the battle
    /// state becomes ENDBATTLE.
    /// </summary>
    private Action OnBattleFinishCallBack;

    //for DargDummy Soldier
    [Header("DragDummy")]
    [SerializeField]
    DragDummySoldierSystem _dragDummySoldierSystem;

    /// <summary>
    /// Keeps PROLOGUE_1 or PROLOGUE_2 after Start rewrites the manager's battle type to OFFLINE.
    /// Later code reads this to pick prologue paths: no time-limit actions, no strategy AI, no
    /// app-pause suspension and a tutorial scene transition.
    /// </summary>
    [SerializeField]
    BATTLETYPE _tempBattleType;

    TimeLineDemoController countDownTimeLine;

    float CountDownTime = 10.0f;

    /// <summary>
    /// Battle time in ms of the last completed fixed step. UpdateBattleProcess advances it by the
    /// step interval or jumps it to a snapshot's battleTime. Outgoing view data and new commands
    /// are stamped with it, and PauseBattle and ReStartBattle do nothing while it is 0 or below,
    /// that is, before the first step.
    /// </summary>
    private int lastViewUpdateTime_MillSeconds;

    /// <summary>
    /// Screen position of a touch that began over the stage or an actor. At touch end it is
    /// compared with the release point against a 2-pixel threshold to tell a tap from a drag.
    /// </summary>
    private Vector3 moveSelectBeganPoint;
    /// <summary>
    /// Move-selection state: onMoveSelectMode fills the target type, actor and position, and
    /// setMoveOKAction reads them to order moveActor.
    /// </summary>
    private Actor moveActor;
    private ACTOROBJECTTYPE targetActorObjectType;
    private Actor selectTargetActor;
    private Vector3 selectPosition;

    /// <summary>
    /// Closed by OnResume when an online battle resumes.
    /// </summary>
    private DialogCommon battleSuspendDialog;
    private DialogCommon battleResumeDialog;
    /// <summary>
    /// Non-null while the offline retire dialog is open, which stops PauseBattle from opening a
    /// second one. The dialog's No button clears it.
    /// </summary>
    private DialogCommon _battlePauseDialog;

    public static bool IsEnableNPCInPVP()
    {
        return true;
    }

    /// <summary>
    /// Dereferences the instance directly, so calling it with no battle scene loaded throws.
    /// </summary>
    public static float GetPlaySpeedNow()
    {
        return getInstance.playSpeed_now;
    }

    /// <summary>
    /// Only the transitions into and out of zero speed touch the zero-speed span. Setting 0 twice
    /// keeps the first start time, and a change between two nonzero speeds leaves the span
    /// bookkeeping alone.
    /// </summary>
    public static void SetPlaySpeedNow(float pPlaySpeed)
    {
        if (getInstance == null) {
            return;
        }

        // zeroset
        if (pPlaySpeed == 0f) {
            // Moving from a nonzero speed to 0 opens a span at the current elapsed seconds.
            if (GetPlaySpeedNow() != 0f) {
                getInstance.UpdateZeroPlaySpeedTime();
            }
        } else {
            // Moving from 0 to any nonzero speed closes the span and adds its length to the
            // zero-speed sum.
            if (GetPlaySpeedNow() == 0) {
                getInstance.ResetZeroPlaySpeedTime();
            }
        }

        // Assigned last because both checks above read the previous speed through GetPlaySpeedNow.
        getInstance.playSpeed_now = pPlaySpeed;
    }

    public static BattleMain getInstance {
        get { return _instance; }
    }

    public bool IsInPVPTutorial()
    {
        // A PVP tutorial status of 0 or above counts as being inside that tutorial; any negative
        // status does not.
        return GameManager.getInstance.user.TutorialStatus(TUTORIAL.PVP) >= 0;
    }

    public BattleViewInitData viewInitData
    {
        get {
            // Created on first access, so callers never receive null.
            if (_viewInitData == null) {
                _viewInitData = new BattleViewInitData();
            }
            return _viewInitData;
        }
    }

    #region - SetUpdateViewData Methods -

    /// <summary>
    /// Viewに反映させるデータの整理
    /// </summary>
    public void UpdateViewData(BattleViewUpdateData updateViewData)
    {
        // Stamped with the last fixed-step time rather than the live clock, so a receiver's
        // UpdateBattleView can compare it against its own step boundaries.
        updateViewData.battleTime = lastViewUpdateTime_MillSeconds;

        // The room ID is filled only online; offline the field keeps whatever it held.
        if (IsOnlineBattle) {
            updateViewData.roomID = BattleNetworkSystem.instance.battleMatchingManager.JoinedyRoomID;
        }

        // 参照データ
        var gm = GameManager.getInstance;
        var battleManager = gm.battleManager;
        var actorManager = gm.battleActorManager;

        //// Player Info
        if (IsOnlineBattle)
        {
            // Online user IDs are copied only after the battle has started and the network system
            // exists; otherwise the IDs already in the object stay.
            if (BattleNetworkSystem.instance != null && isBattleStart) {
                updateViewData.player1.userID = BattleNetworkSystem.instance.battleSyncDataManager.hostUser.userID;
                updateViewData.player2.userID = BattleNetworkSystem.instance.battleSyncDataManager.guestUser.userID;
            }
        } else {
            // Offline, the two sides get fixed local host and guest IDs.
            updateViewData.player1.userID = BattleViewUpdateData.DefaultUserID_LOCAL_HOST;
            updateViewData.player2.userID = BattleViewUpdateData.DefaultUserID_LOCAL_GUEST;
        }

        // 参照リスト作成
        // 自軍と敵軍で上書きする
        var allyActors = IsHostUser() ? actorManager.allyActors : actorManager.enemyActors;
        // The actor manager's ally and enemy lists are the local player's view. They are swapped
        // on the guest so that, on either client, player1 receives the host side (matching
        // hostUser's ID above) and player2 the guest side.
        var enemyActors = IsHostUser() ? actorManager.enemyActors : actorManager.allyActors;
        var allyBuildActors = IsHostUser() ? actorManager.allyBuildActors : actorManager.enemyBuildActors;
        var enemyBuildActors = IsHostUser() ? actorManager.enemyBuildActors : actorManager.allyBuildActors;
        var allyUserData = IsHostUser() ? battleManager.allyUserData : battleManager.enemyUserData;
        var enemyUserData = IsHostUser() ? battleManager.enemyUserData : battleManager.allyUserData;
        var allyOugiSystem = IsHostUser() ? battleManager.allyOugiSystem : battleManager.enemyOugiSystem;
        var enemyOugiSystem = IsHostUser() ? battleManager.enemyOugiSystem : battleManager.allyOugiSystem;
        var allyBringProvision = IsHostUser() ? GameManager.getInstance.battleManager.bringProvitionsSystem.allyBringProvisions : GameManager.getInstance.battleManager.bringProvitionsSystem.enemyBringProvisions;
        // The condition is negated and the branches are swapped, which resolves the same way as
        // the lines above: the host gets enemyBringProvisions and the guest gets
        // allyBringProvisions.
        var enemyBringProvision = !IsHostUser() ? GameManager.getInstance.battleManager.bringProvitionsSystem.allyBringProvisions : GameManager.getInstance.battleManager.bringProvitionsSystem.enemyBringProvisions;
        // Bullets are not split by side; every bullet actor goes into one shared list below.
        var allyBulletActors = actorManager.bulletActors;

        // Two passes: pass 0 writes player1 from the host-side data with currentUserId 1, and pass
        // 1 writes player2 from the guest-side data with currentUserId 2.
        for (int i = 0; i < 2; i++) {
            BattleViewDataPlayer player = null;

            List<Actor> setActors = null;
            List<Actor> setBuildActors = null;
            BattleUserData setUserData = null;
            BattleOugiSystem setOugiSystem = null;
            int setActorsCnt = 0;
            int setBuildActorsCnt = 0;
            int currentUserId = 0;

            if (i == 0) {
                currentUserId = 1;

                player = updateViewData.player1;

                setActorsCnt = (allyActors != null ? allyActors.Count : 0);
                setBuildActorsCnt = (allyBuildActors != null ? allyBuildActors.Count : 0);
                setActors = allyActors;
                setBuildActors = allyBuildActors;
                setUserData = allyUserData;
                setOugiSystem = allyOugiSystem;
                player.bringProvisions = allyBringProvision;
            } else {
                currentUserId = 2;

                player = updateViewData.player2;

                setActorsCnt = (enemyActors != null ? enemyActors.Count : 0);
                setBuildActorsCnt = (enemyBuildActors != null ? enemyBuildActors.Count : 0);
                setActors = enemyActors;
                setBuildActors = enemyBuildActors;
                setUserData = enemyUserData;
                setOugiSystem = enemyOugiSystem;
                player.bringProvisions = enemyBringProvision;
            }

            // The count is taken once before the loop, and a null list counts as 0. The side's
            // ougi view data is fetched inside this loop once per actor, so a side with no actors
            // keeps its previous ougi data.
            for (int j = 0; j < setActorsCnt; j++) {
                var actor = setActors[j];
                var actorInfo = actor.actorInfo;

                // Only ActorSquad entries are written to units; any other actor type in the list
                // is skipped.
                if (actor is ActorSquad) {
                    var squad = actor as ActorSquad;

                    // playerの下にあるはずのActorを取得するなければ作って格納する
                    var viewData_unit = player.units.Find((obj) => { return obj.guid == actorInfo.guid; });

                    // Units are matched by guid. An existing entry is updated in place and a new
                    // one is appended, so entries for actors that left the list stay in the
                    // snapshot.
                    if (viewData_unit == null) {
                        viewData_unit = new BattleViewDataPlayer_Actor_Unit();
                        player.units.Add(viewData_unit);
                    }

                    // Hero ID comes from heroInfo.id for ARMY.ALLY actors and from
                    // enemyInfo.baseEnemyID otherwise. long.Parse throws on a non-numeric ID.
                    viewData_unit.guid = actorInfo.guid;

                    // Hero Info
                    viewData_unit.heroID = (Int64)(actorInfo.army == ARMY.ALLY ? long.Parse(actorInfo.heroInfo.id) : long.Parse(actorInfo.enemyInfo.baseEnemyID));

                    // Hp 
                    viewData_unit.hp = actorInfo.nowForceOriginal;
                    // hp is taken from nowForceOriginal, while SynUpdateView writes the received
                    // hp back into nowForce.
                    viewData_unit.deadTime = actorInfo.deadTime;

                    // Position
                    viewData_unit.pos = NetWorkCommandBase.Vector3.ConvertData(actor.transform.position);

                    // Animation
                    viewData_unit.animationState.state = actor.animatorState;
                    viewData_unit.animationState.playTime = actor.GetCurrentAnimatorPlayTime();

                    // For a dead unit, ougi effects, path and target are cleared to null, identity
                    // rotation, the zero vector, index 0 and an empty guid. Receivers treat hp <=
                    // 0 as death and apply none of these fields.
                    if (actorInfo.isDead) {
                        // 奥義
                        viewData_unit.ougiAffectDatas = null;
                        viewData_unit.rot = NetWorkCommandBase.Quaternion.ConvertData(Quaternion.identity);

                        viewData_unit.targetPos = NetWorkCommandBase.Vector3.ConvertData(Vector3.zero);
                        viewData_unit.movePath = null;
                        viewData_unit.movePathNowIndex = 0;

                        viewData_unit.targetActorGuid = string.Empty;

                        viewData_unit.animationState.state = actor.animatorState;
                        viewData_unit.animationState.playTime = actor.GetCurrentAnimatorPlayTime();
                    } else {
                        // 奥義
                        viewData_unit.ougiAffectDatas = actorInfo.condition.GetSyncViewData().ToArray();

                        // Live units carry rotation, target position, the full move path and the
                        // current path index, so the receiving side can resume at the same
                        // waypoint.
                        viewData_unit.rot = NetWorkCommandBase.Quaternion.ConvertData(actor.transform.rotation);

                        viewData_unit.targetPos = NetWorkCommandBase.Vector3.ConvertData(squad.m_targetPosition);
                        // The whole path is converted each time, so the snapshot's size grows with
                        // path length.
                        viewData_unit.movePath = NetWorkCommandBase.Vector3.ConvertDatas(squad.moveSystem.getPath);
                        viewData_unit.movePathNowIndex = squad.moveSystem.MovePathNowIndex;

                        // An empty string stands for no target. SynUpdateView then finds no actor
                        // and keeps its local target.
                        viewData_unit.targetActorGuid = squad.m_targetActor == null ? string.Empty : squad.m_targetActor.actorInfo.guid;
                    }
                }

                // set Ougi FullAuto StateData
                player.ougiData.ougiViewDatas = battleManager.skillManager.GetPlayerOugiViewDatas(currentUserId);
            }

            // 建物
            for (int j = 0; j < setBuildActorsCnt; j++) {
                // Buildings go through the same pass; castles and forts are told apart by their
                // runtime type.
                var actor = setBuildActors[j];
                var actorInfo = actor.actorInfo;

                // A side holds one castle slot, so its fields are written directly. Any later
                // castle in the list would overwrite them.
                if (actor is ActorCastle) {
                    player.castle.hp = actorInfo.nowForceOriginal;
                    player.castle.deadTime = actorInfo.deadTime;
                    player.castle.guid = actorInfo.guid;
                    player.castle.buildIndex = actorInfo.buildInfo.index;
                    player.castle.buildIType = actorInfo.buildInfo.type;
                    player.castle.targetActorGuid = actor.actorAction.target == null ? string.Empty : actor.actorAction.target.actorInfo.guid;
                } else if (actor is ActorFort) {
                    // Forts are matched by build type and index rather than guid, and a new entry
                    // is appended when none matches.
                    var viewData_fort = player.forts.Find((obj) => { return obj.buildIType == actorInfo.buildInfo.type && obj.buildIndex == actorInfo.buildInfo.index; });

                    if (viewData_fort == null) {
                        viewData_fort = new BattleViewDataPlayer_Actor_Fort();
                        player.forts.Add(viewData_fort);
                    }

                    viewData_fort.hp = actorInfo.nowForceOriginal;
                    viewData_fort.deadTime = actorInfo.deadTime;
                    viewData_fort.guid = actorInfo.guid;
                    viewData_fort.buildIndex = actorInfo.buildInfo.index;
                    viewData_fort.buildIType = actorInfo.buildInfo.type;
                    player.castle.targetActorGuid = (actor.actorAction.target == null ? string.Empty : actor.actorAction.target.actorInfo.guid);

                }
            }
        }


        // Weapon
        var allyBulletActorsListCnt = (allyBulletActors != null ? allyBulletActors.Count : 0);
        // Each bullet is matched by _guid in the shared bullet list and created when missing.
        // Stale bullet entries are left in place.
        for (int j = 0; j < allyBulletActorsListCnt; j++) {
            var actor = allyBulletActors[j];
            var actorInfo = actor;

            var viewData_weapon = updateViewData.bullets.bullets.Find((obj) => { return obj.guid == actorInfo._guid; });

            if (viewData_weapon == null) {
                viewData_weapon = new BattleViewDataPlayer_Bullet();
                updateViewData.bullets.bullets.Add(viewData_weapon);
            }

            // Every bullet must have an attackActor here, because its actorInfo is dereferenced
            // without a check.
            viewData_weapon.attackActorGuid = actorInfo.attackActor.actorInfo.guid;
            viewData_weapon.guid = actorInfo._guid;
            viewData_weapon.pos = NetWorkCommandBase.Vector3.ConvertData(actor.transform.position);
        }
    }

    /// <summary>
    /// UpdateViewDataを適用させる
    /// </summary>
    public void SynUpdateView(BattleViewUpdateData updateViewData)
    {
        // プレイヤー
        var gm = GameManager.getInstance;
        // Reverses UpdateViewData by pushing a snapshot's values onto local actors. Snapshot
        // entries with no local actor are ignored, and local actors with no entry keep their
        // current state.
        var battleManager = gm.battleManager;
        var actorManager = gm.battleActorManager;

        // Uses the same host and guest swap as UpdateViewData, so a guest reads player1 (the host
        // side) into its own enemy lists.
        var allyActors = IsHostUser() ? actorManager.allyActors : actorManager.enemyActors;
        var enemyActors = IsHostUser() ? actorManager.enemyActors : actorManager.allyActors;
        var allyBuildActors = IsHostUser() ? actorManager.allyBuildActors : actorManager.enemyBuildActors;
        var enemyBuildActors = IsHostUser() ? actorManager.enemyBuildActors : actorManager.allyBuildActors;
        var allyBringProvision = IsHostUser() ? GameManager.getInstance.battleManager.bringProvitionsSystem.allyBringProvisions : GameManager.getInstance.battleManager.bringProvitionsSystem.enemyBringProvisions;
        var enemyBringProvision = !IsHostUser() ? GameManager.getInstance.battleManager.bringProvitionsSystem.allyBringProvisions : GameManager.getInstance.battleManager.bringProvitionsSystem.enemyBringProvisions;

        var allyBulletActorsList = actorManager.bulletActors;

        for (int i = 0; i < 2; i++) {
            // Pass 0 pairs player2 with the local enemy lists on the host. On the guest, the swap
            // above makes the same pairing land on the guest's own units.
            var player = i == 0 ? updateViewData.player2 : updateViewData.player1;

            var setActors = i == 0 ? enemyActors : allyActors;
            var setBuildActors = i == 0 ? enemyBuildActors : allyBuildActors;
            var setActorsCnt = (setActors != null ? setActors.Count : 0);
            var setBuildActorsCnt = (setBuildActors != null ? setBuildActors.Count : 0);

            player.bringProvisions = i == 0 ? enemyBringProvision : allyBringProvision;

            for (int j = 0; j < setActorsCnt; j++) {
                var actor = setActors[j];
                var actorInfo = actor.actorInfo;

                if (actor is ActorSquad) {
                    var squad = actor as ActorSquad;

                    // Units missing from the snapshot's units list are skipped and keep their
                    // local state.
                    var viewData_unit = player.units.Find((obj) => { return obj.guid == actorInfo.guid; });

                    if (viewData_unit == null) {
                        continue;
                    }

                    // A snapshot hp of 0 or less kills the local unit and applies no movement. In
                    // both branches the unit's condition is then synced with the snapshot's
                    // battleTime.
                    if (viewData_unit.hp <= 0) {
                        actor.SetAnimatorState("Dead");
                        actor.setDead();
                    } else {
                        // Live units get their animator state, hp, deadTime, transform, target
                        // position, path and path index overwritten, in that order.
                        squad.SetAnimatorState(viewData_unit.animationState.state);

                        actorInfo.nowForce = viewData_unit.hp;
                        actorInfo.deadTime = viewData_unit.deadTime;
                        squad.transform.position = NetWorkCommandBase.Vector3.DeConvertData(viewData_unit.pos);
                        squad.transform.rotation = NetWorkCommandBase.Quaternion.DeConvertData(viewData_unit.rot);

                        squad.m_targetPosition = NetWorkCommandBase.Vector3.DeConvertData(viewData_unit.targetPos);
                        squad.moveSystem.setPath(NetWorkCommandBase.Vector3.DeConvertDatas(viewData_unit.movePath));
                        squad.moveSystem.MovePathNowIndex = viewData_unit.movePathNowIndex;

                        // The target is resolved by guid among all actors. When nothing matches,
                        // including the empty-guid case, the current target is kept.
                        var targetActor = actorManager.actors.Find((obj) => { return obj.actorInfo.guid == viewData_unit.targetActorGuid; });

                        if (targetActor != null) {
                            squad.m_targetActor = targetActor;
                        }
                    }

                    // Actor condition
                    actor.actorInfo.condition.SetSyncViewData(viewData_unit, updateViewData.battleTime);
                }
            }

            for (int j = 0; j < setBuildActorsCnt; j++) {
                var actor = setBuildActors[j];
                var actorInfo = actor.actorInfo;

                // A castle's hp and deadTime come from the side's single castle slot. A
                // non-positive hp kills it; otherwise the values are copied and its HUD refreshed.
                if (actor is ActorCastle) {
                    Debug.Log(string.Format("actorInfo.guid = {0} Current HP= {1} viewData_fort.guid {2} Set HP = {3} ", actorInfo.guid, actorInfo.nowForce, player.castle.guid, player.castle.hp));

                    if (player.castle.hp <= 0) {
                        actor.SetAnimatorState("Dead");
                        actor.setDead();
                    } else {
                        actor.actorInfo.nowForce = player.castle.hp;
                        actor.actorInfo.deadTime = player.castle.deadTime;
                        ((ActorCastle)(actor)).updateHud();
                    }
                } else if (actor is ActorFort) {
                    // Forts are found by build type and index, as in UpdateViewData; forts with no
                    // entry are skipped.
                    var viewData_fort = player.forts.Find((obj) => { return obj.buildIType == actorInfo.buildInfo.type && obj.buildIndex == actorInfo.buildInfo.index; });

                    if (viewData_fort == null) {
                        continue;
                    }

                    Debug.Log(string.Format("actorInfo.guid = {0} Current HP= {1} viewData_fort.guid {2} Set HP = {3} ", actorInfo.guid, actorInfo.nowForce, viewData_fort.guid, viewData_fort.hp));

                    if (viewData_fort.hp <= 0) {
                        actor.SetAnimatorState("Dead");
                        actor.setDead();
                    } else {
                        actor.actorInfo.nowForce = viewData_fort.hp;
                        actor.actorInfo.deadTime = viewData_fort.deadTime;
                        ((ActorFort)(actor)).updateHud();
                    }
                }
            }
        }

        // 武器
        var allyBulletActorsListCnt = (allyBulletActorsList != null ? allyBulletActorsList.Count : 0);

        // The loop walks the snapshot's bullets, not the local ones. Snapshot bullets with no
        // local match are skipped, and local bullets absent from the snapshot are not touched.
        for (int i = 0; i < updateViewData.bullets.bullets.Count; i++) {
            var viewData_weapon = updateViewData.bullets.bullets[i];
            var actorBullet = allyBulletActorsList.Find((obj) => { return obj._guid == viewData_weapon.guid; });

            if (actorBullet == null) {
                continue;
            }

            if (viewData_weapon != null) {
                actorBullet.transform.position = NetWorkCommandBase.Vector3.DeConvertData(viewData_weapon.pos);

                // Target and attacker are re-resolved by guid on each apply; a guid with no
                // matching actor leaves that reference null.
                var actor = actorManager.actors.Find((obj) => { return obj.actorInfo.guid == viewData_weapon.targetActorGuid; });
                var attackActor = actorManager.actors.Find((obj) => { return obj.actorInfo.guid == viewData_weapon.attackActorGuid; });

                actorBullet.targetActor = actor;
                actorBullet.attackActor = attackActor;
            }
        }
    }

    public BattleViewUpdateData viewUpdateData {
        get {
            if (_viewUpdateData == null) {
                _viewUpdateData = new BattleViewUpdateData();
            }
            return _viewUpdateData;
        }
    }

    /// <summary>
    /// サーバーから同期更新
    /// </summary>
    public void SyncUpdateView(BattleViewUpdateData pViewData)
    {
        Debug.Log("Update Veiw | time = " + pViewData.battleTime + "\n" + JsonUtility.ToJson(pViewData));
        // The received object replaces the local view data, so later UpdateViewData calls fill
        // this same object in place.
        _viewUpdateData = pViewData;
        SynUpdateView(_viewUpdateData);
    }

    /// <summary>
    /// A received snapshot is held until its battle time is reached. The clock is moved to its time
    /// first, and stepping then runs from there to the current battle time with a 30 s cap and in
    /// sync mode.
    /// </summary>
    public void SetReceiveSyncUpdateViewData(BattleViewUpdateData pViewData)
    {
        Debug.Log("SetReceiveSyncUpdateViewData : " + JsonUtility.ToJson(pViewData));
        // The held snapshot is consumed by UpdateBattleView on the first step whose time has
        // reached its battleTime. A second call before then replaces the first snapshot.
        _viewUpdateData_sync = pViewData;

        // Rewinding or advancing the step clock to the snapshot time makes the call below replay
        // from there. For example, snapshot 12000 ms and clock 12500 ms at speed 1: the step at
        // 12050 applies it and resets to 12000, then steps run 12050 through 12500 again, eleven
        // in all.
        lastViewUpdateTime_MillSeconds = pViewData.battleTime;

        // The cap is 30000 ms instead of the usual 1000, and isInSyncTime makes ougi commands
        // compare against the live clock rather than the step time.
        UpdateBattleProcess((float)timeSinceBattleStart_MillSeconds, 30000, true);
    }
    #endregion

    // -------------------------------------------------------
    // ****** For Old Static Functions and Valiable *******
    #region for Old Static Functions and Valiable

    public static bool IsOnlineBattle {
        get {
            // Returns false instead of throwing while the game or battle manager is missing.
            if (GameManager.getInstance == null || GameManager.getInstance.battleManager == null) {
                return false;
            }

            return GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE;
        }
    }

    /// <summary>
    /// ホスト userかどうか
    /// </summary>
    public bool IsHostUser()
    {
        // Offline play always counts as host; online play asks the network system.
        if (IsOnlineBattle) {
            return BattleNetworkSystem.getInstance.isHost;
        } else {
            return true;
        }
    }
        
    /// <summary>
    /// Converts a millisecond timestamp to seconds, for example 2500 to 2.5f.
    /// </summary>
    static float SyncTime(uint ServerTimestamp)
    {
        var offset = ServerTimestamp;
        return (float)(offset * 0.001);
    }

    /// <summary>
    /// Converts seconds to milliseconds, truncating toward zero: 2.5f gives 2500 and 1.0009f gives
    /// 1000.
    /// </summary>
    static uint DeSyncTime(float localTime)
    {
        return (UInt32)(localTime * 1000);
    }

    public static bool IsUseRealTime_Offline { get; set; }

    /// <summary>
    /// ZeroPlaySpeedで時間リセット
    /// </summary>
    public void ResetZeroPlaySpeedTime()
    {
        // Before the battle starts, no zero-speed time is accumulated.
        if (isBattleStart) {
            // The span length is the elapsed time now minus its start; for example, a span opened
            // at 30 s and closed at 42 s adds 12 s to the sum.
            float pauseZeroSpeedTime = timeSinceBattleEclipsedSeconds - getInstance.m_battleZeroPlaySpeedTime;

            Debug.LogError("m_timeBattleZeroSpeedSum | current =" + timeSinceBattleEclipsedSeconds + " | pre =" + getInstance.m_battleZeroPlaySpeedTime + " | diff =" + pauseZeroSpeedTime);
            m_timeBattleZeroSpeedSum += pauseZeroSpeedTime;


            // Returning the start to 0 marks the span as closed, which PauseBattle tests.
            m_battleZeroPlaySpeedTime = 0f;
        }
    }

    /// <summary>
    /// ZeroPlaySpeedのタイムを更新
    /// </summary>
    public void UpdateZeroPlaySpeedTime()
    {
        // Speed changes before the battle starts open no span.
        if (isBattleStart) {
            m_battleZeroPlaySpeedTime = timeSinceBattleEclipsedSeconds;
        }
    }

    // Battle Side PlaySpeed------------ //
    public int BATTLE_UPDATE_INTERVAL_MILLSECONDS {
        get {
            // Floors 50 times the current speed: 1 gives 50, 0.5 gives 25, 2 gives 100, and 0
            // gives 0, which makes UpdateBattleProcess stop stepping.
            return Mathf.FloorToInt(BATTLE_UPDATE_INTERVAL_MILLSECONDS_ORGINAL * playSpeed_now);
        }
    }

    public static float timeSinceBattleStart_Seconds {
        get {
            // Multiplied by playSpeed_reset rather than the current speed. A speed of 0 therefore
            // freezes the step loop but not this clock; the zero-speed sum later takes that span
            // back out.
            return timeSinceBattleStart_Seconds_Orignal * getInstance.playSpeed_reset;
        }
    }

    public static float timeSinceBattleStart_Seconds_Orignal {
        get {
            if (getInstance.isBattleStart == false) {
                return 0f;
            }
            // Elapsed time minus both sums. For example, 100 s elapsed with 15 s paused and 5 s at
            // zero speed gives 80 s. A zero-speed span still open is not subtracted until
            // ResetZeroPlaySpeedTime closes it.
            return (timeSinceBattleEclipsedSeconds - getInstance.m_timeBattlePauseSum - getInstance.m_timeBattleZeroSpeedSum);
        }
    }

    public static int timeSinceBattleEclipsedMillSeconds {
        get {
            // Floors to whole milliseconds, so 1.2349 s becomes 1234.
            return Mathf.FloorToInt(timeSinceBattleEclipsedSeconds * 1000f);
        }
    }

    public static float timeSinceBattleEclipsedSeconds {
        get {
            if (getInstance.isBattleStart == false) {
                return 0f;
            }

            // PLAYSPEEDの影響は自動に考慮される
            if (IsOnlineBattle) {
                // Online elapsed time is wall-clock UTC since the start, so it keeps counting
                // while suspended, and ReStartBattle adds no pause time online.
                return (float)(Util.UtcNow - getInstance.m_timeBattleStartUtcTime_Sync).TotalSeconds;
            } else {
                // Offline elapsed time uses Time.time, which is scaled by Time.timeScale.
                return Time.time - getInstance.m_timeBattleStart_Unity;
            }
        }
    }

    public static int timeSinceBattleStart_MillSeconds {
        get {
            if (getInstance.isBattleStart == false) {
                return 0;
            }
            // Returns 0 before the start; otherwise it floors the battle seconds to milliseconds,
            // for example 12.3456 s to 12345. The step loop targets this value.
            return Mathf.FloorToInt(timeSinceBattleStart_Seconds * 1000f);
        }
    }

    public static float timeSinceBattleStart_OS {
        get {
            // Wall-clock seconds since StartBattle, with no pause or speed adjustment.
            return (float)(DateTime.Now - getInstance.battleStartDate).TotalSeconds;
        }
    }


    public static float timeSinceBattleStart_Unity {
        get {
            // Raw Unity seconds since StartBattle, with no pause or speed adjustment and no check
            // for the battle having started.
            return (float)(Time.time - getInstance.m_timeBattleStart_Unity);
        }
    }


    // ------------ //
    /// <summary>
    /// 最終同期時間
    /// </summary>
    public static float timeLastViewUpdate_Seconds {
        get {
            // The last step time in seconds, for example 12050 ms to 12.05f. New commands are
            // stamped with this value.
            return getInstance.lastViewUpdateTime_MillSeconds * 0.001f;
        }
    }

    /// <summary>
    /// 最終同期時間
    /// </summary>
    public static int timeLastViewUpdate_MillSeconds {
        get {
            return getInstance.lastViewUpdateTime_MillSeconds;
        }
    }

    public static float deltaTime {
        get {
            if (getInstance.isBattleStart) {
                return Time.deltaTime;
            } else {
                return Time.deltaTime;
            }
        }
    }
    #endregion

    private UIBattleHeaderMenu battleHeaderMenu {
        get {
            // Looks up the HUD element named Menu. A missing element leaves the cache null, so the
            // next access searches again.
            if (_battleHeaderMenu == null) {
                var menu = GameManager.getInstance.UI.HUD.findUI("Menu");
                if (menu != null) {
                    _battleHeaderMenu = menu.GetComponent<UIBattleHeaderMenu>();
                }
            }
            return _battleHeaderMenu;
        }
    }

    private void Awake()
    {
        // Registered first in Awake so that other objects' Start methods can already reach
        // getInstance.
        _instance = this;
        // --------- For Time Management ------------//
        loadSceneDate = DateTime.Now;

        // Estimates the app launch moment as now minus realtimeSinceStartup seconds.
        loadAppDate = DateTime.Now.AddSeconds(-Time.realtimeSinceStartup);
        // ----------------------------------------------//

        // カメラ設定
        m_gm = GameManager.getInstance;
        // Hands this scene's cameras and HUD root to GameManager; OnDestroy sets them back to
        // null.
        m_gm.MainCamera = m_3DCamera;
        m_gm.UICamera = m_UICamera;
        m_gm.HudTransform = m_HUDTransform;

        // Both the HUD canvas scaler and the damage canvas scaler are passed to the app manager's
        // resolution check.
        AppManager.getInstance.checkCanvasScalerResolution(m_HUDTransform.gameObject.GetComponent<CanvasScaler>());
        AppManager.getInstance.checkCanvasScalerResolution(this.m_damageCanvasScaler);

        // The setting ends up true after these two assignments.
        m_gm.user.userSettingInfo.battleAutoMatic = false;
        m_gm.user.userSettingInfo.battleAutoMatic = true;
    }

    public BATTLETYPE tempBattleType {
        get {
            return _tempBattleType;
        }
    }

    void LoadCountDownTimeLineDemo()
    {
    }

    private void Start()
    {
        // Touch input is limited to one finger during battle; OnDestroy turns multi-touch back on.
        Input.multiTouchEnabled = false;

        LoadCountDownTimeLineDemo();
        GameManager.getInstance.cameraController.SetScreenAspect_OrthographicSize();

        // Prologue battles are remembered in _tempBattleType and then run as OFFLINE, so every
        // OFFLINE check below also covers them.
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.PROLOGUE_1 || GameManager.getInstance.battleManager.battleType == BATTLETYPE.PROLOGUE_2) {
            _tempBattleType = GameManager.getInstance.battleManager.battleType;
            GameManager.getInstance.battleManager.battleType = BATTLETYPE.OFFLINE;
        }

        // Start begins initialization only for offline battles; for other types this method does
        // not call BattleInitStart.
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE) {
            BattleInitStart();
        }
    }

    public void BattleInitStart()
    {
        m_gm.UI.initScene(null);

        List<string> bgmlist = new List<string>() { "BGM_BATTLE1", "BGM_BATTLE2" };
        // Offline battles use one fixed BGM. Other types pick one of two at random, since the
        // integer Random.Range excludes its upper bound and returns 0 or 1.
        var bgm =  GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE ? "BGM_NPC1" : bgmlist[UnityEngine.Random.Range(0, bgmlist.Count)];

        SoundManager.getInstance.playBGM(bgm);

        // The battle state is BEFORE until StartBattle sets NONE.
        m_gm.state.setBattleState(StateManager.BATTLESTATE.BEFORE);

        StartCoroutine(startMain());
    }

    void OnDestroy()
    {
        // Teardown restores input, clears queued commands, releases cameras, resets time scale and
        // pause values, and unregisters the instance.
        Input.multiTouchEnabled = true;
        GameManager.getInstance.battleManager.commandManager.ClearBattleCommands();

        m_gm.MainCamera = null;
        m_gm.UICamera = null;

        m_gm.HudTransform = null;
        AppManager.getInstance.setTimeScale(1f);

        m_timeBattlePauseSum = 0f;
        m_battlePauseTime_Offline = 0f;

        isBattleStart = false;
        // After this, getInstance returns null and the static time helpers that dereference it
        // throw.
        _instance = null;
    }

    private IEnumerator startMain()
    {
        // UIの初期化が終わるまで待つ。
        while (m_gm.UI.isFrontInitialize == false) {
            // Waits one frame at a time until the UI front has finished initializing.
            yield return null;
        }

        // The flag is reset before initialize starts, so the wait below cannot pass on a stale
        // true.
        m_bInitComp = false;
        StartCoroutine(initialize());
        while (m_bInitComp == false) {
            yield return null;
        }

        m_gm.UI.startScene(null);
        yield return StartCoroutine(startCameraView());

        //battle start

        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE) {
            // PROLOGUE_1 skips the server start call and goes straight to the start production.
            if (_tempBattleType == BATTLETYPE.PROLOGUE_1) {
                StartBattleStartProduction(() => {
                    StartBattle();
                });
            } else {
                // The server start call finishes, then the start production plays, and StartBattle
                // runs from the production's completion callback.
                SendAPI_BattleStart(() => {
                    StartBattleStartProduction(() => {
                        StartBattle();
                    });
                });
            }
        } else {
            // Online, this only reports that local initialization is done; StartBattle is not
            // called here.
            BattleNetworkSystem.getInstance.SetInitEndStatus(true);
        }
    }

    /// <summary>
    /// Set true in StartBattle and false in BattleEndProcess and OnDestroy. While false, the time
    /// helpers report 0.
    /// </summary>
    public bool isBattleStart {
        get;
        set;
    }
    /// <summary>
    /// Resets speed, commands and clocks, then registers time-limit actions with the time manager.
    /// For prologues it only sets an empty header timer. Otherwise a 180 s action decides the
    /// result or starts a 61 s sudden-death action, and a 120 s action speeds up costs.
    /// </summary>
    public void StartBattle(Action pOnBattleFinishCallBack = null)
    {
        // Reset PlaySpeed
        playSpeed_now = playSpeed_reset;

        // Commands queued before the start are discarded.
        GameManager.getInstance.battleManager.commandManager.ClearBattleCommands();
        this.OnBattleFinishCallBack = pOnBattleFinishCallBack;

        // Raised before the clock anchors are read, because the time helpers return 0 while it is
        // false.
        isBattleStart = true;

        // Set Battle Time
        if (IsOnlineBattle) {
            // Online battle time is measured from this UTC moment.
            m_timeBattleStartUtcTime_Sync = Util.UtcNow;
        }

        TrackingSDKManager.setTrackPoint(IsOnlineBattle ? TrackingSDKManager.TRACKTAG.Start_PVP : TrackingSDKManager.TRACKTAG.Start_PVE);

        // Anchors offline time at the current Unity time and clears the pause sum.
        m_timeBattleStart_Unity = Time.time;

        m_timeBattlePauseSum = 0f;
        battleStartDate = DateTime.Now.AddSeconds(0);

        // --------- Call ------------ 
        m_hudManager.fadein();
        // The time manager is initialized before any TimeAction below is registered with it.
        m_gm.battleManager.battleTimeManager.Init();
        // ----------------------------

        if (_tempBattleType == BATTLETYPE.PROLOGUE_1 || _tempBattleType == BATTLETYPE.PROLOGUE_2) {
            // Prologue battles register no time limit; the header timer gets null.
            if (battleHeaderMenu != null) {
                battleHeaderMenu.SetInitBattleTimer(null);
            }
        } else {
            // The normal time limit is 180 s. When it fires, a decided time-up ends the battle;
            // otherwise sudden death starts and the sudden-death object is shown.
            float tempOnBattle_NormalTime_End = 180;
            TimeAction ta_BattleEnd = new TimeAction(() => {
                // 時間内に勝敗が決まらなかったら
                if (m_gm.battleManager.ChackBattleTimeUpEnd()) {
                    m_gm.battleManager.isTimeOut = true;
                    m_gm.battleManager.BattleTimeUp();
                }
                // サドンデスモードに入る
                else {
                    // Otherwise the extra-time production plays, the sudden-death flag and object
                    // are set, and a 61 s action that ends the battle by timeout is registered.
                    StartBattleExtraTimeDemo();
                    m_gm.battleManager.isSuddonDeathMode = true;
                    SetActiveSuddonDeathObject(true);

                    // サドンデスモードに入る
                    var ta_SuddonDeathTimeAction = new TimeAction(() => {
                        m_gm.battleManager.isTimeOut = true;
                        m_gm.battleManager.BattleTimeUp();
                    }, 61f);
                    // Registered from inside the 180 s action, and handed to the header timer so
                    // the display switches to it.
                    m_gm.battleManager.battleTimeManager.SetTimeAction(ta_SuddonDeathTimeAction);

                    if (battleHeaderMenu != null) {
                        battleHeaderMenu.SetInitBattleTimer(ta_SuddonDeathTimeAction);
                    }
                }

            }, tempOnBattle_NormalTime_End);
            m_gm.battleManager.battleTimeManager.SetTimeAction(ta_BattleEnd);

            // Fires at 180 - 60 = 120 s, playing the cost speed-up production and switching
            // provisions to sudden-death mode.
            float tempTickSuddonDeath = tempOnBattle_NormalTime_End - 60f;
            TimeAction ta_tempTickSuddonDeath = new TimeAction(() => {

                StartBattleCostSpeedUpDemo();
                m_gm.battleManager.bringProvitionsSystem.SetSuddonDeath();
            }, tempTickSuddonDeath);
            m_gm.battleManager.battleTimeManager.SetTimeAction(ta_tempTickSuddonDeath);

            if (battleHeaderMenu != null) {
                // The header timer first tracks the 180 s action.
                battleHeaderMenu.SetInitBattleTimer(ta_BattleEnd);
            }
        }


        // Offline battles also get their scripted commands. The provision recovery micro-coroutine
        // then starts and is disposed together with this component through AddTo.
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE) {
            Offline_CreateBattleAutoCommand();
        }

        // CreateBringProvisions Coroutine Call
        Observable.FromMicroCoroutine(m_gm.battleManager.bringProvitionsSystem.RecoveryBringProvisions)
                    .Subscribe(_ => { })
                    .AddTo(this);

        m_gm.battleManager.strategyManager.Init();
        m_gm.state.setBattleState(StateManager.BATTLESTATE.NONE);
    }

    public void Offline_CreateBattleAutoCommand()
    {
        // Each scripted command becomes a TimeAction. A null result for this episode registers
        // nothing.
        var autoCommandDatas = GetAutoCommandDatas();

        if (autoCommandDatas != null) {
            for (int i = 0; i < autoCommandDatas.commands.Count; i++) {
                // The time manager executes each action when its time arrives.
                m_gm.battleManager.battleTimeManager.SetTimeAction(autoCommandDatas.commands[i].CreateTimeAction());
            }
        }
    }

    public AutoCommandDatas GetAutoCommandDatas()
    {
        // Scripted data is looked up by the current battle episode ID.
        var key = GameManager.getInstance.battleManager.nowBattleEpisodeID;
        return GameManager.getInstance.scriptable.GetBattleAutoCommandDatas(key);
    }

    /// <summary>
    /// 通常時間制限を超えた
    /// 
    /// --- 以下、全てのアクションよりも前に行われる ----
    /// 
    /// 残り軍勢ポイントを比較し
    /// 勝敗が決まれば勝敗処理
    /// 勝敗決まらなければ
    /// 追加時間制限を設けサドンデスモードへ
    /// </summary>
    private void OnBattle_NormalTime_End()
    {
        // 時間内に勝敗が決まらなかったら
        if (m_gm.battleManager.ChackBattleTimeUpEnd()) {
            // Runs the same decision as the inline 180 s action in StartBattle.
            m_gm.battleManager.isTimeOut = true;
            m_gm.battleManager.BattleTimeUp();
        }
        // サドンデスモードに入る
        else {
            // Unlike the inline action in StartBattle, this path does not call
            // SetActiveSuddonDeathObject.
            StartBattleExtraTimeDemo();
            m_gm.battleManager.isSuddonDeathMode = true;

            // サドンデスモードに入る
            var ta_SuddonDeathTimeAction = new TimeAction(() => {
                m_gm.battleManager.isTimeOut = true;
                m_gm.battleManager.BattleTimeUp();
            }, 61f);

            m_gm.battleManager.battleTimeManager.SetTimeAction(ta_SuddonDeathTimeAction);

            if (battleHeaderMenu != null) {
                battleHeaderMenu.SetInitBattleTimer(ta_SuddonDeathTimeAction);
            }
        }
    }

    /// <summary>
    /// サドンデスモード　スタートタイミング　
    /// </summary>
    private void OnBattle_SuddenDeath_Start()
    {
        // Runs the same steps as the 120 s action registered in StartBattle.
        StartBattleCostSpeedUpDemo();
        m_gm.battleManager.bringProvitionsSystem.SetSuddonDeath();
    }

    /// <summary>
    /// サドンデスモード　終了タイミング
    /// </summary>
    private void OnBattle_SuddenDeath_End()
    {
    }

    /// <summary>
    /// 最初の初期化処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator initialize()
    {
        // Order matters: manager init, user data, enemy squads, deck and ougi setup, then resource
        // and stage loading, camera placement, actor spawn and max force, and finally the header
        // refresh loop and the completion flag.
        BattleManager bm = GameManager.getInstance.battleManager;

        // BattleManager Param Initilalize
        m_gm.battleManager.init();

        //	Set Player Userdata
        bm.allyUserData.SetPlayerUserData();

        // Set Enemy Userdata
        bm.createEnemySquads();

        // PlayerUserInfoを所持する場合 
        // 自軍デッキの作成
        m_gm.battleManager.allyDeckSystem.SetDeckData(bm.allyUserData.squadInfo.heros.ToArray());
        // Hands are dealt only after the deck data has been set from the squad's hero list.
        m_gm.battleManager.allyDeckSystem.InitHands();

        // Set Ougi Info
        var allyGeneal = bm.allyUserData.GetGeneralHeroInfo();
        // The ally ougi system is set up from the general hero's ID, awaken flag and active skill;
        // the enemy's from its base enemy ID.
        bm.allyOugiSystem.SetInit(allyGeneal.id, allyGeneal.isAwaken, allyGeneal.activeSkillID, allyGeneal.id);

        var enemyGeneal = bm.enemyUserData.GetGeneralEnemyInfo();
        bm.enemyOugiSystem.SetInit(enemyGeneal.baseEnemyID, enemyGeneal.isAwaken, enemyGeneal.activeSkillID, enemyGeneal.baseEnemyID);

        // When the serialized reference is empty, the scene is searched for a
        // DragDummySoldierSystem. If none is found it stays null and SetInit is skipped.
        if (_dragDummySoldierSystem == null) {
            _dragDummySoldierSystem = FindObjectOfType<DragDummySoldierSystem>();
        }

        if (_dragDummySoldierSystem != null) {
            _dragDummySoldierSystem.SetInit();
        }

        // リソースのロード
        yield return StartCoroutine(initializeBattleResouce());

        // 戦場の設定読み込み
        yield return StartCoroutine(LoadStage("BT90003"));
        // The stage model must be loaded by LoadStage before this instantiates it.
        CreateStageModel();

        // A 0.1 s scaled wait before the camera is positioned.
        yield return new WaitForSeconds(0.1f);

        // カメラのポジション設定
        yield return StartCoroutine(startInitCameraPosition());

        // 編成の自軍のActorの配置
        setInitSquad();

        // Spawning runs only after the stage and camera are in place.
        m_gm.battleActorManager.spawnActor(string.Empty);

        m_gm.battleManager.setAllMaxForce();

        // The header refresh loop runs for the life of this component.
        StartCoroutine(updateUIHeader());

        // Lets startMain continue and lets Update start stepping.
        m_bInitComp = true;
        yield return null;
    }

    private IEnumerator updateUIHeader()
    {
        // Refreshes the header every 0.1 s of real time, so neither time scale nor play speed
        // slows it.
        while (true) {
            if (m_gm.UI.uiBattleHeader != null) {
                m_gm.UI.uiBattleHeader.updateValue();
            }
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }

    private IEnumerator startInitCameraPosition()
    {
        // A guest online starts from the enemy-side camera arrangement; the host and offline play
        // use the ally-side one.
        BattleGroundSetting ginfo = GameManager.getInstance.battleManager.battleGroundSetting;
        UnityEngine.Camera cam = GameManager.getInstance.MainCamera;

        {
            BattleGroundSetting.ArrangementInfo ainfo = null;
            if (m_gm.battleManager.battleType == BATTLETYPE.ONLINE) {
                if (BattleNetworkSystem.getInstance.isHost == false) {
                    ainfo = ginfo.getInfo("enecam1");
                } else {
                    ainfo = ginfo.getInfo("allycam1");
                }
            } else {
                ainfo = ginfo.getInfo("allycam1");
            }
            // Throws when the stage defines no arrangement with the requested name.
            cam.transform.localPosition = ainfo.position;
            cam.transform.localEulerAngles = ainfo.eulerAngle;
            GameManager.getInstance.cameraController.updateFaceIconScale();

            yield return null;
        }
    }

    // camera視点切り替え演出
    private IEnumerator startCameraView()
    {
        // Hides the fade, then refreshes face icon scales every frame until more than 1 s of level
        // time has passed.
        BattleGroundSetting ginfo = GameManager.getInstance.battleManager.battleGroundSetting;
        CameraController cameraController = GameManager.getInstance.cameraController;
        UnityEngine.Camera cam = GameManager.getInstance.MainCamera;

        m_gm.UI.fade.gameObject.SetActive(false);

        BattleGroundSetting.ArrangementInfo ainfo = null;
        if (m_gm.battleManager.battleType == BATTLETYPE.ONLINE) {
            ainfo = ginfo.getInfo("enecam1");
        } else {
            ainfo = ginfo.getInfo("allycam1");
        }

        // Timed with Time.timeSinceLevelLoad, so the one-second wait follows time scale.
        float startTime = Time.timeSinceLevelLoad;
        float diff = 0.0f;
        float rate = 0.0f;
        float actionTime = 1.0f;

        bool zoomin = true;
        while (zoomin) {
            diff = Time.timeSinceLevelLoad - startTime;
            if (diff > actionTime) {
                GameManager.getInstance.cameraController.updateFaceIconScale();
                zoomin = false;
                yield return null;
            }
            rate = diff / actionTime;
            GameManager.getInstance.cameraController.updateFaceIconScale();
            yield return null;
        }

        if (zoomin) {
            yield return null;
        }
        yield return null;
    }

    private IEnumerator initializeBattleResouce()
    {
        // Loads sound effects, then base resources, then per-character images, offline-only name
        // and title images, and finally soldier models and materials. Each stage waits on flags or
        // counters set by load callbacks.
        BattleResourceManager resManager = m_gm.battleManager.resourceManager;

        // Incremented before each preload and decremented in its callback. The count cannot reach
        // 0 early even if a callback runs synchronously, and the wait below blocks until every
        // callback has run.
        int loadCount = 0;

        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_SHUTSUJIN", () => {
            --loadCount;
        });

        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_BUF", () => {
            --loadCount;
        });

        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_DEBUF", () => {
            --loadCount;
        });
        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_GEKIHA", () => {
            --loadCount;
        });

        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_KATANA", () => {
            --loadCount;
        });
        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_YARI", () => {
            --loadCount;
        });
        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_GUN", () => {
            --loadCount;
        });

        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_YUMIYA", () => {
            --loadCount;
        });
        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_YUMIYA_HIT", () => {
            --loadCount;
        });
        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_TAIHOU", () => {
            --loadCount;
        });
        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_ISSEN", () => {
            --loadCount;
        });
        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_FUJUTSU1", () => {
            --loadCount;
        });
        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_FUJUTSU2", () => {
            --loadCount;
        });
        ++loadCount;
        SoundManager.getInstance.preloadSE("SE_BTL_COUNTDOWN", () => {
            --loadCount;
        });

        // Waits until all fourteen sound callbacks have fired.
        while (loadCount > 0) {
            yield return null;
        }


        // Set by the resource manager's completion callback; the loop below waits on it.
        bool bResorceLoad = false;

        resManager.initResourceLoad(() => {
            bResorceLoad = true;
        });

        while (bResorceLoad == false) {
            yield return null;
        }
        yield return null;


        // The loading indicator stays up until CloseLoading at the end of this coroutine.
        APIManager.instance.ShowLoading();
        // 軍勢の職種リスト
        List<JOBTYPE> jobTypes = new List<JOBTYPE>();

        // 自軍のキャラ一覧
        List<long> decks = GameManager.getInstance.battleManager.allyUserData.squadInfo.heros;

        // 敵軍のキャラ一覧
        List<EnemyInfo> enemyDeck = new List<EnemyInfo>();
        List<EnemyInfo> enemys = GameManager.getInstance.battleManager.enemyUserData.squadInfo.enemys;

        // キャラID一覧
        List<string> ids = new List<string>();
        List<string> userHeroIDs = new List<string>();

        // 覚醒フラグ一覧 今回の同キャラでの比較には必須。
        List<bool> awakes = new List<bool>();

        // 自分の総大将キャラID
        var allyGeneralID = GameManager.getInstance.battleManager.allyUserData.generalActorObjID;

        // 相手の総大将キャラID
        List<string> enemyGeneralID = new List<string>();
        // Enemy generals are the enemy's current general plus, when the scripted commands include
        // a general change, the enemy at that command's index.
        enemyGeneralID.Add(GameManager.getInstance.battleManager.enemyUserData.generalActorObjID);

        AutoCommandDatas datas = GetAutoCommandDatas();
        if (datas != null) {
            // An index of -1 means the script has no general change.
            int index = datas.GetCommandActionInGeneralChange();
            if (index != -1) {
                enemyGeneralID.Add(enemys[index].objID);
            }
        }

        // ---------- //

        // 相手の軍勢キャラ一覧
        for (int i = 0; i < enemys.Count; i++) {
            enemyDeck.Add(enemys[i]);
        }

        // 自分の軍勢キャラの名前取得
        for (int i = 0; i < decks.Count; i++) {
            // For each deck position, the hero ID, awaken flag and job type are recorded. ids and
            // awakes grow together, so index i names the same character in both.
            var heroInfo = GameManager.getInstance.battleManager.allyUserData.GetHeroInfo(i);

            ids.Add(heroInfo.id);
            userHeroIDs.Add(heroInfo.id);
            awakes.Add(heroInfo.isAwaken);


            // Job types are de-duplicated, so each soldier model is loaded once.
            if (jobTypes.Contains(heroInfo.jobType) == false) {
                jobTypes.Add(heroInfo.jobType);
            }
        }


        // ★敵軍隊名前リスト 味方と同じく、職種ごとにデータを順番に追加
        for (int i = 0; i < enemyDeck.Count; i++) {
            EnemyInfo loop_info = enemyDeck[i];

            // Enemies with an empty objID are skipped entirely, which keeps ids and awakes
            // aligned.
            if (string.IsNullOrEmpty(loop_info.objID) == false) {
                string uniqueEnemyID = loop_info.objID;
                ids.Add(uniqueEnemyID);
                awakes.Add(enemyDeck[i].isAwaken);


                if (jobTypes.Contains(enemyDeck[i].jobType) == false) {
                    jobTypes.Add(enemyDeck[i].jobType);
                }
            }
        }

        // Index i in both arrays refers to the same character: allies first, then the enemies that
        // were kept.
        string[] testCharIDs = ids.ToArray();
        bool[] testAwakes = awakes.ToArray();

        // Images already cached for an ID and awaken flag pair are skipped. The same character
        // with a different flag is loaded separately.
        resManager.Init();
        for (int i = 0; i < testCharIDs.Length; i++) {
            if (resManager.isCharImage(testCharIDs[i], testAwakes[i])) {
                continue;
            }

            // 覚醒フラグでアセット名を分岐
            var assetname = "";
            // Awakened characters use assets suffixed _2 and others _1.
            if (testAwakes[i])
                assetname = "_2";
            else
                assetname = "_1";

            Vector2 pivod = new Vector2(.5f, .5f);

            BattleResourceManager.CharResource resInfo = new BattleResourceManager.CharResource();

            // Despite their names, the isLoaded flags mean still loading: each starts true and is
            // set false by its callback, or set at once when that asset is not needed.
            bool isLoaded1 = true;

            // The battle icon prefab is loaded only for the player's own heroes.
            if (userHeroIDs.Contains(ids[i])) {
                ResourceManager.load<GameObject>("character/" + ids[i] + "/battle", "battleIcon" + assetname, (state) => {
                    if (state != null) {
                        GameObject icon = state.asset<GameObject>();
                        resInfo.icon = icon;
                        if (icon.GetComponent<Image>()) {
                            resInfo.iconImage = icon.GetComponent<Image>().sprite;
                            resInfo.iconMaterial = icon.GetComponent<Image>().material;
                            // Swaps the icon material's shader for the one Shader.Find returns
                            // under the same name.
                            resInfo.iconMaterial.shader = UnityEngine.Shader.Find(resInfo.iconMaterial.shader.name);
                        }
                    }
                    isLoaded1 = false;
                 
                }, true); //icon
            } else {
                isLoaded1 = false;
            }

            bool isLoaded2 = true;

            // Cut-in images are loaded for the ally general and for enemy generals, except enemy
            // generals in PROLOGUE_1.
            if (allyGeneralID == ids[i] || (enemyGeneralID.Contains(ids[i]) && _tempBattleType != BATTLETYPE.PROLOGUE_1)) {
                ResourceManager.load<Sprite>("character/" + ids[i] + "/cutin", "cutin" + assetname + "_img", (state) => {
                    if (state != null) {
                        Sprite cutInImage = state.asset<Sprite>();

                        resInfo.cutInImage = cutInImage;
                    }
                    isLoaded2 = false;
                }, true); //cutin画像
            } else {
                isLoaded2 = false;
            }

            bool isLoaded3 = true;

            // Large images are loaded for every general, with no prologue exception.
            if ((allyGeneralID == ids[i] || enemyGeneralID.Contains(ids[i]))) {
                ResourceManager.load<Sprite>("character/" + ids[i] + "/battle", "battle_cutin" + assetname + "_img", (state) => {
                    if (state != null) {
                        Sprite largeImage = state.asset<Sprite>();

                        resInfo.largeImage = largeImage;
                    }
                    isLoaded3 = false;
                }, true); //large画像
            } else {
                isLoaded3 = false;
            }


            bool isLoaded4 = true;

            // The small icon is always loaded and made into a sprite covering the whole texture
            // with a centered pivot.
            ResourceManager.load<Texture2D>("character/" + ids[i] + "/icon", "icon" + assetname + "_img", (state) => {
                if (state != null) {
                    Texture2D smallIconTexture = state.asset<Texture2D>();

                    resInfo.smallIcon = UnityEngine.Sprite.Create(smallIconTexture,
                       new Rect(0, 0, smallIconTexture.width, smallIconTexture.height)
                       , pivod);

                }

                isLoaded4 = false;
            }, true); //icon画像


            // All four loads must finish before resInfo, which the callbacks fill, is cached.
            while (isLoaded1 || isLoaded2 || isLoaded3) {
                yield return null;
            }
            while (isLoaded4) {
                yield return null;
            }

            // Caches the result even when some loads returned nothing, leaving those fields unset.
            resManager.cacheCharImage(testCharIDs[i], testAwakes[i], resInfo);
        }

        // Offline only: loads the enemy name image from the first enemy general's folder, then the
        // episode's story plate.
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE) {
            bool isLoaded1 = true;
            ResourceManager.load<Sprite>("character/" + enemyGeneralID[0], "name_img", (state) => {
                if (state != null) {
                    Sprite enemyNameImage = state.asset<Sprite>();
                    resManager.offlineEnemyName = enemyNameImage;
                }
                isLoaded1 = false;
            });

            while (isLoaded1)
                yield return null;


            bool isLoaded = true;

            var epsodeID = GameManager.getInstance.battleManager.nowBattleEpisodeID;
            // Waits for the storage callback before reading the image.
            UIResourceStorage.getInstance().loadImage(epsodeID, UIResourceStorage.ImageResourceCategory.StoryPlate, () => {
                isLoaded = false;
            });

            while (isLoaded)
                yield return null;

            // Reads the plate image loaded just above; a missing image would throw here.
            var titleImage = UIResourceStorage.getInstance().getImage(epsodeID, UIResourceStorage.ImageResourceCategory.StoryPlate);
            resManager.episodeTitleImage = titleImage.sprite;
        }

        // The soldier model store is initialized before models and materials are registered by job
        // type.
        resManager.InitSoliderModel();

        // 軍勢モデルリソースロード
        List<GameObject> objects = new List<GameObject>();
        // A for-loop variable is shared by all closures, so the callbacks read jobTypes[i]
        // correctly only because each iteration waits for all three loads before i advances.
        for (int i = 0; i < jobTypes.Count; i++) {
            var modelSetting = GameManager.getInstance.scriptable.GetSoldierModelSetting(jobTypes[i]);

            bool isLoaded1 = true;
            ResourceManager.load<GameObject>("battle/unitmodel", modelSetting.prefabName, (state) => {
                if (state != null) {
                    GameObject asset = state.asset<GameObject>();
                    objects.Add(asset);

                    resManager.SetSoldierModelObject(jobTypes[i], asset);
                }
                isLoaded1 = false;
            });

            bool isLoaded2 = true;
            ResourceManager.load<Material>("battle/unitmodel/materials", modelSetting.allyMaterial, (state) => {
                if (state != null) {
                    Material material = state.asset<Material>();

                    resManager.SetSoldierModelMaterial(ARMY.ALLY, jobTypes[i], material);
                }
                isLoaded2 = false;
            });

            bool isLoaded3 = true;
            ResourceManager.load<Material>("battle/unitmodel/materials", modelSetting.enemyMaterial, (state) => {
                if (state != null) {
                    Material material = state.asset<Material>();

                    resManager.SetSoldierModelMaterial(ARMY.ENEMY, jobTypes[i], material);
                }
                isLoaded3 = false;
            });

            // Model, ally material and enemy material must all have arrived before the next job
            // type starts.
            while (isLoaded1 || isLoaded2 || isLoaded3) {
                yield return null;
            }
        }

        // ※この時点では 最初の時だけだと判断
        List<GameObject> obj2 = new List<GameObject>();
        // Each loaded model is instantiated once, one per frame, and every copy is destroyed
        // afterwards, so none of them stays in the scene.
        for (int i = 0; i < objects.Count; ++i) {
            yield return null;

            // Profiler用
            obj2.Add(GameObject.Instantiate(objects[i]) as GameObject);
        }

        for (int i = 0; i < obj2.Count; i++) {
            Destroy(obj2[i]);
        }
        yield return null;

        // Closes the loading indicator opened before the character loads.
        APIManager.instance.CloseLoading();
    }

    public IEnumerator LoadStage(string id)
    {
        // Loads the stage setting prefab by ID and instantiates it.
        GameObject prefab = (GameObject)LoadManager.load("Prefabs/BattleStage/" + id);
        GameObject go = GameObject.Instantiate(prefab);
        // Copying the prefab name drops the (Clone) suffix that Instantiate appends.
        go.name = prefab.name;

        // The prefab must carry a BattleGroundSetting, whose groundPath names the stage model to
        // load.
        GameManager.getInstance.battleManager.battleGroundSetting = go.GetComponent<BattleGroundSetting>();

        string stageName = GameManager.getInstance.battleManager.battleGroundSetting.groundPath;

        bool bLoadStage = false;

        ResourceManager.load<GameObject>("battle/map/stageprefab", stageName, (state) => {
            if (state != null) {
                GameObject asset = state.asset<GameObject>();
                GameManager.getInstance.battleManager.resourceManager.stageModelPrefab = asset;
            }
            // The done flag is set whether or not the asset loaded. On failure stageModelPrefab
            // keeps its previous value.
            bLoadStage = true;
        }
                    , true
                    );

        while (bLoadStage == false) {
            yield return null;
        }
        yield return null;
    }

    public void CreateStageModel()
    {
        // Instantiates the model LoadStage stored, under its prefab's name.
        GameObject go_resource = GameManager.getInstance.battleManager.resourceManager.stageModelPrefab;
        GameObject go = GameObject.Instantiate(go_resource);
        go.name = go_resource.name;
    }

    /// <summary>
    /// 編成画面で設定されているキャラクターを置く
    /// </summary>
    private void setInitSquad()
    {
    }

    private void changeScene(string sceneName)
    {
        // The scene changes only after the fade-out completes.
        m_gm.UI.fade.fadeout(() => {
            m_gm.UI.endScene(false);
            AppManager.getInstance.changeScene(sceneName, true, null);
        }, -1f);
    }

    private void Update()
    {
        // Online, the local player's active time is refreshed every frame, before any early
        // return, so it continues even while paused or initializing.
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE && isBattleStart && BattleNetworkSystem.instance.battleSyncDataManager != null) {
             BattleNetworkSystem.instance.battleSyncDataManager.SetMyPlayerBattleActiveTime();
        }

        // No battle processing in the INIT, EXIT or RESULT states.
        if (m_gm.state.state == StateManager.STATE.INIT
                || m_gm.state.state == StateManager.STATE.EXIT
                || m_gm.state.state == StateManager.STATE.RESULT) {
            return;
        }
        if (m_gm.state.battleState == StateManager.BATTLESTATE.ENDBATTLE
           ) {
            return;
        }

        // No stepping until initialize has finished.
        if (!m_bInitComp) {
            return;
        }


        // While paused, the time manager is told to pause on every frame.
        if (GameManager.getInstance.state.isBattlePause() == true)
        {
            m_gm.battleManager.battleTimeManager.ChangePause(true);
        } else if (m_gm.state.battleState != StateManager.BATTLESTATE.UNITSELECT
                   && m_gm.state.battleState != StateManager.BATTLESTATE.PAUSE
                   && m_gm.state.battleState != StateManager.BATTLESTATE.ENDBATTLE
                  ) {
            // Steps run in every battle state except UNITSELECT, PAUSE and ENDBATTLE.
            UpdateBattleProcess();
        }
    }

    // --------------------------------------------- //
    // ****** ***** ****** ***** ****** ***** ****** *
    //
    //      Core Update Method
    //
    // ==================================================== //
    // ==================================================== //
    private void UpdateBattleProcess()
    {
        // The connection check runs first, then the time manager's per-frame update, then fixed
        // steps up to the current battle time.
        CheckConnectionError();
        UpdateSyncTime();
        UpdateBattleProcess((float)timeSinceBattleStart_MillSeconds);
    }

    /// <summary>
    /// バトルフレームの簡易更新
    /// </summary>
    /// <param name="currentFrameTimeMillSeconds"></param>
    private void UpdateBattleProcess(float currentFrameTimeMillSeconds, int maxUpdateTime = 1000, bool isInSyncTime = false)
    {
        // Start of this frame's stepping, used by the cap below.
        int startTime = lastViewUpdateTime_MillSeconds;

        // 一定間隔ごとに見た目を更新
        while (currentFrameTimeMillSeconds >= lastViewUpdateTime_MillSeconds + BATTLE_UPDATE_INTERVAL_MILLSECONDS) {
            // A zero interval (speed 0) would never advance, so the loop exits.
            if (BATTLE_UPDATE_INTERVAL_MILLSECONDS == 0) {
                break;
            }

            // Fixed-step catch-up: with the last step at 1000, now at 1130 and a 50 ms interval,
            // steps run at 1050 and 1100, and the remaining 30 ms waits for the next frame.
            lastViewUpdateTime_MillSeconds += BATTLE_UPDATE_INTERVAL_MILLSECONDS;

            // Within each step, due commands run first, then data, then view.
            UpdateReceiveCommands(lastViewUpdateTime_MillSeconds, isInSyncTime);

            UpdateBattleData();

            bool isUpdateSync;
            // The view update may apply a held snapshot and report its time.
            int syncBattleTime_MillSeconds = UpdateBattleView(lastViewUpdateTime_MillSeconds, out isUpdateSync);

            // sync設定
            if (isUpdateSync) {
                Debug.Log("Find Sync View Data: BattleTime =" + syncBattleTime_MillSeconds + "| before Sync = " + currentFrameTimeMillSeconds); 
                // Jumping to the snapshot time makes following steps continue from the server's
                // moment.
                lastViewUpdateTime_MillSeconds = syncBattleTime_MillSeconds;
            }

            // ループ内であまり大きい時間を処理させない
            if (lastViewUpdateTime_MillSeconds - startTime > maxUpdateTime) {
                // Stops once more than maxUpdateTime ms have been processed. With the default 1000
                // and 50 ms steps that is 21 steps, and the rest carries to later frames.
                break;
            }
        }

        // Countdown, input and sending run once per frame, after all steps.
        UpdateCountDown();

        UpdateUserInput();

        UpdateSendCommands();
    }

    private void UpdateCountDown()
    {
    }


    private void CheckConnectionError()
    {
    }

    void UpdateSyncTime()
    {
        // The time manager advances once per frame, not once per fixed step.
        m_gm.battleManager.battleTimeManager.UpdateFrame();
    }
    /// <summary>
    /// 送られたコマンドを送信
    /// </summary>
    private void UpdateSendCommands()
    {
    }

    /// <summary>
    /// サーバからのコマンド受信
    /// </summary>
    private void UpdateReceiveCommands(int currentFrameTime_millSeconds, bool isInSyncTime)
    {
        // The command manager is updated first, so commands it has just moved in can run in this
        // step.
        m_gm.battleManager.commandManager.commandUpdate();

        // Executes the commands due at this step's time.
        ExcuteBattleCommandNext(currentFrameTime_millSeconds, isInSyncTime);
    }

    private void UpdateBattleData()
    {
    }

    /// <summary>
    /// <param name="isUpdateSync"></param>
    /// <returns>return viewData battleTime in View</returns>
    /// </summary>
    private int UpdateBattleView(int currentBattleTime_millSeconds, out bool isUpdateSync)
    {
        // 更新情報が適用されるならそちらに更新するいったん 見た目は逐次更新する。画面にはラグがなくなる感じにする
        if (_viewUpdateData_sync != null && _viewUpdateData_sync.battleTime != 0 && _viewUpdateData_sync.battleTime <= currentBattleTime_millSeconds) {
            // A held snapshot applies once the step time reaches its battleTime. A battleTime of 0
            // is never applied.
            int syncViewBattleTime = _viewUpdateData_sync.battleTime;
            SyncUpdateView(_viewUpdateData_sync);
            // Cleared after applying, so each snapshot applies once.
            _viewUpdateData_sync = null;
            isUpdateSync = true;
            return syncViewBattleTime;
        }
        // Update as an offline
        else {
            // Without a snapshot, the strategy AI steps in offline non-prologue battles.
            if (m_gm.battleManager.battleType == BATTLETYPE.OFFLINE) {
                if (_tempBattleType != BATTLETYPE.PROLOGUE_1 && _tempBattleType != BATTLETYPE.PROLOGUE_2) {
                    m_gm.battleManager.strategyManager.Step();
                }
            } else {
                // Online, the AI steps only when the match is against an NPC.
                if (BattleNetworkSystem.getInstance.battleMatchingManager.isBattleWithNPC) {
                    m_gm.battleManager.strategyManager.Step();
                }
            }
        }

        // No snapshot was applied, so the step time is returned unchanged.
        isUpdateSync = false;
        return currentBattleTime_millSeconds;
    }

    private void UpdateUserInput()
    {
        // Only point-sortie touch handling runs per frame.
        onPointerSortieMode();
    }

    /// <summary>
    /// 勝利処理
    /// </summary>
    public void resultWinProcess(BATTLEENDTYPE winType = BATTLEENDTYPE.CASTLE)
    {
        // The result type is stored before BattleEndProcess, which reads no result type itself;
        // the end API calls later read it.
        m_gm.battleManager.resultType = BattleManager.ResultType.Win;
        BattleEndProcess(BATTLERESULT.WIN);

        StartCoroutine(onResultWinProcess(winType));
    }

    IEnumerator onResultWinProcess(BATTLEENDTYPE winType)
    {
        // The scene transition starts only after the result production has finished.
        yield return StartCoroutine(winProduction(winType));
        TransitionBattleEnd();
    }

    public void resultLoseProcess(BATTLEENDTYPE loseType = BATTLEENDTYPE.CASTLE)
    {
        m_gm.battleManager.resultType = BattleManager.ResultType.Lose;

        BattleEndProcess(BATTLERESULT.LOSE);
        StartCoroutine(onResultLoseProcess(loseType));
    }

    IEnumerator onResultLoseProcess(BATTLEENDTYPE loseType)
    {
        yield return StartCoroutine(loseProduction(loseType));
        TransitionBattleEnd();
    }

    public void resultDrawProcess()
    {
        m_gm.battleManager.resultType = BattleManager.ResultType.Draw;

        BattleEndProcess(BATTLERESULT.DRAW);
        StartCoroutine(onResultDrawProcess());
    }

    IEnumerator onResultDrawProcess()
    {
        yield return StartCoroutine(drawProduction());
        TransitionBattleEnd();
    }

    /// <summary>
    /// バトル勝敗処理
    /// </summary>
    public void BattleEndProcess(BATTLERESULT result)
    {
        // The finish callback runs before the state becomes ENDBATTLE.
        if (OnBattleFinishCallBack != null) {
            OnBattleFinishCallBack();
        }

        // Hides the sudden-death object.
        SetActiveSuddonDeathObject(false);

        // ENDBATTLE makes Update return early, so stepping stops.
        GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.ENDBATTLE);

        List<Actor> allActorList = GameManager.getInstance.battleActorManager.actors;

        // Null entries in the actor list are skipped.
        for (int i = 0; i < allActorList.Count; i++) {
            if (allActorList[i] != null)
                allActorList[i].battleResult = result;
        }

        // From here the time helpers report 0.
        isBattleStart = false;

        if (result == BATTLERESULT.WIN) {
            // Only WIN is tracked as a win; LOSE and DRAW are both tracked as losses.
            TrackingSDKManager.setTrackPoint(IsOnlineBattle ? TrackingSDKManager.TRACKTAG.Win_PVP : TrackingSDKManager.TRACKTAG.Win_PVE);
        } else {
            TrackingSDKManager.setTrackPoint(IsOnlineBattle ? TrackingSDKManager.TRACKTAG.Lose_PVP : TrackingSDKManager.TRACKTAG.Lose_PVE);
        }
    }

    /// <summary>
    /// バトル画面から画面遷移
    /// </summary>
    public void TransitionBattleEnd()
    {
        // Online battles go to the PVP result flow; all others go to the NPC flow.
        if (IsOnlineBattle) {
            TransitionBattleEnd_PVP();
        } else {
            TransitionBattleEnd_NPC();
        }
    }

    public void TransitionBattleEnd_NPC()
    {
        // PROLOGUE_1 sends no end API: it sets the main tutorial status, plays the OP3 production
        // and loads the tutorial hub when it finishes.
        if (_tempBattleType == BATTLETYPE.PROLOGUE_1) {
            GameManager.getInstance.user.userTutorialStatus[TUTORIAL.MAIN] = 110;
            CreateProduction_OP3(
                                                    () => {
                },
                () => {
                    AppManager.getInstance.loadScene("TutorialHub");
                });
        } else if (_tempBattleType == BATTLETYPE.PROLOGUE_2) {
            // PROLOGUE_2 sends the end API first, then sets the tutorial status and loads the
            // tutorial hub.
            SendAPI_BattleEnd(() => {
                GameManager.getInstance.user.userTutorialStatus[TUTORIAL.MAIN] = 310;
                AppManager.getInstance.loadScene("TutorialHub");
            });
        } else {
            SendAPI_BattleEnd(() => {
                // A story still marked InBattle is moved to FirstBackMypage before returning to
                // the map.
                if (GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress == OnProgressStoryInfo.OnProgress.InBattle) {
                    GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.FirstBackMypage;
                }
                AppManager.getInstance.loadScene("MyPageMap");
            });
        }
    }

    public void TransitionBattleEnd_PVP()
    {
        SendAPI_BattleEnd(() => {
            // Without an end message, the callback returns without leaving the battle; the error
            // dialog raised in PVPBattleEndConnect moves to the title scene.
            if (BattleNetworkSystem.getInstance.pvpBattleEndRcvMessage == null) {
                return;
            }

            // BGM再生
            var bgm = GameManager.getInstance.battleManager.resultType == BattleManager.ResultType.Win ? BGM.BATTLE_WIN : BGM.BATTLE_LOSE;

            SoundManager.PlayBGM(bgm, true, true, () => { });

            // The result dialog receives both the start and end messages and returns to my page
            // when closed.
            DialogUtility.ShowBattleResultPVPDialog(BattleNetworkSystem.getInstance.pvpBattleStartRcvMessage, BattleNetworkSystem.getInstance.pvpBattleEndRcvMessage, () => {
                AppManager.getInstance.changeScene_MyPage(UIMyPageFooter.FooterButtonType.battle);
            }
            );

        });
    }

    public void SendAPI_BattleStart(Action action = null)
    {
        // Only offline battles call the start API; for any other type nothing runs and action is
        // never invoked.
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE) {
            Observable.FromCoroutine(NPCBattleStartConnect)
            .Subscribe(_ => {
                if (action != null)
                    action();
            })
            .AddTo(this);

        }
    }

    public void SendAPI_BattleEnd(Action action = null)
    {
        // FromCoroutine emits once the coroutine completes, so action runs after the end API call
        // has returned.
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE) {
            Observable.FromCoroutine(NPCBattleEndConnect)
            .Subscribe(_ => {
                if (action != null)
                    action();
            })
            .AddTo(this);
        } else {
            Observable.FromCoroutine(PVPBattleEndConnect)
            .Subscribe(_ => {
                if (action != null)
                    action();
            })
            .AddTo(this);
        }
    }

    /// <summary>
    /// NPCバトル開始連携
    /// </summary>
    public IEnumerator NPCBattleStartConnect()
    {
        // Yields one frame and does nothing else.
        yield return null;
    }

    /// <summary>
    /// NPCバトル終了連携
    /// </summary>
    public IEnumerator NPCBattleEndConnect()
    {
        //戦闘の勝敗判定
        bool win = m_gm.battleManager.resultType == BattleManager.ResultType.Win ? true : false;
        //戦闘に出撃した編成番号
        int deckNo = (int)m_gm.user.userSquadInfo.selectSquad;
        //キャラクターの状態
        Dictionary<long, int> fortout = new Dictionary<long, int>();
        Dictionary<long, int> killed = new Dictionary<long, int>();
        Dictionary<long, int> died = new Dictionary<long, int>();
        //バトル終了時の日時取得
        float dateTime = 0;
        // Each dictionary is sent with a single entry mapping 0 to 0.
        fortout.Add(0, 0);
        killed.Add(0, 0);
        died.Add(0, 0);

        // The server result callback is empty; the coroutine only waits for the call to finish.
        yield return
           APICall.BattleEnd(
              (result) => {
            },
              GameManager.getInstance.battleManager.nowBattleServerID,
              win,
              deckNo,
              fortout,
              killed,
              died,
              dateTime);

        yield return null;
    }

    /// <summary>
    /// PVPバトル終了連携
    /// </summary>
    public IEnumerator PVPBattleEndConnect()
    {
        // Refreshes the local view data before the results are read.
        UpdateViewData(viewUpdateData);

        // The room ID comes from the PVP start message.
        var roomID = BattleNetworkSystem.getInstance.pvpBattleStartRcvMessage.PvPBattleInfo.RoomID;


        /*
         * 勝利→1
         * 敗北→-1
         * 引き分け→0
         */
        int win = 0;
        // Win maps to 1, Lose to -1 and Draw to 0; any other result type stays 0.
        if (m_gm.battleManager.resultType == BattleManager.ResultType.Win) {
            win = 1;
        } else if (m_gm.battleManager.resultType == BattleManager.ResultType.Lose) {
            win = -1;
        } else if (m_gm.battleManager.resultType == BattleManager.ResultType.Draw) {
            win = 0;
        }

        // Picks the local and rival player entries from the view data by host flag.
        var myPlayer = viewUpdateData.GetPlayer(IsHostUser());
        var rivalPlayer = viewUpdateData.GetPlayer(!IsHostUser());

        // 大将はGameManagerに管理してもらう
        var destroyed = m_gm.battleManager.enemyGetPoint;
        // Destroyed is the enemy's point count and broken the ally's; both are sent and also
        // written into the stored end message.
        var broken = m_gm.battleManager.allyGetPoint;

        yield return
        APICall.PvPBattleEnd(
                      (result) => {
            // Success requires a null errorCode and a non-null ResultMessage. Either failure shows
            // an error dialog whose button stops BGM and goes to the title scene.
            if (result.errorCode == null) {
                if (result != null && result.ResultMessage != null) {
                    BattleNetworkSystem.getInstance.pvpBattleEndRcvMessage = (Lambda.Net.PvPBattleEndRcvMessage)result.ResultMessage;
                    BattleNetworkSystem.getInstance.pvpBattleEndRcvMessage.Result.Destroyed = destroyed;
                    BattleNetworkSystem.getInstance.pvpBattleEndRcvMessage.Result.Broken = broken;

                    Debug.Log(JsonUtility.ToJson(BattleNetworkSystem.getInstance.pvpBattleEndRcvMessage));
                } else {
                    DialogUtility.ShowSystemErrorDialog("通信エラー", "通信エラーが発生しました。タイトルに戻ります。", "確認",
                                                        (obj) => {
                        SoundManager.getInstance.stopBGM();
                        AppManager.getInstance.changeScene("Title");
                    });
                }
            } else {
                DialogUtility.ShowSystemErrorDialog("通信エラー", "通信エラーが発生しました。タイトルに戻ります。", "確認",
                                                    (obj) => {
                    SoundManager.getInstance.stopBGM();
                    AppManager.getInstance.changeScene("Title");
                });
            }
        },
                    roomID, win, destroyed, broken
                    );


        yield return null;
    }
    #region StartBattleStartProduction

    /// <summary>
    /// バトル開始演出
    /// </summary>
    public void StartBattleStartProduction(Action callBack = null)
    {
        // Hides the fade before the start production. The callback runs from the production's
        // finish callback.
        m_gm.UI.fade.gameObject.SetActive(false);

        BattleStartDemo.create(
                                null,
                                () => {
            if (callBack != null) {
                callBack();
            }

        });
    }

    /// <summary>
    /// バトル終了演出（戦闘不能発生時のみ）
    /// </summary>
    /// <param name="callBack"></param>
    public void StartBattleEndDemo(Action callBack = null)
    {
        BattleEndDemo.create(
                                null,
                                () => {
            if (callBack != null) {
                callBack();
            }

        });
    }

    /// <summary>
    /// バトル延長戦演出
    /// </summary>
    public void StartBattleExtraTimeDemo(Action callBack = null)
    {
        BattleExtraTimeDemo.create(
                                    null,
                                    () => {
            if (callBack != null) {
                callBack();
            }

        });
    }

    /// <summary>
    /// バトル出撃コストUP演出
    /// </summary>
    public void StartBattleCostSpeedUpDemo(Action callBack = null)
    {
        BattleCostSpeedUpDemo.create(
                                    null,
                                    () => {
            if (callBack != null) {
                callBack();
            }

        });
    }

    /// <summary>
    /// 勝利演出
    /// </summary>
    /// <param name="endType"></param>
    /// <returns></returns>
    IEnumerator winProduction(BATTLEENDTYPE endType)
    {
        bool wait = true;
        // A castle finish, or any offline finish, plays the result production; an online
        // non-castle finish plays the end production. The coroutine waits for the finish callback.
        if (endType == BATTLEENDTYPE.CASTLE || !IsOnlineBattle) {
            BattleResultDemo.create(
                                    BATTLERESULT.WIN,
                                    () => {

                },
                                    () => {
                    wait = false;
                }, null, false
                                    );
        } else {
            BattleEndDemo.create(
                                    () => {

                },
                                    () => {
                    wait = false;
                });
        }

        while (wait)
            yield return null;
    }

    /// <summary>
    /// 敗北演出
    /// </summary>
    /// <param name="endType"></param>
    /// <returns></returns>
    IEnumerator loseProduction(BATTLEENDTYPE endType)
    {
        bool wait = true;

        // A castle loss plays the result production. An offline non-castle loss plays nothing and
        // continues at once. An online non-castle loss plays the end production.
        if (endType == BATTLEENDTYPE.CASTLE) {
            BattleResultDemo.create(
                        BATTLERESULT.LOSE,
                        () => {

            },
                        () => {
                    wait = false;
            }, null, false
                        );
        } else if (!IsOnlineBattle) {
            // バトル終了演出していないのでスルー
            wait = false;
        } else {
            BattleEndDemo.create(
                                    () => {

                },
                                    () => {
                    wait = false;
                });
        }


        while (wait)
            yield return null;
    }


    /// <summary>
    /// 引き分け演出
    /// </summary>
    /// <returns></returns>
    IEnumerator drawProduction()
    {
        bool wait = true;
        // A draw always plays the end production and waits for its finish callback.
        BattleEndDemo.create(
                                    () => {

        },
                                    () => {
                wait = false;
        });

        while (wait)
            yield return null;
    }
    #endregion
    /// <summary>
    /// サドンデスモード用UI設定
    /// </summary>
    /// <param name="isActive"></param>
    public void SetActiveSuddonDeathObject(bool isActive)
    {
        // Without an assigned object, nothing happens.
        if (_suddenDeathObject == null) {
            return;
        }
        _suddenDeathObject.SetActive(isActive);
    }

    /// <summary>
    /// OP3 オープニング演出（チュートリアルでのみ利用
    /// </summary>
    /// <returns></returns>
    public DemoController CreateProduction_OP3(Action createCallback, Action finishCallback)
    {
        DemoController controller = DemoController.createView("CutIn/Title/OP3",
                                                              createCallback,
                                                              finishCallback
                                                             );
        // Both init steps run before the controller is returned.
        controller.init();
        controller.initAfter();

        return controller;
    }
    /// <summary>
    /// アドベンチャーを開始する
    /// </summary>
    /// 
    public void PlayAdventure(string chapterId, string scenarioID)
    {
        // Pauses without the retire dialog.
        PauseBattle(false);

        // The battle restarts only after the adventure coroutine completes.
        Observable.FromMicroCoroutine(() => CreateAdventure(chapterId, scenarioID)).Subscribe(_ => ReStartBattle()).AddTo(this);
    }

    IEnumerator CreateAdventure(string chapterId, string scenarioID)
    {
        var advController = AdventureController.CreateAdventur();

        // An unknown chapter ID throws KeyNotFoundException from the dictionary indexer.
        MasterAdvChapterInfo chapterMaster = GameManager.getInstance.master.dicAdvChapterInfo[chapterId];
        bool advFinished = false;

        advController.setSkipEnable(false);
        advController.InitStart(chapterMaster,
                    scenarioID,
                    () => {
            // The finish callback raises the flag the loop below waits on and destroys the
            // adventure object.
            advFinished = true;
            Destroy(advController.gameObject);
        }
                , false, string.Empty, string.Empty, string.Empty
            );
        while (!advFinished) {
            yield return null;
        }
        advController = null;
    }

    public void setMoveActor(Actor moveactor)
    {
        moveActor = moveactor;
    }

    public void setMoveOKAction()
    {
        // moveActor must be an ActorAlly, or this cast throws.
        ActorAlly targetActor = (ActorAlly)moveActor;

        // An object target marks it as user-selected and moves to its position. A position target
        // clears the selection and moves to the tapped point.
        if (targetActorObjectType == ACTOROBJECTTYPE.GAMEOBJECT) {
            targetActor.targetSystem.SetUserSelectedActor(selectTargetActor);
            targetActor.setMove(selectTargetActor, selectTargetActor.transform.position);
        } else {
            targetActor.targetSystem.userSelected = false;
            targetActor.setMove(null, selectPosition);
        }

        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE) {
            var targetType = targetActorObjectType == ACTOROBJECTTYPE.GAMEOBJECT ? 1 : 0;

            var selectTarget = targetType == 1 ? selectTargetActor.transform.position : selectPosition;
        }

        // Afterwards the battle state returns to NONE, actor touch events are re-enabled and the
        // camera leaves the ceiling view.
        GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.NONE);
        GameManager.getInstance.touch.enableActorEvent = true;
        Camera.main.GetComponent<CameraController>().viewReturnFromCeiling();
    }

    public void setMoveCancelAction()
    {
        // Cancelling restores the state, touch events and camera without moving anything.
        ActorAlly targetActor = (ActorAlly)moveActor;
        GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.NONE);
        GameManager.getInstance.touch.enableActorEvent = true;

        Camera.main.GetComponent<CameraController>().viewReturnFromCeiling();
    }
    void onPointerSortieMode()
    {
        // Active only while point-sortie mode is on.
        if (GameManager.getInstance.battleManager.pointSortieMode == false) {
            return;
        }

        TouchUtility touchutility = m_gm.touchUtility;
        // Taps are ray-cast only against the BattleStage and MapActor layers.
        int layerMask = LayerMask.GetMask("BattleStage", "MapActor");
        Vector3 pos = touchutility.getPosition(0);
        RaycastHit hit;
        Ray ray = m_3DCamera.ScreenPointToRay(pos);
        // The begin point is recorded only when the touch starts over one of those layers.
        if (touchutility.isTouchBegan() == true) {
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask) == true) {
                moveSelectBeganPoint = pos;
            }
        } else if (touchutility.isTouchEnded() == true) {
            float nowMoveLength = Vector3.Distance(pos, moveSelectBeganPoint);
            // Releases more than 2 pixels from the begin point count as drags and are ignored.
            // Begin (100,200) and end (101,201) are about 1.41 px apart, which counts as a tap.
            if (nowMoveLength > 2.0f) {
                return;
            }
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask) == true) {
                if (hit.collider == null) {
                }
                GameObject go = hit.collider.gameObject;
                ActorObjectInfo info = ActorObjectInfo.search(go);
                // Taps on actors are ignored; taps on the ground send the hit point to the
                // footer's sortie handler.
                if (info != null) {
                    // Do Nothing
                } else {
                    GameManager.getInstance.UI.uiBattleFooter.InvokePointSortieActor(hit.point);
                }
            }
        }
    }
    void onMoveSelectMode()
    {
        // Runs only during UNITSELECT and not while the camera is in ceiling view.
        if (m_gm.state.battleState != StateManager.BATTLESTATE.UNITSELECT) {
            return;
        }

        if (m_gm.cameraController.m_isCeiling == true) {
            return;
        }
        TouchUtility touchutility = m_gm.touchUtility;
        int layerMask = LayerMask.GetMask("BattleStage", "MapActor");
        Vector3 pos = touchutility.getPosition(0);
        RaycastHit hit;
        Ray ray = m_3DCamera.ScreenPointToRay(pos);
        if (touchutility.isTouchBegan() == true) {
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask) == true) {
                moveSelectBeganPoint = pos;
            }
        } else if (touchutility.isTouchEnded() == true) {
            float nowMoveLength = Vector3.Distance(pos, moveSelectBeganPoint);
            // Here a tap must be under 2 pixels from the begin point.
            if (nowMoveLength < 2.0f) {
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask) == true) {
                    if (hit.collider == null) {
                    }
                    // Reset before the target branches fill it in.
                    selectPosition = Vector3.zero;
                    GameObject go = hit.collider.gameObject;
                    ActorObjectInfo info = ActorObjectInfo.search(go);
                    bool isAllyActor = false;
                    if (info != null) {
                        // Castles, forts, enemies and doors become object targets. A dead castle,
                        // enemy or door ends the handling with no move; forts have no dead check.
                        if (info.actorType == ACTORTYPE.CASTLE) {
                            if (info.actor.isDead == true) {
                                return;
                            }
                            this.targetActorObjectType = ACTOROBJECTTYPE.GAMEOBJECT;
                            this.selectPosition = info.actor.gameObject.transform.position;
                            this.selectTargetActor = info.actor;
                        } else if (info.actorType == ACTORTYPE.FORT) {
                            // Forts are targeted at their transform position, enemies and doors at
                            // the hit position.
                            this.targetActorObjectType = ACTOROBJECTTYPE.GAMEOBJECT;
                            this.selectPosition = info.actor.gameObject.transform.position;
                            this.selectTargetActor = info.actor;
                        } else if (info.actorType == ACTORTYPE.ENEMY) {
                            if (info.actor.isDead == true) {
                                return;
                            }
                            this.targetActorObjectType = ACTOROBJECTTYPE.GAMEOBJECT;
                            this.selectPosition = info.hitPosition;
                            this.selectTargetActor = info.actor;
                            isAllyActor = true;
                        } else if (info.actorType == ACTORTYPE.DOOR) {
                            if (info.getParentObject().GetComponent<ActorDoor>().isDead == true) {
                                return;
                            }
                            this.targetActorObjectType = ACTOROBJECTTYPE.GAMEOBJECT;
                            this.selectPosition = info.hitPosition;
                            this.selectTargetActor = info.actor;
                            isAllyActor = true;
                        } else {
                            // Tapping the actor being moved cancels the move.
                            if (info.actor.id == moveActor.id) {
                                setMoveCancelAction();
                                return;
                            }
                            // Another ally becomes an object target; any remaining actor type
                            // falls back to the tapped ground point.
                            if (info.actorType == ACTORTYPE.ALLY) {
                                this.targetActorObjectType = ACTOROBJECTTYPE.GAMEOBJECT;
                                this.selectPosition = info.actor.gameObject.transform.position;
                                this.selectTargetActor = info.actor;
                            } else {
                                this.targetActorObjectType = ACTOROBJECTTYPE.POSITION;
                                this.selectPosition = hit.point;
                                this.selectTargetActor = null;
                            }
                        }
                    } else {
                        // A hit without actor info targets the tapped point.
                        this.targetActorObjectType = ACTOROBJECTTYPE.POSITION;
                        this.selectPosition = hit.point;
                        this.selectTargetActor = null;
                    }


                    // The move is issued at once after a valid tap.
                    setMoveOKAction();
                    if (isAllyActor == true) {
                        return;
                    }
                }
            }
        }
    }

    #region new Battle Command

    public List<BattleSyncCommand> cmdList_recevied {
        // Both command lists are held by the command manager; these properties only forward to it.
        get { return GameManager.getInstance.battleManager.commandManager.cmdList_recevied; }
    }

    public void AddProcessBattleSynCommand(BattleSyncCommand cmd)
    {
        // Moves a command onto the command manager's processed list.
        GameManager.getInstance.battleManager.commandManager.AddProcessBattleCommand(cmd);
    }

    public List<BattleSyncCommand> cmdList_send {
        get { return GameManager.getInstance.battleManager.commandManager.cmdList_send; }
    }

    public void SendBattleCommand_PlayCard(int userActorDeckIndex, Vector3 cardActorMapPos, string userActorGUID, int activateCost, float invokeDelayTime, bool isNpcEnmey = false)
    {
        // The event code's name is the RPC event string.
        string EVENT = BattleSyncCommand.SynEventCode.ReceiveSortieData.ToString();

        SortieCommand command = new SortieCommand();
        command.actorDeckIndex = userActorDeckIndex;
        command.sortiePosition = cardActorMapPos;
        command.actorGUID = userActorGUID;
        command.cost = activateCost;
        command.invokeDelay = invokeDelayTime;
        // Stamped with the last step time and no extra delay.
        command.SetCreatedAndExcuteTime(timeLastViewUpdate_Seconds, 0f, false);

        // Originalのコード
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE) {
            // Online, the command goes only to the network system; nothing is added to the local
            // lists here.
            BattleNetworkSystem.getInstance.SendBattlePhotonRPC(EVENT, PhotonTargets.AllBufferedViaServer, command, isNpcEnmey);
        }
            // OnlineがOrgianlのコード
            else {
            var code = BattleSyncCommand.SynEventCode.ReceiveSortieData;
            // Offline, an NPC-enemy command gets sender ID 0 and isSelf 0, while a player command
            // carries the user's ID and isSelf 1. ReceiveSortieData picks the side from the
            // header.
            var senderUserID = !isNpcEnmey ? GameManager.getInstance.user.userInfo.userID : 0;
            var isSelf = !isNpcEnmey ? 1 : 0;
            var isFirstSend = 1;
            var frame = 0;
            // The send-list length serves as an increasing send index, which breaks ties when
            // commands share an execute time.
            var sendIndex = cmdList_send.Count;
            var header = new BattleSyncCommand((byte)code, command, senderUserID, true, isSelf, isFirstSend, frame, sendIndex);
            // The same command is added to both lists. The received copy is what
            // ExcuteBattleCommandNext runs, so offline commands take the same timed path as online
            // ones.
            cmdList_send.Add(header);
            var senderHeader = header.header;

            cmdList_recevied.Add(header);
        }
    }

    public void SendBattleCommand_PlayOugi(Vector3 InvokePos, float invokeDelayTime, bool isOfflineEnmey = false)
    {
        string EVENT = BattleSyncCommand.SynEventCode.ReceiveActiveSkillData.ToString();

        ActiveSkillCommand command = new ActiveSkillCommand();

        // Each ougi command gets a new GUID, which the skill code uses to identify the activation.
        command.guid = Guid.NewGuid().ToString();
        command.position = InvokePos;
        command.invokeDelay = invokeDelayTime;
        command.SetCreatedAndExcuteTime(timeLastViewUpdate_Seconds, 0f, false);

        // Originalのコード
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE) {
            BattleNetworkSystem.getInstance.SendBattlePhotonRPC(EVENT, PhotonTargets.AllBufferedViaServer, command, false);
        }
            // OnlineがOrgianlのコード
            else {
            var code = BattleSyncCommand.SynEventCode.ReceiveActiveSkillData;
            var senderUserID = !isOfflineEnmey ? GameManager.getInstance.user.userInfo.userID : 0; // Offlineの場合は　敵側送信コード
            var isSelf = !isOfflineEnmey ? 1 : 0;
            var isFirstSend = 1;
            var frame = 0;
            var sendIndex = cmdList_send.Count;
            var header = new BattleSyncCommand((byte)code, command, senderUserID, true, isSelf, isFirstSend, frame, sendIndex);
            cmdList_send.Add(header);
            var senderHeader = header.header;

            cmdList_recevied.Add(header);
        }
    }

    /// <summary>
    /// バトル　PlaySpeed 1 | 0 change
    /// </summary>
    /// <param name="pPlaySpeed"></param>
    /// <param name="isOfflineEnmey"></param>
    public void SendBattleCommand_ChangePlaySpeed(float pPlaySpeed, bool isOfflineEnmey = false)
    {
        string EVENT = BattleSyncCommand.SynEventCode.ChangePlaySpeed.ToString();

        ChangePlaySpeedCommand command = new ChangePlaySpeedCommand();
        command.playSpeed = pPlaySpeed;
        // Speed changes are stamped with a 0.25 s extra delay, unlike sorties and ougi.
        command.SetCreatedAndExcuteTime(timeLastViewUpdate_Seconds, 0.25f, false);

        // Originalのコード
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE) {
            BattleNetworkSystem.getInstance.SendBattlePhotonRPC(EVENT, PhotonTargets.AllBufferedViaServer, command, false);
        }
            // OnlineがOrgianlのコード
            else {
            var code = BattleSyncCommand.SynEventCode.ChangePlaySpeed;
            var senderUserID = !isOfflineEnmey ? GameManager.getInstance.user.userInfo.userID : 0; // Offlineの場合は　敵側送信コード
            var isSelf = !isOfflineEnmey ? 1 : 0;
            var isFirstSend = 1;
            var frame = 0;
            var sendIndex = cmdList_send.Count;
            var header = new BattleSyncCommand((byte)code, command, senderUserID, true, isSelf, isFirstSend, frame, sendIndex);
            cmdList_send.Add(header);
            var senderHeader = header.header;

            cmdList_recevied.Add(header);
        }
    }

    /// <summary>
    /// 実行順序に基づいてコマンドの実行
    /// </summary>
    public void ExcuteBattleCommandNext(int pBattleTime_MillSeconds, bool isInSyncTime)
    {
        // 送受信処理データ実行
        if (cmdList_recevied == null || cmdList_recevied.Count == 0) {
            // Nothing to run when the received list is null or empty.
            return;
        }
        // Picks unprocessed commands whose execute time is at or before this step's time.
        var _cmdList = cmdList_recevied.FindAll(obj => {
            return !obj.isProcessed && (obj.GetProcessDataExecuteTime() <= pBattleTime_MillSeconds);
        });

        if (_cmdList == null || _cmdList.Count == 0) {
            return;
        }


        // Executeする前に実行時間と送信順でSortする
        _cmdList.Sort((a, b) => a.GetProcessDataExecuteTime() == b.GetProcessDataExecuteTime() ? (a.header.sendIndex - b.header.sendIndex) : (a.GetProcessDataExecuteTime() - b.GetProcessDataExecuteTime()));

        // Sorted by execute time, then by send index: A(1000, idx 3), B(1000, idx 1) and C(950,
        // idx 5) run as C, B, A.
        for (int i = 0; i < _cmdList.Count; i++) {
            if (_cmdList[i].isProcessed == false) {
                var _cmd = _cmdList[i];
                // The sorted copy is iterated, so removing from the received list inside the loop
                // does not disturb it.
                ExcuteBattleCommand(_cmd.header, _cmd.GetProcessData(), isInSyncTime);
                // Each command moves from the received list to the processed list, so it cannot
                // run twice.
                cmdList_recevied.Remove(_cmd);
                AddProcessBattleSynCommand(_cmd);
            }
        }
    }

    /// <summary>
    /// 自分が送信なのに　未処理なコストを取得
    /// </summary>
    /// <returns></returns>
    public int GetMySendUnProcessedSortieCommandCost()
    {
        // Returns 0 as soon as the received list is null or empty.
        if (cmdList_recevied == null || cmdList_recevied.Count == 0) {
            return 0;
        }

        // Filters the send list for the local user's own unprocessed sortie commands.
        var _cmdList = cmdList_send.FindAll(obj => {
            return !obj.isProcessed && (obj.header.eventCode == (int)BattleSyncCommand.SynEventCode.ReceiveSortieData) && (obj.header.senderUserId == GameManager.getInstance.user.userInfo.userID);
        });
        if (_cmdList == null || _cmdList.Count == 0) {
            return 0;
        }

        int unPostCost = 0;

        List<string> actorGuids = new List<string>();
        int count = 0;

        for (int i = 0; i < _cmdList.Count; i++) {
            var data = _cmdList[i].GetProcessData() as SortieCommand;

            // Commands repeating an actor GUID are logged and counted once. Costs 3 (guid a), 4
            // (guid b) and 3 (guid a again) total 7.
            if (actorGuids.Contains(data.actorGUID)) {
                UnityEngine.Debug.LogError("重複送信データ");
            } else {
                count++;
                actorGuids.Add(data.actorGUID);
                unPostCost += data.cost;
            }
        }

        return unPostCost;
    }

    public void ExcuteBattleCommand(BattleSyncCommandSenderHeader cmdHeader, NetWorkCommandBase command, bool isInSyncTime)
    {
        // Dispatches by event code. ReceiveAttackData only requests a view refresh, and unknown
        // codes do nothing.
        var code = cmdHeader.GetSyncEventCode();

        bool isUpdateView = false;

        switch (code) {
            case BattleSyncCommand.SynEventCode.ReceiveSortieData:
                ReceiveSortieData(cmdHeader, (SortieCommand)command);
                isUpdateView = true;
                break;
            case BattleSyncCommand.SynEventCode.ReceiveActiveSkillData:
                ReceiveActiveSkillData(cmdHeader, (ActiveSkillCommand)command, isInSyncTime);
                isUpdateView = true;
                break;
            // Attack commands change nothing here apart from the view refresh.
            case BattleSyncCommand.SynEventCode.ReceiveAttackData:
                isUpdateView = true;
                break;
            case BattleSyncCommand.SynEventCode.ChangePlaySpeed:
                ReceiveChangePlaySpeed(cmdHeader, (ChangePlaySpeedCommand)command);
                isUpdateView = true;
                break;
            default:
                break;
        }

        // View更新
        if (IsSuspend() == true) {
            // Do Nothing
        } else {
            // While suspended, no view data is built.
            if (isUpdateView == true) {
                UpdateViewData(viewUpdateData);
            }
        }
    }

    /// <summary>
    /// 出撃データのセットアップ
    /// </summary>
    void ReceiveSortieData(BattleSyncCommandSenderHeader cmdHeader, SortieCommand command)
    {

        ARMY armType = ARMY.ENEMY;
        BattleActorInfo pTargetActorInfo = null;
        var cost = command.cost;

        // Own commands spawn an ally from the player's deck slot; others spawn an enemy.
        if (cmdHeader.IsSelfSendCommmand()) {
            armType = ARMY.ALLY;
            BattleUserData allyUserData = GameManager.getInstance.battleManager.allyUserData;
            HeroInfo heroInfo = allyUserData.GetHeroInfo(command.actorDeckIndex);
            pTargetActorInfo = new BattleActorInfo(command.actorDeckIndex, heroInfo);
        } else {
            armType = ARMY.ENEMY;

            var bm = GameManager.getInstance.battleManager;

            // Online, the enemy is read straight from the enemy squad list by deck index, which
            // throws for an out-of-range index.
            if (bm.battleType == BATTLETYPE.ONLINE) {
                var squadInfo = bm.enemyUserData.squadInfo;
                var _enemyData = squadInfo.enemys[command.actorDeckIndex];

                pTargetActorInfo = new BattleActorInfo(command.actorDeckIndex, _enemyData);
            } else {
                // Offline, any exception from the enemy lookup drops the command without spawning.
                try {
                    EnemyInfo enemyInfo = bm.enemyUserData.GetEnemyInfo(command.actorDeckIndex);
                    pTargetActorInfo = new BattleActorInfo(command.actorDeckIndex, enemyInfo);
                } catch (System.Exception) {
                    // Returns before applyResurrection, so the cost is not applied either.
                    return;
                }
            }
        }

        // The cost is applied when the command is received, even when the spawn itself is
        // scheduled for later.
        GameManager.getInstance.battleManager.applyResurrection(armType, cost);

        // The actor takes the command's GUID and deck index.
        pTargetActorInfo.guid = command.actorGUID;
        pTargetActorInfo.deckIdx = command.actorDeckIndex;
        var invokeTime = command.GetInvokeTime();
        // Delay until spawn: invoke time 12.5 s with the last step at 12.05 s gives 0.45 s.
        var invokeDelay = command.GetInvokeTime() - timeLastViewUpdate_Seconds;
        // 出撃時間に来たので出陣
        if (invokeTime <= timeLastViewUpdate_Seconds) {
            // Already due, so the actor is created and placed at once.
            GameManager.getInstance.battleActorManager.CreateActor(armType, pTargetActorInfo, command.executeTime, () => {

    
            });

            // 配置を微調整して配置する
            GameManager.getInstance.battleActorManager.sortieActorTargtPostition(
                    pTargetActorInfo,
                    command.sortiePosition
                    );
        }
        // まだ出撃時間になっていないのでタイマーをセットする
        else {
            // ドラッグダミー
            DragDummySoldierSystem.DragDummySoldier dragDummy = default(DragDummySoldierSystem.DragDummySoldier);
            // A default dummy is marked unused, so enemy spawns skip the release below.
            dragDummy.isUse = false;

            if (pTargetActorInfo.army == ARMY.ALLY) {
                // Ally spawns show a drag-dummy model at the sortie position until the timer
                // fires.
                dragDummy = _dragDummySoldierSystem.GetDragDummySolider(pTargetActorInfo.jobType);
                dragDummy.modelObject.transform.position = command.sortiePosition;
            }

            // The lambda captures the actor info and dummy, and releases the dummy before creating
            // the real actor.
            TimeAction ta = new TimeAction(() => {

                // ドラッグダミーのリリース
                if (pTargetActorInfo.army == ARMY.ALLY) {
                    if (dragDummy.isUse == true) {
                        _dragDummySoldierSystem.ReleaseModel(pTargetActorInfo.jobType, dragDummy);
                    }
                }

                GameManager.getInstance.battleActorManager.CreateActor(armType, pTargetActorInfo, command.executeTime, () => {

    
                });

                // 配置を微調整して配置する
                GameManager.getInstance.battleActorManager.sortieActorTargtPostition(
                        pTargetActorInfo,
                        command.sortiePosition
                        );
            }, invokeDelay);


            // The time manager fires the spawn after the computed delay.
            GameManager.getInstance.battleManager.battleTimeManager.SetTimeAction(ta);
        }
    }

    void ReceiveChangePlaySpeed(BattleSyncCommandSenderHeader cmdHeader, ChangePlaySpeedCommand command)
    {
        // The new speed does not come from command.playSpeed: each command toggles, so a nonzero
        // speed becomes 0 and 0 returns to playSpeed_reset.
        var playSpeed = command.playSpeed;
        var pauseTime = command.executeTime;

        Debug.Log("Before PauseTime=" + pauseTime + " |PlaySeed = " + GetPlaySpeedNow());

        // SetPlaySpeedNow opens or closes the zero-speed span according to the old speed.
        if (GetPlaySpeedNow() != 0.0f) {
            SetPlaySpeedNow(0.0f);
            Debug.Log("Set BattleSpeed = 0. | lastUpdateViewTime = " + timeLastViewUpdate_MillSeconds);
        } else {
            SetPlaySpeedNow(playSpeed_reset);
            Debug.Log("Rest BattleSpeed = " + playSpeed_reset + " | lastUpdateViewTime = " + timeLastViewUpdate_MillSeconds);
        }
    }

    void ReceiveActiveSkillData(BattleSyncCommandSenderHeader cmdHeader, ActiveSkillCommand command, bool isInSyncTime)
    {
        // Data Set
        BattleManager bm = GameManager.getInstance.battleManager;

        // 奥義を撃った側（本体のサーバーデータ、通信した時のサーバーデータを比較して判断）
        BattleOugiSystem ougiSystem = null;
        ARMY armType = ARMY.ALLY;
        // Own commands fire the ally ougi system, others the enemy's.
        if (cmdHeader.IsSelfSendCommmand()) {
            armType = ARMY.ALLY;
        } else {
            armType = ARMY.ENEMY;
        }
        bool isHostUser = true;
        // Online, the sender is the host if its user ID matches the host's; offline, the ally side
        // is the host.
        if (IsOnlineBattle) {
            isHostUser = cmdHeader.senderUserId == BattleNetworkSystem.instance.battleSyncDataManager.hostUser.userID;
        } else {
            isHostUser = armType == ARMY.ALLY ? true : false;
        }

        // +1 for HostUser +2 for GuestUser
        int playerID = isHostUser ? 1 : 2;

        // Set The Ougi System
        ougiSystem = armType == ARMY.ALLY ? bm.allyOugiSystem : bm.enemyOugiSystem;

        //投下待機時間とスキル発動時間
        float sendTimeStamp = cmdHeader.sendTimeStamp * 0.001f;
        float createTime = command.GetCreateTime();
        float invokeTime = command.GetInvokeTime();

        // During a sync replay the live battle clock is used; otherwise the last step time.
        var currentFrameTime = isInSyncTime ? timeSinceBattleStart_Seconds : timeLastViewUpdate_Seconds;

        // オンラインの場合投下時間になるまで待つ必要はない
        if (IsOnlineBattle && (currentFrameTime - invokeTime) >= 0) {
            // Local Fullauto This Condition!!!
            if (currentFrameTime - invokeTime < ougiSystem.skillInfo.enchantTime + 0.25f) {
                // Activation plays only within enchantTime + 0.25 s after invoke time. With
                // enchantTime 2 and invoke at 10 s, a frame at 11 s plays it (1 < 2.25) but a
                // frame at 13 s does not.
                ougiSystem.ActivateActiveSkill(playerID, command.position, command.guid, command.executeTime);
            }
            // The skill effect is invoked regardless of that window.
            GameManager.getInstance.battleManager.skillManager.Invoke(playerID, ougiSystem.army, command.position, ougiSystem.skillInfo, command.guid, command.executeTime);
        } else {
            // Offline, or before invoke time, activation is scheduled: invoke at 10.3 s with the
            // frame at 10.0 s gives a 0.3 s delay.
            float invokeInterval = invokeTime - currentFrameTime;
            TimeAction ta = new TimeAction(() => {
                // ※実行完了してからじゃないと次のスキル豪華演出中に割り込んできてしまうので、
                //発動側が先に確定させGuidを使って処理させる
                //生成されるエフェクト用の敵味方データの設定
                ougiSystem.ActivateActiveSkill(playerID, command.position, command.guid, command.executeTime, null, true);
            }, invokeInterval);


            // The time manager runs the activation when its delay has passed.
            GameManager.getInstance.battleManager.battleTimeManager.SetTimeAction(ta);
        }
    }
    #endregion

    /// <summary>
    /// Backing field for IsSuspended, set only through the private setter.
    /// </summary>
    public bool _isSuspended;

    // 外部への通知用
    public bool IsSuspended {
        get { return _isSuspended; }

        private set {
            // The value is written only when it changes.
            if (_isSuspended != value) {
                _isSuspended = value;
            }
        }
    }

    public bool IsAppFocus {
        get;
        private set;
    }

    // to Ture is BackGround False is Focus!!!
    public bool IsAppPause {
        // True while the app is in the background; set from OnApplicationPause.
        get;
        private set;
    }

    // AppPause to True at BackGround
    public DateTime appPauseTrueDateTime {
        get;
        private set;
    }

    // AppPause to False Background
    public DateTime appPauseFalseDateTime {
        get;
        private set;
    }

    void OnApplicationFocus(bool isFocus)
    {
    }

    void OnApplicationPause(bool isPause)
    {
        // Records the time of each background and foreground change before deciding whether to
        // suspend.
        this.IsAppPause = isPause;

        if (IsAppPause == true) {
            appPauseTrueDateTime = DateTime.Now;
        } else {
            appPauseFalseDateTime = DateTime.Now;
        }

        // Online battles and offline non-prologue battles suspend and resume with the app;
        // prologue battles never do.
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE ||
                (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE &&
                 _tempBattleType != BATTLETYPE.PROLOGUE_1 &&
                 _tempBattleType != BATTLETYPE.PROLOGUE_2)) {
            if (isPause) {
                OnSuspend();
            } else {
                OnResume();
            }
        }
    }

    void OnSuspend()
    {
        // A second suspend while already suspended is ignored.
        if (IsSuspended) {
            return;
        }

        if (IsOnlineBattle) {
            PauseBattle(true);
            // Online, the sync status is marked NeedSync and the current battle ms is recorded as
            // the last active Photon time.
            BattleNetworkSystem.instance.syncCmdStatus = BattleSyncCommand.BattleSyncCommandStatus.NeedSync;
            BattleNetworkSystem.instance.lastActivePhotonTime = timeSinceBattleStart_MillSeconds;
        } else {
            PauseBattle(true);
        }
    }

    void OnResume()
    {
        // Resuming while not suspended is ignored.
        if (IsSuspended == false) {
            return;
        }

        // Only online battles resume here. An offline battle stays paused until the retire
        // dialog's No button calls ReStartBattle.
        if (IsOnlineBattle) {
            if (battleSuspendDialog != null) {
                battleSuspendDialog.OnClose(null, true);
            }

            ProcessOnResume();
        }
    }
    bool isProcessOnResume = false;
    /// <summary>
    /// Online resume first ensures the rival is paused, absent or in sync, then restarts.
    /// </summary>
    public void ProcessOnResume()
    {
        // The guard stops overlapping resume attempts. ReStartBattle or a failure callback clears
        // it.
        if (isProcessOnResume == true) {
            return;
        }
        isProcessOnResume = true;

        if (IsOnlineBattle) {
            // With no other Photon player in the room, the battle restarts immediately.
            if (PhotonNetwork.otherPlayers.Length == 0) {
                ReStartBattle();
            } else {
                // An NPC match or a rival who has left also counts as suspended.
                var isSuspendRivalPlayer = getInstance.IsOnlineRivalPlayerSuspend();
                var suspendTime = BattleNetworkSystem.instance.battleSyncDataManager.GetRivalPlayerSuspendTime();

                if (isSuspendRivalPlayer) {
                    ReStartBattle();
                } else {
                    // Otherwise the sync data is checked first. On exception or timeout the guard
                    // is cleared so that a later resume can retry.
                    BattleNetworkSystem.instance.CheckSyncCommandData(
                            () => {
                        ReStartBattle();
                    },
                            () => {
                        // onException 
                        isProcessOnResume = false;
                    },
                            () => {
                        // onFaild_Timeout
                        isProcessOnResume = false;
                    });
                }
            }
        } else {
            ReStartBattle();
        }
    }

    public void PauseBattle(bool createRetireDialog = true)
    {
        // Before the first step, pausing does nothing.
        if (lastViewUpdateTime_MillSeconds <= 0) {
            return;
        }
        UnityEngine.Debug.Log("ReStartBattle >> m_isSuspended = true");
        // Marks the battle suspended and reports the flag to the sync data manager.
        IsSuspended = true;

        // SendToMydata
        SetOnlineMyPlayerBattleSuspend(true);

        // Start of the pause span, used by ReStartBattle offline.
        m_battlePauseTime_Offline = timeSinceBattleEclipsedSeconds;

        // An open zero-speed span is closed here so the pause is not counted in both sums. Zero
        // speed from 30 s and a pause at 40 s add 10 s now; ReStartBattle reopens the span.
        if (GetPlaySpeedNow() == 0.0f && m_battleZeroPlaySpeedTime > 0f) {
            ResetZeroPlaySpeedTime();
        }

        // Both the game state and the time manager are paused.
        GameManager.getInstance.state.PauseBattle();
        m_gm.battleManager.battleTimeManager.ChangePause(true);

        // The retire dialog appears only offline, only when requested, and only if one is not
        // already open.
        if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE &&
                _battlePauseDialog == null &&
                createRetireDialog) {
            _battlePauseDialog = DialogUtility.ShowBattleCommonDialog_YesNo("リタイア確認", "このバトルをリタイアしますか？",
                                    (obj) => {
                        // Yes Button
                        if (GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress == OnProgressStoryInfo.OnProgress.InBattle) {
                            GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.FirstBackMypage;
                        }
                        // Yes records a loss and loads the map without going through
                        // BattleEndProcess or the end API.
                        m_gm.battleManager.resultType = BattleManager.ResultType.Lose;
                        AppManager.getInstance.loadScene("MyPageMap");
                    },
                                    (obj) => {
                        // No Button
                        ReStartBattle();
                        // No restarts the battle and clears the dialog reference.
                        _battlePauseDialog = null;
                    },
                    DialogCommon.Style.Mini
                                );
        }
    }

    public void ReStartBattle()
    {
        // The resume guard is cleared first, even when the early return below is taken.
        isProcessOnResume = false;

        // Before the first step, restarting does nothing.
        if (lastViewUpdateTime_MillSeconds <= 0) {
            return;
        }
        UnityEngine.Debug.Log("ReStartBattle >> m_isSuspended = false;");
        IsSuspended = false;

        // Set to Mydata
        SetOnlineMyPlayerBattleSuspend(false);

        // The pause span is added only offline; online time comes from UTC and includes the pause.
        if (isBattleStart == true && IsOnlineBattle == false) {
            m_timeBattlePauseSum += timeSinceBattleEclipsedSeconds - m_battlePauseTime_Offline;
        }

        m_gm.battleManager.battleTimeManager.ChangePause(false);
        GameManager.getInstance.state.ReStartBattle();

        // If speed is still 0, a new zero-speed span opens at the resume moment.
        if (GetPlaySpeedNow() == 0.0f) {
            UpdateZeroPlaySpeedTime();
        }
    }

    public bool IsOnlineRivalPlayerBattleInControl()
    {
        if (IsOnlineRivalPlayerSuspend()) {
            return false;
        } else {
            return true;
        }
    }

    public bool IsOnlineRivalPlayerSuspend()
    {
        // Without a network system or sync data manager, the rival is treated as not suspended.
        if (BattleNetworkSystem.instance == null ||
             BattleNetworkSystem.instance.battleSyncDataManager == null) {
            return false;
        }

        // NPCの中断はネットワークに通知無し
        if (BattleNetworkSystem.getInstance.battleMatchingManager.isBattleWithNPC) {
            // NPC matches and departed rivals count as suspended.
            return true;
        }

        // 相手が退室していたら
        if (BattleNetworkSystem.getInstance.battleSyncDataManager.isRivalLeft) {
            return true;
        }

        return BattleNetworkSystem.instance.battleSyncDataManager.IsRivalPlayerSuspend();
    }

    public void SetOnlineMyPlayerBattleSuspend(bool isInControl)
    {
        if (BattleNetworkSystem.instance == null ||
             BattleNetworkSystem.instance.battleSyncDataManager == null) {
            return;
        }

        // Forwards the flag unchanged to the sync data manager.
        BattleNetworkSystem.instance.battleSyncDataManager.SetMyPlayerBattleInControl(isInControl);
    }

    public bool IsBattlePause()
    {
        return GameManager.getInstance.state.isBattlePause();
    }

    public bool IsSuspend()
    {
        return IsSuspended;
    }

    #region for Debug
    [ContextMenu("Debug Destroy Castle EachOther")]
    public void DebugDestroyCastleEachOther()
    {
        // Inspector context-menu action: each castle sends the other a 100000-damage OnlyDamage
        // attack through the network system.
        var allyCastle = GameManager.getInstance.battleActorManager.allyBuildActors.Find((obj) => { return obj is ActorCastle; }) as ActorCastle;
        var enemyCastle = GameManager.getInstance.battleActorManager.enemyBuildActors.Find((obj) => { return obj is ActorCastle; }) as ActorCastle;

        // Throws when either side has no castle, because the cast result is passed on unchecked.
        BattleNetworkSystem.getInstance.CreateAttackCommand(allyCastle, new Actor[] { enemyCastle }, new int[] { 100000 }, 1, AttackCommand.ProcType.OnlyDamage);
        BattleNetworkSystem.getInstance.CreateAttackCommand(enemyCastle, new Actor[] { allyCastle }, new int[] { 100000 }, 1, AttackCommand.ProcType.OnlyDamage);
    }

    [ContextMenu("Debug Destroy fort1 EachOther")]
    public void DebugDestroyFort1EachOther()
    {
        var allyFort = GameManager.getInstance.battleActorManager.allyBuildActors.Find((obj) => { return obj.name.Contains("fort_2"); }) as ActorFort;
        var enemyFort = GameManager.getInstance.battleActorManager.enemyBuildActors.Find((obj) => { return obj.name.Contains("fort_2"); }) as ActorFort;

        BattleNetworkSystem.getInstance.CreateAttackCommand(allyFort, new Actor[] { enemyFort }, new int[] { 100000 }, 1, AttackCommand.ProcType.OnlyDamage);
        BattleNetworkSystem.getInstance.CreateAttackCommand(enemyFort, new Actor[] { allyFort }, new int[] { 100000 }, 1, AttackCommand.ProcType.OnlyDamage);
    }

    [ContextMenu("Debug Destroy fort2 EachOther")]
    public void DebugDestroFort2EachOther()
    {
        var allyFort = GameManager.getInstance.battleActorManager.allyBuildActors.Find((obj) => { return obj.name.Contains("fort_3"); }) as ActorFort;
        var enemyFort = GameManager.getInstance.battleActorManager.enemyBuildActors.Find((obj) => { return obj.name.Contains("fort_3"); }) as ActorFort;

        BattleNetworkSystem.getInstance.CreateAttackCommand(allyFort, new Actor[] { enemyFort }, new int[] { 100000 }, 1, AttackCommand.ProcType.OnlyDamage);
        BattleNetworkSystem.getInstance.CreateAttackCommand(enemyFort, new Actor[] { allyFort }, new int[] { 100000 }, 1, AttackCommand.ProcType.OnlyDamage);
    }
    #endregion
}
}
