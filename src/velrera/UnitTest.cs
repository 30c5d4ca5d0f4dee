/*
 * Draws IMGUI buttons to test the sound system by hand. They play, pause and stop the BGM named in
 * BGM, play and stop the SE named in SE at this object's position, and toggle BGM and SE mute.
 * Each Rect is in screen pixels, with the buttons in rows at y 100, 200 and 300.
 */
using UnityEngine;

namespace velrera
{
    /// <summary>
    /// ボタンタップ時に音を鳴らす
    /// </summary>
    public class UnitTest : MonoBehaviour
    {
        public string BGM;
        public string SE;

        /// <summary>
        /// OnGUI can run several times per frame; GUI.Button returns true only for the event on
        /// which a click completes.
        /// </summary>
        void OnGUI()
        {
            if (GUI.Button(new Rect(100f, 100f, 100f, 50f), "BGM再生"))
            {
                Sound.BGM.Play(BGM);
            }

            if (GUI.Button(new Rect(200f, 100f, 100f, 50f), "BGM一時停止"))
            {
                Sound.BGM.Pause(BGM);
            }

            if (GUI.Button(new Rect(300f, 100f, 100f, 50f), "BGM停止"))
            {
                Sound.BGM.Stop(BGM);
            }

            if (GUI.Button(new Rect(100f, 200f, 100f, 50f), "SE再生"))
            {
                Sound.SE.PlayByOrder(SE, transform.position, -1);
            }

            if (GUI.Button(new Rect(200f, 200f, 100f, 50f), "SE停止"))
            {
                Sound.SE.StopByOrder(SE, -1);
            }

            if (GUI.Button(new Rect(100f, 300f, 100f, 50f), "BGMミュート"))
            {
                Sound.BGM.Mute = !Sound.BGM.Mute;
            }

            if (GUI.Button(new Rect(200f, 300f, 100f, 50f), "SEミュート"))
            {
                Sound.SE.Mute = !Sound.SE.Mute;
            }
        }
    }
}
