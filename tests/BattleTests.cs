/*
 * Runs battle code against hand-built inputs and against the repository's masterfiles tables.
 * MasterFiles finds the masterfiles folder on disk. LoadTables puts a new MasterGameInfo on the
 * GameManager singleton before parsing each named table into it, so tables from an earlier test
 * never carry over. The spawn-area test needs only an ActorLength. The sync test first resets the
 * engine and loads a one-scene world through Host. The prologue test resets, loads four tables,
 * then checks ScriptableDataManager's assets against them.
 */
using System;
using System.IO;
using Lambda;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The battle rules no job test reaches: the spawn areas seen from the enemy's side, the sync commands' header, the
	/// prologue's data assets against the master tables (the battles themselves: PrologueBattleTests, StoryBattleJobTests).
	/// </summary>
	[Collection("GameManager")]
	public class BattleTests
	{

		/// <summary>
		/// Walks from AppContext.BaseDirectory up toward the filesystem root and returns the first
		/// folder, the start folder included, that holds a masterfiles directory. Reaching the root
		/// without finding one throws DirectoryNotFoundException, which fails the test that asked.
		/// </summary>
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
			// Replacing the master first means only the named tables are present. Each file name
			// is also the table name handed to loadMaster.
			GameManager.getInstance.master = new MasterGameInfo();
			foreach (string table in tables)
			{
				MasterDataConverter.loadMaster(table, File.ReadAllText(Path.Combine(MasterFiles, table)));
			}
		}

		[Fact]
		public void SpawnAreaEdgesFaceEachArmysFront()
		{
			var length = new ActorLength();
			// The four corners span x from -5 to 5 and z from -20 to -10, a 10 by 10 square.
			length.SetSpawnArea(new BattleGroundSetting.SpawnArea
			{
				unitID = "a001",
				positions = new[] { new Vector3(-5f, 0f, -20f), new Vector3(5f, 0f, -20f), new Vector3(5f, 0f, -10f), new Vector3(-5f, 0f, -10f) }
			});

			// For ALLY, up is the largest z and left the smallest x. For ENEMY every edge is
			// mirrored (up -20, down -10, left 5, right -5), so the same square is read from the
			// opposite end.
			Assert.Equal(-10f, length.GetSpawnArea_UpZ(ARMY.ALLY));
			Assert.Equal(-20f, length.GetSpawnArea_DownZ(ARMY.ALLY));
			Assert.Equal(-5f, length.GetSpawnArea_LeftX(ARMY.ALLY));
			Assert.Equal(5f, length.GetSpawnArea_RightX(ARMY.ALLY));
			Assert.Equal(-20f, length.GetSpawnArea_UpZ(ARMY.ENEMY));
			Assert.Equal(-10f, length.GetSpawnArea_DownZ(ARMY.ENEMY));
			Assert.Equal(5f, length.GetSpawnArea_LeftX(ARMY.ENEMY));
			Assert.Equal(-5f, length.GetSpawnArea_RightX(ARMY.ENEMY));

			// Points on an edge count as inside (x 5, z -20), while 5.1 and -9 fall just outside.
			// The other coordinate (z 100, x 100) lies far outside the square, showing that each
			// check looks at one axis only. Both armies give the same answers, so the mirroring
			// touches only the edge getters.
			foreach (ARMY army in new[] { ARMY.ALLY, ARMY.ENEMY })
			{
				Assert.True(length.CheckSpawnArea_X(army, new Vector3(5f, 0f, 100f)));
				Assert.False(length.CheckSpawnArea_X(army, new Vector3(5.1f, 0f, -15f)));
				Assert.True(length.CheckSpawnArea_Z(army, new Vector3(100f, 0f, -20f)));
				Assert.False(length.CheckSpawnArea_Z(army, new Vector3(0f, 0f, -9f)));
			}
			// A corner point counts as a hit and a point 1 past the z edge does not. An
			// ActorLength that never got SetSpawnArea reports no hit rather than throwing.
			Assert.True(length.CheckHitSpawnArea(new Vector3(-5f, 0f, -10f)));
			Assert.False(length.CheckHitSpawnArea(new Vector3(0f, 0f, -9f)));
			Assert.False(new ActorLength().CheckHitSpawnArea(Vector3.zero));
		}

		[Fact]
		public void SyncCommandHeaderCrossesAsBytes()
		{
			// A battle scene whose BattleMain (the command's clock) does not start a battle.
			Engine.Reset();
			GameManager.getInstance.battleManager.battleType = BATTLETYPE.NONE;
			// Each tuple is object name, tag and components: Base carries BattleMain, and the
			// camera object is tagged MainCamera.
			Host.RegisterScene("BattleTest", ("Base", null, new[] { typeof(BattleMain) }), ("Main Camera", "MainCamera", new[] { typeof(Camera), typeof(CameraController) }));
			UnityEngine.SceneManagement.SceneManager.LoadScene("BattleTest");
			Host.Run(2);
			// After the sortie command come the sender user id, a flag, then 3, 2, 7 and 41. The
			// assertions expect these back as sender player, host player, view id and send index.
			// 1234567890123 is above the 32-bit limit of about 2.1 billion, so it only survives if
			// the header carries the user id as 64 bits.
			var command = new BattleSyncCommand((byte)BattleSyncCommand.SynEventCode.ReceiveSortieData, new SortieCommand(), 1234567890123L, true, 3, 2, 7, 41);

			var received = new BattleSyncCommandSenderHeader();
			// Only the header crosses: GetHeaderBytes turns it into bytes and a fresh header
			// parses them. A field dropped on either side would therefore show up as a default
			// value below.
			received.DeSerializeData(command.header.GetHeaderBytes());

			Assert.Equal(BattleSyncCommand.SynEventCode.ReceiveSortieData, received.GetSyncEventCode());
			Assert.Equal(1234567890123L, received.senderUserId);
			Assert.Equal(3, received.photonSenderPlayerID);
			Assert.Equal(2, received.photonHostPlayerID);
			Assert.Equal(7, received.photonViewId);
			Assert.Equal(41, received.sendIndex);
			// A name matching no known RPC falls back to the Common event code instead of
			// throwing.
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
				// Each prologue episode must ship eight squad members whose name and type equal
				// the hero row with the same characterID. An asset edited without its table, or
				// the reverse, fails here.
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
			// Every job type in the loaded job table needs a soldier model setting whose jobType
			// is the job asked for.
			foreach (JOBTYPE job in gm.master.dicJobInfo.Keys)
			{
				Assert.Equal(job, scriptable.GetSoldierModelSetting(job).jobType);
			}
			// An empty episode id finds no squad asset and gives null.
			Assert.Null(scriptable.GetBattleSquadData(string.Empty));
		}
	}
}
