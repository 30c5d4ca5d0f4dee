/*
 * Crane spawner with a fixed entry side. Start picks the enemy prefab from the rail level plus
 * EnemyLevel, then either puts the enemy straight on the rail in the first wave or runs the crane
 * through SpawnEnemy. Update drives the Idle, Notify, PutEnemy, LiftArm cycle. During Notify the
 * arrow prefab is chosen by where the spawner's rail leads next, and the arrow is rebuilt whenever
 * that rail's point ID changes. Release waits for NotifyTime and for the trigger box to be clear
 * of the Player and Enemy layers by both a frame count and a time span.
 */
using UnityEngine;

namespace velrera {
	public class EnemySpawnerWave : MonoBehaviour
	{
		private enum State : byte
		{
			Idle,
			Notify,
			PutEnemy,
			LiftArm,
		}
		private const int IntersectEnemyFrame = 4;
        /// <summary>
        /// Seconds the box must stay clear after the last overlap. It is checked alongside the
        /// frame counter, so release needs both 4 frames and 0.06 s.
        /// </summary>
        private const float IntersectEnemyTime = 0.06f;
		private const float CatcherSpeed = 10.0f;
		private const float NotifyTime = 3.0f;
		private const float NotifyTimeHighSpeed = 1.0f;
		/// <summary>
		/// Fixed side the enemy enters from; it drives the arrow angle, the collider shape and
		/// offset, and every rail placement.
		/// </summary>
		public RailManager.MapChipConnection PopDirection;
		public string EnemyName;
		/// <summary>
		/// Added to the rail level in Start to pick the prefab suffix.
		/// </summary>
		public int EnemyLevel = 0;
		private int mIntersectEnemyFrameCounter = 0;
        private float mIntersectEnemyTimeCounter = 0;
		private State mState = State.Idle;
		int posX, posY;
		float mTimer;
		
		GameObject mEnemy;
		GameObject mCatcher;
		GameObject mArrow;
		/// <summary>
		/// Point ID the current arrow was built for; if the rail reports a different ID, the arrow
		/// is rebuilt.
		/// </summary>
		byte mArrowPointID;
		/// <summary>
		/// Reverse flag read from the enemy's Train when the arrow is built, and reused for every
		/// later point ID query.
		/// </summary>
		bool mIsReverse;
		
		#region 初期化
		static int mEnemyLayer = -1;	// Enemy
		static int mPlayerLayer = -1;	// Player
		/// <summary>
		/// Trigger box for vertical sides, wider in x than EnemySpawner's.
		/// </summary>
		static Vector3 colliderSize = new Vector3(0.95f, 0.5f, 1.8f);
		static Vector3 halfRailSize = new Vector3(0.4f, 0.0f, 0.4f);
		protected static string craneMoveSound = "foley_movement_crane_my_a_01";
		protected static string craneCatchSound = "foley_movement_crane_catch_my_a_01";
		void Start()
		{
			Vector3 trPos = transform.position;
			posX = Mathf.RoundToInt(trPos.x / RailManager.MapChipSize);
			posY = -Mathf.RoundToInt(trPos.z / RailManager.MapChipSize);
			trPos.x = RailManager.MapChipSize * Mathf.Round(trPos.x / RailManager.MapChipSize);
			trPos.z = RailManager.MapChipSize * Mathf.Round(trPos.z / RailManager.MapChipSize);
			trPos.y = 0.0f;
			transform.position = trPos;
			transform.rotation = Quaternion.Euler(Vector3.zero);

			gameObject.AddComponent<BoxCollider>();
			collider.isTrigger = true;
			GetComponent<BoxCollider>().size = colliderSize;
			if (mEnemyLayer < 0) {
				mEnemyLayer = LayerMask.NameToLayer("Enemy");
			}
			if (mPlayerLayer < 0) {
				mPlayerLayer = LayerMask.NameToLayer("Player");
			}
			mState = State.Idle;
			// A total level of 0 keeps the name, 1 appends Fast, and anything else appends
			// Fastest. For example, rail level 1 plus EnemyLevel 1 gives 2 and loads the Fastest
			// prefab.
			switch (GameObject.Find ("RailManager").GetComponent<RailManager>().getLevel () + EnemyLevel) {
			case 0:
				break;
			case 1:
				EnemyName += "Fast";
				break;
			default:
				EnemyName += "Fastest";
				break;
			}
			
			GameObject prefab = Resources.Load("velrera/Prefabs/Enemy/" + EnemyName) as GameObject;
			
			// In the first wave the enemy is put on the rail at once with its Train active, and
			// the state stays Idle. mEnemy still points to it, so DestroyEnemy removes it too.
			if (EnemyManager.Instance.getIsFirstWave()) {
				// Create Enemy
				mEnemy = Instantiate(prefab) as GameObject;
				mEnemy.transform.parent = this.transform;
				Train enemyTrain = mEnemy.GetComponent<Train>();
				
				// 初期位置情報の設定.
				enemyTrain.DefaultPosX = posX;
				enemyTrain.DefaultPosY = posY;
				enemyTrain.DefaultPos = PopDirection;
				
				enemyTrain.setPositionOnRail(PopDirection, posX, posY, 255, -1.0f);
			} else {
				// Create Enemy
				SpawnEnemy(Resources.Load("velrera/Prefabs/Enemy/" + EnemyName) as GameObject);
			}
		}
		#endregion
		
