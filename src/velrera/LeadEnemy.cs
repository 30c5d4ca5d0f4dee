/*
 * Head of an enemy train. On player contact during a frame the player reports a hit, it damages
 * the player when isIntersectedFromBehind holds and the player isn't invincible, and otherwise is
 * sent flying. Touching another enemy from behind starts a turn that halts LeadTrain, slides the
 * two heads over 0.5 s, then swaps rail places with the follower and resumes.
 */
using UnityEngine;

namespace velrera{
public class LeadEnemy : BaseEnemy{
	private const float mNeckPosDiff = 0.2f;
	private const float mTurnTime = 0.5f;
	private	float mTurnTimer;

	public GameObject FrontHead;
	public GameObject BackHead;

	public void OnTriggerStay(Collider col){
		if(col.gameObject.layer == mPlayerLayer){
			if(!col.GetComponent<Player>().isHit())return;
			if(col.GetComponent<Player>().isInvincible()){
				addDamage((col.gameObject.transform.position - this.gameObject.transform.position).normalized);
			}else{
				if(isIntersectedFromBehind(col.gameObject)){
					addDamageToPlayer(col.gameObject.GetComponent<Player>());
				}else{
					addDamage((col.gameObject.transform.position - this.gameObject.transform.position).normalized);
				}
			}
		}
	}

	public void OnTriggerEnter(Collider col){
		if(col.gameObject.layer == mEnemyLayer){
			if (isIntersectedFromBehind(col.gameObject)) {
        Turn();
			}
		}
	}

  override protected void updateTurn(){
    mTurnTimer -= Time.deltaTime;
    if(mTurnTimer < 0.0f){
      this.GetComponent<LeadTrain>().exchangeDataWithFollowTrain();
      mState = STATE.MOVE;
      this.gameObject.GetComponent<LeadTrain>().enabled = true;
      FrontHead.transform.localPosition = Vector3.zero;
      BackHead.transform.localPosition = new Vector3(mNeckPosDiff, 0.0f, 0.0f);
      if(mTrail != null){
        mTrail.SetActive(true);
      }
    }else{
      // rate falls from 1 to 0, so FrontHead slides out to 0.2 while BackHead slides in to 0; with
      // 0.25 s left both sit at 0.1.
      float rate = mTurnTimer / mTurnTime;
      FrontHead.transform.localPosition = new Vector3(mNeckPosDiff * (1.0f - rate), 0.0f, 0.0f);
      BackHead.transform.localPosition = new Vector3(mNeckPosDiff *rate, 0.0f, 0.0f);
    }
  }

	public void Turn(){
		mState = STATE.TURN;
    mTurnTimer = mTurnTime;
		this.gameObject.GetComponent<LeadTrain>().enabled = false;
	}

  public void addDamage(Vector3 vec){
    mAttackedDir = vec;
    mState = STATE.FLYING;
    // Both colliders are disabled so no further triggers fire while flying.
    transform.GetComponent<CapsuleCollider>().enabled = false;
    transform.GetComponent<SphereCollider>().enabled = false;
    // The follower is sent flying in the same direction.
    transform.FindChild("EnemyFollow").GetComponent<FollowEnemy>().addDamage(vec);
  }
}
}
