/*
 * Root of the volume chain: reports its clamped volume, or 0 when muted, without consulting any
 * master.
 */
using System;
using UnityEngine;

namespace c03cmn
{
public class SoundController : SoundObject
{
	[Tooltip("サウンド全消音")]
	public bool Mute;
	[Tooltip("デバッグ用ログ出力")]
	public bool DebugLog;

	[Range(0, 1)]
	[Tooltip("サウンド全体音量")]
	[SerializeField]
	private float masterVolume = 1.0f;
	
	public override float MasterVolume
	{
		get { return Mute ? 0f : this.masterVolume; }
		set
		{
			this.masterVolume = Mathf.Clamp(value, 0f, 1f);
		}
	}
}
}
