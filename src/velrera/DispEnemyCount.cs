/*
 * Shows SystemManager's busted-enemy count in the attached TextMesh every frame, starting at "0"
 * and showing negatives as 0.
 */
using UnityEngine;

namespace velrera {
public class DispEnemyCount : MonoBehaviour
{
	private TextMesh mTM;

	// Use this for initialization
	void Start ()
	{
		mTM = GetComponent<TextMesh>();
		mTM.text = "0";
	}
	
	// Update is called once per frame
	void Update ()
	{
		int count = SystemManager.Instance.bustedEnemyCount;
		if( count < 0 )
		{
			count = 0;
		}
		mTM.text = count.ToString();
	}
}
}
