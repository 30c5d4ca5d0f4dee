using System;
using System.Collections.Generic;
using System.Linq;
using c03cmn;
using UnityEngine;
using velrera;
using Xunit;

namespace Tests
{
	// BGM and SE as the game calls them: Sound.BGM and Sound.SE on the scene's SoundManager.
	public class SoundTests : HostTest
	{
		const string Stage = "m01_stage_speaker_intro_loop_sus";
		const string PowerUp = "m02_powerUp_speaker";
		const string Gong = "foley_prop_gong_my_a_01";
		const string Item = "item_get_my_c_01";

		[Fact]
		public void BgmPlaysPausesAndStopsByName()
		{
			Load();
			Sound.BGM.Play(Stage);
			Assert.True(Sound.BGM.IsPlaying(Stage));
			Assert.False(Sound.BGM.IsPlaying(PowerUp));
			Host.Frames(30);
			Sound.BGM.Pause(Stage);
			Host.Frames(30);
			Assert.False(Sound.BGM.IsPlaying(Stage));
			Assert.True(Sound.BGM.IsPause(Stage));
			Assert.Equal(0.5f, Source(Stage).time, 2);
			Sound.BGM.Stop(Stage);
			Assert.True(Sound.BGM.IsStop(Stage));
			Assert.False(Sound.BGM.IsPause(Stage));
		}

		// FadeIn plays and raises the source to the player's volume; FadeOut lowers it to 0 and keeps playing.
		[Fact]
		public void BgmFadesInToItsVolumeAndOutStillPlaying()
		{
			Load();
			BGMPlayer player = Sound.BGM.GetBGMPlayer(PowerUp);
			player.DefaultVolume = 0.8f;
			Sound.BGM.FadeIn(PowerUp);
			Host.Frames(30);
			Assert.True(Sound.BGM.IsPlaying(PowerUp));
			Assert.InRange(Source(PowerUp).volume, 0.3f, 0.5f);
			Host.Frames((int)(player.FadeInSec * 60) + 2);
			Assert.Equal(0.8f, Source(PowerUp).volume, 4);
			Sound.BGM.FadeOut(PowerUp);
			Host.Frames((int)(player.FadeOutSec * 60) + 2);
			Assert.Equal(0f, Source(PowerUp).volume);
			Assert.True(Sound.BGM.IsPlaying(PowerUp));
		}

		// FadeOutStop lowers the volume while playing, then stops and puts the player's volume back.
		[Fact]
		public void SeFadeOutStopEndsStopped()
		{
			Load();
			SEPlayer player = Sound.SE.GetSEPlayer(Gong);
			player.FadeOutSec = 0.5f;
			Sound.SE.PlayByOrder(Gong, Vector3.zero);
			Sound.SE.FadeOutStop(Gong);
			Host.Frames(15);
			Assert.True(player.IsPlaying());
			Assert.InRange(Source(Gong).volume, 0.4f, 0.6f);
			Host.Frames(17);
			Assert.True(player.IsStop());
			Assert.Equal(player.DefaultVolume, player.GetVolume());
		}

		// Each mute silences its side down the chain at once, and lifting it gives the volume back.
		[Theory]
		[InlineData("BGM", true, false)]
		[InlineData("BGM system", true, false)]
		[InlineData("SE", false, true)]
		[InlineData("SE system", false, true)]
		[InlineData("all", true, true)]
		public void MuteSilencesThroughTheChain(string mute, bool bgm, bool se)
		{
			Load();
			Action<bool> set;
			switch (mute)
			{
				case "BGM": set = m => Sound.BGM.Mute = m; break;
				case "BGM system": set = Sound.BGM.SetSystemMute; break;
				case "SE": set = m => Sound.SE.Mute = m; break;
				case "SE system": set = Sound.SE.SetSystemMute; break;
				default: set = m => UnityEngine.Object.FindObjectOfType<SoundController>().Mute = m; break;
			}
			Sound.BGM.Play(Stage);
			Sound.SE.PlayByOrder(Gong, Vector3.zero);
			set(true);
			Host.Frame();
			Assert.Equal(bgm ? 0f : 1f, Source(Stage).volume);
			Assert.Equal(se ? 0f : 1f, Source(Gong).volume);
			set(false);
			Host.Frame();
			Assert.Equal(1f, Source(Stage).volume);
			Assert.Equal(1f, Source(Gong).volume);
		}

		// With IntervalSec a stopped SE plays, a playing one is not started again before that time has run; after it, it is.
		[Fact]
		public void SeReplayIsRefusedInsideItsInterval()
		{
			Load();
			SEPlayer player = Sound.SE.GetSEPlayer(Gong);
			player.IntervalSec = 0.5f;
			Assert.Equal(player.id, Sound.SE.PlayByOrder(Gong, Vector3.zero).ID);
			Host.Frames(20);
			Assert.Null(Sound.SE.PlayByOrder(Gong, Vector3.zero));
			Assert.Equal(20 / 60f, player.PlayTime, 3);
			Host.Frames(11);
			Assert.Equal(player.id, Sound.SE.PlayByOrder(Gong, Vector3.zero).ID);
			Assert.Equal(0f, player.PlayTime);
			Assert.True(player.IsPlaying());
		}

