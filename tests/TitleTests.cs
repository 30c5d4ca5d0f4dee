/*
 * Drives the Title scene end to end through text commands: `Program.Execute` runs each command,
 * `Program.Show` returns a text snapshot of the scene, and `Host` sets the platform, loads scenes
 * and steps frames. Each test loads the scene, runs taps, waits and device events, then checks
 * menu states, panel positions, sprites, the saved ranking and name, and which sound clips are
 * audible. Checks depend on exact step counts, so a change to a fade, move or delay length shows
 * up here as a failing wait. Static device flags are shared by all tests, and the constructor
 * resets them before each one.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using velrera;
using Xunit;

namespace Tests
{
	// The Title scene as the start builds it, driven by the start's typed commands.
	public class TitleTests : HostTest
	{
		/// <summary>
		/// Clip names that `Heard` looks for in the snapshot: `Call` is the title's call voice, and
		/// `Touch` is the touch sound checked after the SE switch is turned back on.
		/// </summary>
		const string Call = "voice_other_robot_raily_w_a_01", Touch = "ui_touch_enter_my_h_01";

		/// <summary>
		/// xUnit builds a new instance for each test, so these resets run before every test and
		/// keep one test's device flags (such as `MusicPlaying = true`) out of the next.
		/// </summary>
		public TitleTests()
		{
			MusicPlayerInterface.HeadPhonePlugged = true;
			MusicPlayerInterface.OSVolume = 1f;
			MusicPlayerInterface.MusicPlaying = false;
			AndroidInterface.HasAudioFocus = false;
		}

		static void Load(RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
		{
			// The platform is set before the scene loads so that start-up code already sees the
			// iOS or Android path.
			Host.SetPlatform(platform);
			Host.LoadScene("Title");
			// Lets the scene's first frames run, so `Show` reports a started title instead of a
			// blank one.
			Run("wait 2");
		}

		static string Run(params string[] lines)
		{
			var output = new StringWriter();
			// `Execute` returning false for a command fails the test at that command; the
			// collected output is returned but most callers ignore it.
			foreach (string line in lines) Assert.True(Program.Execute(line, output));
			return output.ToString();
		}

		/// <summary>
		/// `First` throws if the snapshot has no `sounds:` line.
		/// </summary>
		static string Sounds() { return Program.Show().Split('\n').First(l => l.StartsWith("sounds:")); }
		/// <summary>
		/// A clip counts as heard only when a comma or the end of the line follows its name; an
		/// entry like `clip (silent),` matches neither, so muted tracks read as not heard.
		/// </summary>
		static bool Heard(string clip) { return Sounds().Contains(clip + ",") || Sounds().TrimEnd().EndsWith(clip); }
		static GameObject Find(string name) { return GameObject.Find(name); }
		static float Y(string name) { return Find(name).transform.position.y; }
		static string Sprite(string name) { return Find(name).GetComponent<SpriteRenderer>().sprite.name; }

		[Fact]
		public void T1_TitleStartsWithCallVoiceAndDemoRun()
		{
			Load();
			string show = Program.Show();
			Assert.StartsWith("scene: Title  title: INIT  state: PLAY_GAME", show);
			Assert.True(Heard(Call));
			Assert.True(Heard("foley_movement_robot_walk_w_a_01_lp"));
			Assert.Contains("player: (1,0)", show);
			Run("wait 200");
			Assert.Contains("player: (2,0)", Program.Show());
			// Together with the earlier wait 200 this makes 1460 steps after load, which brings
			// the demo player back to (1,0).
			Run("wait 1260");	// 8 cells of 3 s each: round the loop and back on the first
			Assert.Contains("player: (1,0)", Program.Show());
			// The demo run must not cost the player a life.
			Assert.Equal(3, SystemManager.Instance.leftLife);
		}

		// A reload through the Fade: the Fade and the managers outlive it, all sound stops, the
		// new title calls only once the fade-out passes 5%, and the start stage is reset.
		[Fact]
		public void T1_T6_ReloadCallsTitleOnceFadeOutPasses5Percent()
		{
			Load();
			// With `reloadScene` set, the start button reloads Title instead of going to Game.
			Find("StartButton").GetComponent<SceneChangeButton>().reloadScene = true;
			RailManager.StartStage = 2;
			TitleManager first = TitleManager.Instance;
			SystemManager system = SystemManager.Instance;
			Run("tap StartButton");
			// The start stage is reset by the tap itself, before any fade.
			Assert.Equal(0, RailManager.StartStage);
			Fade fade = Find("Fade(Clone)").GetComponent<Fade>();
			Assert.Equal(Fade.STATE.FADE_IN, fade.getState());
			Run("tap RankingButton");	// the fade's collider takes the tap
			Assert.Equal(TitleManager.STATE.INIT, TitleManager.Instance.getState());
			// Capped at 40 frames so a fade that never leaves `FADE_IN` fails the next assert
			// instead of hanging the test.
			for (int i = 0; i < 40 && fade.getState() == Fade.STATE.FADE_IN; i++) Host.Frame();
			Assert.Equal(Fade.STATE.FADE_OUT, fade.getState());
			Assert.False(Heard(Call));
			Assert.False(Heard("foley_movement_robot_walk_w_a_01_lp"));
			// One frame into the fade-out the new `TitleManager` already exists, but the rate is
			// still under 0.05, so the call voice must not play yet; the frame after that it does.
			Host.Frame();
			Assert.NotSame(first, Object.FindObjectOfType<TitleManager>());
			Assert.True(fade.getRate() < 0.05f);
			Assert.False(Heard(Call));
			Host.Frame();
			Assert.True(Heard(Call));
			Run("wait 30");
			Assert.Equal(Fade.STATE.NONE, fade.getState());
			// The same `Fade` object survives the reload, and the reloaded scene adds no second
			// copy of any manager.
			Assert.Same(fade, Find("Fade(Clone)").GetComponent<Fade>());
			Assert.Same(system, Object.FindObjectsOfType<SystemManager>().Single());
			Assert.Single(Object.FindObjectsOfType<SoundManager>());
			Assert.Single(Object.FindObjectsOfType<SoundEnvInterface>());
		}

		[Fact]
		public void T6_StartButtonFadesToGame()
		{
			Load();
			// 40 steps cover the fade and the load of Game.
			Run("tap StartButton", "wait 40");
			Assert.Equal("Game", Application.loadedLevelName);
			Assert.NotNull(Find("Fade(Clone)"));
			Assert.Null(Object.FindObjectOfType<TitleManager>());
			Assert.False(Heard(Call));
		}

		// Opening a panel slides INIT up (then hides it) and the panel down, lights its button and
		// shows the overlay for Help and Credit; the same button again goes back to INIT.
		[Theory]
		[InlineData("RankingButton", TitleManager.STATE.RANKING, "RankingPanel", "RankingButton")]
		[InlineData("HelpButton", TitleManager.STATE.HELP, "HelpPanel", "HelpButton")]
		[InlineData("CreditButton", TitleManager.STATE.CREDIT, "CreditPanel", null)]
		public void T2_MenuButtonOpensAndClosesItsPanel(string button, TitleManager.STATE state, string panel, string lit)
		{
			Load();
			// The overlay is the main camera's first child.
			GameObject init = Find("InitPanel"), overlay = Camera.main.transform.GetChild(0).gameObject;
			// After 8 steps the move is half done: `InitPanel` is between 0 and 10 and the target
			// panel has not left 10.
			Run("tap " + button, "wait 8");
			Assert.Equal(TitleManager.STATE.MOVE, TitleManager.Instance.getState());
			Assert.True(Y("InitPanel") > 0f && Y("InitPanel") < 10f);
			Assert.Equal(10f, Y(panel));
			Run("wait 30");
			Assert.Equal(state, TitleManager.Instance.getState());
			// Compared to 3 decimals because the slide ends on a computed position.
			Assert.Equal(0f, Y(panel), 3);
			Assert.False(init.activeSelf);
			// Help and Credit show the overlay; Ranking does not.
			Assert.Equal(state != TitleManager.STATE.RANKING, overlay.activeSelf);
			// For Credit `lit` is null, so no button lights; the option button stays base in every
			// case here.
			foreach (string b in new[] { "RankingButton", "OptionButton", "HelpButton" })
				Assert.Equal(b == lit ? "button_light" : "button_base", Find(b).renderer.material.name);
			Run("tap " + button, "wait 40");
			Assert.Equal(TitleManager.STATE.INIT, TitleManager.Instance.getState());
			Assert.True(init.activeSelf);
			Assert.Equal(0f, Y("InitPanel"), 3);
			Assert.Equal(10f, Y(panel), 3);
			Assert.False(overlay.activeSelf);
			Assert.Equal("button_base", Find("RankingButton").renderer.material.name);
		}

		[Fact]
		public void T2_PanelToPanelAndTapsIgnoredWhileMovingOrTyping()
		{
			Load();
			GameObject init = Find("InitPanel");
			// The option tap arrives while the state is `MOVE`, so it is dropped and the menu ends
			// on Help.
			Run("tap HelpButton", "tap OptionButton", "wait 40");	// the second tap comes mid-move
			Assert.Equal(TitleManager.STATE.HELP, TitleManager.Instance.getState());
			// Tapping another menu button while a panel is open swaps panels directly: Help
			// returns to 10, Option comes to 0, and `InitPanel` stays hidden.
			Run("tap OptionButton", "wait 40");
			Assert.Equal(TitleManager.STATE.OPTION, TitleManager.Instance.getState());
			Assert.Equal(10f, Y("HelpPanel"), 3);
			Assert.Equal(0f, Y("OptionPanel"), 3);
			Assert.False(init.activeSelf);
			Assert.False(Camera.main.transform.GetChild(0).gameObject.activeSelf);
			// Closes Option, starts name input, then taps Ranking; the tap is ignored while
			// typing, so the state stays `INIT`.
			Run("tap OptionButton", "wait 40", "tap NameInput", "tap RankingButton", "wait 40");
			Assert.Equal(TitleManager.STATE.INIT, TitleManager.Instance.getState());
			Assert.True(TitleManager.Instance.isNameInputing);
			// `enter` ends typing, after which the same tap opens Ranking.
			Run("enter", "tap RankingButton", "wait 40");
			Assert.False(TitleManager.Instance.isNameInputing);
			Assert.Equal(TitleManager.STATE.RANKING, TitleManager.Instance.getState());
		}

		[Fact]
		public void T3_RankingPanelListsSavedRanks()
		{
			// Saved before loading so the panel reads them; rows go from highest to lowest, and
			// the five slots pad with `none` and 0.
			Ranking.SetScore(7, "amy");
			Ranking.SetScore(42, "bob");
			Load();
			Run("tap RankingButton", "wait 40");
			string show = Program.Show();
			Assert.Contains("text DispRankingName: bob | amy | none | none | none", show);
			// Each score is shown as three space-separated digits, e.g. 42 as `0 4 2`.
			Assert.Contains("text DispRankingScore: 0 4 2 | 0 0 7 | 0 0 0 | 0 0 0 | 0 0 0", show);
		}

		// Typed text is cut, lowercased and stripped of spaces, and saved only when it is a-z0-9;
		// cancel restores the name from before, an empty name becomes "Player".
		[Theory]
		[InlineData("Bob 12", "enter", "bob12")]
		[InlineData("ab\u3000cd", "enter", "abcd")]
		[InlineData("abcdefghijk", "enter", "abcdefgh")]
		[InlineData("bob-1", "enter", "amy")]
		[InlineData("zed", "cancel", "amy")]
		[InlineData("", "enter", "Player")]
		public void T4_NameEntry(string typed, string finish, string saved)
		{
			// Gives a prior name so the reject and cancel cases have something to fall back to.
			Ranking.SetMyName("amy");
			Load();
			// Carriage returns are removed so the `\n` match works with either line ending.
			Assert.Contains("name: amy\n", Program.Show().Replace("\r", ""));
			Run("tap NameInput");
			Assert.Contains("keyboard: amy", Program.Show());
			Run("type " + typed, finish);
			Assert.Equal(saved, Ranking.GetMyName());
			Assert.Contains("name: " + saved + "\n", Program.Show().Replace("\r", ""));
			// Finishing in either way clears the typing flag and drops the keyboard.
			Assert.False(TitleManager.Instance.isNameInputing);
			Assert.Null(Find("NameInput").GetComponent<NameInput>().keyboard);
		}

		[Fact]
		public void T5_SoundSwitchesFlipBgmAndSe()
		{
			Load();
			// The screen point (150, 835) is the sound test's BGM play button, so a BGM track is
			// running for the switch to mute.
			Run("tap OptionButton", "wait 40", "tap 150 835");	// and the sound test's BGM
			Assert.Equal("bgm_on", Sprite("BGMSwitch"));
			Assert.Equal("se_on", Sprite("Icon"));
			Run("tap BGMSwitch");
			Assert.False(SystemManager.Instance.onBGM);
			// Turning the switch off mutes the BGM channel, and the push sprite changes to match
			// the off state.
			Assert.True(Sound.BGM.Mute);
			Assert.Equal("bgm_off", Sprite("BGMSwitch"));
			Assert.Equal("bgm_off_push", Find("BGMSwitch").GetComponent<ButtonBase>().pushSprite.name);
			// A muted track stays listed, marked silent.
			Assert.Contains("m01_stage_speaker_intro_loop_sus (silent)", Sounds());
			Run("wait 8", "tap BGMSwitch");	// after ButtonBase's 0.1 s delay
			Assert.True(SystemManager.Instance.onBGM);
			Assert.False(Sound.BGM.Mute);
			Assert.Equal("bgm_on", Sprite("BGMSwitch"));
			Assert.True(Heard("m01_stage_speaker_intro_loop_sus"));

			Run("tap SESwitch");
			// SE off mutes the SE channel, including the looping walk sound.
			Assert.False(SystemManager.Instance.onSE);
			Assert.True(Sound.SE.Mute);
			Assert.Equal("se_off", Sprite("Icon"));
			Assert.Contains("foley_movement_robot_walk_w_a_01_lp (silent)", Sounds());
			Run("wait 70", "tap SESwitch");	// after ButtonBase3D's delay and the last touch SE
			Assert.True(SystemManager.Instance.onSE);
			Assert.False(Sound.SE.Mute);
			Assert.Equal("se_on", Sprite("Icon"));
			// The touch sound from the re-enabling tap is not heard yet after 2 steps.
			Run("wait 2");
			Assert.False(Heard(Touch));
			Run("wait 1");	// the fourth LateUpdate after the tap
			Assert.True(Heard(Touch));
		}

		// A scene after one where a switch was turned off shows it off from the start.
		[Fact]
		public void T5_SwitchesStartFromStoredFlags()
		{
			// Loaded without `Load`, so the flags are set before the scene's first step and the
			// switches are built from them.
			Host.LoadScene("Title");
			SystemManager.Instance.onBGM = SystemManager.Instance.onSE = false;
			Run("wait 1", "tap OptionButton", "wait 40", "tap BGMSwitch");
			Assert.Equal("se_off", Sprite("Icon"));
			// One tap turned BGM on, which shows it had started off.
			Assert.Equal("bgm_on", Sprite("BGMSwitch"));
			Assert.True(SystemManager.Instance.onBGM);
		}

		[Fact]
		public void S3_SoundButtonsAndSoundTest()
		{
			Load();
			Run("tap OptionButton", "wait 40", "tap PlayBGMButton");
			Assert.True(Heard("j_result_speaker"));
			Run("wait 8", "tap StopBGMButton");
			Assert.False(Heard("j_result_speaker"));
			// The stop button pauses the track rather than stopping it.
			Assert.True(Sound.BGM.IsPause("j_result_speaker"));
			Run("wait 8", "tap PlaySEButton");
			Assert.True(Heard("voice_male_kids_my_b_01"));
			Run("wait 8", "tap StopSEButton");
			Assert.False(Heard("voice_male_kids_my_b_01"));

			// The sound test's GUI buttons: BGM play, pause, stop; SE play, stop; BGM and SE mute.
			Run("tap 150 835");
			Assert.True(Heard("m01_stage_speaker_intro_loop_sus"));
			Run("tap 250 835");
			Assert.True(Sound.BGM.IsPause("m01_stage_speaker_intro_loop_sus"));
			// Play, then the third column's stop, leaves the track stopped rather than paused.
			Run("tap 150 835", "tap 350 835");
			Assert.True(Sound.BGM.IsStop("m01_stage_speaker_intro_loop_sus"));
			Run("tap 150 735");
			Assert.True(Heard("foley_prop_gong_my_a_01"));
			Run("tap 250 735");
			Assert.False(Heard("foley_prop_gong_my_a_01"));
			// Row 635 holds the mute buttons: BGM at x 150, SE at x 250.
			Run("tap 150 635", "tap 250 635");
			Assert.True(Sound.BGM.Mute);
			Assert.True(Sound.SE.Mute);
			Assert.Contains("foley_movement_robot_walk_w_a_01_lp (silent)", Sounds());
		}

		[Fact]
		public void S4_IosOtherMusicHeadphonesVolumeAndHomePause()
		{
			Load(RuntimePlatform.IPhonePlayer);
			// Another app's music mutes only the BGM at system level; SE stays audible.
			Run("tap 150 835", "othermusic on", "wait 1");
			Assert.True(Sound.BGM.GetSystemMute());
			Assert.False(Sound.SE.GetSystemMute());
			Assert.Contains("m01_stage_speaker_intro_loop_sus (silent)", Sounds());
			Run("othermusic off", "wait 1");
			Assert.False(Sound.BGM.GetSystemMute());
			Run("headphones out", "wait 1");
			Assert.True(Sound.BGM.GetSystemMute() && Sound.SE.GetSystemMute());
			Run("headphones in", "wait 1");
			Assert.False(Sound.BGM.GetSystemMute() || Sound.SE.GetSystemMute());
			// An OS volume change while unplugged lifts the plug-out mute on both channels.
			Run("headphones out", "wait 1", "osvolume 0.5", "wait 1");
			Assert.False(Sound.BGM.GetSystemMute() || Sound.SE.GetSystemMute());
			Run("background");
			Assert.True(Sound.BGM.GetSystemMute());
			// After returning to the foreground, BGM stays muted for 15 steps and unmutes on the
			// 16th.
			Run("foreground", "wait 15");
			Assert.True(Sound.BGM.GetSystemMute());
			Run("wait 1");
			Assert.False(Sound.BGM.GetSystemMute());
			Assert.True(Heard("m01_stage_speaker_intro_loop_sus"));
		}

		// Music of another app at start mutes the BGM until it stops; a home pause keeps a BGM
		// that was muted before it (here by a plug-out) muted after the return.
		[Fact]
		public void S4_IosMusicAtStartAndHomePauseOverMutedBgm()
		{
			// Set before the load so the scene starts with another app's music already playing.
			MusicPlayerInterface.MusicPlaying = true;
			Load(RuntimePlatform.IPhonePlayer);
			Assert.True(Sound.BGM.GetSystemMute());
			Run("othermusic off", "wait 1");
			Assert.False(Sound.BGM.GetSystemMute());
			// The plug-out mute set before the home pause still holds 20 steps after the return.
			Run("headphones out", "wait 1", "background", "foreground", "wait 20");
			Assert.True(Sound.BGM.GetSystemMute());
		}

		[Fact]
		public void S4_AndroidFocusHeadphonesAndVolumeButton()
		{
			Load(RuntimePlatform.Android);
			AndroidInterface env = Find("SoundEnvInterface").GetComponent<AndroidInterface>();
			// The constructor cleared the focus, so loading the scene must have requested it.
			Assert.True(AndroidInterface.HasAudioFocus);
			// These messages stand in for native callbacks sent to the `SoundEnvInterface` object.
			Run("send SoundEnvInterface OnHeadPhonePluggedOut");
			Assert.True(Sound.BGM.GetSystemMute() && Sound.SE.GetSystemMute());
			Assert.True(env.IsWaiting);
			Run("send SoundEnvInterface OnHeadPhonePluggedIn");
			Assert.False(Sound.BGM.GetSystemMute() || Sound.SE.GetSystemMute());
			// A volume button press after the plug-out lifts the mute and ends the waiting state.
			Run("send SoundEnvInterface OnHeadPhonePluggedOut", "wait 70", "send SoundEnvInterface OnVolumeButtonPressed");
			Assert.False(Sound.BGM.GetSystemMute() || Sound.SE.GetSystemMute());
			Assert.False(env.IsWaiting);
			// Audio focus is released on background and regained on foreground, which restarts the
			// waiting state without muting the BGM.
			Run("background");
			Assert.False(AndroidInterface.HasAudioFocus);
			Run("foreground");
			Assert.True(AndroidInterface.HasAudioFocus);
			Assert.True(env.IsWaiting);
			Assert.False(Sound.BGM.GetSystemMute());
		}
	}
}
