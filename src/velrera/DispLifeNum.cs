/*
 * Drives one life icon. The instance whose lifeNumber is n is white while at least n lives remain
 * and black otherwise. The instance with lifeNumber 1 also throbs its scale along heartAnimCurve
 * while exactly one life is left, looping its own timer.
 */
using UnityEngine;

namespace velrera {
public class DispLifeNum : MonoBehaviour
{
	private SpriteRenderer mSR;
	private int mLeftLife = 0;
	public int lifeNumber = 0;

	public AnimationCurve heartAnimCurve;
	public GameTimer heartAnimTimer;
	private float mInitScale;

	// Use this for initialization
	void Start ()
	{
		mInitScale = this.transform.localScale.x;
		mSR = GetComponent<SpriteRenderer>();
	}

	// Update is called once per frame
	void Update ()
	{
		// 残機種数が変更されたら、表示を変更する
		if( mLeftLife != SystemManager.Instance.leftLife )
		{
			// 変更を保存
			mLeftLife = SystemManager.Instance.leftLife;

			// For example, lifeNumber 3 with 2 lives left turns the icon black.
			if( mLeftLife >= lifeNumber )
			{
				mSR.color = Color.white;
			}
			else
			{
				mSR.color = Color.black;
			}
		}

		// Only the first icon animates; other icons keep their scale.
		if( lifeNumber == 1 )
		{
			// タイマー更新
			heartAnimTimer.Update();

			if( mLeftLife == 1 )
			{
				// 0 ～ 1倍で、曲線を描く
				float rate = heartAnimCurve.Evaluate( heartAnimTimer.timeRate );
				// 描かれた曲線上の点に大きさを合わせる
				transform.localScale = Vector3.one * ( mInitScale * rate );
			}
			else
			{
				// 通常の大きさに戻しておく
				transform.localScale = Vector3.one * mInitScale;
			}

			// Resetting on time-up makes the throb repeat for as long as one life remains.
			if( heartAnimTimer.IsTimeUp() )
			{
				// タイマーを初期化
				heartAnimTimer.Reset();
			}
		}
	}
}
}
