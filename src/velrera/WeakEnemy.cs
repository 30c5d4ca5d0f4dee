/*
 * An enemy that reacts while it stays in contact with the player. It ignores contact when the
 * player's isHit is false; it is knocked flying when the player is invincible or the enemy is
 * turning; otherwise it turns if isCatchUp holds and flies if it does not. This method never
 * damages the player.
 */
using UnityEngine;

namespace velrera {
  // --------------------------------------------------------------
  // ● 弱い敵
  // --------------------------------------------------------------
  public class WeakEnemy : BaseEnemy {
    
    // --------------------------------------------------------------
    // ● プレイヤーに接触したら
    // --------------------------------------------------------------
    new public void OnTriggerStay(Collider col)
    {
      if ( col.gameObject.layer == mPlayerLayer ) {
        if ( !col.GetComponent<Player>().isHit() ) return;
        if ( col.GetComponent<Player>().isInvincible() || mState == STATE.TURN ) {
          // 無敵時は
          mAttackedDir = (col.gameObject.transform.position - gameObject.transform.position).normalized;
          mState = STATE.FLYING;
          // Disabling both colliders stops further contact callbacks while the enemy is flying.
          GetComponent<CapsuleCollider>().enabled = false;
          GetComponent<SphereCollider>().enabled = false;
        } else {
          if ( isCatchUp( col.gameObject ) ) {
            //　捕まえていたら
            Turn();
          } else {
            // 普通の状態では被弾する
            mAttackedDir = (col.gameObject.transform.position - gameObject.transform.position).normalized;
            mState = STATE.FLYING;
            GetComponent<CapsuleCollider>().enabled = false;
            GetComponent<SphereCollider>().enabled = false;
          }
        }
      }
    }
    
  }
}
