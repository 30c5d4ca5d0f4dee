/*
 * Shows the player's ranking name as an on-screen GUI button and edits it through the touch
 * keyboard. Tapping the button opens the keyboard and stores the current name. While the keyboard
 * is open, Update cuts the typed text to maxNameLength, lowercases it and strips spaces, then
 * saves it with Ranking.SetMyName only if it contains just a to z and 0 to 9. On close, a cancel
 * restores the stored name and an empty name falls back to "Player".
 */
using UnityEngine;
using System;

namespace velrera {
public class NameInput : MonoBehaviour
{              
	//入力したテキストを格納する場所
	private string mText = string.Empty;
	//入力フィールドを表示する際のテキストを格納する場所
	private string mTextField = string.Empty;
	//入力フィールド  
	public TouchScreenKeyboard keyboard;
	//スタイル
	public GUIStyle guiStyle;

	public int maxNameLength = 8;

	private string mKeyboardText;

	private string KeyName;

	// 最後に登録した名前を保存しておくバッファ
	private string mPreName;

	public float width  = 100;
	public float height = 30; 

	private int oldHeight = 0;
	private int oldFontSize = 0;

	void Start()//スタイル調節
	{
		oldHeight = Screen.height;
		oldFontSize = guiStyle.fontSize;

		mTextField = Ranking.GetMyName();
		if( mTextField == string.Empty )
		{
			mTextField = "Player";
			Ranking.SetMyName( mTextField );
		}
		mText = mTextField;

		// The font scales with screen height against 640; for example, size 20 at height 1280
		// becomes 40.
		guiStyle.fontSize = (int)( guiStyle.fontSize * ( Screen.height / 640.0f ) );
	}

	void Update()
	{
		if( oldHeight != Screen.height )
		{
			oldHeight = Screen.height;
			// Rescales from the size read at Start, so repeated resolution changes don't compound.
			guiStyle.fontSize = (int)( oldFontSize * ( Screen.height / 640.0f ) );
		}

		if( keyboard != null )
		{
			// Set on every frame the keyboard exists, which makes TitleChangeStateButton ignore
			// taps until the keyboard closes.
			TitleManager.Instance.isNameInputing = true;
			//キーボード入力終了時の処理
			if( keyboard.done || (false == keyboard.active) || ( keyboard.wasCanceled == true ) )//done→キーボード表示終了可否
			{
				TitleManager.Instance.isNameInputing = false;
				if( keyboard.wasCanceled == true )
				{
					// オリジナルの名前を入れ直す
					mText = mTextField = mPreName;
					// mPreName is the name stored when the GUI button opened the keyboard.
					Ranking.SetMyName( mPreName );
				}

				//キーボードを消す
				keyboard = null;
				//空入力の場合の対策
				if( mTextField.Length <= 0 )
				{
					mText = mTextField = "Player";
					Ranking.SetMyName( mTextField );
				}
			}
			else
			{
				if( mTextField != keyboard.text )
				{
					// Cutting keyboard.text itself also shortens what the user sees on the
					// keyboard.
					if( keyboard.text.Length > maxNameLength )
					{
						keyboard.text = keyboard.text.Substring( 0 , maxNameLength );
					}

					mKeyboardText = keyboard.text;
					mKeyboardText = mKeyboardText.ToLower();
					mKeyboardText = mKeyboardText.Replace( " " , string.Empty );
					// This second Replace removes the full-width space, which the first one
					// misses.
					mKeyboardText = mKeyboardText.Replace( "　" , string.Empty );

					if( mKeyboardText != mText )
					{
						mTextField = mKeyboardText;
						if( UseAtoZ( mTextField ) )
						{
							Ranking.SetMyName( mTextField );
							mText = mTextField;
						}
						else
						{
							// Rejected text keeps the last valid name on the label and in Ranking;
							// for example, "ab-c" is refused because of the hyphen.
							mTextField = mText;
						}
					}
				}
			}
		}
	}


	void OnGUI()
	{
		Vector3 p1 = Camera.main.WorldToScreenPoint( transform.position );
		Vector3 p2 = Camera.main.WorldToScreenPoint( new Vector3( 0 , 0 ) );
		// The size is the screen distance between the world origin and (width, height), so width
		// and height are in world units.
		Vector3 p = Camera.main.WorldToScreenPoint( new Vector3( width , height ) ) - p2;

		// The rectangle is centred on the object; y is flipped because GUI rects count from the
		// top and screen points from the bottom.
		Rect rect1 = new Rect( p1.x - p.x * 0.5f , Screen.height - p1.y - p.y * 0.5f , p.x , p.y );
		if( GUI.Button( rect1 , mTextField , guiStyle ) )
		{
			keyboard = TouchScreenKeyboard.Open( mTextField , TouchScreenKeyboardType.EmailAddress );
			mPreName = mTextField;
		}
	}


	bool UseAtoZ( string str )
	{
		char[]	chars = str.ToCharArray();
		for( int i = 0 ; i < chars.Length ; i++ )
		{
			if( (('a' <= chars[ i ]) && ('z' >= chars[ i ])) ||
			    (('0' <= chars[ i ]) && ('9' >= chars[ i ])) )
			{
			}
			else
			{	// 使える文字以外入っていたらダメ
				return false;
			}
		}
		// An empty string passes this check.
		return true;
	}
} 
}
