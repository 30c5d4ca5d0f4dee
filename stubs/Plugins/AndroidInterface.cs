// Stand-in for the Android audio plug-in (audio focus, headphone and volume-button messages), not
// the plug-in itself: it keeps whether the game holds the audio focus and whether a wait runs.
// The plug-in's messages to the game (OnHeadPhonePluggedOut, OnHeadPhonePluggedIn,
// OnVolumeButtonPressed) come through the host's SendMessage, as UnitySendMessage brings them.
using UnityEngine;

public class AndroidInterface : MonoBehaviour
{
	public static bool HasAudioFocus;
	public float waitSec = 1f;
	private float waitEnd;

	public bool IsWaiting { get { return Time.time < waitEnd; } }

	public static void SetAudioForcus() { HasAudioFocus = true; }
	public static void RestoreAudioForcus() { HasAudioFocus = false; }
	// The plug-in frees its Java objects here; the stand-in holds none.
	public static void DeleteJavaInstatns() { }

	public void StartWait() { waitEnd = Time.time + waitSec; }
}
