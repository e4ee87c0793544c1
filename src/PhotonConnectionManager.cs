/*
 * MonoBehaviour that turns Photon network callbacks into public Action fields other code can
 * subscribe to, and tracks how far the client has connected. Photon calls the private On...
 * methods by name. Each one invokes its matching Action if set, updates isJoinedLobby or the
 * battle manager's room ID where needed, then calls a debug helper. GetConnectionStep, run every
 * frame by Update, maps PhotonNetwork's detailed client state to the coarser ConnectionStep and
 * caches the raw state, while ConnectionState changes only through SetConnectionState.
 * SetCustomProperties sends room custom properties only when they differ from the current ones.
 */
using System;
using System.Collections;
using UnityEngine;
using Lambda.UGUILibrary;

namespace Lambda
{
    public class PhotonConnectionManager : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Raised from OnConnectedToPhoton. Like every Action here it is null-checked before the
        /// call, so having no subscriber is fine.
        /// </summary>
        public System.Action OnConnectedToPhotonEvent;
        //authenticate与lobby认证完成
        public System.Action OnConnectedToMasterEvent;
        //进入lobby成功
        public System.Action OnJoinedLobbyEvent;
        //ルーム一覧取得成功
        public System.Action OnReceivedRoomListUpdateEvent;
        //Client Connected
        public System.Action<PhotonPlayer> OnPhotonPlayerConnectedEvent;
        //创建房间成功
        public System.Action OnCreatedRoomEvent;
        //进入房间成功
        public System.Action OnJoinedRoomEvent;
        //退出lobby成功
        public System.Action OnLeftLobbyEvent;
        //离开房间成功
        public System.Action OnLeftRoomEvent;
        //进入房间失败
        public System.Action<object[]> OnPhotonJoinRoomFailedEvent;
        //创建房间失败
        public System.Action<object[]> OnPhotonCreateRoomFailedEvent;
        //随机进入房间失败
        public System.Action<object[]> OnPhotonRandomJoinFailedEvent;
        /// <summary>
        /// Raised from OnDisconnectedFromPhoton before isJoinedLobby is cleared, so handlers still
        /// see the earlier flag.
        /// </summary>
        public System.Action OnDisconnectedFromPhotonEvent;
        /// <summary>
        /// Receives Photon's DisconnectCause unchanged. It is raised before isJoinedLobby is
        /// cleared.
        /// </summary>
        public System.Action<DisconnectCause> OnFailedToConnectToPhotonEvent;
        /// <summary>
        /// Also receives the DisconnectCause as given, and also runs before isJoinedLobby is reset.
        /// </summary>
        public System.Action<DisconnectCause> OnConnectionFailEvent;

        #region 未使用
        //Client Disconnected
        public System.Action<PhotonPlayer> OnPhotonPlayerDisconnectedEvent;
        public System.Action OnPhotonMaxCccuReachedEvent;
        /// <summary>
        /// Invoked from OnPhotonSerializeView with Photon's stream and message info passed straight
        /// through.
        /// </summary>
        public System.Action<PhotonStream, PhotonMessageInfo> OnPhotonSerializeViewEvent;
        public System.Action<PhotonMessageInfo> OnPhotonInstantiateEvent;
        public System.Action<ExitGames.Client.Photon.Hashtable> OnPhotonCustomRoomPropertiesChangedEvent;
        public System.Action<object[]> OnPhotonPlayerPropertiesChangedEvent;
        public System.Action OnLobbyStatisticsUpdateEvent;
        public System.Action<object[]> OnOwnershipTransferedEvent;
        public System.Action<PhotonPlayer> OnPhotonPlayerActivityChangedEvent;
        /// <summary>
        /// Invoked from OnMasterClientSwitched with the new master client.
        /// </summary>
        public System.Action<PhotonPlayer> OnMasterClientSwitchedEvent;
        #endregion

        //当前连接状态
        public enum ConnectionState
        {
            None = 0,
            //接続失敗
            ConnectLobbyFailed,
            //接続Timeout
            ConnectLobbyTimeout,
            //接続OK
            ConnectedLobbyOK,
            //创建失败
            CreatedRoomFailed,
            //加入失败
            JoinRoomFaield,
            //掉线
            DisconnectedRoom,
            //被踢
            KickedFromRoom,
            //创建Timeout
            CreateRoomTimeOut,
            //加入Timeout
            JoinRoomTimeOut,
            //CreatedOK
            CreatedRoomOK,
            JoinedRoomOK,
        }

