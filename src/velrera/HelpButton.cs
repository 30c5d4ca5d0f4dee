/*
 * On tap, restarts its timer and slides obj from from to to along animCurve in local space. When
 * isOpen is set it also shows the pause camera's first child and cameraObj; otherwise it hides
 * that child.
 */
using UnityEngine;

namespace velrera {
public class HelpButton : MonoBehaviour
{
	public GameObject obj;
	public GameObject cameraObj;
	public bool isOpen;

	public GameTimer timer;
	public GameObject pauseCamera;

	public Vector3 from;
	public Vector3 to;

	public AnimationCurve animCurve;
	
	private bool mIsAnimation;

	// Use this for initialization
	void Start ()
	{
		timer.SetFullTime();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// mIsAnimation starts false, so obj stays put until the first tap, and it is cleared again
		// once the timer is up.
		if( !mIsAnimation )
		{
			return;
		}

		// 時間を進める
		timer.Update();

		// 0 ～ 1倍で、曲線を描く
		float rate = animCurve.Evaluate( timer.timeRate );

		// 描かれた曲線上の点に座標を合わせる
		obj.transform.localPosition = Vector3.Lerp( from , to , rate );

		// クールタイム終了したらfalseに
		if( timer.IsTimeUp() )
		{
			mIsAnimation = false;
		}
	}


	// Tap
	void OnTap()
	{
		timer.Reset();
		mIsAnimation = true;

		if( isOpen )
		{
			// ポーズ画面のカメラのレティクルを表示する
			pauseCamera.transform.GetChild(0).gameObject.SetActive(true);
			// 見せる
			cameraObj.SetActive(true);
		}
		else
		{
			// ポーズ画面のカメラのレティクルを非表示する
			pauseCamera.transform.GetChild(0).gameObject.SetActive(false);
		}
	}
}
}
