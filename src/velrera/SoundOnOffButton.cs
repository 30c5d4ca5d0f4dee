/*
 * Toggles background music or sound effects, depending on type. Start reads the stored on/off flag
 * from SystemManager and picks matching idle and pressed sprites. Each tap flips the flag, swaps
 * both sprites, writes the flag back to SystemManager and mutes or unmutes the matching Sound
 * channel.
 */
using UnityEngine;

namespace velrera {
public class SoundOnOffButton : MonoBehaviour
{
	public enum TYPE
	{
		BGM ,
		SE ,
	}
	public TYPE type = TYPE.BGM;

	public Sprite onSpriteWait;
	public Sprite onSpritePush;
	public Sprite offSpriteWait;
	public Sprite offSpritePush;

	private SpriteRenderer mSR;
	private ButtonBase mButton;
	private bool mIsOn = true;

	// Use this for initialization
	void Start ()
	{
		mSR = GetComponent<SpriteRenderer>();
		// ButtonBase must be on the same object; its pushSprite is the image shown while the
		// button is pressed.
		mButton = GetComponent<ButtonBase>();

		switch( type )
		{
			case TYPE.BGM:
			// Reading the stored flag keeps the icon matching the setting across scenes.
			mIsOn = SystemManager.Instance.onBGM;
			break;
			
			case TYPE.SE:
			mIsOn = SystemManager.Instance.onSE;
			break;
		}

		// 音声状態によって、初期設定を行う
		if( mIsOn )
		{
			mSR.sprite = onSpriteWait;
			mButton.pushSprite = onSpritePush;
		}
		else
		{
			mSR.sprite = offSpriteWait;
			mButton.pushSprite = offSpritePush;
		}
	}

	// Tap.
	void OnTap()
	{
		// 音声状態の反転
		if( mIsOn )
		{
			mIsOn = false;
			mButton.SetSprite( offSpriteWait , offSpritePush );
			mSR.sprite = offSpriteWait;
		}
		else
		{
			mIsOn = true;
			mButton.SetSprite( onSpriteWait , onSpritePush );
			mSR.sprite = onSpriteWait;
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
