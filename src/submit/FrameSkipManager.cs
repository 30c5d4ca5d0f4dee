/*
 * Reports skipped frames: isFrameSkip is true while the last frame took longer than
 * skipThreshold seconds, and false otherwise. sub_frameSkip pauses the game while it is true.
 */
using UnityEngine;

namespace submit{
	public class FrameSkipManager : MonoBehaviour {

		public static FrameSkipManager Instance;

		public float skipThreshold = 0.1f;	// これより長いフレームはフレームスキップ(秒)

		public bool isFrameSkip {
			private set;
			get;
		}

		void Awake () {
			Instance = this;
		}

		void Update () {
			isFrameSkip = (Time.unscaledDeltaTime > skipThreshold);	// timeScaleに関係なく実時間で見る
		}
	}
}
