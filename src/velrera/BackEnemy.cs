/*
 * Enemy variant whose contact rules differ from the base: it hurts a player who is behind it and
 * heading the same way, and it turns around once it has caught up with a player moving away ahead
 * of it. Its Update counts down a short cooldown before running the shared state machine.
 * OnTriggerStay re-arms that cooldown after each turn, so contacts just after a turn are skipped.
 * Any other contact, or contact while the player is invincible or this enemy is turning, knocks it
 * flying.
 */
using UnityEngine;

namespace velrera
{
	public class BackEnemy : BaseEnemy
	{
		protected void Update()
		{
			// Count down the post-turn cooldown before the base state machine runs.
			mCatchUpTimer -= Time.deltaTime;
			base.Update();
		}

		/// <summary>
		/// Cooldown length in seconds after a catch-up turn.
		/// </summary>
		const float mCatchUpTime = 0.1f;
		float mCatchUpTimer = 0.0f;
		/// <summary>
		/// Angle in degrees used by isCatchUpBackEnemy; its cosine is about 0.498.
		/// </summary>
		float mBackEnemyCatchUpAngle = 60.1f;

		public void OnTriggerStay(Collider col)
		{
			if (col.gameObject.layer == mPlayerLayer) {
				//バックエネミーと同じ方向に進んでいる、前方のプレイヤーを取得した時
				//ターンする

				if(mCatchUpTimer > 0.0f){
					// While the cooldown runs, each stay call resets it to the full 0.1 s and
					// skips every other check, so it keeps running while contact continues.
					mCatchUpTimer = mCatchUpTime;
					return;
				}


				// Nothing happens unless the player's isHit reports true.
				if( ! col.GetComponent<Player>().isHit() ){
					return;
				}

				// プレイヤーが回避しているなら
				if( col.GetComponent<Player>().isInvincible() || mState == STATE.TURN ){
					// Direction from this enemy to the player; FLYING negates it so the enemy is
					// knocked away from the player.
					mAttackedDir = (col.gameObject.transform.position - this.gameObject.transform.position).normalized;
					mState = STATE.FLYING;
					this.GetComponent<CapsuleCollider>().enabled = false;
					this.GetComponent<SphereCollider>().enabled = false;
				}else if( isIntersectedFromFace(col.gameObject) ){
					// The player is behind this enemy and heading the same way, so the player
					// takes one damage.
					addDamageToPlayer(col.gameObject.GetComponent<Player>());
				}else if( isCatchUpBackEnemy(col.gameObject) ){

					//次にプレイヤーの方向へ進行方向を変更する
					Turn();
					//急加速時の進行方向間違っているバグ用のタイマー
					mCatchUpTimer = mCatchUpTime;
					Debug.Log("Back enemy caught up Player.");
				}else{
					// そうでなければ進行方向に飛ばされて死ぬ
					mAttackedDir = (col.gameObject.transform.position - this.gameObject.transform.position).normalized;
					mState = STATE.FLYING;
					this.GetComponent<CapsuleCollider>().enabled = false;
					this.GetComponent<SphereCollider>().enabled = false;
					Debug.Log("Back enemy is attacked.");
				}
			}
		}

		/// <summary>
		/// True when the target lies within 55 degrees of straight behind this enemy and the two
		/// headings differ by less than 91 degrees, all measured on the XZ plane.
		/// </summary>
		protected bool isIntersectedFromFace( GameObject col )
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

			//自身との相対角度を算出 toColは正規化済み
			float cosTheta = Vector3.Dot( toForward, toCol );

			// cosTheta が (180 - mAttackAngle)度の余弦よりも小さいなら(角度的に後方なら)
			bool isBehind = cosTheta < Mathf.Cos( Mathf.PI * (180.0f - mAttackAngle) / 180.0f );


			//相手の前進向きベクトルを正規化
			Vector3 forwardOfCol = col.transform.forward;
			// Flatten the target's heading the same way so only horizontal facing counts.
			forwardOfCol.y = 0.0f;
			forwardOfCol = forwardOfCol.normalized;
			//自身との相対角度を算出
			cosTheta = Vector3.Dot( toForward, forwardOfCol );

			// cosTheta が91度の余弦よりも大きいなら
			bool isSame = cosTheta > Mathf.Cos( Mathf.PI * 91.0f / 180.0f );

			// Example: enemy faces +z and the player is 1 unit behind at -z, also facing +z; the
			// dots are -1 (below the -0.574 limit) and 1 (above -0.017), so true.
			return isBehind && isSame;

		}

		/// <summary>
		/// True when the direction from this enemy to the target lies within about 60 degrees of
		/// the target's own heading, that is, the target is ahead of this enemy along the way it is
		/// moving.
		/// </summary>
		protected bool isCatchUpBackEnemy( GameObject col )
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
			
			// cosTheta がmBackEnemyCatchUpAngle の余弦よりも大きいなら(角度的に前方なら)
			return cosTheta > Mathf.Cos(Mathf.PI * mBackEnemyCatchUpAngle / 180.0f);
		}
	}
}
