/*
 * Keeps a shadow sprite flat on the ground under its parent: after movement, it snaps to the
 * parent's origin, pins world height to 0.01 and lies level whatever the parent's rotation.
 */
using UnityEngine;

namespace velrera
{
	public class ShadowSprite : MonoBehaviour
	{
		/// <summary>
		/// A 90-degree turn about x lays a sprite drawn in the XY plane into the XZ plane.
		/// </summary>
		private Quaternion horizontalRotation = Quaternion.Euler( 90.0f , 0.0f , 0.0f );
	
		// Use this for initialization
		void Start ()
		{
		
		}
	
		// Update is called once per frame
		void LateUpdate ()
		{
			// 小数点誤差がライトマップの画素化が起こることがあるので、常にローカル座標は ( 0 , 0 , 0 ) にしておく
			this.transform.localPosition = Vector3.zero;
			// アイテムの上に配置
			Vector3 pos = this.transform.position;
			pos.y = 0.01f;	// 地形の上に出すために 0.01m だけ上げておく (固定値)
			this.transform.position = pos;
			
			// 横向きにする( 影を横向きに他のオブジェクトが作るので、描画する影も横向きで表示する )
			this.transform.rotation = this.horizontalRotation;
		}
	}
}
