/*
 * Loads the Game scene through Host and drives it frame by frame, checking how StateManager's
 * state, the Player's private mState, object positions, HUD texts and playing sounds respond to
 * taps, damage, app pauses and long frames. Load stops at the scene's start, so tests of the
 * opening sequence use it alone. Play then waits for PLAY_GAME and calls Clear before the test's
 * own steps. Taps go through the camera that draws the object, and private fields are read by name
 * with Get.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using velrera;
using Xunit;
using STATE = velrera.StateManager.STATE;

namespace Tests
{
	// The Game scene's own objects: start, lever, damage, god button, HUD, pause, result, frame skip.
	public class GameTestsScene : HostTest
	{
		/// <summary>
		/// Both are looked up on every use, never kept, so after a reload (as in the retry test)
		/// they reach the new scene's objects.
		/// </summary>
		static StateManager State { get { return StateManager.Instance; } }
		static Player Hero { get { return GameObject.Find("Player").GetComponent<Player>(); } }

		/// <summary>
		/// Resets RailManager's start stage before each load; G1 relies on it to find Stage1 as the
		/// current rail set.
		/// </summary>
		static void Load()
		{
			RailManager.resetStartStage();
			Host.LoadScene("Game");
		}

		// Plays from the start into PLAY_GAME, then clears the enemies and stops the waves (one
		// enemy left on the books keeps the stage from clearing).
		static void Play()
		{
			Load();
			Until(() => State.getState() == STATE.PLAY_GAME, 600);
			Clear();
		}

		// Touches the object where the camera that draws it shows it (UI on GUICamera).
		static void Tap(string name)
		{
			GameObject go = Obj(name);
			// Objects on the UI layer (5) are drawn by GUICamera, all others by the main camera;
			// the wrong camera would give a screen point where nothing is touched.
			Camera cam = go.layer == Shared.UI ? Obj("GUICamera").GetComponent<Camera>() : Camera.main;
			Host.Tap(cam.WorldToScreenPoint(go.transform.position));
		}

		/// <summary>
		/// mState is compared by its enum name, for example "LIE_DOWN" or "GOD".
		/// </summary>
		static string PlayerState() { return Get<object>(Hero, "mState").ToString(); }


		[Fact]
		public void G1_StartShowsReadyThenLowersThePlayerOntoTheFirstStage()
		{
			Load();
			// The 5 is set after the load, so its reset to 0 within the first frame shows that the
			// start clears the score.
			Sys.score = 5;
			Host.Frame();
			Assert.Equal(STATE.START, State.getState());
			Assert.NotNull(Obj("Ready(Clone)"));
			Assert.Equal(0, Sys.score);
			GameObject catcher = Obj("Catcher(Clone)");
			Assert.Equal("Default", catcher.transform.GetChild(0).GetComponent<Animator>().state);
			// While the catcher holds it, the player hangs at y 5; by CATCHER_UP it stands at y 0
			// and the catcher's animator has gone to Release.
			Assert.Equal(5f, Hero.transform.position.y, 3);
			Assert.True(Sounding("m01_stage_speaker_intro_loop_sus"));
			Assert.Equal("Stage1(Clone)", RailManager.Instance.getCurrentRailSet().name);

			Seconds(2.1f);
			Assert.Null(Obj("Ready(Clone)"));
			Assert.Equal(STATE.MOVE_STAGE, State.getState());
			Assert.Equal(StateManager.MOVE_STAGE_STATE.PUT_PLAYER, State.getMoveStageState());
			Until(() => State.getMoveStageState() == StateManager.MOVE_STAGE_STATE.CATCHER_UP, 60);
			Assert.Equal(0f, Hero.transform.position.y, 3);
			Assert.Equal("Release", catcher.transform.GetChild(0).GetComponent<Animator>().state);
			Until(() => State.getState() == STATE.PLAY_GAME, 120);
			Assert.Null(Obj("Catcher(Clone)"));
			Vector3 at = Hero.transform.position;
			Host.Frames(10);
			Assert.NotEqual(at, Hero.transform.position);
		}

		[Theory]
		[InlineData("Gear1", 0.5f, "foley_movement_lever_my_b_01")]
		[InlineData("Gear2", 0.75f, "foley_movement_lever_my_a_01")]
		[InlineData("Gear4", 1.5f, "foley_movement_lever_my_a_01")]
		[InlineData("Gear5", 2f, "foley_movement_lever_my_b_01")]
		public void G4_LeverGearSetsTheTrainSpeedAndPlaysItsSE(string gear, float rate, string se)
		{
			Play();
			// The factor is 1 before any tap; the data pair each gear with its factor, from Gear1
			// at 0.5 up to Gear5 at 2, and with one of the two lever sounds.
			Assert.Equal(1f, Get<float>(Hero.GetComponent<Train>(), "mGearSpeed"));
			Tap(gear);
			Assert.Equal(rate, Get<float>(Hero.GetComponent<Train>(), "mGearSpeed"), 3);
			Assert.Equal(Obj(gear).transform.position.x, Obj("Lever").transform.position.x, 3);
			Assert.True(Sounding(se));
		}

		[Fact]
		public void G4_LeverGuideShowsAfterThreeSecondsWithoutATouchInPlay()
		{
			Play();
			GameObject guide = GameObject.Find("MasterController").transform.FindChild("LeverGuide").gameObject;
			// At 2.9 seconds the guide is hidden and at 3.1 it shows, so it waits about three
			// untouched seconds; any gear tap hides it again.
			Seconds(2.9f);
			Assert.False(guide.activeSelf);
			Seconds(0.2f);
			Assert.True(guide.activeSelf);
			Tap("Gear3");
			Assert.False(guide.activeSelf);
		}

		[Fact]
		public void G7_DamageLaysThePlayerDownUntilItIsTouchedThenItBlinksInvincible()
		{
			Play();
			// Three lives become two: the lost icon, Life3, turns black while Life2 stays white.
			Hero.addDamage();
			Assert.Equal(2, Sys.leftLife);
			Assert.NotNull(Obj("LoseLifeEffect(Clone)"));
			Host.Frames(3);
			Assert.Equal(Color.black, Obj("Life3").GetComponent<SpriteRenderer>().color);
			Assert.Equal(Color.white, Obj("Life2").GetComponent<SpriteRenderer>().color);
			Until(() => PlayerState() == "LIE_DOWN", 30);
			Assert.True(Sounding("damage_voice_robot_w_a_01"));
			// The touch guide and its voice come only just after about three seconds of lying
			// down.
			Seconds(2.9f);
			Assert.Null(Obj("TapGuide(Clone)"));
			Until(() => Obj("TapGuide(Clone)") != null, 12);
			Assert.True(Sounding("voice_other_robot_touch_me_w_a_01"));

			Tap("Player");
			Assert.Equal("STAND_UP", PlayerState());
			Assert.Null(Obj("TapGuide(Clone)"));
			Seconds(0.3f);
			Assert.Equal("STAND_UP_GOD", PlayerState());
			Assert.True(Hero.isInvincible());
			GameObject model = Hero.chrPlayer.transform.GetChild(0).gameObject;
			// The model blinks by switching active on each frame while invincible.
			bool shown = model.activeSelf;
			Host.Frame();
			Assert.NotEqual(shown, model.activeSelf);
			// Damage while STAND_UP_GOD takes no life, so leftLife stays 2.
			Hero.addDamage();
			Assert.Equal(2, Sys.leftLife);
			Seconds(2.1f);
			Assert.Equal("MOVE", PlayerState());
			Assert.False(Hero.isInvincible());
			Assert.True(model.activeSelf);
		}

		[Fact]
		public void G7_TheLastLifeKillsThePlayerAndEndsInResult()
		{
			Play();
			Sys.leftLife = 1;
			Hero.addDamage();
			// With one life left the damage shows no LoseLifeEffect and goes straight to RESULT on
			// the next frame, with DEATH by 0.4 seconds.
			Assert.Null(Obj("LoseLifeEffect(Clone)"));
			Host.Frame();
			Assert.Equal(STATE.RESULT, State.getState());
			Seconds(0.4f);
			Assert.Equal("DEATH", PlayerState());
			Assert.NotNull(Obj("PlayerDeadEffect(Clone)"));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResultManager>());
		}

		[Fact]
		public void G9_GodButtonRisesOnTheFlagAndMakesThePlayerGodForGodTime()
		{
			Load();
			// The cover opens by coverX from where it lies, and closes back there.
			Obj("CoverSprite").transform.localPosition = new Vector3(5.5f, 0.5f, 0f);
			Until(() => State.getState() == STATE.PLAY_GAME, 600);
			Clear();
			Sys.isGodButton = true;
			Until(() => Sounding("foley_prop_switch_tower_my_a_01"), 90);
			// From 5.5 to 7: the cover has opened by 1.5 when the switch sound starts.
			Assert.Equal(7f, Obj("CoverSprite").transform.localPosition.x, 3);
			Seconds(0.6f);
			Assert.Equal(0f, Obj("GodButton").transform.localPosition.y, 3);

			Tap("GodButton");
			Host.Frame();
			Assert.Equal("GOD", PlayerState());
			Assert.True(Hero.isInvincible());
			Assert.False(Sys.isGodButton);
			Assert.True(Hero.godObj.transform.GetChild(0).gameObject.activeSelf);
			Assert.True(Sounding("m02_powerUp_speaker"));
			Hero.addDamage();
			// In GOD the damage takes no life, so leftLife stays 3.
			Assert.Equal(3, Sys.leftLife);
			Seconds(1f);
			// One second after the tap the button has sunk back to y -1 and the cover has closed
			// to 5.5.
			Assert.Equal(-1f, Obj("GodButton").transform.localPosition.y, 3);
			Assert.Equal(5.5f, Obj("CoverSprite").transform.localPosition.x, 3);

			// About 10.2 seconds after the tap the player is back in MOVE and is no longer
			// invincible.
			Seconds(9.2f);
			Assert.Equal("MOVE", PlayerState());
			Assert.False(Hero.isInvincible());
			Assert.False(Hero.godObj.transform.GetChild(0).gameObject.activeSelf);
		}

		[Fact]
		public void G11_HudShowsScoreTimeLivesAndCounts()
		{
			Play();
			Sys.score = 7;
			Sys.leftTime = 59.5f;
			Sys.leftLife = 1;
			Sys.bustedEnemyCount = 4;
			Host.Frame();
			// A score of 7 shows as three spaced digits, and 59.5 seconds left shows as 059.
			Assert.Equal("0 0 7", Obj("DispScore").GetComponent<TextMesh>().text);
			Assert.StartsWith("Time :059", Obj("DispTime").GetComponent<TextMesh>().text);
			Assert.Equal(Color.white, Obj("Life1").GetComponent<SpriteRenderer>().color);
			Assert.Equal(Color.black, Obj("Life2").GetComponent<SpriteRenderer>().color);
			Assert.Equal("4", Obj("DispEnemyCount").GetComponent<TextMesh>().text);
			Assert.Equal(RailManager.Instance.getSpawnNum().ToString(), Obj("DispLevelQuota").GetComponent<TextMesh>().text);
			Sys.score = 42;
			Host.Frame();
			Transform digits = Obj("ScoreDisp").transform;
			// 42 gives two digit sprites, the ones digit first as child 0 and the tens digit
			// placed to its left.
			Assert.Equal(2, digits.childCount);
			Assert.Equal("2", digits.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
			Assert.Equal("4", digits.GetChild(1).GetComponent<SpriteRenderer>().sprite.name);
			Assert.True(digits.GetChild(1).position.x < digits.GetChild(0).position.x);
		}

		[Fact]
		public void G12_PauseButtonStopsTheGameAndBackButtonResumesIt()
		{
			Play();
			// "Button" is the pause button, the same one the no-pause test finds among the
			// PauseButtons.
			Tap("Button");
			Assert.Equal(STATE.PAUSE, State.getState());
			Assert.False(Hero.enabled);
			Assert.False(Hero.GetComponent<Train>().enabled);
			Vector3 at = Hero.transform.position;
			Seconds(0.6f);
			// Both Player and Train are disabled, so the position holds across 0.6 seconds.
			Assert.Equal(at, Hero.transform.position);
			Assert.Equal(-4.4f, Obj("PauseWindow").transform.position.y, 3);

			Tap("HelpButton");
			Seconds(0.4f);
			// The help panel stands at x 3.6 when open and at 11.6 when closed; the overlay under
			// GUICamera is active only while it is open.
			Assert.Equal(3.6f, Obj("HelpPanel").transform.position.x, 3);
			Assert.True(Obj("GUICamera").transform.GetChild(0).gameObject.activeSelf);
			Tap("HelpCloseButton");
			Seconds(0.4f);
			Assert.Equal(11.6f, Obj("HelpPanel").transform.position.x, 3);
			Assert.False(Obj("GUICamera").transform.GetChild(0).gameObject.activeSelf);
			Tap("WindowButton");
			Seconds(0.4f);
			Assert.True(Obj("Window").transform.position.y > -5.5f);
			Tap("WindowCloseButton");
			Seconds(0.4f);
			Assert.True(Obj("Window").transform.position.y < -13f);

			Tap("BackButton");
			Seconds(0.6f);
			Assert.Equal(STATE.PLAY_GAME, State.getState());
			Assert.Null(Obj("PauseWindow"));
			Assert.True(Hero.enabled);
			Host.Frames(5);
			Assert.NotEqual(at, Hero.transform.position);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void G12_NoPauseInResultOrAtNoLives(bool result)
		{
			Play();
			if (result) State.ChangeState(STATE.RESULT);
			else Sys.leftLife = 0;
			STATE before = State.getState();
			// OnTap is called directly, so only the button's own refusal in RESULT or at zero
			// lives is under test, not whether a tap reaches the button.
			UnityEngine.Object.FindObjectsOfType<PauseButton>().First(b => b.name == "Button").SendMessage("OnTap");
			Assert.Equal(before, State.getState());
			Assert.True(Hero.enabled);
		}

		// Retry on the result's popup stops the popup first, then fades and reloads Game.
		[Fact]
		public void T6_RetryFromTheResultStopsThePopupAndReloads()
		{
			Play();
			Sys.leftLife = 0;
			Until(() => Obj("Popup") != null, 900);
			Tap("RetryButton");
			// The popup is closed at once on the tap, before the fade and reload.
			Assert.False(submit.PopupWindow.Instance.IsPopupWindow());
			Until(() => State.getState() == STATE.START, 600);
			Assert.Null(UnityEngine.Object.FindObjectOfType<ResultManager>());
		}

		[Theory]
		[InlineData(STATE.PLAY_GAME, true)]
		[InlineData(STATE.START, false)]
		public void G12_GoingToTheBackgroundPausesOnlyDuringPlay(STATE at, bool pauses)
		{
			Load();
			Until(() => State.getState() == at, 600);
			Host.ApplicationPause(true);
			Host.Frame();
			// In PLAY_GAME, going to the background opens the pause window, and coming back does
			// not resume the game; in START neither step changes the state.
			Assert.Equal(pauses ? STATE.PAUSE : at, State.getState());
			Assert.Equal(pauses, Obj("PauseWindow") != null);
			Host.ApplicationPause(false);
			Host.Frame();
			Assert.Equal(pauses ? STATE.PAUSE : at, State.getState());
		}

		// A score of 12 after a saved high score of prior: its rank, the new record and the popups.
		[Theory]
		[InlineData(0, 0, true, true, "0 1 2 ")]
		[InlineData(20, 1, false, false, "0 2 0 ")]
		[InlineData(12, 1, false, true, "0 1 2 ")]
		public void G13_ResultRanksTheScoreAndOpensThePopups(int prior, int rank, bool newRecord, bool highPopup, string high)
		{
			// Score 12 against a prior score: with none, bob ranks 0 with a new record; against
			// 20, ace keeps rank 0 and the high score shows 20; against a tied 12, bob ranks 1
			// with no new record but still gets the high-score popup.
			if (prior > 0) Ranking.SetScore(prior, "ace");
			Ranking.SetMyName("bob");
			Play();
			Sys.score = 12;
			Sys.leftLife = 0;
			Host.Frames(3);
			ResultManager result = UnityEngine.Object.FindObjectOfType<ResultManager>();
			Assert.Equal(newRecord, result.newRecodeObj.activeSelf);
			Assert.Equal("Score : 0 1 2 ", result.scoreNumObj.GetComponent<TextMesh>().text);
			Assert.Equal("HighScore : " + high, result.highScoreNumObj.GetComponent<TextMesh>().text);
			Assert.Equal("Stage : 0 0 1 ", result.stageNumObj.GetComponent<TextMesh>().text);
			Assert.Equal("bob", Ranking.GetName(rank));
			Assert.Equal(12, Ranking.GetScore_Local(rank));
			Assert.True(Sounding("ui_telop_window_my_a_01"));
			Assert.Null(Obj("ButtonManager"));
			Seconds(0.35f);
			Assert.True(Sounding("j_result_speaker"));

			Until(() => Sounding("voice_male_kids_my_b_01"), 600);
			Assert.False(Hero.enabled);
			Assert.True(Obj("PopupWindow").transform.FindChild("Popup").gameObject.activeSelf);
			Assert.Equal(highPopup, Obj("PopupWindow").transform.FindChild("PopupHighScore").gameObject.activeSelf);
		}

		[Theory]
		[InlineData(STATE.PLAY_GAME, true)]
		[InlineData(STATE.START, false)]
		public void G14_FrameSkipPausesPlayUntilFramesComeBack(STATE at, bool pauses)
		{
			Load();
			Until(() => State.getState() == at, 600);
			// A 0.2 second frame exceeds FrameSkipManager's 0.1 threshold, so play is paused for
			// that frame only in PLAY_GAME; the next ordinary frame enables both again.
			Host.Frame(0.2f);
			Assert.Equal(!pauses, Hero.enabled);
			Assert.Equal(!pauses, State.enabled);
			Host.Frame();
			Assert.True(Hero.enabled);
			Assert.True(State.enabled);
		}
	}
}
