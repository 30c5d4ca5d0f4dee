/*
 * Moves the object upward each frame at a speed blended between from and to by the curve at the
 * timer's progress. Above height 4, once a CoverSprite object exists, it jumps to a fixed x and z
 * and descends the same way. Below -1.5 it detaches its particle child, stops emission and
 * destroys itself.
 */
using UnityEngine;

namespace velrera{
public class InvincibleItemGainObj : MonoBehaviour {
	private enum STATE{
		UP,
		DOWN,
	}
	private STATE state = STATE.UP;
	public AnimationCurve curve;
	public GameTimer timer;
	public float from, to;

	void Update () {
		timer.Update ();
		switch(state){
		case STATE.UP:
			Vector3 pos = this.transform.position;
			pos.y += Time.deltaTime*Mathf.Lerp (from, to, curve.Evaluate(timer.timeRate));
			// Without CoverSprite the object keeps rising past 4 and the lookup is retried every
			// frame.
			if(pos.y > 4.0f){
				GameObject sprite = GameObject.Find("CoverSprite");
				if(sprite){
					pos.x = 5.0f;
					pos.z = -3.15f;
					state = STATE.DOWN;
				}
			}
			this.transform.position = pos;
			break;
		case STATE.DOWN:
			Vector3 pos2 = this.transform.position;
			pos2.y -= Time.deltaTime*Mathf.Lerp(from, to, curve.Evaluate(timer.timeRate));
			this.transform.position = pos2;
			if(pos2.y < -1.5f){
				ParticleSystem effect = this.GetComponentInChildren<ParticleSystem>();
				effect.transform.parent = null;
				effect.enableEmission = false;
				DestroyTimer dTimer = effect.gameObject.AddComponent<DestroyTimer>();
				dTimer.LimitTime = 1.5f;
				Destroy(this.gameObject);
			}
			break;
		}
	}
}
}
