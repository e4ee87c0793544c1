using System.Collections.Generic;
using System.Linq;
using Lambda;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Arrangement = Lambda.BattleGroundSetting.ArrangementInfo;
using SpawnArea = Lambda.BattleGroundSetting.SpawnArea;

/// <summary>
/// The battles' prefabs: the stage (its ground and the arrangement of castles, forts, cameras and spawn areas; the ally
/// side lies at negative z and faces +z, the enemy's at positive z), the actors' models with their animator controllers
/// (the state machines that run the squads, castles and forts) and clips, the soldier frame, the battle screen (決戦)
/// and the story battle's result. The battle scene's HUD is in Scenes.cs.
/// </summary>
public static partial class Prefabs
{
	// Each state is entered from any state when its bool is set (SquadActorBaseFSM.setState); the first is the entry state.
	static readonly AnimatorController AllyController = new AnimatorController("Ally",
		new AnimatorState("Spawn", typeof(AllyFSMSpawn)), new AnimatorState("Standby", typeof(AllyFSMStandby)),
		new AnimatorState("SelectWait", typeof(AllyFSMSelectWait)), new AnimatorState("Wait", typeof(AllyFSMWait)),
		new AnimatorState("Move", typeof(AllyFSMMove)), new AnimatorState("Attack", typeof(AllyFSMAttack)),
		new AnimatorState("Skill", typeof(AllyFSMSkill)), new AnimatorState("Avoidance", typeof(AllyFSMAvoidance)),
		new AnimatorState("Dead", typeof(AllyFSMDead)), new AnimatorState("ResultAfter"));
	static readonly AnimatorController EnemyController = new AnimatorController("Enemy",
		new AnimatorState("Spawn", typeof(EnemyFSMSpawn)), new AnimatorState("Standby", typeof(EnemyFSMStandby)),
		new AnimatorState("Wait", typeof(EnemyFSMWait)), new AnimatorState("Move", typeof(EnemyFSMMove)),
		new AnimatorState("Attack", typeof(EnemyFSMAttack)), new AnimatorState("Avoidance", typeof(EnemyFSMAvoidance)),
		new AnimatorState("Dead", typeof(EnemyFSMDead)), new AnimatorState("ResultAfter"));
	static readonly AnimatorController BaseController = new AnimatorController("Base",
		new AnimatorState("Spawn", typeof(BaseFSMSpawn)), new AnimatorState("Wait", typeof(BaseFSMWait)),
		new AnimatorState("Defence", typeof(BaseFSMDefence)), new AnimatorState("Dead"), new AnimatorState("ResultAfter"));

	// The clips of a soldier model, and of a castle's or fort's archer: an attack ends (and a custom attack hits) on the event
	// its clip fires.
	static AnimationClip Clip(string name, WrapMode wrapMode = WrapMode.Loop) { return new AnimationClip(name, 1f, wrapMode); }
	static AnimationClip Attack(string name) { return new AnimationClip(name, 1f, WrapMode.Once, new AnimationEvent { time = 0.5f, functionName = "AttackInvokeEvent" }); }
	static readonly object[] SoldierClips = { Clip("Idle"), Clip("Run"), Attack("Attack"), Clip("Death", WrapMode.Once), Clip("Damage", WrapMode.Once), Clip("Win"), Clip("Lose"), Clip("Jump", WrapMode.Once) };

	// An actor's model: its animator on the model object under the root (the behaviours find the actor on the root),
	// and for castles the own and enemy colours' meshes it switches between.
	static Part[] Model(ACTORTYPE type, AnimatorController controller, params string[] meshes)
	{
		var parts = new List<Part>
		{
			Object("", typeof(ActorObjectInfo)).Set("actorType", type).Set("animator", Host.Ref("Model")).Set("unitModelObject", Host.Ref("Model"))
				.Set("unitModelAnim", Host.Ref("Model")).Set("unitSoldierCustom", Host.Ref("Model")).Set("meshObjects", meshes.Select(m => Host.Ref("Model/" + m)).ToArray()),
			Object("Model", typeof(Animator), typeof(Animation), typeof(SoldierCustomComponent)).Set("m_Controller", controller)
				.Set("m_Animations", new object[] { Clip("Idle"), Attack("AsiBowAttack") }).Set("_customAttack", true),
		};
		parts.AddRange(meshes.Select(m => Object("Model/" + m, typeof(MeshRenderer))));
		return parts.ToArray();
	}

