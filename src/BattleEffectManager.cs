/*
 * Spawns battle visual effects through GameManager's effect component. Attack effects are picked
 * by the owner's job type, and ARCHER effects also launch an arrow at the target. Skill effects
 * either hand their end to the caller's check callback or destroy themselves when done.
 */
using System;
using UnityEngine;

namespace Lambda
{
	public class BattleEffectManager
	{
		public BattleEffectManager()
		{
		}

		public GameObject createAttackEffect(GameObject parent, BattleActorInfo ownActorInfo, GameObject target = null, Action callback = null)
		{
			GameObject gameObject;
			GameManager getInstance = GameManager.getInstance;
			string stringUnitAttack = getInstance.effect.getStringUnitAttack(ownActorInfo.jobInfo.jobType);
			// The same callback goes to spawn and to the effect's AutodestructWhenNoChildren end
			// callback.
			gameObject = getInstance.effect.spawn(parent, stringUnitAttack, callback, false);
			JOBTYPE jobType = ownActorInfo.jobInfo.jobType;
			if (jobType == JOBTYPE.ARCHER)
			{
				gameObject.GetComponentInChildren<ArrowControll>().SetParameter(target, 30f);
				gameObject.GetComponentInChildren<ArrowControll>().ShotArrow();
			}
			gameObject.GetComponent<AutodestructWhenNoChildren>().SetEndCallBack(callback);
			return gameObject;
		}

		/// <summary>
		/// Every army except ENEMY gets blue smoke, and ENEMY gets red.
		/// </summary>
		public void Smoke(GameObject parent, ARMY army)
		{
			string name = "smokeBlue";
			if (army == ARMY.ENEMY)
			{
				name = "smokeRed";
			}
			GameManager.getInstance.effect.spawn(parent, name, null, false);
		}

		public void Smoke(Vector3 position, ARMY army)
		{
			string name = "smokeBlue";
			if (army == ARMY.ENEMY)
			{
				name = "smokeRed";
			}
			GameManager.getInstance.effect.spawn(position, name, null, false);
		}

		public void CreateSkillEffect(GameObject parent, string effectName, EffectComponent.ForceEndCallback callback = null)
		{
			GameObject gameObject = GameManager.getInstance.effect.spawn(parent, effectName, null, false);
			EffectComponent component = gameObject.GetComponent<EffectComponent>();
			// Effects without an EffectComponent are spawned with no end handling.
			if (component == null)
			{
				return;
			}
			if (callback != null)
			{
				component.SetEndCheckCallBack(callback);
			}
			else
			{
				component.endIsDestroy = true;
			}
		}

		/// <summary>
		/// Spawns the BaseBreak effect and, when it carries a ShatterEffect, initialises it with
		/// charaID and isAwake.
		/// </summary>
		public void Break(GameObject parent, string charaID, bool isAwake)
		{
			string name = "BaseBreak";
			GameObject gameObject = GameManager.getInstance.effect.spawn(parent, name, null, false);
			ShatterEffect component = gameObject.GetComponent<ShatterEffect>();
			if (component != null)
			{
				component.SetInit(charaID, isAwake);
				// In online battles, when this client did not create the room, the break effect is
				// turned 180 degrees about the y axis.
				if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE && !BattleNetworkSystem.getInstance.isBattleRoomCreator)
				{
					component.gameObject.transform.eulerAngles = new Vector3(0f, 180f, 0f);
				}
			}
		}
	}
}