		void Update(){
			switch (mState) {
			case State.Notify:
				// Hold the Train still while it hangs so it cannot leave the spawn cell.
				if(mEnemy.GetComponent<Train>().enabled){
					mEnemy.GetComponent<Train>().enabled = false;
				}
				// Enemy and catcher descend together from 5 to 1 at CatcherSpeed, clamped at 1.
				if(mEnemy.transform.position.y > 1.0f) {
					Vector3 pos = mEnemy.transform.position;
					pos.y -= Time.deltaTime * CatcherSpeed;
					if(pos.y < 1.0f) {
						pos.y = 1.0f;
					}
					mEnemy.transform.position = pos;
					mCatcher.transform.position = pos;
				} else {
					// Create Arrow
					if (mArrow == null) {
						createNotifyArrow ();
					}
					// Runs every frame so that a change in the rail's point ID swaps the arrow
					// during the wait.
					checkNotifyArrowDirection ();
					mTimer += Time.deltaTime;
					// 最初の数秒 or 高速通知のものはチカチカする
					if (mTimer <= 2.0f) {
						if ((Mathf.FloorToInt(mTimer * 3.0f) & 0x01) == 0) {
							mArrow.transform.GetChild(0).renderer.enabled = false;
						} else {
							mArrow.transform.GetChild(0).renderer.enabled = true;
						}
					} else if ((Mathf.FloorToInt(mTimer * CatcherSpeed) & 0x01) == 0) {
						mArrow.transform.GetChild(0).renderer.enabled = false;
					} else {
						mArrow.transform.GetChild(0).renderer.enabled = true;
					}
					// Both counters count down each frame, and OnTriggerStay refills them while a
					// Player or Enemy overlaps the box.
					mIntersectEnemyFrameCounter--;
                    mIntersectEnemyTimeCounter -= Time.deltaTime;
                    // Release needs more than 3 s elapsed and the box clear for at least four
                    // frames and 0.06 s.
                    if (mTimer > NotifyTime && mIntersectEnemyFrameCounter <= 0 && mIntersectEnemyTimeCounter <= 0.0f) {
						Destroy (mArrow);
						mArrow = null;
						mState = State.PutEnemy;
						mTimer = 0.0f;
						mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Release");
					}
				}
				break;
			// Only the enemy drops from 1 to 0; the catcher stays put.
			case State.PutEnemy:
				if(mEnemy.transform.position.y > 0.0f) {
					Vector3 pos = mEnemy.transform.position;
					pos.y -= Time.deltaTime * CatcherSpeed;
					if(pos.y < 0.0f) {
						pos.y = 0.0f;
					}
					mEnemy.transform.position = pos;
				} else {
					mEnemy.GetComponent<Train>().enabled = true;
					// Once grounded, place the enemy on the rail at the spawner cell again, then
					// forget it so DestroyEnemy no longer affects it.
					mEnemy.GetComponent<Train>().setPositionOnRail(PopDirection, posX, posY, 255, -1.0f);
					mEnemy = null;
					mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Release");
					mState = State.LiftArm;
					mTimer = 0.0f;
					Sound.SE.PlayByOrder(craneCatchSound, mCatcher.transform.position, -1);
				}
				break;
			// Raise the empty catcher to height 5, destroy it and return to Idle.
			case State.LiftArm:
				if(mCatcher.transform.position.y < 5.0f) {
					Vector3 pos = mCatcher.transform.position;
					pos.y += Time.deltaTime * CatcherSpeed;
					mCatcher.transform.position = pos;
				} else {
					Destroy(mCatcher);
					mCatcher = null;
					mState = State.Idle;
				}
				break;
			default: // State.Idle
				// Do nothing
				break;
			}
		}
		
