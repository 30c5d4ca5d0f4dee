/*
 * Builds the ranking score column once at Start: each local score is padded to three digits and
 * its digits are spaced out, so 42 becomes "0 4 2", with one rank per line.
 */
using UnityEngine;

namespace velrera {
public class DispRankingScore : MonoBehaviour
{
	private TextMesh mTM;

	// Use this for initialization
	void Start ()
	{
		int rankNum = Ranking.rankNum;
		mTM = GetComponent<TextMesh>();

		mTM.text = string.Empty;
		for( int i = 0 ; i < rankNum ; i++ )
		{
			string score = Ranking.GetScore_Local(i).ToString( "000" );
			// Only the first three characters are used, so 1000 would show as "1 0 0".
			mTM.text += score.Substring( 0 , 1 );
			mTM.text += " ";
			mTM.text += score.Substring( 1 , 1 );
			mTM.text += " ";
			mTM.text += score.Substring( 2 , 1 );
			if( i != rankNum - 1 )
			{
				mTM.text += "\n";
			}
		}
	}
}
}
