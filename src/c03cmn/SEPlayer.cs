/*
 * Plays one sound effect for SEController, adding overlap, interval and random-choice settings to
 * SoundPlayer. The controller's queue sets a per-copy attenuation factor from ParallelAttenuate,
 * and AttenuateVolume hands it to SoundPlayer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace c03cmn
{
public class SEPlayer : SoundPlayer
{
	[Header("同時再生フェードアウト秒(0～0.5秒まで)")]
	[Range(0f, 0.5f)]
	public float LaterFeadOutSec = 0;
	
	[Header("同じ音が再び再生されるまでの秒数")]
	public float IntervalSec = 0;

	[Header("単独再生")]
	public bool IsPlayOneShot = false;

	[Header("同時再生制限数")]
	public List<float> ParallelAttenuate = new List<float>();

	[Header("後発優先")]
	public bool PreferenceLater = true;

	[Header("シングル")]
	public bool Single = true;

	[Header("ランダム設定")]
	public RandomSetting RandomSet = new RandomSetting();

	[HideInInspector]
	private int lastSelect = -1;

	private float attenuateVolume = 1f;


	/// <summary>
	/// A negative id with random enabled hands off to RandomPlay, which calls back with a chosen
	/// index. A player that prefers later sounds and is already sounding is Reset before playing
	/// again.
	/// </summary>
	public void PlayByOrder(Vector3 position, int id = -1)
	{
		if (id < 0 && this.RandomSet.IsRandom)
		{
			this.RandomPlay(position);
		}
		else
		{
			this.SetPosition(position);
			this.Setting(id);

			if (this.IsPlaying() && this.PreferenceLater)
			{
				this.Reset();
			}

			this.PlayByOrder();
		}
	}
	
	/// <summary>
	/// Smart random bumps a repeat to the next index, e.g. with three sub-sets, last 2 and a roll
	/// of 2, the pick becomes 0.
	/// </summary>
	public void RandomPlay(Vector3 position)
	{
		int select = UnityEngine.Random.Range(0, SubSetList.Count);
		if (RandomSet.IsSmartRandom && select == lastSelect)
		{
			select = (select + 1) % SubSetList.Count;
		}
		lastSelect = select;

		this.PlayByOrder(position, select);
	}

	public void PlayOneShot(Vector3 position, int id = -1)
	{
		// Skipped while the effective volume is 0, so muted one-shots never start.
		if (this.MasterVolume > 0)
		{	
			this.SetPosition(position);
			this.Setting(id);

			this.Reset();
			this.VolumeUpdate();
			this.audio.PlayOneShot(this.audio.clip);
		}
	}

	public void LaterFadeOutStop()
	{
		StartCoroutine(this.FadeOutStop(this.LaterFeadOutSec));
	}

	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}

	public void SetAttenuatePriority(int index)
	{
		// Indexes outside ParallelAttenuate are ignored, and the previous factor stays.
		if (index >= 0 && index < this.ParallelAttenuate.Count)
		{
			this.attenuateVolume = this.ParallelAttenuate[index];
		}
	}

	protected override float AttenuateVolume
	{
		get { return this.attenuateVolume; }
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	[Serializable]
	public class RandomSetting
	{
		[Header("ランダム再生有効")]
		public bool IsRandom = false;
		[Header("同じ音を繰り返し再生させない")]
		public bool IsSmartRandom = true;
	}
}
}
