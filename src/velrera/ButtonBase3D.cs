/*
 * Makes a BoxCollider button look pressed by squashing it along local y, shifting it and
 * stretching its collider, driven by tap messages from a controller. A release while input is
 * allowed plays a sound, unless isNoSound is set, and sends OnTap. A static GameTimer shared by
 * all instances then locks input for delayTime. Update restores the button after the mouse is
 * released, creates the timer already full, lets only the releasing instance advance it, and
 * replaces it if it stops moving.
 */
using UnityEngine;

namespace velrera
{
	public class ButtonBase3D : MonoBehaviour
	{
		#region 列挙型
		public enum TYPE
		{
			Y,
			Z
		}
		#endregion
		#region 変数、プロパティ
		private bool mCanPush = false;
		/// <summary>タップの入力を受け付け可能にする間隔。</summary>
		public float delayTime = 0.5f;
		/// <summary>押下の比率。</summary>
		public float scale = 0.5f;
		
		// ディレイ用タイマー
		private static GameTimer delayTimer;
		
		private static string pushSoundName = "ui_touch_enter_my_h_01";
		/// <summary>
		/// Returns true when no shared timer exists yet or its lockout has run out.
		/// </summary>
		public static bool IsPush4twitter()
		{
			if (delayTimer == null) return true;
			if (delayTimer.IsTimeUp()) { return true; }
			return false;
		}
		public TYPE type = TYPE.Y;
		// 押下前のオブジェクの各パラメータ
		private Vector3 mInitScale;
		private Vector3 mInitPos;
		private Vector3 mInitCenter;
		private Vector3 mInitSize;
		private BoxCollider mCollider;
		/// <summary>デルタタイムでタイマーを進めるか。</summary>
		private bool mIsTimerUpdate = false;
		/// <summary>前回の残り時間。</summary>
		private float mPreLeftTime = 0f;
		public bool isNoSound = false;
		#endregion

		void Start(){
			mInitScale = transform.localScale;
			mInitPos = transform.localPosition;
			mCollider = GetComponent<BoxCollider>();
			mInitCenter = mCollider.center;
			mInitSize = mCollider.size;
		}

		/// <summary>
		/// Push sets this flag and Neutral clears it, so Update can restore the button when mouse
		/// button 0 is no longer held even if no up message arrives.
		/// </summary>
		private bool mIsPush = false;
		void Update(){
			if(!Input.GetMouseButton(0) && mIsPush){
				Neutral();
			}
			// SetFullTime makes the first timer read as expired, so the first tap is accepted. Its
			// length is the delayTime of whichever instance runs this first.
			if (delayTimer == null){
				delayTimer = new GameTimer(delayTime);
				delayTimer.SetFullTime();
			}
			// Only the instance whose release reset the timer advances it, so the timer moves once
			// per frame. The flag clears when Update reports the limit.
			if (mIsTimerUpdate){
				if (delayTimer.Update()) { mIsTimerUpdate = false; }
			}
			mCanPush = delayTimer.IsTimeUp();
			if (!mCanPush){
				// Time.timeScale == 0の時に、
				// 最後にタップしてから、遅延時間経過後も進行できないので
				if (mPreLeftTime == delayTimer.leftTime && mPreLeftTime != 0f){
					delayTimer = new GameTimer(delayTime);
					delayTimer.SetFullTime();
				} else {
					mPreLeftTime = delayTimer.leftTime;
				}
			}
		}
		
		void OnButtonTapDown()
		{
			// The pressed look is applied even while input is locked; only the release action in
			// OnButtonTapUp checks mCanPush.
			Push();
			if (!mCanPush) { return; }
		}
		
		void OnButtonTap()
		{
			Push();
			if (!mCanPush) { return; }
		}
		
		void OnButtonTapBeyond()
		{
			// Dragging off the button restores its shape without sending OnTap.
			Neutral();
			if (!mCanPush) { return; }
		}
		void OnButtonTapBeyondUp()
		{
			Neutral();
			if (!mCanPush) { return; }
		}
		
		void OnButtonTapUp()
		{
			Neutral();
			if (!mCanPush) { return; }
			// Reset sets timeRate to 0, so IsTimeUp returns false for every instance until this
			// instance has advanced the timer by delayTime.
			delayTimer.limitTime = delayTime;
			delayTimer.Reset();
			mIsTimerUpdate = true;
			if (!isNoSound){
				Sound.SE.PlayByOrder(pushSoundName, transform.position, -1);
			}
			SendMessage("OnTap", SendMessageOptions.DontRequireReceiver);
		}
		/// <summary>
		/// Example for scale 0.5, starting scale y 2 and collider size y 1: scl.y becomes 1 and
		/// pos.y drops by 0.5. Collider size y becomes 2 and its center rises 0.5, so the collider
		/// still covers the original height in the parent's space.
		/// </summary>
		private void Push(){
			Vector3 scl = mInitScale;
			Vector3 pos = mInitPos;
			Vector3 cen = mInitCenter;
			Vector3 siz = mInitSize;
			switch(type){
			case TYPE.Y:
				scl.y *= scale;
				pos.y += -(mInitScale.y - scl.y) * 0.5f;
				siz.y *= (1f/scale);
				cen.y += (siz.y - mInitSize.y) * 0.5f;
				break;
			case TYPE.Z:
				scl.y *= scale;
				// Z moves the button along z rather than y, while still squashing and resizing
				// along y.
				pos.z += (mInitScale.y - scl.y) * 0.5f;
				siz.y *= (1f/scale);
				cen.y += (siz.y - mInitSize.y) * 0.5f;
				break;
			}
			mCollider.center = cen;
			mCollider.size = siz;
			transform.localScale = scl;
			transform.localPosition = pos;
			mIsPush = true;
		}
		
		/// <summary>
		/// Restores the four values Start cached, so Push always starts from the original state
		/// rather than compounding.
		/// </summary>
		private void Neutral(){
			transform.localScale = mInitScale;
			transform.localPosition = mInitPos;
			mCollider.center = mInitCenter;
			mCollider.size = mInitSize;
			mIsPush = false;
		}
	}
}