        /// <summary>
        /// 与Photon连接的步骤
        /// </summary>
        public enum ConnectionStep
        {
            None = 0,
            /// <summary>
            /// 正在与服务器建立连接
            /// </summary>
            ConnectingSever,
            /// <summary>
            /// 连接上服务器
            /// </summary>
            ConnectedServer,
            /// <summary>
            /// 连接上ロビー
            /// </summary>
            JoinedLobby,
            /// <summary>
            /// 开始创建房间
            /// </summary>
            CreatingRoom,
            /// <summary>
            /// 加入房间中
            /// </summary>
            JoiningRoom,
            /// <summary>
            /// 己加入房间
            /// </summary>
            JoinedRoom,
            /// <summary>
            /// 退出房间中
            /// </summary>
            LeavingRoom,
            /// <summary>
            /// 断开连接中
            /// </summary>
            Disconnecting,
        }

        /// <summary>
        /// Values run from 0 upward in declaration order, so BattleReady is 0 and BattleFinish is
        /// 6.
        /// </summary>
        public enum BattleCommand
        {
            BattleReady = 0,
            BattleStart,
            GetServerTime,
            UseCard,
            BattleShow,
            UnitProcess,
            BattleFinish,
        }

        private ConnectionStep _connectionStep = ConnectionStep.None;

        /// <summary>
        /// Changed only through SetConnectionState. Within this class OnJoinedLobby is the only
        /// caller.
        /// </summary>
        private ConnectionState _connectionState = ConnectionState.None;

        public const float TimeOut_Connect = 30.0f;
        public const float TimeOut_JoinRoom = 30.0f;
        public float lastTryEnterLobbyTime { get; set; }
        public float lastTryEnterRoomTime { get; set; }

        /// <summary>
        /// Paired with _tryCreateRoomID: clearing either one through its property clears the other
        /// as well.
        /// </summary>
        private string _tryJoinRoomID;
        private string _tryCreateRoomID;
        /// <summary>
        /// 挑战中的房间ID
        /// </summary>
        public string tryJoinRoomID
        {
            get
            {
                return _tryJoinRoomID;
            }
            // A null or empty value also empties the create ID. A non-empty value leaves the
            // create ID untouched, so both can hold values at once.
            set
            {
                _tryJoinRoomID = value;
                if (string.IsNullOrEmpty(_tryJoinRoomID))
                {
                    _tryCreateRoomID = string.Empty;
                }
            }
        }

        /// <summary>
        /// 挑战中的房间ID
        /// </summary>
        public string tryCreateRoomID
        {
            get
            {
                return _tryCreateRoomID;
            }
            // A null or empty value also empties the join ID; a non-empty value leaves it as it
            // was.
            set
            {
                _tryCreateRoomID = value;
                if (string.IsNullOrEmpty(_tryCreateRoomID))
                {
                    _tryJoinRoomID = string.Empty;
                }
            }
        }

        /// <summary>
        /// Overwritten with PhotonNetwork.connectionStateDetailed on every GetConnectionStep call,
        /// and so every frame through Update. It is hidden from the Inspector.
        /// </summary>
        [HideInInspector]
        public ClientState photonConnectionState;

        public static string GetPhotonGameVersion()
        {
            return "0.01";
        }

        public bool IsConnectionState(PhotonConnectionManager.ConnectionState pValue)
        {
            return _connectionState == pValue;
        }

        /// <summary>
        /// Logs only when the value actually changes, but always assigns. Setting the same state
        /// twice is silent.
        /// </summary>
        public void SetConnectionState(PhotonConnectionManager.ConnectionState pValue)
        {
            if (this._connectionState != pValue)
            {
                this.DebugPhotonConnectionNormal(string.Format("◆　Photon ConnectionState Changed {0} => {1}", this._connectionState, pValue));
            }
            this._connectionState = pValue;
        }

