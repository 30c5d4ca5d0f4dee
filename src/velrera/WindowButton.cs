/*
 * Slides obj in world space from from to to along animCurve while the timer runs. An open button
 * shows obj and restarts the timer only if obj is hidden. A close button restarts the timer only
 * when obj is shown and the previous run has finished, and hides obj once timeRate reaches 1.
 */
using UnityEngine;

namespace velrera {
public class WindowButton : MonoBehaviour
{
	public GameObject obj;
	public bool isOpen;

	public GameTimer timer;

	public Vector3 from;
	public Vector3 to;

	public AnimationCurve animCurve;

	// Use this for initialization
	void Start ()
	{
		timer.SetFullTime();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// 時間を進めて終了したら飛ばす
		if( !timer.Update() )
		{
			// 0 ～ 1倍で、曲線を描く
			float rate = animCurve.Evaluate( timer.timeRate );

			// 描かれた曲線上の点に座標を合わせる
			obj.transform.position = Vector3.Lerp( from , to , rate );

			// クールタイムが終わったら、見えなくする
			if( !isOpen )
			{
				if( timer.timeRate >= 1 )
				{
					obj.SetActive( false );
				}
			}

			
		}
	}


	// Tap.
	void OnTap()
	{
		if( isOpen )
		{
			// Ignoring taps while obj is active keeps an open slide from restarting.
			if( !obj.activeSelf )
			{
				obj.SetActive( true );
				timer.Reset();
			}
		}
		else
		{
			if( obj.activeSelf )
			{
				if( timer.timeRate >= 1 )
				{
					timer.Reset();
				}
			}
		}
	}
}
}
