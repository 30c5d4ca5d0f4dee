/*
 * Each frame looks up a GameObject by parentName and reparents this object under it; once the
 * object has a parent, the component destroys itself.
 */
using UnityEngine;

namespace velrera
{
public class SetParent : MonoBehaviour {
	
	public string parentName;

	void Start () {
	
	}
	
	void Update () {
	
	
		if ( transform.parent != null ) {
			Destroy(this);
		}
		
		GameObject parent = GameObject.Find(parentName);
		
		if ( parent != null ) {
			transform.parent = parent.transform;
		}
	}


}
}
