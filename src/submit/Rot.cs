/*
 * Turns this object -3 degrees about its z axis each frame, regardless of frame time.
 */
using UnityEngine;

namespace submit{
	public class Rot : MonoBehaviour {
	
		// Update is called once per frame
		void Update () {
			transform.Rotate(Vector3.forward*-3);
		}
	}
}
