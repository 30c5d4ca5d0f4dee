/*
 * Chain segment that reacts to the player touching it and passes damage to the LeadEnemy on its
 * parent.
 */
using UnityEngine;

namespace velrera{
	public class FollowEnemy : BaseEnemy {
		public void OnTriggerStay( Collider col ){
			// Contact counts only when the player reports isHit. An invincible player damages the
			// lead, pushed along the direction from this segment to the player. Otherwise the
			// player takes damage when isIntersectedFromBehind holds; if it does not, the lead is
			// damaged and this segment switches to FLYING.
			if( col.gameObject.layer == mPlayerLayer ){
				if( !col.GetComponent<Player>().isHit() ){
					return;
				}
				if( col.GetComponent<Player>().isInvincible() ){
					transform.parent.GetComponent<LeadEnemy>().addDamage( (col.gameObject.transform.position - gameObject.transform.position ).normalized );
					return;
				}

				if( isIntersectedFromBehind( col.gameObject ) ){
					addDamageToPlayer( col.gameObject.GetComponent<Player>() );
				}else{
					transform.parent.GetComponent<LeadEnemy>().addDamage( (col.gameObject.transform.position - gameObject.transform.position ).normalized );
					mState = STATE.FLYING;
				}
			}
		}
		public void OnTriggerEnter( Collider col ){
		}
		override protected int enemyCount(){ return 0; }
		override protected void createTrail(){}
		/// <summary>
		/// Sends this segment flying along vec and turns off both colliders so it triggers no more
		/// contacts.
		/// </summary>
		public void addDamage(Vector3 vec ){
			mAttackedDir = vec;
			mState = STATE.FLYING;
			GetComponent<CapsuleCollider>().enabled = false;
			GetComponent<SphereCollider>().enabled = false;
		}
	}
}
