/*
 * On tap, puts the player into god mode and asks the GodButtonManager above it to retract the
 * button; if playerObj is unset, the player is looked up by name.
 */
using UnityEngine;

namespace velrera {
public class GodButton : MonoBehaviour
{
	public GameObject playerObj;

	private Player mPlayer;

	// Use this for initialization
	void Start ()
	{
		if( playerObj == null )
		{
			playerObj = GameObject.Find( "Player" );
		}
		mPlayer = playerObj.GetComponent<Player>();
	}

	// Tap.
	void OnTap()
	{
		// プレイヤーをゴッド状態にする
		mPlayer.SetGod();

		// ゴッドボタンの管理オブジェクトに消してもらう
		GetComponentInParent<GodButtonManager>().Hide();
	}
}
}
