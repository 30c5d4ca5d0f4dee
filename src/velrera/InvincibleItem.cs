/*
 * Sets SystemManager's isGodButton flag when it is off. It picks one of two pickup effects by
 * whether the flag was already set, then plays a sound and removes the item.
 */
using UnityEngine;

namespace velrera {
	public class InvincibleItem : Item {
		protected override void EffectPlayer(GameObject player){
			if(!SystemManager.Instance.isGodButton){
				SystemManager.Instance.isGodButton = true;
				GameObject.Instantiate( Resources.Load("velrera/Prefabs/Effects/InvincibleItemGainObj") , this.transform.position , Quaternion.identity );
			}else{
				GameObject.Instantiate( Resources.Load("velrera/Prefabs/Effects/InvincibleItemGainObj_Vanish") , this.transform.position , Quaternion.identity );
			}
            Sound.SE.PlayByOrder("item_get_my_c_01", this.transform.position, -1);
			Destroy(this.gameObject);
		}
	}
}
