/*
 * Drives a play scene through a start countdown, play, a crane-carried stage change and the result
 * screen, switching on mState each frame. A change is noticed at the top of Update by comparing
 * with mPreState, so entry work runs only in the first Update after ChangeState, while
 * mIsChangeState is true. MOVE_STAGE runs its own sequence in moveStage: CATCHER_DOWN, FADE_OUT,
 * CHANGE_STAGE, FADE_IN, PUT_PLAYER, CATCHER_UP, then back to PLAY_GAME. It coordinates
 * RailManager, SystemManager, EnemyManager and MasterController with the Player, Catcher and
 * FadeMask objects, which are found by name or loaded from Resources.
 */
using UnityEngine;

namespace velrera
{
    /// <summary>
    /// ゲームの状態(プレイ、リザルト、ステージ移動、スタート)を管理するクラス
    /// シングルトン
    /// </summary>
    public class StateManager : MonoBehaviour
    {
        private static StateManager mInstance;
        protected static string craneMoveSound    = "foley_movement_crane_my_a_01";  // クレーンの移動SEの名前
        protected static string craneCatchSound   = "foley_movement_crane_catch_my_a_01"; // クレーンの掴むSEの名前
        public static StateManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<StateManager>();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// プレイシーンの状態を表す列挙型
        /// </summary>
        public enum STATE : int
        {
            // 状態がない時
            NONE
            // ゲーム開始の時
            , START
            // プレイ中
            , PLAY_GAME
            // 次のステージへ移動中
            , MOVE_STAGE
            // リザルト画面
            , RESULT
            // ポーズ中
            , PAUSE
        }
        /// <summary>
        /// プレイシーンの状態(STATE)の一つ、MOVE_STATEの状態を表す列挙型
        /// </summary>
        public enum MOVE_STAGE_STATE : byte
        {
            // プレイヤーを掴む
            CATCHER_DOWN,
            // プレイヤーを運ぶ
            LIFT_PLAYER,
            // フェードイン
            FADE_IN,
            // ステージを入れ替える
            CHANGE_STAGE,
            // フェードアウト
            FADE_OUT,
            // キャッチャーが降りて放す
            PUT_PLAYER,
            // キャッチャーが持ち上がる
            CATCHER_UP
        }
        // ゲームの状態
        private STATE mState = STATE.START;
        // 前の状態(状態が変わっているかのチェック用)
        private STATE mPreState;
        // 状態が変わっているか
        private bool mIsChangeState;
        // ステージ移動の状態
        private MOVE_STAGE_STATE mMoveStageState;
        /// <summary>
        /// Used only by the START countdown; its limitTime is set to readyTime when that state is
        /// entered.
        /// </summary>
        private GameTimer mTimer = new GameTimer(); // だいたい汎用タイマー
        public GameObject readyPrefab;      // 準備画面のプレハブ
        public GameObject resultPrefab;     // リザルト画面のプレハブ
        public float readyTime = 2.0f;      // レディ表示の時間
        public float FadeTime = 0.50f;		// ステージ移動に絡む時のフェード時間
        public float CatcherSpeed = 10.0f;	// キャッチャーの動く速さ
        /// <summary>
        /// Reused across the moveStage phases. It is reset to 0 when a catcher or mask is spawned,
        /// in CHANGE_STAGE, and when the player lands.
        /// </summary>
        private float mMoveStageTimer;      // ステージ移動用のタイマー
        /// <summary>
        /// Null outside a stage change. It is created in FADE_OUT, then destroyed and cleared at
        /// the end of FADE_IN, so each stage change makes a fresh one.
        /// </summary>
        private GameObject mFadeMask;       // フェードのマスク用
        /// <summary>
        /// Spawned in Start or CATCHER_DOWN, then destroyed and set to null at the end of
        /// CATCHER_UP, so null here means the next CATCHER_DOWN spawns one.
        /// </summary>
        private GameObject mCatcher;        // クレーンキャッチャー
        private GameObject mStageNumTelopPrefab; // ステージ数テロップのプレハブ
        private Player mPlayer;     // プレイヤーの情報を持ってるスクリプト

