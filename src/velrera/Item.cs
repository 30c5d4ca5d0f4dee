/*
 * Base for trigger pickups that calls an overridable effect for objects on the Player layer, or
 * else the Enemy layer, each gated by its flag. The layer indices are cached in statics.
 */
using UnityEngine;

namespace velrera {
public class Item : MonoBehaviour {
	/// <summary>
	/// -1 marks a layer index not yet looked up, so the lookup runs only once across all items.
	/// </summary>
	private static int mPlayerLayer = -1;
	private static int mEnemyLayer = -1;

	public bool EffectiveToPlayer = true;
	public bool EffectiveToEnemy = true;

	virtual protected void EffectPlayer(GameObject player) {}
	virtual protected void EffectEnemy(GameObject enemy) {}

	private void Start() {
		if(mPlayerLayer < 0) {
			mPlayerLayer = LayerMask.NameToLayer("Player");
		}
		if(mEnemyLayer < 0) {
			mEnemyLayer = LayerMask.NameToLayer("Enemy");
		}
	}

	private void OnTriggerEnter(Collider col) {
		if(EffectiveToPlayer && col.gameObject.layer == mPlayerLayer) {
			EffectPlayer(col.gameObject);
		}
		else if(EffectiveToEnemy && col.gameObject.layer == mEnemyLayer) {
			EffectEnemy(col.gameObject);
		}
	}
}
}
