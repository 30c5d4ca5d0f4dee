/*
 * Drives the player character through a per-frame state machine: normal movement, falling after a
 * hit, lying down until the player taps the character, standing up with a short blinking
 * invincibility, a longer power-up invincibility, and death when no lives remain. Update compares
 * mState with mPreState, so each case runs its setup block only on its first frame in a new state.
 * Outside callers start most transitions: addDamage moves to FALL_DOWN and SetGod moves to GOD.
 * The Train component on the same object is enabled or disabled to stop or resume rail movement,
 * and SystemManager holds the life count that decides between lying down and death.
 */
using UnityEngine;


namespace velrera {
  public class Player : MonoBehaviour {
    // --------------------------------------------------
    // ■定義
    private enum STATE {
      /// <summary>
      /// NONE is never assigned to mState, but as the zero value it is what mPreState holds before
      /// the first Update, so the first frame always counts as a state change and runs the MOVE
      /// setup.
      /// </summary>
      NONE   = 0,
      MOVE,
      FALL_DOWN,
      LIE_DOWN,
      STAND_UP,
      DEATH,
      GOD,
      STAND_UP_GOD,
    };

    
    // --------------------------------------------------
    // ■パブリック変数
    
    // 倒れ回転アニメーション
    public AnimationCurve fallDownCurve;

    // 倒れ移動アニメーション
    public AnimationCurve fallDownPosCurve;

    // 倒れるまでの時間
    public float fallDownTime = 0.25f;

    // 倒れてる時間
    public float lieDownTime = 1.0f;

    // 起き上がるまでの時間
    public float standUpTime = 0.25f;

    // 起き上がり後の無敵時間
    public float standUpGodTime = 2.0f;

    // 無敵時間
    public float godTime = 10.0f;

    /// <summary>
    /// Passed to SystemManager in Start; after that the remaining lives are read from
    /// SystemManager.leftLife, not from this class.
    /// </summary>
    [SerializeField]
    private int PlayerMaxLife = 3;

    /// <summary>
    /// Its first child is the model that blinks during STAND_UP_GOD, and its Animator receives the
    /// isWaiting flag.
    /// </summary>
    public GameObject chrPlayer;

    private Animator chrPlayerAnim;
    
    private GameObject mChrPlayerChild;
    
    // --------------------------------------------------
    // ■プライベート変数
    
    private int mPlayerLife;
    
    // ステート
    private STATE mState = STATE.MOVE;

    // 状態が変わったかどうか
    private STATE  mPreState;
    /// <summary>
    /// True only during the one Update in which mState first differs from mPreState, and cleared at
    /// the end of Update, so each state's setup block runs once per entry.
    /// </summary>
    private bool   mIsChangeState;

    // 列車クラス
    private Train mTrain;

    // ゲームのタイマー
    private GameTimer mTimer;

    // 画面の押される部分のオブジェクト
    private GameObject mTapmeCollider;
    
    // 回転の補完
    private Quaternion  mStandRot;
    /// <summary>
    /// Captured on entering FALL_DOWN and reused by STAND_UP to interpolate back; SetGod overwrites
    /// them only when called from MOVE or STAND_UP_GOD.
    /// </summary>
    private Quaternion  mFallDownRot;

    // 移動の補完
    private Vector3     mStandPos;
    /// <summary>
    /// Set to 0.23 units above the standing position when the fall starts.
    /// </summary>
    private Vector3     mFallDownPos;

    // 無敵の点滅用タイマー
    public GameTimer     mTransparentTimer = new GameTimer(1.0f);

    // デモ用のフラグ
    public bool          isDemo = false;

    // サウンド名
    private static string walkSoundName = "foley_movement_robot_walk_w_a_01_lp";
    private static string fallDownName  = "damage_voice_robot_w_a_01";

    // ガイド関連
    public GameObject    TapGuidePrefab;
    private GameObject   mTapGuideObj;
    public  float        guideDispWaitTime = 3.0f;
    /// <summary>
    /// Created as a ONE_SHOT timer each time LIE_DOWN is entered, to delay the tap guide by
    /// guideDispWaitTime seconds.
    /// </summary>
    private GameTimer    mGuideDispTimer;

    // 無敵関連
    private bool         mIsGod;
    /// <summary>
    /// Returned by isHit, which WeakEnemy checks before reacting to contact; false after damage and
    /// during STAND_UP_GOD, true in MOVE and GOD.
    /// </summary>
    private bool         mIsHit = false;
    private bool         mIsUseWaitAnime = false;
    public  GameObject   godObj;
    private Animator     mGodAnim;

