/*
 * Plays one sound on this object's AudioSource for BGMController and SEController: play, pause,
 * stop, sub-set clips, volume, pitch and fades. Each frame the source's volume becomes the
 * player's own volume times MasterVolume (the chain up to SoundController) times AttenuateVolume.
 * A fade runs until it ends or a newer fade, a fresh play or a stop takes over; a stop puts the
 * volume back to its default, so a sound faded out plays again at its own volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace c03cmn
{
public class SoundPlayer : SoundObject
{
	[Header("音量")]
	[Range(0f, 1f)]
	public float DefaultVolume = 1f;

	[Header("ピッチ")]
	public float DefaultPitch = 1f;

	[Header("フェードイン秒")]
	public float FadeInSec = 1f;

	[Header("フェードアウト秒")]
	public float FadeOutSec = 1f;

	[Header("サブセット")]
	public List<AudioClip> SubSetList = new List<AudioClip>();

	private float volume = 1f;
	private float pitch = 1f;
	private bool isPause;
	private float playStartTime;
	private int fadeSerial;
	private AudioClip baseClip;

	protected virtual float AttenuateVolume
	{
		get { return 1f; }
	}

	/// <summary>Seconds since the current play started; a resume is not a new play.</summary>
	public float PlayTime
	{
		get { return Time.time - this.playStartTime; }
	}

	/// <summary>An id inside SubSetList picks that clip; any other (-1) the source's own clip.</summary>
	public void Setting(int id)
	{
		if (this.baseClip == null)
		{
			this.baseClip = this.audio.clip;
		}

		AudioClip clip = (id >= 0 && id < this.SubSetList.Count) ? this.SubSetList[id] : this.baseClip;
		if (this.audio.clip != clip)
		{
			this.audio.clip = clip;
		}
	}

	public void Play()
	{
		// A paused sound resumes where it was; otherwise a new play starts.
		if (!this.isPause)
		{
			++this.fadeSerial;
			this.playStartTime = Time.time;
		}
		this.isPause = false;
		this.audio.Play();
	}

	public void PlayByOrder()
	{
		++this.fadeSerial;
		this.isPause = false;
		this.playStartTime = Time.time;
		this.audio.Stop();
		this.audio.Play();
	}

	public void Pause()
	{
		if (this.IsPlaying())
		{
			this.audio.Pause();
			this.isPause = true;
		}
	}

	public void Stop()
	{
		++this.fadeSerial;
		this.isPause = false;
		this.audio.Stop();
		this.ResetVolume();
	}

	public void StopByOrder()
	{
		this.Stop();
	}

	public bool IsPlaying()
	{
		return this.audio.isPlaying;
	}

	public bool IsPause()
	{
		return this.isPause;
	}

	public bool IsStop()
	{
		return !this.IsPlaying() && !this.isPause;
	}

	public void SetVolume(float volume)
	{
		this.volume = volume;
	}

	public float GetVolume()
	{
		return this.volume;
	}

	public void ResetVolume()
	{
		this.volume = this.DefaultVolume;
	}

	public void SetPitch(float pitch)
	{
		this.pitch = pitch;
	}

	public void ResetPitch()
	{
		this.pitch = this.DefaultPitch;
	}

	public void Reset()
	{
		this.ResetVolume();
		this.ResetPitch();
	}

	public void VolumeUpdate()
	{
		this.audio.volume = this.volume * this.MasterVolume * this.AttenuateVolume;
		this.audio.pitch = this.pitch;
	}

	/// <summary>Plays unless playing, and raises the volume from 0 to DefaultVolume.</summary>
	public IEnumerator FadeIn()
	{
		return this.FadeIn(0f, this.DefaultVolume, this.FadeInSec);
	}

	public IEnumerator FadeIn(float startVolume, float targetVolume, float fadeSec)
	{
		if (!this.IsPlaying())
		{
			this.Play();
		}
		return this.Fading(startVolume, targetVolume, fadeSec, false);
	}

	/// <summary>Lowers the volume from the present one to 0 and keeps playing.</summary>
	public IEnumerator FadeOut()
	{
		return this.FadeOut(this.volume, 0f, this.FadeOutSec);
	}

	public IEnumerator FadeOut(float startVolume, float targetVolume, float fadeSec)
	{
		return this.Fading(startVolume, targetVolume, fadeSec, false);
	}

	public IEnumerator FadeOutStop()
	{
		return this.FadeOutStop(this.FadeOutSec);
	}

	public IEnumerator FadeOutStop(float fadeSec)
	{
		return this.Fading(this.volume, 0f, fadeSec, true);
	}

	private IEnumerator Fading(float startVolume, float targetVolume, float fadeSec, bool stop)
	{
		int serial = ++this.fadeSerial;

		for (float t = 0f; t < fadeSec; t += Time.deltaTime)
		{
			this.volume = Mathf.Lerp(startVolume, targetVolume, t / fadeSec);
			yield return null;

			if (serial != this.fadeSerial)
			{
				yield break;
			}
		}

		this.volume = targetVolume;
		if (stop)
		{
			this.Stop();
		}
	}

	protected virtual void Start()
	{
		this.Reset();
	}

	protected virtual void Update()
	{
		this.VolumeUpdate();
	}
}
}
