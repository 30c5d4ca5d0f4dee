using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using velrera;
using Xunit;
using Dir = velrera.RailManager.MapChipConnection;

namespace Tests
{
	// The rules that the jobs rest on: timers, the ranking, the rail geometry and SystemManager's lives and items.
	public class RulesTests : HostTest
	{
		// Each update adds 0.3 s to a 1 s timer (ping-pong takes it back down): "T" where Update reports time up, then timeRate after each update.
		[Theory]
		[InlineData(false, 0, "FFFTT", new[] { 0.3f, 0.6f, 0.9f, 1f, 1f })]
		[InlineData(false, 1, "FFFTF", new[] { 0.3f, 0.6f, 0.9f, 1f, 1f })]
		[InlineData(false, 2, "FFFTF", new[] { 0.3f, 0.6f, 0.9f, 1f, 0.3f })]
		[InlineData(false, 3, "FFFTF", new[] { 0.3f, 0.6f, 0.9f, 0.2f, 0.5f })]
		[InlineData(true, 0, "FFFTT", new[] { 0.3f, 0.6f, 0.9f, 1f, 1f })]
		[InlineData(true, 1, "FFFTF", new[] { 0.3f, 0.6f, 0.9f, 1f, 1f })]
		[InlineData(true, 2, "FFFTF", new[] { 0.3f, 0.6f, 0.9f, 1f, 0.3f })]
		[InlineData(true, 3, "FFFTF", new[] { 0.3f, 0.6f, 0.9f, 0.2f, 0.5f })]
		[InlineData(false, 4, "FFFTFFFTF", new[] { 0.3f, 0.6f, 0.9f, 1f, 0.7f, 0.4f, 0.1f, 0f, 0.3f })]
		[InlineData(true, 4, "FFFTFFFTF", new[] { 0.3f, 0.6f, 0.9f, 1f, 0.7f, 0.4f, 0.1f, 0f, 0.3f })]
		public void GameTimerModes(bool sub, int type, string ups, float[] rates)
		{
			Host.Frame(0.3f);
			dynamic timer = Timer(sub, 1f, type);
			for (int i = 0; i < ups.Length; i++)
			{
				Assert.Equal(ups[i] == 'T', (bool)timer.Update());
				Assert.Equal(rates[i], (float)timer.timeRate, 4);
				if (i == 0) Assert.Equal(0.3f, (float)timer.elapsedTime, 4);
			}
		}

		// A zero limit reports time up at once, ONE_SHOT only on its first update; Reset rearms it.
		[Theory]
		[InlineData(false, 0, "TTT")]
		[InlineData(false, 1, "TFF")]
		[InlineData(false, 2, "TTT")]
		[InlineData(true, 0, "TTT")]
		[InlineData(true, 1, "TFF")]
		[InlineData(true, 3, "TTT")]
		public void GameTimerZeroLimit(bool sub, int type, string ups)
		{
			dynamic timer = Timer(sub, 0f, type);
			foreach (char up in ups) Assert.Equal(up == 'T', (bool)timer.Update());
			timer.Reset();
			Assert.True((bool)timer.Update());
		}

		[Fact]
		public void SetScoreWithNameShiftsLowerRanksDown()
		{
			foreach (string s in new[] { "50 a", "30 b", "30 c", "5 d", "1 e" }) Ranking.SetScore(int.Parse(s.Split(' ')[0]), s.Split(' ')[1]);
			Ranking.SetScore(40, "new");
			Ranking.SetScore(0, "none");
			Assert.Equal(new[] { "50 a", "40 new", "30 b", "30 c", "5 d" }, Enumerable.Range(0, 5).Select(i => Ranking.GetScore_Local(i) + " " + Ranking.GetName(i)));
			Ranking.ResetRanking();
			Assert.Equal(new[] { "0 ", "0 ", "0 ", "0 ", "0 " }, Enumerable.Range(0, 5).Select(i => Ranking.GetScore_Local(i) + " " + Ranking.GetName(i)));
		}

		[Theory]
		[InlineData(60, 1)]
		[InlineData(45, 2)]
		[InlineData(40, 3)]
		[InlineData(10, 4)]
		[InlineData(0, 5)]
		public void GetRankIsFirstPlaceWithALowerScore(int score, int rank)
		{
			foreach (int s in new[] { 50, 40, 30 }) Ranking.SetScore(s, "a");
			Assert.Equal(rank, Ranking.GetRank(score));
		}

