/*
 * Drops an enemy onto a rail chip with a crane. SpawnEnemy picks a random allowed side, places the
 * enemy's Train on the rail, lifts it to height 5 and creates a catcher above it. Update then runs
 * a staged cycle: the enemy and catcher descend together to height 1, and an arrow blinks for at
 * least NotifyTime seconds and until nothing on the Player or Enemy layer has touched the trigger
 * for a few frames. The enemy then drops to the ground, its Train is re-enabled and placed again,
 * and the empty catcher rises and is destroyed. SpawnEnemy refuses new requests until that cycle
 * is back at Idle.
 */
using UnityEngine;

namespace velrera 
{
    public class EnemySpawner : MonoBehaviour
    {
        /// <summary>
        /// Crane cycle stages. Only Idle lets SpawnEnemy start a new spawn, and Update advances
        /// Notify, PutEnemy and LiftArm in that order.
        /// </summary>
        private enum State : byte
        {
            Idle,
            Notify,
            PutEnemy,
            LiftArm,
        }
        /// <summary>
        /// Number of Update calls that must pass after the last trigger overlap before Notify may
        /// end; OnTriggerStay resets mIntersectEnemyFrameCounter to this.
        /// </summary>
        private const int IntersectEnemyFrame = 4;
        /// <summary>
        /// Vertical speed in units per second for every crane move, and also the blink rate: at 10
        /// the arrow toggles every 0.1 s.
        /// </summary>
        private const float CatcherSpeed = 10.0f;
        /// <summary>
        /// Minimum seconds the arrow is shown at height 1 before release is allowed.
        /// </summary>
        private const float NotifyTime = 3.0f;
        /// <summary>
        /// Inspector flags for the sides the enemy may enter from; Start ORs them into mCanPopDir.
        /// </summary>
        public bool SpawnFromUpward = false;
        public bool SpawnFromLeft = false;
        public bool SpawnFromDownward = false;
        public bool SpawnFromRight = false;
        private int mIntersectEnemyFrameCounter = 0;
        /// <summary>
        /// Side chosen by the last SpawnEnemy, used for the arrow angle, the collider offset and
        /// the final rail placement.
        /// </summary>
        private RailManager.MapChipConnection mEnemyDir = RailManager.MapChipConnection.Left;
        /// <summary>
        /// Bit set of allowed sides; Start builds it and falls back to All when every flag is off.
        /// </summary>
        private RailManager.MapChipConnection mCanPopDir;
        private State mState = State.Idle;
        public int Priority = 0;
        /// <summary>
        /// Grid cell of the spawner, computed once in Start and passed to every setPositionOnRail
        /// call.
        /// </summary>
        int posX, posY;
        /// <summary>
        /// Seconds spent in the current stage, reset at each stage change.
        /// </summary>
        float mTimer;

        GameObject mEnemy;
        GameObject mCatcher;
        GameObject mArrow;

