/*
 * Drives the front car over the rail grid. During play, or during a stage-move fade-out, it
 * advances a timer on the current chip and steps to a neighbouring chip whenever the timer passes
 * either end, then places the object. Each chip's reverse mask for the entry side sets the
 * direction. Start finds the point ID on the chip behind, and exchangeDataWithFollowTrain swaps
 * rail positions with the child follow train.
 */
using UnityEngine;

namespace velrera{
public class LeadTrain : Train{
	protected byte mBefPointID;

	protected void Start(){
		base.Start();
		int nextPosX, nextPosY;
		Rail rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
		rail.getNextRailDir(out nextPosX, out nextPosY, mEnterPos, mPointID, mIsReverse);
		RailManager.MapChipConnection enterPos;
		// The side facing the next chip is reused as an entry with the direction flipped, so the
		// second query yields the step back to the previous chip.
		if(nextPosX > 0) enterPos = RailManager.MapChipConnection.Right;
		else if(nextPosX < 0) enterPos = RailManager.MapChipConnection.Left;
		else if(nextPosY > 0) enterPos = RailManager.MapChipConnection.Downward;
		else enterPos = RailManager.MapChipConnection.Upward;
		
		rail.getNextRailDir(out nextPosX, out nextPosY, enterPos, mPointID, !mIsReverse);
		RailManager.MapChipConnection beforeEnterPos;
		// The previous chip is entered from the side opposite that step; a step of +1 in x means
		// entering it from its Left.
		if(nextPosX > 0) beforeEnterPos = RailManager.MapChipConnection.Left;
		else if(nextPosX < 0) beforeEnterPos = RailManager.MapChipConnection.Right;
		else if(nextPosY > 0) beforeEnterPos = RailManager.MapChipConnection.Upward;
		else beforeEnterPos = RailManager.MapChipConnection.Downward;
		
		rail = RailManager.Instance.getRail(mCurrentPosX + nextPosX, mCurrentPosY + nextPosY);
		mBefPointID = rail.getPointID(beforeEnterPos, mIsReverse);
	}

	private void Update(){
		if(StateManager.Instance.getState() != StateManager.STATE.PLAY_GAME){
			if(StateManager.Instance.getState() == StateManager.STATE.MOVE_STAGE && StateManager.Instance.getMoveStageState() == StateManager.MOVE_STAGE_STATE.FADE_OUT){

			}else{
				return;
			}
		}
		adjustSpeed();
		mTimerOnCurrentRail += Time.deltaTime * SpeedRate * (mIsReverse?-1:1) * mGearSpeed;
		Rail rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
		// Loops so one long frame can cross several chips; forward travel leaves at
		// getThroughTime, reverse travel leaves below 0.
		while(mTimerOnCurrentRail < 0.0f && mIsReverse || mTimerOnCurrentRail >= rail.getThroughTime() && !mIsReverse){
			// Keeps the overshoot: with a through time of 1.0, a timer of 1.3 leaves 0.3, and in
			// reverse -0.2 becomes 0.2.
			mTimerOnCurrentRail = mIsReverse ? -mTimerOnCurrentRail : mTimerOnCurrentRail - rail.getThroughTime();
			int nextPosX, nextPosY;
			rail.getNextRailDir(out nextPosX, out nextPosY, mEnterPos, mPointID, mIsReverse);
			mCurrentPosX += nextPosX;
			mCurrentPosY += nextPosY;
			if(nextPosX > 0) mEnterPos = RailManager.MapChipConnection.Left;
			else if(nextPosX < 0) mEnterPos = RailManager.MapChipConnection.Right;
			else if(nextPosY > 0) mEnterPos = RailManager.MapChipConnection.Upward;
			else mEnterPos = RailManager.MapChipConnection.Downward;
			
			rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
			// A set bit for the entry side makes the train run this chip in reverse.
			mIsReverse = (rail.getReverse() & mEnterPos) == 0 ? false : true;
			mBefPointID = mPointID;
			mPointID = rail.getPointID(mEnterPos, mIsReverse);
			// In reverse the carried time is mirrored, so 0.2 past the entry becomes throughTime -
			// 0.2, counting down toward 0.
			mTimerOnCurrentRail = mIsReverse ? rail.getThroughTime() - mTimerOnCurrentRail : mTimerOnCurrentRail;
		}
		setPositionAndRotation();
	}

	public byte getBefPointID(){
		return mBefPointID;
	}

	public void exchangeDataWithFollowTrain(){
		FollowTrain FT = transform.FindChild("EnemyFollow").GetComponent<FollowTrain>();
		RailManager.MapChipConnection FTentPos;
		int FTposX, FTposY;
		float FTtimer;
		byte FTpointID;
		FT.getPositionOnRail(out FTentPos, out FTposX, out FTposY, out FTpointID, out FTtimer);
		mBefPointID = mPointID;
		FT.setPositionOnRail(mEnterPos, mCurrentPosX, mCurrentPosY, mPointID, mTimerOnCurrentRail);
		this.setPositionOnRail(FTentPos, FTposX, FTposY, FTpointID, FTtimer);
	}
}
}
