/*
 * Finds the SoundEnvInterface once in Awake and forwards each application pause or resume to it,
 * if one exists.
 */
using UnityEngine;

namespace submit
{
	public class sub_OnAppPause : MonoBehaviour {
			
		private SoundEnvInterface mSoundEnvInterface;
		
		void Awake () {
			mSoundEnvInterface = FindObjectOfType<SoundEnvInterface>();
		}
		
		//　中断、復帰時
		void OnApplicationPause(bool pauseStatus) {
			if (mSoundEnvInterface) {
				mSoundEnvInterface.OnApplicationPauseAdd(pauseStatus);
			}
		}	
	}
}
