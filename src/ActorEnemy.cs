/*
 * Enemy squad actor built the same way as the ally. createActorEnemy builds it from its own
 * prefabs, registers it and runs createAfter and the callback. setMove sets both target and
 * destination. receiveAttack lowers nowForce, logs online hits, refreshes the face-icon HUD and
 * kills the unit at zero force. setDead plays smoke before moving the object out of the field.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Lambda
{
	public class ActorEnemy : ActorSquad
	{


		public override void init()
		{
			base.init();
			setActor(ACTORTCATEGORY.BATTLE, ACTORTYPE.ENEMY);

		}

		public override void setMove(Actor targetActor, Vector3 targetPosition)
		{
			setAttackTarget(targetActor, targetPosition);
			// On every order the destination is set and then stopAgent(false) is called, before
			// the moving flags are reset.
			setDestination(targetActor, targetPosition);
			stopAgent(false);
			m_moving = true;
			m_arrival = false;
		}

		public override void setDead()
		{
			base.setDead();
			GameManager.getInstance.battleManager.battleEffectManager.Smoke(gameObject.transform.position,
				army
			);

			// Parking at (500, 500, 500) comes after the smoke, so the effect uses the position
			// where the unit fell.
			gameObject.transform.position = new Vector3(500, 500, 500);
		}

		public override void receiveAttack(Actor opponentActor, float addAttack, int type = 0)
		{
			int num = m_actorInfo.nowForce - (int)addAttack;

			if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
			{
				BattleNetworkSystem.getInstance.battleSyncDataManager.AddAttackDamageLog(opponentActor, this, (int)addAttack, m_actorInfo.nowForce, num);
			}
			GameManager.getInstance.battleActorManager.damageText.addText(gameObject, (int)addAttack, type);

			if (opponentActor != null)
				targetSystem.SetActorReceiveDamage(opponentActor);

			// With 20 force left and a hit of 20.7, the cast gives 20, num is 0 and the unit dies;
			// the !isDead check stops a second setDead.
			if (num <= 0 && !isDead)
			{
				setDead();
			}
			else
			{
			}
			// nowForce is stored after setDead, so overkill leaves a negative value, such as -5
			// for a hit of 25 on 20 force.
			m_actorInfo.nowForce = num;
			updateHud();
			if (m_soldier != null)
			{
				m_soldier.setDamage();
			}
		}

		public override void setTouchEvent()
		{
		}

		public void createHud()
		{
			m_hudObject = UIFaceIcon.createFaceIcon(gameObject, string.Empty);
			UIFaceIcon component = m_hudObject.GetComponent<UIFaceIcon>();
			// The icon's army is set explicitly here, so it does not depend on army, which
			// createActorEnemy assigns only after createHud.
			component.setArmy(ARMY.ENEMY);
			component.setFaceImage(m_actorInfo.objID, m_actorInfo.isAwake, m_actorInfo.jobType);
			component.setJobImage(m_actorInfo.jobInfo.jobType);
			component.setActorName(m_actorInfo.shortName);
			component.onDrawPosition();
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

		public static void createActorEnemy(BattleActorInfo actorinfo, Vector3 pos, float rotZ, Transform parent, Action<Actor> createCallback)
		{
			GameObject gameObject = (GameObject)LoadManager.load("Prefabs/BattleActor/ActorEnemy");
			GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject) as GameObject;
			gameObject2.transform.SetParent(parent, false);
			gameObject2.name = gameObject.name + "_" + actorinfo.guid;
			gameObject2.transform.position = pos;
			ActorEnemy component = gameObject2.GetComponent<ActorEnemy>();
			component.setAngle(rotZ, true);
			component.createActorFrame(component, ARMY.ENEMY, actorinfo.jobType);

			GameObject prefab = (GameObject)LoadManager.load("Prefabs/BattleActorSample/UnitE0002");
			GameObject gameObject3 = GameObject.Instantiate(prefab) as GameObject;
			if (gameObject3 != null)
			{
				gameObject3.name = prefab.name;
				component.setChildObject(gameObject3, true);
				component.setBattleActorInfo(actorinfo);
				component.createHud();
				component.army = ARMY.ENEMY;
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
