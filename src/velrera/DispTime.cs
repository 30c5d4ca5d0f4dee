/*
 * Shows the remaining time each frame as "Time :" followed by whole seconds padded to three
 * digits; the cast truncates, so 9.9 shows as 009.
 */
using UnityEngine;

namespace velrera {
public class DispTime : MonoBehaviour
{
	private TextMesh mTM;
	private float mTime;

	// Use this for initialization
	void Start ()
	{
		mTM = GetComponent<TextMesh>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		mTime = SystemManager.Instance.leftTime;
		mTM.text = "Time :" + ((int)mTime).ToString( "000" );
	}
}
}
