/*
 * Snaps the spawner to the map chip grid at ground level, then SpawnItem drops an item from height
 * 5 under a catcher made a child of this object. Update drives the catcher: DOWN lowers catcher
 * and item together to y 0, RELEASE waits 0.5 s, and UP lifts the catcher back to 5, destroys it
 * and returns to NONE.
 */
using UnityEngine;
using static velrera.Sound;

namespace velrera {
public class ItemSpawner : MonoBehaviour {
	private enum CATCHER_STATE {
		NONE,
		DOWN,
		RELEASE,
		UP,
	}

	protected static string craneMoveSound = "foley_movement_crane_my_a_01";
	protected static string craneCatchSound = "foley_movement_crane_catch_my_a_01";
	private const float DEFAULT_Y = 5.0f;
	private const float CATCHER_SPEED = 10.0f;
	private const float CATCHER_RELEASE_TIME = 0.5f;

	private GameObject mItem;
	private GameObject mCatcher;
	private CATCHER_STATE mState;
	private float mTimer;

	private void Start() {
	 	Vector3 pos = transform.position;
	 	// Rounds to the nearest multiple of MapChipSize; with a size of 2, x 4.9 gives 2.45,
	 	// rounds to 2 and becomes 4.
	 	pos.x = RailManager.MapChipSize * Mathf.Round(pos.x / RailManager.MapChipSize);
	 	pos.z = RailManager.MapChipSize * Mathf.Round(pos.z / RailManager.MapChipSize);
	 	pos.y = 0.0f;
	 	transform.position = pos;
	 }

	private void Update() {
		switch(mState) {
			case CATCHER_STATE.NONE:
				break;
			case CATCHER_STATE.DOWN:
				// Only lowers while above 0; once placed at 0 the state changes to RELEASE.
				if(mCatcher.transform.position.y > 0.0f) {
					if(mItem) {
						float y = mCatcher.transform.position.y;
						Vector3 pos = mItem.transform.position;
						// The item's height is derived from the catcher's, and both then take the
						// same position, so the catcher also adopts the item's x and z.
						pos.y = y - Time.deltaTime * CATCHER_SPEED;
						if(pos.y < 0.0f) {
							pos.y = 0.0f;
							mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Release");
							mState = CATCHER_STATE.RELEASE;
							SE.PlayByOrder(craneCatchSound, mCatcher.transform.position);
						}
						mItem.transform.position = pos;
						mCatcher.transform.position = pos;
					}
					else {
						mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Release");
						mState = CATCHER_STATE.RELEASE;
						SE.PlayByOrder(craneCatchSound, mCatcher.transform.position);
					}
				}
				break;
			case CATCHER_STATE.RELEASE:
				// mTimer is reset only in SpawnItem, so each spawn gets a full release delay.
				mTimer += Time.deltaTime;
				if(mTimer > CATCHER_RELEASE_TIME) {
					mState = CATCHER_STATE.UP;
				}
				break;
			case CATCHER_STATE.UP:
				if(mCatcher.transform.position.y < DEFAULT_Y) {
					Vector3 pos = mCatcher.transform.position;
					pos.y += Time.deltaTime * CATCHER_SPEED;
					mCatcher.transform.position = pos;
				}
				else {
					Destroy(mCatcher);
					mCatcher = null;
					mItem = null;
					mState = CATCHER_STATE.NONE;
				}
				break;
		}
	}

	public void SpawnItem(GameObject prefab) {
		// An existing catcher child marks a drop in progress, so calls are ignored until UP
		// destroys it.
		if(transform.childCount > 0) { return; }

		Vector3 pos = transform.position;
		pos.y = DEFAULT_Y;
		mItem = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
		mCatcher = Instantiate(Resources.Load("velrera/Prefabs/Catcher") as GameObject, pos, Quaternion.identity) as GameObject;
		mCatcher.transform.parent = transform;
		mTimer = 0.0f;
		mState = CATCHER_STATE.DOWN;
		mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Catch");
		SE.PlayByOrder(craneMoveSound, mCatcher.transform.position);
	}
}
}
