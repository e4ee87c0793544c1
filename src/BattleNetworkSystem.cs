/*
 * Runs one online match from matchmaking to battle start and relays battle commands. Start enters
 * matchmaking only in ONLINE battles. OnGoToBattleReady fixes the host role, calls the
 * PvPBattleStart API, sets up the sync manager and starts BattleMain loading. SetInitEndStatus
 * publishes this side's load-done flag as a room property, and Update waits for the rival's flag,
 * or an NPC rival, before the start production and StartBattle. m_progressState records each stage
 * in that order. CheckSyncCommandData asks the peer for commands missed during a pause and gives
 * up after a timeout.
 */
using System;
using System.Collections;
using UnityEngine;
using Lambda.Net;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Lambda
{
	/// <summary>
	/// オンライン対戦（NetBattleシーン）のセッション。
	/// マッチング（BattleMatchingManager）、Photon接続（PhotonConnectionManager）、コマンド同期（BattleSyncDataManager）を持ち、
	/// 対戦相手が揃ったらPvPBattleStartを送ってBattleMainを始め、双方の読み込みが終われば戦闘を開始する。
	/// 戦闘中の出撃・奥義・攻撃はここからPhotonのRPCで全員に送られ、受信したものがBattleMainで実行される。
	/// </summary>
	public class BattleNetworkSystem : MonoBehaviour
	{
		/// <summary>
		/// nameof ties this RPC name to the BattleSyncDataManager method, and the request goes
		/// through SendBattlePhotonRPC like any other command.
		/// </summary>
		private const string RPC_RequestUnReceviedCommands = nameof(BattleSyncDataManager.RequestUnReceviedCommands);

		/// <summary>
		/// Each side writes only its own key, with value 1, and IsRivalInitEnd reads the other
		/// side's key.
		/// </summary>
		private const string ROOM_PROPERTY_HOST_INIT_END = "Player_Host_InitEnd";
		private const string ROOM_PROPERTY_GUEST_INIT_END = "Player_Guest_InitEnd";

		/// <summary>取りこぼしたコマンドの問い合わせを待つ秒数</summary>
		private const float SYNC_COMMAND_TIMEOUT = 10f;

		/// <summary>
		/// The instance is set in Awake. OnDestroy clears it only while it still points here, so a
		/// newer instance is not cleared by an older one.
		/// </summary>
		private static BattleNetworkSystem _instance;

		private PhotonView m_photonView;
		private PhotonConnectionManager m_photonConnectionManager;
		private BattleMatchingManager m_battleMatchingManager;
		private BattleSyncDataManager m_battleSyncDataManager;

		[SerializeField] private bool m_isHost;
		[SerializeField] private bool m_isBattleRoomCreator;
		[SerializeField] private PVPProgressState m_progressState = PVPProgressState.None;
		private PvPBattleStartRcvMessage m_pvpBattleStartRcvMessage;
		private PvPBattleEndRcvMessage m_pvpBattleEndRcvMessage;
		private Coroutine m_syncCommandCoroutine;

		public static BattleNetworkSystem instance { get { return _instance; } }
		public static BattleNetworkSystem getInstance { get { return _instance; } }

		void Awake()
		{
			_instance = this;
			// Each helper is reused if already on the object and added otherwise, so the object
			// works either way.
			m_photonView = getOrAddComponent<PhotonView>();
			m_photonConnectionManager = getOrAddComponent<PhotonConnectionManager>();
			m_battleMatchingManager = getOrAddComponent<BattleMatchingManager>();
			m_battleSyncDataManager = getOrAddComponent<BattleSyncDataManager>();
		}

		private T getOrAddComponent<T>() where T : Component
		{
			T component = GetComponent<T>();
			return component != null ? component : gameObject.AddComponent<T>();
		}

		void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		/// <summary>
		/// オンライン対戦ならマッチングを始める
		/// </summary>
		void Start()
		{
			// In other battle types, m_progressState stays None, so Update returns at once.
			if (GameManager.getInstance.battleManager.battleType != BATTLETYPE.ONLINE)
			{
				return;
			}
			long battleID;
			// If the room id does not parse, battleID stays 0.
			long.TryParse(GameManager.getInstance.battleManager.roomID, out battleID);
			var matchingParam = new BattleMatchingParamNormal(GameManager.getInstance.user.userInfo.battleUserID, battleID, null);

			m_battleMatchingManager.Init(m_photonConnectionManager, m_photonView, matchingParam);
			// The ready callback is registered before TryEnterRoom, so it is in place before
			// matching can finish.
			m_battleMatchingManager.OnGoToBattleReady = OnGoToBattleReady;
			UpdatePVPProgressState(PVPProgressState.InLobby);
			m_battleMatchingManager.TryEnterRoom(0);
		}

		void Update()
		{
			// 自分の読み込みが終わっていて相手も終わったら開始演出から戦闘へ
			if (m_progressState != PVPProgressState.BattleInitOK_Self || !IsRivalInitEnd())
			{
				return;
			}
			UpdatePVPProgressState(PVPProgressState.BattleInitOK_All);
			BattleMain.getInstance.StartBattleStartProduction(() =>
			{
				UpdatePVPProgressState(PVPProgressState.BattleProductOK_All);
				BattleMain.getInstance.StartBattle();
				UpdatePVPProgressState(PVPProgressState.BattleStartOK);
			});
		}

		#region Matching

		/// <summary>
		/// 二人（かNPC）が揃った：ホストを決め、PvPBattleStartを送る
		/// </summary>
		private void OnGoToBattleReady()
		{
			// The host role is fixed from master-client status at the moment matching completes.
			m_isHost = PhotonNetwork.isMasterClient;
			// This client created the room when the room it joined carries the id it tried to
			// create.
			m_isBattleRoomCreator = PhotonNetwork.room != null && PhotonNetwork.room.Name == m_photonConnectionManager.tryCreateRoomID;
			StartCoroutine(SendPvPBattleStart());
		}

		private IEnumerator SendPvPBattleStart()
		{
			UpdatePVPProgressState(PVPProgressState.BattleStartAPIStart);
			bool isNPC = m_battleMatchingManager.isBattleWithNPC;
			PvPBattleStartRcvMessage rcvMessage = null;
			// A null or error result leaves rcvMessage null, which takes the failure path below.
			yield return APICall.PvPBattleStart((result) =>
			{
				if (result != null && !result.isError)
				{
					rcvMessage = result.ResultMessage as PvPBattleStartRcvMessage;
				}
			}, m_battleMatchingManager.JoinedyRoomID, isNPC);

			// On failure the stage becomes BattleStartAPIFail and a dialog sends the player back
			// to the base.
			if (rcvMessage == null || rcvMessage.PvPBattleInfo == null)
			{
				UpdatePVPProgressState(PVPProgressState.BattleStartAPIFail);
				DialogUtility.ShowBattleCommonDialog_Close("エラー", "対戦を開始できませんでした。拠点にもどります。", () =>
				{
					AppManager.getInstance.changeScene_MyPage(UIMyPageFooter.FooterButtonType.battle);
				});
				yield break;
			}

			m_pvpBattleStartRcvMessage = rcvMessage;
			if (isNPC)
			{
				m_battleMatchingManager.CreatePhotonUserInfo_NPC(rcvMessage);
			}
			else
			{
				m_battleMatchingManager.UpdateHostAndRival_ByApiResult(rcvMessage);
			}
			UpdatePVPProgressState(PVPProgressState.BattleStartAPIOK);

			m_battleMatchingManager.FinishMatching();
			// The sync manager gets host and guest before BattleMain starts loading, and all later
			// commands pass through it.
			m_battleSyncDataManager.Init(m_photonConnectionManager, m_photonView, m_battleMatchingManager.GetHost(), m_battleMatchingManager.GetGuest());

			UpdatePVPProgressState(PVPProgressState.BattleInitStart);
			BattleMain.getInstance.BattleInitStart();
		}

		/// <summary>
		/// 戦闘の読み込みが終わった（BattleMainから）
		/// </summary>
		public void SetInitEndStatus(bool isInitEnd)
		{
			// A false call is ignored, so the stage never goes backward.
			if (!isInitEnd)
			{
				return;
			}
			UpdatePVPProgressState(PVPProgressState.BattleInitOK_Self);
			PhotonConnectionManager.SetCustomProperties(new Hashtable
			{
				{ m_isHost ? ROOM_PROPERTY_HOST_INIT_END : ROOM_PROPERTY_GUEST_INIT_END, 1 }
			});
		}

		private bool IsRivalInitEnd()
		{
			if (m_battleMatchingManager.isBattleWithNPC)
			{
				return true;
			}
			object rivalInitEnd = PhotonNetwork.room.CustomProperties[m_isHost ? ROOM_PROPERTY_GUEST_INIT_END : ROOM_PROPERTY_HOST_INIT_END];
			// The stored value must be the boxed int 1. Until the rival has written it, the value
			// is null and this returns false.
			return rivalInitEnd != null && (int)rivalInitEnd == 1;
		}

		public void UpdatePVPProgressState(PVPProgressState state)
		{
			if (m_progressState != state)
			{
				Debug.Log("PVPProgressState " + m_progressState + " => " + state);
			}
			m_progressState = state;
		}

		/// <summary>
		/// 対戦相手の開始情報
		/// </summary>
		public PvPBattleStartRcvMessage.PvPBattleStartSubMessage.PvpBattleUserSubMessage GetRivalRcvMessage()
		{
			// This is valid only after SendPvPBattleStart has succeeded, because until then
			// m_pvpBattleStartRcvMessage is null.
			return m_isHost ? m_pvpBattleStartRcvMessage.PvPBattleInfo.Guest : m_pvpBattleStartRcvMessage.PvPBattleInfo.Host;
		}

		#endregion

		#region Send

		/// <summary>
		/// 同期コマンドを作って送信リストに入れ、RPCで送る。受信はこのオブジェクトの[PunRPC]メソッド。
		/// </summary>
		public void SendBattlePhotonRPC(string methodName, PhotonTargets target, NetWorkCommandBase command, bool isNpcEnemy)
		{
			// The command is recorded in the sync manager first, and the RPC then carries that
			// record's header along with the payload.
			BattleSyncCommand sendCommand = m_battleSyncDataManager.CreateBattleSyncCommand(methodName, target, command, isNpcEnemy);
			m_photonView.RPC(methodName, target, sendCommand.header, command);
		}

		/// <summary>
		/// 攻撃を全員に送る。受信した側で攻撃者の攻撃アクションがRunAttack_ONLINEで再生する。
		/// </summary>
		public void CreateAttackCommand(Actor attacker, Actor[] targets, int[] damages, int damageTextType, AttackCommand.ProcType procType)
		{
			AttackCommand command = new AttackCommand();
			command.procType = (int)procType;
			// A null attacker or target is sent as an empty id, so the ids stay index-aligned with
			// damages.
			command.attackerID = (attacker != null) ? attacker.actorInfo.guid : string.Empty;
			command.targetIDs = new string[targets.Length];
			for (int i = 0; i < targets.Length; i++)
			{
				command.targetIDs[i] = (targets[i] != null) ? targets[i].actorInfo.guid : string.Empty;
			}
			command.damages = damages;
			command.type = damageTextType;
			command.SetCreatedAndExcuteTime(BattleMain.timeLastViewUpdate_Seconds, 0f, false);

			// isNpcEnemy is true only for an enemy attacker in a match against an NPC.
			bool isNpcEnemy = attacker != null && attacker.army == ARMY.ENEMY && m_battleMatchingManager.isBattleWithNPC;
			// AllBufferedViaServer also delivers the command back to the sender through the
			// server, so both clients apply the attack through ReceiveAttackData in server order.
			SendBattlePhotonRPC(nameof(ReceiveAttackData), PhotonTargets.AllBufferedViaServer, command, isNpcEnemy);
		}

		/// <summary>
		/// 攻撃を始めた部隊の位置を相手に合わせてもらう
		/// </summary>
		public void CreateSyncActorPositionCommand(ActorAlly actor)
		{
			SyncActorCommand command = new SyncActorCommand();
			command.syncActorKey = actor.actorInfo.guid;
			command.syncPos = NetWorkCommandBase.Vector3.ConvertData(actor.transform.position);
			command.syncRotate = NetWorkCommandBase.Quaternion.ConvertData(actor.transform.rotation);
			command.SetCreatedAndExcuteTime(BattleMain.timeLastViewUpdate_Seconds, 0f, false);
			// Others is used because the sender already stands at this position.
			SendBattlePhotonRPC(nameof(SyncActorPosition), PhotonTargets.Others, command, false);
		}

		#endregion

		#region Receive

		[PunRPC]
		public void ReceiveSortieData(BattleSyncCommandSenderHeader cmdHeader, SortieCommand command)
		{
			// Sorties, skills and speed changes are only queued here, and the received list runs
			// them later.
			m_battleSyncDataManager.AddToReceivedBattleSynCommandList(cmdHeader, nameof(ReceiveSortieData), command);
		}

		[PunRPC]
		public void ReceiveActiveSkillData(BattleSyncCommandSenderHeader cmdHeader, ActiveSkillCommand command)
		{
			m_battleSyncDataManager.AddToReceivedBattleSynCommandList(cmdHeader, nameof(ReceiveActiveSkillData), command);
		}

		[PunRPC]
		public void ChangePlaySpeed(BattleSyncCommandSenderHeader cmdHeader, ChangePlaySpeedCommand command)
		{
			m_battleSyncDataManager.AddToReceivedBattleSynCommandList(cmdHeader, nameof(ChangePlaySpeed), command);
		}

		/// <summary>
		/// 攻撃は受け取ったらすぐ再生する（受信リストには記録として残す）
		/// </summary>
		[PunRPC]
		public void ReceiveAttackData(BattleSyncCommandSenderHeader cmdHeader, AttackCommand command)
		{
			m_battleSyncDataManager.AddToReceivedBattleSynCommandList(cmdHeader, nameof(ReceiveAttackData), command);

			BattleActorManager actorManager = GameManager.getInstance.battleActorManager;
			Actor[] targets = new Actor[command.targetIDs.Length];
			for (int i = 0; i < targets.Length; i++)
			{
				targets[i] = actorManager.getActor(command.targetIDs[i]);
			}
			Actor attacker = actorManager.getActor(command.attackerID);
			ActorActionBase attackAction = null;
			// The attacker is tested as ActorSquad first and then as ActorBase, and any other kind
			// has no attack action.
			if (attacker is ActorSquad)
			{
				attackAction = ((ActorSquad)attacker).attackAction;
			}
			else if (attacker is ActorBase)
			{
				attackAction = ((ActorBase)attacker).attackAction;
			}

			if (attackAction != null)
			{
				// The attack action replays the attack and its damage from the received ids and
				// damages.
				attackAction.RunAttack_ONLINE(attacker, targets, command.damages, command.GetProcType(), cmdHeader, command);
			}
			else if (command.GetProcType() != AttackCommand.ProcType.OnlyAttack)
			{
				// 攻撃者がもういない時もダメージは届ける
				for (int i = 0; i < targets.Length; i++)
				{
					if (targets[i] != null)
					{
						// Passing a null opponent means a target such as ActorFort does not lock
						// onto anyone from this hit.
						targets[i].receiveAttack(null, command.damages[i], command.type);
					}
				}
			}
		}

		[PunRPC]
		public void SyncActorPosition(BattleSyncCommandSenderHeader cmdHeader, SyncActorCommand command)
		{
			// An unknown actor is ignored, and a known one is moved to the exact position and
			// rotation with no interpolation.
			Actor actor = GameManager.getInstance.battleActorManager.getActor(command.syncActorKey);
			if (actor == null)
			{
				return;
			}
			actor.transform.position = NetWorkCommandBase.Vector3.DeConvertData(command.syncPos);
			actor.transform.rotation = NetWorkCommandBase.Quaternion.DeConvertData(command.syncRotate);
		}

		#endregion

		#region Sync

		/// <summary>
		/// 中断から戻った時、中断中に相手が送ったコマンドと最新の表示データを相手に問い合わせる。
		/// 届けばそれを反映してonSuccess、時間内に届かなければonTimeout、送れなければonException。
		/// </summary>
		public void CheckSyncCommandData(Action onSuccess, Action onException, Action onTimeout)
		{
			SyncCommandsCommand request = new SyncCommandsCommand();
			// The request covers the window from the last time Photon was active up to the current
			// battle time, both in milliseconds.
			request.request_checkTimeBegin = lastActivePhotonTime;
			request.request_checkTimeEnd = BattleMain.timeSinceBattleEclipsedMillSeconds;

			m_battleSyncDataManager.OnGetUnReceivedCommands = (header, response) =>
			{
				// The handler removes itself and stops the timeout, so only the first response is
				// applied.
				m_battleSyncDataManager.OnGetUnReceivedCommands = null;
				StopSyncCommandTimeout();
				if (response.commands != null)
				{
					for (int i = 0; i < response.commands.Length; i++)
					{
						BattleSyncCommand missed = response.commands[i];
						// Missed commands join the received list exactly as live ones do.
						m_battleSyncDataManager.AddToReceivedBattleSynCommandList(missed.header, missed.header.GetMethodName(), missed.GetProcessData());
					}
				}
				if (response.battleViewData != null)
				{
					BattleMain.getInstance.SetReceiveSyncUpdateViewData(response.battleViewData);
				}
				// The status returns to None only after the commands and view data have been
				// applied.
				syncCmdStatus = BattleSyncCommand.BattleSyncCommandStatus.None;
				onSuccess();
			};

			try
			{
				// Syncing is set before the send, so a throw can reset the status to NeedSync and
				// remove the handler.
				syncCmdStatus = BattleSyncCommand.BattleSyncCommandStatus.Syncing;
				SendBattlePhotonRPC(RPC_RequestUnReceviedCommands, PhotonTargets.Others, request, false);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				m_battleSyncDataManager.OnGetUnReceivedCommands = null;
				syncCmdStatus = BattleSyncCommand.BattleSyncCommandStatus.NeedSync;
				onException();
				return;
			}
			// Any earlier timeout is stopped so that only the newest request can time out.
			StopSyncCommandTimeout();
			m_syncCommandCoroutine = StartCoroutine(SyncCommandTimeout(onTimeout));
		}

		private IEnumerator SyncCommandTimeout(Action onTimeout)
		{
			// The wait uses real time, so Time.timeScale does not stretch the 10 seconds.
			yield return new WaitForSecondsRealtime(SYNC_COMMAND_TIMEOUT);
			m_syncCommandCoroutine = null;
			// The handler is removed on timeout, so a late response no longer calls onSuccess.
			m_battleSyncDataManager.OnGetUnReceivedCommands = null;
			syncCmdStatus = BattleSyncCommand.BattleSyncCommandStatus.NeedSync;
			onTimeout();
		}

		private void StopSyncCommandTimeout()
		{
			if (m_syncCommandCoroutine != null)
			{
				StopCoroutine(m_syncCommandCoroutine);
				m_syncCommandCoroutine = null;
			}
		}

		#endregion

		public bool isHost { get { return m_isHost; } }
		public bool isBattleRoomCreator { get { return m_isBattleRoomCreator; } }
		public PhotonConnectionManager photonConnectionManager { get { return m_photonConnectionManager; } }
		public BattleMatchingManager battleMatchingManager { get { return m_battleMatchingManager; } }
		public BattleSyncDataManager battleSyncDataManager { get { return m_battleSyncDataManager; } }
		public PvPBattleStartRcvMessage pvpBattleStartRcvMessage { get { return m_pvpBattleStartRcvMessage; } }
		public PvPBattleEndRcvMessage pvpBattleEndRcvMessage { get { return m_pvpBattleEndRcvMessage; } set { m_pvpBattleEndRcvMessage = value; } }

		/// <summary>コマンド同期の状態（中断でNeedSync）</summary>
		public BattleSyncCommand.BattleSyncCommandStatus syncCmdStatus { get; set; }
		/// <summary>最後にPhotonが動いていた戦闘時間（ミリ秒）</summary>
		public int lastActivePhotonTime { get; set; }
	}
}
