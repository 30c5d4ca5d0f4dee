/*
 * Writes RailManager's getSpawnNum result into the attached TextMesh on every frame.
 */
using UnityEngine;

namespace velrera {
public class DispLevelQuota : MonoBehaviour
{
	private TextMesh mTM;
	
	// Use this for initialization
	void Start ()
	{
		mTM = GetComponent<TextMesh>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		mTM.text = RailManager.Instance.getSpawnNum().ToString();
	}
}
}
