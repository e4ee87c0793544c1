/*
 * Runs a fort from creation to collapse. createActorFort builds the object and model, gives it
 * info, army, HUD and facing, registers it, and then calls createAfter. receiveAttack subtracts
 * each hit from nowForce, logs it in online play and shows damage text. When force reaches zero it
 * calls setDead, which scores for the other side, fires a mission trigger, adds flames and asks
 * BattleManager to check the result. The fort also locks onto the first actor that hits it.
 */
using System;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// 砦（各陣営に二つ）。落ちると相手に1点とミッションの契機を与え、サドンデス中は勝敗を決める。
	/// 自軍の砦は城と同じく出陣範囲を持つ。
	/// </summary>
	public class ActorFort : ActorBase
	{
		public override void init()
		{
			base.init();
			setActor(ACTORTCATEGORY.BATTLE, ACTORTYPE.FORT);
			// The fort's hit radius comes from the model's obstacle width (X), not from job master
			// data as with ActorLength.SetInit.
			m_length.hitAround = this.m_actorObjectInfo.m_obstacleSize.x;
			m_is_structure = true;
		}

		public override void setDead()
		{
			base.setDead();

			// An enemy fort falling scores for the ally side, and an ally fort falling scores for
			// the enemy side, each with its matching mission trigger.
			if (army == ARMY.ENEMY)
			{
				GameManager.getInstance.battleManager.SetAllyGetPoint(this);
				GameManager.getInstance.battleManager.missionSystem.OnTrigger(BattleMissionSystem.Trigger.EnemyFortBreak);
			}
			else
			{
				GameManager.getInstance.battleManager.SetEnemyGetPoint(this);
				GameManager.getInstance.battleManager.missionSystem.OnTrigger(BattleMissionSystem.Trigger.AllyFortBreak);
			}
			setFlameEffect();

			// The battle result is checked last, after the point, the trigger and the flames are
			// in place.
			GameManager.getInstance.battleManager.checkBattleResult(this);
		}

		public override void receiveAttack(Actor opponentActor, float addAttack, int type = 0)
		{
			// The damage is truncated toward zero: 80.9 becomes 80, so a fort at 50 ends up at
			// -30.
			int num = actorInfo.nowForce - (int)addAttack;

			if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
			{
				// The log gets the applied damage, the force before the hit and the force after
				// it.
				BattleNetworkSystem.getInstance.battleSyncDataManager.AddAttackDamageLog(opponentActor, this, (int)addAttack, m_actorInfo.nowForce, num);
			}
			GameManager.getInstance.battleActorManager.damageText.addText(gameObject, (int)addAttack, type);
			// The isDead guard stops later hits on a dead fort from running setDead again. setDead
			// runs before the new force is stored, so anything it triggers still reads the old
			// nowForce.
			if (num <= 0 && !isDead)
			{
				setDead();
			}
			// The force is not clamped, so it can stay negative after an overkill hit.
			actorInfo.nowForce = num;
			updateHud();
			m_actorObjectInfo.setDamage();

			// 最初に攻撃してきた相手を狙う
			if (!m_toTarget && opponentActor != null)
			{
				m_toTarget = true;
				m_targetActor = opponentActor;
			}
		}

		public override void setFlameEffect()
		{
			base.setFlameEffect();
			GameManager.getInstance.effect.spawn(gameObject, "FlameFort", null, false);
		}

		public void createHud()
		{
			m_hudObject = UIBaseIcon.createBaseIcon(gameObject);
			m_hud = m_hudObject.GetComponent<UIBaseIcon>();
			m_hud.setType(ACTORTYPE.FORT, m_army);
			updateHud();
		}

		public void updateHud()
		{
			if (m_hud == null)
			{
				return;
			}
			m_hud.setForce(actorInfo.nowForce, actorInfo.maxForce);
		}

		public static void createActorFort(BattleActorInfo actorInfo, ARMY initArmy, Vector3 pos, BattleGroundSetting.SpawnArea spawnArea, Transform parent, Action<Actor> createCallback)
		{
			// Every step from here reads the same actorInfo, so the guid suffix ties the object
			// and model names to this actor.
			GameObject origin = (GameObject)LoadManager.load("Prefabs/BattleActor/ActorFort");
			GameObject go = UnityEngine.Object.Instantiate(origin) as GameObject;
			go.transform.SetParent(parent, false);
			go.name = origin.name + "_" + actorInfo.guid;
			go.transform.position = pos;
			ActorFort component = go.GetComponent<ActorFort>();
			component.SetSpawnArea(spawnArea);

			// All forts share this one model prefab, and the instance is named with the guid like
			// the root object.
			GameObject prefab = (GameObject)LoadManager.load("Prefabs/BattleActorSample/UnitF0001");
			GameObject model = GameObject.Instantiate(prefab) as GameObject;
			model.name = prefab.name + "_" + actorInfo.guid;
			component.setChildObject(model, true);
			// createHud reads m_army and actorInfo, so it comes after setBattleActorInfo and the
			// army assignment.
			component.setBattleActorInfo(actorInfo);
			component.army = initArmy;
			component.m_actorObjectInfo.Init();
			component.createHud();

			// 相手側から見る砦は向きを反転する（城と同じ）
			bool facesAway = (initArmy == ARMY.ENEMY);
			if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.ONLINE)
			{
				// In online play, the host flips enemy forts (true == true) and the guest flips
				// ally forts (false == false), because each client shows the other side's forts
				// turned away.
				facesAway = (initArmy == ARMY.ENEMY) == BattleNetworkSystem.getInstance.isHost;
			}
			if (facesAway)
			{
				// The 180 degree turn about Y is applied to the model's parent, not to the actor
				// root.
				component.m_actorObjectInfo.unitModelObject.transform.parent.rotation *= Quaternion.Euler(0, 180, 0);
			}

			GameManager.getInstance.battleActorManager.addActor(component);

			// 自軍の砦は出陣範囲を持つ
			if (initArmy == ARMY.ALLY)
			{
				// Only ally forts join spawnAreaActors. Enemy forts still carry their spawn area
				// but are not listed.
				GameManager.getInstance.battleActorManager.spawnAreaActors.Add(component);
			}

			// createAfter runs only after the fort is registered and placed, and the caller's
			// callback comes last.
			component.createAfter();

			if (createCallback != null)
			{
				createCallback(component);
			}
		}
	}
}
