/*
 * Shows "Stage:" plus stageNum on this TextMesh at the given sorting order; destroyGameObject
 * removes the object.
 */
using UnityEngine;

namespace velrera
{
public 		class StageNumberTelop : MonoBehaviour
{
	public int 		stageNum;
	public int		sortingOrder;

	void Start()
	{
		GetComponent<TextMesh>().text = "Stage:" + stageNum.ToString();
		GetComponent<TextMesh>().renderer.sortingOrder = sortingOrder;
	}

	void destroyGameObject()
	{
		Destroy( gameObject );
	}
}
}
