/*
 * Routes mute requests to the BGM and SE controllers under velrera.Sound and hands application
 * pause events to whichever platform component sits on the same GameObject.
 */
using UnityEngine;

public	class	SoundEnvInterface	:	MonoBehaviour	{
	public	bool	GetBGMMute()	{	return	velrera.Sound.BGM.GetSystemMute();	}
	public	bool	GetSEMute()	{	return	velrera.Sound.SE.GetSystemMute();	}

	public	void	SoundBGMMute(bool	mute)	{	if	(velrera.Sound.BGM	!=	null)
																												velrera.Sound.BGM.SetSystemMute(mute);	}
	public	void	SoundSEMute(bool	mute)	{	if	(velrera.Sound.SE	!=	null)
																												velrera.Sound.SE.SetSystemMute(mute);	}
	public	void	SoundAllMute(bool	mute)	{	SoundBGMMute(mute);	SoundSEMute(mute);	}

		//	OnApplicationPause()	以降
	public	void					OnApplicationPauseAdd(bool	pause)	{
		// Only the iPhone and Android players forward the pause, and the matching platform
		// component is expected on this GameObject; other platforms return without effect.
		if	(Application.platform	==	RuntimePlatform.IPhonePlayer)	{
			gameObject.GetComponent<SoundEnvInterfaceIOS>().OnApplicationPauseAdd(pause);
		} else if	(Application.platform	==	RuntimePlatform.Android)	{
			gameObject.GetComponent<SoundEnvInterfaceAndroid>().OnApplicationPauseAdd(pause);
		}	//	if
	}
}
