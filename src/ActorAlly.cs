/*
 * Ally squad actor: a static factory builds it from prefabs, and at run time it takes move orders,
 * takes damage and shows its force on a face-icon HUD. createActorAlly instantiates the actor and
 * attaches a unit model. It then applies the BattleActorInfo, builds the HUD and registers the
 * actor with the battle actor manager before createAfter and the caller's callback run.
 * receiveAttack lowers nowForce, logs the hit in online battles, refreshes the HUD and calls
 * setDead once force reaches zero. setDead plays smoke and moves the object out of the field.
 */
using System;
using UnityEngine;

namespace Lambda
{
	public class ActorAlly : ActorSquad
	{
		public override void init()
		{
			base.init();
			setActor(ACTORTCATEGORY.BATTLE, ACTORTYPE.ALLY);
		}

		public override void createAfter()
		{
			base.createAfter();
		}

		public override void setMove(Actor targetActor, Vector3 targetPosition)
		{
			setAttackTarget(targetActor, targetPosition);
			m_moveToMove = true;
			if (m_moveToMove)
			{
				setDestination(targetActor, targetPosition);
				m_moveToMove = false;
			}
			else
			{
				stopAgent(false);
				setObstacle(false);
			}
			// Marks the actor as travelling and not yet arrived, so the new goal is treated as a
			// fresh move.
			m_moving = true;
			m_arrival = false;
		}

		public override void setDead()
		{
			moveSystem.ResetMovedPointer();
			base.setDead();

			// Smoke is spawned at the current position before the object is parked at (500, 500,
			// 500), so the effect appears where the unit fell.
			GameManager.getInstance.battleManager.battleEffectManager.Smoke(gameObject.transform.position,
				army);

			gameObject.transform.position = new Vector3(500, 500, 500);
		}

		public override void setTouchEvent()
		{
		}

		public void setEventMoveSelect()
		{
			if (actorInfo.isDead)
				return;

			if (GameManager.getInstance.state.battleState == StateManager.BATTLESTATE.NONE)
			{
			}
		}

		public override void receiveAttack(Actor opponentActor, float addAttack, int type = 0)
		{
			// Damage is truncated to int, so a hit of 12.9 removes 12; with 30 force left, a hit
			// of 50 gives -20, and that value is stored as is.
			int num = m_actorInfo.nowForce - (int)addAttack;
			if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
			{
				BattleNetworkSystem.getInstance.battleSyncDataManager.AddAttackDamageLog(opponentActor, this, (int)addAttack, m_actorInfo.nowForce, num);
			}
			GameManager.getInstance.battleActorManager.damageText.addText(gameObject, (int)addAttack, type);

			if (opponentActor != null)
				targetSystem.SetActorReceiveDamage(opponentActor);

			// The !isDead check keeps setDead from running again when a dead unit is hit; nowForce
			// is written only after setDead returns.
			if (num <= 0 && !isDead)
			{
				setDead();
			}
			else
			{
				if (opponentActor != null)
				{
					debugDamegeView(m_name, opponentActor.actorName, (int)addAttack);
				}
			}
			m_actorInfo.nowForce = num;
			updateHud();
			if (m_soldier != null)
			{
				m_soldier.setDamage();
			}
		}

		public void createHud()
		{
			m_hudObject = UIFaceIcon.createFaceIcon(gameObject, m_actorInfo.name);
			UIFaceIcon component = m_hudObject.GetComponent<UIFaceIcon>();
			component.setArmy(ARMY.ALLY);
			component.setFaceImage(m_actorInfo.objID, m_actorInfo.isAwake, m_actorInfo.jobType);
			component.setJobImage(m_actorInfo.jobInfo.jobType);
			component.setActorName(m_actorInfo.shortName);
			component.onDrawPosition();
			// Fills the force bar right away; updateHud does nothing until this method has set
			// m_hudObject.
			updateHud();
		}

		public void updateHud()
		{
			if (m_hudObject == null)
			{
				return;
			}
			m_hudObject.GetComponent<UIFaceIcon>().setForce(m_actorInfo.nowForce, m_actorInfo.maxForce);
		}

		public static void createActorAlly(BattleActorInfo actorinfo, Vector3 pos, float rotZ, Transform parent, Action<Actor> createCallback)
		{
			GameObject gameObject = (GameObject)LoadManager.load("Prefabs/BattleActor/ActorAlly");
			GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject) as GameObject;
			gameObject2.transform.SetParent(parent, false);
			gameObject2.name = gameObject.name + "_" + actorinfo.guid;
			gameObject2.transform.position = pos;
			ActorAlly component = gameObject2.GetComponent<ActorAlly>();
			component.setAngle(rotZ, true);
			// The frame is created before the unit model is attached. setBattleActorInfo comes
			// before createHud because the HUD reads name, face, job and force from m_actorInfo.
			component.createActorFrame(component, ARMY.ALLY, actorinfo.jobType);

			GameObject prefab = (GameObject)LoadManager.load("Prefabs/BattleActorSample/UnitA0002");
			GameObject gameObject3 = GameObject.Instantiate(prefab) as GameObject;
			if (gameObject3 != null)
			{
				gameObject3.name = prefab.name;
				component.setChildObject(gameObject3, true);
				component.setBattleActorInfo(actorinfo);
				component.createHud();
				component.army = ARMY.ALLY;
			}
			component.createAttackRangeFan(null);
			GameManager.getInstance.battleActorManager.addActor(component);
			component.createAfter();
			if (createCallback != null)
			{
				createCallback(component);
			}
		}
	}
}