		[Fact]
		public void MyNameIsPlayerUntilSet()
		{
			Assert.Equal("Player", Ranking.GetMyName());
			Ranking.SetMyName("abc");
			Assert.Equal("abc", Ranking.GetMyName());
			Ranking.SetMyName("");
			Assert.Equal("Player", Ranking.GetMyName());
		}

		// A rail turned by quarters snaps to the 0.8 grid and rotates its connection and reverse flags with it.
		[Theory]
		[InlineData(typeof(StraightRail), 1, Dir.Left | Dir.Right, Dir.Right)]
		[InlineData(typeof(CurveRail), 0, Dir.Downward | Dir.Right, Dir.Right)]
		[InlineData(typeof(CurveRail), 1, Dir.Left | Dir.Downward, Dir.Downward)]
		[InlineData(typeof(CurveRail), -1, Dir.Upward | Dir.Right, Dir.Upward)]
		[InlineData(typeof(LeftPointRail), 2, Dir.Upward | Dir.Downward | Dir.Right, Dir.Downward | Dir.Right)]
		[InlineData(typeof(YPointRail), 1, Dir.Upward | Dir.Left | Dir.Downward, Dir.Upward | Dir.Downward)]
		[InlineData(typeof(DiamondCrossingRail), 3, Dir.All, Dir.Upward | Dir.Left)]
		public void RotatedRailTurnsItsFlags(Type type, int quarter, Dir connection, Dir reverse)
		{
			Rail rail = MakeRail(type, quarter, new Vector3(1.7f, 0.3f, -2.3f));
			Assert.Equal(connection, Get<Dir>(rail, "mConnection"));
			Assert.Equal(reverse, rail.getReverse());
			Assert.Same(rail, RailManager.Instance.getRail(2, 3));
		}

		// The cell a train goes to next from the side it entered by, reversed as Train decides it.
		[Theory]
		[InlineData(typeof(StraightRail), 0, Dir.Downward, 0, -1)]
		[InlineData(typeof(StraightRail), 0, Dir.Upward, 0, 1)]
		[InlineData(typeof(StraightRail), 1, Dir.Left, 1, 0)]
		[InlineData(typeof(CurveRail), 0, Dir.Downward, 1, 0)]
		[InlineData(typeof(CurveRail), 0, Dir.Right, 0, 1)]
		[InlineData(typeof(CurveRail), 1, Dir.Left, 0, 1)]
		[InlineData(typeof(CurveRail), 1, Dir.Downward, -1, 0)]
		[InlineData(typeof(CurveRail), 2, Dir.Upward, -1, 0)]
		public void NextCellFollowsTheRail(Type type, int quarter, Dir enter, int x, int y)
		{
			Rail rail = MakeRail(type, quarter, Vector3.zero);
			int dx, dy;
			rail.getNextRailDir(out dx, out dy, enter, 0, (rail.getReverse() & enter) != 0);
			Assert.Equal(new[] { x, y }, new[] { dx, dy });
		}

		// Entering a point from a branch side takes the way of that side; from the trunk, the point's own state.
		[Theory]
		[InlineData(typeof(LeftPointRail), 0, Dir.Upward, 0)]
		[InlineData(typeof(LeftPointRail), 0, Dir.Left, 1)]
		[InlineData(typeof(LeftPointRail), 0, Dir.Downward, 1)]
		[InlineData(typeof(LeftPointRail), 1, Dir.Right, 0)]
		[InlineData(typeof(LeftPointRail), 1, Dir.Upward, 1)]
		[InlineData(typeof(RightPointRail), 0, Dir.Upward, 0)]
		[InlineData(typeof(RightPointRail), 0, Dir.Right, 1)]
		[InlineData(typeof(YPointRail), 0, Dir.Left, 0)]
		[InlineData(typeof(YPointRail), 2, Dir.Left, 1)]
		[InlineData(typeof(YPointRail), 2, Dir.Upward, 1)]
		[InlineData(typeof(ThreePointRail), 0, Dir.Upward, 0)]
		[InlineData(typeof(ThreePointRail), 0, Dir.Left, 1)]
		[InlineData(typeof(ThreePointRail), 0, Dir.Right, 2)]
		[InlineData(typeof(ThreePointRail), 0, Dir.Downward, 2)]
		public void PointIdOfTheEnteredSide(Type type, int quarter, Dir enter, int id)
		{
			Rail rail = MakeRail(type, quarter, Vector3.zero, true);
			Assert.Equal(id, rail.getPointID(enter, (rail.getReverse() & enter) != 0));
		}

