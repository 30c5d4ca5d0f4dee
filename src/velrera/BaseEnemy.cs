/*
 * Base enemy riding a Train component, driven by a per-frame state machine that moves, falls,
 * turns around or flies off when hit. Update raises a one-frame entry flag whenever the state
 * field changes, so each state does its setup once and then runs every frame. Trigger callbacks
 * and Turn only write the state, and Update acts on it next frame. Start, the flying state and
 * OnDestroy keep the shared SystemManager enemy counts in step. A trail object is created
 * alongside the enemy and removed with it.
 */
using UnityEngine;


namespace velrera
{
	public class BaseEnemy : MonoBehaviour
	{
		/// <summary>
		/// Half-width in degrees of the cone in front of the enemy used by the intersection tests;
		/// cos 55° is about 0.574.
		/// </summary>
		protected const float mAttackAngle = 55.0f;
		[SerializeField] protected int EnemyMaxLife = 1;

		protected enum STATE { NONE, MOVE, FALL_DOWN, LIE_DOWN, STAND_UP, TURN, FLYING, DEATH }
		
		public float fallDownTime = 0.25f;
		public AnimationCurve fallDownCurve;
		public float lieDownTime = 1.0f;
		public float standUpTime = 0.25f;
		public float turnTime = 0.5f;
		public AnimationCurve turnCurve;

		/// <summary>
		/// Set from EnemyMaxLife in Start; FALL_DOWN ends in DEATH rather than LIE_DOWN once this
		/// is below 1.
		/// </summary>
		protected int EnemyLife;

		protected STATE mState = STATE.MOVE;
		/// <summary>
		/// Starts at NONE, the enum default, so the first Update sees a change and runs the MOVE
		/// entry step.
		/// </summary>
		private STATE mPreState;
		/// <summary>
		/// True for exactly one Update after a state change; cleared at the end of each Update.
		/// </summary>
		private bool mIsChangeState = false;
		private GameTimer mTimer;
		public bool IsDemo = false;

		private Train mTrain;
		protected GameObject mTrail;

		/// <summary>
		/// Layer indices shared by every enemy, looked up by name once; -1 means not yet resolved.
		/// </summary>
		protected static int mPlayerLayer = -1;
		protected static int mPlayerAttackLayer = -1;
		protected static int mEnemyLayer = -1;
		protected static int mEnemyAttackLayer = -1;
		protected static string damagedSoundName = "impact_hit_m_w_e_01";
		protected static string walkSoundName = "foley_movement_robot_walk_w_b_01_lp";
		protected static string attackSoundName = "impact_hit_m_robot_w_a_01";

		void Start () {

			if( mPlayerLayer < 0 ){
				mPlayerLayer = LayerMask.NameToLayer("Player");
			}
			if( mPlayerAttackLayer < 0 ){
				mPlayerAttackLayer = LayerMask.NameToLayer("PlayerAttack");
			}
			if( mEnemyLayer < 0 ){
				mEnemyLayer = LayerMask.NameToLayer("Enemy");
			}
			if( mEnemyAttackLayer < 0 ){
				mEnemyAttackLayer = LayerMask.NameToLayer("EnemyAttack");
			}

			EnemyLife = EnemyMaxLife;

			// Register this enemy's weight in the remaining count; FLYING or OnDestroy takes it
			// back off.
			SystemManager.Instance.leftEnemy += enemyCount();

			mTrain = this.GetComponent<Train>();

			// The capsule is the normal hit shape; the sphere is only enabled while turning.
			this.GetComponent<CapsuleCollider>().enabled = true;
			this.GetComponent<SphereCollider>().enabled = false;

			createTrail();
		}

		private Quaternion mStandRot;
		private Quaternion mFallDownRot;
		private Quaternion m180Rot;

		protected Vector3 mAttackedDir;

