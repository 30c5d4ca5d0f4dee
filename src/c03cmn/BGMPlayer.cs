/*
 * Adds no behaviour to SoundPlayer; Start and Update just call the base.
 */
using UnityEngine;

namespace c03cmn
{
public class BGMPlayer : SoundPlayer
{
	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
}
}