		[Fact]
		public void LivesStayWithinZeroAndMax()
		{
			var system = new GameObject("SystemManager").AddComponent<SystemManager>();
			system.SetInitLife(3);
			system.AddLife();
			Assert.Equal(3, system.leftLife);
			for (int i = 0; i < 4; i++) system.SubLife();
			Assert.Equal(0, system.leftLife);
			system.AddLife();
			Assert.Equal(1, system.leftLife);
			system.score = 1500;
			Assert.Equal(999, system.score);
		}

		// Scores 4, 5, 14, 15, ... passed in turn with enemies still about: "1" where an item is fed. The step to the
		// next feed grows by itemFeedRate and is capped at 20 below level 2, at 40 from it; few lives feed a heal.
		[Theory]
		[InlineData(0, 2, "0101010100", "HealItem(Clone)")]
		[InlineData(2, 3, "0101010001", "InvincibleItem(Clone)")]
		public void ItemsAreFedAsTheScoreGrows(int level, int lives, string fed, string item)
		{
			SystemManager system = Game(level);
			system.SetInitLife(lives);
			system.leftEnemy = 1;
			int[] scores = { 4, 5, 14, 15, 34, 35, 54, 55, 64, 65 };
			for (int i = 0; i < scores.Length; i++)
			{
				system.score = scores[i];
				system.AddBustedEnemyCount(1);
				Assert.Equal(fed[i] == '1' ? 1 : 0, Fed());
			}
			Assert.Equal(10, system.bustedEnemyCount);
			Assert.NotNull(GameObject.Find(item));
		}

		// With no enemy left the item waits for PutCarryOverItem, once; ResetItemCount starts the count again.
		[Fact]
		public void ItemCarriesOverWhenNoEnemyIsLeft()
		{
			SystemManager system = Game(0);
			system.SetInitLife(3);
			system.score = 5;
			system.AddBustedEnemyCount(1);
			Assert.Equal(0, Fed());
			system.PutCarryOverItem();
			Assert.Equal(1, Fed());
			system.PutCarryOverItem();
			Assert.Equal(0, Fed());
			system.leftSpawnEnemy = 2;
			system.AddBustedEnemyCount(1);
			Assert.Equal(0, Fed());
			system.ResetItemCount();
			system.AddBustedEnemyCount(1);
			Assert.Equal(1, Fed());
		}

		static object Timer(bool sub, float limit, int type)
		{
			if (sub) return new submit.GameTimer(limit, (submit.GameTimer.TYPE)type);
			return new velrera.GameTimer(limit, (velrera.GameTimer.TYPE)type);
		}

		static Rail MakeRail(Type type, int quarter, Vector3 position, bool pointOn = false)
		{
			if (RailManager.Instance == null) new GameObject("RailManager").AddComponent<RailManager>();
			var go = new GameObject(type.Name);
			go.transform.position = position;
			go.transform.rotation = Quaternion.Euler(0f, 90f * quarter, 0f);
			var rail = (Rail)go.AddComponent(type);
			if (pointOn) Set(rail, "DefaultPointState", type == typeof(ThreePointRail) ? (object)Dir.Right : true);
			rail.init();
			return rail;
		}

		// What the item feed needs of a game: the system, the rail manager's level, the sound the crane plays
		// and the item spawner (kept still: each test removes its crane, so that the next feed can come).
		static SystemManager Game(int level)
		{
			var system = new GameObject("SystemManager").AddComponent<SystemManager>();
			Set(new GameObject("RailManager").AddComponent<RailManager>(), "mLevel", level);
			var sound = new GameObject("SoundManager");
			sound.AddComponent<c03cmn.SoundController>();
			new GameObject("BGMManager").transform.parent = sound.transform;
			new GameObject("SEManager").transform.parent = sound.transform;
			sound.transform.GetChild(0).gameObject.AddComponent<BGMManager>();
			sound.transform.GetChild(1).gameObject.AddComponent<SEManager>();
			sound.AddComponent<SoundManager>();
			new GameObject("ItemSpawner").AddComponent<ItemSpawner>().enabled = false;
			Host.Frame();
			return system;
		}

		// The number of cranes the spawner sent since the last look; they are taken away.
		static int Fed()
		{
			Transform spawner = GameObject.Find("ItemSpawner").transform;
			int count = spawner.childCount;
			foreach (Transform crane in spawner) UnityEngine.Object.Destroy(crane.gameObject);
			Host.Frame();
			return count;
		}
	}
}