		protected void Update()
		{
			// Comparing with the previous state raises the entry flag for one frame.
			if( mState != mPreState ){
				mPreState = mState;
				mIsChangeState = true;
			}

			switch( mState ){
			case STATE.MOVE:
				if( mIsChangeState ){
					Sound.SE.PlayByOrder(walkSoundName, transform.position, - 1);
					mTrain.enabled = true;
					this.GetComponent<CapsuleCollider>().enabled = true;
					this.GetComponent<SphereCollider>().enabled = false;
				}

				// Keep the looping walk sound following the enemy each frame.
				Sound.SE.SetPosition(walkSoundName, transform.position);
					
				// none
				break;
			case STATE.FALL_DOWN:
				if( mIsChangeState ){
					mTrain.enabled = false;
					mStandRot = transform.rotation;
					// The lying pose is the current rotation tipped 90 degrees around the local
					// forward axis.
					mFallDownRot = transform.rotation * Quaternion.Euler(- Vector3.forward * 90.0f) ;
					mTimer = new GameTimer(fallDownTime);
				}
				float a = fallDownCurve.Evaluate(mTimer.timeRate);
				transform.rotation = Quaternion.Lerp(mStandRot, mFallDownRot, a);
				// Once the timer reports done, a living enemy lies down and a dead one moves to
				// DEATH, which does nothing further.
				if( mTimer.Update() ){
					if( EnemyLife >= 1 ){
						mState = STATE.LIE_DOWN;
					}else{
						mState = STATE.DEATH;
					}
					transform.rotation = mFallDownRot;
				}
				break;
			case STATE.LIE_DOWN:
				if( mIsChangeState ){
					mTimer = new GameTimer(lieDownTime);
				}
				if( mTimer.Update() ){
					// After the lie-down time the enemy is removed; OnDestroy then takes it off
					// the remaining count.
					Destroy(this.gameObject);
					mState = STATE.STAND_UP;
				}
				break;
			case STATE.STAND_UP:
				if( mIsChangeState ){
					mTimer = new GameTimer(standUpTime);
				}
				float b = fallDownCurve.Evaluate(mTimer.timeRate);
				transform.rotation = Quaternion.Lerp(mFallDownRot, mStandRot, b);
				if(mTimer.Update()){
					transform.rotation = mStandRot;
				}
				
				break;
			case STATE.TURN:
				if( mIsChangeState ){
					// Entering a turn hides the trail; updateTurn shows it again when the turn
					// ends.
					Sound.SE.PlayByOrder( "fx_other_tern_w_a_01", transform.position, - 1 );
					if( mTrail != null ){
						mTrail.SetActive(false);
					}
				}
				updateTurn();
				break;
			case STATE.FLYING:
				if( mIsChangeState ){
					Sound.SE.StopByOrder(walkSoundName, - 1);
					Sound.SE.PlayByOrder( damagedSoundName, transform.position, - 1 );
					mTrain.enabled = false;
					// mAttackedDir points from enemy to player, so negating it pushes away from
					// the player. Example: a player on +x gives (1,0,0) and a force of (-1000,
					// 1500, 0).
					Vector3 force = -mAttackedDir * 1000.0f + Vector3.up * 1500.0f;
					rigidbody.AddForce(force);
					rigidbody.useGravity = true;
					// 必要最低限のコライダーだけ残して消してしまう
					this.GetComponent<CapsuleCollider>().enabled = false;
					this.GetComponent<SphereCollider>().enabled = false;
					// The flying body is removed two seconds after launch.
					mTimer = new GameTimer(2);
					// Score, remaining count and busted count change once here; OnDestroy skips
					// its decrement for FLYING so the enemy is not subtracted twice.
					SystemManager.Instance.score += enemyCount();
					if( SystemManager.Instance != null ){
						SystemManager.Instance.leftEnemy -= enemyCount();
					}
					SystemManager.Instance.AddBustedEnemyCount(enemyCount());

					Instantiate(Resources.Load( TeamDefine.ID + "/Prefabs/Effects/AttackHitEffect" ), transform.position, Quaternion.identity);
					if( mTrail != null ){
						Destroy( mTrail );
					}
				}
				if(mTimer.Update()){
					// 死亡
					Destroy( this.gameObject );
				}
				break;
			case STATE.DEATH:
				break;
			}

			// Clear the entry flag so each state's setup runs only on its first frame.
			mIsChangeState = false;
		}

		void OnDestroy () {

			Destroy(mTrail);

			// Enemies removed in any state but FLYING are taken off the remaining count here,
			// clamped at zero.
			if( mState != STATE.FLYING ){
				// 自機を飛ばすか列車のタイマーが切れた
				if( SystemManager.Instance != null ){
					SystemManager.Instance.leftEnemy -= enemyCount();
					if( SystemManager.Instance.leftEnemy < 0 ){
						SystemManager.Instance.leftEnemy = 0;
					}
				}
			}
		}

