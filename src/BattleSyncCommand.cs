/*
 * Wraps one synced battle command: a sender header built from the RPC method name and player IDs,
 * plus the command payload. The byte-code constructor turns the code into its enum name and then
 * delegates, so both constructors build the header the same way. Static helpers convert ints and
 * longs to and from big-endian byte arrays whatever the device byte order.
 */
using System;

namespace Lambda
{
	/// <summary>
	/// 同期する戦闘コマンド一つ。送信者ヘッダーと実行するコマンド本体を持つ。
	/// </summary>
	[Serializable]
	public class BattleSyncCommand
	{
		/// <summary>
		/// イベントコード。RPCのメソッド名と同じ名前で、ヘッダーには1バイトで入る。
		/// </summary>
		public enum SynEventCode
		{
			/// <summary>
			/// Values count up from 0, so a code's byte value is its position in this list.
			/// Reordering or inserting entries changes what received bytes mean.
			/// </summary>
			Common = 0,
			ReceiveSortieData,
			ReceiveActiveSkillData,
			ReceiveAttackData,
			ChangePlaySpeed,
			BATTLE_SkillUsed,
			BATTLE_ActorMove,
			BATTLE_ActorAttackMove,
			RequestUnReceviedCommands,
			ResponseUnReceviedCommands,
			SyncActorPosition,
		}

		/// <summary>
		/// 同期状態
		/// </summary>
		public enum BattleSyncCommandStatus
		{
			None = 0,
			NeedSync,
			Syncing,
		}

		public BattleSyncCommandSenderHeader header;

		/// <summary>処理済み</summary>
		public bool isProcessed;
		/// <summary>相手に届いた（受信したコマンドは作成時から届いている）</summary>
		public bool isReceived;
		/// <summary>受信したプレイヤーのPhotonID</summary>
		public int photonReceiverPlayerID;

		private NetWorkCommandBase _processData;

		/// <summary>
		/// Casts the byte to SynEventCode and passes its name on. A byte with no enum member gives
		/// its number as text instead of a name.
		/// </summary>
		public BattleSyncCommand(byte eventCode, NetWorkCommandBase processData, long senderUserID, bool isSendCommand,
			int photonSenderPlayerID, int photonHostPlayerID, int photonViewID, int sendIndex)
			: this(((SynEventCode)eventCode).ToString(), processData, senderUserID, isSendCommand, photonSenderPlayerID, photonHostPlayerID, photonViewID, sendIndex)
		{
		}

		public BattleSyncCommand(string rpcMethodName, NetWorkCommandBase processData, long senderUserID, bool isSendCommand,
			int photonSenderPlayerID, int photonHostPlayerID, int photonViewID, int sendIndex)
		{
			header = new BattleSyncCommandSenderHeader(rpcMethodName, senderUserID, photonSenderPlayerID, photonHostPlayerID, photonViewID, sendIndex);
			_processData = processData;
			isProcessed = false;
			// A command built for sending starts as not yet delivered. One built from received
			// data counts as delivered at once.
			isReceived = !isSendCommand;
		}

		public NetWorkCommandBase GetProcessData()
		{
			return _processData;
		}

		/// <summary>
		/// 実行時間（戦闘開始からのミリ秒）
		/// </summary>
		public int GetProcessDataExecuteTime()
		{
			return _processData.executeTime;
		}

		/// <summary>
		/// RPCメソッド名からイベントコード。知らない名前はCommon。
		/// </summary>
		public static SynEventCode GetSynEventCode(string rpcMethodName)
		{
			SynEventCode code;
			// TryParse here is case-sensitive and also accepts numeric text, so "3" gives
			// ReceiveAttackData.
			if (Enum.TryParse(rpcMethodName, out code))
			{
				return code;
			}
			return SynEventCode.Common;
		}

		// ヘッダーのバイト列はビッグエンディアン
		public static byte[] ConvertIntToByte(int value)
		{
			return toBigEndian(BitConverter.GetBytes(value));
		}

		public static int ConvertByteToInt(byte[] bytes)
		{
			// Clones the array first because toBigEndian reverses in place, which would otherwise
			// reorder the caller's array.
			return BitConverter.ToInt32(toBigEndian((byte[])bytes.Clone()), 0);
		}

		public static byte[] ConvertLongToByte(long value)
		{
			return toBigEndian(BitConverter.GetBytes(value));
		}

		public static long ConvertByteToLong(byte[] bytes)
		{
			return BitConverter.ToInt64(toBigEndian((byte[])bytes.Clone()), 0);
		}

		/// <summary>ビッグエンディアンとこの端末の並びを入れ替える（どちら向きにも同じ）</summary>
		private static byte[] toBigEndian(byte[] bytes)
		{
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(bytes);
			}
			return bytes;
		}
	}
}
