/*
 * Shows the score as three spaced digits, for example 7 as "0 0 7", and rebuilds the text only
 * when SystemManager's score differs from the cached copy.
 */
using UnityEngine;

namespace velrera {
public class DispScore : MonoBehaviour
{
	private TextMesh mTM;
	
	private int mScore;

	// Use this for initialization
	void Start ()
	{
		mTM = GetComponent<TextMesh>();
		// mScore is still 0 here, so the first text is "0 0 0" until the score changes.
		mTM.text = mScore.ToString( "000" ).Substring( 0 , 1 );
		mTM.text += " ";
		mTM.text += mScore.ToString( "000" ).Substring( 1 , 1 );
		mTM.text += " ";
		mTM.text += mScore.ToString( "000" ).Substring( 2 , 1 );
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( mScore != SystemManager.Instance.score )
		{
			mScore = SystemManager.Instance.score;
			mTM.text = mScore.ToString( "000" ).Substring( 0 , 1 );
			mTM.text += " ";
			mTM.text += mScore.ToString( "000" ).Substring( 1 , 1 );
			mTM.text += " ";
			mTM.text += mScore.ToString( "000" ).Substring( 2 , 1 );
		}
	}
}
}