        //获取与photon连接的步骤
        public ConnectionStep GetConnectionStep()
        {
            // Cached before the switch, so photonConnectionState reflects the state the mapping
            // below is based on.
            photonConnectionState = PhotonNetwork.connectionStateDetailed;
            switch (PhotonNetwork.connectionStateDetailed)
            {
                // Comes from Photon's live state, independent of the isJoinedLobby flag this class
                // keeps.
                case ClientState.JoinedLobby:
                    {
                        return ConnectionStep.JoinedLobby;
                    }
                case ClientState.Joining:
                    {
                        // Joining is split by the master-client flag: the master client is
                        // reported as CreatingRoom and any other client as JoiningRoom.
                        return PhotonNetwork.isMasterClient ? ConnectionStep.CreatingRoom : ConnectionStep.JoiningRoom;
                    }
                case ClientState.Joined:
                    {
                        return ConnectionStep.JoinedRoom;
                    }
                case ClientState.Leaving:
                    {
                        return ConnectionStep.LeavingRoom;
                    }
                // Every stage of authenticating and of connecting to the name, master or game
                // server collapses into ConnectedServer, including states that are still
                // connecting.
                case ClientState.Authenticated:
                case ClientState.ConnectingToGameserver:
                case ClientState.ConnectingToMasterserver:
                case ClientState.QueuedComingFromGameserver:
                case ClientState.ConnectedToMaster:
                case ClientState.ConnectingToNameServer:
                case ClientState.ConnectedToNameServer:
                case ClientState.Authenticating:
                    {
                        return ConnectionStep.ConnectedServer;
                    }
                // Being on the game server before the room is joined is reported as
                // ConnectedServer as well, the same as the group above.
                case ClientState.ConnectedToGameserver:
                    {
                        return ConnectionStep.ConnectedServer;
                    }
                // All four disconnecting variants, whichever server is being left, map to one
                // Disconnecting step.
                case ClientState.DisconnectingFromMasterserver:
                case ClientState.DisconnectingFromGameserver:
                case ClientState.Disconnecting:
                case ClientState.DisconnectingFromNameServer:
                    {
                        return ConnectionStep.Disconnecting;
                    }
                // Any state not listed above yields None.
                default:
                    {
                        return ConnectionStep.None;
                    }
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // Runs each frame only to refresh photonConnectionState; the returned step is
            // discarded.
            this.GetConnectionStep();
        }

        /// <summary>
        /// 是否加入ロビー
        /// </summary>
        /// <value></value>
        public bool isJoinedLobby
        {
            // Set true by OnJoinedLobby and false by the three disconnect and failure callbacks.
            // OnLeftLobby does not change it.
            get;
            private set;
        }

        /// <summary>
        /// Subscribers run first, while isJoinedLobby and the connection state still hold their
        /// earlier values. The state becomes ConnectedLobbyOK and the flag true only afterwards.
        /// </summary>
        private void OnJoinedLobby()
        {
            if (this.OnJoinedLobbyEvent != null)
            {
                this.OnJoinedLobbyEvent();
            }
            this.SetConnectionState(ConnectionState.ConnectedLobbyOK);
            DebugPhotonConnetionSuccess("▲　OnJoinedLobby");
            isJoinedLobby = true;
        }

        /// <summary>
        /// A null room list counts as zero rooms in the text passed to the debug helper.
        /// </summary>
        private void OnReceivedRoomListUpdate()
        {
            var roomList = PhotonNetwork.GetRoomList();
            int roomCount = roomList == null ? 0 : roomList.Length;
            string debugString = "▲　OnReceivedRoomListUpdate。roomCount=" + roomCount;
            DebugPhotonConnetionSuccess(debugString);
        }

        /// <summary>
        /// Stores the room name in GameManager's battle manager before raising OnJoinedRoomEvent,
        /// so handlers can already read roomID. The text lists each player's nickname and master
        /// flag, then the local and master client IDs. A null player list counts as zero players.
        /// </summary>
        private void OnJoinedRoom()
        {
            var room = PhotonNetwork.room;
            GameManager.getInstance.battleManager.roomID = room.Name;
            var playerList = PhotonNetwork.playerList;
            int count = playerList == null ? 0 : playerList.Length;
            string t = "▲　OnJoinedRoom。room= " + room.Name + " playerCount=" + room.PlayerCount + " playerListCount=" + count;
            for (int i = 0; i < count; ++i)
            {
                t += "\n" + playerList[i].NickName + " IsMasterClient=" + playerList[i].IsMasterClient;
            }
            t += "\n player.ID = " + PhotonNetwork.player.ID + " masterClient.ID = " + PhotonNetwork.masterClient.ID;
            DebugPhotonConnetionSuccess(t);
            if (this.OnJoinedRoomEvent != null)
                this.OnJoinedRoomEvent();
        }

        private void OnConnectedToPhoton()
        {
            if (this.OnConnectedToPhotonEvent != null)
                this.OnConnectedToPhotonEvent();
            DebugPhotonConnetionSuccess("▲　OnConnectedToPhoton");
        }
        /// <summary>
        /// Raises OnLeftRoomEvent only. Neither isJoinedLobby nor the connection state changes
        /// here.
        /// </summary>
        private void OnLeftRoom()
        {
            if (this.OnLeftRoomEvent != null)
            {
                this.OnLeftRoomEvent();
            }
            DebugPhotonConnectionNormal("▲　OnLeftRoom");

        }
        /// <summary>
        /// Passes the new master client straight to subscribers, then calls the normal debug
        /// helper.
        /// </summary>
        private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            if (this.OnMasterClientSwitchedEvent != null)
                this.OnMasterClientSwitchedEvent(newMasterClient);
            DebugPhotonConnectionNormal("▲　OnMasterClientSwitched。");
        }
        /// <summary>
        /// Photon's code-and-message array is forwarded unchanged to subscribers before the error
        /// helper runs.
        /// </summary>
        private void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            if (this.OnPhotonCreateRoomFailedEvent != null)
            {
                this.OnPhotonCreateRoomFailedEvent(codeAndMsg);
            }
            DebugPhotonConnectionError("▲　OnPhotonCreateRoomFailed");
        }
        /// <summary>
        /// Same pattern as create failure: the code-and-message array is forwarded as received.
        /// </summary>
        private void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            if (this.OnPhotonJoinRoomFailedEvent != null)
            {
                this.OnPhotonJoinRoomFailedEvent(codeAndMsg);
            }
            DebugPhotonConnectionError("▲　OnPhotonJoinRoomFailed");
        }
        /// <summary>
        /// Raises OnCreatedRoomEvent. The room name is recorded separately, in OnJoinedRoom.
        /// </summary>
        private void OnCreatedRoom()
        {
            if (this.OnCreatedRoomEvent != null)
            {
                this.OnCreatedRoomEvent();
            }
            DebugPhotonConnetionSuccess("▲　OnCreatedRoom");
        }
        /// <summary>
        /// Raises OnLeftLobbyEvent but leaves isJoinedLobby as it was.
        /// </summary>
        private void OnLeftLobby()
        {
            if (this.OnLeftLobbyEvent != null)
            {
                this.OnLeftLobbyEvent();
            }
            DebugPhotonConnetionSuccess("▲　OnLeftLobby");
        }
        /// <summary>
        /// Subscribers run before isJoinedLobby is cleared, so a handler reading the flag still
        /// sees the earlier value.
        /// </summary>
        private void OnDisconnectedFromPhoton()
        {
            if (this.OnDisconnectedFromPhotonEvent != null)
            {
                this.OnDisconnectedFromPhotonEvent();
            }
            this.isJoinedLobby = false;
            DebugPhotonConnectionError("▲　OnDisconnectedFromPhoton");
        }
        /// <summary>
        /// Same order as OnDisconnectedFromPhoton: the event with its cause first, then the flag is
        /// cleared.
        /// </summary>
        private void OnConnectionFail(DisconnectCause cause)
        {
            if (this.OnConnectionFailEvent != null)
            {
                this.OnConnectionFailEvent(cause);
            }
            this.isJoinedLobby = false;
            DebugPhotonConnectionError("▲　OnConnectionFail");
        }
        /// <summary>
        /// The cause is forwarded to subscribers, then isJoinedLobby is set false even if it
        /// already was.
        /// </summary>
        private void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            if (this.OnFailedToConnectToPhotonEvent != null)
            {
                this.OnFailedToConnectToPhotonEvent(cause);
            }
            this.isJoinedLobby = false;
            DebugPhotonConnectionError("▲　OnFailedToConnectToPhoton");
        }
        /// <summary>
        /// Forwards the joining PhotonPlayer to subscribers, then calls the success helper.
        /// </summary>
        private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            if (this.OnPhotonPlayerConnectedEvent != null)
                this.OnPhotonPlayerConnectedEvent(newPlayer);
            DebugPhotonConnetionSuccess("▲　OnPhotonPlayerConnected。");
        }
        /// <summary>
        /// Forwards the leaving PhotonPlayer, then calls the error helper.
        /// </summary>
        private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            if (this.OnPhotonPlayerDisconnectedEvent != null)
                this.OnPhotonPlayerDisconnectedEvent(otherPlayer);
            DebugPhotonConnectionError("▲　OnPhotonPlayerDisconnected。");
        }
        /// <summary>
        /// Forwards Photon's code-and-message array for a failed random join.
        /// </summary>
        private void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            if (this.OnPhotonRandomJoinFailedEvent != null)
            {
                this.OnPhotonRandomJoinFailedEvent(codeAndMsg);
            }
            DebugPhotonConnectionError("▲　OnPhotonRandomJoinFailed。");
        }
        /// <summary>
        /// Raised before the success helper runs, like the other callbacks.
        /// </summary>
        private void OnConnectedToMaster()
        {
            if (this.OnConnectedToMasterEvent != null)
                this.OnConnectedToMasterEvent();
            DebugPhotonConnetionSuccess("▲　OnConnectedToMaster");
        }
        /// <summary>
        /// Forwards Photon's stream and message info unchanged, then calls the normal debug helper
        /// on every invocation.
        /// </summary>
        private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (this.OnPhotonSerializeViewEvent != null)
                this.OnPhotonSerializeViewEvent(stream, info);
            DebugPhotonConnectionNormal("▲　OnPhotonSerializeView");
        }
        private void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            if (this.OnPhotonInstantiateEvent != null)
                this.OnPhotonInstantiateEvent(info);
            DebugPhotonConnetionSuccess("▲　OnPhotonInstantiate");
        }
        /// <summary>
        /// Goes through the warning helper rather than the error one.
        /// </summary>
        private void OnPhotonMaxCccuReached()
        {
            if (this.OnPhotonMaxCccuReachedEvent != null)
                this.OnPhotonMaxCccuReachedEvent();
            DebugPhotonConnectionWarning("▲　OnPhotonMaxCccuReached");
        }
        /// <summary>
        /// Passes on the propertiesThatChanged table exactly as Photon supplied it.
        /// </summary>
        private void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
            if (this.OnPhotonCustomRoomPropertiesChangedEvent != null)
                this.OnPhotonCustomRoomPropertiesChangedEvent(propertiesThatChanged);
            DebugPhotonConnectionWarning("▲　OnPhotonCustomRoomPropertiesChanged");
        }
        /// <summary>
        /// Unlike the other callbacks, this one calls no debug helper.
        /// </summary>
        private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            if (this.OnPhotonPlayerPropertiesChangedEvent != null)
                this.OnPhotonPlayerPropertiesChangedEvent(playerAndUpdatedProps);
        }
        private void OnLobbyStatisticsUpdate()
        {
            if (this.OnLobbyStatisticsUpdateEvent != null)
                this.OnLobbyStatisticsUpdateEvent();
            DebugPhotonConnectionNormal("▲　OnLobbyStatisticsUpdate");
        }
        private void OnPhotonPlayerActivityChanged(PhotonPlayer otherPlayer)
        {
            if (this.OnPhotonPlayerActivityChangedEvent != null)
                this.OnPhotonPlayerActivityChangedEvent(otherPlayer);
            DebugPhotonConnectionNormal("▲　OnPhotonPlayerActivityChanged");
        }
        private void OnOwnershipTransfered(object[] viewAndPlayers)
        {
            if (this.OnOwnershipTransferedEvent != null)
                this.OnOwnershipTransferedEvent(viewAndPlayers);
            DebugPhotonConnectionNormal("▲　OnOwnershipTransfered");
        }

        /// <summary>
        /// Drops the subscribers of the listed events only. OnConnectedToPhotonEvent,
        /// OnConnectedToMasterEvent, OnCreatedRoomEvent, OnLeftRoomEvent, OnLeftLobbyEvent and the
        /// other unlisted Actions keep theirs, so callers must clear those themselves.
        /// </summary>
        public void ClearPhotonCallBack()
        {
            this.OnJoinedLobbyEvent = null;
            this.OnJoinedRoomEvent = null;
            this.OnPhotonCreateRoomFailedEvent = null;
            this.OnPhotonJoinRoomFailedEvent = null;
            this.OnPhotonRandomJoinFailedEvent = null;
            this.OnPhotonPlayerConnectedEvent = null;
            this.OnPhotonPlayerDisconnectedEvent = null;
            this.OnPhotonCreateRoomFailedEvent = null;
            this.OnDisconnectedFromPhotonEvent = null;
            this.OnFailedToConnectToPhotonEvent = null;
            this.OnConnectionFailEvent = null;
            this.OnPhotonCustomRoomPropertiesChangedEvent = null;
        }

        #region 房间属性设定

        /// <summary>
        /// 设定房间自定义属性
        /// </summary>
        /// <param name="newData"></param>
        /// <param name="isCheckSame">检查是否设定值有变</param>
        /// <returns></returns>
        public static bool SetCustomProperties(ExitGames.Client.Photon.Hashtable newData, bool isCheckSame = true)
        {
            // Outside a room nothing is sent and false is returned.
            if (PhotonNetwork.room == null) return false;
            bool isChanged = false;
            // Values are compared as ToString text, and the first differing key sends the whole
            // newData table. Example: the room has hp=10 as an int and newData has hp="10" as a
            // string. Both give "10", so nothing is sent and false is returned. An empty newData
            // also returns false.
            if (isCheckSame)
            {
                foreach (var key in newData.Keys)
                {
                    var newValue = newData[key];
                    string newValueString = newValue == null ? null : newValue.ToString();

                    var oldValue = PhotonNetwork.room.CustomProperties[key];
                    string oldValueString = oldValue == null ? null : oldValue.ToString();

                    // A null new value always counts as a change. A null old value with a non-null
                    // new value does too, since newValue != oldValue then holds. Two non-null
                    // values fall through to the string comparison below.
                    if (newValue == null || (oldValue == null && newValue != oldValue))
                    {
                        isChanged = true;
                        break;
                    }
                    else if (!newValueString.Equals(oldValueString))
                    {
                        isChanged = true;
                        break;
                    }
                }

            }
            else
            {
                // Without the check every call sends newData and reports true.
                isChanged = true;
            }

            if (isChanged)
            {
                // Photon receives newData as given, including keys whose values did not change.
                PhotonNetwork.room.SetCustomProperties(newData);
            }
            return isChanged;
        }

        #endregion

        #region Debug

        /// <summary>
        /// Closed by any of the four debug helpers below whenever it is set.
        /// </summary>
        private UIDialogBase progressDialog;

        /// <summary>
        /// All four helpers do the same thing, closing progressDialog when one is assigned. Any
        /// callback that calls a helper therefore also closes the dialog.
        /// </summary>
        private void DebugPhotonConnectionError(string pMessage)
        {
            if (this.progressDialog != null)
                this.progressDialog.OnClose();
        }
        private void DebugPhotonConnetionSuccess(string pMessage)
        {
            if (this.progressDialog != null)
                this.progressDialog.OnClose();
        }
        private void DebugPhotonConnectionNormal(string pMessage)
        {
            if (this.progressDialog != null)
                this.progressDialog.OnClose();
        }
        private void DebugPhotonConnectionWarning(string pMessage)
        {
            if (this.progressDialog != null)
                this.progressDialog.OnClose();
        }

        public void DebugRoomProperties(RoomInfo roomInfo)
        {
        }
        /// <summary>
        /// Builds one name:value line per key. A null table returns at once, and null values print
        /// as empty text.
        /// </summary>
        public void DebugRoomProperties(ExitGames.Client.Photon.Hashtable roomProps)
        {
            if (roomProps == null) return;
            string properties = "========== Changed RoomProperties =======\n";
            foreach (var key in roomProps.Keys)
            {
                string propName = null;
                int intKey;
                // A key whose text parses as an integer matching a case below is written under
                // that case's name. Any other key, including string keys, is written as its own
                // ToString.
                if (int.TryParse(key.ToString(), out intKey))
                {
                    switch (intKey)
                    {
                        case 255:
                            propName = "MaxPlayers";
                            break;
                        case 254:
                            propName = "MaxPIsVisiblelayers";
                            break;
                        case 253:
                            propName = "IsOpen";
                            break;
                        case 252:
                            propName = "PlayerCount";
                            break;
                        case 251:
                            propName = "Removed";
                            break;
                        case 250:
                            propName = "PropsListedInLobby";
                            break;
                        case 249:
                            propName = "CleanupCacheOnLeave";
                            break;
                        case 248:
                            propName = "MasterClientId";
                            break;
                        case 247:
                            propName = "ExpectedUsers";
                            break;
                        case 246:
                            propName = "PlayerTtl";
                            break;
                        case 245:
                            propName = "EmptyRoomTtl";
                            break;
                    }
                }
                if (string.IsNullOrEmpty(propName))
                {
                    properties += key.ToString() + ":" + (roomProps[key] == null ? string.Empty : roomProps[key].ToString()) + "\n";
                }
                else
                {
                    properties += propName + ":" + (roomProps[key] == null ? string.Empty : roomProps[key].ToString()) + "\n";
                }
            }
        }

        #endregion
    }
}