    // レイヤー
    private static int   mEnemyAttackLayer = -1;
    /// <summary>
    /// Static so the layer lookups in Start happen only once and are shared by all instances; -1
    /// marks "not looked up yet".
    /// </summary>
    private static int   mPlayerLayer = -1;

    void Start() {
      // 初回時に衝突判定に使用するレイヤーを指定
      if ( mEnemyAttackLayer < 0 ) mEnemyAttackLayer = LayerMask.NameToLayer( "EnemyAttack" );
      if ( mPlayerLayer < 0 ) mPlayerLayer = LayerMask.NameToLayer( "Player" );
      
      // システムに初期残機を伝える
      SystemManager.Instance.SetInitLife(PlayerMaxLife);
      
      // 参照を保持
      mTrain = GetComponent<Train>();

      // 子供を取得
      mChrPlayerChild = chrPlayer.transform.GetChild(0).gameObject;

      // アニメーションを取得
      chrPlayerAnim = chrPlayer.GetComponent<Animator>();

      // アニメーションを取得
      mGodAnim = godObj.GetComponent<Animator>();

      // 無敵サークルを非アクティブにする
      godObj.transform.GetChild(0).gameObject.SetActive(false);
      godObj.transform.GetChild(1).gameObject.SetActive(false);

      // 透明タイマー初期化
      mTransparentTimer.SetFullTime();

      // In demo mode the player just walks with its walk sound and no trail is created; Update
      // returns early, so the state machine never runs.
      if ( isDemo ) {
        chrPlayerAnim.SetBool("isWaiting", false);
        mIsUseWaitAnime = false;
        Sound.SE.PlayByOrder( walkSoundName, transform.position );
      } else {
        // プレハブをロードして表示
        GameObject obj = Instantiate( Resources.Load("velrera/Prefabs/Trail") as GameObject ) as GameObject;
        TrainTrail[] tt = obj.GetComponentsInChildren<TrainTrail>();
        for ( int i = 0; i < tt.Length; i++ ) {
          tt[i].mTargetTrain = GetComponent<Train>();
        }
      }

      // 子の取得
      mTapmeCollider = transform.FindChild( "TapmeCollider" ).gameObject;
      // The tap target stays inactive; LIE_DOWN enables it only while it raycasts touches.
      mTapmeCollider.SetActive( false );
    }


