/*
 * Routes scene changes through one shared Fade. The first call finds an existing prefab clone in
 * the hierarchy or spawns the prefab from Resources, then caches its Fade in a static field. Later
 * calls reuse it.
 */
using UnityEngine;


namespace velrera
{
    /// <summary>
    /// フェードとかつけてシーンの変更する用の関数とか置いてるクラス
    /// シングルトンではないので気をつけるよーに
    /// </summary>
    public static class SceneManager
    {
        private static Fade mFade = null; // フェードのスクリプト情報

        /// <summary>
        /// シーンチェン時の処理
        /// </summary>
        /// <param name="sceneName">次に移るシーンの名前</param>
        public static void SceneChange( string sceneName )
        {
            // フェード情報をもってなかったらヒエラルキーから探しなく場合はプレハブを出す
            if (mFade == null)
            {
                // 今表示してるフェードのオブジェを担ぐ
                GameObject nowFade = GameObject.Find("Fade(Clone)");

                // フェードオブジェを発見できなかったら出す
                if (nowFade == null)
                {
                    nowFade = Object.Instantiate(Resources.Load("velrera/Prefabs/Fade")) as GameObject;
                }
                mFade = nowFade.GetComponent<Fade>();
            }
            // Fade ignores this while a transition is already running.
            mFade.ChangeFadeScene(sceneName); // フェードにさせる
        }
    }
}
