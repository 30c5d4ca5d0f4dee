/*
 * Ties Android audio focus to the app lifecycle and to headphone events: focus is taken at Start
 * and on resume and released on pause, while unplugging or plugging headphones mutes or unmutes
 * all sound through SoundEnvInterface.
 */
using UnityEngine;

public	class	SoundEnvInterfaceAndroid	:	MonoBehaviour	{

	private	void							Start()	{
		AndroidInterface.SetAudioForcus();
	}

	public	void	OnApplicationPauseAdd(bool	pause)	{
		if	(Application.platform	!=	RuntimePlatform.Android)
			return;

		if	(pause)	{
			AndroidInterface.RestoreAudioForcus();
		}	else	{
			AndroidInterface.SetAudioForcus();
			GetComponent<AndroidInterface>().StartWait();
		}
	}

	public	void	OnHeadPhonePluggedOut()	{
		gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(true);
		GetComponent<AndroidInterface>().StartWait();
	}	// OnHeadPhonePluggedOut()

	public	void	OnHeadPhonePluggedIn()	{
		gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(false);
		GetComponent<AndroidInterface>().StartWait();
	}	// OnHeadPhonePluggedIn()

	public	void	OnVolumeButtonPressed()	{
		// A volume button press only unmutes, without calling StartWait.
		gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(false);
	}	// OnVolumeButtonPressed()

	private	void							OnDestroy()	{	AndroidInterface.DeleteJavaInstatns();
	}	//	OnDestroy()
}
