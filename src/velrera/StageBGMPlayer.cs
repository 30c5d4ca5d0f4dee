/*
 * On Start, plays a fixed BGM entry by name through Sound.BGM. A SoundManager with a BGMManager
 * child must already exist by then.
 */
using UnityEngine;

namespace velrera
{
    /// <summary>
    /// シーン内のBGMの再生を行うクラス
    /// このクラスを付けたゲームオブジェクトは、常に再生状態になる。
    /// このクラスの変数に再生するBGMの情報をセットする。
    /// </summary>
    public class StageBGMPlayer : MonoBehaviour
    {
        /// <summary>
        /// BGMManagerに登録されているBGMの名前
        /// </summary>
        private static string soundName = "m01_stage_speaker_intro_loop_sus";

        void Start()
        {
            Sound.BGM.Play(soundName);
        }

        void Update()
        {

        }
    }
}