    void Update() {

      // デモ時
      if ( isDemo ) {
        Sound.SE.SetPosition( walkSoundName, transform.position );
        chrPlayerAnim.SetBool("isWaiting", false);
        return;
      }
      
      // 現在と前回の状態が違ったら更新
      if ( mState != mPreState ) {
        // Remember the new state so that the change is seen for only this frame.
        mPreState       = mState;
        mIsChangeState  = true;
      }
      
      switch ( mState ) {
      // --------------------------------------------------
      //
      // 通常移動
      //
      // --------------------------------------------------
      case STATE.MOVE:
        // Entering MOVE turns rail movement, the collider and enemy contact back on.
        if ( mIsChangeState ) {
          mTrain.enabled = true;
          collider.enabled = true;
          mIsHit = true;
          Sound.SE.PlayByOrder( walkSoundName, transform.position );
        }

        // During PLAY_GAME the walking animation runs; in any other game state the wait flag is
        // set for checkIsTransWaitAnime to apply, and the walk sound stops.
        if ( StateManager.Instance.getState() == StateManager.STATE.PLAY_GAME ){
          chrPlayerAnim.SetBool("isWaiting", false);
          mGodAnim.SetBool("isWaiting", false);
          mIsUseWaitAnime = false;
          Sound.SE.PlayByOrder( walkSoundName, transform.position );
        } else {
          mIsUseWaitAnime = true;
          Sound.SE.StopByOrder( walkSoundName );
        }
        Sound.SE.SetPosition( walkSoundName, transform.position );
        break;

      // --------------------------------------------------
      //
      // こける
      //
      // --------------------------------------------------
      case STATE.FALL_DOWN:
        // Falling stops rail movement and records the start and end poses; the end rotation is a
        // 90 degree roll about the local forward axis, because the Euler rotation is multiplied on
        // the right.
        if ( mIsChangeState ) {
          Sound.SE.StopByOrder( walkSoundName );
          mIsUseWaitAnime = true;
          mTrain.enabled = false;
          mStandRot    = transform.rotation;
          mFallDownRot = transform.rotation
                         * Quaternion.Euler( -Vector3.forward * 90.0f );
          mTimer       = new GameTimer(fallDownTime);

          mStandPos    = transform.position;
          mFallDownPos = transform.position + Vector3.up * 0.23f;
        }

        // 回転を線形補完
        float rate = fallDownCurve.Evaluate(mTimer.timeRate);
        // Both curves map the timer's timeRate to a blend weight; STAND_UP reuses the same curves
        // with the endpoints swapped.
        transform.rotation = Quaternion.Lerp( mStandRot, mFallDownRot, rate );

        // 移動を線形補完
        rate = fallDownPosCurve.Evaluate(mTimer.timeRate);
        transform.position = Vector3.Lerp( mStandPos, mFallDownPos, rate );

        // 指定の時間がたったら次へ
        if ( mTimer.Update() ) {
          // addDamage has already subtracted the life, so for example with 3 lives the third hit
          // leaves leftLife at 0 and leads to DEATH.
          if ( SystemManager.Instance.leftLife >= 1 ) {
            mState = STATE.LIE_DOWN;
          } else {
            mState = STATE.DEATH;
          }
      
          // Snap to the exact end pose, since the last interpolated frame may not reach a blend
          // weight of 1.
          transform.position  = mFallDownPos;
          transform.rotation = mFallDownRot;
          Sound.SE.PlayByOrder( fallDownName, transform.position );
        }
        break;

      // --------------------------------------------------
      //
      // 倒れてる
      //
      // --------------------------------------------------
      case STATE.LIE_DOWN:
        // Each entry into LIE_DOWN restarts both the lying timer and the guide timer.
        if ( mIsChangeState ) {
          mTimer = new GameTimer(lieDownTime);
          mGuideDispTimer = new GameTimer( guideDispWaitTime, GameTimer.TYPE.ONE_SHOT );
        }
        
        // Once lieDownTime has passed, the tap collider is active only for these raycasts. A touch
        // that began this frame and hits something on the Player layer within 100 units moves to
        // STAND_UP.
        if ( mTimer.Update() ) {
          mTapmeCollider.SetActive( true );
          for( int i = 0; i < Input.touchCount; i++ ) {
            Vector2 touchPos = Input.touches[i].position;
        
            // Only touches that begin this frame count, so holding a finger down does not trigger
            // standing up.
            if ( Input.touches[i].phase != TouchPhase.Began ) continue;
            Ray ray = Camera.main.ScreenPointToRay(touchPos);
            RaycastHit hit = new RaycastHit();
            int layerMask = 1 << mPlayerLayer;
            if (Physics.Raycast(ray, out hit, 100f, layerMask))
            {
              mState = STATE.STAND_UP;
            }
          }
          mTapmeCollider.SetActive( false );
        }

        // When the guide timer fires, the tap guide is spawned half a unit above the player along
        // its local up axis, together with a voice sound.
        if ( mGuideDispTimer.Update() ) {
          mTapGuideObj = Instantiate( TapGuidePrefab, transform.position + transform.up * 0.5f, Quaternion.identity ) as GameObject;
          Sound.SE.PlayByOrder( "voice_other_robot_touch_me_w_a_01", transform.position );
        }
        break;

      // --------------------------------------------------
      //
      // 起き上がる
      //
      // --------------------------------------------------
      case STATE.STAND_UP:
        // Standing up removes the tap guide if one was spawned.
        if ( mIsChangeState ) {
          mTimer = new GameTimer(standUpTime);

          if ( mTapGuideObj != null ) {
            Destroy( mTapGuideObj );
          }

          Sound.SE.PlayByOrder( "foley_movement_robot_stand_up_w_a_01", transform.position );
        }

        // 回転を線形補完
        float rate2 = fallDownCurve.Evaluate(mTimer.timeRate);
        // Same interpolation as FALL_DOWN, run from the fallen pose back to the standing pose.
        transform.rotation = Quaternion.Lerp( mFallDownRot, mStandRot, rate2 );

        // 移動を線形補完
        rate2 = fallDownPosCurve.Evaluate(mTimer.timeRate);
        transform.position = Vector3.Lerp( mFallDownPos, mStandPos, rate2 );

        // 指定の時間がたったら次へ
        if ( mTimer.Update() ) {
          // Snap to the standing pose and restart the transparency timer before the invincible
          // stand-up phase.
          mState = STATE.STAND_UP_GOD;
      
          transform.rotation = mStandRot;
          mTransparentTimer.Reset();
          transform.position  = mStandPos;
        }
        break;

      // --------------------------------------------------
      //
      // 死亡
      //
      // --------------------------------------------------
      case STATE.DEATH:
        // The death effect is made a child of the player and raised to local y 0.5. No case in
        // this switch leaves DEATH.
        if ( mIsChangeState ) {
          GameObject deadEffectObj = Instantiate( Resources.Load(TeamDefine.ID + "/Prefabs/Effects/PlayerDeadEffect"), transform.position, Quaternion.identity ) as GameObject;
          // 自分の子供にして、座標を上に
          deadEffectObj.transform.parent = transform;
          Vector3 pos = deadEffectObj.transform.localPosition;
          pos.y = 0.5f;
          deadEffectObj.transform.localPosition = pos;
          Sound.SE.PlayByOrder( "impact_explosion_m_w_b_01", transform.position );
        }
      
        break;
      // --------------------------------------------------
      //
      // 起き上がる時の無敵演出
      //
      // --------------------------------------------------
      case STATE.STAND_UP_GOD:
        // The collider is back on, but mIsHit stays false, so WeakEnemy ignores contact; mIsGod
        // makes addDamage do nothing.
        if ( mIsChangeState ) {
          collider.enabled = true;
          mIsHit = false;
          mTrain.enabled = true;
          Sound.SE.PlayByOrder( walkSoundName, transform.position );
          mTimer = new GameTimer(standUpGodTime);
          mIsGod = true;
        }

        // イベント中の操作不能処理
        if ( StateManager.Instance.getState() == StateManager.STATE.PLAY_GAME ){
          chrPlayerAnim.SetBool("isWaiting", false);
          mGodAnim.SetBool("isWaiting", false);
          mIsUseWaitAnime = false;
          Sound.SE.PlayByOrder( walkSoundName, transform.position );
        } else {
          mIsUseWaitAnime = true;
          Sound.SE.StopByOrder( walkSoundName );
        }
        Sound.SE.SetPosition( walkSoundName, transform.position );

        
        // Until the timer ends, the model's visibility flips every frame, which makes it flicker.
        if ( !mTimer.Update() ) {
          // 毎フレーム表示のon,offを切り替え
          mChrPlayerChild.SetActive( !mChrPlayerChild.activeSelf );
        } else {
          // 指定の時間がたったら次へ
          mChrPlayerChild.SetActive( true );
          mIsGod = false;
          mState = STATE.MOVE;
        }
        break;

      // --------------------------------------------------
      //
      // 掴んだ時の無敵演出
      //
      // --------------------------------------------------
      case STATE.GOD:
        // Snaps to mStandPos and mStandRot. When GOD starts from a fallen state, these still hold
        // the pose saved when the fall began, so the player is put upright.
        if ( mIsChangeState ) {
          transform.position  = mStandPos;
          transform.rotation = mStandRot;
          mChrPlayerChild.SetActive( true );
          collider.enabled = true;
          mIsHit = true;
          mTrain.enabled = true;
          Sound.SE.PlayByOrder( walkSoundName, transform.position );
          mIsGod = true;
          // godTime drives this timer and also the speed boost below, which adds 4.0 to the speed
          // rate at once for 60% of godTime (6 s with the default 10).
          mTimer = new GameTimer(godTime);

          // 無敵サークルをアクティブにする
          godObj.transform.GetChild(0).gameObject.SetActive(true);
          godObj.transform.GetChild(1).gameObject.SetActive(true);

          // 速度変更
          GetComponent<Train>().setSpeedChange(4.0f, godTime * 0.6f, true);

          // 音変更
          Sound.BGM.FadeIn("m02_powerUp_speaker");
          Sound.BGM.FadeOut("m01_stage_speaker_intro_loop_sus", 1);
        }

        // 音を鳴らす
        if ( !Sound.BGM.IsPlaying( "m02_powerUp_speaker" ) ){
          // Restarts the power-up music on any frame where it is not playing.
          Sound.BGM.Play( "m02_powerUp_speaker" );
        }

        // イベント中の操作不能処理
        if ( StateManager.Instance.getState() == StateManager.STATE.PLAY_GAME ){
          chrPlayerAnim.SetBool("isWaiting", false);
          mGodAnim.SetBool("isWaiting", false);
          mIsUseWaitAnime = false;
          Sound.SE.PlayByOrder( walkSoundName, transform.position );
        } else {
          mIsUseWaitAnime = true;
          Sound.SE.StopByOrder( walkSoundName );
        }

        // 残り時間に応じて速度速さを変える
        if ( mTimer.timeRate >= 0.6f ) {
          // A limitTime of 0.2 is below ScaleIncShader's 0.5 threshold, so while timeRate is at
          // least 0.6 the circle meshes blink; 0.8 keeps them steady.
          godObj.transform.parent.GetComponent<ScaleIncShader>().timer.limitTime = 0.2f;
        } else {
          godObj.transform.parent.GetComponent<ScaleIncShader>().timer.limitTime = 0.8f;
        }
        
        Sound.SE.SetPosition( walkSoundName, transform.position );

        // 指定の時間がたったら次へ
        if ( mTimer.Update() ) {
          // Ending GOD restores visibility, hides the circles and swaps the music back before
          // returning to MOVE.
          mChrPlayerChild.SetActive( true );
          mIsGod = false;
          mState = STATE.MOVE;

          // 無敵サークルを非アクティブにする
          godObj.transform.GetChild(0).gameObject.SetActive(false);
          godObj.transform.GetChild(1).gameObject.SetActive(false);

          // 音変更
          Sound.BGM.FadeOut("m02_powerUp_speaker");
          Sound.BGM.FadeIn("m01_stage_speaker_intro_loop_sus", 1);
        }
        break;

      }

      // 状態が変わったかどうか
      mIsChangeState  = false;
    }