        // タイトルフラグ
        public bool isTitle;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // タイトルの時はすぐプレイ状態に
            if (isTitle)
            {
                // Title scenes skip the rail setup, player and crane and go straight to PLAY_GAME.
                mState = STATE.PLAY_GAME;
                return;
            }

            // ステージの情報をリセット
            RailManager.Instance.reset();
            // The first stage is prepared here. START later hands over to MOVE_STAGE with the
            // sub-state left at PUT_PLAYER, so the opening is the crane lowering the raised player
            // instead of a full pickup.
            RailManager.Instance.initNextStage();

            // ゲームの状態をスタート中にする
            ChangeState(STATE.START);
            // ステージ移動の状態をプレイヤーをおろすに
            mMoveStageState = MOVE_STAGE_STATE.PUT_PLAYER;

            // プレイヤーの情報の取得
            GameObject player = GameObject.Find("Player");
            mPlayer = player.GetComponent<Player>();

            // プレイヤーを浮かせる
            Vector3 pPos = player.transform.position;
            // Height 5 is where PUT_PLAYER starts lowering and plays the crane sound; the catcher
            // is placed a further 5 above.
            pPos.y = 5;
            player.transform.position = pPos;

            if (mCatcher == null){
				
				// クレーンを出す
                GameObject cNew = Resources.Load("velrera/Prefabs/Catcher") as GameObject;
                mCatcher = Instantiate(cNew, player.transform.position + new Vector3(0, 5, 0), cNew.transform.rotation) as GameObject;

                // キャッチャーの回転をプレイヤーに合わせる
                mCatcher.transform.rotation = Quaternion.Euler(new Vector3(0, player.transform.rotation.eulerAngles.y, 0));
				
                mMoveStageTimer = 0;
				
                // キャッチャーの爪が開いた状態にする
                mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Default");
	        }

            // The item feed thresholds and carry-over flag restart for each run.
            SystemManager.Instance.ResetItemCount();


            // Loaded once here and instantiated on every stage change in CHANGE_STAGE.
            mStageNumTelopPrefab = Resources.Load("velrera/Prefabs/StageNumTelop") as GameObject;

        }

        /// <summary>
        /// ゲームの状態で処理を分岐
        /// </summary>
        private void Update()
        {
            // 状態変化のチェック
            if (mPreState != mState)
            {
                // mPreState starts at NONE, so the first Update after Start sees a change and runs
                // the entry work of the starting state.
                mPreState = mState;
                mIsChangeState = true;
            }
            switch (mState)
            {
            case STATE.NONE:
            {
            } break;
            case STATE.START:
            {
                // ゲーム開始状態
                if (mIsChangeState)
                {
                    // ステージスタート前の準備
                    // タイマーの設定
                    mTimer.limitTime = readyTime;
                    // The ready object is destroyed after limitTime, the same length as the
                    // countdown, so it disappears as the state moves on.
                    mTimer.Reset();
                    // 表示
                    GameObject obj = Instantiate(readyPrefab) as GameObject;
                    Destroy(obj, mTimer.limitTime);
                    // Score is zeroed on entry, once per run.
                    SystemManager.Instance.score = 0;

                }
                // ゲームスタートから一定時間後にステージ移動状態に
                if (mTimer.Update())
                {
                    // Assigned directly; mMoveStageState is still PUT_PLAYER from Start, so this
                    // first stage change only lowers the player.
                    mState = STATE.MOVE_STAGE;
                }
            } break;
            case STATE.PLAY_GAME:
            {
                // プレイ中の挙動
                // タイムをへらす
                SystemManager.Instance.leftTime -= Time.deltaTime;
                // ライフ切れたらリザルトに移行
                if (SystemManager.Instance.leftLife <= 0 && mState != STATE.PAUSE)
                {// 一時停止中は１フレ分進み途中でリザルトが映ってしまうので

                    // The life check is tested first, so running out of life wins over clearing
                    // the stage in the same frame.
                    ChangeState(STATE.RESULT);
                }
                //  残っているエネミーがいない
                else if( SystemManager.Instance.leftEnemy <= 0 
                    // 生成されてないエネミーがいない
                    && SystemManager.Instance.leftSpawnEnemy <= 0 
                    // プレイヤーがレールの切り替えできる状態(隣のホームに行ける状態)
                    && mPlayer.getIsCanMoveStage())
                {
                    // ステージ移動の状態をキャッチャーを降ろす状態から
                    mMoveStageState = MOVE_STAGE_STATE.CATCHER_DOWN;
                    // ゲームの状態をステージ移動の状態に
                    ChangeState(STATE.MOVE_STAGE);
              
                    // シャキーン
                    Sound.SE.PlayByOrder("foley_prop_gong_my_a_01", transform.position, -1);

                    // Random.Range with ints excludes the upper bound, so seType is 1, 2 or 3.
                    int seType = Random.Range(1, 4);
                    Sound.SE.PlayByOrder("voice_male_kids_my_a_0" + seType, transform.position, -1);

                    // クラッカーエフェクト
                    Instantiate(Resources.Load(TeamDefine.ID + "/Prefabs/Effects/ClackerEffect"));
                }
            } break;
            case STATE.MOVE_STAGE:
            {
                // ステージ移動状態
                moveStage();

            } break;
            case STATE.RESULT:
            {
                // リザルト状態
                // リザルトプレハブ出す
                if (mIsChangeState)
                {
                    Instantiate(resultPrefab);
                }
            } break;
            case STATE.PAUSE:
            {
                
            } break;
            default:
            {
                Debug.LogError("StateManager: Invalid state.");
            }break;
            }
            // Cleared after the switch so that entry blocks run for one frame only.
            mIsChangeState = false;
        }


