/*
 * Runs the reveal-and-retract animation of the special-power button as a state machine ticked in
 * Update. It waits in HIDE until SystemManager raises isGodButton, opens the cover, pauses, raises
 * the button and rests in EXIST. Hide, which the button tap calls, clears the flag and sends the
 * machine through DOWN_BUTTON and CLOSE_COVER back to HIDE. Each timed state makes a fresh
 * GameTimer on its first frame and moves on when the timer's Update reports true.
 */
using UnityEngine;

namespace velrera {
public class GodButtonManager : MonoBehaviour
{
	public GameObject playerObj;

	private Player mPlayer;

	public GameObject coverSprite;
	public GameObject button;

	private enum STATE
	{
		HIDE ,			// 隠れている
		OPEN_COVER ,	// カバーを開く演出
		FALL_ITEM ,		// アイテムが落ちてくる演出
		UP_BUTTON ,		// ボタンを上げる演出
		EXIST ,			// 存在している
		CLOSE_COVER ,	// カバーを閉じる演出
		DOWN_BUTTON ,	// ボタンが下がる演出
	}
	/// <summary>
	/// mPreState trails mState by one frame; comparing the two is how a state's first frame is
	/// found.
	/// </summary>
	private STATE mState = STATE.HIDE;
	private STATE mPreState = STATE.HIDE;
	private bool mIsChangeState = false;

	/// <summary>
	/// Shared by all timed states and replaced on entry to each one, so each state's first-frame
	/// block must run before mTimer.Update.
	/// </summary>
	private GameTimer mTimer;

	public float coverX = 0;
	public float buttonY = 0;

	public AnimationCurve upButtonCurve;
	public AnimationCurve openCuverCurve;

	/// <summary>
	/// Captured once at Start; every animation frame positions from these, so offsets never build
	/// up.
	/// </summary>
	private Vector3 mInitCoverPos;
	private Vector3 mInitButtonPos;

	// Use this for initialization
	void Start ()
	{
		// カバーの参照取得
		if( coverSprite == null )
		{
			coverSprite = GameObject.Find( "CoverSprite" );
		}
		mInitCoverPos = coverSprite.transform.localPosition;

		// ボタンの参照取得
		if( button == null )
		{
			button = GameObject.Find( "GodButton" );
		}

		mInitButtonPos = button.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// 状態が変更されたら、状態変更を行い、自身の状態を保存しておく
		if( mState != mPreState )
		{
			// A state set during this Update is noticed here only on the next frame, so each
			// state's setup runs one frame after the switch.
			mIsChangeState = true;
			mPreState = mState;
		}

		// EXIST has no case: the machine idles there until Hide changes the state.
		switch( mState )
		{
			case STATE.HIDE:
				// ゴッドボタンフラグが起動したら起動
				if( SystemManager.Instance.isGodButton )
				{
					mState = STATE.OPEN_COVER;
				}
				break;
			case STATE.OPEN_COVER:
				// 初回処理
				if( mIsChangeState )
				{
					mTimer = new GameTimer( 0.25f );
				}

				// 更新と終了処理
				if( mTimer.Update() )
				{
					mState = STATE.FALL_ITEM;
				}

				// カバーを開く演出
				Vector3 coverPos = mInitCoverPos;
				float rate = openCuverCurve.Evaluate( mTimer.timeRate );
				// Cover x is the curve value times coverX, from where the cover lay at Start; for
				// example, coverX 2 and curve 0.5 move it 1 along x.
				coverPos.x = ( coverX * rate ) + mInitCoverPos.x;
				coverSprite.transform.localPosition = coverPos;
				break;
			case STATE.FALL_ITEM:
				// 初回処理
				if( mIsChangeState )
				{
					mTimer = new GameTimer( 0.75f );
				}

				// 更新と終了処理
				if( mTimer.Update() )
				{
					mState = STATE.UP_BUTTON;
				}
				break;
			case STATE.UP_BUTTON:
				// 初回処理
				if( mIsChangeState )
				{
					// ボタンが上がる音を出す
					Sound.SE.PlayByOrder( "foley_prop_switch_tower_my_a_01" , transform.position , -1 );

					mTimer = new GameTimer( 0.5f );
				}

				// 更新と終了処理
				if( mTimer.Update() )
				{
					mState = STATE.EXIST;
				}

				// ボタンを上げる演出
				Vector3 buttonPos = mInitButtonPos;
				// The curve is inverted, so a curve rising from 0 to 1 moves the button from
				// buttonY down to 0.
				rate = 1.0f - upButtonCurve.Evaluate( mTimer.timeRate );
				buttonPos.y = ( buttonY * rate );
				button.transform.localPosition = buttonPos;
				break;
			case STATE.DOWN_BUTTON:
				// 初回処理
				if( mIsChangeState )
				{
					mTimer = new GameTimer( 0.5f );
				}

				// 更新と終了処理
				if( mTimer.Update() )
				{
					mState = STATE.CLOSE_COVER;
				}

				// ボタンを下げる演出
				buttonPos = mInitButtonPos;
				// The same curve without inversion, so the button goes back from 0 toward buttonY.
				rate = upButtonCurve.Evaluate( mTimer.timeRate );
				buttonPos.y = ( buttonY * rate );
				button.transform.localPosition = buttonPos;
				break;
			case STATE.CLOSE_COVER:
				// 初回処理
				if( mIsChangeState )
				{
					mTimer = new GameTimer( 0.25f );
				}

				// 更新と終了処理
				if( mTimer.Update() )
				{
					mState = STATE.HIDE;
				}

				// カバーを閉じる演出
				coverPos = mInitCoverPos;
				// Reads the timer's inverse rate instead of timeRate, so the opening curve is
				// traced the other way.
				rate = openCuverCurve.Evaluate( mTimer.timeInverseRate );
				coverPos.x = ( coverX * rate ) + mInitCoverPos.x;
				coverSprite.transform.localPosition = coverPos;
				break;
		}

		// Cleared after the switch, so the first-frame flag is true for exactly one Update per
		// state.
		mIsChangeState = false;
	}

	// 隠す処理
	public void Hide()
	{
		// ボタンが下がる状態にする
		mState = STATE.DOWN_BUTTON;
		// フラグを折る
		SystemManager.Instance.isGodButton = false;
	}
}
}
