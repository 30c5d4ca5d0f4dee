/*
 * On tap, stops any popup window and then changes scene through SceneManager, either to nextScene
 * or, with reloadScene set, to the scene now loaded.
 */
using UnityEngine;

namespace velrera {
public class SceneChangeButton : MonoBehaviour
{
	// パブリック変数
	public string nextScene;
	public bool reloadScene = false; // Reloadフラグ

	// Tap.
	void OnTap()
	{
		sub_PopupAction();
		// シーン変更.
		if ( reloadScene == false )
		{
			// 次の情報を送る
			SceneManager.SceneChange( nextScene );
		}
		else
		{
			nextScene = Application.loadedLevelName;
			
			// 次の情報を送る
			SceneManager.SceneChange( nextScene );

		}

	}
	
	/// <summary>
	/// 共通項目のポップアップ停止処理
	/// </summary>
	void sub_PopupAction()
	{
		// [主共]シーン変更時にポップアップ
		if ( submit.PopupWindow.Instance != null )
		{
			// フラグ発動中ならそのまま(Falseの時次の所入れられない)
			if ( submit.PopupWindow.Instance.IsPopupWindow() == false )
			{
				return ;
			}
			submit.PopupWindow.Instance.StopPopupWindow();
		}
	}
}
}
