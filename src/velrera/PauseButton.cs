/*
 * Serves both the in-game pause button and the pause screen's back button, telling them apart by
 * GameObject name and isOnPause. Pausing stops the game through Pauser, records the current
 * StateManager state in a static field, switches to PAUSE and shows obj, which slides from fromY
 * to toY. The back button replays the slide and, when its timer ends, resumes the game, restores
 * the recorded state and hides obj. Moving the app to the background during play or stage movement
 * also pauses.
 */
using UnityEngine;

namespace velrera {
public class PauseButton : MonoBehaviour
{
	/// <summary>
	/// Static, so the back-button instance can restore the state that the pause-button instance
	/// recorded.
	/// </summary>
	private static StateManager.STATE mStateBeforePause;	// ポーズになった瞬間のゲームの状態(今はゲーム状態のみ取得)

	public GameObject obj;
	public bool isOnPause;

	public AnimationCurve animCurve;
	public GameTimer animTimer;
	public float fromY;
	public float toY;
	private Vector3 mInitPos;
	
	private bool mIsAnimation;


	private SoundEnvInterface mSoundEnvInterface = null;


	void Awake()
	{
		// この時点でシーン内のSoundEnvInterfaceを探し格納しておく
		mSoundEnvInterface = FindObjectOfType<SoundEnvInterface>();
	}

	// Use this for initialization
	void Start ()
	{
		animTimer.SetFullTime();
		mInitPos = obj.transform.localPosition;
		// Y is zeroed so that fromY and toY act as absolute local heights.
		mInitPos.y = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// An instance with isOnPause set animates the slide on every frame.
		if( isOnPause )
		{
			// 時間を進める
			animTimer.Update();

			// 0 ～ 1倍で、曲線を描く
			float rate = animCurve.Evaluate( animTimer.timeRate );

			// 描かれた曲線上の点に座標を合わせる
			float y = ( toY - fromY ) * rate + fromY;

			// ポーズボタンを表示させる
			Vector3 pos = mInitPos + ( Vector3.up * y );
			obj.transform.localPosition = pos;
		}
		else
		{
			// レベル移動中だったら、ゲームに戻す
			if( animTimer.Update() )
			{
				if( mIsAnimation )
				{
					// ゲームが動く状態に戻す
					Pauser.Resume();

					// ゲームのステートに戻す
					StateManager.Instance.ChangeState( mStateBeforePause );

					// ゲーム内のポーズボタンを消す
					obj.SetActive( false );

					// アニメーションフラグを折る
					mIsAnimation = false;
				}
				else
				{
					return;
				}
			}

			// 0 ～ 1倍で、曲線を描く
			float rate = animCurve.Evaluate( animTimer.timeRate );

			// 描かれた曲線上の点に座標を合わせる
			float y = ( toY - fromY ) * rate + fromY;

			// ポーズボタンを表示させる
			Vector3 pos = mInitPos + ( Vector3.up * y );
			obj.transform.localPosition = pos;
		}
	}


	// Tap.
	void OnTap()
	{
		// リザルト画面もしくはプレイヤーのライフが残っていないのならポーズは出ない
		StateManager.STATE currentState = StateManager.Instance.getState();
		if( ( currentState == StateManager.STATE.RESULT ) || ( SystemManager.Instance.leftLife <= 0 ) )
		{	// ゲーム内のポーズボタンだけは押せないようにする
			// Only the object named "Button" is blocked, so the back button still works in the
			// result state.
			if( name == "Button" )
			{
				Debug.Log( "Push pause button in result state" );
				return;
			}
		}

		Pause( isOnPause );

		Debug.Log( "Push pause button " );
	}


	// ポーズをするか設定する
	private void Pause( bool isPause )
	{
		if( isPause )
		{
			// ゲームを止める
			Pauser.Pause();

			// 状態を記録する
			mStateBeforePause = StateManager.Instance.getState();

			// ステートを変更する
			StateManager.Instance.ChangeState( StateManager.STATE.PAUSE );

			// ポーズボタンオブジェクトを出現させる
			obj.transform.localPosition = mInitPos + ( Vector3.up * fromY );
			obj.SetActive( true );
			
			// タイマーを初期化
			animTimer.Reset();
		}
		else
		{
			// ポーズを押して起動する前はボタンは起動していない
			// よって、ポーズを解除するなら、ボタンは起動しているはず
			if( name == "BackButton" )
			{
				mIsAnimation = true;
				animTimer.Reset();
			}
		}
	}

	// ゲーム中にアプリがバックグラウンドに移行したら、ポーズ状態にする
	private void OnApplicationPause( bool pauseStatus )
	{
		// Only instances with isOnPause set react to the app going to the background.
		if ( isOnPause == false )
		{
			return ;
		}

		if ( mSoundEnvInterface )
		{	// サウンド環境にもアプリの一時停止を伝える
			mSoundEnvInterface.OnApplicationPauseAdd( pauseStatus );
		}

		StateManager.STATE currentState = StateManager.Instance.getState();
		bool isGame = ( StateManager.STATE.PLAY_GAME == currentState || StateManager.STATE.MOVE_STAGE == currentState );

		// True when the pause screen is not already showing, which stops a second pause over an
		// open one.
		bool isObjInactive	= ( obj.activeSelf == false );		// ポーズ画面が表示されていない中で
		bool isPauseStatus	= pauseStatus;						// ポーズ(バックグラウンド移行)したことがある

		// pauseStatus is true on going to the background and false on return, so only leaving the
		// app pauses.
		if ( isGame && isObjInactive && isPauseStatus )
		{	// 一時停止する前に歩行音を止める
			Sound.SE.StopByOrder( "foley_movement_robot_walk_w_a_01_lp" , -1 );

			Pause( true );
		}
	}
}
}
