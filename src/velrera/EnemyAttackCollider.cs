/*
 * Child hit volume that deals one damage to the player on first trigger contact and plays the
 * enemy attack sound. Contacts on the player-attack layer pass the outer check but are excluded
 * inside, so only the player body layer takes damage.
 */
using UnityEngine;

namespace velrera
{
	public class EnemyAttackCollider : MonoBehaviour
	{
		private BaseEnemy mEnemy;

		private static int mPlayerLayer = -1;
		private static int mPlayerAttackLayer = -1;
		private static string attackSoundName = "impact_hit_m_robot_w_a_01";

		// Use this for initialization
		void Start () {

			if( mPlayerLayer < 0 ){
				mPlayerLayer = LayerMask.NameToLayer("Player");
			}
			if( mPlayerAttackLayer < 0 ){
				mPlayerAttackLayer = LayerMask.NameToLayer("PlayerAttack");
			}

			mEnemy = this.transform.parent.GetComponent<BaseEnemy>();
		}

		void OnTriggerEnter(Collider col)
		{
			if (col.gameObject.layer == mPlayerAttackLayer ||col.gameObject.layer == mPlayerLayer ) {
				if(col.gameObject.layer != mPlayerAttackLayer){
					Sound.SE.PlayByOrder(attackSoundName, transform.position, -1);
					col.gameObject.GetComponent<Player>().addDamage(1);
				}
			}
		}
	}
}
