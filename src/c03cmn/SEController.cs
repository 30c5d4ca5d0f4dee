/*
 * Looks up sound-effect players by name or by integer handle and drives them: play, stop, pause,
 * fade, volume, pitch and position. Awake collects every SEPlayer below this object and numbers
 * them. For each player with a non-empty ParallelAttenuate list, it clones that many copies into
 * an SEParallelQueue, which rotates through them, caps overlap and sets the attenuation of each
 * copy. Every public call goes through OutSEPlayer or OutParallelQueue, which log an error and
 * report false for unknown keys, so unknown names do nothing and yield null, false or -1. Volumes
 * multiply up a chain of master links ending at the SoundController above.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace c03cmn
{
public class SEController : SoundObject
{
	/// <summary>
	/// Folder name spliced into the asset path that SetComponent loads missing clips from.
	/// </summary>
	public string NameSpaceStr;

	/// <summary>
	/// Keyed by GameObject name, so a later player with a duplicate name replaces the earlier
	/// entry, though both keep their handle ids.
	/// </summary>
	protected Dictionary<string, SEPlayer> SETable = new Dictionary<string, SEPlayer>();
	/// <summary>
	/// Keyed by the sequential id given in Awake; holds originals and parallel clones alike, so a
	/// Handle can reach one specific clone.
	/// </summary>
	protected Dictionary<int, SEPlayer> SEHandleTable = new Dictionary<int, SEPlayer>();
	/// <summary>
	/// Has entries only for names whose player has a non-empty ParallelAttenuate list.
	/// </summary>
	protected Dictionary<string, SEParallelQueue> SEQueueTable = new Dictionary<string, SEParallelQueue>();
	/// <summary>
	/// Keyed by GameObject name; with duplicate names the last group found is kept.
	/// </summary>
	protected Dictionary<string, SoundGroup> BassGroupTable = new Dictionary<string, SoundGroup>();

	/// <summary>
	/// AddComponent in Children
	/// </summary>
	/// <returns>void</returns>
	[ContextMenu("AddComponentInChildren")]
	protected void AddComponentInChildren()
	{
		// Runs from the component's context menu in the editor; only direct children are visited
		// here, and SetComponent recurses through groups.
		foreach (Transform seobj in this.transform)
		{
			this.SetComponent(seobj);
		}
	}

	/// <summary>
	/// An object with an AudioSource is prepared as an SEPlayer, and its own children are not
	/// visited. An object without one becomes a SoundGroup, and its children are processed in turn.
	/// </summary>
	protected void SetComponent(Transform seobj)
	{
		AudioSource audioSource = seobj.gameObject.GetComponent<AudioSource>();

		if (audioSource != null)
		{
			// Silenced and kept from playing when the scene loads.
			audioSource.volume = 0;
			audioSource.playOnAwake = false;

			SEPlayer sePlayer = seobj.gameObject.GetComponent<SEPlayer>();
			if (sePlayer == null)
			{
				seobj.gameObject.AddComponent<SEPlayer>();
			}

			// An assigned clip is kept. Otherwise the clip is loaded from
			// Assets/<NameSpaceStr>/Sounds/SE/<object name>.wav, e.g. NameSpaceStr "Game" and
			// object "Hit" give Assets/Game/Sounds/SE/Hit.wav.
			if (audioSource.clip == null)
			{
				audioSource.clip = (AudioClip)Resources.LoadAssetAtPath("Assets/" + this.NameSpaceStr + "/Sounds/SE/" + seobj.name + ".wav", typeof(AudioClip));
			}
		}
		else
		{
			SoundGroup soundGroup = seobj.gameObject.GetComponent<SoundGroup>();

			if (soundGroup == null)
			{
				// A newly added group starts at full volume; existing groups keep their setting.
				soundGroup = seobj.gameObject.AddComponent<SoundGroup>();
				soundGroup.SetVolume(1);
			}

			foreach (Transform child in seobj.transform)
			{
				this.SetComponent(child);
			}
		}
	}

	/// <summary>
	/// Either mute flag forces 0; otherwise the result is SEVolume times the parent controller's
	/// volume, e.g. 0.5 × 0.8 = 0.4. Setting it changes only SEVolume, clamped so 1.5 becomes 1.
	/// </summary>
	public override float MasterVolume
	{
		get
		{
			return ((Mute || SystemMute) ? 0 : (SEVolume * master.MasterVolume));
		}
		set
		{
			SEVolume = Mathf.Clamp(value, 0, 1);
		}
	}

	//SE Get Set
	public void SetSystemMute(bool m)
	{
		// A second mute flag, separate from the inspector Mute; either one silences every effect
		// through MasterVolume.
		SystemMute = m;
	}
	public bool GetSystemMute()
	{
		return SystemMute;
	}

	[Tooltip("SE消音")]
	public bool Mute;
	private bool SystemMute;

	[Tooltip("SE全体音量")]
	[Range(0, 1)]
	[SerializeField]
	private float SEVolume = 1f;

	/// <summary>
	/// Ticket for one player: ID is the key into SEHandleTable, so it can address a specific
	/// parallel clone rather than only the original.
	/// </summary>
	public class Handle
	{
		public readonly int ID;

		public Handle(int id)
		{
			ID = id;
		}
	}

	/// <summary>
	/// Chooses the route from the player's settings: one-shot players fire and return null, and
	/// parallel players go through their queue. All others replay with PlayByOrder, subject to
	/// IntervalSec. A null result means nothing new was started or the name is unknown. id goes on
	/// to SEPlayer.PlayByOrder, where a negative id lets random selection choose.
	/// </summary>
	public Handle PlayByOrder(string name, Vector3 position, int id = -1)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			if (sePlayer.IsPlayOneShot)
			{
				sePlayer.PlayOneShot(position, id);
				// PlayOneShot layers sounds on the same AudioSource, so there is no single
				// instance to hand back.
				return null;
			}
			else
			{
				if (sePlayer.ParallelAttenuate.Count > 0)
				{
					SEParallelQueue parallelQueue = null;

					if (this.OutParallelQueue(name, ref parallelQueue))
					{
						SEPlayer playSe = parallelQueue.Play(position, id);
						// The handle names the clone the queue picked, not the original; it is
						// null when the queue refused because the interval had not passed or all
						// slots were busy.
						if (playSe != null) return new Handle(playSe.id);
					}
				}
				else
				{
					// With an interval set, a sounding player replays only once its PlayTime has
					// reached IntervalSec; otherwise nothing starts and null is returned.
					if (sePlayer.IntervalSec > 0)
					{
						if (!sePlayer.IsPlaying() || sePlayer.PlayTime >= sePlayer.IntervalSec)
						{
							sePlayer.PlayByOrder(position, id);
							return new Handle(sePlayer.id);
						}
					}
					else
					{
						sePlayer.PlayByOrder(position, id);
						return new Handle(sePlayer.id);
					}
				}
			}
		}

		return null;
	}

	public void StopByOrder(string name, int id = -1)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			// For parallel names every clone is stopped, since the caller cannot tell which one is
			// sounding.
			if (sePlayer.ParallelAttenuate.Count > 0)
			{
				SEParallelQueue parallelQueue = null;

				if (this.OutParallelQueue(name, ref parallelQueue))
				{
					parallelQueue.AllStop();
				}
			}
			else
			{
				sePlayer.StopByOrder();
			}
		}
	}

	public void StopByOrder(Handle handle)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			// Stops exactly the player the handle names, whether clone or original.
			sePlayer.StopByOrder();
		}
	}


	public SEPlayer GetSEPlayer(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			return sePlayer;
		}

		return null;
	}

	/// <summary>
	/// With playingIgnore, a player already sounding is left alone and null is returned; otherwise
	/// it is Reset, moved and played, and its handle is returned.
	/// </summary>
	public Handle Play(string name, Vector3 position, bool playingIgnore = false)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			if (playingIgnore && sePlayer.IsPlaying())
			{
				return null;
			}

			sePlayer.Reset();
			sePlayer.SetPosition(position);
			sePlayer.Play();
			return new Handle(sePlayer.id);
		}

		return null;
	}

	/// <summary>
	/// Same flow as Play, but applies the given volume instead of calling Reset.
	/// </summary>
	public Handle PlaySetVolume(string name, Vector3 position, float volume, bool playingIgnore = false)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			if (playingIgnore && sePlayer.IsPlaying())
			{
				return null;
			}

			sePlayer.SetVolume(volume);
			sePlayer.SetPosition(position);
			sePlayer.Play();
			return new Handle(sePlayer.id);
		}

		return null;
	}

	/// <summary>
	/// Same flow again, applying a pitch in place of the volume.
	/// </summary>
	public Handle PlaySetPitch(string name, Vector3 position, float pitch, bool playingIgnore = false)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			if (playingIgnore && sePlayer.IsPlaying())
			{
				return null;
			}

			sePlayer.SetPitch(pitch);
			sePlayer.SetPosition(position);
			sePlayer.Play();
			return new Handle(sePlayer.id);
		}

		return null;
	}

	/// <summary>
	/// Like Play, but with no playingIgnore check and no handle.
	/// </summary>
	public void PlayRestart(string name, Vector3 position)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			sePlayer.Reset();
			sePlayer.SetPosition(position);
			sePlayer.Play();
		}
	}

	/// <summary>
	/// Playback starts first, then the FadeIn coroutine runs on this controller, so the fade ends
	/// if this object is disabled or destroyed.
	/// </summary>
	public Handle PlayFadeIn(string name, Vector3 position, bool playingIgnore = false)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			if (playingIgnore && sePlayer.IsPlaying())
			{
				return null;
			}

			sePlayer.SetPosition(position);
			sePlayer.Play();
			StartCoroutine(sePlayer.FadeIn());
			return new Handle(sePlayer.id);
		}
		return null;
	}

	/// <summary>
	/// Goes straight to the queue and ignores the player's one-shot and interval branches; names
	/// without ParallelAttenuate only log an error.
	/// </summary>
	public Handle PlayParallel(string name, Vector3 position)
	{
		SEParallelQueue parallelQueue = null;

		if (this.OutParallelQueue(name, ref parallelQueue))
		{
			SEPlayer playSe = parallelQueue.Play(position);
			if (playSe != null) return new Handle(playSe.id);
		}

		return null;
	}

	/// <summary>
	/// Acts as a toggle: a playing sound pauses, a paused one resumes, and a stopped one is left
	/// alone.
	/// </summary>
	public void Pause(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			if (sePlayer.IsPlaying())
			{
				sePlayer.Pause();
			}
			else if (sePlayer.IsPause())
			{
				sePlayer.Play();
			}
		}
	}

	public void Pause(Handle handle)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			if (sePlayer.IsPlaying())
			{
				sePlayer.Pause();
			}
			else if (sePlayer.IsPause())
			{
				sePlayer.Play();
			}
		}
	}

	public void Stop(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			sePlayer.Stop();
		}
	}

	public void Stop(Handle handle)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			sePlayer.Stop();
		}
	}

	/// <summary>
	/// The fade runs as a coroutine on this controller, so this call returns at once.
	/// </summary>
	public void FadeOutStop(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			StartCoroutine(sePlayer.FadeOutStop());
		}
	}

	public void FadeOutStop(Handle handle)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			StartCoroutine(sePlayer.FadeOutStop());
		}
	}

	/// <summary>
	/// Stop All
	/// </summary>
	public void AllStop()
	{
		foreach (var player in this.SETable.Values)
		{
			player.Stop();
		}

		// Clones are stopped separately, because they sit only in the queues and the handle table,
		// not in SETable.
		foreach (var queue in this.SEQueueTable.Values)
		{
			queue.AllStop();
		}
	}

	/// <summary>
	/// Stop All
	/// </summary>
	public void AllFadeOutStop()
	{
		foreach (var player in this.SETable.Values)
		{
			StartCoroutine(player.FadeOutStop());
		}

		// Plain players fade out, but parallel clones are cut immediately.
		foreach (var queue in this.SEQueueTable.Values)
		{
			queue.AllStop();
		}
	}

	public float GetVolume(string name, float volume)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			return sePlayer.GetVolume();
		}

		// -1 marks an unknown name.
		return -1;
	}

	public float GetVolume(Handle handle, float volume)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			return sePlayer.GetVolume();
		}

		return -1;
	}


	public void SetVolume(string name, float volume)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			sePlayer.SetVolume(volume);
		}
	}

	public void SetVolume(Handle handle, float volume)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			sePlayer.SetVolume(volume);
		}
	}

	public void ResetVolume(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			sePlayer.ResetVolume();
		}
	}

	public void SetPitch(string name, float pitch)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			sePlayer.SetPitch(pitch);
		}
	}

	public void SetPitch(Handle handle, float pitch)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			sePlayer.SetPitch(pitch);
		}
	}

	public void SetPosition(string name, Vector3 position)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			sePlayer.SetPosition(position);
		}
	}

	public void SetPosition(Handle handle, Vector3 position)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			sePlayer.SetPosition(position);
		}
	}


	public void ResetPitch(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			sePlayer.ResetPitch();
		}
	}

	public void FadeIn(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			StartCoroutine(sePlayer.FadeIn());
		}
	}

	public void FadeIn(string name, float startVolume, float targetVolume, float feadSec)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			StartCoroutine(sePlayer.FadeIn(startVolume, targetVolume, feadSec));
		}
	}

	public void FadeOut(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			StartCoroutine(sePlayer.FadeOut());
		}
	}

	public void FadeOut(string name, float startVolume, float targetVolume, float feadSec)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			StartCoroutine(sePlayer.FadeOut(startVolume, targetVolume, feadSec));
		}
	}

	public void FadeOutAll()
	{
		// Only SETable entries fade, so parallel clones keep playing.
		foreach (var player in this.SETable.Values)
		{
			StartCoroutine(player.FadeOut());
		}
	}

	public bool IsPlaying(string name)
	{
		SEPlayer sePlayer = null;

		// For a parallel name this reports the original player, not its clones.
		if (this.OutSEPlayer(name, ref sePlayer))
		{
			return sePlayer.IsPlaying();
		}

		return false;
	}

	public bool IsPlaying(Handle handle)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			return sePlayer.IsPlaying();
		}

		return false;
	}

	public bool IsPause(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			return sePlayer.IsPause();
		}

		return false;
	}

	public bool IsPause(Handle handle)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			return sePlayer.IsPause();
		}

		return false;
	}

	public bool IsStop(string name)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(name, ref sePlayer))
		{
			return sePlayer.IsStop();
		}	

		return false;
	}

	public bool IsStop(Handle handle)
	{
		SEPlayer sePlayer = null;

		if (this.OutSEPlayer(handle, ref sePlayer))
		{
			return sePlayer.IsStop();
		}

		return false;
	}

	/// <summary>
	/// Builds every lookup table once; calls made before Awake find empty tables and only log
	/// errors.
	/// </summary>
	void Awake()
	{
		// The nearest SoundController on this object or above supplies the volume this controller
		// multiplies by.
		this.master = this.GetComponentInParent<SoundController>();

		// nextId is the next free handle id, shared by originals and clones. E.g. a first player with
		// two ParallelAttenuate entries gets id 0 and its clones 1 and 2, and the next player gets
		// 3.
		int nextId = 0;
		// Collected before any cloning, so clones made below are never treated as originals.
		SEPlayer[] seList = this.GetComponentsInChildren<SEPlayer>();
		foreach (var se in seList)
		{
			se.master = this;
			se.id = nextId;
			this.SEHandleTable[nextId] = se;
			++nextId;
			this.SETable[se.name] = se;

			if (se.ParallelAttenuate.Count > 0)
			{
				SEPlayer[] parallelArray = new SEPlayer[se.ParallelAttenuate.Count];

				for (int i = 0; i < parallelArray.Length; i++)
				{
					// One clone per ParallelAttenuate entry; each copy carries the original's
					// serialized settings, including the list.
					parallelArray[i] = Instantiate(se) as SEPlayer;

					parallelArray[i].id = nextId;
					this.SEHandleTable[nextId] = parallelArray[i];
					nextId++;
				}

				for (int i = 0; i < parallelArray.Length; i++)
				{
					// Parented under the original, so Setup later links each clone's master to it.
					parallelArray[i].transform.parent = se.transform;
				}

				this.SEQueueTable[se.name] = new SEParallelQueue(se, parallelArray);
			}
		}

		SoundGroup[] bassList = GetComponentsInChildren<SoundGroup>();
		foreach (var bass in bassList)
		{
			BassGroupTable[bass.name] = bass;
		}
		
		// Setup walks the transform tree and reassigns master, replacing the links set above: a
		// player under a SoundGroup then reports to that group, and a clone to its original.
		this.Setup();
	}

	void LateUpdate()
	{
	}

	/// <summary>
	/// When the name is missing, refSEPlayer is left untouched and an error is logged; callers
	/// start it at null.
	/// </summary>
	protected bool OutSEPlayer(string name, ref SEPlayer refSEPlayer)
	{
		if (this.SETable.ContainsKey(name) == false)
		{
			Debug.LogError("There is NO sound file [" + name + "] !");
			return false;
		}

		refSEPlayer = this.SETable[name];
		return true;
	}

	protected bool OutSEPlayer(Handle handle, ref SEPlayer refSEPlayer)
	{
		if (this.SEHandleTable.ContainsKey(handle.ID) == false)
		{
			Debug.LogError("There is NO HANDLE !");
			return false;
		}

		refSEPlayer = this.SEHandleTable[handle.ID];
		return true;
	}

	protected bool OutParallelQueue(string name, ref SEParallelQueue refParallelQueue)
	{
		if (this.SEQueueTable.ContainsKey(name) == false)
		{
			Debug.LogError("There is NO parallel sound file [" + name + "] !");
			return false;
		}

		refParallelQueue = this.SEQueueTable[name];
		return true;
	}

	/// <summary>
	/// Round-robin pool of clones for one sound. Each play takes the next slot, respects the
	/// original's IntervalSec and caps overlap at the pool size. It then assigns attenuation so
	/// that the newest copy uses ParallelAttenuate[0].
	/// </summary>
	protected class SEParallelQueue
	{
		private SEPlayer originalSE;
		private SEPlayer[] circleQueue;

		private int maxSize;
		private int current;

		/// <summary>
		/// Starts at -1, so the first play passes the interval check once Time.time + 1 exceeds
		/// IntervalSec.
		/// </summary>
		private float lastPlayTime = -1;

		public SEParallelQueue(SEPlayer original, SEPlayer[] seList)
		{
			originalSE = original;
			circleQueue = seList;
			maxSize = circleQueue.Length;
		}

		/// <summary>
		/// Returns the clone that started, or null when Next refused.
		/// </summary>
		public SEPlayer Play(Vector3 position, int id = -1)
		{
			SEPlayer tempSE = Next();

			if (tempSE)
			{
				// Priorities are set after Next has advanced current, so the newly chosen slot
				// counts as newest.
				PrioritySort();

				//Object Set
				tempSE.Setting(id);

				tempSE.Reset();
				tempSE.PlayByOrder(position, id);
				// Runs after the new clone starts, so the fade choice sees it as playing.
				CheckFead();

				return tempSE;
			}

			return null;
		}

		/// <summary>
		/// Stop All Play
		/// </summary>
		public void AllStop()
		{
			foreach (var player in this.circleQueue)
			{
				player.StopByOrder();
			}
		}

		public void AllReset()
		{
			foreach (var player in this.circleQueue)
			{
				player.Reset();
			}
		}

		public void AllSeVolume(float volume)
		{
			foreach (var player in this.circleQueue)
			{
				player.SetVolume(volume);
			}
		}

		public int PlayingCount()
		{
			int count = 0;
			foreach (var player in this.circleQueue)
			{
				if (player.IsPlaying())
				{
					count++;
				}
			}

			return count;
		}

		private SEPlayer Next()
		{
			SEPlayer tempSE = null;

			// The check uses the time since the last accepted play on any slot, e.g. IntervalSec
			// 0.1 with a call 0.05 s later gives null.
			float time = Time.time - lastPlayTime;
			if (originalSE.IntervalSec < time)
			{
				// With every slot busy, a pool that does not prefer later sounds refuses the new
				// one; a pool that does goes on and takes over a slot.
				if (PlayingCount() == maxSize && !originalSE.PreferenceLater)
				{
					return tempSE;
				}

				// Advances before reading, so with current starting at 0 the first play uses slot
				// 1; with three slots the order is 1, 2, 0, 1 and so on.
				current = (current += 1) % maxSize;
				tempSE = circleQueue[current];

				lastPlayTime = Time.time;
			}	

			return tempSE;
		}

		private SEPlayer HasNext()
		{
			// The slot after current, which is the one Next will reuse.
			return circleQueue[(current + 1) % maxSize];
		}

		private SEPlayer HasPrev()
		{
			// The slot played just before current.
			return circleQueue[(current + maxSize - 1) % maxSize];
		}
		
		/// <summary>
		/// Both branches give the newest slot ParallelAttenuate[0] and each older slot the next
		/// entry. E.g. with three slots and current 1: slot 1 gets index 0, slot 0 gets index 1 and
		/// slot 2 gets index 2.
		/// </summary>
		private void PrioritySort()
		{
			int temp = current;

			if (originalSE.PreferenceLater)
			{
				for (int i = 0; i < maxSize; i++)
				{
					circleQueue[temp].SetAttenuatePriority(i);
					temp = ((temp = temp - 1) + maxSize) % maxSize;
				}
			}
			else
			{
				for (int i = (maxSize - 1); i >= 0; --i)
				{
					temp = (temp = temp + 1) % maxSize;
					circleQueue[temp].SetAttenuatePriority(i);
				}
			}
		}

		/// <summary>
		/// In single mode the previous copy fades out so that only the newest is heard. Otherwise,
		/// once every slot is sounding, the slot due for reuse fades out ahead of time, over its
		/// LaterFeadOutSec.
		/// </summary>
		private void CheckFead()
		{
			if (originalSE.Single)
			{
				SEPlayer tempSE = HasPrev();
				tempSE.LaterFadeOutStop();
			}
			else
			{
				if (PlayingCount() == maxSize)
				{
					SEPlayer tempSE = HasNext();
					tempSE.LaterFadeOutStop();
				}
			}
		}
	}
}	
}
