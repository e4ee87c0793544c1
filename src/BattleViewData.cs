/*
 * Serializable snapshot types for the visible battle state: each player's units, forts, castle,
 * provisions and active ougi, plus the bullets both players share. BattleViewUpdateData holds both
 * players and picks one by the host flag. BattleViewData_Ougi decides whether it has expired. It
 * adds the skill's duration to its invoke time and compares the sum with BattleMain's last view
 * update time, loading the skill info lazily.
 */
using System;
using System.Collections.Generic;

namespace Lambda.Battle.ViewData
{
	/// <summary>
	/// 戦闘開始時の表示データ
	/// </summary>
	[Serializable]
	public class BattleViewInitData
	{
	}

	/// <summary>
	/// 戦闘の表示状態のスナップショット。オンライン同期と再現に使う。
	/// player1はホスト、player2はゲスト。
	/// </summary>
	[Serializable]
	public class BattleViewUpdateData
	{
		/// <summary>オフライン時のユーザーID</summary>
		public const long DefaultUserID_LOCAL_HOST = 1;
		public const long DefaultUserID_LOCAL_GUEST = 2;

		public int battleTime;
		public string roomID = string.Empty;
		public BattleViewDataPlayer player1 = new BattleViewDataPlayer();
		public BattleViewDataPlayer player2 = new BattleViewDataPlayer();
		/// <summary>
		/// Bullets are held once for both players rather than per player.
		/// </summary>
		public BattleViewDataBullets bullets = new BattleViewDataBullets();

		public BattleViewDataPlayer GetPlayer(bool isHost)
		{
			// Host maps to player1 and guest to player2, the same order as the offline user ID
			// constants 1 and 2.
			return isHost ? player1 : player2;
		}
	}

	/// <summary>
	/// プレイヤー一人分の表示データ
	/// </summary>
	[Serializable]
	public class BattleViewDataPlayer
	{
		public long userID;
		public List<BattleViewDataPlayer_Actor_Unit> units = new List<BattleViewDataPlayer_Actor_Unit>();
		public List<BattleViewDataPlayer_Actor_Fort> forts = new List<BattleViewDataPlayer_Actor_Fort>();
		public BattleViewDataPlayer_Actor_Fort castle = new BattleViewDataPlayer_Actor_Fort();
		public float bringProvisions;
		public BattleViewDataPlayer_Ougi ougiData = new BattleViewDataPlayer_Ougi();
	}

	/// <summary>
	/// アクター共通（奥義の効果）
	/// </summary>
	[Serializable]
	public class BattleViewDataPlayer_Actor
	{
		public BattlePlayerOugiAffectData[] ougiAffectDatas;
	}

	/// <summary>
	/// 部隊
	/// </summary>
	[Serializable]
	public class BattleViewDataPlayer_Actor_Unit : BattleViewDataPlayer_Actor
	{
		[Serializable]
		public class AnimationState
		{
			public string state = string.Empty;
			public float playTime;
		}

		public string guid = string.Empty;
		public long heroID;
		public int hp;
		public int deadTime;
		public NetWorkCommandBase.Vector3 pos;
		public NetWorkCommandBase.Quaternion rot;
		public NetWorkCommandBase.Vector3 targetPos;
		public string targetActorGuid = string.Empty;
		public AnimationState animationState = new AnimationState();
		public NetWorkCommandBase.Vector3[] movePath;
		public int movePathNowIndex;
	}

	/// <summary>
	/// 城・砦
	/// </summary>
	[Serializable]
	public class BattleViewDataPlayer_Actor_Fort : BattleViewDataPlayer_Actor
	{
		public string guid = string.Empty;
		public int hp;
		public int deadTime;
		public int buildIndex;
		public int buildIType;
		public string targetActorGuid = string.Empty;
	}

	/// <summary>
	/// 弾
	/// </summary>
	[Serializable]
	public class BattleViewDataPlayer_Bullet
	{
		public string guid = string.Empty;
		public string attackActorGuid = string.Empty;
		public string targetActorGuid = string.Empty;
		public NetWorkCommandBase.Vector3 pos;
	}

	/// <summary>
	/// 両プレイヤー共通の弾一覧
	/// </summary>
	[Serializable]
	public class BattleViewDataBullets
	{
		public List<BattleViewDataPlayer_Bullet> bullets = new List<BattleViewDataPlayer_Bullet>();
	}

	/// <summary>
	/// プレイヤーの発動中の奥義一覧
	/// </summary>
	[Serializable]
	public class BattleViewDataPlayer_Ougi
	{
		public List<BattleViewData_Ougi> ougiViewDatas = new List<BattleViewData_Ougi>();
	}

	/// <summary>
	/// アクターにかかっている奥義の効果
	/// </summary>
	[Serializable]
	public class BattlePlayerOugiAffectData
	{
		public string skillGuid;
		public string skillID;
		public int affecttedStartTime;
		public ConditionContentBase[] contentsRef;

		/// <summary>
		/// skillID and contentsRef are left unset by this constructor.
		/// </summary>
		public BattlePlayerOugiAffectData(string guid, int time)
		{
			skillGuid = guid;
			affecttedStartTime = time;
		}
	}

	/// <summary>
	/// 発動した奥義。効果時間はSkillContentと同じく、stayTimeが0ならenchantTimeで測る。
	/// </summary>
	[Serializable]
	public class BattleViewData_Ougi
	{
		public int playerID;
		public string skillID;
		public string skillGuid;
		public int invokeTime;

		/// <summary>
		/// Excluded from serialization, so a copy that is received or restored starts with no
		/// cached skill info and reloads it in IsFinish.
		/// </summary>
		[NonSerialized]
		private BattleSkillInfo _skillInfo;

		public BattleViewData_Ougi(int pPlayerID, string pSkillID, string pSkillGuid, int pInvokeTime)
		{
			playerID = pPlayerID;
			skillID = pSkillID;
			skillGuid = pSkillGuid;
			invokeTime = pInvokeTime;
		}

		public bool IsFinish()
		{
			if (_skillInfo == null)
			{
				// Loads the skill info on the first call and caches it for later calls.
				_skillInfo = BattleSkillInfo.createBattleSkillInfo(skillID);
			}
			if (_skillInfo == null)
			{
				// An unknown skill ID counts as finished at once.
				return true;
			}
			// Worked example: invokeTime 5000, stayTime 0 and enchantTime 2.5 give an end of 7500.
			// The skill is finished only once the last view update time is past 7500 ms, not when
			// it equals 7500.
			float time = (_skillInfo.stayTime == 0.0f) ? _skillInfo.enchantTime : _skillInfo.stayTime;
			// The cast truncates the millisecond duration, so 1.2345 s becomes 1234 ms.
			return (invokeTime + (int)(time * 1000)) < BattleMain.timeLastViewUpdate_MillSeconds;
		}
	}
}
