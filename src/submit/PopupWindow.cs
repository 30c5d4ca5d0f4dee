/*
 * The popup shown after a result: ResultManager opens the high-score window and the plain one,
 * and SceneChangeButton asks whether one shows and stops them before a scene change. Instance is
 * the scene's popup, null where a scene has none.
 */
using UnityEngine;

namespace submit{
	public class PopupWindow : MonoBehaviour {

		public static PopupWindow Instance;

		public GameObject popupWindow;			// 通常のポップアップ
		public GameObject popupWindowHighScore;	// ハイスコア時のポップアップ

		void Awake () {
			Instance = this;
		}

		// ハイスコア時のポップアップを表示
		public void DisplayPopupWindowHighScore () {
			popupWindowHighScore.SetActive(true);
		}

		// 通常のポップアップを表示
		public void DisplayPopupWindow () {
			popupWindow.SetActive(true);
		}

		// どちらかのポップアップが表示中か
		public bool IsPopupWindow () {
			return popupWindow.activeSelf || popupWindowHighScore.activeSelf;
		}

		// ポップアップを閉じる
		public void StopPopupWindow () {
			popupWindow.SetActive(false);
			popupWindowHighScore.SetActive(false);
		}
	}
}
