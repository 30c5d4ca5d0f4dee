/*
 * Toggles music or sound effects like SoundOnOffButton, but shows one sprite taken from a child.
 * When sound effects are turned back on, it waits MAX_FRAME_COUNT LateUpdate frames before playing
 * a touch sound, so that sound plays only after the unmute has taken effect.
 */
using UnityEngine;

namespace velrera {
public class SoundOnOffButton3D : MonoBehaviour
{
	public enum TYPE
	{
		BGM ,
		SE ,
	}
	public TYPE type = TYPE.BGM;

	private SpriteRenderer mSR;
	private ButtonBase mButton;

	public Sprite onSoundSprite;
	public Sprite offSoundSprite;

	private bool mIsOn = true;
	/// <summary>
	/// With 4, the touch sound plays on the fourth LateUpdate that runs after the tap.
	/// </summary>
	private static int MAX_FRAME_COUNT = 4;		// ゲームで処理を反映するのにこれくらいのフレーム数が必要み
	private bool mIsPlaySound = false;			// 音を遅らせて再生させるフラグ
	private int mPlaySoundFrameCount = 0;		// 再生させる音のフレーム経過

	// Use this for initialization
	void Start ()
	{
		// ButtonBaseが継承先で起動しているから子階層から取得する
		mSR = GetComponentInChildren<SpriteRenderer>();

		switch( type )
		{
			case TYPE.BGM:
			mIsOn = SystemManager.Instance.onBGM;
			break;
			
			case TYPE.SE:
			mIsOn = SystemManager.Instance.onSE;
			break;
		}

		// 音声状態によって、初期設定を行う
		if( mIsOn )
		{
			mSR.sprite = onSoundSprite;
		}
		else
		{
			mSR.sprite = offSoundSprite;
		}
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		// もしも、音を再生させるフラグがとっていたら
		if ( mIsPlaySound == true )
		{
			// 音声のフレーム経過を加算する
			mPlaySoundFrameCount += 1;
			// もし、設定したフレーム経過を越しているのなら
			if ( mPlaySoundFrameCount >= MAX_FRAME_COUNT )
			{
				// 音を再生させるフラグを折る
				mIsPlaySound = false;

				// 再生すす
				Sound.SE.PlayByOrder( "ui_touch_enter_my_h_01" , transform.position , -1 );
			}
		}
	}


	// Tap.
	void OnTap()
	{
		// 音声状態の反転
		if( mIsOn )
		{
			mIsOn = false;
			mSR.sprite = offSoundSprite;
		}
		else
		{
			mIsOn = true;
			mSR.sprite = onSoundSprite;
		}

		// 実際に音の設定
		switch( type )
		{
			case TYPE.BGM:
				SystemManager.Instance.onBGM = mIsOn;
				if( mIsOn )
				{
					Sound.BGM.Mute = false;
				}
				else
				{
					Sound.BGM.Mute = true;
				}
				break;
			
			case TYPE.SE:
				SystemManager.Instance.onSE = mIsOn;
				if( mIsOn )
				{
					Sound.SE.Mute = false;
					// 音がミュートになっているせいで、音が聞けないのを防ぐため
					// 音がオンになったら、フレーム経過後に音を鳴らすようにする
					mIsPlaySound = true;
					// Turning sound on again starts the count over from 0.
					mPlaySoundFrameCount = 0;
				}
				else
				{
					Sound.SE.Mute = true;
				}
				break;
		}
	}
}
}