		/// <summary>
		/// Rotates the enemy 180 degrees about its own up axis over turnTime with the Train
		/// disabled, then resumes MOVE with the Train reversed; the MOVE entry step on the next
		/// frame restores the capsule collider.
		/// </summary>
		protected virtual void updateTurn()
		{
			if( mIsChangeState ){
				mTrain.enabled = false;
				mTimer = new GameTimer(turnTime);
				mStandRot = transform.rotation;
				m180Rot = transform.rotation * Quaternion.Euler(Vector3.up * 180.0f); 
			}

			// turnCurve maps the elapsed fraction to the blend weight between the start and
			// reversed rotations.
			float a = turnCurve.Evaluate(mTimer.timeRate);
			transform.rotation = Quaternion.Lerp(mStandRot, m180Rot, a);
			if( mTimer.Update() ){
				mState = STATE.MOVE;
				transform.rotation = m180Rot;
				mTrain.enabled = true;
				mTrain.reverse();
				if( mTrail != null ){
					mTrail.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Contact with a player: an invincible player, or any contact while turning, knocks this
		/// enemy away; a player within 55 degrees in front takes one damage; any other contact also
		/// knocks this enemy away.
		/// </summary>
		public void OnTriggerStay(Collider col)
		{
			if (col.gameObject.layer == mPlayerLayer) {

				// Only acts when the player's isHit reports true.
				if( ! col.GetComponent<Player>().isHit() ){
					return;
				}

				// プレイヤーが回避しているなら
				if( col.GetComponent<Player>().isInvincible() || mState == STATE.TURN ){
					mAttackedDir = (col.gameObject.transform.position - this.gameObject.transform.position).normalized;
					mState = STATE.FLYING;
					this.GetComponent<CapsuleCollider>().enabled = false;
					this.GetComponent<SphereCollider>().enabled = false;
				}else if( isIntersectedFromBehind(col.gameObject) ){
					addDamageToPlayer(col.gameObject.GetComponent<Player>());
				}else{
					// そうでなければ進行方向に飛ばされて死ぬ
					mAttackedDir = (col.gameObject.transform.position - this.gameObject.transform.position).normalized;
					mState = STATE.FLYING;
					this.GetComponent<CapsuleCollider>().enabled = false;
					this.GetComponent<SphereCollider>().enabled = false;
				}
			}
		}

		/// <summary>
		/// Another enemy inside the front cone makes this one turn around; enemies touching it from
		/// elsewhere are ignored.
		/// </summary>
		public void OnTriggerEnter(Collider col)
		{

			if( col.gameObject.layer == mEnemyLayer  ){
				//ぶつかってきたのが敵キャラなら、ターンする
				if( isIntersectedFromBehind(col.gameObject) ){
					Turn();
				}
			}
		}

		/// <summary>
		/// Only writes the state and swaps to the sphere collider; Update performs the turn from
		/// the next frame.
		/// </summary>
		public void Turn()
		{
			//ターンステートに遷移し
			mState = STATE.TURN;
			//衝突判定を球コリジョンに変更
			this.GetComponent<CapsuleCollider>().enabled = false;
			this.GetComponent<SphereCollider>().enabled = true;
		}

		protected void addDamageToPlayer( Player player )
		{
			Sound.SE.PlayByOrder( attackSoundName, transform.position, - 1 );
			player.addDamage(1);
		}

		/// <summary>
		/// True when the target lies within 55 degrees either side of this enemy's forward
		/// direction on the XZ plane. Example: a target straight ahead gives 1 &gt; 0.574 (true);
		/// one at 90 degrees gives 0 (false).
		/// </summary>
		protected bool isIntersectedFromBehind( GameObject col )
		{
			//自身の中心点からプレイヤーへと向かうベクトルを算出
			Vector3 toCol = col.transform.position - this.transform.position;
			//y軸の傾きを無視する
			toCol.y = 0.0f;
			//その差分ベクトルを正規化
			toCol = toCol.normalized;

			Vector3 toForward = this.transform.forward;
			toForward.y = 0.0f;
			toForward = toForward.normalized;
		
			//自身との相対角度を算出
			float cosTheta = Vector3.Dot( toForward, toCol );

			// cosTheta がmAttackAngleの余弦よりも大きいなら
			return cosTheta > Mathf.Cos(2 * Mathf.PI * mAttackAngle / 360);
		}

		/// <summary>
		/// True when the direction from this enemy to the target is within 55 degrees of the
		/// target's own heading, that is, the target is moving away ahead of it.
		/// </summary>
		protected bool isCatchUp( GameObject col )
		{
			//自身の中心点からプレイヤーへと向かうベクトルを算出
			Vector3 toCol = col.transform.position - this.transform.position;
			//y軸の傾きを無視する
			toCol.y = 0.0f;
			//その差分ベクトルを正規化
			toCol = toCol.normalized;
			
			//相手の前進向きベクトルを正規化
			Vector3 forwardOfCol = col.transform.forward;
			forwardOfCol.y = 0.0f;
			forwardOfCol = forwardOfCol.normalized;
			//自身との相対角度を算出
			float cosTheta = Vector3.Dot( forwardOfCol, toCol );
			
			// cosTheta がmAttackAngleの余弦よりも大きいなら
			return cosTheta > Mathf.Cos(2 * Mathf.PI * mAttackAngle / 360);
		}



		/// <summary>
		/// Weight this enemy adds to the remaining count, the score and the busted count;
		/// subclasses can override it.
		/// </summary>
		protected virtual int enemyCount()
		{
			return 1;
		}

		/// <summary>
		/// Demo enemies get no trail; otherwise every TrainTrail in a new trail prefab follows this
		/// enemy's Train.
		/// </summary>
		protected virtual void createTrail()
		{
			if( IsDemo ){
				return;
			}


			// The trail is not parented to the enemy, so OnDestroy and FLYING destroy it
			// explicitly.
			GameObject trail = mTrail = Instantiate(Resources.Load("velrera/Prefabs/EnemyTrail") as GameObject) as GameObject;
			var trails = trail.GetComponentsInChildren<TrainTrail>();
			for(int i=0;i < trails.Length;i++) {
				trails[i].mTargetTrain = GetComponent<Train>();
			}
		}
	}
}
