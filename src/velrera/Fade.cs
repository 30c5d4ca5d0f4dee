/*
 * Covers the screen with a colored texture and blocks input while the next scene loads in the
 * background, and it survives scene loads so it can reveal the new scene. ChangeFadeScene starts
 * LoadAsync with activation held and enters FADE_IN, where Update raises alpha from 0 to 1 over
 * fadeTime. At full cover it stops all sound, allows activation and enters FADE_OUT, which lowers
 * alpha once the load is done and then returns to NONE. OnGUI draws the overlay on every GUI pass
 * with the alpha kept in mColor, and the BoxCollider2D is enabled while fading and disabled in
 * NONE.
 */
using UnityEngine;
using System.Collections;

namespace velrera
{
    /// <summary>
    /// 画面間のシーンの切り替え用スクリプト
    /// 黒を画面にかぶせるフェード付きです
    /// </summary>
    /// <Fade.STATE>
    /// フェードの状態を表す列挙型
    /// NONE：フェードしていないとき
    /// FADE_IN：フェードイン（色が出る）中
    /// LOAD_WAIT：ロード待ち
    /// FADE_OUT：フェードアウト（色が消える）中
    /// </Fade.STATE>
    public class Fade : MonoBehaviour
    {
        public enum STATE : int
        {
            NONE = 0,
            FADE_IN = 1,
            LOAD_WAIT = 2,
            FADE_OUT = 3,
        }

        /// <summary>
        /// When left null, OnGUI draws nothing, so the fade is invisible although its states and
        /// input blocking still run.
        /// </summary>
        public Texture texture;	//フェードで描画するテクスチャ
        public Color fadeColor = Color.black;	// フェードの色
        /// <summary>
        /// Read only once in Start to build mFadeTimer, so changing it afterwards does not alter
        /// the duration.
        /// </summary>
        public float fadeTime = 0.5f;	// フェードにかける時間

        private STATE state;	// フェードの状態
        private GameTimer mFadeTimer;	// フェードで使うタイマー
        private Color mColor;	// フェードで描画する色
        private BoxCollider2D mCollider;	// フェード中は当たり判定あり
        private string mNextScene;	// フェードで移動する先のシーン名
        private AsyncOperation async;	// 次に移行するシーン

        /// <summary>
        /// Assigned in Start, so it stays null until a Fade has started in some scene; TitleManager
        /// uses that null to tell whether the title was entered through a fade.
        /// </summary>
        public static Fade instance;	// シーンをまたいで残るフェード

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            instance = this;
            // シーンが切り替わっても削除しない
            DontDestroyOnLoad(this.gameObject);
            mFadeTimer = new GameTimer(fadeTime);	// フェードタイマーの初期化

            mColor = fadeColor;	// フェードの色を初期化
            // Alpha starts at 0, so the overlay is transparent while the state is NONE.
            mColor.a = 0;	// 透明度を0から開始

            // フェード中は画面遷移できないようにする
            mCollider = GetComponent<BoxCollider2D>();
            // ヒエラルキーのフェードのボックスコライダーのサイズを画面にかぶるサイズに変更しといた
        }

        public void OnGUI()
        {
            if (texture == null)
            {
                return;
            }

            // テクスチャのサイズを画面サイズに
            Rect rect = new Rect(0, 0, Screen.width, Screen.height);

            // テクスチャを画面に描画
            GUI.color = mColor;	// 表示色を決める
            GUI.depth = 0;		// 表示順
            GUI.DrawTexture(rect, texture);	// 描画
        }

        /// <summary>
        /// フェードの状態で処理を切り替える
        /// </summary>
        /// <Fade.STATE>
        /// NONE：何もしない
        /// FADE_IN：色が出てくる処理。フェード時間が経つと次の状態に移る
        /// FADE_OUT：ロードが完了したら色が消えていく処理。フェード時間が経つと次の状態に（NONEに）移る
        /// </Fade.STATE>
        void Update()
        {
            switch (state)
            {
            // フェードしていないとき
            case STATE.NONE:
            {
                mCollider.enabled = false;	// 酔いどれキチガイが暴走しないように当たり判定はオフ
            } break;
            // フェードイン（色が出る）中
            case STATE.FADE_IN:
            {
                mFadeTimer.Update(); // フェードタイマー更新
                mCollider.enabled = true;	// 画面を押されないように当たり判定はオン
                // Alpha follows the timer ratio, for example timeRate 0.5 gives alpha 0.5.
                mColor.a = Mathf.Lerp(0, 1, mFadeTimer.timeRate); // 透明度を線形補間でだんだん不透明にしてく

                if (mFadeTimer.IsTimeUp())	// フェード時間経過したら
                {
                    // SEurMusic
                    Sound.BGM.StopAll();
                    Sound.SE.AllStop();

                    // Sound stops and the state moves on while the screen is fully covered;
                    // allowing activation last lets the held load finish, so the new scene appears
                    // behind the opaque overlay.
                    state = STATE.FADE_OUT;		// 次の状態へ
                    mFadeTimer.Reset();		// 今の状態のために使った時間をリセット
                    async.allowSceneActivation = true;	// 移動する準備開始
                }
            } break;
            // フェードアウト（色が消える）中
            case STATE.FADE_OUT:
            {
                // ロードが完了していたら
                if (async.isDone)
                {
                    // The timer is not advanced until the load reports done, so the overlay stays
                    // opaque through any remaining load time.
                    mFadeTimer.Update(); // フェードタイマー更新
                    mCollider.enabled = true; // 画面をおされないように当たり判定はオン
                    mColor.a = Mathf.Lerp(1, 0, mFadeTimer.timeRate); // 透明度を線形補間でだんだん透明に

                    if (mFadeTimer.IsTimeUp())	// フェード時間経過したら
                    {
                        state = STATE.NONE;	// 次の状態へ
                        mFadeTimer.Reset();	// 今の状態のために使った時間をリセット
                    }
                }
            } break;
            }
        }

        /// <summary>
        /// シーン遷移用関数
        /// <param name="sceneName">次に移るシーンの名前</param>
        /// </summary>
        public void ChangeFadeScene(string sceneName)
        {
            // Requests made while a fade is running are dropped, so only one load is in flight at
            // a time.
            if( state == STATE.NONE){
                StartCoroutine(LoadAsync(sceneName));
	            state = STATE.FADE_IN;
            }
        }

        public STATE getState()	// フェードの状態
        {
            return state;
        }

        public float getRate()	// フェードタイマーの経過割合
        {
            return mFadeTimer.timeRate;
        }

	    /// <summary>
	    /// 裏で次のシーンをロードする関数
	    /// <param name="nextScene">遷移地点の名前</param>
	    /// </summary>
	    IEnumerator LoadAsync( string nextScene ){
            async = Application.LoadLevelAsync(nextScene);
 	        // With activation held the load cannot report done, so the loop below keeps waiting
 	        // until FADE_IN sets allowSceneActivation at full cover.
 	        async.allowSceneActivation = false;	// 移行する準備完了しても自動で移動しないすることで演出とかできる

	        while(!async.isDone){
	    	    yield return new WaitForEndOfFrame();
            }
		
	        // ロード完了
	        yield return async;
        }
    }
}
