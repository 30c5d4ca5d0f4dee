/*
 * On tap, calls RailManager.resetStartStage.
 */
using UnityEngine;

namespace velrera {
public class ResetLevelButton : MonoBehaviour
{
	// Tap.
	void OnTap()
	{
		// リトライスタートにつなげる
		RailManager.resetStartStage();
	}
}
}
