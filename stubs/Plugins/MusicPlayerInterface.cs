// Stand-in for the iOS music-player plug-in (headphones, OS volume, other apps' music), not the
// plug-in itself: it reports the device state that the host sets in these fields (the start's
// headphones, osvolume and othermusic commands).
public static class MusicPlayerInterface
{
	public static bool HeadPhonePlugged = true;
	public static float OSVolume = 1f;
	public static bool MusicPlaying;

	public static bool IsHeadPhonePlugged() { return HeadPhonePlugged; }
	public static float GetOSVolume() { return OSVolume; }
	public static bool IsMusicPlaying() { return MusicPlaying; }
}
