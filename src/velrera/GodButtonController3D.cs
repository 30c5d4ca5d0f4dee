/*
 * Turns touches on this object's own collider into button messages, sent by SendMessage to the
 * same GameObject. While the Player component allows becoming god, each frame scans the touches
 * three times: Began, then Ended, then Moved. Each scan raycasts from the main camera against the
 * UI layer. A touch that begins on the button stores its finger ID. After that, only that finger's
 * Ended and Moved touches report release, drag-on or drag-off. If the player loses the ability
 * while the button is held, the press is closed with a beyond-up message.
 */
using UnityEngine;

namespace velrera
{
public 		class GodButtonController3D : MonoBehaviour
{
	private GameObject mGodButton;
	private Player mPlayer;
	private int mUILayer = -1;
	/// <summary>
	/// -1 means no finger is holding the button; otherwise it is the fingerId of the touch that
	/// began on it.
	/// </summary>
	private int mTappedFingerID = -1;

	// Use this for initialization
	void Start ()
	{
		if( mUILayer < 0 )
		{
			mUILayer = LayerMask.NameToLayer( "UI" );
		}
		mGodButton = gameObject;
		mPlayer = GameObject.Find("Player").GetComponent<Player>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( !mPlayer.isCanBecomeGod() )
		{
			if( mTappedFingerID >= 0 )
			{
				// Closes the press as if it were released off the button, so receivers are not
				// left in a pressed state.
				mGodButton.SendMessage("OnButtonTapBeyondUp" , SendMessageOptions.DontRequireReceiver);
				mTappedFingerID = -1;
			}
			return;
		}
		for( int i=0; i<Input.touchCount;++i )
		{
			if( Input.touches[ i ].phase != TouchPhase.Began ) continue;
			
			// タップした位置計算
			Vector2 tapPos = Input.touches[ i ].position;
			Ray ray = Camera.main.ScreenPointToRay( tapPos );
			RaycastHit hit = new RaycastHit();

			// Rayがhitする対象はゲーム用カメラから3D UI用カメラでレンダリングされたオブジェクトに絞る
			int layerMask = 1 << mUILayer;

			// Rayがhitしたオブジェクトが存在しないならなにもしない
			if( Physics.Raycast( ray, out hit, 100f, layerMask ) == false ) continue;
			// もしhitしたオブジェクトが自身にアタッチされているゲームオブジェクト
			// であったら自身の処理を実行する。
			if( Equals( hit.transform.gameObject , mGodButton ) )
			{
				mGodButton.SendMessage("OnButtonTapDown" , SendMessageOptions.DontRequireReceiver);
				// If several touches begin on the button in one frame, the last one's finger is
				// kept.
				mTappedFingerID = Input.touches[ i ].fingerId;
			}
			
		}

		// Runs before the Moved pass, so once the held finger ends its ID is cleared and the Moved
		// pass below ignores it.
		for( int i= 0 ; i < Input.touchCount ; ++ i )
		{
			if( Input.touches[ i ].phase != TouchPhase.Ended ) continue;
			if( mTappedFingerID != Input.touches[ i ].fingerId ) continue;
			
			// タップした位置計算
			Vector2 tapPos = Input.touches[ i ].position;
			
			if( mTappedFingerID < 0 ) return;
			Ray ray = Camera.main.ScreenPointToRay( tapPos );
			RaycastHit hit = new RaycastHit();
			
			// Rayがhitする対象はゲーム用カメラから3D UI用カメラでレンダリングされたオブジェクトに絞る
			int layerMask = 1 << mUILayer;
			
			// もしhitしたオブジェクトが自身にアタッチされているゲームオブジェクト
			// であったら自身の処理を実行し、そうでなければ範囲外として処理する。
			if( Physics.Raycast( ray, out hit, 100f, layerMask ) == true &&
				Equals( hit.transform.gameObject , mGodButton ) ){
				mGodButton.SendMessage("OnButtonTapUp" , SendMessageOptions.DontRequireReceiver);
			}
			else{
				// Released away from the button, or the ray hit nothing on the UI layer within 100
				// units.
				mGodButton.SendMessage("OnButtonTapBeyondUp" , SendMessageOptions.DontRequireReceiver);
			}
			mTappedFingerID = -1;
		}
		
		
		for (int i=0;  i < Input.touchCount; ++i)
		{
			if( Input.touches[ i ].phase != TouchPhase.Moved ) continue;
			if( mTappedFingerID != Input.touches[ i ].fingerId ) continue;
			
			// タップした位置計算
			Vector2 tapPos = Input.touches[ i ].position;
			
			if( mTappedFingerID < 0 ) return;
			Ray ray = Camera.main.ScreenPointToRay( tapPos );
			RaycastHit hit = new RaycastHit();
			
			// Rayがhitする対象はゲーム用カメラから3D UI用カメラでレンダリングされたオブジェクトに絞る
			int layerMask = 1 << mUILayer;
			
			// もしhitしたオブジェクトが自身にアタッチされているゲームオブジェクト
			// であったら自身の処理を実行し、そうでなければ範囲外として処理する。
			if( Physics.Raycast( ray, out hit, 100f, layerMask ) == true &&
				Equals( hit.transform.gameObject , mGodButton ) ){
				// Sent in every frame the held finger moves, on or off the button; a stationary
				// finger sends nothing.
				mGodButton.SendMessage("OnButtonTap" , SendMessageOptions.DontRequireReceiver);
			}
			else{
				mGodButton.SendMessage("OnButtonTapBeyond" , SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
}