		/// <summary>
		/// Returns false while a spawn is running. Otherwise it starts Notify with a new instance
		/// of prefab, which must carry a Train, hung at height 5 under a new catcher.
		/// </summary>
		public bool SpawnEnemy(GameObject prefab) {
			if(mState != State.Idle) {
				return false;
			}
			mState = State.Notify;
			mTimer = 0.0f;
			
			// Create Enemy
			mEnemy = Instantiate(prefab) as GameObject;
			mEnemy.transform.parent = this.transform;
			Train enemyTrain = mEnemy.GetComponent<Train>();
			
			// 初期位置情報の設定.
			enemyTrain.DefaultPosX = posX;
			enemyTrain.DefaultPosY = posY;
			enemyTrain.DefaultPos = PopDirection;

			enemyTrain.setPositionOnRail (PopDirection, posX, posY, 255, -1.0f);
			enemyTrain.enabled = false;
			Vector3 pos = mEnemy.transform.position;
			pos.y = 5.0f;
			mEnemy.transform.position = pos;
			
			// Create Catcher			
			mCatcher = Instantiate (
				Resources.Load ("velrera/Prefabs/EnemyCatcher") as GameObject, 
				pos,
				mEnemy.transform.rotation) as GameObject;
			mCatcher.transform.parent = this.transform;
			Sound.SE.PlayByOrder(craneMoveSound, mCatcher.transform.position, -1);
			
			// For Left and Right the box becomes 1.8 by 0.5 by 0.95.
			Vector3 colliderSize = EnemySpawnerWave.colliderSize;
			if (((PopDirection & (RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Downward)) != 0) == true) {
				colliderSize = EnemySpawnerWave.colliderSize;
			} else {
				colliderSize = new Vector3(EnemySpawnerWave.colliderSize.z, EnemySpawnerWave.colliderSize.y, EnemySpawnerWave.colliderSize.x);
			}
			GetComponent<BoxCollider>().size = colliderSize;
			// Centers the box 0.4 toward PopDirection; unmatched values use the Right offset.
			switch(PopDirection) {
			case RailManager.MapChipConnection.Upward:
				GetComponent<BoxCollider>().center = new Vector3(0.0f, 0.0f, halfRailSize.z);
				break;
			case RailManager.MapChipConnection.Downward:
				GetComponent<BoxCollider>().center = new Vector3(0.0f, 0.0f, -halfRailSize.z);
				break;
			case RailManager.MapChipConnection.Left:
				GetComponent<BoxCollider>().center = new Vector3(-halfRailSize.x, 0.0f, 0.0f);
				break;
			default: // case RailManager.MapChipConnection.Right:
				GetComponent<BoxCollider>().center = new Vector3(halfRailSize.x, 0.0f, 0.0f);
				break;
			}
			
			return true;
		}
		// スポナーと何かが触れている間呼び出され続ける
		void OnTriggerStay(Collider col){
			if( col.gameObject.layer == mPlayerLayer || col.gameObject.layer == mEnemyLayer ) {
                mIntersectEnemyFrameCounter = IntersectEnemyFrame;
                mIntersectEnemyTimeCounter = IntersectEnemyTime;
			}
		}
		/// <summary>
		/// Builds the arrow only when none exists. The rotation comes from PopDirection, and the
		/// prefab variant from which side the spawner's rail leads to next.
		/// </summary>
		private void createNotifyArrow() {
			if (mArrow == null) {
				float angle = 0.0f;
				switch (PopDirection) {
				case RailManager.MapChipConnection.Upward:
					angle = 180.0f;
					break;
				case RailManager.MapChipConnection.Left:
					angle = 90.0f;
					break;
				case RailManager.MapChipConnection.Downward:
					angle = 0.0f;
					break;
				case RailManager.MapChipConnection.Right:
					angle = 270.0f;
					break;
				default:
					Debug.LogError("EnemySpawner: Invalid Dir");
					break;
				}
				Train enemyTrain = mEnemy.GetComponent<Train>();
				RailManager.MapChipConnection enterPos;
				int dirX, dirY;
				float timerOnCurrentRail;
				// Reads the enemy's entry side. The point ID it returns is overwritten below by
				// the spawner rail's ID for PopDirection.
				enemyTrain.getPositionOnRail (out enterPos, out dirX, out dirY, out mArrowPointID, out timerOnCurrentRail);
				mIsReverse = enemyTrain.getIsReverse ();
				
				Rail currentRail;
				currentRail = RailManager.Instance.getRail (posX, posY);
				mArrowPointID = currentRail.getPointID (PopDirection, mIsReverse);
				// Ask the spawner's rail for the step to the next chip, then turn that step into
				// the side the next chip is entered from: +x enters from Left, -x from Right, +y
				// from Upward, anything else from Downward.
				currentRail.getNextRailDir (out dirX, out dirY, enterPos, mArrowPointID, mIsReverse);
				
				if (dirX > 0) {
					enterPos = RailManager.MapChipConnection.Left;
				} else if (dirX < 0) {
					enterPos = RailManager.MapChipConnection.Right;
				} else if (dirY > 0) {
					enterPos = RailManager.MapChipConnection.Upward;
				} else {
					enterPos = RailManager.MapChipConnection.Downward;
				}
				
				string arrow;
				// The same side as PopDirection uses the S prefab. The side whose bit is
				// PopDirection rotated left by one within four bits uses L (1 becomes 2, 8 becomes
				// 1). Any other side uses R.
				if (enterPos == PopDirection) {
					arrow = "velrera/Prefabs/ArrowNotifyS";
				} else if ((int)enterPos == (((((int)PopDirection) << 1) | (((int)PopDirection) >> 3)) & 0x0f)) {
					arrow = "velrera/Prefabs/ArrowNotifyL";
				} else {
					arrow = "velrera/Prefabs/ArrowNotifyR";
				}
				
				mArrow = Instantiate(
					Resources.Load(arrow) as GameObject,
					transform.position + new Vector3(0, 0.08f, 0),
					Quaternion.Euler(new Vector3(0.0f, angle, 0.0f))) as GameObject;
				mArrow.transform.parent = this.transform;
			}
		}
		/// <summary>
		/// Compares the rail's current point ID with the one the arrow was built for. Clearing
		/// mArrow first is required, because createNotifyArrow only builds when it is null.
		/// </summary>
		private void checkNotifyArrowDirection() {
			byte changedID = RailManager.Instance.getRail (posX, posY).getPointID (PopDirection, mIsReverse);
			if (changedID != mArrowPointID) {
				Destroy (mArrow);
				mArrow = null;
				createNotifyArrow ();
			}
		}
		/// <summary>
		/// Cancels only while the spawner still holds an enemy: it destroys the enemy, catcher and
		/// arrow and returns to Idle. After PutEnemy has handed the enemy to the rail, it does
		/// nothing and the catcher finishes rising.
		/// </summary>
		public void DestroyEnemy(){
			if(mEnemy){
				Destroy(mEnemy.gameObject);
				mEnemy = null;
				if(mCatcher) Destroy(mCatcher);
				if(mArrow) Destroy(mArrow);
				mCatcher = mArrow = null;
				mState = State.Idle;
			}
		}
	}
}
