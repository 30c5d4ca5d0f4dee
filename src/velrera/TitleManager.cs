/*
 * Runs the title menu as panels that swap by sliding. changeState records the current and target
 * state and enters MOVE. Update then slides the current panel from dispY to hideY, then the target
 * panel from hideY to dispY, and settles on the target. objs, dispY and hideY are indexed by the
 * STATE's numeric value. It also lights the matching menu button, toggles the camera's first child
 * for help and credit, and plays the title voice once, timed against an incoming Fade.
 */
using UnityEngine;

namespace velrera
{
    /// <summary>
    /// タイトルシーンの管理クラス
    /// </summary>
    public class TitleManager : MonoBehaviour
    {
        private static TitleManager mInstance;
        public static TitleManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<TitleManager>();
                }
                return mInstance;
            }
        }

        // 入力中かどうか
        public bool isNameInputing = false;

        public enum STATE : int
        {
            // 初期状態
            INIT
            // ランキング表示中
            , RANKING
            // オプション設定中
            , OPTION
            // ヘルプ表示中
            , HELP
            // クレジット表示中
            , CREDIT
            // ステート変化中
            , MOVE
        }

        /// <summary>
        /// The index is the STATE value: INIT 0, RANKING 1, OPTION 2, HELP 3, CREDIT 4.
        /// </summary>
        public GameObject[] objs = new GameObject[4];
        // 初期状態
        private STATE mState = STATE.INIT;
        // 一つ前の状態を保持(状態変化しているかに使う)
        private STATE mPreState = STATE.INIT;
        // 状態変化しているか
        private bool mIsChangeState = false;
        // 状態変化系
        private STATE mChangeNextState;	// 変化させたい状態
        private STATE mChangePreState;	// 今の状態
                                        // アニメーション処理関連
        public AnimationCurve animCurve;	// 変化のしかた
        public float animTime;		// 変化にかかる時間
        private GameTimer mTimer;	// 変化用のタイマー

        // 出すオブジェのY座標
        public float[] dispY;
        // 消したときのY座標
        public float[] hideY;

        /// <summary>
        /// True during the first half of a MOVE, while the current panel leaves, and false during
        /// the second half, while the target panel arrives.
        /// </summary>
        private bool mIsUp;

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            // Fade.instance is null only when no Fade has started yet, so the title voice plays
            // right away; after a faded entry, Update plays it instead.
            if(Fade.instance == null){
                Sound.SE.PlayByOrder("voice_other_robot_raily_w_a_01", transform.position, -1);
                isPlayedTitleCall = true;
            }

            mTimer = new GameTimer(animTime);
        }

        /// <summary>
        /// Threshold on the Fade timer ratio during FADE_OUT, that is 5% into the reveal of the new
        /// scene.
        /// </summary>
        private static float fadeTimeRate4titleCall = 0.05f;
        private bool isPlayedTitleCall = false;

        /// <summary>
        /// ゲームの状態で処理を分岐
        /// </summary>
        void Update()
        {
            // Fade advances its FADE_OUT timer only after the new scene has loaded, so the voice
            // lands just after the title becomes visible; isPlayedTitleCall limits it to one play.
            if(!isPlayedTitleCall && Fade.instance != null && Fade.instance.getState() == Fade.STATE.FADE_OUT && Fade.instance.getRate() > fadeTimeRate4titleCall){
                Sound.SE.PlayByOrder("voice_other_robot_raily_w_a_01", transform.position, -1);
                isPlayedTitleCall = true;
            }

            // 状態変化のチェック
            if (mPreState != mState)
            {
                // mPreState starts equal to INIT, so the INIT entry sound does not play on the
                // first frame, only when a MOVE returns to INIT.
                mPreState = mState;
                mIsChangeState = true;
            }

            switch (mState)
            {
            case STATE.INIT:
            {
                if (mIsChangeState)
                {
                    Sound.SE.PlayByOrder("foley_movement_robot_walk_w_a_01_lp", transform.position, -1);
                }
            } break;
            case STATE.RANKING:
            {
            } break;
            case STATE.OPTION:
            {
            } break;
            case STATE.HELP:
            {
            } break;
            case STATE.MOVE:
            {
                // 変化の準備
                if (mIsChangeState)
                {
                    mTimer.Reset();	// タイマーのリセット
                    mIsUp = true;	// 上に行くモードに
                    // INIT's panel is the only one switched active here and switched off at the
                    // end; the other panels are only moved.
                    if (mChangeNextState == STATE.INIT)
                    {
                        objs[(int)mChangeNextState].SetActive(true);
                    }
                }

                // フラグとタイマーの更新
                bool isTimeUp = mTimer.Update();
                Vector3 pos;

                // 上げる処理と降ろす処理
                int mainID;
                if (mIsUp == true)
                {
                    mainID = (int)mChangePreState;
                    pos = objs[mainID].transform.localPosition;
                    // Example: dispY 0, hideY 10 and a curve value of 0.3 put the leaving panel at
                    // y 3.
                    pos.y = dispY[mainID] + (hideY[mainID] - dispY[mainID]) * animCurve.Evaluate(mTimer.timeRate);
                    objs[mainID].transform.localPosition = pos;
                }
                else
                {
                    mainID = (int)mChangeNextState;
                    pos = objs[mainID].transform.localPosition;
                    pos.y = hideY[mainID] + (dispY[mainID] - hideY[mainID]) * animCurve.Evaluate(mTimer.timeRate);
                    objs[mainID].transform.localPosition = pos;
                }

                // タイマーを復活させて下げるオブジェを下げる
                if (isTimeUp == true)
                {
                    if (mIsUp == true)
                    {
                        mIsUp = false;
                        // The timer restarts so the arriving panel gets a full animTime of its
                        // own, making a whole MOVE two animTime spans long.
                        mTimer.Reset();
                    }
                    else
                    {
                        // 上げてたオブジェをもとの位置に戻して非表示
                        if (mChangePreState == STATE.INIT)
                        {
                            objs[(int)mChangePreState].SetActive(false);
                        }
                        // 降ろしやがった位置で固定
                        mState = mChangeNextState;
                    }
                }
            } break;
            }

            mIsChangeState = false;
        }

        public void changeState(STATE state)
        {
            // Requests made during a running MOVE are dropped, so a second button press mid-slide
            // does nothing.
            if (mState != STATE.MOVE)
            {
                mChangePreState = mState;
                mChangeNextState = state;
                mState = STATE.MOVE;

                if (mChangeNextState == STATE.HELP || mChangeNextState == STATE.CREDIT)
                {
                    // The camera's first child is switched on when entering HELP or CREDIT, and
                    // off only when leaving one of them for a state that is neither, so HELP to
                    // CREDIT keeps it on.
                    Camera.main.transform.GetChild(0).gameObject.SetActive(true);
                }
                else if (mChangePreState == STATE.HELP || mChangePreState == STATE.CREDIT)
                {
                    Camera.main.transform.GetChild(0).gameObject.SetActive(false);
                }

                // ライトマテリアルのオブジェ全部通常マテリアルにする
                SUB_ButtonLightManager.Instance.SetBaseMaterialAll();

                // ボタンを押すことで常時光る設定
                switch (mChangeNextState)
                {
                // INIT and CREDIT have no case, so every light stays on the base material for
                // them.
                case STATE.RANKING:
                {
                    SUB_ButtonLightManager.Instance.SetLightMaterial(SUB_ButtonLight.BUTTON_TYPE.RANKING);
                } break;
                case STATE.OPTION:
                {
                    SUB_ButtonLightManager.Instance.SetLightMaterial(SUB_ButtonLight.BUTTON_TYPE.OPTION);
                } break;
                case STATE.HELP:
                {
                    SUB_ButtonLightManager.Instance.SetLightMaterial(SUB_ButtonLight.BUTTON_TYPE.HELP);
                } break;
                }
            }
        }


        /// <summary>
        /// ゲーム状態を返す
        /// </summary>
        /// <returns>ゲーム状態</returns>
        public STATE getState()
        {
            return mState;
        }
    }
}
