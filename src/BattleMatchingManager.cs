/*
 * Runs the client side of a two-player PvP match over Photon and keeps the game server API
 * informed. Init binds the connection manager's events to this component, so it must run before
 * any other call. TryEnterRoom connects, refreshes the lobby and asks the API for a room ID. It
 * then joins a matching room from the lobby list or creates one. After joining, each client writes
 * its user info and ready flag into the room custom properties (Player_Host, Player_Guest and
 * their _Ready keys). A coroutine polls those properties until both players are present and ready,
 * and its timeouts lead to a new search, an NPC rival or a question to the user. Retry counters
 * live in processMatchingParam, and OnGoToBattleReady is raised once when both sides are ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using Lambda.UGUILibrary;
using Lambda.Net;
using UnityEngine.Networking;
using Lambda;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Lambda
{
    public class BattleMatchingManager : MonoBehaviour
    {
        public enum BattleType
        {
            AutoMatching,
            RoomBattle,
        }

        public enum MatchingState
        {
            None,
            FoundRoom,
            HostCretead,
            GuestJoined,
            HostReady,
            GuestReady,
            BattleReady,
            BattleStart
        }


        /// <summary>
        /// Seconds shown as the starting countdown in the ready-wait message.
        /// </summary>
        public const float TIMEOUT_WAIT_RIVAL_READY = 15f;
        /// <summary>
        /// Seconds the join phase waits for a rival: 10 in the PvP tutorial and 30 otherwise. It is
        /// re-read every frame of the wait loops, so it follows the tutorial state at that moment.
        /// </summary>
        public float TIMEOUT_WAIT_RIVAL_JOIN
        {
            get
            {
                return BattleMain.getInstance.IsInPVPTutorial() ? 10 : 30;
            }
        }

        /// <summary>
        /// The {0} slot receives the seconds left, formatted as "{0:0.0}" while counting, so 30
        /// minus 12.34 elapsed shows 17.7.
        /// </summary>
        string waitRivalJoin_Message = "対戦相手を待っています。\nあと{0}秒";
        string waitRivalTimeout_Title = "タイムアウト";
        string waitRivalTimeout_Message = "誰もいません、もう一度検索します。";

        string waitRivalReady_Message = "対戦相手の準備完了を待っています。\nあと{0}秒";
        string waitRivalReadyTimeout_Title = "タイムアウト";
        string waitRivalReadyTimeout_Message = "相手の準備がまだ完了していません、それでも対戦相手を待ちますか";

        string searchOtherRival_Title = "対戦相手検索";
        string searchOtherRival_Message = "誰もこないみたいです。もう一度検索します。";

        string error_retry_find_room = "対戦可能なルームが見つかりませんでした。\nもう一度検索しますか？";
        string error_retry_create_room = "対戦可能なルームが見つかりませんでした。\nもう一度検索しますか？";

        string error_change_scene = "拠点にもどります。";
        string error_disconnected = "接続が切れました。";

        string cancel_matching_scene = "マッチングがキャンセルされました。拠点にもどります。";

        /// <summary>
        /// Set only by Init. It supplies the matching type and category, room name and options,
        /// retry limits and room filtering, and its getRoomTimes and joinfailedTimes counters are
        /// changed here across retries.
        /// </summary>
        public BattleMatchingParamBase processMatchingParam { get; private set; }

        public static string GetMatchingMasterDataVersion()
        {
            var matchingMasterVersion = "0.01";
            return matchingMasterVersion;
        }

        /// <summary>
        /// Passes PhotonNetwork.room as it is, so the answer depends on the current room, and the
        /// result is null before Init has supplied a parameter.
        /// </summary>
        public BattleMatchingRoomInfo GetBattleMatchingRoomInfo()
        {
            if (processMatchingParam != null)
            {
                return processMatchingParam.GetBattleMatchingRoom(PhotonNetwork.room);
            }

            return null;
        }

        // ネットワーク
        MatchingState matchingState;
        PhotonConnectionManager photonConnectionManager;
        PhotonView photonView;
        /// <summary>
        /// Both matched entries are filled from room properties once IsTwoPlayerBattleReady
        /// succeeds, or built locally for an NPC battle, and are read back through GetHost,
        /// GetGuest and GetRival.
        /// </summary>
        PhotonUserInfo matchedUserInfo_Host;
        PhotonUserInfo matchedUserInfo_Guest;


        /// <summary>
        /// Raised from GotoBattleCR, which isProcessGoToBattle limits to a single run.
        /// </summary>
        public System.Action OnGoToBattleReady; // バトル準備が完了した

        // View系
        BattleMatchingSearchingDialog dialogSearching;
        /// <summary>
        /// The handles are kept so the dialogs can be closed when the rival arrives or both players
        /// become ready.
        /// </summary>
        DialogCommon waitRivalTimeoutDialog;
        DialogCommon waitRivalReadyTimeoutDialog;

        public bool IsAutoJoinRoom { get; private set; }

        /// <summary>
        /// Nothing here sets this flag back to false, so the battle hand-off happens at most once
        /// per component.
        /// </summary>
        bool isProcessGoToBattle;

        /// <summary>
        /// Set from Time.time in OnJoinedRoomSuccessEvent, alongside the room name in
        /// JoinedyRoomID.
        /// </summary>
        public float lastJoinedRoomTime { get; private set; }
        public string JoinedyRoomID { get; private set; }

        /// <summary>
        /// フォトンに接続できているか
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            return PhotonNetwork.connectedAndReady;
        }

        /// <summary>
        /// ホストか？
        /// </summary>
        /// <returns></returns>
        bool IsHost()
        {
            return PhotonNetwork.isMasterClient;
        }

        public PhotonUserInfo GetHost()
        {
            return matchedUserInfo_Host;
        }

        public PhotonUserInfo GetGuest()
        {
            return matchedUserInfo_Guest;
        }

        /// <summary>
        /// Returns the host when the host is someone other than the local user, and otherwise the
        /// guest. For example, a local host gets the guest back and a local guest gets the host.
        /// When no host entry exists, the guest is returned without an ID check.
        /// </summary>
        public PhotonUserInfo GetRival()
        {
            if (matchedUserInfo_Host != null)
            {
                if (matchedUserInfo_Host.userID != GameManager.getInstance.user.userInfo.userID)
                {
                    return matchedUserInfo_Host;
                }
            }

            if (matchedUserInfo_Guest != null)
            {
                return matchedUserInfo_Guest;
            }

            return null; ;
        }

        //NPCのデータを作る
        public void CreatePhotonUserInfo_NPC(PvPBattleStartRcvMessage battleStartRcvMessaage)
        {
            matchedUserInfo_Guest = PhotonUserInfo.createPhotonUserInfo(battleStartRcvMessaage.PvPBattleInfo.Guest);
            matchedUserInfo_Host.region = battleStartRcvMessaage.PvPBattleInfo.Host.Address;
        }

        //サーバから住所が来た場合はこっちで上書き
        public void UpdateHostAndRival_ByApiResult(PvPBattleStartRcvMessage battleStartRcvMessaage)
        {
            // Each brace-less chain of ifs guards only the assignment below it, so the guest and
            // host regions are updated independently. The matching entry must already exist
            // whenever the server sends that side's data.
            if(battleStartRcvMessaage != null)
            if (battleStartRcvMessaage.PvPBattleInfo != null)
            if (battleStartRcvMessaage.PvPBattleInfo.Guest != null)
            {
                matchedUserInfo_Guest.region = battleStartRcvMessaage.PvPBattleInfo.Guest.Address;
            }

            if(battleStartRcvMessaage != null)
            if (battleStartRcvMessaage.PvPBattleInfo != null)
            if (battleStartRcvMessaage.PvPBattleInfo.Host != null)
            {
                matchedUserInfo_Host.region = battleStartRcvMessaage.PvPBattleInfo.Host.Address;
            }
        }

        /// <summary>
        /// Set to true when the join wait times out with NPC play enabled, and cleared at the start
        /// of every TryEnterRoomCR. While true, both readiness checks succeed without reading the
        /// room.
        /// </summary>
        public bool isBattleWithNPC { get; set; }
        /// <summary>
        /// Replaces every Photon callback on the given connection manager, so the latest Init
        /// decides which instance receives the events.
        /// </summary>
        public void Init(PhotonConnectionManager pPhotonConnectionManagerRef, PhotonView pPhotonView, BattleMatchingParamBase pMatchingParam, bool pIsAutoJoinRoom = false)
        {
            IsAutoJoinRoom = pIsAutoJoinRoom;
            this.processMatchingParam = pMatchingParam;
            this.photonConnectionManager = pPhotonConnectionManagerRef;
            this.photonView = pPhotonView;
            InitPhotonCallBack();
        }

        // ルーム作成時にAPIでルーム作成情報送る
        public void SendServerCreateRoomInfo()
        {
            StartCoroutine(SendServerCreateRoomInfoCR());
        }

        /// <summary>
        /// In the PvP tutorial, the room is closed to other players and the API receives match type
        /// -1 instead of 0. The result is only checked and then discarded.
        /// </summary>
        public IEnumerator SendServerCreateRoomInfoCR()
        {
            int matchType = 0;
            if (BattleMain.getInstance.IsInPVPTutorial())
            {
                PhotonNetwork.room.IsOpen = false;
                matchType = -1;
            }

            yield return APICall.CreateRoom(
                (_result) =>
                {
                    if (_result == null)
                        return;

                    if (_result.isError)
                        return;

                    if (_result.ResultMessage == null)
                        return;

                    if (_result.ResultMessage is CreateRoomRcvMessage)
                    {
                        var rcvMessage = _result.ResultMessage as CreateRoomRcvMessage;
                    }
                },
                BattleNetworkSystem.instance.photonConnectionManager.tryCreateRoomID,
                (int)this.processMatchingParam.matchingCategoryType,
                matchType
            );
        }

        // ルーム解散時に検索済みの記録を削除
        public void SendServerExitRoomInfo()
        {
            // The pending create ID is cleared and the exit is reported only while Photon still
            // reports being inside a room.
            if (PhotonNetwork.inRoom)
            {
                BattleNetworkSystem.instance.photonConnectionManager.tryCreateRoomID = string.Empty;
                StartCoroutine(SendServerExitRoomInfoCR());
            }
        }

        public IEnumerator SendServerExitRoomInfoCR()
        {
            yield return APICall.ExitRoom(
                (_result) =>
                {
                    if (_result == null)
                        return;

                    if (_result.isError)
                        return;

                    if (_result.ResultMessage == null)
                        return;

                    if (_result.ResultMessage is CreateRoomRcvMessage)
                    {
                    }
                }
            );
        }

        /// <summary>
        /// フォトンからのコールバックを初期化
        /// </summary>
        void InitPhotonCallBack()
        {
            // Resets the state and then assigns every handler with =, which discards any handler
            // set earlier.
            this.matchingState = MatchingState.None;

            photonConnectionManager.OnJoinedLobbyEvent = () =>
            {
            };

            // 部屋作成に成功した
            photonConnectionManager.OnCreatedRoomEvent = () =>
            {
                // Reports the new room to the server. Photon also raises the joined-room event for
                // the creator, so the host also takes the join path below.
                SendServerCreateRoomInfo();
            };

            // 部屋に入った
            photonConnectionManager.OnJoinedRoomEvent = () =>
            {
                OnJoinedRoomSuccessEvent();
            };
            // 作成に失敗した
            photonConnectionManager.OnPhotonCreateRoomFailedEvent = (obj) =>
            {
                OnCreateRoomFailedEvent();
            };

            // 参加に失敗した
            photonConnectionManager.OnPhotonJoinRoomFailedEvent = (obj) =>
            {
                OnJoinedRoomFailedEvent();
            };

            // 参加に失敗した
            photonConnectionManager.OnPhotonRandomJoinFailedEvent = (obj) =>
            {
                OnJoinedRoomFailedEvent();
            };

            photonConnectionManager.OnPhotonPlayerConnectedEvent = (newPlayer) =>
            {
                OnPhotonPlayerConnectedRoomEvent(newPlayer);
            };
            photonConnectionManager.OnPhotonPlayerDisconnectedEvent = (otherPlayer) =>
            {
                OnPhotonPlayerDisconnectedEvent(otherPlayer);
            };
            photonConnectionManager.OnDisconnectedFromPhotonEvent = () =>
            {
                OnDisconnectedFromPhotonEvent();
            };
            photonConnectionManager.OnFailedToConnectToPhotonEvent = (disconnectCause) =>
            {
            };
            photonConnectionManager.OnConnectionFailEvent = (disconnectCause) =>
            {
            };

            photonConnectionManager.OnPhotonCustomRoomPropertiesChangedEvent = (roomProps) =>
            {
                OnCustomPropertiesChangedEvent(roomProps);
            };
        }

        /// <summary>
        /// フォトンからのコールバックをクリア・終了
        /// </summary>
        public void FinishMatching()
        {
            // Closes the searching dialog before detaching the Photon callbacks.
            HideProcessingBar();
            ClearPhotonCallBack();
        }

        public void ClearPhotonCallBack()
        {
            photonConnectionManager.ClearPhotonCallBack();
        }

        // ルームの情報が更新された
        void OnCustomPropertiesChangedEvent(Hashtable roomProps)
        {
            // Logs both the current room and the changed properties; no matching decision depends
            // on them.
            photonConnectionManager.DebugRoomProperties(PhotonNetwork.room);
            photonConnectionManager.DebugRoomProperties(roomProps);
        }

        // 作成に失敗した
        void OnCreateRoomFailedEvent()
        {
            // Only Normal matching offers a retry after a failed create, and the other matching
            // types go straight back to the base scene.
            if (this.processMatchingParam.matchingType == BattleMatchingParamBase.MatchingType.Normal)
            {
                DialogUtility.ShowBattleCommonDialog_YesNo("エラー", error_retry_create_room, (obj2) =>
                {
                    // Passing 1 makes the next search start after a one-second pause.
                    TryEnterRoom(1);
                }, (obj2) =>
                {
                    ChangeSceneOnFailed();
                }, DialogCommon.Style.Default);
            }
            else
            {
                ChangeSceneOnFailed();
            }
        }

        // 参加に失敗した
        void OnJoinedRoomFailedEvent()
        {
            DialogUtility.ShowBattleCommonDialog_YesNo("エラー", error_retry_find_room, (obj2) =>
            {
                TryEnterRoom(1);
            }, (obj2) =>
            {
                ChangeSceneOnFailed();
            }, DialogCommon.Style.Default);

        }

        // 参加者が入った
        void OnPhotonPlayerConnectedRoomEvent(PhotonPlayer photonPlayer)
        {
            // Ignores the local player's own connection. The ready flag is set and the wait
            // restarted only while a join-timeout dialog exists.
            if (photonPlayer != PhotonNetwork.player)
            {
                if (waitRivalTimeoutDialog != null)
                    ClearWaitTimeout_AfterRoomCreated();
            }
        }

        void OnDisconnectedFromPhotonEvent()
        {
            // Reports the exit to the server first, then shows an error whose close sends the
            // player back through ChangeSceneOnFailed.
            SendServerExitRoomInfo();
            DialogUtility.ShowBattleCommonDialog_Close("エラー", error_disconnected, () => { ChangeSceneOnFailed(); }, DialogCommon.Style.Default);
        }

        // 部屋の入室に成功した
        void OnJoinedRoomSuccessEvent()
        {
            //入室OK PVP対戦が確定した（マッチング成功）
            BattleNetworkSystem.instance.UpdatePVPProgressState(PVPProgressState.JoinRoomOK_Self);

            lastJoinedRoomTime = UnityEngine.Time.time;
            JoinedyRoomID = PhotonNetwork.room.Name;

            UpdatRoomProperties_OnJoinedRoom();
            CheckBattleReady_AfterRoomJoined();
        }

        void OnPhotonPlayerDisconnectedEvent(PhotonPlayer leavePlayer)
        {
            var emptyData = new Hashtable();
            // Clearing the leaving player's entry makes IsTwoPlayerJoined false again, which
            // reopens the room. The role is decided by the player ID stored in the host entry,
            // so it stays correct even after mastership has moved.
            var hostEntry = PhotonNetwork.room.CustomProperties["Player_Host"];
            // Example: if the host entry holds photonPlayerID 1 and player 2 leaves, Player_Guest
            // is cleared. With no host entry at all, the guest entry is cleared. The ready flags
            // are left as they are.
            var isHostLeft = hostEntry != null && JsonUtility.FromJson<PhotonUserInfo>(hostEntry.ToString()).photonPlayerID == leavePlayer.ID;
            emptyData.Add(isHostLeft ? "Player_Host" : "Player_Guest", null);
            PhotonConnectionManager.SetCustomProperties(emptyData);
        }

        // 終了ダイアログ表示
        void ChangeSceneOnFailed()
        {
            // The exit is reported before the dialog, and the scene change happens only when the
            // player closes it.
            SendServerExitRoomInfo();

            DialogUtility.ShowBattleCommonDialog_Close("エラー", error_change_scene, () =>
            {
                // シーン移行(ルーム入室に失敗したので待機場に戻る想定)
                AppManager.getInstance.changeScene_MyPage(UIMyPageFooter.FooterButtonType.battle);
            }, DialogCommon.Style.Default);
        }

    #region マッチング

        // フォトンから部屋情報は取れた
        void OnFoundMatichingRoom(RoomInfo roomInfo)
        {
            // The join is asynchronous, and its outcome arrives through the joined or join-failed
            // events bound in InitPhotonCallBack.
            PhotonNetwork.JoinRoom(roomInfo.Name); // Async
            BattleNetworkSystem.instance.photonConnectionManager.lastTryEnterRoomTime = UnityEngine.Time.time;
            BattleNetworkSystem.instance.photonConnectionManager.tryJoinRoomID = roomInfo.Name;
        }

        /// <summary>
        /// Alternates between creating rooms and searching again. With tryMatchTimes 3, calls with
        /// joinfailedTimes 0 to 3 each create a room and add one, and the call at 4 searches again
        /// after a second and resets the count to 0.
        /// </summary>
        void OnNotFoundMatichingRoom(string apiGetRoomID)
        {
            //入室可能なルームがなければリトライ
            if (this.processMatchingParam.joinfailedTimes > this.processMatchingParam.tryMatchTimes)
            {
                TryEnterRoom(1);
                this.processMatchingParam.joinfailedTimes = 0;
            }
            else
            {
                TryCreateRoom();
                this.processMatchingParam.joinfailedTimes++;
            }
        }

        //対戦相手の参加とレディ待ち（タイムアウトは作る）
        void CheckBattleReady_AfterRoomJoined()
        {
            // Each call starts a new wait coroutine with the two timeout handlers.
            StartCoroutine(CheckBattleReadyCR_AfterJoinedRoom(OnWaitRivalJoinTimeout, OnWaitRivalReadyTimeout));
        }

        /// <summary>
        /// Starts the battle only when both sides are ready and the user has not cancelled;
        /// otherwise it only refreshes the waiting UI.
        /// </summary>
        public void CheckBattleReady()
        {
            if (IsTwoPlayerBattleReady())
            {
                HideWaitingRivalUI();

                if (!isCancelled)
                    StartCoroutine(GotoBattleCR());
            }
            else
            {
                UpdateWaitingReadyUI();
            }
        }

        /// <summary>
        /// Runs in two phases that both poll every frame: first until two players are in the room,
        /// then until both ready flags are set. IsTwoPlayerJoined also opens or closes the room and
        /// fixes the guest ready flag on each poll.
        /// </summary>
        public IEnumerator CheckBattleReadyCR_AfterJoinedRoom(System.Action onWaitRivalJoinTimeout, System.Action onWaitRivalReadyTimeout)
        {
            if (!IsTwoPlayerJoined())
            {
                //対戦相手がいない
                BattleNetworkSystem.instance.UpdatePVPProgressState(PVPProgressState.JoinRoomFail_Rival);

                if (dialogSearching != null)
                    dialogSearching.UpdateMessage(string.Format(waitRivalJoin_Message, TIMEOUT_WAIT_RIVAL_JOIN));

                float eclipsedTime = 0;
                while (!IsTwoPlayerJoined())
                {
                    // Yielding before adding deltaTime means the first check happens one frame
                    // after the coroutine starts.
                    yield return null;
                    eclipsedTime += Time.deltaTime;

                    UpdateWaitingReadyUI();
                    if (dialogSearching != null)
                        dialogSearching.UpdateMessage(string.Format(waitRivalJoin_Message, string.Format("{0:0.0}", TIMEOUT_WAIT_RIVAL_JOIN - eclipsedTime)));

                    // Example: with the 30-second limit, the branch fires on the first frame past
                    // 30.0 seconds. With NPC play enabled, no break happens, the next loop check
                    // returns true through isBattleWithNPC, and the ready phase passes at once.
                    if (eclipsedTime > TIMEOUT_WAIT_RIVAL_JOIN)
                    {
                        if (dialogSearching != null)
                            dialogSearching.UpdateMessage(string.Format(waitRivalJoin_Message, 0));

                        //もし、NPC切り替えタイミングがあれば使う
                        if (BattleMain.IsEnableNPCInPVP())
                        {
                            isBattleWithNPC = true;
                        }
                        else
                        {
                            isBattleWithNPC = false;

                            if (onWaitRivalJoinTimeout != null)
                                onWaitRivalJoinTimeout();
                            yield break;
                        }
                    }
                }
            }
            else
            {
                BattleNetworkSystem.instance.UpdatePVPProgressState(PVPProgressState.JoinRoomOK_Rival);
            }

            // The progress state is reported as ready-failed on every frame until the rival's flag
            // arrives.
            if (!IsTwoPlayerBattleReady())
            {
                //対戦相手がレディしていない
                if (dialogSearching != null)
                    dialogSearching.UpdateMessage(string.Format(waitRivalReady_Message, TIMEOUT_WAIT_RIVAL_READY));

                float eclipsedTime = 0;
                while (!IsTwoPlayerBattleReady())
                {
                    BattleNetworkSystem.instance.UpdatePVPProgressState(PVPProgressState.JoinRoomReadyFail_Rival);

                    yield return null;
                    eclipsedTime += Time.deltaTime;

                    UpdateWaitingReadyUI();

                    // When the limit passes, the message shows 0 and the ready-timeout handler
                    // takes over; the coroutine ends either way.
                    if (eclipsedTime > TIMEOUT_WAIT_RIVAL_JOIN)
                    {
                        if (dialogSearching != null)
                            dialogSearching.UpdateMessage(string.Format(waitRivalReady_Message, 0));

                        if (onWaitRivalReadyTimeout != null)
                            onWaitRivalReadyTimeout();

                        yield break;
                    }
                }
            }

            //バトルレディーOK
            BattleNetworkSystem.instance.UpdatePVPProgressState(PVPProgressState.JoinRoomReadyOK_Rival);
            // CheckBattleReady checks again before starting the battle, so a cancel during the
            // wait still stops it.
            CheckBattleReady();
        }

        //現状は最初のレディ状態が1にならないといけないので、ここで最初に0がはいっていた場合は勝手に1にする
        public void AutofixRoomProperties_PlayerBattleReady()
        {
            var isSetHost = (PhotonNetwork.room.CustomProperties["Player_Host"] != null);
            var isSetGuest = (PhotonNetwork.room.CustomProperties["Player_Guest"] != null);
            var hostReady = (int)PhotonNetwork.room.CustomProperties["Player_Host_Ready"];
            var guestReady = (int)PhotonNetwork.room.CustomProperties["Player_Guest_Ready"];
            if (IsHost())
            {
                var isCrearGuestReady = ((isSetGuest == false) && guestReady != 0);
                var customProperties = new Hashtable
                {
                    { "Player_Guest_Ready", (isSetGuest) ? guestReady : 0 }//対戦のために相手が来るとレディを0とみなす ただしPlayer_Guestに情報が来ている場合は内容を引き継ぐ
                };
                PhotonConnectionManager.SetCustomProperties(customProperties);
            }
        }

        //ルームが作られたらタイムアウトをキャンセルしてバトルレディーチェックをする
        public void ClearWaitTimeout_AfterRoomCreated()
        {
            var hostReady = (int)PhotonNetwork.room.CustomProperties["Player_Host_Ready"];
            var guestReady = (int)PhotonNetwork.room.CustomProperties["Player_Guest_Ready"];

            var customProperties = new Hashtable
            {
                { (IsHost()) ? "Player_Host_Ready" : "Player_Guest_Ready", 1 }
            };
            PhotonConnectionManager.SetCustomProperties(customProperties);

            if (waitRivalTimeoutDialog != null)
            {
                waitRivalTimeoutDialog.OnClose(null);
            }

            CheckBattleReady_AfterRoomJoined();
        }


        public bool isCancelled { get; set; }

        /// <summary>
        /// Resets the local ready flag to 0 and looks for another matching room in the lobby list
        /// with no API room ID. If none is found, a mini dialog appears and closing it searches
        /// again after one second. Otherwise the search restarts at once.
        /// </summary>
        public void OnWaitRivalJoinTimeout()
        {
            var customProperties = new Hashtable
            {
                { (IsHost()) ? "Player_Host_Ready" : "Player_Guest_Ready", 0 }
            };
            PhotonConnectionManager.SetCustomProperties(customProperties);

            //ルームリストから自分入り以外の合ってるものを探す
            var roomInfo = PhotonNetwork.GetRoomList();
            var foundedMatchedRoomInfo = this.processMatchingParam.FindMatchedRoomInfo(roomInfo, string.Empty);
            if (foundedMatchedRoomInfo == null)
            {
                //自分以外が新規作成をしない場合は、リトライ
                if (dialogSearching != null)
                    dialogSearching.ClearMessage();

                waitRivalTimeoutDialog = DialogUtility.ShowBattleCommonDialog_Close(waitRivalTimeout_Title, waitRivalTimeout_Message, () =>
                {
                    TryEnterRoom(1);
                }, DialogCommon.Style.Mini);

            }
            else
            {
                TryEnterRoom(0);
            }
        }

        /// <summary>
        /// Yes sets the local flag back to 1 and restarts the wait, now passing the join phase at
        /// once. No asks whether to search for another rival or leave.
        /// </summary>
        public void OnWaitRivalReadyTimeout()
        {
            waitRivalReadyTimeoutDialog = DialogUtility.ShowBattleCommonDialog_YesNo(waitRivalReadyTimeout_Title, waitRivalReadyTimeout_Message,

               (btn1) =>
               {
                   //YES（続ける）
                   var customProperties = new Hashtable
                    {
                         { (IsHost()) ? "Player_Host_Ready" : "Player_Guest_Ready", 1 }
                    };
                   PhotonConnectionManager.SetCustomProperties(customProperties);

                   //対戦相手のレディチェクだけ再度やる
                   CheckBattleReady_AfterRoomJoined();
               },
               (btn2) =>
              {
                  ShowSearchOtherRivalDialog_AfterTimeOut();
              }, DialogCommon.Style.Mini);
        }

        void ShowSearchOtherRivalDialog_AfterTimeOut()//タイムアウト後検索中断ダイアログ
        {
            DialogUtility.ShowBattleCommonDialog_YesNo(searchOtherRival_Title, searchOtherRival_Message,

                (btn3) =>
               {
                   TryEnterRoom(1);
               },
                (btn4) =>
               {
                   ChangeSceneOnFailed();
               }, DialogCommon.Style.Default);
        }

        /// <summary>
        /// The NPC case returns before the room is read. Otherwise the room is closed once both
        /// entries exist and reopened whenever one is missing, so a departed player's slot becomes
        /// joinable again.
        /// </summary>
        public bool IsTwoPlayerJoined()
        {
            if (isBattleWithNPC == true)
            {
                return true;
            }

            AutofixRoomProperties_PlayerBattleReady();

            //とりあえずHostがいて、GuestがNullでなければ準備完了としておく
            var hostData = (PhotonNetwork.room.CustomProperties["Player_Host"] != null);
            var guestData = (PhotonNetwork.room.CustomProperties["Player_Guest"] != null);

            if (hostData && guestData)
            {
                if (PhotonNetwork.room.IsOpen == true)
                {
                    PhotonNetwork.room.IsOpen = false;
                }

                return true;
            }

            PhotonNetwork.room.IsOpen = true;

            return false;
        }

        /// <summary>
        /// Needs both flags equal to 1 and both entries present. On success, the matched host and
        /// guest are rebuilt from the stored JSON on every call.
        /// </summary>
        public bool IsTwoPlayerBattleReady()
        {
            var hostReady = PhotonNetwork.room.CustomProperties["Player_Host_Ready"];
            var guestReady = PhotonNetwork.room.CustomProperties["Player_Guest_Ready"];
            var hostDeck = PhotonNetwork.room.CustomProperties["Player_Host"];
            var guestDeck = PhotonNetwork.room.CustomProperties["Player_Guest"];

            // For NPC play, the host is built from the local user and the guest left empty, each
            // only if not already set, so data placed by CreatePhotonUserInfo_NPC is kept.
            if (isBattleWithNPC == true)
            {
                #region カスタムバトルにおけるゲスト情報のダミー作成-----
                if (matchedUserInfo_Host == null)
                    matchedUserInfo_Host = CreateMyuserInfo();

                if (matchedUserInfo_Guest == null)
                    matchedUserInfo_Guest = new PhotonUserInfo();

                return true;
                #endregion
            }

            //プロパティが設定されて値が進んでいたら準備はOKとみなす
            if (hostReady != null && (int)hostReady == 1 && guestReady != null && (int)guestReady == 1 && hostDeck != null
                && guestDeck != null)
            {
                matchedUserInfo_Host = JsonUtility.FromJson<PhotonUserInfo>(hostDeck.ToString());
                matchedUserInfo_Guest = JsonUtility.FromJson<PhotonUserInfo>(guestDeck.ToString());


                return true;
            }

            return false;
        }

        /// <summary>
        /// The flag is set before the event is raised, so a second call during the same run returns
        /// immediately.
        /// </summary>
        IEnumerator GotoBattleCR()
        {
            if (isProcessGoToBattle)
                yield break;
            isProcessGoToBattle = true;

            //ゲームマネージャーに情報を保存してゲーム用のシーンに切り替える
            if (OnGoToBattleReady != null)
                OnGoToBattleReady();

            yield return null;
        }

        /// <summary>
        /// The dialog is created only once. Cancelling sets isCancelled, which blocks
        /// CheckBattleReady, and then shows a notice whose close returns to the base scene. The
        /// tutorial hides the cancel button.
        /// </summary>
        void ShowProcessingBar()
        {
            if (dialogSearching == null)
            {
                dialogSearching = DialogUtility.ShowBattleMatchingSearchingDialog(() =>
                {
                    // キャンセルする
                    isCancelled = true;

                    DialogUtility.ShowBattleCommonDialog_Close("対戦キャンセル", cancel_matching_scene, () =>
                    {
                        // シーン移行(ルーム入室に失敗したので待機場に戻る想定)
                        AppManager.getInstance.changeScene_MyPage(UIMyPageFooter.FooterButtonType.battle);

                    }, DialogCommon.Style.Default);
                });


                if (BattleMain.getInstance.IsInPVPTutorial())
                {
                    dialogSearching.btnCancel.gameObject.SetActive(false);
                }
            }
        }

        void HideProcessingBar()
        {
            if (dialogSearching != null)
                dialogSearching.OnClose(null, false);
        }

        void UpdateWaitingReadyUI()
        {
        }

        /// <summary>
        /// Closes both timeout dialogs and clears the searching text, leaving the searching dialog
        /// itself open.
        /// </summary>
        void HideWaitingRivalUI()
        {
            if (waitRivalReadyTimeoutDialog != null)
                waitRivalReadyTimeoutDialog.OnClose(null);

            if (dialogSearching != null)
                dialogSearching.ClearMessage();

            if (waitRivalTimeoutDialog != null)
                waitRivalTimeoutDialog.OnClose(null);
        }

        ///ルーム入室OK、検索OKの後にゲーム開始
        ///実際のバトルイベントの開始処理はここに記述して待機する
        ///最初の表示を制御するエフェクトの演出が終わったら、ゲーム開始へと移る
        public IEnumerator GameStartCR()
        {
            yield return null;

        }

        ///ゲーム開始演出が終わって、ゲームの入場処理を進める
        ///表演出のあるものは終わるまで待つように記述を続けていく
        public IEnumerator EnterInGameCR()
        {
            yield return null;

        }

        void UpdatRoomProperties_OnJoinedRoom()
        {
            var myUserInfo = CreateMyuserInfo();
            // Normal matching writes this player's entry and ready flag together. Other types
            // write only the entry, so the ready wait blocks until the flag is set elsewhere.
            if (this.processMatchingParam.matchingType == BattleMatchingParamBase.MatchingType.Normal)
            {
                // The entry is this player's PhotonUserInfo serialized with JsonUtility, which
                // IsTwoPlayerBattleReady and the disconnect handler read back.
                var customProperties = new Hashtable
                { 
                    { (IsHost()) ? "Player_Host" : "Player_Guest", JsonUtility.ToJson(myUserInfo) },
                    { (IsHost()) ? "Player_Host_Ready" : "Player_Guest_Ready", 1 },
                };
                PhotonConnectionManager.SetCustomProperties(customProperties);
            }
            else
            {
                //ランキングマッチのためレディはPVEのバトル開始時に改めてセットするのでデータの入れ替えのみ
                var customProperties = new Hashtable
                { 
                    { (PhotonNetwork.player.ID == PhotonNetwork.masterClient.ID) ? "Player_Host" : "Player_Guest", JsonUtility.ToJson(myUserInfo) },
                };
                PhotonConnectionManager.SetCustomProperties(customProperties);
            }



        }

        /// <summary>
        /// The deck lists each selected squad hero's id in squad order, so a squad with two heroes
        /// yields a two-element deck. Each hero must be found by getHero, or the loop fails.
        /// </summary>
        PhotonUserInfo CreateMyuserInfo()
        {
            var myUserInfo = new PhotonUserInfo();
            var squadInfo = GameManager.getInstance.user.userSquadInfo.getSelectSquad();
            List<long> heroIDs = squadInfo.heros;

            var deck = new string[heroIDs.Count];
            for (var i = 0; i < heroIDs.Count; i++)
            {
                deck[i] = GameManager.getInstance.user.userHeroInfo.getHero(heroIDs[i]).id;
            }

            myUserInfo.deckData = deck;
            myUserInfo.battleUserID = GameManager.getInstance.user.userInfo.battleUserID;
            myUserInfo.photonPlayerID = PhotonNetwork.player.ID;
            myUserInfo.userID = GameManager.getInstance.user.userInfo.userID;
            myUserInfo.userName = GameManager.getInstance.user.userInfo.userName;
            myUserInfo.userLevel = GameManager.getInstance.user.level;
            myUserInfo.generalIndex = squadInfo.generalIndex;
            myUserInfo.region = GameManager.getInstance.user.userHeadQuarters.baseName;

            return myUserInfo;
        }

        #endregion


        /// <summary>
        /// Resets the connection state and sets the battle manager's connect flag before the
        /// asynchronous connect starts.
        /// </summary>
        public void TryConnectLobby()
        {
            BattleNetworkSystem.instance.photonConnectionManager.SetConnectionState(PhotonConnectionManager.ConnectionState.None);
            GameManager.getInstance.battleManager.connectSetting = true;
            PhotonNetwork.ConnectUsingSettings(PhotonConnectionManager.GetPhotonGameVersion()); //※ 安定バージョンPhotonServerSetting.asset
        }


        #region 共通UI処理

        /// <summary>
        /// waitTime is in seconds; retries pass 1 and immediate searches pass 0.
        /// </summary>
        public void TryEnterRoom(float waitTime = 0)
        {
            StartCoroutine(TryEnterRoomCR(waitTime));
        }

        /// <summary>
        /// Makes sure the client is connected and in the lobby, then asks the API for a room to
        /// join, or creates one. Each call also ends any NPC mode left from earlier.
        /// </summary>
        IEnumerator TryEnterRoomCR(float waitTime = 0)
        {
            isBattleWithNPC = false;

            ShowProcessingBar();
            if (waitTime > 0)
                yield return new WaitForSeconds(waitTime);

            if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ConnectUsingSettings(PhotonConnectionManager.GetPhotonGameVersion()); //※ 安定バージョンPhotonServerSetting.asset
            }

            while (!PhotonNetwork.connected)
            {
                yield return null;
            }

            // Leaving and rejoining the lobby refreshes the room list, and leaving a room returns
            // toward the lobby. The loop below waits until the client is in the lobby, however it
            // gets there.
            if (PhotonNetwork.insideLobby)
            {
                PhotonNetwork.LeaveLobby();
                PhotonNetwork.JoinLobby(TypedLobby.Default);
            }
            else if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.LeaveRoom(true);
            }

            while (!PhotonNetwork.insideLobby)
            {
                yield return null;
            }

            var roomID = string.Empty;

            // The tutorial skips the API, so roomID stays empty and a room is always created.
            if (BattleMain.getInstance.IsInPVPTutorial())
            {
            }
            else
            {
                yield return APICall.GetRoom(
                    (_result) =>
                    {
                        if (_result != null && !_result.isError && _result.ResultMessage != null)
                        {
                            if (_result.ResultMessage is GetRoomRcvMessage)
                            {
                                var rcvMessage = _result.ResultMessage as GetRoomRcvMessage;

                                if (rcvMessage.RoomInfo != null)
                                {
                                    roomID = rcvMessage.RoomInfo.RoomID;

                                    //GETROOM API OK:既存のルーム入室取得OK、入るルームが決まった
                                    BattleNetworkSystem.instance.UpdatePVPProgressState(PVPProgressState.GetRoomApiOK);
                                }
                            }
                        }

                        // The count rises on every API answer, including errors and empty results.
                        this.processMatchingParam.getRoomTimes++;

                    },
                      (int)this.processMatchingParam.matchingCategoryType
                );
            }

            BattleNetworkSystem.instance.photonConnectionManager.tryJoinRoomID = roomID;

            //部屋を作る
            if (string.IsNullOrEmpty(roomID))
            {
                // With tryMatchTimes 3, getRoomTimes values 1 to 3 retry after one second and the
                // fourth empty answer creates a room. Nothing here resets getRoomTimes, so later
                // empty answers create a room straight away.
                if (BattleMain.getInstance.IsInPVPTutorial())
                {
                    TryCreateRoom();
                    this.processMatchingParam.joinfailedTimes = 0;
                }
                else
                if (this.processMatchingParam.getRoomTimes > this.processMatchingParam.tryMatchTimes)
                {
                    //ちゃんと対戦相手がいるかどうかの最終チェック
                    var roomInfo = PhotonNetwork.GetRoomList();
                    var foundedMatchedRoomInfo = this.processMatchingParam.FindMatchedRoomInfo(roomInfo, string.Empty);

                    TryCreateRoom();
                    this.processMatchingParam.joinfailedTimes = 0;
                }
                else
                {
                    TryEnterRoom(1);
                }
            }
            else
            {
                //利用ルーム取得
                TryFoundAndJoinRoom(roomID);
            }
        }

        //手動でルームを作る（フォトンのステータスが入室済みでもうまくいく想定で記述している
        public void TryCreateRoom()
        {
            var createRoomName = this.processMatchingParam.createRoomId;
            PhotonNetwork.CreateRoom(createRoomName, this.processMatchingParam.createRoomOption, TypedLobby.Default);
            BattleNetworkSystem.instance.photonConnectionManager.lastTryEnterRoomTime = UnityEngine.Time.time;
            BattleNetworkSystem.instance.photonConnectionManager.tryCreateRoomID = createRoomName;
        }

        void TryFoundAndJoinRoom(string apiGetRoomID)
        {
            StartCoroutine(TryFindAndJoinRoomCR(apiGetRoomID));
        }

        /// <summary>
        /// Checks the lobby list up to tryMatchTimes times against the API room ID, waiting one
        /// second and refreshing the lobby after each miss. With tryMatchTimes 0, no check runs and
        /// the not-found path follows.
        /// </summary>
        IEnumerator TryFindAndJoinRoomCR(string apiGetRoomID)
        {
            RoomInfo m_matchedRoomInfo = null;
            for (var i = 0; i < this.processMatchingParam.tryMatchTimes; i++)
            {
                var roomInfo = PhotonNetwork.GetRoomList();
                for (int i2 = 0; i2 < roomInfo.Length; i2++)
                {
                    photonConnectionManager.DebugRoomProperties(roomInfo[i2]);
                }

                var foundedMatchedRoomInfo = this.processMatchingParam.FindMatchedRoomInfo(roomInfo, apiGetRoomID);
                if (foundedMatchedRoomInfo != null)
                {
                    m_matchedRoomInfo = foundedMatchedRoomInfo;
                    break;
                }

                //見つからなかった場合は、再検索リトライ
                yield return new WaitForSeconds(1);

                if (PhotonNetwork.insideLobby)
                {
                    PhotonNetwork.LeaveLobby();
                    PhotonNetwork.JoinLobby(TypedLobby.Default);
                }
                else if (PhotonNetwork.inRoom)
                {
                    PhotonNetwork.LeaveRoom(true);
                }

                while (!PhotonNetwork.insideLobby)
                {
                    yield return null;
                }
            }

            yield return null;
            // A further short pause comes after the search, whether or not a room was found.
            yield return new WaitForSeconds(0.2f);//めっちゃ近い対戦相手

            if (m_matchedRoomInfo == null)
            {
                OnNotFoundMatichingRoom(apiGetRoomID);
            }
            else
            {
                photonConnectionManager.DebugRoomProperties(m_matchedRoomInfo);
                OnFoundMatichingRoom(m_matchedRoomInfo);
            }
        }

        public void TryKickPlayer(PhotonPlayer kickPlayer)
        {
            // Asks Photon to disconnect the given player from the room.
            PhotonNetwork.CloseConnection(kickPlayer);
        }

        #endregion

        void OnDestroy()
        {
            // Detaches the callbacks, disconnects from Photon, then requests the exit report,
            // which is sent only if Photon still reports being in a room.
            ClearPhotonCallBack();
            PhotonNetwork.Disconnect();
            SendServerExitRoomInfo();
        }
    }
}
