/*
 * Base link in the volume chain: MasterVolume reads and writes through master up to the root,
 * returning 1 when unlinked. Setup links each direct child that has a SoundObject, then recurses.
 */
using UnityEngine;

namespace c03cmn
{
public class SoundObject : MonoBehaviour
{
	[HideInInspector]
	public SoundObject master;
	[HideInInspector]
	public int id;

	public virtual float MasterVolume
	{
		get { return (master) ? master.MasterVolume : 1f; }
		set { if (master) { master.MasterVolume = value; } }
	}

	public void Setup()
	{
		foreach (Transform seobj in this.transform)
		{
			SoundObject sObj = seobj.GetComponent<SoundObject>();

			if (sObj != null)
			{
				sObj.master = this;
				sObj.Setup();
			}
		}
	}
}	
}
