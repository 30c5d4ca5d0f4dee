/*
 * Fills the TextMesh once at Start with the Ranking names, one per line and without a trailing
 * newline; an empty name is shown as "none".
 */
using UnityEngine;

namespace velrera {
public class DispRankingName : MonoBehaviour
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
			string name = Ranking.GetName(i);
			if( name == string.Empty )
			{
				name = "none";
			}

			mTM.text += name;
			if( i != rankNum - 1 )
			{
				mTM.text += "\n";
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
}
