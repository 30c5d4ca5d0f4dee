/*
 * Pulses the object's size: each frame it advances its own GameTimer and sets a uniform local
 * scale lerped between from and to by the curve at the timer's inverse rate.
 */
using UnityEngine;


namespace velrera
{
	/// <summary>
	/// 拡大縮小アニメーション処理
	/// </summary>
	public class ScaleAnim : MonoBehaviour
	{
		// 使用するアニメーションカーブ
		public AnimationCurve animationCurve;
		// 管理を行うタイマー
		public GameTimer timer;
		
		// 拡大率間補間値
		public float from = 0.0f;
		/// <summary>
		/// Lerp clamps the curve value to 0..1; with from 0, a curve value of 0 shrinks the object
		/// to nothing.
		/// </summary>
		public float to = 1.0f;
		
		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
			// 時間を進める
			timer.Update();
			// 補間処理
			Vector3 size = Vector3.one * Mathf.Lerp( this.from , this.to , this.animationCurve.Evaluate( this.timer.timeInverseRate ) );
			// 設定
			this.transform.localScale = size;			
		}
	}
}
