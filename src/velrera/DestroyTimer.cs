/*
 * Removes its own GameObject once LimitTime seconds of scaled frame time have built up; a
 * LimitTime of 0 or less removes it on the first Update.
 */
using UnityEngine;

namespace velrera
{
	/// <summary>
	/// 指定した時間になったら自身の GameObject を削除する
	/// </summary>
	public class DestroyTimer : MonoBehaviour
	{
		float timer = 0;
		
		/// <summary>
		/// 削除までの時間
		/// </summary>
		[SerializeField]
		public float LimitTime = 1.0f;
		
		
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update ()
		{
			// Time.deltaTime follows the time scale, so a time scale of zero holds the countdown.
			timer += Time.deltaTime;
			if( timer >= this.LimitTime ){
				GameObject.Destroy( this.gameObject );
			}
		}
	}
}
