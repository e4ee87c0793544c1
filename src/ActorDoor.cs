/*
 * Door structure that is created from prefabs and registered like a castle, and that blocks the
 * nav mesh through a NavMeshObstacle until it falls. Hits lower nowForce, are logged in online
 * battles, refresh the base-icon HUD and latch the first attacker as target. At zero force,
 * setDead opens the door and calls setDisable on the HUD icon.
 */
using UnityEngine;
using System;

namespace Lambda
{
	public class ActorDoor : ActorBase
	{

		public bool m_bOpenDoor = false;

		public override void init()
		{
			base.init();
			// The door is registered with the castle actor type, a hit radius of 1 and an m_radius
			// of 4.
			setActor(ACTORTCATEGORY.BATTLE, ACTORTYPE.CASTLE);
			m_length.hitAround = 1.0f;
			m_is_structure = true;
			m_radius = 4.0f;
		}

		public override void setTouchEvent()
		{

			setEventMoveSelect();
		}

		public void setEventMoveSelect()
		{
		}

		public void openDoorAction()
		{
			// With carving off, the obstacle no longer cuts its hole in the nav mesh, but the
			// component stays enabled; allowPassage instead disables it entirely.
			m_navMeshObstacle.carving = false;
			m_bOpenDoor = true;

		}

		public void allowPassage()
		{
			if (m_navMeshObstacle != null) m_navMeshObstacle.enabled = false;
		}

		public override void setDead()
		{
			base.setDead();
			// The door opens after the base death handling hides the HUD object, and the icon is
			// then also marked disabled.
			openDoorAction();
			if (m_hudObject != null)
			{
				var script = m_hudObject.GetComponent<UIBaseIcon>();
				script.setDisable();
			}

		}

		public override void receiveAttack(Actor opponentActor, float addAttack, int type = 0)
		{
			if (opponentActor != null)
			{
				debugDamegeView(m_name, opponentActor.actorName, (int)addAttack);
			}
			int num = actorInfo.nowForce - (int)addAttack;

			if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
			{
				BattleNetworkSystem.getInstance.battleSyncDataManager.AddAttackDamageLog(opponentActor, this, (int)addAttack, m_actorInfo.nowForce, num);
			}

			GameManager.getInstance.battleActorManager.damageText.addText(gameObject, (int)addAttack, type);
			if (num <= 0 && !isDead)
			{
				setDead();
			}
			else
			{
			}
			actorInfo.nowForce = num;
			updateHud();

			if (m_toTarget)
				return;

			if (opponentActor != null)
			{
				m_toTarget = true;
				m_targetActor = opponentActor;
			}
		}

		public void createHud()
		{
			m_hudObject = UIBaseIcon.createBaseIcon(gameObject);
			updateHud();
		}

		public void updateHud()
		{
			if (m_hudObject != null)
			{
				var script = m_hudObject.GetComponent<UIBaseIcon>();
				// Type and army are written on every refresh, so the icon follows any change of
				// army made after createHud.
				script.setType(m_actorType, m_army);
				script.setForce(actorInfo.nowForce, actorInfo.maxForce);
			}
		}

		public static void createActorDoor(BattleActorInfo actorInfo, ARMY initArmy, Vector3 pos, Transform parent, Action<Actor> createCallback)
		{
			GameObject modelobj = (GameObject)LoadManager.load("Prefabs/BattleActor/ActorDoor");
			GameObject go = UnityEngine.Object.Instantiate(modelobj) as GameObject;
			go.transform.SetParent(parent, false);
			// The root keeps the prefab's plain name while the child model gets the guid suffix.
			go.name = modelobj.name;
			go.transform.position = pos;
			ActorDoor actor = go.GetComponent<ActorDoor>();

			GameObject prefab = (GameObject)LoadManager.load("Prefabs/BattleActorSample/UnitG0002");
			GameObject child = GameObject.Instantiate(prefab) as GameObject;
			if (child != null)
			{
				child.name = prefab.name + "_" + actorInfo.guid;
				actor.setChildObject(child, true);
				actor.setBattleActorInfo(actorInfo);
				// army is set before createHud because updateHud passes m_army to the icon.
				actor.army = initArmy;
				actor.createHud();
			}
			GameManager.getInstance.battleActorManager.addActor(actor);
			actor.createAfter();

			if (createCallback != null)
			{
				createCallback(actor);
			}
		}


	}
}
