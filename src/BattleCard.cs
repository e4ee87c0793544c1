/*
 * Holds one deck card's fixed data and plays it for the ALLY side. PlayCard first spends
 * activateCost from the ALLY provision through BattleActorManager. If that fails, it returns false
 * and sends nothing. Otherwise it finds BattleMain on the GameObject named "Base" and sends a
 * play-card command with the deck index, point, actor guid, cost and delay.
 */
using UnityEngine;

namespace Lambda
{
	public class BattleCard
	{
		public BattleCard(int index, string guid, float delay, int cost, JOBTYPE job)
		{
			this._deckIndex = index;
			this._actorGUID = guid;
			this._activateDelay = delay;
			this._activateCost = cost;
			this._jobType = job;
		}

		public int deckIndex
		{
			get
			{
				return this._deckIndex;
			}
		}

		public string actorGUID
		{
			get
			{
				return this._actorGUID;
			}
		}

		public float activateDelay
		{
			get
			{
				return this._activateDelay;
			}
		}

		public int activateCost
		{
			get
			{
				return this._activateCost;
			}
		}

		public JOBTYPE jobType
		{
			get
			{
				return this._jobType;
			}
		}

		public bool PlayCard(Vector3 point)
		{
			if (!GameManager.getInstance.battleActorManager.UseBringProvision(ARMY.ALLY, this._activateCost))
			{
				return false;
			}
			BattleMain component = GameObject.Find("Base").GetComponent<BattleMain>();
			component.SendBattleCommand_PlayCard(this._deckIndex, point, this._actorGUID, this._activateCost, this._activateDelay, false);
			return true;
		}

		[SerializeField]
		private int _deckIndex = -1;

		[SerializeField]
		private string _actorGUID = string.Empty;

		[SerializeField]
		private float _activateDelay;

		[SerializeField]
		private int _activateCost;

		[SerializeField]
		private JOBTYPE _jobType;
	}
}
