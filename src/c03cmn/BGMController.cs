/*
 * Keeps a name-keyed table of child BGMPlayers and a table of child SoundGroups, both filled in
 * Awake, and routes play, pause, stop, fade and volume calls to the player found by name. Every
 * lookup goes through OutIntroLoop; an unknown name logs an error, and the call then does nothing
 * or returns false. MasterVolume combines this controller's volume with the parent
 * SoundController's, and either mute flag forces it to zero. An editor context menu prepares child
 * objects with the components they need.
 */
using UnityEngine;
using System.Collections.Generic;

namespace c03cmn{
	public class BGMController : SoundObject {
	
		public string NameSpaceStr;

		[Tooltip("BGM消音")]
		public	bool	Mute;

		[SerializeField][Range(0.0f, 1.0f)]
		[Tooltip("BGM全体音量")]
		private float BGMVolume = 1.0f;

		/// <summary>
		/// Keyed by GameObject name; when two children share a name, the one found later overwrites
		/// the earlier entry.
		/// </summary>
		protected Dictionary<string, BGMPlayer> BGMTable = new Dictionary<string, BGMPlayer>();
		protected Dictionary<string, SoundGroup> BassGroupTable = new Dictionary<string, SoundGroup>();

		private	bool	SystemMute;
	
		[ContextMenu("AddComponentInChildren")]
		protected void AddComponentInChildren(){
			foreach (Transform child in transform) {
				SetComponent(child);
			}
		}

		/// <summary>
		/// Recursive. An object with an AudioSource becomes a silent, non-autoplaying BGMPlayer
		/// leaf and, if it has no clip, gets one loaded from a path built from NameSpaceStr and the
		/// object's name. An object without an AudioSource becomes a SoundGroup at full volume, and
		/// its children are processed the same way.
		/// </summary>
		protected void SetComponent(Transform bgmobj)
		{
			AudioSource aus = bgmobj.gameObject.GetComponent<AudioSource>();
			if(aus != null){
				aus.volume = 0;
				aus.playOnAwake = false;
				BGMPlayer bp = bgmobj.gameObject.GetComponent<BGMPlayer>();
				if(bp == null)
					bgmobj.gameObject.AddComponent<BGMPlayer>();
				
				if(aus.clip == null)
					aus.clip = (AudioClip) Resources.LoadAssetAtPath("Assets/"+NameSpaceStr +"/Sounds/BGM/"+ bgmobj.name +".wav", typeof(AudioClip));
			}else{
				SoundGroup bgm_group = bgmobj.gameObject.GetComponent<SoundGroup>();
				if(bgm_group == null){
					bgm_group = bgmobj.gameObject.AddComponent<SoundGroup>();
					bgm_group.SetVolume(1.0f);
				}
				foreach(Transform childbgmobj in bgmobj.transform)
					SetComponent(childbgmobj);
			}
		}

		public override float MasterVolume{
			// Example: BGMVolume 0.8 with a parent master volume of 0.5 gives 0.4. Mute or
			// SystemMute gives 0 and leaves BGMVolume unchanged.
			get{ return (Mute || SystemMute)?0:BGMVolume * master.MasterVolume;}
			// Setting clamps to 0..1, so 1.5 stores 1.0.
			set{BGMVolume = Mathf.Clamp(value, 0, 1.0f);}
		}

		/// <summary>
		/// SystemMute is the flag SoundEnvInterface toggles for OS-level events; it is kept apart
		/// from the inspector Mute so neither overwrites the other.
		/// </summary>
		public	void	SetSystemMute(bool m)	{	SystemMute	=	m;	}
		public	bool	GetSystemMute()				{	return	SystemMute;	}

		public BGMPlayer GetBGMPlayer(string name){
			BGMPlayer ret = null;
			if(OutIntroLoop(name, ref ret))
				return ret;
			return null;
		}


		/// <summary>
		/// 再生
		/// </summary>
		/// <param name="name">サウンド名</param>
		public void Play(string name){
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				// Setting(-1) is applied before PlayByOrder; the overload below passes the
				// caller's sub id instead.
				refBGM.Setting(-1);
				refBGM.PlayByOrder ();
			}
		}

