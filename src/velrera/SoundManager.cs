/*
 * Keeps one SoundManager across scenes, finds the BGMManager and SEManager among its children, and
 * applies the BGM and SE mute settings from SystemManager. The static Sound class reaches those
 * managers through the singleton instance and returns null when no instance exists.
 */
using UnityEngine;

namespace velrera
{
	/// <summary>
	/// 音の全般を管理するクラス
	/// このクラスを持つゲームオブジェクトから、指定のBGM、SEを再生できる。
	/// このクラスは子にBGM、SEManagerを持つ。
	/// </summary>
	public class SoundManager : IMonoSingleton<SoundManager>
	{
        [HideInInspector]
        public BGMManager bgm = null;

        [HideInInspector]
        public SEManager se = null;

        void Awake()
		{
            // A later copy destroys its own GameObject. Destroy is deferred, so the rest of Awake
            // still runs for that copy.
            if (FindObjectsOfType<SoundManager>().Length >= 2)
            {
                Destroy(gameObject);
            }

            bgm = GetComponentInChildren<BGMManager>();
            se = GetComponentInChildren<SEManager>();

            Sound.BGM.Mute = !SystemManager.Instance.onBGM;
            Sound.SE.Mute = !SystemManager.Instance.onSE;
		}

        void Start()
        {
            DontDestroyOnLoad(gameObject);
        }
		
		void Update()
		{

        }
    }

    public static class Sound
    {
        public static BGMManager BGM
        {
            // A destroyed Unity object converts to false, so this returns null rather than a dead
            // manager.
            get { return IMonoSingleton<SoundManager>.instance ? IMonoSingleton<SoundManager>.instance.bgm : null; }
        }

        public static SEManager SE
        {
            get { return IMonoSingleton<SoundManager>.instance ? IMonoSingleton<SoundManager>.instance.se : null; }
        }
    }
}
