/*
 * On tap, pauses the named background music or stops the named sound effect, depending on type.
 */
using UnityEngine;

namespace velrera {
public class StopSoundButton : MonoBehaviour
{
	public string stopSoundName;

	public enum TYPE
	{
		BGM ,
		SE ,
	}
	public TYPE type = TYPE.BGM;

	// Tap.
	void OnTap()
	{
		// BGM の停止
		if( type == TYPE.BGM )
		{
			Sound.BGM.Pause( stopSoundName );
		}
		// SE の停止
		else
		{
			Sound.SE.StopByOrder( stopSoundName , -1 );
		}
	}
}
}
