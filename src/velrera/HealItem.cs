/*
 * When the player still has lives, adds one life, attaches a heal effect to the player, spawns a
 * pickup object, plays a sound and removes the item.
 */
using UnityEngine;

namespace velrera {
	public class HealItem : Item {
		protected override void EffectPlayer(GameObject player){
			// With no lives left, nothing happens and the item stays in place.
			if( SystemManager.Instance.leftLife <= 0 ){
				return;
			}
			SystemManager.Instance.AddLife();
			GameObject obj = GameObject.Instantiate( Resources.Load("velrera/Prefabs/Effects/HealEffect") , player.transform.position , Quaternion.identity ) as GameObject;
			obj.transform.parent = player.transform;
			GameObject.Instantiate( Resources.Load("velrera/Prefabs/Effects/HealItemGainObj") , this.transform.position , Quaternion.identity );
            Sound.SE.PlayByOrder("item_use_heart_my_a_01", this.transform.position, -1);
			Destroy(this.gameObject);
		}
	}
}
