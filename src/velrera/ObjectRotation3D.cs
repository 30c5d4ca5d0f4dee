/*
 * Spins the object without end about one axis chosen in the Inspector, at speed degrees per
 * second, in the space given by relativeTo.
 */
using UnityEngine;

namespace velrera
{
	/// <summary>
	/// 回転するアイテムの処理
	/// </summary>
	public class ObjectRotation3D : MonoBehaviour
	{
		// Unity 上のツールで設定する
		public enum ROTATE_AXIS
		{
			X , 
			Y ,
			Z ,
		}
		
		// 回転速度 ( deg/秒 )
		public float speed = 1.0f;
		// 回転のスペースの原点
		public Space relativeTo;
		// 回転軸
		public ROTATE_AXIS axis = ROTATE_AXIS.Y;

		// 回転軸の世界座標
		private Vector3 v3axis = Vector3.zero;
		
		// Use this for initialization
		void Start ()
		{
			// The axis is read only once, so changing axis after Start has no effect.
			switch( this.axis )
			{
				case ROTATE_AXIS.X:
				{
					// Whether this vector is local or world depends on relativeTo when Rotate is
					// called.
					this.v3axis = Vector3.right;
				}
				break;
			
				case ROTATE_AXIS.Y:
				{
					this.v3axis = Vector3.up;
				}
				break;
			
				case ROTATE_AXIS.Z:
				{
					this.v3axis = Vector3.forward;
				}
				break;
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
			// speed ( deg/秒 ) * Time.deltaTime ( 秒 ) で、今回の回転角度を求める
			this.transform.Rotate( this.v3axis , this.speed * Time.deltaTime , this.relativeTo );
		}
	}
}
