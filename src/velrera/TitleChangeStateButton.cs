/*
 * On tap, switches TitleManager to nextState, or back to INIT if it is already there, so one
 * button both opens and closes its screen; taps are ignored during name entry.
 */
using UnityEngine;

namespace velrera {
public class TitleChangeStateButton : MonoBehaviour
{
	public TitleManager.STATE nextState;
	public bool isReturnTitle;		// 親オブジェクトを辿ってTitleManagerに行けなかったので足した

	// Tap.
	void OnTap()
	{
		// もしも、ユーザー名入力が起動中なら、この処理は行わない
		if ( TitleManager.Instance.isNameInputing == true )
		{
			return ;
		}
		

		if( TitleManager.Instance.getState() == nextState )
		{
			TitleManager.Instance.changeState( TitleManager.STATE.INIT );
		}
		else
		{
			TitleManager.Instance.changeState( nextState );
		}
	}
}
}
