/*
 * Holds a capture interval, delayFrame, which defaults to 10 frames and is set in the Inspector;
 * its per-frame methods do no work.
 */
using UnityEngine;

namespace velrera {
public class Debug_ScreenCapture : MonoBehaviour
{
	private bool isContiniousScreenShotting;	// 連続撮影中か
	private int continiousScreenShotCount;	// 撮影を行った回数
	
	// 今回ファイル保存で使用するファイル名
	private string fileNameContinious;

	// 撮影間隔
	public int delayFrame = 10;

	private int count;

	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
}