        #region 初期化
        /// <summary>
        /// Layer indices shared by all spawners and looked up only by the first Start; -1 means not
        /// yet looked up.
        /// </summary>
        static int mEnemyLayer = -1;	// Enemy
        static int mPlayerLayer = -1;	// Player
        /// <summary>
        /// Trigger box for a vertical side, long along z; SpawnEnemy swaps x and z for Left and
        /// Right.
        /// </summary>
        static Vector3 colliderSize = new Vector3(0.8f, 0.5f, 1.8f);
        /// <summary>
        /// Offset that shifts the trigger center 0.4 units toward the chosen side.
        /// </summary>
        static Vector3 halfRailSize = new Vector3(0.4f, 0.0f, 0.4f);
        protected static string craneMoveSound = "foley_movement_crane_my_a_01";
        protected static string craneCatchSound = "foley_movement_crane_catch_my_a_01";
        void Start()
        {
            Debug.LogError("EnemySpawner: Do not use this!");

            Vector3 trPos = transform.position;
            // Grid coordinates from world position: x maps directly, while z is negated so grid Y
            // grows as world z falls. With a chip size of 2, x = 5.2 gives posX = 3 and z = -4.1
            // gives posY = 2.
            posX = Mathf.RoundToInt(trPos.x / RailManager.MapChipSize);
            posY = -Mathf.RoundToInt(trPos.z / RailManager.MapChipSize);
            // Snap the spawner to the center of its chip on the ground with no rotation, so the
            // collider offsets and arrow rotations below line up with world axes; with chip size
            // 2, x = 5.2 becomes 6.
            trPos.x = RailManager.MapChipSize * Mathf.Round(trPos.x / RailManager.MapChipSize);
            trPos.z = RailManager.MapChipSize * Mathf.Round(trPos.z / RailManager.MapChipSize);
            trPos.y = 0.0f;
            transform.position = trPos;
            transform.rotation = Quaternion.Euler(Vector3.zero);

            if (SpawnFromUpward) {
                mCanPopDir |= RailManager.MapChipConnection.Upward;
            }
            if (SpawnFromLeft) {
                mCanPopDir |= RailManager.MapChipConnection.Left;
            }
            if (SpawnFromDownward) {
                mCanPopDir |= RailManager.MapChipConnection.Downward;
            }
            if (SpawnFromRight) {
                mCanPopDir |= RailManager.MapChipConnection.Right;
            }
            // With no side enabled, the random pick in SpawnEnemy could never match, so every side
            // is allowed instead.
            if (mCanPopDir == 0) {
                Debug.LogError ("EnemySpawner: No Pop Dir");
                mCanPopDir = RailManager.MapChipConnection.All;
            }

            // OnTriggerStay listens on this trigger box; SpawnEnemy replaces its size and center
            // on each spawn to face the chosen side.
            gameObject.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            GetComponent<BoxCollider> ().size = colliderSize;
            if (mEnemyLayer < 0) {
                mEnemyLayer = LayerMask.NameToLayer ("Enemy");
            }
            if (mPlayerLayer < 0) {
                mPlayerLayer = LayerMask.NameToLayer ("Player");
            }
            mState = State.Idle;
        }
        #endregion

