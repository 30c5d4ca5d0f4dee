/*
 * Plays the Game scene frame by frame through Host and checks rail routes, point switching, train
 * speed, crane-brought waves, meetings between the player and enemies, items and stage changes
 * against the objects, counters and sounds they leave. Most tests start with Play; the others load
 * the scene themselves to inspect rails or enemies before play begins. Cell turns a Train's rail
 * position into an "x,y" string, so routes are compared as lists of cells. Spawn places an enemy
 * prefab on a chosen cell and entry side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using velrera;
using Xunit;
using Dir = velrera.RailManager.MapChipConnection;
using STATE = velrera.StateManager.STATE;
using Object = UnityEngine.Object;

namespace Tests
{
	// The Game scene's rail sets, waves, enemies, items and stage changes, as GamePrefabs builds them.
	public class GameTestsPrefabs : HostTest
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this runs before every one; tests assign
		/// the static StartStage, which would otherwise carry into the next test.
		/// </summary>
		public GameTestsPrefabs() { RailManager.resetStartStage(); }

		/// <summary>
		/// It looks the Player up again on each read, so it finds the Player of the scene loaded
		/// last.
		/// </summary>
		static Train Hero { get { return GameObject.Find("Player").GetComponent<Train>(); } }

		// Loads Game on a stage and level and runs it until the player is put down and play begins.
		static void Play(int stage = 0)
		{
			RailManager.StartStage = stage;
			Host.LoadScene("Game");
			Until(() => StateManager.Instance.getState() == STATE.PLAY_GAME, 600);
		}

		/// <summary>
		/// Only the cell is kept; the entry side, point and timer are dropped, so two positions in
		/// the same cell compare equal.
		/// </summary>
		static string Cell(Train t)
		{
			Dir d; int x, y; byte p; float timer;
			t.getPositionOnRail(out d, out x, out y, out p, out timer);
			return x + "," + y;
		}

		/// <summary>
		/// Taps the screen point where the main camera shows the object's origin.
		/// </summary>
		static void Tap(GameObject go) { Host.Tap(Camera.main.WorldToScreenPoint(go.transform.position)); }

		/// <summary>
		/// Cast works because Transform enumerates its direct children; names come in child order,
		/// which is why some asserts sort them.
		/// </summary>
		static string[] Children(GameObject go) { return go.transform.Cast<Transform>().Select(t => t.name).ToArray(); }

		// Puts an enemy on a rail once its Train has started (Start puts a reversed train back to its rail's end).
		static T Spawn<T>(string enemy, Dir enter, int x, int y, float timer) where T : Component
		{
			var go = (GameObject)Object.Instantiate(Resources.Load("velrera/Prefabs/Enemy/" + enemy));
			go.GetComponent<Train>().setPositionOnRail(enter, x, y, 255, timer);
			Host.Frame();
			go.GetComponent<Train>().setPositionOnRail(enter, x, y, 255, timer);
			return go.GetComponent<T>();
		}

		[Fact]
		public void G2_PlayerRunsCellToCellRoundTheCornerWithItsTrailAhead()
		{
			Play();
			Train hero = Hero;
			Assert.Equal(0f, hero.transform.eulerAngles.y, 1);
			var cells = new List<string> { Cell(hero) };
			// Only a change of cell is recorded, so each cell appears once in visit order. After
			// 1320 frames the path must run up column 1 from 1,6 to 1,1 and then right to 3,1,
			// with the yaw turned from 0 to 90 degrees at the corner.
			for (int i = 0; i < 1320; i++)
			{
				Host.Frame();
				if (Cell(hero) != cells.Last()) cells.Add(Cell(hero));
			}
			Assert.Equal(new[] { "1,6", "1,5", "1,4", "1,3", "1,2", "1,1", "2,1", "3,1" }, cells);
			Assert.Equal(90f, hero.transform.eulerAngles.y, 1);
			Assert.Equal(-0.8f, hero.transform.position.z, 2);
			// Trail pieces are matched to this train through mTargetTrain; after the right turn
			// all three must lie at a greater x than the player and show the renderer of their
			// first child.
			TrainTrail[] trail = Object.FindObjectsOfType<TrainTrail>().Where(t => t.mTargetTrain == hero).ToArray();
			Assert.Equal(3, trail.Length);
			Assert.All(trail, t => Assert.True(t.transform.position.x > hero.transform.position.x));
			Assert.All(trail, t => Assert.True(t.transform.GetChild(0).renderer.enabled));
		}

		// Where a train goes on from a rail that it enters from a side, after the rail's point was switched n times.
		[Theory]
		[InlineData(0, "CurveRail_1_1", Dir.Downward, 0, null, "2,1")]
		[InlineData(0, "CurveRail_1_1", Dir.Right, 0, null, "1,2")]
		[InlineData(0, "DiamondCrossingRail_4_4", Dir.Left, 0, null, "5,4")]
		[InlineData(0, "DiamondCrossingRail_4_4", Dir.Upward, 0, null, "4,5")]
		[InlineData(0, "RightPointRail_4_1", Dir.Left, 1, "ArrowR", "4,2")]
		[InlineData(0, "RightPointRail_4_1", Dir.Downward, 0, "ArrowS", "3,1")]
		[InlineData(0, "LeftPointRail_8_4", Dir.Downward, 1, "ArrowL", "7,4")]
		[InlineData(0, "LeftPointRail_8_4", Dir.Downward, 2, "ArrowS", "8,3")]
		[InlineData(0, "LeftPointRail_8_4", Dir.Upward, 1, "ArrowL", "8,5")]
		[InlineData(0, "LeftPointRail_4_8", Dir.Left, 1, "ArrowS", "5,8")]
		[InlineData(1, "YPointRail_4_1", Dir.Downward, 0, "ArrowL", "3,1")]
		[InlineData(1, "YPointRail_4_1", Dir.Downward, 1, "ArrowR", "5,1")]
		[InlineData(1, "YPointRail_4_1", Dir.Right, 1, "ArrowR", "4,2")]
		[InlineData(1, "YPointRail_4_8", Dir.Upward, 0, "ArrowL", "5,8")]
		[InlineData(1, "ThreePointRail_4_4", Dir.Downward, 1, "ArrowL", "3,4")]
		[InlineData(1, "ThreePointRail_4_4", Dir.Downward, 2, "ArrowR", "5,4")]
		[InlineData(1, "ThreePointRail_4_4", Dir.Downward, 3, "ArrowS", "4,3")]
		[InlineData(1, "ThreePointRail_4_4", Dir.Left, 0, "ArrowS", "4,5")]
		public void G2_G3_RailsLeadEachEntryToItsNextCell(int stage, string name, Dir enter, int switches, string arrow, string next)
		{
			RailManager.StartStage = stage;
			Host.LoadScene("Game");
			Host.Frame();
			Rail rail = Obj(name).GetComponent<Rail>();
			for (int i = 0; i < switches; i++) rail.changePointPublic();
			// One frame passes after the switches, and then exactly one child whose name starts
			// with Arrow must be the expected arrow; for example, LeftPointRail_8_4 shows ArrowL
			// after one switch and ArrowS after two.
			Host.Frame();
			if (arrow != null) Assert.Equal(new[] { arrow + "(Clone)" }, Children(rail.gameObject).Where(c => c.StartsWith("Arrow")));
			// Dir values are tested as bit flags: the entry counts as reversed when getReverse
			// includes its bit, and that flag then picks both the point id and the direction.
			bool reverse = (rail.getReverse() & enter) != 0;
			int dx, dy;
			rail.getNextRailDir(out dx, out dy, enter, rail.getPointID(enter, reverse), reverse);
			string[] at = name.Split('_');
			Assert.Equal(next, (int.Parse(at[1]) + dx) + "," + (int.Parse(at[2]) + dy));
		}

		[Fact]
		public void G2_SpeedChangeRunsOutAndGearSpeedScalesTheRun()
		{
			Play();
			Clear();
			var enemy = Spawn<Train>("BackEnemy", Dir.Upward, 8, 5, 3f);
			Host.Frames(2);
			// How far down its rail the enemy runs in half a second from the top of cell (8,5).
			Func<float> run = () =>
			{
				enemy.setPositionOnRail(Dir.Upward, 8, 5, 255, 3f);
				Seconds(0.5f);
				// The rail timer counts down, so 3 minus what is left is the distance run; at the
				// normal rate that is 0.5.
				return 3f - Get<float>(enemy, "mTimerOnCurrentRail");
			};
			Assert.Equal(0.5f, run(), 2);
			// Gear speed 2 doubles the run to 1.
			enemy.setGearSpeed(2f);
			Assert.Equal(1f, run(), 2);
			enemy.setGearSpeed(1f);
			// A change of 1 lasting 0.5 seconds gives rate 2 over the whole measured half second,
			// so the run is 1; a second later SpeedRate is back to 1.
			enemy.setSpeedChange(1f, 0.5f, true);
			Assert.Equal(1f, run(), 2);
			Seconds(1f);
			Assert.Equal(1f, Get<float>(enemy, "SpeedRate"), 3);
			// A lasting change of 2 gives rate 3 after a second, so half a second runs 1.5;
			// revertToDefaultSpeed brings the run back to 0.5.
			enemy.setSpeedChange(2f, float.PositiveInfinity, true);
			Seconds(1f);
			Assert.Equal(1.5f, run(), 2);
			enemy.revertToDefaultSpeed();
			Assert.Equal(0.5f, run(), 2);
		}

		[Fact]
		public void G3_TappingAPointSwitchesItsWayButALockedPointKeepsIt()
		{
			Play();
			GameObject locked = Obj("LeftPointRail_4_8");
			// The locked point's arrow uses the locked material, and tapping it leaves ArrowS and
			// plays no gear sound.
			Assert.Same(Resources.Load("velrera/Graphics/Materials/scr_material_locked_arrow"), locked.transform.GetChild(0).GetChild(0).renderer.material);
			Tap(locked);
			Assert.Equal(new[] { "ArrowS(Clone)" }, Children(locked));
			Assert.False(Sounding("foley_prop_gear_my_a_01"));

			// RightPointRail_1_4 lies on the player's first run up column 1. One tap turns ArrowS
			// into ArrowR with a different material, plays the gear sound and tints the floor tile
			// for that frame only.
			GameObject point = Obj("RightPointRail_1_4");
			Assert.Equal(new[] { "ArrowS(Clone)", "PointFloorTile(Clone)" }, Children(point).OrderBy(c => c));
			SpriteRenderer tile = point.GetComponentInChildren<SpriteRenderer>();
			Tap(point);
			Assert.Equal(new[] { "ArrowR(Clone)", "PointFloorTile(Clone)" }, Children(point).OrderBy(c => c));
			Assert.NotSame(locked.transform.GetChild(0).GetChild(0).renderer.material, point.transform.Cast<Transform>().First(t => t.name == "ArrowR(Clone)").GetChild(0).renderer.material);
			Assert.True(Sounding("foley_prop_gear_my_a_01"));
			Assert.Equal(new Color(1f, 0.9f, 0.5f, 1f), tile.color);
			Host.Frame();
			Assert.Equal(Color.white, tile.color);
			// With the point turned right, the player leaves column 1 at row 4 for 2,4, instead of
			// going on to 1,3 as in the G2 run.
			Until(() => Cell(Hero) == "2,4", 660);
		}

		[Fact]
		public void G5_FirstWaveRunsOnTheRailsTheNextComesByCraneWithANotifyArrow()
		{
			Play();
			// Stage 1 starts with a quota of 7, six enemies still to spawn and one on the rails;
			// that first enemy sits under the Weak1 object at ground height.
			Assert.Equal("7", Obj("DispLevelQuota").GetComponent<TextMesh>().text);
			Assert.Equal(6, Sys.leftSpawnEnemy);
			Assert.Equal(1, Sys.leftEnemy);
			WeakEnemy first = Object.FindObjectOfType<WeakEnemy>();
			Assert.Equal("Weak1(Clone)", first.transform.parent.parent.name);
			Assert.Equal(0f, first.transform.position.y);
			// Once the first enemy is destroyed, a BackEnemy appears within 10 frames, still high
			// above the rails, and one fewer enemy is left to spawn.
			Object.Destroy(first.gameObject);
			Until(() => Object.FindObjectOfType<BackEnemy>() != null, 10);
			BackEnemy back = Object.FindObjectOfType<BackEnemy>();
			Assert.Equal(5, Sys.leftSpawnEnemy);
			Assert.True(back.transform.position.y > 4f);
			Assert.NotNull(Obj("EnemyCatcher(Clone)"));
			// Tapping LeftPointRail_8_4 swaps ArrowNotifyS for ArrowNotifyL. When the enemy
			// reaches the ground, the catcher's Animator is in Release and the notify arrow is
			// gone.
			Until(() => Obj("ArrowNotifyS(Clone)") != null, 60);
			Tap(Obj("LeftPointRail_8_4"));
			Host.Frame();
			Assert.Null(Obj("ArrowNotifyS(Clone)"));
			Assert.NotNull(Obj("ArrowNotifyL(Clone)"));
			Until(() => back.transform.position.y == 0f, 240);
			Assert.Equal("Release", Obj("EnemyCatcher(Clone)").transform.GetChild(0).GetComponent<Animator>().state);
			Assert.Null(Obj("ArrowNotifyL(Clone)"));
			Assert.Equal(1, Sys.leftEnemy);
			Seconds(1f);
			Assert.Null(Obj("EnemyCatcher(Clone)"));
			// The catcher is gone a second after release, and with the point switched once the
			// enemy goes on to 7,4, as in the rail theory.
			Until(() => Cell(back.GetComponent<Train>()) == "7,4", 240);
		}

		[Fact]
		public void G5_CraneWaitsWhileThePlayerStandsOnTheSpawner()
		{
			Play();
			Object.Destroy(Object.FindObjectOfType<WeakEnemy>().gameObject);
			Train hero = Hero;
			// The player's Train is disabled while it sits at 8,4, so it stays on the spawner. For
			// six seconds the enemy hangs at height 1 with ArrowNotifyS shown, and it drops to 0
			// within half a second of the player moving back to 1,6.
			hero.setPositionOnRail(Dir.Downward, 8, 4, 255, 1.5f);
			hero.enabled = false;
			Until(() => Object.FindObjectOfType<BackEnemy>() != null, 10);
			BackEnemy back = Object.FindObjectOfType<BackEnemy>();
			Seconds(6f);
			Assert.Equal(1f, back.transform.position.y);
			Assert.NotNull(Obj("ArrowNotifyS(Clone)"));
			hero.setPositionOnRail(Dir.Downward, 1, 6, 255, 0f);
			Seconds(0.5f);
			Assert.Equal(0f, back.transform.position.y);
		}

		[Theory]
		[InlineData(0, "WeakEnemy(Clone)")]
		[InlineData(1, "WeakEnemyFast(Clone)")]
		[InlineData(2, "WeakEnemyFastest(Clone)")]
		[InlineData(3, "WeakEnemyFastest(Clone)")]
		public void G5_EnemyNamesGainFastByLevel(int level, string enemy)
		{
			// Only the level changes, and the stage stays as the constructor reset it; levels 2
			// and 3 give the same name.
			RailManager.StartLevel = level;
			Host.LoadScene("Game");
			Host.Frames(5);
			Assert.Equal(enemy, Object.FindObjectOfType<WeakEnemy>().name);
		}

		[Fact]
		public void G6_PlayerMeetingAWeakEnemyHeadOnBustsIt()
		{
			Play();
			Clear();
			// Placed at 1,5 and entered Upward, the enemy runs towards the player, who is coming
			// up from 1,6.
			var weak = Spawn<WeakEnemy>("WeakEnemy", Dir.Upward, 1, 5, 0.75f);
			Until(() => Sys.score == 1, 90);
			Assert.True(Sounding("impact_hit_m_w_e_01"));
			Seconds(0.5f);
			// Half a second after the hit the bust is counted once and no life is lost. The enemy
			// is thrown above height 1 and the counter text reads 1. Another 1.6 seconds later the
			// enemy is gone and one enemy is still left.
			Assert.Equal(1, Sys.bustedEnemyCount);
			Assert.Equal(3, Sys.leftLife);
			Assert.True(weak.transform.position.y > 1f);
			Assert.NotNull(Obj("AttackHitEffect(Clone)"));
			Assert.Equal("1", Obj("DispEnemyCount").GetComponent<TextMesh>().text);
			Seconds(1.6f);
			Assert.Null(Obj("WeakEnemy(Clone)"));
			Assert.Equal(1, Sys.leftEnemy);
		}

		// The player at (1,6) heads up; the enemy runs ahead of it (6), behind it (7) or towards it (5).
		[Theory]
		[InlineData("BackEnemy", 6, false, "hurt")]
		[InlineData("BackEnemy", 7, false, "turn")]
		[InlineData("BackEnemy", 5, false, "fly")]
		[InlineData("WeakEnemy", 7, false, "turn")]
		[InlineData("LeadEnemy", 5, false, "hurt")]
		[InlineData("LeadEnemy", 5, true, "fly")]
		public void G6_EnemyAngleRules(string enemy, int y, bool god, string outcome)
		{
			Play();
			Clear();
			if (god) GameObject.Find("Player").GetComponent<Player>().SetGod();
			// Enemies behind or ahead of the player are entered Downward, with timer 1.5 on cell 6
			// and 0.9 on cell 7. A hurt outcome costs one of the three lives, and a fly outcome
			// scores 1.
			var e = y == 5 ? Spawn<BaseEnemy>(enemy, Dir.Upward, 1, 5, 0.75f) : Spawn<BaseEnemy>(enemy, Dir.Downward, 1, y, y == 6 ? 1.5f : 0.9f);
			Seconds(1.5f);
			Assert.Equal(outcome == "hurt" ? 2 : 3, Sys.leftLife);
			Assert.Equal(outcome == "fly" ? 1 : 0, Sys.score);
			// A turned enemy must face -z and have run past z -5.6.
			if (outcome == "turn") Assert.True(e.transform.forward.z < -0.99f);
			if (outcome == "turn") Assert.True(e.transform.position.z < -5.6f);
		}

		[Fact]
		public void G6_EnemyRunningIntoAnotherFromBehindTurns()
		{
			Play();
			Clear();
			// Both WeakEnemies head the same way down column 8. Speeding the back one by 1 brings
			// it onto the front one, after which the back one faces -z, the front one still faces
			// +z, and nothing is scored.
			var front = Spawn<Train>("WeakEnemy", Dir.Downward, 8, 6, 1.5f);
			var back = Spawn<Train>("WeakEnemy", Dir.Downward, 8, 7, 1.5f);
			Host.Frame();
			back.setSpeedChange(1f, float.PositiveInfinity, true);
			Seconds(1.5f);
			Assert.True(back.transform.forward.z < -0.99f);
			Assert.True(front.transform.forward.z > 0.99f);
			Assert.Equal(0, Sys.score);
		}

		[Theory]
		[InlineData(2, "HealItem(Clone)")]
		[InlineData(3, "InvincibleItem(Clone)")]
		public void G8_CraneDropsAHealItemBelowThreeLivesElseAnInvincibleOne(int lives, string item)
		{
			Play();
			// With score 5, one more busted enemy is enough for an item to appear in the next
			// frame. The kind of item follows the lives, and the spawner's Animator shows Catch.
			Sys.leftLife = lives;
			Sys.score = 5;
			Sys.AddBustedEnemyCount(1);
			Host.Frame();
			Assert.NotNull(Obj(item));
			Assert.Equal("Catch", Obj("ItemSpawner").transform.GetChild(0).GetChild(0).GetComponent<Animator>().state);
		}

		[Fact]
		public void G8_TakingTheDroppedHealItemAddsALife()
		{
			Play();
			Sys.leftLife = 2;
			Sys.score = 5;
			Sys.AddBustedEnemyCount(1);
			// After a second the heal item is on the ground. The player reaches it within 300
			// frames, gains a third life, gets a HealEffect child, and the heart sound plays.
			Seconds(1f);
			Assert.Equal(0f, Obj("HealItem(Clone)").transform.position.y);
			Until(() => Sys.leftLife == 3, 300);
			Host.Frame();
			Assert.Null(Obj("HealItem(Clone)"));
			Assert.NotNull(GameObject.Find("Player").transform.FindChild("HealEffect(Clone)"));
			Assert.True(Sounding("item_use_heart_my_a_01"));
			// A further bust with three lives drops no invincible item in the next frame.
			Sys.AddBustedEnemyCount(1);
			Host.Frame();
			Assert.Null(Obj("InvincibleItem(Clone)"));
		}

		[Fact]
		public void G8_InvincibleItemRaisesTheGodButtonFlagOnceThenVanishes()
		{
			Play();
			// Two items lie at x 0.8, on z -4.8 and z -4.4. Within three frames the flag is up and
			// a gain object shows with no vanish object yet; after two seconds no InvincibleItem
			// clone is found and the vanish object is there.
			Object.Instantiate(Resources.Load("velrera/Prefabs/InvincibleItem"), new Vector3(0.8f, 0f, -4.8f), Quaternion.identity);
			Object.Instantiate(Resources.Load("velrera/Prefabs/InvincibleItem"), new Vector3(0.8f, 0f, -4.4f), Quaternion.identity);
			Host.Frames(3);
			Assert.True(Sys.isGodButton);
			Assert.NotNull(Obj("InvincibleItemGainObj(Clone)"));
			Assert.Null(Obj("InvincibleItemGainObj_Vanish(Clone)"));
			Seconds(2f);
			Assert.Null(Obj("InvincibleItem(Clone)"));
			Assert.NotNull(Obj("InvincibleItemGainObj_Vanish(Clone)"));
			Assert.True(Sounding("item_get_my_c_01"));
		}

		[Theory]
		[InlineData("Player", 2f)]
		[InlineData("WeakEnemy(Clone)", 1.8f)]
		public void G8_SpeedUpItemSpeedsUpWhateverTakesIt(string taker, float speed)
		{
			Play();
			Clear();
			// The taker is set on row 4: the player enters 5,4 from the Left, and a WeakEnemy
			// enters 7,4 from the Right. Two seconds later the target rate is 1 above the taker's
			// base (2 for the player, 1.8 for the enemy), and 3.5 seconds after that it is back to
			// base.
			if (taker == "Player") Hero.setPositionOnRail(Dir.Left, 5, 4, 255, 1.5f);
			else Spawn<Train>("WeakEnemy", Dir.Right, 7, 4, 1.5f);
			Train train = Obj(taker).GetComponent<Train>();
			Seconds(2f);
			Assert.Equal(speed, Get<float>(train, "TargetSpeedRate"), 3);
			Seconds(3.5f);
			Assert.Equal(speed - 1f, Get<float>(train, "TargetSpeedRate"), 3);
		}

		[Fact]
		public void G10_ClearingAStageLiftsThePlayerOntoTheNextRailSet()
		{
			Play();
			Clear();
			// Score 5, no enemies left and one more bust clear the stage in the next frame; before
			// that frame no invincible item exists.
			Sys.score = 5;
			Sys.leftEnemy = 0;
			Sys.AddBustedEnemyCount(1);
			Assert.Null(Obj("InvincibleItem(Clone)"));
			Host.Frame();
			Assert.Equal(STATE.MOVE_STAGE, StateManager.Instance.getState());
			Assert.True(Sounding("foley_prop_gong_my_a_01"));
			Assert.NotNull(Obj("ClackerEffect(Clone)"));
			// The change runs in order: the fade mask appears, then Stage2 replaces Stage1 with
			// the telop Stage:2, then play resumes without the mask.
			Until(() => Obj("FadeMask(Clone)") != null, 120);
			Until(() => Obj("Stage2(Clone)") != null, 120);
			Host.Frame();
			Assert.Null(Obj("Stage1(Clone)"));
			Assert.Equal("Stage:2", Obj("StageNumTelop(Clone)").GetComponent<TextMesh>().text);
			Until(() => StateManager.Instance.getState() == STATE.PLAY_GAME, 300);
			Assert.Null(Obj("FadeMask(Clone)"));
			// Stage 2 starts like stage 1, with the player at 1,6 on the ground and six enemies to
			// spawn, but the quota rises from 7 to 8; an invincible item appears a frame later.
			Assert.Equal("1,6", Cell(Hero));
			Assert.Equal(0f, Hero.transform.position.y);
			Assert.Equal(6, Sys.leftSpawnEnemy);
			Assert.Equal("8", Obj("DispLevelQuota").GetComponent<TextMesh>().text);
			Host.Frame();
			Assert.NotNull(Obj("InvincibleItem(Clone)"));
		}

		// The components that the start's prefabs place: the floating item over its shadow, the
		// clacker under the camera, the result's digits, and the grid line that removes itself.
		[Fact]
		public void PlacedComponentsDoTheirWorkThroughAnItemAStageClearAndAResult()
		{
			Play();
			Sys.leftLife = 2;
			Sys.score = 5;
			Sys.AddBustedEnemyCount(1);
			// A quarter second into the heal drop the item is still above height 1, with its
			// sprite offset 0.2 and turned 22.5 degrees, while the shadow lies flat at 0.01 in
			// world space.
			Seconds(0.25f);
			Transform item = Obj("HealItem(Clone)").transform;
			Transform sprite = item.FindChild("Sprite"), shadow = item.FindChild("Shadow");
			Assert.True(item.position.y > 1f);
			Assert.Equal(0.2f, sprite.localPosition.y, 2);
			Assert.Equal(22.5f, sprite.localEulerAngles.y, 1);
			Assert.Equal(0.01f, shadow.position.y, 4);
			Assert.Equal(90f, shadow.eulerAngles.x, 1);

			Clear();
			Sys.leftEnemy = 0;
			Host.Frames(3);
			// The stage-clear clacker hangs under Main Camera and draws on the Effect sorting
			// layer at order 10.
			GameObject clacker = Obj("ClackerEffect(Clone)");
			Assert.Equal("Main Camera", clacker.transform.parent.name);
			Renderer particles = clacker.GetComponentInChildren<ParticleSystem>().renderer;
			Assert.Equal("Effect", particles.sortingLayerName);
			Assert.Equal(10, particles.sortingOrder);

			Until(() => StateManager.Instance.getState() == STATE.PLAY_GAME, 600);
			Sys.score = 12;
			Sys.leftLife = 0;
			Host.Frames(3);
			// Losing the last life with score 12 shows the result digits lowest first, 2 then 1,
			// and the GridLine object is gone.
			Assert.Equal(new[] { "2", "1" }, Obj("ResultScore").transform.Cast<Transform>().Select(t => t.GetComponent<SpriteRenderer>().sprite.name));
			Assert.Null(Obj("GridLine"));
		}

		[Fact]
		public void G10_StagesLoopFromLoopStartStageOneLevelUp()
		{
			Play();
			RailManager rails = RailManager.Instance;
			var seen = new List<string>();
			Action next = () =>
			{
				rails.initNextStage();
				Host.Frame();
				// Each entry records the rail set, level, stage number, static start stage, static
				// start level and the player's cell.
				seen.Add(rails.getCurrentRailSet().name + " " + rails.getLevel() + " " + rails.getStageNum() + " " + RailManager.StartStage + " " + RailManager.StartLevel + " " + Cell(Hero));
			};
			next();
			next();
			rails.Debug_LevelUp();
			next();
			rails.Debug_StageJump(0);
			next();
			// Trace: two clears repeat Stage2, with level 0 then 1 and stage number 1 then 2. A
			// debug level-up and one more clear give level 2 at number 3. Jumping to stage 0 gives
			// Stage1 at number 2 with StartStage 0. The player restarts at 1,6 each time.
			Assert.Equal(new[]
			{
				"Stage2(Clone) 0 1 1 0 1,6",
				"Stage2(Clone) 1 2 1 1 1,6",
				"Stage2(Clone) 2 3 1 2 1,6",
				"Stage1(Clone) 2 2 0 2 1,6",
			}, seen);
			// After all the changes only one RailSet remains.
			Assert.Single(Object.FindObjectsOfType<RailSet>());
		}
	}
}