        /// <summary>
        /// ゲーム中の状態を変更
        /// </summary>
        /// <param name="state">新しく入れる状態</param>
        public void ChangeState(STATE state)
        {
            // This only assigns; the matching entry code runs on the next Update, when the change
            // is detected.
            mState = state;
        }

        /// <summary>
        /// ゲーム状態を返す
        /// </summary>
        /// <returns>ゲーム状態</returns>
        public STATE getState()
        {
            return mState;
        }
        /// <summary>
        /// MOVE_STAGE状態を返す
        /// </summary>
        /// <returns>MOVE_STAGE状態</returns>
        public MOVE_STAGE_STATE getMoveStageState()
        {
            return mMoveStageState;
        }

        /// <summary>
        /// 次のステージに移る処理
        /// </summary>
        private void moveStage()
        {
            // Looked up by name on every frame of a stage change.
            GameObject player = GameObject.Find("Player");

            // switchで使うのはenum型と文字列型(C#だけっぽい)
            switch (mMoveStageState)
            {
            // The catcher drops from 5 above the player at CatcherSpeed (at 10 units per second it
            // reaches y 0 in 0.5 s), then holds for 0.5 s before FADE_OUT lifts.
            case MOVE_STAGE_STATE.CATCHER_DOWN:
            {
                if (mCatcher == null)
                {
                    GameObject cNew = Resources.Load("velrera/Prefabs/Catcher") as GameObject;
                    mCatcher = Instantiate(cNew, player.transform.position + new Vector3(0, 5, 0), cNew.transform.rotation) as GameObject;
                    mCatcher.transform.rotation = Quaternion.Euler(new Vector3(0, player.transform.rotation.eulerAngles.y, 0));
                    mMoveStageTimer = 0;

                    // クレーンが動くSE
                    Sound.SE.PlayByOrder(craneMoveSound, mCatcher.transform.position, -1);
                }

                // クレーンを動かす
                if (mCatcher.transform.position.y > 0)
                {
                    float prePosY = mCatcher.transform.position.y;
                    Vector3 pos = player.transform.position;
                    // X and Z follow the player; only the height is carried over from the
                    // catcher's previous frame.
                    pos.y = prePosY - Time.deltaTime * CatcherSpeed;
                    if (pos.y <
                        0)
                    {
                        pos.y = 0; // プレイヤーの下に行くとプレイヤーが消失(プレイヤー本体大きくて場所占有しているため。処理するのも負担だし)するので止める
                        // The Catch animation and hook sound fire on the frame the catcher is
                        // clamped to 0; from the next frame on, the else branch runs.
                        mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Catch");
                        // フック引っかかるＳＥ
                        Sound.SE.PlayByOrder(craneCatchSound, mCatcher.transform.position, -1);
                    }
                    mCatcher.transform.position = pos;

                    // キャッチャーの回転をプレイヤーに合わせる
                    mCatcher.transform.rotation = Quaternion.Euler(new Vector3(0, player.transform.rotation.eulerAngles.y, 0));
                }
                else
                {
                    mCatcher.transform.position = player.transform.position;
                    // キャッチャーの回転をプレイヤーに合わせる
                    mCatcher.transform.rotation = Quaternion.Euler(new Vector3(0, player.transform.rotation.eulerAngles.y, 0));
                    // 一定時間クレーンがとまる
                    mMoveStageTimer += Time.deltaTime;
                    if (mMoveStageTimer >= 0.5f)
                    {
                        mMoveStageState = MOVE_STAGE_STATE.FADE_OUT;
                    }
                }
            } break;
            // Here the mask darkens: alpha rises as mMoveStageTimer / FadeTime, for example 0.25 s
            // into 0.5 s gives 0.5, while the player and catcher rise together.
            case MOVE_STAGE_STATE.FADE_OUT:
            {
                // プレイヤーを引き上げる
                if (player.transform.position.y <= 5)
                {
                    // Lifting stops once y passes 5, so the final height can exceed 5 by up to one
                    // frame's step.
                    Vector3 pos = player.transform.position;
                    pos.y += Time.deltaTime * CatcherSpeed;
                    player.transform.position = pos;
                    mCatcher.transform.position = pos;
                }

                // The mask is spawned once per stage change, and spawning it restarts the fade
                // timer.
                if (mFadeMask == null )
                {
                    GameObject nextFadeMask = Resources.Load("velrera/Prefabs/FadeMask") as GameObject; // フェードマスクのプレハブを呼び出す
                    mFadeMask = Instantiate(nextFadeMask) as GameObject; // インスタンスを作る
                    mMoveStageTimer = 0;
                }

                // 一定時間マスクを出す
                mMoveStageTimer += Time.deltaTime;
                if (mMoveStageTimer < FadeTime)
                {
                    SpriteRenderer sr = mFadeMask.transform.GetChild(0).GetComponent<SpriteRenderer>();
                    sr.color = new Color(0, 0, 0, (mMoveStageTimer / FadeTime));
                }
                else
                {
                    SpriteRenderer sr = mFadeMask.transform.GetChild(0).GetComponent<SpriteRenderer>();
                    // Forced to full black so leftover items are removed and the stage is swapped
                    // out of sight.
                    sr.color = Color.black;
                    mMoveStageState = MOVE_STAGE_STATE.CHANGE_STAGE;

                    // 残っているアイテムの削除
                    Item[] remainItemArr = FindObjectsOfType<Item>();
                    foreach (Item remainItem in remainItemArr)
                    {
                        Destroy(remainItem.gameObject);
                    }
                }
            } break;
            // Runs for a single frame under the black mask.
            case MOVE_STAGE_STATE.CHANGE_STAGE:
            {
                // プレイヤーを画面外から出すために下に
                Vector3 pos = player.transform.position;
                // Puts the player back at the height from which FADE_IN starts lowering.
                pos.y = 5;
                player.transform.position = pos;
                mCatcher.transform.position = pos;

                // ステージの切り替え
                RailManager.Instance.reset();
                RailManager.Instance.initNextStage();

                // ステージ切り替え状態からフェードイン状態に
                mMoveStageState = MOVE_STAGE_STATE.FADE_IN;
                // The timer restarts so FADE_IN's alpha falls from 1 over a full FadeTime.
                mMoveStageTimer = 0;

                //敵のレベルアップ
                GameObject.Find("EnemyManager").GetComponent<EnemyManager>().setNextLevel();

                // エンジンブレーキをかける
                GameObject.Find("MasterController").GetComponent<MasterController>().shiftNeutral();

                GameObject numTelop = Instantiate(mStageNumTelopPrefab) as GameObject;
                // Shows getStageNum() + 1 after initNextStage, the same number ResultManager
                // shows.
                numTelop.GetComponent<StageNumberTelop>().stageNum = RailManager.Instance.getStageNum()+1;

            } break;
            // The mask lightens as 1 - timer / FadeTime while the player is lowered; with
            // CatcherSpeed 10 and FadeTime 0.5, both take about 0.5 s.
            case MOVE_STAGE_STATE.FADE_IN:
            {
                // y is exactly 5 only on the first frame after CHANGE_STAGE, so the crane sound
                // plays once.
                if (player.transform.position.y >= 5)
                {
                    Sound.SE.PlayByOrder(craneMoveSound, mCatcher.transform.position, -1);
                }

                // プレイヤーを降ろす
                if (player.transform.position.y > 0)
                {
                    Vector3 pos = player.transform.position;
                    pos.y -= Time.deltaTime * CatcherSpeed;
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    player.transform.position = pos;

                    mCatcher.transform.position = pos;
                }

                // フェードアウト
                mMoveStageTimer += Time.deltaTime;
                if (mMoveStageTimer < FadeTime)
                {
                    SpriteRenderer sr = mFadeMask.transform.GetChild(0).GetComponent<SpriteRenderer>();
                    sr.color = new Color(0, 0, 0, 1 - (mMoveStageTimer / FadeTime));
                }
                else
                {
                    // Clearing the reference lets the next FADE_OUT create a new mask.
                    Destroy(mFadeMask);
                    mFadeMask = null;
                    // If the player has already reached 0 by now, PUT_PLAYER releases on its first
                    // frame.
                    mMoveStageState = MOVE_STAGE_STATE.PUT_PLAYER;
                    mCatcher.transform.rotation = Quaternion.Euler(new Vector3(0, player.transform.rotation.eulerAngles.y, 0));
                }
            } break;
            case MOVE_STAGE_STATE.PUT_PLAYER:
            {
                // At game start the player sits at 5 from Start, so this plays the crane sound
                // once before lowering begins.
                if (player.transform.position.y >= 5)
                {
                    Sound.SE.PlayByOrder(craneMoveSound, mCatcher.transform.position, -1);
                }

                // プレイヤーを降ろす
                if (player.transform.position.y > 0)
                {
                    Vector3 pos = player.transform.position;
                    pos.y -= Time.deltaTime * CatcherSpeed;
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    player.transform.position = pos;

                    mCatcher.transform.position = pos;
                }
                else
                {
                    // プレイヤー地上におりた時の処理
                    mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Release");
                    // CATCHER_UP waits 0.5 s from this point before lifting the opened catcher.
                    mMoveStageState = MOVE_STAGE_STATE.CATCHER_UP;
                    mMoveStageTimer = 0;

                    // クレーンの爪が開くSE
                    Sound.SE.PlayByOrder(craneCatchSound, mCatcher.transform.position, -1);
                }
            } break;
            case MOVE_STAGE_STATE.CATCHER_UP:
            {
                // クレーンを上げる
                mMoveStageTimer += Time.deltaTime;
                if (mMoveStageTimer > 0.5f)
                {
                    // The catcher rises until y 5 and is then removed.
                    if (mCatcher.transform.position.y < 5)
                    {
                        Vector3 pos = mCatcher.transform.position;
                        pos.y += Time.deltaTime * CatcherSpeed;
                        mCatcher.transform.position = pos;
                    }
                    else
                    {
                        // ステージ切り替え
                        Destroy(mCatcher);
                        mCatcher = null;

                        // プレイヤーのスピードをデフォルトサイズに戻す
                        player.gameObject.GetComponent<Train>().revertToDefaultSpeed();

                        // ゲーム状態をリセット、プレイ状態に
                        ChangeState(STATE.PLAY_GAME);

                        // Items held back because no enemies were left when a threshold was
                        // reached are spawned now that play resumes.
                        SystemManager.Instance.PutCarryOverItem();
                    }
                }
            } break;
            default:
            {
                Debug.LogError("StateManager: Invalid State");
            } break;
            }
        } // end func;
    } // end class;
} // end namespace;
