/*
 * Pushes SystemManager's current score into a NumberDisplay on the same GameObject every frame.
 */
using UnityEngine;

namespace velrera {
public class ScoreDisp : MonoBehaviour
{
	public bool isHighScore = false;

	private NumberDisplay mNumber;

	private int score;

	// Use this for initialization
	void Start ()
	{
		mNumber = GetComponent<NumberDisplay>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		score = SystemManager.Instance.score;
		mNumber.SetNum( score );
	}
}
}
