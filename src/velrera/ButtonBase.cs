/*
 * Swaps a sprite button between its wait and push sprites in response to tap messages from a
 * controller. On release it plays a sound and sends OnTap to its own object. One static timer,
 * shared by every instance, blocks input for delayTime after any button is released. Update
 * advances that timer at most once per frame and copies the result into each instance's mCanPush.
 */
using UnityEngine;

namespace velrera
{
    public class ButtonBase : MonoBehaviour
    {
        #region 変数、プロパティ
        private SpriteRenderer mSR;

        private bool mCanPush = false;
        public Sprite waitSprite;
        public Sprite pushSprite;

		/// <summary>タップの入力を受け付け可能にする間隔。</summary>
		public float delayTime = 0.1f;
		
        // ディレイ用タイマー (全ボタンで共有し、1フレームに1回だけ進める)
        private static GameTimer delayTimer = new GameTimer();
        /// <summary>
        /// Holds the frame in which the shared timer last advanced, so that with several buttons
        /// only the first Update each frame advances it; delayTimerUp keeps that frame's result for
        /// the rest.
        /// </summary>
        private static int delayTimerFrame = -1;
        private static bool delayTimerUp;

        private static string pushSoundName = "ui_touch_enter_my_h_01";
        #endregion

        void Start()
        {
            mSR = GetComponent<SpriteRenderer>();
        }

        void Update()
        {
            if (delayTimer == null) { mCanPush = true; }
            else
            {
                // A new GameTimer has limitTime 0, so its Update returns true at once and buttons
                // accept input before the first release.
                if (delayTimerFrame != Time.frameCount) { delayTimerFrame = Time.frameCount; delayTimerUp = delayTimer.Update(); }
                mCanPush = delayTimerUp;
            }
        }

        void OnButtonTapDown()
        {
            if (!mCanPush) { return; }
            mSR.sprite = pushSprite;
        }

        void OnButtonTap()
        {
            if (!mCanPush) { return; }
            mSR.sprite = pushSprite;
        }

		void OnButtonTapBeyond()
		{
            if (!mCanPush) { return; }
            mSR.sprite = waitSprite;
        }

        void OnButtonTapUp()
        {
            if (!mCanPush) { return; }
            mSR.sprite = waitSprite;
			// The lock length is the released button's delayTime. Reset sets leftTime to 0, so the
			// shared timer returns false until it has gathered that much time again.
			delayTimer.limitTime = delayTime;
            delayTimer.Reset();
            Sound.SE.PlayByOrder(pushSoundName, transform.position, -1);

            // With the default SendMessage option, Unity reports an error if nothing on this
            // object handles OnTap.
            SendMessage("OnTap");
        }
		#region メソッド
		/// <summary>
		/// ボタンがタップされた時のスプライトをセットする
		/// </summary>
        /// <param name="_waitSprite">待機時のスプライト</param>
        /// <param name="_pushSprite">タップ時のスプライト</param>
        public void SetSprite(Sprite _waitSprite, Sprite _pushSprite)
        {
            this.waitSprite = _waitSprite;
            this.pushSprite = _pushSprite;
            // mSR is assigned in Start, so this must not be called before Start has run.
            mSR.sprite = waitSprite;
        }
		#endregion
	}
}
