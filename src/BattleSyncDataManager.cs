/*
 * Manages one online battle's network side on top of Photon. Init stores the connection manager,
 * the view and the host and guest users, wires the connection callbacks and opens the battle
 * window. While that window is open, received commands are logged, and OnOnlineBattleFinshed saves
 * and clears the logs and closes it. Outgoing commands are built with a running send index, and a
 * rival can ask by RPC for commands sent within a time range. Player custom properties carry each
 * side's suspend flag, suspend time and active-time heartbeat, and a shared custom property
 * carries the pause time.
 */
using Lambda;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    public class BattleSyncDataManager : MonoBehaviour
    {
        /// <summary>
        /// Player custom property keys; the same names are written for the local player and read
        /// back from the rival's properties.
        /// </summary>
        public const string PlayerSuspendProp = "BATTLE_SUSPEND";
        public const string PlayerSuspendTimeProp = "BATTLE_SUSPEND_TIME";
        public const string PlayerOnlineActiveTimeProp = "BATTLE_ONLINE_ACTIVE_TIME";
        PhotonConnectionManager photonConnectionManager;

        PhotonView photonView;

        int lastCmdIndex_Rival;
        int lastCmdIndex_Self;

        /// <summary>
        /// Both lists live in the command manager, so entries added here are the ones it saves and
        /// clears at battle end.
        /// </summary>
        public List<BattleSyncCommand> cmdList_recevied
        {
            get
            {
                return GameManager.getInstance.battleManager.commandManager.cmdList_recevied;
            }
        }
        public List<BattleSyncCommand> cmdList_send
        {
            get
            {
                return GameManager.getInstance.battleManager.commandManager.cmdList_send;
            }
        }

        /// <summary>
        /// One table is reused for every player-property update, so each SetCustomProperties call
        /// resends all keys set so far; e.g. a heartbeat also resends the last suspend flag.
        /// </summary>
        ExitGames.Client.Photon.Hashtable playerCustomData = new ExitGames.Client.Photon.Hashtable();

        public BattleSyncCommand GetSendSyncCommmand(NetWorkCommandBase sendCommand)
        {
            // Returns the first sent command whose process data has the same uuid, or null when
            // none does.
            BattleSyncCommand found = cmdList_send.Find(w => w.GetProcessData() != null && w.GetProcessData().uuid.Equals(sendCommand.uuid));
            return found;
        }

        private void UpdateLastReceivedCmdIndex_OnReceivedCmd()
        {
        }

        #region SendCommand
        /// <summary>
        /// Answers the rival's request for commands it may have missed. It collects this client's
        /// sends with a timestamp strictly between the request's begin and end and of skill,
        /// attack-move or move type, attaches the current view data, and returns the command to the
        /// other players through ResponseUnReceviedCommands.
        /// </summary>
        [PunRPC]
        public void RequestUnReceviedCommands( BattleSyncCommandSenderHeader cmdHeader , SyncCommandsCommand command)
        {
            // Battle time in milliseconds at which this request was answered.
            command.response_processedTime = BattleMain.timeSinceBattleEclipsedMillSeconds;

            List<BattleSyncCommand> list = cmdList_send.FindAll(w => w.header.sendTimeStamp > command.request_checkTimeBegin &&
                                                         w.header.sendTimeStamp < command.request_checkTimeEnd &&
                                                         (w.header.eventCode == (int)BattleSyncCommand.SynEventCode.BATTLE_SkillUsed ||
                                                         w.header.eventCode == (int)BattleSyncCommand.SynEventCode.BATTLE_ActorAttackMove ||
                                                         w.header.eventCode == (int)BattleSyncCommand.SynEventCode.BATTLE_ActorMove));

            string sendIndexs = string.Empty;
            if (list == null)
            {
                command.response_Count = 0;
            }
            else
            {
                // With no matches the count is 0 and commands is an empty array.
                command.response_Count = list.Count;
                command.commands = list.ToArray();

                foreach (BattleSyncCommand c in command.commands)
                {
                    // Builds a list such as "3,7,12," for the log line only.
                    sendIndexs += c.header.sendIndex + ",";
                }
            }
            // Requires a scene object named Base that carries BattleMain.
            BattleMain mainInstance = GameObject.Find("Base").GetComponent<BattleMain>();



            mainInstance.UpdateViewData(mainInstance.viewUpdateData); // Update to latest data.

            command.battleViewData = mainInstance.viewUpdateData;
            
            Debug.LogError(string.Format("相手が漏れたコマンド処理結果：sendTimeStamp={0} findCount={1} sendIndexList={2} senderPlayerID={3}", command.request_checkTimeBegin, command.response_Count, sendIndexs, PhotonNetwork.player.ID));
            BattleNetworkSystem.getInstance.SendBattlePhotonRPC("ResponseUnReceviedCommands", PhotonTargets.Others, command, false);

        }

        /// <summary>
        /// Set by the caller that requested missing commands; invoked with the reply's header and
        /// command.
        /// </summary>
        public Action<BattleSyncCommandSenderHeader, SyncCommandsCommand> OnGetUnReceivedCommands;

        /// <summary>
        /// Runs on the requesting client and only forwards to OnGetUnReceivedCommands; with no
        /// subscriber the reply is dropped after logging.
        /// </summary>
        [PunRPC]
        public void ResponseUnReceviedCommands(BattleSyncCommandSenderHeader cmdHeader, SyncCommandsCommand command)
        {
            Debug.LogError("Get ResponseUnReceviedCommands 自分が漏れたコマンド数：" + command.response_Count);
            if ( OnGetUnReceivedCommands != null )
            {
                OnGetUnReceivedCommands(cmdHeader, command);
            }
        }

        #endregion

        #region Player CustomProperties
        //ここのnicknameは、ユーザー情報のニックネームではない！！！！

        public PhotonUserInfo hostUser
        {
            get;
            private set;
        }

        public PhotonUserInfo guestUser
        {
            get;
            private set;
        }

        /// <summary>
        /// The user whose Photon ID differs from the local player's, with the host checked first;
        /// null when neither is set or both match the local ID.
        /// </summary>
        public PhotonUserInfo rivalUser
        {
            get
            {
                if (hostUser != null && hostUser.photonPlayerID != PhotonNetwork.player.ID)
                {
                    return hostUser;
                }
                else if ( guestUser != null && guestUser.photonPlayerID != PhotonNetwork.player.ID )
                {
                    return guestUser;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Recomputed on every player-disconnect event, so it reflects only the most recent one.
        /// </summary>
        public bool isRivalLeft
        {
            get;
            private set;
        }

        /// <summary>
        /// 自分が操作しているプレイヤーの情報をリモートマシン側に送る
        /// 同期へ
        /// </summary>
        public void SetMyPlayerBattleActiveTime()
        {

            // Heartbeat in battle seconds; IsRivalPlayerSuspend on the other client treats it as
            // stale after one second.
            playerCustomData[PlayerOnlineActiveTimeProp] = BattleMain.timeSinceBattleEclipsedSeconds;
            PhotonNetwork.player.SetCustomProperties(playerCustomData);
        }

        public void SetMyPlayerBattleInControl(bool isSuspend)
        {

            // The suspend time is the last view-update time in seconds while suspended and 0 after
            // resuming; readers parse via ToString, so both the float and the int value read back.
            playerCustomData[PlayerSuspendProp] = isSuspend;
            if ( isSuspend )
            {
                playerCustomData[PlayerSuspendTimeProp] = BattleMain.timeLastViewUpdate_Seconds;
            }
            else
            {
                playerCustomData[PlayerSuspendTimeProp] = 0;
            }
            Debug.Log(string.Format("PhotonPlayerID = {0}, SuspendTime = {1} BattleTime = {2}", PhotonNetwork.player.ID, BattleMain.timeSinceBattleEclipsedMillSeconds, BattleMain.timeLastViewUpdate_Seconds));
            PhotonNetwork.player.SetCustomProperties(playerCustomData);
        }

        public bool IsRivalPlayerSuspend()
        {
            // Only the first other player is consulted; with no other player the rival counts as
            // not suspended.
            if ( PhotonNetwork.otherPlayers.Length == 0 ) // ? Not Exist ?
            {
                return false;
            }

            object isControlTake;
            // The cast requires a bool value, which SetMyPlayerBattleInControl stores.
            if ( PhotonNetwork.otherPlayers[0].CustomProperties.TryGetValue(PlayerSuspendProp, out isControlTake) )
            {
                if ( (bool)isControlTake == true )
                {
                    return true;
                }
            }

            object onlineActiveTime;
            if ( PhotonNetwork.otherPlayers[0].CustomProperties.TryGetValue(PlayerOnlineActiveTimeProp, out onlineActiveTime))
            {
                // Compares the rival's reported battle time with this client's own, e.g. local
                // 12.5 and reported 11.2 give 1.3 > 1, so the rival counts as suspended;
                // float.Parse throws on text it cannot read.
                float oat = float.Parse(onlineActiveTime.ToString());
                if ( BattleMain.timeSinceBattleEclipsedSeconds - oat > 1.0f )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// プレイヤーが停止した時間を、RemoteMachine側からGETする
        /// 同期から
        /// </summary>
        public float GetRivalPlayerSuspendTime()
        {
            if (PhotonNetwork.otherPlayers.Length == 0) // ? Not Exist ?
            {
                return 0;
            }

            object lastTime;
            // Returns 0 both when the key is missing and after the rival has resumed, so 0 cannot
            // tell the two apart.
            if (PhotonNetwork.otherPlayers[0].CustomProperties.TryGetValue(PlayerSuspendTimeProp, out lastTime))
            {
                Debug.Log(lastTime.ToString());
                return (float)float.Parse(lastTime.ToString());
            }

            return 0;
        }
        public float GetRivalPlayerOnlineActiveTime()
        {
            if (PhotonNetwork.otherPlayers.Length == 0)
            {
                return 0;
            }

            object lastTime;
            // 0 when the rival has sent no heartbeat yet.
            if (PhotonNetwork.otherPlayers[0].CustomProperties.TryGetValue(PlayerOnlineActiveTimeProp, out lastTime))
            {
                return float.Parse(lastTime.ToString());
            }

            return 0;
        }


        public bool IsMyPlayerSuspend()
        {
            if ( PhotonNetwork.player == null )
            {
                return false;
            }

            object isControlTake;
            // Reads the local player's own properties as set through SetMyPlayerBattleInControl.
            if (PhotonNetwork.player.CustomProperties.TryGetValue(PlayerSuspendProp, out isControlTake))
            {
                return (bool)isControlTake;
            }

            return false;
        }

        public float GetMyPlayerSuspendTime()
        {
            if (PhotonNetwork.player == null)
            {
                return 0;
            }

            object lastTime;
            if (PhotonNetwork.player.CustomProperties.TryGetValue(PlayerSuspendTimeProp, out lastTime))
            {
                Debug.Log(lastTime.ToString());
                return (float)float.Parse(lastTime.ToString());
            }

            return 0;
        }

        public float GetMyPlayerOnlineActiveTime()
        {
            if (PhotonNetwork.player == null)
            {
                return 0;
            }

            object lastTime;
            if (PhotonNetwork.player.CustomProperties.TryGetValue(PlayerOnlineActiveTimeProp, out lastTime))
            {
                return float.Parse(lastTime.ToString());
            }

            return 0;
        }
        #endregion

        #region Timer
        /// <summary>
        /// タイマーを再開した時間をチェックするためのプロパティ、１ミリ秒まで。
        /// </summary>
        public void SetCustomProperties_BattlePause(int pBattleSpeed)
        {
            // Any nonzero speed writes 0, so a pause time of 0 means running; e.g. speed 0 with
            // the last view update at 45230 ms writes 45230.
            int tick = 0;
            
            if (pBattleSpeed == 0)// 0(全て停止)
            {
                tick = BattleMain.timeLastViewUpdate_MillSeconds;
            }

            ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
            ht.Add("Battle_Play_Pause_Time", tick); //一時停止

            // Written through the connection manager's static setter and read back from a property
            // table by GetCustomProperties_BattlePauseTime.
            PhotonConnectionManager.SetCustomProperties(ht);
        }

        //Battle_Play_Pause_Time の時間を取得する
        public int GetCustomProperties_BattlePauseTime(ExitGames.Client.Photon.Hashtable roomProps)
        {
            // Keys are compared by their text, so the lookup works whatever key object type the
            // table holds; a missing, empty or non-integer value all yield 0.
            foreach (var key in roomProps.Keys)
            {
                if (key.ToString().Equals("Battle_Play_Pause_Time"))
                {
                    string value = roomProps[key].ToString();
                    Debug.Log("GetRoomPropertyInt >> propNameBattle_Play_Pause_Time | value=" + value);
                    int v;
                    if (!string.IsNullOrEmpty(value) && int.TryParse(value, out v))
                    {
                        return v;
                    }
                    return 0;
                }
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// 通信システムは接続しているか
        /// </summary>
        /// <returns>true:接続している false:していない</returns>
        public bool IsConnected()
        {
            return PhotonNetwork.connectedAndReady;
        }

        /// <summary>
        /// 対戦中かどうか
        /// </summary>
        /// <returns></returns>
        private bool IsInOnlineBattleTime()
        {
            return isInBattleTime;
        }

        /// <summary>
        /// True from the end of Init until OnOnlineBattleFinshed; it gates the logging of received
        /// commands and the server-disconnect dialog.
        /// </summary>
        bool isInBattleTime;

        public void OnOnlineBattleFinshed()
        {
            this.isInBattleTime = false;
            // The log must be saved before the clear, or the saved log would be empty.
            GameManager.getInstance.battleManager.commandManager.SaveBattleSyncDataCommandLog(); // ログ出力
            GameManager.getInstance.battleManager.commandManager.ClearBattleCommands(); // コマンドを全てクリア
        }

        /// <summary>
        /// 操作データが変更されました
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="changedData"></param>
        public void SendBattleSyncDataChanged(BattleSyncDataType dataType, object changedData)
        {
        }

        public void AddToReceivedBattleSynCommandList(BattleSyncCommandSenderHeader cmdHeader, string methodName, NetWorkCommandBase commandData)
        {
            // Commands arriving outside the battle window are dropped without logging.
            if (!isInBattleTime)
            {
                return;
            }

            int cmd_LocalIndex = cmdList_recevied.Count;
            long myselfUserID = GameManager.getInstance.user.userInfo.userID;

            //受信したデータを作る
            BattleSyncCommand receivedBattleCommand = new BattleSyncCommand(
                 methodName,
                 commandData,
                 cmdHeader.senderUserId,
                 false,
                 cmdHeader.photonSenderPlayerID,
                 cmdHeader.photonHostPlayerID,
                 cmdHeader.photonViewId,
                 cmdHeader.sendIndex);
            // Records this client's Photon ID as receiver; the merge tool copies it onto the
            // matching send record.
            receivedBattleCommand.photonReceiverPlayerID = PhotonNetwork.player.ID;
            //受信したリストに追加
            cmdList_recevied.Add(receivedBattleCommand);
        }

        /// <summary>
        /// attackedActor must be non-null, since its actor info and army are read without a check;
        /// attackActor may be null.
        /// </summary>
        public void AddAttackDamageLog(Actor attackActor, Actor attackedActor, int hpBefore, int hpAfter, int damage)
        {

            //攻撃者
            string actorGUID_Attack = (attackActor != null && attackActor.actorInfo != null) ? attackActor.actorInfo.guid : string.Empty;
            //対象者
            string actorGUID_Attacked = attackedActor.actorInfo.guid;
            //攻撃者のユーザーID
            long myselfUserID = GameManager.getInstance.user.userInfo.userID;

            // The attacker label is the local user ID for an ally, the text ENEMY for any other
            // army, and NONE when there is no attacker or actor info.
            string attackUserID = (attackActor != null && attackActor.actorInfo != null) ? (attackActor.army == ARMY.ALLY ? myselfUserID.ToString() : ARMY.ENEMY.ToString()) : ARMY.NONE.ToString();

            string defenceUserID = (attackedActor.army == ARMY.ALLY ? myselfUserID.ToString() : ARMY.ENEMY.ToString());  
        }

        public void ReceivedBattleSyncDataChanged(BattleSyncDataType dataType, object changedData)
        {
        }

        private void StartPhotonRaiseEvent()
        {
        }

        private void FinishPhotonRaiseEvent()
        {
        }

        /// <summary>
        /// Must run before CreateBattleSyncCommand, which reads photonView, and before any player
        /// disconnects, since that handler reads hostUser. The battle window opens last, after the
        /// callbacks and room setup.
        /// </summary>
        public void Init(PhotonConnectionManager pPhotonConnectionManagerRef , PhotonView pPhotonView , PhotonUserInfo pHostUser , PhotonUserInfo pGuestUser )
        {
            photonConnectionManager = pPhotonConnectionManagerRef;
            photonView = pPhotonView;

            hostUser = pHostUser;
            guestUser = pGuestUser;

            InitPhotonCallBack();

            //Battle用のPhotonイベント開始
            StartPhotonRaiseEvent();

            //Room初期化、必要なProperty作成
            InitRoomProperty_UserCommandInfo();

            isInBattleTime = true;
        }

        void OnDestroy()
        {
            FinishPhotonRaiseEvent();
        }

        private void InitRoomProperty_UserCommandInfo()
        {
        }


        /// <summary>
        /// The send index is the send list's length before adding, so commands get 0, 1, 2 and so
        /// on; e.g. with five already sent, the new one gets 5. That index with the sender Photon
        /// ID identifies the command in the merge log.
        /// </summary>
        public BattleSyncCommand CreateBattleSyncCommand(string methodName , PhotonTargets target , NetWorkCommandBase command, bool isNpcEnmey = false)
        {
            BattleSyncCommand.SynEventCode code = BattleSyncCommand.GetSynEventCode(methodName);

            //送信情報を作る
            int cmd_LocalIndex = cmdList_send.Count;
            long myselfUserID = GameManager.getInstance.user.userInfo.userID;

            BattleSyncCommand sendCommand = new BattleSyncCommand(
                 (byte)code,
                 command,
                 myselfUserID,
                 true,
                PhotonNetwork.player.ID,
                PhotonNetwork.masterClient.ID,
                photonView.viewID,
                cmd_LocalIndex);

            //送信データに追加
            cmdList_send.Add(sendCommand);
           
            // For an NPC enemy in a battle against an NPC, the header's sender user and Photon IDs
            // are replaced with the rival's, after the command was added to the send list.
            if (isNpcEnmey && BattleNetworkSystem.instance.battleMatchingManager.isBattleWithNPC)
            {
                long npcUserID = BattleNetworkSystem.instance.battleMatchingManager.GetRival().userID;
                sendCommand.header.SetSenderUserID(npcUserID);

                int npcPhotonUserID = BattleNetworkSystem.instance.battleMatchingManager.GetRival().photonPlayerID;
                sendCommand.header.SetNPCSenderPhotonPlayerID( npcPhotonUserID );
            }
           
            return sendCommand;
        }

        #region PhotonCallBack
        /// <summary>
        /// Assigns rather than adds each handler, so any handler set earlier on the connection
        /// manager is replaced; lobby and connection-failure events get empty handlers.
        /// </summary>
        private void InitPhotonCallBack()
        {
            photonConnectionManager.OnJoinedLobbyEvent = ()=>
            {
            };

            photonConnectionManager.OnJoinedRoomEvent = ()=>
            {
                OnJoinedRoomSuccessEvent();
            };

            photonConnectionManager.OnPhotonPlayerConnectedEvent = ( PhotonPlayer newPlayer) =>
            {
                OnPhotonPlayerConnectedRoomEvent(newPlayer);
            };

            photonConnectionManager.OnPhotonPlayerDisconnectedEvent = ( PhotonPlayer otherPlayer) =>
            {
                OnPhotonPlayerDisconnectedEvent(otherPlayer); 
            };

            photonConnectionManager.OnDisconnectedFromPhotonEvent = ()=>
            {
                OnDisconnectedFromPhotonEvent();
            };

            photonConnectionManager.OnFailedToConnectToPhotonEvent = ( DisconnectCause disconnectCause ) =>
            {
            };

            photonConnectionManager.OnConnectionFailEvent = ( DisconnectCause disconnectCause) =>
            {
            };

            photonConnectionManager.OnPhotonCustomRoomPropertiesChangedEvent = ( ExitGames.Client.Photon.Hashtable roomProps ) =>
            {
                OnCustomPropertiesChangedEvent(roomProps);
            };
        }

        /// <summary>
        /// Clears the handlers on the connection manager, including those set in
        /// InitPhotonCallBack.
        /// </summary>
        public void ClearPhotonCallBack()
        {
            photonConnectionManager.ClearPhotonCallBack();
        }

        #endregion


        #region Photon

        private void OnCustomPropertiesChangedEvent(ExitGames.Client.Photon.Hashtable roomProps)
        {
            // Logs both the room's current properties and the changed subset.
            photonConnectionManager.DebugRoomProperties(PhotonNetwork.room);
            photonConnectionManager.DebugRoomProperties(roomProps);
        }

        /// <summary>
        /// ルームに接続した時
        /// </summary>
        private void OnJoinedRoomSuccessEvent()
        {
            // E.g. player ID 2 gives the nickname "2".
            PhotonNetwork.player.NickName = "" + PhotonNetwork.player.ID;

        }
        private void OnLeftRoom() { }

        /// <summary>
        /// プレイヤーが接続、無事にルームに入った時
        /// </summary>
        /// <param name="photonPlayer"></param>
        private void OnPhotonPlayerConnectedRoomEvent(PhotonPlayer photonPlayer)
        {
            // Only the local player's own connect event sets the nickname; other players' connects
            // are ignored.
            if ( photonPlayer != PhotonNetwork.player )
            {
                return;
            }
        
            PhotonNetwork.player.NickName = ""+ photonPlayer.ID;
            
        }

        /// <summary>
        /// サーバとの接続が切れた時
        /// </summary>
        private void OnDisconnectedFromPhotonEvent()
        {
            // Outside the battle window a server disconnect shows nothing; inside it the server is
            // told of the exit and a dialog returns to the battle tab of the my-page scene.
            if (this.IsInOnlineBattleTime())
            {
                BattleNetworkSystem.getInstance.battleMatchingManager.SendServerExitRoomInfo();
                DialogUtility.ShowBattleCommonDialog_Close("接続エラー", "サーバから切断されました。拠点にもどります。",
                () =>
                {
                    AppManager.getInstance.changeScene_MyPage(UIMyPageFooter.FooterButtonType.battle);
                }
                , Lambda.UGUILibrary.DialogCommon.Style.Default);
            }

        }
        /// <summary>
        /// プレイヤーがルームから切断した時
        /// </summary>
        /// <param name="leavePlayer"></param>
        private void OnPhotonPlayerDisconnectedEvent(PhotonPlayer leavePlayer)
        {
            // Any leaving player whose ID is not the host's, including an unknown one, clears the
            // guest slot.
            bool isLeavePlayerIsHost = leavePlayer.ID == this.hostUser.photonPlayerID;
            isRivalLeft = this.rivalUser != null && leavePlayer.ID == rivalUser.photonPlayerID;
            bool isLeavePlayerIsMyself = leavePlayer.ID == PhotonNetwork.player.ID;
            bool isMasterClient = PhotonNetwork.masterClient.ID == PhotonNetwork.player.ID;
            bool isLeaved = PhotonNetwork.room == null;

            PhotonUserInfo learvePhotonUser = isLeavePlayerIsHost ? hostUser : guestUser;
            //抜けたプレイヤー情報を更新
            ExitGames.Client.Photon.Hashtable playerProps = new ExitGames.Client.Photon.Hashtable();
            // The slot is cleared by setting it to null. Host is decided from the host user
            // recorded at Init, which does not change when the master client switches.
            playerProps.Add(isLeavePlayerIsHost ? "Player_Host" : "Player_Guest", null);
            PhotonConnectionManager.SetCustomProperties(playerProps);

            // Only the local player's own departure after the battle started shows the dialog and
            // notifies the server.
            if (isLeavePlayerIsMyself)
            {
                if (BattleMain.getInstance.isBattleStart)
                {
                    DialogUtility.ShowBattleCommonDialog_Close("接続エラー", "対戦ルームの接続が切断されました。\n対戦を続けられませんので、拠点にもどります。",
                        () =>
                        {
                            AppManager.getInstance.changeScene_MyPage(UIMyPageFooter.FooterButtonType.battle);
                        }
                    );

                    //自分が切断した！！！
                    BattleNetworkSystem.getInstance.battleMatchingManager.SendServerExitRoomInfo();
                }
            }
        }


        #endregion

    }
}