    // --------------------------------------------------------------
    // ● ダメージを与える
    // --------------------------------------------------------------
    public void addDamage( int damage = 1 ) {
      
      // 無敵中はダメージを受けない
      if ( !mIsGod ) {
        
        // システムにダメージを与える
        SystemManager.Instance.SubLife();
        
        // 当たり判定を無効にする
        collider.enabled = false;
        // Contact stays off until STAND_UP_GOD turns the collider back on, or MOVE or GOD sets
        // mIsHit again.
        mIsHit = false;
        
        // ダメージ状態に
        mState = STATE.FALL_DOWN;
        
        Instantiate( Resources.Load(TeamDefine.ID + "/Prefabs/Effects/EnemyAttackHitEffect2"), transform.position, Quaternion.identity );
        
        // The life-loss effect and sound play only while lives remain after the subtraction.
        if ( SystemManager.Instance.leftLife > 0 ) {
          GameObject loseEffectObj = Instantiate( Resources.Load(TeamDefine.ID + "/Prefabs/Effects/LoseLifeEffect"), transform.position, Quaternion.identity ) as GameObject;
          // 自分の子供にして、座標を上に
          loseEffectObj.transform.parent = transform;
          Vector3 pos = loseEffectObj.transform.localPosition;
          pos.x = 0.5f;
          pos.y = 0.25f;
          loseEffectObj.transform.localPosition = pos;
          // Unparenting after placing it at local offset (0.5, 0.25) leaves the effect fixed in
          // the world instead of following the player.
          loseEffectObj.transform.parent = null;
          Sound.SE.PlayByOrder( "fx_bad_w_c_01", transform.position );
        }
      }
    }