        void Update(){
            switch (mState) {
            // Notify first lowers the enemy and catcher together, then shows the blinking arrow
            // until release is allowed.
            case State.Notify:
                // Keep the Train frozen while it hangs from the crane, even if something has
                // re-enabled it.
                if(mEnemy.GetComponent<Train>().enabled){
                    mEnemy.GetComponent<Train>().enabled = false;
                }
                // Descend at CatcherSpeed and clamp at 1; from height 5 this takes 0.4 s. The
                // catcher is moved to the same point so the enemy stays in its grip.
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
                        // Arrow yaw per side: Downward 0, Left 90, Upward 180, Right 270 degrees;
                        // any other value logs an error and keeps 0.
                        float angle = 0.0f;
                        switch (mEnemyDir) {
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
                        // The arrow sits 0.08 above the spawner and is parented to it; it is
                        // created once per Notify and destroyed on release.
                        mArrow = Instantiate(
                            Resources.Load("velrera/Prefabs/ArrowNotify") as GameObject,
                            transform.position + new Vector3(0, 0.08f, 0),
                            Quaternion.Euler(new Vector3(0.0f, angle, 0.0f))) as GameObject;
                        mArrow.transform.parent = this.transform;
                    }
                    mTimer += Time.deltaTime;
                    // The parity of elapsed tenths of a second drives the blink: mTimer 0.05 gives
                    // 0 and hides the arrow, 0.15 gives 1 and shows it.
                    if ((Mathf.FloorToInt(mTimer * CatcherSpeed) & 0x01) == 0) {
                        mArrow.transform.GetChild(0).renderer.enabled = false;
                    } else {
                        mArrow.transform.GetChild(0).renderer.enabled = true;
                    }
                    // Counts down every frame. While anything on the Player or Enemy layer
                    // overlaps, OnTriggerStay pushes it back to 4, so release waits until the box
                    // has been clear for about four frames.
                    mIntersectEnemyFrameCounter--;
                    // Both conditions must hold: more than 3 s elapsed and the spawn box clear.
                    if (mTimer > NotifyTime && mIntersectEnemyFrameCounter <= 0) {
                        Destroy (mArrow);
                        mArrow = null;
                        mState = State.PutEnemy;
                        mTimer = 0.0f;
                        mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Release");
                    }
                }
                break;
            // PutEnemy drops only the enemy, from 1 to 0, which takes 0.1 s; the catcher stays
            // where it is.
            case State.PutEnemy:
                if(mEnemy.transform.position.y > 0.0f) {
                    Vector3 pos = mEnemy.transform.position;
                    pos.y -= Time.deltaTime * CatcherSpeed;
                    if(pos.y < 0.0f) {
                        pos.y = 0.0f;
                    }
                    mEnemy.transform.position = pos;
                } else {
                    // Once grounded, re-enable the Train and place it on the rail at the spawner
                    // cell again. The spawner then drops its reference, so nothing later in this
                    // class touches that enemy.
                    mEnemy.GetComponent<Train>().enabled = true;
                    mEnemy.GetComponent<Train>().setPositionOnRail(mEnemyDir, posX, posY, 255, -1.0f);
                    mEnemy = null;
                    mCatcher.transform.GetChild(0).GetComponent<Animator>().Play("Release");
                    mState = State.LiftArm;
                    mTimer = 0.0f;
                    Sound.SE.PlayByOrder(craneCatchSound, mCatcher.transform.position, -1);
                }
                break;
            // LiftArm raises the empty catcher at CatcherSpeed until height 5, then destroys it
            // and returns to Idle, which lets SpawnEnemy run again.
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
        /// Starts a crane spawn with the given prefab, which must carry a Train, and returns true.
        /// While a spawn is in progress it returns false and changes nothing.
        /// </summary>
        public bool SpawnEnemy(GameObject prefab) {
            if(mState != State.Idle) {
                return false;
            }
            mState = State.Notify;
            mTimer = 0.0f;

            // 出現方向を乱数で決定.
            do {
                // Draw one of the single-bit values 1, 2, 4 or 8 (Random.Range excludes 4) and
                // retry until it falls in mCanPopDir.
                mEnemyDir = (RailManager.MapChipConnection)(1 << Random.Range(0, 4));
            } while( (mEnemyDir & mCanPopDir) == 0 );

            // Create Enemy
            mEnemy = Instantiate(prefab) as GameObject;
            mEnemy.transform.parent = this.transform;
            Train enemyTrain = mEnemy.GetComponent<Train>();

            // 初期位置情報の設定.
            enemyTrain.DefaultPosX = posX;
            enemyTrain.DefaultPosY = posY;
            enemyTrain.DefaultPos = mEnemyDir;

            // Placing on the rail first sets the enemy's ground position and facing; the height is
            // then raised to 5 so the crane can carry it down.
            enemyTrain.setPositionOnRail (mEnemyDir, posX, posY, 255, -1.0f);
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

            // Vertical sides keep the box long along z; horizontal sides swap x and z, giving 1.8
            // by 0.5 by 0.8.
            Vector3 colliderSize = EnemySpawner.colliderSize;
            if (((mEnemyDir & (RailManager.MapChipConnection.Upward | RailManager.MapChipConnection.Downward)) != 0) == true) {
                colliderSize = EnemySpawner.colliderSize;
            } else {
                colliderSize = new Vector3(EnemySpawner.colliderSize.z, EnemySpawner.colliderSize.y, EnemySpawner.colliderSize.x);
            }
            GetComponent<BoxCollider>().size = colliderSize;
            // Shift the box 0.4 toward the chosen side; any value not matched falls to the Right
            // offset.
            switch(mEnemyDir) {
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
			// Only the Player and Enemy layers hold back the release; other colliders are ignored.
			if( col.gameObject.layer == mPlayerLayer || col.gameObject.layer == mEnemyLayer ) {
				mIntersectEnemyFrameCounter = IntersectEnemyFrame;
			}
		}
    }
}