	static Arrangement Place(string unitID, ARMY army, ACTORTYPE actorType, float x, float z)
	{
		return new Arrangement { unitID = unitID, army = army, actorType = actorType, position = new Vector3(x, 0f, z) };
	}

	static Arrangement CameraAt(string unitID, ARMY army, Vector3 position, Vector3 angle)
	{
		return new Arrangement { unitID = unitID, army = army, type = BattleGroundSetting.CONFIGTYPE.CAMPOS, position = position, eulerAngle = angle };
	}

	// The rectangle on the ground, x0..x1 by z0..z1, where a castle or fort lets its army's squads appear.
	static SpawnArea Area(string unitID, float x0, float x1, float z0, float z1)
	{
		return new SpawnArea { unitID = unitID, positions = new[] { new Vector3(x0, 0f, z0), new Vector3(x1, 0f, z0), new Vector3(x1, 0f, z1), new Vector3(x0, 0f, z1) } };
	}

	static Dictionary<string, object> Row(string owner, params (string field, string child)[] fields)
	{
		return fields.ToDictionary(f => f.field, f => Host.Ref(owner + (f.child == "" ? "" : "/" + f.child)));
	}

	static void Battle()
	{
		// The battle screen (決戦): the deck's eight heroes and their general's marks; the season's time left, hidden by its parent.
		Host.RegisterPrefab("Prefabs/UI/Battle/UINetworkBattleBase",
			Slots(Screen(typeof(UINetworkBattle)), "Deck", 8, ("_charaUnitIcons", "", typeof(Image)), ("_charaGeneralIconObj", "General", typeof(RectTransform)))
				.Append(Object("Season/_text_time_until_season_end", typeof(TextMeshProUGUI))).ToArray());

		// The story battle's result: the next button, the result marks by result type, the missions' rows (each star with its
		// animation), the player's level and experience, and the eight heroes' experience rows.
		Part[] marks = Slots(Object("_battleResultView", typeof(UIBattleResultView)), "_battleResultView/Result", 4, ("_resultStatusObjest", "", typeof(RectTransform)));
		foreach (Part mark in marks.Skip(1)) mark.Inactive();
		Host.RegisterPrefab("Prefabs/UI/Story/UIBattleResultBase", new[]
		{
			Screen(typeof(UIBattleResultController)), Object("_battleResultView/_nextButton", typeof(CustomButton)).Set("anchoredPosition", new Vector2(0f, -400f)),
			Object("_storyBattleResultView", typeof(UIStoryBattleResultView))
				.Set("_missionObjects", Enumerable.Range(0, 3).Select(i => Row("Mission/" + i, ("owner", ""), ("starImage", "Star"), ("starIconAnim", "Star"), ("missionText", ""))).ToArray())
				.Set("_userObject", Row("User", ("owner", ""), ("userLevelText", "Level"), ("userExpBar", "Exp"), ("userExpAnimationGage", "Exp"), ("userNextExpText", "Next"), ("getExpText", "Get"))),
			Object("_storyResultUnitView", typeof(UIStoryBattleResultUnitView))
				.Set("_unitIconObjects", Enumerable.Range(0, 8).Select(i => Row("Unit/" + i, ("iconPoint", ""), ("expBarImage", "Exp"), ("friendshipBarImage", "Kizuna"), ("nowLevelText", ""))).ToArray()),
			Object("User/Level", typeof(TextMeshProUGUI)), Object("User/Exp", typeof(Image)), Object("User/Next", typeof(TextMeshProUGUI)), Object("User/Get", typeof(TextMeshProUGUI)),
		}.Concat(marks).Concat(Enumerable.Range(0, 3).SelectMany(i => new[] { Object("Mission/" + i, typeof(TextMeshProUGUI)), Object("Mission/" + i + "/Star", typeof(Image), typeof(IconAnimation)) }))
			.Concat(Enumerable.Range(0, 8).SelectMany(i => new[] { Object("Unit/" + i, typeof(TextMeshProUGUI)), Object("Unit/" + i + "/Exp", typeof(Image)), Object("Unit/" + i + "/Kizuna", typeof(Image)) })).ToArray());

		// The player's level-up demo over the result: its timeline, the levels before and after, and the button that closes it.
		Host.RegisterPrefab("CutIn/Prefabs/RankUP", Object("", typeof(RankUpDemo)).Set("m_director", Host.Ref("Timeline")),
			Object("Timeline", typeof(UnityEngine.Playables.PlayableDirector)), Object("m_beforeText", typeof(TextMeshProUGUI)),
			Object("m_afterText", typeof(TextMeshProUGUI)), Object("m_Button", typeof(CustomButton)));

		// BattleMain loads the one stage BT90003 for every battle; its model (groundPath) is art.
		Host.RegisterPrefab("Prefabs/BattleStage/BT90003",
			Object("", typeof(BattleGroundSetting)).Set("battleID", "BT90003").Set("groundPath", "BT90003")
				.Set("arrangements", new List<Arrangement>
				{
					Place("a001", ARMY.ALLY, ACTORTYPE.CASTLE, 0f, -36f), Place("a002", ARMY.ALLY, ACTORTYPE.FORT, -9f, -24f), Place("a003", ARMY.ALLY, ACTORTYPE.FORT, 9f, -24f),
					Place("e001", ARMY.ENEMY, ACTORTYPE.CASTLE, 0f, 36f), Place("e002", ARMY.ENEMY, ACTORTYPE.FORT, 9f, 24f), Place("e003", ARMY.ENEMY, ACTORTYPE.FORT, -9f, 24f),
					CameraAt("allycam1", ARMY.ALLY, new Vector3(0f, 40f, -62f), new Vector3(40f, 0f, 0f)),
					CameraAt("enecam1", ARMY.ENEMY, new Vector3(0f, 40f, 62f), new Vector3(40f, 180f, 0f)),
				})
				.Set("spawnAreas", new[]
				{
					Area("a001", -12f, 12f, -40f, -30f), Area("a002", -16f, -2f, -30f, -18f), Area("a003", 2f, 16f, -30f, -18f),
					Area("e001", -12f, 12f, 30f, 40f), Area("e002", 2f, 16f, 18f, 30f), Area("e003", -16f, -2f, 18f, 30f),
				})
				.Set("_areaBoundaryZ", new Vector2(40f, -40f)).Set("_jumpPosZ", new Vector2(30f, -30f)),
			Object("Ground", typeof(BoxCollider)).Layer("BattleStage").Set("m_Size", new Vector3(40f, 0f, 90f)));

		// The soldier frame lists the jobs it has soldiers for: those of masterfiles/m_job.
		Host.RegisterPrefab("Prefabs/BattleActor/SoldierController", Object("", typeof(SoldierController)).Set("m_soldierJobList",
			new[] { JOBTYPE.ASHIGARU, JOBTYPE.ARCHER, JOBTYPE.GUNNER, JOBTYPE.SPEAR, JOBTYPE.RIDER, JOBTYPE.SAMURAI }.Select(j => new Dictionary<string, object> { ["jobType"] = j }).ToArray()));
		// Each job's soldier model (Resources fallback of the bundle battle/unitmodel): the model itself is art.
		foreach (string model in new[] { "Ashigaru", "Archer", "Gunner", "Spear", "Rider", "Samurai" })
			Host.RegisterPrefab("Assets/battle/unitmodel/Soldier_" + model,
				Object("", typeof(Animation), typeof(SoldierCustomComponent)).Set("m_Animations", SoldierClips).Set("_customAttack", true));
		// The opening cut-in after the first prologue battle plays as it is made.
		Host.RegisterPrefab("CutIn/Title/OP3", Object("", typeof(TimeLineDemoController)).Set("m_playOnAwake", true));
		Host.RegisterAsset("Materials/CircleDraw", new Material { name = "CircleDraw" });
		Host.RegisterPrefab("Prefabs/BattleActorSample/UnitA0002", Model(ACTORTYPE.ALLY, AllyController));
		Host.RegisterPrefab("Prefabs/BattleActorSample/UnitE0002", Model(ACTORTYPE.ENEMY, EnemyController));
		Host.RegisterPrefab("Prefabs/BattleActorSample/UnitC0003", Model(ACTORTYPE.CASTLE, BaseController, "Ally", "Enemy"));
		Host.RegisterPrefab("Prefabs/BattleActorSample/UnitF0001", Model(ACTORTYPE.FORT, BaseController, "Ally", "Enemy"));
	}
}
