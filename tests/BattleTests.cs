using System;
using System.Collections.Generic;
using System.IO;
using Lambda;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A battle scene as BattleMain runs it: BattleMain on "Base", the camera controller, the actor manager
	/// and the text generators, with the job, hero and enemy tables of masterfiles/. Squads and castles are
	/// made by the game's own factories. The animator controllers that run the squad FSMs are assets that do
	/// not ship, so a test calls a state's behaviour as the animator would: OnStateEnter, then OnStateUpdate
	/// once a frame.
	/// </summary>
	[Collection("GameManager")]
	public class BattleTests : IDisposable
	{
		private static readonly JOBTYPE[] ModelJobs = { JOBTYPE.ASHIGARU, JOBTYPE.SAMURAI };

		private static string MasterFiles
		{
			get
			{
				for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				{
					string path = Path.Combine(dir.FullName, "masterfiles");
					if (Directory.Exists(path))
					{
						return path;
					}
				}
				throw new DirectoryNotFoundException("masterfiles");
			}
		}

		private static void LoadTables(params string[] tables)
		{
			GameManager.getInstance.master = new MasterGameInfo();
			foreach (string table in tables)
			{
				MasterDataConverter.loadMaster(table, File.ReadAllText(Path.Combine(MasterFiles, table)));
			}
		}

		/// <summary>
		/// The scene, loaded before the battle type is set so that BattleMain.Start does not begin a whole
		/// battle, then an offline battle's managers and the soldier models of the model settings.
		/// </summary>
		private static void StartBattleScene()
		{
			Engine.Reset();
			LoadTables("m_job.txt", "m_hero.txt", "m_enemy.txt", "m_enemy_set.txt", "m_enemy_hq.txt");
			GameManager gm = GameManager.getInstance;
			gm.user.userSettingInfo = new UserSettingInfo();
			gm.battleManager.battleType = BATTLETYPE.NONE;
			Host.RegisterScene("BattleTest",
				("Base", null, new[] { typeof(BattleMain) }),
				("Main Camera", "MainCamera", new[] { typeof(Camera), typeof(CameraController) }),
				("BattleActorManager", null, new[] { typeof(BattleActorManager) }),
				("DamageTextGenerator", null, new[] { typeof(DamageTextGenerator) }),
				("SkillNameGenerator", null, new[] { typeof(SkillNameGenerator) }),
				("SoundManager", null, new[] { typeof(SoundManager) }));
			SceneManager.LoadScene("BattleTest");
			Host.Run(2);

			gm.battleManager.battleType = BATTLETYPE.OFFLINE;
			gm.battleManager.nowBattleEpisodeID = "EP_01000101";
			gm.battleManager.init();
			gm.state.setBattleState(StateManager.BATTLESTATE.NONE);

			// The soldier frame's prefab lists the jobs it has soldiers for.
			var frame = (GameObject)Resources.Load("Prefabs/BattleActor/SoldierController");
			frame.GetComponent<SoldierController>().m_soldierJobList = new List<SoldierController.SoldierJobList>();

			BattleResourceManager resources = gm.battleManager.resourceManager;
			resources.initResourceLoad(null);
			resources.InitSoliderModel();
			foreach (JOBTYPE job in ModelJobs)
			{
				frame.GetComponent<SoldierController>().m_soldierJobList.Add(new SoldierController.SoldierJobList { jobType = job });
				ModelSetting setting = gm.scriptable.GetSoldierModelSetting(job);
				resources.SetSoldierModelObject(job, Resources.Load<GameObject>("battle/unitmodel/" + setting.prefabName));
				resources.SetSoldierModelMaterial(ARMY.ALLY, job, Resources.Load<Material>("battle/unitmodel/materials/" + setting.allyMaterial));
				resources.SetSoldierModelMaterial(ARMY.ENEMY, job, Resources.Load<Material>("battle/unitmodel/materials/" + setting.enemyMaterial));
			}
		}

		public void Dispose()
		{
			BattleManager battleManager = GameManager.getInstance.battleManager;
			battleManager.battleType = BATTLETYPE.OFFLINE;
			battleManager.nowBattleEpisodeID = string.Empty;
			GameManager.getInstance.state.setBattleState(StateManager.BATTLESTATE.NONE);
		}

		/// <summary>
		/// A squad of the prologue's fixed deck, made as BattleUserData makes it (deck card 1 is the
		/// ashigaru of hero 1).
		/// </summary>
		private static ActorAlly CreateAlly(int deckIndex, Vector3 position)
		{
			BattleSquadDatas.BattleSquadData squad = GameManager.getInstance.scriptable.GetBattleSquadData("EP_01000101");
			HeroInfo hero = new HeroInfo();
			hero.updateHeroInfoByMaster(squad.squadDatas[deckIndex]);
			hero.isFixedDatas = true;
			BattleActorInfo info = new BattleActorInfo(deckIndex, hero);
			ActorAlly ally = null;
			ActorAlly.createActorAlly(info, position, 0f, GameManager.getInstance.battleActorManager.m_parent.transform, (Actor actor) => ally = (ActorAlly)actor);
			return ally;
		}

		/// <summary>
		/// The castle's model asset holds the two meshes (own and enemy colours) that ActorCastle switches;
		/// the blank placeholder model gets them here.
		/// </summary>
		private static ActorCastle CreateEnemyCastle(Vector3 position)
		{
			GameObject model = (GameObject)Resources.Load("Prefabs/BattleActorSample/UnitC0003");
			model.GetComponent<ActorObjectInfo>().meshObjects = new[] { MeshChild(model, "Ally"), MeshChild(model, "Enemy") };

			BuildInfo build = BuildInfo.createBuildCastleInfo(ARMY.ENEMY, 1, "0002", Vector3.zero);
			ActorCastle castle = null;
			ActorCastle.createActorCastle(new BattleActorInfo(build), ARMY.ENEMY, position, null, GameManager.getInstance.battleActorManager.m_parent.transform, (Actor actor) => castle = (ActorCastle)actor);
			return castle;
		}

		private static GameObject MeshChild(GameObject model, string name)
		{
			var mesh = new GameObject(name, typeof(MeshRenderer));
			mesh.transform.SetParent(model.transform, false);
			return mesh;
		}

		[Fact]
		public void SquadGivenADestinationWalksThereAndReportsArrival()
		{
			StartBattleScene();
			ActorAlly ally = CreateAlly(1, Vector3.zero);
			Animator animator = ally.GetAnimator();
			var destination = new Vector3(0f, 0f, 6f);

			ally.setMove(null, destination);
			AllyFSMMove move = ScriptableObject.CreateInstance<AllyFSMMove>();
			SquadActorBaseFSM.setState(ally, animator, "Move");
			move.OnStateEnter(animator, default(AnimatorStateInfo), 0);
			bool arrived = Host.RunUntil(() =>
			{
				move.OnStateUpdate(animator, default(AnimatorStateInfo), 0);
				return !animator.GetBool("Move");
			}, 600);

			Assert.True(arrived);
			Assert.True(ally.isArrival);
			Assert.False(ally.isMoving);
			Assert.True(Vector3.Distance(destination, ally.transform.position) < 0.15f);
			Assert.True(animator.GetBool("Wait"));
			Assert.Equal("Wait", ally.animatorState);
		}

		[Fact]
		public void SoldierAttackLowersTheCastleByTheComputedDamageAndItsFallWinsTheBattle()
		{
			StartBattleScene();
			ActorCastle castle = CreateEnemyCastle(new Vector3(0f, 0f, 2f));
			ActorAlly ally = CreateAlly(1, Vector3.zero);
			Host.Run(1);
			ally.targetSystem.Search(ARMY.ENEMY);
			Assert.Same(castle, ally.targetSystem.target);

			int force = castle.actorInfo.nowForce;
			int damage = DamageCalculation.calucDamageNormalAttack(ally, castle);
			Assert.True(ally.attackAction.RunAttack());
			Assert.Equal(force - damage, castle.actorInfo.nowForce);
			Assert.False(castle.isDead);
			Assert.Equal(BATTLERESULT.NONE, ally.battleResult);

			castle.actorInfo.nowForce = damage;
			Assert.True(ally.attackAction.RunAttack());
			Assert.True(castle.isDead);
			Assert.Equal(3, GameManager.getInstance.battleManager.allyGetPoint);
			Assert.Equal(BATTLERESULT.WIN, ally.battleResult);
			Assert.Equal(BATTLERESULT.WIN, castle.battleResult);
			Assert.Equal(StateManager.BATTLESTATE.ENDBATTLE, GameManager.getInstance.state.battleState);
		}

		[Fact]
		public void SpawnAreaEdgesFaceEachArmysFront()
		{
			var length = new ActorLength();
			length.SetSpawnArea(new BattleGroundSetting.SpawnArea
			{
				unitID = "a001",
				positions = new[] { new Vector3(-5f, 0f, -20f), new Vector3(5f, 0f, -20f), new Vector3(5f, 0f, -10f), new Vector3(-5f, 0f, -10f) }
			});

			Assert.Equal(-10f, length.GetSpawnArea_UpZ(ARMY.ALLY));
			Assert.Equal(-20f, length.GetSpawnArea_DownZ(ARMY.ALLY));
			Assert.Equal(-5f, length.GetSpawnArea_LeftX(ARMY.ALLY));
			Assert.Equal(5f, length.GetSpawnArea_RightX(ARMY.ALLY));
			Assert.Equal(-20f, length.GetSpawnArea_UpZ(ARMY.ENEMY));
			Assert.Equal(-10f, length.GetSpawnArea_DownZ(ARMY.ENEMY));
			Assert.Equal(5f, length.GetSpawnArea_LeftX(ARMY.ENEMY));
			Assert.Equal(-5f, length.GetSpawnArea_RightX(ARMY.ENEMY));

			foreach (ARMY army in new[] { ARMY.ALLY, ARMY.ENEMY })
			{
				Assert.True(length.CheckSpawnArea_X(army, new Vector3(5f, 0f, 100f)));
				Assert.False(length.CheckSpawnArea_X(army, new Vector3(5.1f, 0f, -15f)));
				Assert.True(length.CheckSpawnArea_Z(army, new Vector3(100f, 0f, -20f)));
				Assert.False(length.CheckSpawnArea_Z(army, new Vector3(0f, 0f, -9f)));
			}
			Assert.True(length.CheckHitSpawnArea(new Vector3(-5f, 0f, -10f)));
			Assert.False(length.CheckHitSpawnArea(new Vector3(0f, 0f, -9f)));
			Assert.False(new ActorLength().CheckHitSpawnArea(Vector3.zero));
		}

		[Fact]
		public void SyncCommandHeaderCrossesAsBytes()
		{
			StartBattleScene();
			var command = new BattleSyncCommand((byte)BattleSyncCommand.SynEventCode.ReceiveSortieData, new SortieCommand(), 1234567890123L, true, 3, 2, 7, 41);

			var received = new BattleSyncCommandSenderHeader();
			received.DeSerializeData(command.header.GetHeaderBytes());

			Assert.Equal(BattleSyncCommand.SynEventCode.ReceiveSortieData, received.GetSyncEventCode());
			Assert.Equal(1234567890123L, received.senderUserId);
			Assert.Equal(3, received.photonSenderPlayerID);
			Assert.Equal(2, received.photonHostPlayerID);
			Assert.Equal(7, received.photonViewId);
			Assert.Equal(41, received.sendIndex);
			Assert.Equal(BattleSyncCommand.SynEventCode.Common, BattleSyncCommand.GetSynEventCode("NoSuchRpc"));
		}

		[Fact]
		public void PrologueSquadsAndSoldierModelsMatchTheMasterTables()
		{
			Engine.Reset();
			LoadTables("m_job.txt", "m_hero.txt", "m_enemy.txt", "m_enemy_set.txt");
			GameManager gm = GameManager.getInstance;
			var scriptable = new ScriptableDataManager();

			foreach (string episode in new[] { "EP_01000101", "EP_01000102" })
			{
				BattleSquadDatas.BattleSquadData squad = scriptable.GetBattleSquadData(episode);
				Assert.Equal(8, squad.squadDatas.Count);
				foreach (MasterCharacterInfo hero in squad.squadDatas)
				{
					MasterCharacterInfo master = gm.master.getCharacterInfo(hero.characterID);
					Assert.Equal(master.name1, hero.name1);
					Assert.Equal(master.type, hero.type);
				}
				AutoCommandDatas commands = scriptable.GetBattleAutoCommandDatas(episode);
				Assert.NotEmpty(commands.commands);
				Assert.Equal(-1, commands.GetCommandActionInGeneralChange());
			}
			foreach (JOBTYPE job in gm.master.dicJobInfo.Keys)
			{
				Assert.Equal(job, scriptable.GetSoldierModelSetting(job).jobType);
			}
			Assert.Null(scriptable.GetBattleSquadData(string.Empty));
		}
	}
}