		// A one-shot layers its clip on the source without playing the source itself, and none starts muted.
		[Fact]
		public void OneShotsLayerAndNeedSound()
		{
			Load();
			SEPlayer player = Sound.SE.GetSEPlayer(Item);
			player.IsPlayOneShot = true;
			Assert.Null(Sound.SE.PlayByOrder(Item, Vector3.zero));
			Host.Frames(30);
			Sound.SE.PlayByOrder(Item, new Vector3(1f, 0f, 2f));
			Assert.Equal(2, Source(Item).Sounding().Count());
			Assert.False(player.IsPlaying());
			Assert.Equal(new Vector3(1f, 0f, 2f), player.transform.position);
			Host.Frames((int)((Source(Item).clip.length - 0.5f) * 60) + 2);
			Assert.Single(Source(Item).Sounding());
			Host.Frames(31);
			Assert.Empty(Source(Item).Sounding());
			Sound.SE.Mute = true;
			Sound.SE.PlayByOrder(Item, Vector3.zero);
			Assert.Empty(Source(Item).Sounding());
		}

		// Three copies taken in turn; the newest gets ParallelAttenuate[0], the one before [1]; once all sound,
		// the copy due next is cut ahead of time, and the fourth play takes it again.
		[Fact]
		public void ParallelQueueRotatesItsCopies()
		{
			Load(Parallel(false));
			SEPlayer[] copies = Sound.SE.GetSEPlayer("parallel").GetComponentsInChildren<SEPlayer>().Skip(1).ToArray();
			Assert.Equal(3, copies.Length);
			var played = new List<SEPlayer>();
			for (int i = 0; i < 4; i++)
			{
				int id = Sound.SE.PlayByOrder("parallel", Vector3.zero).ID;
				played.Add(copies.Single(c => c.id == id));
				Host.Frame();
				if (i != 2) continue;
				Assert.Equal(1f, played[2].audio.volume);
				Assert.Equal(0.5f, played[1].audio.volume);
				Assert.False(played[0].IsPlaying());
				Assert.True(played[1].IsPlaying());
			}
			Assert.Equal(3, played.Take(3).Distinct().Count());
			Assert.Same(played[0], played[3]);
		}

		// Single: a new copy cuts the one before, so only the newest sounds.
		[Fact]
		public void SingleParallelKeepsOnlyTheNewest()
		{
			Load(Parallel(true));
			SEPlayer[] copies = Sound.SE.GetSEPlayer("parallel").GetComponentsInChildren<SEPlayer>().Skip(1).ToArray();
			for (int i = 0; i < 3; i++)
			{
				Sound.SE.PlayByOrder("parallel", Vector3.zero);
				Host.Frame();
				Assert.Single(copies, c => c.IsPlaying());
			}
		}

		[Fact]
		public void SmartRandomNeverRepeatsASubSet()
		{
			Load();
			SEPlayer player = Sound.SE.GetSEPlayer(Gong);
			player.SubSetList = new List<AudioClip> { Clip("a"), Clip("b") };
			player.RandomSet.IsRandom = true;
			var heard = new List<string>();
			for (int i = 0; i < 20; i++)
			{
				Sound.SE.PlayByOrder(Gong, Vector3.zero);
				heard.Add(Source(Gong).clip.name);
			}
			for (int i = 1; i < heard.Count; i++) Assert.NotEqual(heard[i - 1], heard[i]);
		}

		[Fact]
		public void UnknownNameChangesNothing()
		{
			Load();
			Sound.BGM.Play(Stage);
			string[] sounding = Sounding();
			Sound.BGM.Play("nothing");
			Sound.BGM.Stop("nothing");
			Assert.False(Sound.BGM.IsPlaying("nothing"));
			Assert.Null(Sound.SE.PlayByOrder("nothing", Vector3.zero));
			Sound.SE.StopByOrder("nothing");
			Assert.Equal(-1f, Sound.SE.GetVolume("nothing", 0f));
			Assert.Null(Sound.SE.PlayParallel(Gong, Vector3.zero));
			Assert.True(Sound.BGM.IsPlaying(Stage));
			Assert.Equal(sounding, Sounding());
		}

		// A player with three parallel copies (attenuation 1, 0.5, 0.25), added under the SEManager before its Awake.
		static Action<Transform> Parallel(bool single)
		{
			return se =>
			{
				SEPlayer player = Player<SEPlayer>(se, "parallel");
				player.ParallelAttenuate = new List<float> { 1f, 0.5f, 0.25f };
				player.Single = single;
			};
		}

		// Loads the Title scene, whose SoundManager the game plays through; extra runs on its SEManager before anything wakes.
		static void Load(Action<Transform> extra = null)
		{
			if (extra != null) Host.AddScene("Title", () =>
			{
				TitleScene.Build();
				extra(UnityEngine.Object.FindObjectOfType<SEManager>().transform);
			});
			Host.LoadScene("Title");
			Host.Frame();
		}

		static T Player<T>(Transform parent, string name) where T : SoundPlayer
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = Clip(name);
			source.playOnAwake = false;
			return go.AddComponent<T>();
		}

		static AudioClip Clip(string name) { return AudioClip.Create(name, 88200, 1, 44100, false); }

		static string[] Sounding() { return UnityEngine.Object.FindObjectsOfType<AudioSource>().SelectMany(a => a.Sounding()).Select(c => c.name).ToArray(); }

		static AudioSource Source(string name) { return GameObject.Find(name).GetComponent<AudioSource>(); }
	}
}
