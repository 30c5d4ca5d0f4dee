using UnityEngine;

namespace velrera
{
	public class GridLine : MonoBehaviour {

		// Use this for initialization
		void Start () {
	
			Destroy(gameObject);

		}

	}
}
