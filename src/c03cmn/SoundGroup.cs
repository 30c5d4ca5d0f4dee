/*
 * A volume bus: its children's volume is BassVolume times its own master's, or 0 when muted, and
 * Reset returns BassVolume to its value at Awake.
 */
using System;
using UnityEngine;

namespace c03cmn
{
public class SoundGroup : SoundObject
{
	[Tooltip("消音")]
	public bool Mute;

	private float DefaultVolume;

	[Range(0, 1)]
	[SerializeField]
	[Tooltip("バス音量")]
	private float BassVolume = 1.0f;

	public override float MasterVolume
	{
		get { return Mute ? 0f : BassVolume * master.MasterVolume; }
		set
		{
			this.BassVolume = Mathf.Clamp(value, 0f, 1f);
		}
	}

	public void Setup()
	{
		// Links every SoundObject below, at any depth, to this group.
		SoundObject[] dataList = GetComponentsInChildren<SoundObject>();
		foreach (var data in dataList)
		{
			if (!data.Equals(this))
			{
				data.master = this;
			}
		}
	}

	public void SetVolume(float volume)
	{
		this.BassVolume = volume;
	}

	public void Reset()
	{
		this.BassVolume = this.DefaultVolume;
	}

	void Awake()
	{
		this.DefaultVolume = this.BassVolume;
	}

	void Update()
	{
	}
}

}
