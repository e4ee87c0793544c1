/*
 * Castle actor for either army. createActorCastle builds it from prefabs and sets its spawn area,
 * shadow size, army, HUD and mesh visibility. It turns the model to face the right way for host,
 * guest or offline play, then registers it. When hit, the castle lowers nowForce, logs online
 * damage, updates its base-icon HUD and remembers its first attacker as target. On death it awards
 * points to the other side, fires the fort-break mission trigger and asks the battle manager to
 * check the result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	public class ActorCastle : ActorBase
	{
		[SerializeField]
		[Header("[Debug]")]
		public Transform m_debugAttackRange;

		public override void init()
		{
			base.init();
			setActor(ACTORTCATEGORY.BATTLE, ACTORTYPE.CASTLE);

			if (army == ARMY.ALLY)
			{
				// The hit radius is taken from the x size of the model's obstacle, for either
				// army.
				m_length.hitAround = this.m_actorObjectInfo.m_obstacleSize.x;
			}
			else
			{
				m_length.hitAround = this.m_actorObjectInfo.m_obstacleSize.x;
			}

			m_is_structure = true;
		}

		void Update()
		{
		}

		public override void setTouchEvent()
		{
			setEventCastleThouch();
		}

		public void setEventCastleThouch()
		{
		}

		public override void setDead()
		{
			base.setDead();

			// An enemy castle falling gives ally points and EnemyFortBreak; any other castle gives
			// enemy points and AllyFortBreak. checkBattleResult runs last, after points and
			// triggers are recorded.
			if (army == ARMY.ENEMY)
			{
				this.shadowObject.transform.localScale = new UnityEngine.Vector3(5.4f, 6f, 5.4f);
				GameManager.getInstance.battleManager.SetAllyGetPoint(this);
				GameManager.getInstance.battleManager.missionSystem.OnTrigger(BattleMissionSystem.Trigger.EnemyFortBreak);
			}
			else
			{
				this.shadowObject.SetActive(false);
				GameManager.getInstance.battleManager.SetEnemyGetPoint(this);
				GameManager.getInstance.battleManager.missionSystem.OnTrigger(BattleMissionSystem.Trigger.AllyFortBreak);
			}

			GameManager.getInstance.battleManager.checkBattleResult(this);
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
			// setDead is called before the new force is written to actorInfo.nowForce.
			if (num <= 0 && !isDead)
			{
				setDead();
			}
			else
			{
			}
			actorInfo.nowForce = num;
			updateHud();
			m_actorObjectInfo.setDamage();

			// Only the first non-null attacker is kept: once m_toTarget is true, later hits leave
			// m_targetActor unchanged until resetStatus clears the flag.
			if (m_toTarget)
				return;

			if (opponentActor != null)
			{
				m_toTarget = true;
				m_targetActor = opponentActor;
			}
		}

		public override void setFlameEffect()
		{
			base.setFlameEffect();
			GameManager.getInstance.effect.spawn(gameObject, army == ARMY.ALLY ? "FlameHonjin" : "FlameCastle", null, false);
		}

		public void createHud()
		{
			m_hudObject = UIBaseIcon.createBaseIcon(gameObject);
			// m_hud is cached only when the icon carries a UIBaseIcon; updateHud skips force
			// updates while m_hud is null.
			if (m_hudObject.GetComponent<UIBaseIcon>())
			{
				m_hud = m_hudObject.GetComponent<UIBaseIcon>();
			}
			updateHud();
			UIBaseIcon component = m_hudObject.GetComponent<UIBaseIcon>();
			component.setType(m_actorType, m_army);
		}

		public void updateHud()
		{
			if (m_hud == null)
			{
				return;
			}
			m_hud.setForce(actorInfo.nowForce, actorInfo.maxForce);
		}

		public void changeMaterial()
		{
			if (m_army == ARMY.ALLY)
			{
				// Needs at least two mesh objects. An ally castle shows only the first. An enemy
				// castle keeps both objects active but turns off the first one's MeshRenderer.
				m_actorObjectInfo.meshObjects[0].gameObject.SetActive(true);
				m_actorObjectInfo.meshObjects[1].gameObject.SetActive(false);
			}
			else
			{
				m_actorObjectInfo.meshObjects[0].gameObject.SetActive(true);
				m_actorObjectInfo.meshObjects[0].GetComponent<MeshRenderer>().enabled = false;
				m_actorObjectInfo.meshObjects[1].gameObject.SetActive(true);
			}
		}

		public static void createActorCastle(BattleActorInfo actorInfo, ARMY initArmy, Vector3 pos, BattleGroundSetting.SpawnArea spawnArea, Transform parent, Action<Actor> createCallback)
		{
			GameObject gameObject = (GameObject)LoadManager.load("Prefabs/BattleActor/ActorCastle");
			GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject) as GameObject;
			gameObject2.transform.SetParent(parent, false);
			gameObject2.name = gameObject.name + "_" + actorInfo.guid;
			gameObject2.transform.position = pos;
			ActorCastle component = gameObject2.GetComponent<ActorCastle>();
			// The spawn area is handed to the length data before the model is attached.
			component.SetSpawnArea(spawnArea);

			string prefabName;
			if (initArmy == ARMY.ENEMY)
			{
				prefabName = "Prefabs/BattleActorSample/UnitC0003";
				// Both armies load the same model prefab; only the shadow scale differs.
				component.shadowObject.transform.localScale = new Vector3(5.55f, 6f, 4.5f);
			}
			else
			{
				prefabName = "Prefabs/BattleActorSample/UnitC0003";
				component.shadowObject.transform.localScale = new Vector3(2.7f, 6f, 3.6f);
			}
			GameObject prefab = (GameObject)LoadManager.load(prefabName);
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			if (go != null)
			{
				go.name = prefab.name + "_" + actorInfo.guid;
				component.setChildObject(go, true);
				component.setBattleActorInfo(actorInfo);
				// army is assigned before createHud and changeMaterial, since both read m_army.
				component.army = initArmy;
				component.createHud();
				component.changeMaterial();

				// 自城少し左向く用
				// 敵城少し右向く用
				var ActorObjectInfo = go.GetComponent<ActorObjectInfo>();
				ActorObjectInfo.Init();
				if (ActorObjectInfo != null)
				{
					float pitchRotationValue = 45;

					// Every mesh is tilted 45 degrees about x, or -45 degrees for the guest in an
					// online battle.
					if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE && !BattleNetworkSystem.getInstance.isHost)
					{
						pitchRotationValue = -45;
					}

					for (int i = 0; i < ActorObjectInfo.meshObjects.Length; i++)
					{
						ActorObjectInfo.meshObjects[i].transform.rotation *= Quaternion.Euler(pitchRotationValue, 0, 0);
					}

					float yawRotationValue = 180;

					// The 180 degree yaw turns the model's parent. Online, the guest turns its
					// ally castle and the host turns its enemy castle; offline, only the enemy
					// castle turns.
					if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
					{
						if (!BattleNetworkSystem.getInstance.isHost && initArmy == ARMY.ALLY)
						{
							ActorObjectInfo.unitModelObject.transform.parent.rotation *= Quaternion.Euler(0, yawRotationValue, 0);
						}
						else if (BattleNetworkSystem.getInstance.isHost && initArmy == ARMY.ENEMY)
						{
							ActorObjectInfo.unitModelObject.transform.parent.rotation *= Quaternion.Euler(0, yawRotationValue, 0);
						}
					}
					else if (initArmy == ARMY.ENEMY)
					{
						ActorObjectInfo.unitModelObject.transform.parent.rotation *= Quaternion.Euler(0, yawRotationValue, 0);
					}
				}
			}

			GameManager.getInstance.battleActorManager.addActor(component);

			//Allyの城のみスポーン地点更新用に保持
			if (initArmy == ARMY.ALLY)
			{
				GameManager.getInstance.battleActorManager.spawnAreaActors.Add(component);
			}

			// createAfter and the callback run after registration, so the callback receives an
			// actor the battle actor manager already holds.
			component.createAfter();

			if (createCallback != null)
			{
				createCallback(component);
			}
		}
	}
}
