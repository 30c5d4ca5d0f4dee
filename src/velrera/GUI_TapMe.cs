/*
 * Shows or hides the first child text object; Enable also moves this object to a height of 0.5.
 */
using UnityEngine;

namespace velrera
{
	public class GUI_TapMe : MonoBehaviour
	{
		public void Enable()
        {
            Vector3 pos = transform.position;
            pos.y = 0.5f;
            transform.position = pos;
            
			// テキストオブジェクトをONにする
			transform.GetChild( 0 ).gameObject.SetActive( true );
		}

		public void Disable()
		{
			// テキストオブジェクトをOFFにする
			transform.GetChild( 0 ).gameObject.SetActive( false );
		}
	}
}
