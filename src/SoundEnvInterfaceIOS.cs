/*
 * Polls the iOS audio state every frame and acts on changes: other music starting mutes BGM, its
 * stopping unmutes BGM, headphone insertion unmutes all sound and removal mutes it. A later OS
 * volume change also lifts that mute. Fresh MusicPlayerInterface readings are compared with the
 * previous frame's values kept in the *Old fields. OnApplicationPauseAdd mutes BGM on pause and,
 * on resume, lets WaitPauseTime take over Update for a few frames before BGM is restored.
 */
using UnityEngine;

public	class	SoundEnvInterfaceIOS	:	MonoBehaviour	{

	/// <summary>
	/// These baselines are read when the component is constructed, so a state already present at
	/// startup does not count as a change on the first Update.
	/// </summary>
	private	bool			isHeadPhoneInOld	=	MusicPlayerInterface.IsHeadPhonePlugged();
	private	float			osVolumeOld				=	MusicPlayerInterface.GetOSVolume();
	private	bool			isMusicPlayingOld	=	MusicPlayerInterface.IsMusicPlaying();

	private	const	float	volumeDelta					=	0.01f;
	private	const	float	pauseWaitFrame			=	15.0f;
					int		timerFrame;

	private	bool			isHeadPhonePluggedOut;
	private	bool			isHeadPhonePluggedIn;
	private	bool			isOSVolumeChanged;

	private	bool			isHomePauseReturn;											//	ホームボタン押下処理中
	private	bool			isHomePauseMute;												//	ホームボタン押下時のBGMミュート
	
	public	bool			IsOtherAppMusicOn()							{
			return	MusicPlayerInterface.IsMusicPlaying();
	}
	
	public	bool			IsHeadPhoneIn()													{
			return	MusicPlayerInterface.IsHeadPhonePlugged();
	}

	/// <summary>
	/// Read-and-clear: it returns the pending unplug flag once and resets it, so the volume check
	/// in Update can unmute at most once per unplug.
	/// </summary>
	private	bool			IsHeadPhonePluggedOut()									{
			bool	retB	=	isHeadPhonePluggedOut;
			if	(retB)	{	isHeadPhonePluggedOut	=	false;	}
			return	retB;
	}

	private	bool			IsHeadPhonePluggedIn()									{
			bool	retB	=	isHeadPhonePluggedIn;
							isHeadPhonePluggedIn	=	false;
			return	retB;
	}

	public	bool			IsOSVolumeChanged()											{
			bool	retB	=	isOSVolumeChanged;
							isOSVolumeChanged	=	false;
			return	retB;
	}

	private	void							Awake()	{
		// Keeps one instance across scenes: a second copy found at Awake destroys its own
		// GameObject.
		if	(FindObjectsOfType<SoundEnvInterfaceIOS>().Length	>=	2)	{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
	}	//	Awake()

	private	void							Start()	{
		if	(IsOtherAppMusicOn())
			gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(true);
	}	//	Start()

	private	void							Update()	{
		if	(Application.platform	!=	RuntimePlatform.IPhonePlayer)
			return;

		if	(isHomePauseReturn)	{
			WaitPauseTime();
			return;
		}

		bool	isHeadPhoneIn		=	MusicPlayerInterface.IsHeadPhonePlugged();
		float	osVolume				=	MusicPlayerInterface.GetOSVolume();
		bool	isMusicPlaying	=	MusicPlayerInterface.IsMusicPlaying();

		//	他アプリのサウンド監視(他アプリ起動時は自分のサウンドを消音)
		if	(isMusicPlaying	&&	!isMusicPlayingOld)	{
			gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(true);
			gameObject.GetComponent<SoundEnvInterface>().SoundSEMute(false);
			Debug.Log("Mute!!App");
		} else if	(!isMusicPlaying	&&	isMusicPlayingOld	&&	!isHeadPhonePluggedOut)	{
			//	ミュートをはずすのはサウンド消音中にヘッドフォンが抜かれていない場合
			gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(false);
			Debug.Log("MuteOff!!App");
		}	//	else if

		//	ヘッドフォン抜き差し監視
		if	(isHeadPhoneIn	&&	!isHeadPhoneInOld	&&	!isMusicPlaying)	{
			//	他アプリがサウンドを出している場合は抜き差し処理しない
			isHeadPhonePluggedIn	=	true;
			isHeadPhonePluggedOut	=	false;
			Debug.Log("HeadPhonePluggedIn!!");
			gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(false);
			// Each early return stores the current readings first, so the same change is not
			// detected again on the next frame.
			isHeadPhoneInOld	=	isHeadPhoneIn;
			osVolumeOld	=	osVolume;
			isMusicPlayingOld	=	isMusicPlaying;
			return;	// BGMプレーヤーが止まるので、ここで何らかの処理を入れると、ヘッドフォン刺した瞬間の音声が消えてしまう
		}	else if	(!isHeadPhoneIn	&&	isHeadPhoneInOld)	{
			isHeadPhonePluggedOut	=	true;
			Debug.Log("HeadPhonePluggedOut!!");
			gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(true);
			isHeadPhoneInOld	=	isHeadPhoneIn;
			osVolumeOld	=	osVolume;
			isMusicPlayingOld	=	isMusicPlaying;
			return;
		}

		//	ボリューム監視
		if	(Mathf.Abs(osVolume	-	osVolumeOld)	>	volumeDelta)	{
			isOSVolumeChanged	=	true;
			Debug.Log("VolumeChanged!!");
			// The unplug flag is consumed whenever the volume moves, even when other music keeps
			// the mute in place. For example, 0.50 to 0.52 exceeds volumeDelta and clears it.
			if	(IsHeadPhonePluggedOut()	&&	!isMusicPlaying)	{
				Debug.Log("Mute Off!!");
				gameObject.GetComponent<SoundEnvInterface>().SoundAllMute(false);
			}
		}

		isHeadPhoneInOld	=	isHeadPhoneIn;
		osVolumeOld	=	osVolume;
		isMusicPlayingOld	=	isMusicPlaying;
	}	//	Update()

	private	void					WaitPauseTime()	{
																		timerFrame++;
		if	(timerFrame	>	pauseWaitFrame)	{
			isHomePauseReturn	=	false;
			timerFrame	=	0;
			//	他アプリでミュートしてない場合元に戻す
			if	(!IsOtherAppMusicOn()	&&	!isHomePauseMute)
				gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(false);
		}
	}	//	WaitPauseTime()

	public	void	OnApplicationPauseAdd(bool	pause)	{
		if	(Application.platform	!=	RuntimePlatform.IPhonePlayer)
			return;
		
		if	(isHomePauseReturn)
			return;
		
		//	Home押してポーズ中はミュート
		if	(pause)	{
			// Remembers whether BGM was already muted, so that WaitPauseTime restores only what
			// the pause itself muted.
			isHomePauseMute	=	gameObject.GetComponent<SoundEnvInterface>().GetBGMMute();
			gameObject.GetComponent<SoundEnvInterface>().SoundBGMMute(true);
		}	else	{
			isHomePauseReturn	=	true;
		}
	}	// OnApplicationPauseAdd()
}