		public void Play(string name, int subid){
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				refBGM.Setting(subid);
				refBGM.PlayByOrder ();
			}
		}

		public void Pause(string name) {
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				refBGM.Pause();
			}
		}

		public void PauseAll(){
			foreach(var bgm in BGMTable.Values){
				bgm.Pause();
			}
		}

		public void Stop(string name) {
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				refBGM.Setting(-1);
				refBGM.StopByOrder ();
			}
		}

		public void Stop(string name, int subid) {
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				refBGM.Setting(subid);
				refBGM.StopByOrder ();
			}
		}

		public void StopAll(){
			foreach(var bgm in BGMTable.Values){
				bgm.Stop();
			}
		}

		/// <summary>
		/// フェードイン
		/// </summary>
		/// <param name="name">サウンド名</param>
		/// <param name="subid">サブID</param>
		public void FadeIn(string name, int subid = -1){
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				refBGM.Setting(subid);
				// The fade coroutine is started on this controller, not on the player.
				StartCoroutine (refBGM.FadeIn ());
			}
		}

		/// <summary>
		/// フェードアウト
		/// </summary>
		/// <param name="name">サウンド名</param>
		/// <param name="subid">サブID</param>
		public void FadeOut(string name, int subid = -1){
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				refBGM.Setting(subid);
				StartCoroutine (refBGM.FadeOut ());
			}
		}

		/// <summary>
		/// 強制的な音量の制御
		/// </summary>
		/// <param name="name">サウンド名</param>
		/// <param name="volume">設定する音量</param>
		public void SetVolume(string name, float volume){
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				refBGM.SetVolume(volume);
			}
		}

		/// <summary>
		/// 音量を初期化
		/// </summary>
		/// <param name="name">サウンド名</param>
		public void ResetVolume(string name){
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				refBGM.ResetVolume();
			}
		}

		/// <summary>
		/// 再生中か
		/// </summary>
		/// <param name="name">サウンド名</param>
		public bool IsPlaying(string name){
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				return refBGM.IsPlaying();
			}
			return false;
		}

		/// <summary>
		/// 一時停止中か
		/// </summary>
		/// <param name="name">サウンド名</param>
		public bool IsPause(string name){
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				return refBGM.IsPause();
			}
			return false;
		}

		/// <summary>
		/// 停止中か
		/// </summary>
		/// <param name="name">サウンド名</param>
		public bool IsStop(string name){
			BGMPlayer refBGM = null;
			if (OutIntroLoop(name,ref refBGM)) {
				return refBGM.IsStop();
			}
			return false;
		}


		//-----------------Private Function-------------------

		/// <summary>
		/// アウトイントロループBGMをDictionaryに登録する
		/// </summary>
		void Awake () {
			// The master is resolved first because MasterVolume reads it.
			master = GetComponentInParent<SoundController>();

			BGMPlayer[] bgms = GetComponentsInChildren<BGMPlayer>();
			foreach(BGMPlayer bgm in bgms){
				bgm.master = this;
				BGMTable[bgm.name] = bgm;
			}

			SoundGroup[] bgm_groups = GetComponentsInChildren<SoundGroup>();
			foreach(SoundGroup bgm_group in bgm_groups){
				bgm_group.master = this;
				// Each group is linked to this controller before its Setup runs.
				bgm_group.Setup();
				BassGroupTable[bgm_group.name] = bgm_group;
			}
		}

		/// <summary>
		/// アウトイントロループBGMをDictionaryから探す
		/// </summary>
		/// <returns><c>true</c>. findBGM <c>false</c> nofindBGM.</returns>
		/// <param name="name">サウンド名</param>
		/// <param name="refBgm">Reference bgm.</param>
		protected bool OutIntroLoop(string name, ref BGMPlayer refBgm){
			// An unknown name logs an error and returns false, leaving refBgm unchanged (null at
			// every caller here).
			if (!BGMTable.ContainsKey (name)) {
				Debug.LogError("There is NO sound file [" + name + "] !");
				return false;
			}
			
			refBgm = BGMTable[name];

			return true;
		}
	}
}
