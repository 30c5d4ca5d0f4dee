/*
 * During the PLAY_GAME and MOVE_STAGE states, mirrors FrameSkipManager's flag onto Pauser. Pause
 * or Resume is called only on the frame the flag changes, which m_isFrameSkip tracks.
 */
using UnityEngine;

namespace velrera{
	// Frameskip対応用
	public class sub_frameSkip : MonoBehaviour {

		private bool	m_isFrameSkip = false;

		void Start () {
		
		}

		void Update () {	
			if (StateManager.Instance.getState() != StateManager.STATE.PLAY_GAME &&
				StateManager.Instance.getState() != StateManager.STATE.MOVE_STAGE) {
				return;
			}
			if (submit.FrameSkipManager.Instance.isFrameSkip) {
				if (m_isFrameSkip == false) {
					m_isFrameSkip = true;
					Pauser.Pause();
				}
			}
			else {
				if (m_isFrameSkip == true) {
					m_isFrameSkip = false;
					Pauser.Resume();
				}
			}
		}
	}
}
