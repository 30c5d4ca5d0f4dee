/*
 * Locks selected Euler axes to their starting values. Start records the world rotation, and each
 * LateUpdate, after other scripts have turned the object, copies the recorded angle back into
 * every axis whose flag is set.
 */
using UnityEngine;

namespace velrera
{
	/// <summary>
	/// 回転しない板ポリを作る
	/// </summary>
	public class FixRotation : MonoBehaviour
	{
		public bool x = false;
		public bool y = false;
		public bool z = false;

		// 初期回転値
		private Vector3 defaultRotation;

		// Use this for initialization
		void Start ()
		{
			// 初期回転値を記録しておく
			this.defaultRotation = this.transform.rotation.eulerAngles;
		}

		void LateUpdate()
		{
			// With every flag false, the rotation is only re-encoded through Euler angles.
			Vector3 testRotation = this.transform.rotation.eulerAngles;
			if( this.x )
			{
				testRotation.x = this.defaultRotation.x;
			}
			if( this.y )
			{
				testRotation.y = this.defaultRotation.y;
			}
			if( this.z )
			{
				testRotation.z = this.defaultRotation.z;
			}
			this.transform.rotation = Quaternion.Euler( testRotation );
		}
	}
}
