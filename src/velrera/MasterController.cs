/*
 * Drives a touch-operated gear lever that sets the player train's speed multiplier. Start shifts
 * the lever sideways to suit the screen's aspect and caches the Gear1 and Gear5 child positions as
 * the ends of its travel. Update raycasts each touch through the GUI camera against the UI layer
 * and averages the numbers of the gear colliders touched into the current gear. setGear then
 * places the lever and passes a speed rate to the Train. The gear lives in static fields, so every
 * instance and shiftNeutral share one value.
 */
using UnityEngine;

namespace velrera
{
public 		class MasterController : MonoBehaviour
{
	// ギアの数
	public int GearNum;
	// ニュートラル
	public int Neutral;
	// 最速倍率
	public float MaxSpeedRate;
	// 最遅倍率
	public float MinSpeedRate;
	// Leverの操作範囲
	public float TouchRange;
	
	// 走行中の電車の情報
	private Train mPlayerTrain;
	
	// 使用するオブジェクト
	private GameObject mLever;
	private Camera mGUICamera;
	private static int mUILayer = -1;	// UIのレイヤー番号

	// 一回でもタップ＆ドラッグでレバーの操作を行ったら
	// タップ＆ドラッグで行われる指のタッチが終るまでレバー操作遮断しない。
	// 今のタッチで使う指をフラグに覚えておく。
	// 初期値のまま-1ならばタッチは離れている。
	private int mFingerID = -1;

	private static int mCurrentGear;
	private static int mPreGear;
	// レバー移動の限界位置
	private Vector2 mMinSpeedPos;
	private Vector2 mMaxSpeedPos;
	public GameObject mLeverGuide;
	private GameTimer mGuideEnableTimer = new GameTimer( 3f );
	private int oldWidth;
	private Vector3 oldPos;

	// Use this for initialization
	void Start ()
	{
		Vector3 pos = transform.position;
		// Keeps the unshifted position so a later resize recomputes from it instead of stacking
		// shifts.
		oldPos = pos;
		
		// Pixels of width beyond a 3:2 screen; the lever moves left by half of it, scaled by
		// 640/Screen.height. For 1136x640: 1136 - 960 = 176, so x shifts left by 88; a narrower
		// screen gives a negative value and moves it right.
		float	screenExtraWidth = Screen.width - Screen.height * 1.5f;
		pos.x -= screenExtraWidth * 0.5f * 640f / Screen.height;
		transform.position = pos;

		mPlayerTrain = GameObject.Find("Player").GetComponent<Train>();
		
		mCurrentGear = Neutral;
		mPreGear = Neutral;

		// Transform.FindChild() で 子の3Dのオブジェクトからd2D座標を取得する
		mMaxSpeedPos = transform.FindChild("Gear5").position;
		mMinSpeedPos = transform.FindChild("Gear1").position;
		
		mUILayer = LayerMask.NameToLayer("UI");

		// 子のオブジェクトからレバーを取得する
		mLever = transform.FindChild("Lever").gameObject;
		mGUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
		oldWidth = Screen.width;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// レバーの座標とlayerMaskを使って2Dモデルの座標を出す

		float newGear = 0;
		float touchCount = 0;
		
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Vector2 tapPos = Input.touches[ i ].position;
			int layerMask = 1 << mUILayer;

			Ray	ray = mGUICamera.ScreenPointToRay( tapPos );
			RaycastHit2D	hit = Physics2D.GetRayIntersection( ray, 100f, layerMask );
			if( hit.transform != null ){
				for (int j = 1; j <= GearNum; ++j)
				{
					if( hit.transform.name == "Gear"+j.ToString() )
					{
						// Sums the numbers of every matching gear collider so that several fingers
						// are averaged below.
						newGear += j;
						touchCount ++;
						mFingerID = Input.touches[ i ].fingerId;
					}
				}
			}

			// "Gear_" colliders count only for the finger that grabbed the lever on a "Gear"
			// collider. That finger stays grabbed until its Ended phase, so a drag keeps setting
			// the gear over them.
			if( mFingerID == Input.touches[ i ].fingerId ){
				if( hit.transform != null ){
					for (int j = 1; j <= GearNum; ++j)
					{
						if( hit.transform.name == "Gear_"+j.ToString() )
						{
							newGear += j;
							touchCount ++;
						}
					}
				}
			}
		}