    // --------------------------------------------------------------
    // ● 無敵かどうか確認する
    // --------------------------------------------------------------
    public bool isInvincible() {
      return mIsGod;
    }

    public bool isHit() {
      return mIsHit;
    }

    // --------------------------------------------------------------
    // ● 無敵にする
    // --------------------------------------------------------------
    public bool SetGod() {
      // Returns false when GOD is already active. The pose is saved only from upright states; from
      // other states, the pose from the start of the last fall is kept for the GOD setup.
      if ( mState == STATE.GOD ) return false;
      if ( mState == STATE.MOVE || mState == STATE.STAND_UP_GOD ) {
        // 座標の取得
        mStandPos    = transform.position;
        mStandRot    = transform.rotation;
      }
      mState = STATE.GOD;
      mIsGod = true;

      return true;
    }

    // --------------------------------------------------------------
    // ● 無敵になる状態になれるかどうか
    // --------------------------------------------------------------
    public bool isCanBecomeGod() {
      if ( StateManager.Instance.getState() == StateManager.STATE.PLAY_GAME ) {
        if ( mState == STATE.MOVE || mState == STATE.STAND_UP_GOD ) {
          return true;
        }
      }
      return false;
    }

    // --------------------------------------------------
    //
    // ゲーム状態に応じて待機アニメーションのon/off
    //
    // --------------------------------------------------
    public void checkIsTransWaitAnime() {
      // This only turns the wait animation on; Update turns it off directly when PLAY_GAME
      // resumes.
      if ( mIsUseWaitAnime ) {
        chrPlayerAnim.SetBool("isWaiting", true);
        mGodAnim.SetBool("isWaiting", true);
      }
    }

    public bool getIsTransWaitAnime() {
      return mIsUseWaitAnime;
    }

    // --------------------------------------------------
    //
    // ステージ移動出来るかどうか
    //
    // --------------------------------------------------
    public bool getIsCanMoveStage() {
      // Stage movement is allowed only in MOVE or GOD, so not while falling, lying down, standing
      // up, in the stand-up invincibility or dead.
      return ( mState == STATE.MOVE || mState == STATE.GOD );
    }
    
  }
}
