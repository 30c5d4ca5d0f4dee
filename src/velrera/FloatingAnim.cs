/*
 * Bobs the object up and down: each frame it advances its own GameTimer and sets local y between
 * from and to, picked by the curve at the timer's inverse rate.
 */
using UnityEngine;


namespace velrera
{
	/// <summary>
	/// 浮遊アニメーション処理
	/// </summary>
	public class FloatingAnim : MonoBehaviour
	{
		// 使用するアニメーションカーブ
		public AnimationCurve animationCurve;
		// 管理を行うタイマー
		public GameTimer timer;
		
		// 座標間補間値
		public float from = 0.0f;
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
			Vector3 pos = this.transform.localPosition;
			// Mathf.Lerp clamps its third argument to 0..1, so curve values outside that range are
			// cut off; for example, from 0, to 2 and curve 0.5 give y 1.
			pos.y = Mathf.Lerp( this.from , this.to , this.animationCurve.Evaluate( this.timer.timeInverseRate ) );
			// 設定
			this.transform.localPosition = pos;			
		}
	}
}
