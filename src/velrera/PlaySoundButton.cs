/*
 * On tap, plays soundName either as background music or as a sound effect at this object's
 * position, depending on type.
 */
using UnityEngine;

namespace velrera {
public class PlaySoundButton : MonoBehaviour
{
	public string soundName;

	public enum TYPE
	{
		BGM ,
		SE ,
	}
	public TYPE type = TYPE.BGM;

	// Tap.
	void OnTap()
	{
		// BGM の再生
		if( type == TYPE.BGM )
		{
			Sound.BGM.Play( soundName );
		}
		// SE の再生
		else
		{
			Sound.SE.PlayByOrder( soundName , this.transform.position , -1 );
		}
	}
}
}
