/*
 * Slides the local x position from from to to along the curve as an externally assigned timer
 * advances each frame.
 */
using UnityEngine;

namespace velrera
{
	public class LoseLifeEffect : MonoBehaviour
	{
		public AnimationCurve curve;
		public GameTimer timer;
		public float from;
		public float to;
	
		// Update is called once per frame
		void Update()
		{
			timer.Update();

			float pos_x = Mathf.Lerp(from, to, curve.Evaluate(timer.timeRate));
			Vector3 pos = transform.localPosition;
			pos.x = pos_x;
			transform.localPosition = pos;
		}
	}
}
