/*
 * Segments of an extending arm, each linked to the one before through preArmObj. START swings its
 * left and right parts from firstAngle toward moreLengthAngle along the curve as its timer runs,
 * and publishes its angle, centre and z reach. MIDDLE copies that reach, mirrors the angle and
 * sits two reaches ahead of the previous centre, and LAST sits one reach ahead. BODY's Punch
 * resets the previous segment's timer to restart the swing, unless the player is in its transition
 * wait animation.
 */
using UnityEngine;
using static velrera.Sound;

namespace velrera{
public class MagicHand : MonoBehaviour {
	public GameObject leftObj;
	public GameObject rightObj;
	public enum TYPE{
		START,
		MIDDLE,
		LAST,
		BODY,
	}
	public TYPE type;
	public Vector3 centerPos;
	public Vector3 edgePos;
	public float angle;
	public GameObject preArmObj;
	public MagicHand preMagicHand;
	public float zLength;
	public float firstAngle;
	public float moreLengthAngle;

	public AnimationCurve animCurve;
	public GameTimer timer = new GameTimer(3.0f, GameTimer.TYPE.ONE_SHOT);

	private Player mPlayer;

	// Use this for initialization
	private static string punchSoundName = "foley_prop_robot_punch_w_a_01";

	void Start () {
		// Runs for every type, so preArmObj must be set even on segments that never read it.
		preMagicHand = preArmObj.GetComponent<MagicHand>();
		if(type == TYPE.BODY){
			mPlayer = GameObject.Find("Player").GetComponent<Player>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		switch(type){
		case TYPE.START:
			timer.Update();
			float tmpAngle = firstAngle + animCurve.Evaluate(timer.timeRate) * (moreLengthAngle - firstAngle);
			leftObj.transform.localEulerAngles = tmpAngle * Vector3.up;
			centerPos = this.transform.localPosition;
			GameObject edgeObj = leftObj.transform.GetChild(0).gameObject;
			// Converted into the parent's space so it can be compared with centerPos, which is a
			// local position.
			edgePos = this.transform.parent.InverseTransformPoint(edgeObj.transform.position);
			angle = leftObj.transform.localEulerAngles.y;
			rightObj.transform.localEulerAngles = -1.0f * leftObj.transform.localEulerAngles;
			zLength = edgePos.z - centerPos.z;
			break;
		case TYPE.MIDDLE:
			// Negating the previous angle alternates the swing direction from one segment to the
			// next.
			angle = -preMagicHand.angle;
			zLength = preMagicHand.zLength;
			leftObj.transform.localEulerAngles = Vector3.up * angle;
			rightObj.transform.localEulerAngles = -Vector3.up * angle;
			this.transform.localPosition = Vector3.forward * zLength * 2.0f + preMagicHand.centerPos;
			centerPos = this.transform.localPosition;
			break;
		case TYPE.LAST:
			zLength = preMagicHand.zLength;
			this.transform.localPosition = Vector3.forward * zLength + preMagicHand.centerPos;
			break;
		case TYPE.BODY:
			break;
		}
	
	}

	public void Punch () {
		if (type == TYPE.BODY && !mPlayer.getIsTransWaitAnime ()) {
			preMagicHand.timer.Reset();
			SE.PlayByOrder(punchSoundName, transform.position);
		}
	}

	public void checkIsTransWaitAnime () {
		if (type == TYPE.BODY) {
			mPlayer.checkIsTransWaitAnime ();
		}
	}
}
}