		// ギア変更操作
		if( touchCount > 0 )
		{
			// Average, then rounding, with halves going to the even number: touches on gears 2 and
			// 5 give 3.5, which becomes gear 4.
			newGear *= ( 1f / touchCount );
			mCurrentGear = Mathf.RoundToInt( newGear );
			mGuideEnableTimer.Reset();
			mLeverGuide.SetActive( false );
		}
		else if( StateManager.Instance.getState() == StateManager.STATE.PLAY_GAME )
		{
			if( mGuideEnableTimer.Update() )
			{
				mLeverGuide.SetActive( true );
			}
		}
		else
		{
			mGuideEnableTimer.Reset();
			mLeverGuide.SetActive( false );
		}
		
		setGear();
		
		if( mPreGear != mCurrentGear )
		{
			mPreGear = mCurrentGear;
			// Alternates between two lever sounds by the parity of the new gear.
			if( mCurrentGear % 2 == 0 )
			{
				Sound.SE.PlayByOrder( "foley_movement_lever_my_a_01" , transform.position,-1 );
			}
			else
			{
				Sound.SE.PlayByOrder( "foley_movement_lever_my_b_01" , transform.position,-1 );
			}
		}

		for(int i = 0 ; i < Input.touchCount ; ++ i)
		{
			// Runs after the touches were used above, so a finger still sets the gear in the frame
			// it lifts.
			if( Input.touches[i].phase == TouchPhase.Ended )
			{
				if( Input.touches[i].fingerId == mFingerID )
				{
					mFingerID = -1;
					break;
				}
			}

		}

		// Only the width is compared; a change of height alone does not reposition the lever.
		if( Screen.width != oldWidth )
		{
			SetPosByChangeScreenSize();
		}
	}

	void SetPosByChangeScreenSize()
	{
		Vector3	pos = oldPos;
		
		float	screenExtraWidth = Screen.width - Screen.height * 1.5f;
		pos.x -= screenExtraWidth * 0.5f * 640f / Screen.height;
		transform.position = pos;

		mMaxSpeedPos = transform.FindChild("Gear5").position;
		mMinSpeedPos = transform.FindChild("Gear1").position;
		oldWidth = Screen.width;

	}


	/// <summary>
	/// Maps gear 1..GearNum onto 0..1 between the Gear1 and Gear5 positions; with GearNum 5, gear 3
	/// gives 0.5, the midpoint. The rate is linear on each side of Neutral but with separate
	/// slopes.
	/// </summary>
	private void setGear()
	{
		// 全体の長さから現在のギアがどの位置にあるか計算
		float lerpValue = ( mCurrentGear - 1 ) / (float)( GearNum - 1 );
		// 計算した値からレバーの位置を計算する
		Vector3 newPos = lerpValue * mMaxSpeedPos + ( 1f - lerpValue ) * mMinSpeedPos;
		newPos.z = mLever.transform.position.z;
		mLever.transform.position = newPos;

		// ギアの位置からスピード倍率を計算する
		float speedRate;
		if( mCurrentGear < Neutral )			// この式そのまま直線じゃねぇ！
		{
			// Falls to MinSpeedRate at gear 1: with Neutral 3 and MinSpeedRate 0.5, gear 2 gives 1
			// - 0.5*1/2 = 0.75.
			speedRate = 1f - (1f - MinSpeedRate) * (Neutral - mCurrentGear)
							/ (Neutral-1);
		}
		else if( mCurrentGear > Neutral )
		{
			// Rises to MaxSpeedRate at GearNum: with Neutral 3, GearNum 5 and MaxSpeedRate 2, gear
			// 4 gives 1.5.
			speedRate = 1f + (MaxSpeedRate-1f) * (mCurrentGear - Neutral)
							/ (GearNum - Neutral);
		}
		else
		{
			speedRate = 1f;
		}

		// 電車に速度変更を通知する
		mPlayerTrain.setGearSpeed( speedRate );
	}
	
	/// <summary>
	/// Takes effect on the next Update, which moves the lever, sets the rate and plays the lever
	/// sound if the gear changed.
	/// </summary>
	public void shiftNeutral()
	{
		mCurrentGear = Neutral;
	}

}
}
