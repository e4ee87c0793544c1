/*
 * Chooses and tracks one battle actor's targets in the opposing army. SearchTarget throttles
 * Search, which fills _targetActor through a chain of BattleActorManager queries picked by target
 * type, raises targetChange when that choice moves, and prunes the look-on actor. The
 * SearchAttackTarget methods and the Check...Attack methods then test reach and record lock-on or
 * in-range actors. Several getters null their field as they read it. Damage and user selection
 * arrive through setters and are consumed by CheckDamageReceive and CheckTargetActorAttack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	[Serializable]
	public class ActorTargetSelectSystem
	{
		/// <summary>
		/// The slot array is sized to the job's attackTargetNum, and the 0.3 second interval
		/// replaces the field's initial 1.
		/// </summary>
		public ActorTargetSelectSystem(Actor owner, BattleActorInfo info)
		{
			this._ownerActor = owner;
			this._myArmy = owner.army;
			this._jobInfo = info.jobInfo;
			this._userSelected = false;
			this._actorManager = GameManager.getInstance.battleActorManager;
			this._attackActor = new Actor[this._jobInfo.attackTargetNum];
			this._updateInterval = 0.3f;
		}

		public bool targetChange
		{
			get
			{
				return this._targetChange;
			}
			set
			{
				this._targetChange = value;
			}
		}

		public void SearchTarget()
		{
			if (this._ownerActor.isDead || this._ownerActor.actorInfo.isStandby)
			{
				return;
			}
			// An ALLY owner searches ENEMY, and any other army searches ALLY.
			ARMY armyFlag = (this._myArmy != ARMY.ALLY) ? ARMY.ALLY : ARMY.ENEMY;
			float timeLastViewUpdate_Seconds = BattleMain.timeLastViewUpdate_Seconds;
			// Search runs only after more than _updateInterval seconds: with last 1.0 and interval
			// 0.3, a call at 1.25 does nothing, and a call at 1.35 searches and stores 1.35.
			if (timeLastViewUpdate_Seconds - this._lastUpdateFrame > this._updateInterval)
			{
				this.Search(armyFlag);
				this._lastUpdateFrame = timeLastViewUpdate_Seconds;
			}
		}

		public void Search(ARMY targetArmy)
		{
			// Search clears _nearActor, so a later CheckNearActorAttack sees only the fort unless
			// SearchNearestActor runs again.
			this._searchRangeActor = null;
			this._nearActor = null;
			// Each query takes the opposing army plus ARMY.NONE. UNITMAIN falls back from a squad
			// in range to any actor in range and then the nearest fort. BUILDMAIN falls back from
			// a build in range to a squad in range and then the fort. The ONLY types make one
			// query. A targetType that is not listed leaves _targetActor as it was.
			switch (this._ownerActor.actorInfo.targetType)
			{
			case AttackTargetType.NEARACTOR:
			{
				this._targetActor = this._actorManager.serachRangeInNearActor(this._ownerActor, new ARMY[]
				{
					targetArmy,
					ARMY.NONE
				});
				if (this._targetActor == null)
				{
					this._targetActor = this._actorManager.findNearFortActor(this._ownerActor, true, new ARMY[]
					{
						targetArmy,
						ARMY.NONE
					});
				}
				break;
			}
			case AttackTargetType.UNITMAIN:
			{
				this._targetActor = this._actorManager.serachRangeInSquadActor(this._ownerActor, new ARMY[]
				{
					targetArmy,
					ARMY.NONE
				});
				if (this._targetActor == null)
				{
					this._targetActor = this._actorManager.serachRangeInNearActor(this._ownerActor, new ARMY[]
					{
						targetArmy,
						ARMY.NONE
					});
				}
				if (this._targetActor == null)
				{
					this._targetActor = this._actorManager.findNearFortActor(this._ownerActor, true, new ARMY[]
					{
						targetArmy,
						ARMY.NONE
					});
				}
				break;
			}
			case AttackTargetType.UNITONLY:
			{
				this._targetActor = this._actorManager.findNearSquadActor(this._ownerActor, true, new ARMY[]
				{
					targetArmy,
					ARMY.NONE
				});
				break;
			}
			case AttackTargetType.BUILDMAIN:
			{
				this._targetActor = this._actorManager.searchRangeInBuildActor(this._ownerActor, new ARMY[]
				{
					targetArmy,
					ARMY.NONE
				});
				if (this._targetActor == null)
				{
					this._targetActor = this._actorManager.serachRangeInSquadActor(this._ownerActor, new ARMY[]
					{
						targetArmy,
						ARMY.NONE
					});
				}
				if (this._targetActor == null)
				{
					this._targetActor = this._actorManager.findNearFortActor(this._ownerActor, true, new ARMY[]
					{
						targetArmy,
						ARMY.NONE
					});
				}
				break;
			}
			case AttackTargetType.BUILDONLY:
			{
				this._targetActor = this._actorManager.findNearFortActor(this._ownerActor, true, new ARMY[]
				{
					targetArmy,
					ARMY.NONE
				});
				break;
			}
			}
			// targetChange is raised only while nothing is locked on and the new guid differs from
			// the last reported one, and it stays true until a caller resets it. Reading
			// attackLockOnActor here can itself drop a stale lock.
			if (this.attackLockOnActor == null && this._targetActor != null && this._oldTargetUUID != this._targetActor.actorInfo.guid)
			{
				this._targetChange = true;
				this._oldTargetUUID = this._targetActor.actorInfo.guid;
			}
			this.CheckLookOnActor();
		}

		/// <summary>
		/// Tests only _targetActor, and clears attackOKFlag first so an out-of-range target reports
		/// false. An existing lock-on is kept, not replaced.
		/// </summary>
		public void SearchAttackTarget_Single()
		{
			this._attackOkFlag = false;
			if (!this._ownerActor.actorInfo.range.checkRangeActor(this._ownerActor, this._targetActor))
			{
				return;
			}
			this._attackOkFlag = true;
			if (this._attackLockOnActor == null)
			{
				this._attackLockOnActor = this._targetActor;
			}
		}

		public void SearchAttackTarget()
		{
			this._attackOkFlag = false;
			ARMY army = (this._myArmy != ARMY.ALLY) ? ARMY.ALLY : ARMY.ENEMY;
			// Candidates from the manager are rechecked against the owner's range, and BUILDONLY
			// owners skip ActorSquad instances.
			List<Actor> list = this._actorManager.findRangeActors(this._ownerActor, new ARMY[]
			{
				army,
				ARMY.NONE
			});
			int num = 0;
			for (int i = 0; i < list.Count; i++)
			{
				if (this._ownerActor.actorInfo.range.checkRangeActor(this._ownerActor, list[i]))
				{
					if (!(this._ownerActor.actorInfo.targetType == AttackTargetType.BUILDONLY) || !(list[i] as ActorSquad))
					{
						this._attackOkFlag = true;
						// Writes stop at the array length, and the loop stops once attackTargetNum
						// hits are counted. With 3 and five valid candidates, slots 0 to 2 are
						// filled and the loop breaks. Slots past the last hit keep earlier values
						// until ResetAttackTargets.
						if (num < this._attackActor.Length)
						{
							this._attackActor[num] = list[i];
						}
						num++;
						if (this._jobInfo.attackTargetNum <= num)
						{
							break;
						}
					}
				}
			}
			if (this._attackOkFlag)
			{
				// The first hit becomes the lock-on only when none is stored.
				if (this._attackLockOnActor != null)
				{
					return;
				}
				this._attackLockOnActor = this._attackActor[0];
			}
		}

		public void CheckALLDeadActor()
		{
		}

		/// <summary>
		/// Nulls every slot of the current array, including an array passed in through
		/// SetAttackActor.
		/// </summary>
		public void ResetAttackTargets()
		{
			for (int i = 0; i < this._attackActor.Length; i++)
			{
				this._attackActor[i] = null;
			}
		}

		/// <summary>
		/// Returns true and records _attackRangeNearActor when the near actor, or failing that the
		/// near fort, is within reach. Reach holds if calcTargetLength is at least the distance or
		/// the distance is below attackRange. With distance 4, calcTargetLength 3.5 and attackRange
		/// 5, the first test fails and the second passes.
		/// </summary>
		public bool CheckNearActorAttack()
		{
			this._attackRangeNearActor = null;
			if (this._nearActor == null && this._nearFortActor == null)
			{
				return false;
			}
			if (this._nearActor == null)
			{
				float num = Vector3.Distance(this._ownerActor.transform.position, this._nearFortActor.gameObject.transform.position);
				if (this._ownerActor.calcTargetLength(this._nearFortActor) >= num)
				{
					this._attackRangeNearActor = this._nearFortActor;
					return true;
				}
				if (num < this._ownerActor.actorInfo.range.attackRange)
				{
					this._attackRangeNearActor = this._nearFortActor;
					return true;
				}
			}
			else
			{
				float num = Vector3.Distance(this._ownerActor.transform.position, this._nearActor.gameObject.transform.position);
				// Only the near actor goes through CheckActorIsActive, and an inactive or
				// unreachable one falls through to the fort.
				if (this._actorManager.CheckActorIsActive(this._nearActor, false))
				{
					if (this._ownerActor.calcTargetLength(this._nearActor) >= num)
					{
						this._attackRangeNearActor = this._nearActor;
						return true;
					}
					if (num < this._ownerActor.actorInfo.range.attackRange)
					{
						this._attackRangeNearActor = this._nearActor;
						return true;
					}
				}
				if (this._nearFortActor == null)
				{
					return false;
				}
				num = Vector3.Distance(this._ownerActor.transform.position, this._nearFortActor.gameObject.transform.position);
				if (this._ownerActor.calcTargetLength(this._nearFortActor) >= num)
				{
					this._attackRangeNearActor = this._nearFortActor;
					return true;
				}
				if (num < this._ownerActor.actorInfo.range.attackRange)
				{
					this._attackRangeNearActor = this._nearFortActor;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same reach test on _targetActor, but leaves _attackRangeNearActor unchanged
		/// when it returns false.
		/// </summary>
		public bool CheckAttackTargetActor()
		{
			if (this._targetActor == null)
			{
				return false;
			}
			float num = Vector3.Distance(this._ownerActor.transform.position, this._targetActor.gameObject.transform.position);
			if (this._actorManager.CheckActorIsActive(this._targetActor, false))
			{
				if (this._ownerActor.calcTargetLength(this._targetActor) >= num)
				{
					this._attackRangeNearActor = this._targetActor;
					return true;
				}
				if (num < this._ownerActor.actorInfo.range.attackRange)
				{
					this._attackRangeNearActor = this._targetActor;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A selected actor that is no longer active is cleared, but userSelected stays true.
		/// </summary>
		public bool CheckTargetActorAttack()
		{
			this._attackRangeNearActor = null;
			if (this._userSelectActor == null)
			{
				return false;
			}
			if (!this._actorManager.CheckActorIsActive(this._userSelectActor, false))
			{
				this._userSelectActor = null;
				return false;
			}
			float num = Vector3.Distance(this._ownerActor.transform.position, this._userSelectActor.gameObject.transform.position);
			if (this._ownerActor.calcTargetLength(this._userSelectActor) >= num)
			{
				this._attackRangeNearActor = this._userSelectActor;
				return true;
			}
			if (num < this._ownerActor.actorInfo.range.attackRange)
			{
				this._attackRangeNearActor = this._userSelectActor;
				return true;
			}
			return false;
		}

		/// <summary>
		/// _searchRangeActor is overwritten on every call, while _searchLookOnActor changes only on
		/// a hit and so persists until CheckLookOnActor drops it.
		/// </summary>
		public void SearchRangeInActor(ARMY targetArmy)
		{
			Actor actor = this._actorManager.findNearRangeActor(this._ownerActor, null, new ARMY[]
			{
				targetArmy,
				ARMY.NONE
			});
			this._searchRangeActor = actor;
			if (actor != null)
			{
				this._searchLookOnActor = actor;
			}
		}

		/// <summary>
		/// Drops the look-on actor once it is beyond searchRangeRadius by full 3D distance, dead,
		/// or in the owner's army.
		/// </summary>
		public void CheckLookOnActor()
		{
			if (this._searchLookOnActor == null)
			{
				return;
			}
			float num = Vector3.Distance(this._ownerActor.transform.position, this._searchLookOnActor.gameObject.transform.position);
			if (this._ownerActor.searchRangeRadius < num)
			{
				this._searchLookOnActor = null;
				return;
			}
			if (this._searchLookOnActor.isDead || this._searchLookOnActor.army == this._ownerActor.army)
			{
				this._searchLookOnActor = null;
			}
		}

		public void SearchNearestActor(ARMY targetArmy)
		{
			Actor actor = this._actorManager.findActor(this._ownerActor, true, true, new ARMY[]
			{
				targetArmy,
				ARMY.NONE
			});
			this._nearActor = actor;
		}

		public void SearchNearestFortActor(ARMY targetArmy)
		{
			Actor actor = this._actorManager.findNearFortActor(this._ownerActor, true, new ARMY[]
			{
				targetArmy,
				ARMY.NONE
			});
			this._nearFortActor = actor;
		}

		/// <summary>
		/// Stores the caller's array itself, so later SearchAttackTarget writes land in it and its
		/// Length caps the hits kept.
		/// </summary>
		public void SetAttackActor(Actor[] actor)
		{
			this._attackActor = actor;
		}

		public void SetActorReceiveDamage(Actor actor)
		{
			this._damageReceived = true;
			this._damageReceiveActor = actor;
		}

		public void SetUserSelectedActor(Actor actor)
		{
			this._userSelectActor = actor;
			this._userSelected = true;
		}

		/// <summary>
		/// One-shot: the flag clears on every check, and the result is true only while the damaging
		/// actor still lives.
		/// </summary>
		public bool CheckDamageReceive()
		{
			if (this._damageReceived)
			{
				this._damageReceived = false;
				if (this._damageReceiveActor != null && !this._damageReceiveActor.isDead)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reading target nulls _targetActor once the manager reports it inactive.
		/// </summary>
		public Actor target
		{
			get
			{
				if (this._targetActor != null)
				{
					if (!this._actorManager.CheckActorIsActive(this._targetActor, false))
					{
						this._targetActor = null;
					}
					else
					{
						return this._targetActor;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The lock is dropped on read when it is dead, in the owner's army, or farther than
		/// calcTargetLength on the horizontal plane. With the owner at (0,0,0) and the lock at
		/// (3,10,4), the flattened distance is 5, so a calcTargetLength of 4.5 clears it.
		/// </summary>
		public Actor attackLockOnActor
		{
			get
			{
				if (this._attackLockOnActor == null)
				{
					return null;
				}
				if (this._attackLockOnActor.isDead || this._attackLockOnActor.army == this._ownerActor.army)
				{
					this._attackLockOnActor = null;
					return null;
				}
				if (this._attackLockOnActor != null)
				{
					Vector3 position = this._attackLockOnActor.gameObject.transform.position;
					position.y = this._ownerActor.transform.position.y;
					float newDist = Vector3.Distance(this._ownerActor.transform.position, position);
					if (this._ownerActor.calcTargetLength(this._attackLockOnActor) < newDist)
					{
						this._attackLockOnActor = null;
						return null;
					}
				}
				return this._attackLockOnActor;
			}
		}

		public Actor[] attackTarget
		{
			get
			{
				return this._attackActor;
			}
		}

		public bool userSelected
		{
			get
			{
				return this._userSelected;
			}
			set
			{
				this._userSelected = value;
			}
		}

		public bool attackOKFlag
		{
			get
			{
				return this._attackOkFlag;
			}
		}

		[Header("Owner")]
		private Actor _ownerActor;

		private MasterJobInfo _jobInfo;

		private BattleActorManager _actorManager;

		[SerializeField]
		private ARMY _myArmy;

		[SerializeField]
		[Header("Targets")]
		private Actor _targetActor;

		[SerializeField]
		private Actor _userSelectActor;

		[SerializeField]
		private Actor _searchLookOnActor;

		[SerializeField]
		private Actor _searchRangeActor;

		[SerializeField]
		private Actor _nearActor;

		[SerializeField]
		private Actor _nearFortActor;

		[SerializeField]
		private Actor[] _attackActor;

		[SerializeField]
		private Actor _damageReceiveActor;

		[SerializeField]
		private Actor _attackRangeNearActor;

		[SerializeField]
		private Actor _attackLockOnActor;

		[SerializeField]
		[Header("Data")]
		private bool _userSelected;

		[SerializeField]
		private bool _attackOkFlag;

		[SerializeField]
		private bool _damageReceived;

		/// <summary>
		/// BattleMain time in seconds of the last Search started by SearchTarget.
		/// </summary>
		[SerializeField]
		private float _lastUpdateFrame;

		[SerializeField]
		private float _updateInterval = 1f;

		[SerializeField]
		private bool _targetChange;

		[SerializeField]
		private bool _targetIsActor = true;

		[SerializeField]
		private bool _targetIsBuild = true;

		[SerializeField]
		private string _oldTargetUUID = string.Empty;
	}
}
