/*
 * Turns short effect keys into resource paths and clones the matching prefabs for battle visuals.
 * A caller passes a key, for example one from getStringUnitAttack, to a spawn overload. That
 * overload resolves the key through GetPrefabName, loads the prefab through LoadManager and clones
 * it. It then either parents the clone or places it at a world position. Weather and sortie
 * effects skip the key lookup and go straight to fixed paths through loadAndCreate. No state is
 * kept between calls, so every call returns a newly created object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Lambda
{
	/// <summary>
	/// 戦闘用のEffectの管理
	/// </summary>
	public class EffectManager
	{
		private static Dictionary<string, int> effectTable;


		public EffectManager()
		{
			init();
		}

		public void init()
		{

		}


		/// <summary>
		/// Spawns the effect.
		/// </summary>
		/// <returns>The spawn.</returns>
		/// <param name="name">Effect name.</param>
		public GameObject spawn(GameObject parent, string name = "", Action callback = null, bool bPlayeOnAwake = false)
		{
			// The key is resolved even when empty, and an unmatched key falls back to the slash
			// prefab, so GetPrefabName never hands this overload an empty path.
			string prefabname = GetPrefabName (name);
			var prefab = (GameObject)LoadManager.load (prefabname);
			var effect = (GameObject)UnityEngine.Object.Instantiate(prefab);
			// Instantiate gives the clone a "(Clone)" suffix, and copying the prefab name back
			// keeps the scene object named exactly like its prefab.
			effect.name = prefab.name;
			if (parent != null)
			{
				// Passing false for worldPositionStays keeps the prefab's local position, rotation
				// and scale relative to the parent; with a null parent the effect stays at the
				// scene root.
				effect.transform.SetParent(parent.transform, false);
			}
			return effect;
		}

		public GameObject spawn(Vector3 position, string name = "", Action callback = null ,bool bPlayeOnAwake = false)
		{
			string prefabname = GetPrefabName (name);

			var prefab = (GameObject)LoadManager.load (prefabname);
			var effect = (GameObject)UnityEngine.Object.Instantiate(prefab);
			effect.name = prefab.name;
			// This overload never parents the effect, so it stays at the scene root with the
			// prefab's rotation, and only its world position is set.
			effect.transform.position = position;
			return effect;
		}


		/// <summary>
		/// エフェクトのPrefab名を返す
		/// </summary>
		/// <returns>The prefab name.</returns>
		/// <param name="name">Name.</param>
		public string GetPrefabName(string name = "")
		{
			string prefabname = "";
			//エフェクト
			switch (name)
			{
			// Keys are matched by exact, case-sensitive comparison, so "smoke" selects the plain
			// smoke prefab while "Smoke" falls through to the default.
			case "zangeki":
				prefabname = "Effects/Prefabs/AttackZangeki";
				break;
			case "spear":
				prefabname = "Effects/Prefabs/AttackSpear";
				break;
			case "arrow":
				prefabname = "Effects/Prefabs/AttackArrowMk2";
				break;
			case "smokeRed":
				prefabname = "Effects/Prefabs/SmokeRed";
				break;
			case "smokeBlue":
				prefabname = "Effects/Prefabs/SmokeBlue";
				break;
			case "smoke":
				prefabname = "Effects/Prefabs/Smoke";
				break;
			case "ActivateSpecial":
				prefabname = "Effects/Prefabs/EffectActivateSpecial";
				break;
			case "MagicWind":
				prefabname = "Effects/Prefabs/AttackMagicWind";
				break;
			case "MagicThunder":
				prefabname = "Effects/Prefabs/AttackMagicTHunder";
				break;
			case "MagicWater":
				prefabname = "Effects/Prefabs/AttackMagicWater";
				break;
			case "MagicFire":
				prefabname = "Effects/Prefabs/AttackMagicFire";
				break;
			case "AttackBIGGAN":
				prefabname = "Effects/Prefabs/AttackBIGGAN";
				break;
			case "GunSmoke":
				prefabname = "Effects/Gun_Smoke/Efc_Gun_Flash";
				break;
			case "SwdAttack1":
				prefabname = "Effects/Swd_Attack/Efc_Asi_Swd_Attack_01";
				break;
			case "SwdAttack2":
				prefabname = "Effects/Swd_Attack/Efc_Asi_Swd_Attack_02";
				break;
			case "SprAttack1":
				prefabname = "Effects/Spr_Attack/EfcAsiSprAttack01";
				break;
			case "SprAttack2":
				prefabname = "Effects/Spr_Attack/EfcAsiSprAttack02";
				break;
			case "SprAttack3":
				prefabname = "Effects/Spr_Attack/EfcAsiSprAttack03";
				break;
			case "HorBowAttack":
				prefabname = "Effects/HorBowAttack/Eff_Hor_Bow_Attack_01";
				break;
			case "HorSprAttack1":
				prefabname = "Effects/HorSprAttack/EfcHorSprAttack01";
				break;
			case "HorSprAttack2":
				prefabname = "Effects/HorSprAttack/EfcHorSprAttack02";
				break;
			case "HorSprAttack3":
				prefabname = "Effects/HorSprAttack/EfcHorSprAttack03";
				break;
			case "AsiBowAttack":
				prefabname = "Effects/AsiBowAttack/EfcAsiBowAttack01";
				break;
			case "AsiOdtAttack":
				prefabname = "Effects/AsiOdtAttack/Efc_GunSmoke_Big";
				break;
			case "OnmAtcAttack":
				prefabname = "Effects/OnmAtcAttack/Eff_Onm_Atc_Attack_01";
				break;
			case "BaseBreak":
				prefabname = "Effects/Castle_Brk/Shatter_Illust";
				break;
			case "FlameCastle":
				prefabname = "Effects/Prefabs/FlameCastleMain";
				break;
			case "FlameHonjin":
				prefabname = "Effects/Prefabs/FlameHonnjinn";
				break;
			case "FlameFort":
				prefabname = "Effects/Prefabs/FlameFort";
				break;
			case "SkillBuff":
				prefabname = "Effects/SkillEffect/BuffSkillEffect";
				break;
			case "SkillDeBuff":
				prefabname = "Effects/SkillEffect/DebuffSkillEffect";
				break;
			case "SkillPoison":
				prefabname = "Effects/SkillEffect/PoisonSkillEffect";
				break;
			case "SkillBind":
				prefabname = "Effects/SkillEffect/BindSkillEffect";
				break;
			case "SkillRegene":
				prefabname = "Effects/SkillEffect/RegeneSkillEffect";
				break;
			case "SkillHeal":
				prefabname = "Effects/SkillEffect/HealSkillEffect";
				break;
			// Any key not listed resolves to the slash prefab, including the empty default
			// argument and null; for example "fire" returns Effects/Prefabs/AttackZangeki.
			default:
				prefabname = "Effects/Prefabs/AttackZangeki";
				break;
			}
			return prefabname;
		}

		/// <summary>
		/// Creaetes the weather.
		/// </summary>
		/// <returns>The weather.</returns>
		/// <param name="w">天気の種類</param>
		/// <param name="parent">Parent.</param>
		public GameObject createWeather(WEATHER w, GameObject parent)
		{
			var e = string.Empty;
			// Only rain, snow and heavy rain have prefabs, and any other weather value returns
			// null before anything is loaded, so callers must check the result.
			if (w == WEATHER.RAIN) 
			{
				e = "Effects/Prefabs/WeatherRain";
			} 
			else if (w == WEATHER.SNOW) 
			{
				e = "Effects/Prefabs/WeatherSnow";
			} 
			else if (w == WEATHER.HEAVYRAIN) 
			{
				e = "Effects/Prefabs/WeatherHeavyRain";
			}
			else 
			{
				return null;
			}


			return loadAndCreate (e, parent);
		}

		/// <summary>
		/// Maps a job type to a key for GetPrefabName: SPEAR gives "spear", ARCHER gives "arrow",
		/// and RIDER and every other job give "zangeki".
		/// </summary>
		public string getStringUnitAttack(JOBTYPE jobType)
		{
			string effecttStr = "zangeki";
			if (jobType == JOBTYPE.SPEAR) {
				effecttStr = "spear";
			} else if (jobType == JOBTYPE.RIDER) {
				effecttStr = "zangeki";
			} else if (jobType == JOBTYPE.ARCHER) {
				effecttStr = "arrow";
			} 

			return effecttStr;
		}

		/// <summary>
		/// Loads the and create.
		/// </summary>
		/// <returns>The and create.</returns>
		/// <param name="path">Path.</param>
		/// <param name="parent">Parent.</param>
		private GameObject loadAndCreate(string path, GameObject parent)
		{
			var particle = (GameObject)LoadManager.load(path);
			var e  = (GameObject)UnityEngine.Object.Instantiate(particle);
			e.name = particle.name;
			// Unlike the spawn overloads, this dereferences parent without a check, so a non-null
			// parent is required; with worldPositionStays false the prefab's local transform
			// applies under it.
			e.transform.SetParent(parent.transform,false);
			return e;
		}

		/// <summary>
		/// Spawns the sortie particle.
		/// </summary>
		/// <returns>The sortie particle.</returns>
		/// <param name="parent">Parent.</param>
		public GameObject spawnSortieParticle(GameObject parent)
		{
			// The sortie effect uses a fixed resource path rather than a GetPrefabName key and is
			// always parented through loadAndCreate.
			string effectName = "Effects/Sortie/SortieParticle";
			return loadAndCreate (effectName, parent);
		}
	}
}
