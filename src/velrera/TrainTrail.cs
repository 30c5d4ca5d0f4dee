/*
 * A Train subclass shown as a trail. In PLAY_GAME it copies the target Train's rail position each
 * frame, projects it one fixed 1/60 s step ahead at its own SpeedRate and gear, and resolves rail
 * changes with the same overflow loop as Train.Update. Outside PLAY_GAME its first child's
 * renderer is hidden.
 */
using UnityEngine;

namespace velrera {
  public class TrainTrail : Train {

    public Train mTargetTrain;

    void Start() {
      if ( mTargetTrain == null ) {
        Debug.LogError( "TrainTrail: Target is not set" );
        // Without a target, there is nothing to follow, so the object removes itself.
        Destroy( gameObject );
      }
    }
    
    void Update() {
      if ( StateManager.Instance.getState() != StateManager.STATE.PLAY_GAME ) {
        transform.GetChild(0).renderer.enabled = false;
        return;
      } else {
        if ( !transform.GetChild(0).renderer.enabled ) {
          transform.GetChild(0).renderer.enabled = true;
        }
      }

      RailManager.MapChipConnection pos;
      int x;
      int y;
      byte pointID;
      float timer;
      mTargetTrain.getPositionOnRail( out pos, out x, out y, out pointID, out timer );

      mPointID = pointID;
      mTimerOnCurrentRail = timer;
      mCurrentPosX = x;
      mCurrentPosY = y;
      mEnterPos = pos;
      
      Rail rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
      mIsReverse = ((rail.getReverse() & mEnterPos) != 0);
      // A fixed 1/60 s step is used instead of deltaTime, so the offset from the target does not
      // depend on frame rate: about 0.0167 along the direction of travel with rate 1 and gear 1.
      mTimerOnCurrentRail += (1.0f / 60.0f) * SpeedRate  * (mIsReverse ? -1.0f : 1.0f) * mGearSpeed;

      while (mTimerOnCurrentRail < 0 && mIsReverse || mTimerOnCurrentRail >= rail.getThroughTime() && !mIsReverse) {
        mTimerOnCurrentRail = mIsReverse ? -mTimerOnCurrentRail : mTimerOnCurrentRail - rail.getThroughTime();

        int nextDirX, nextDirY;
        rail.getNextRailDir(out nextDirX, out nextDirY, mEnterPos, mPointID, mIsReverse);

        mCurrentPosX += nextDirX;
        mCurrentPosY += nextDirY;

        if (nextDirX > 0) mEnterPos = RailManager.MapChipConnection.Left;
        else if (nextDirX < 0) mEnterPos = RailManager.MapChipConnection.Right;
        else if (nextDirY > 0) mEnterPos = RailManager.MapChipConnection.Upward;
        else mEnterPos = RailManager.MapChipConnection.Downward;
        rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);

        mIsReverse = ((rail.getReverse() & mEnterPos) != 0);
        mPointID = rail.getPointID(mEnterPos, mIsReverse);
        // Same cell-crossing logic as Train.Update, applied to the copied position.
        mTimerOnCurrentRail = mIsReverse ? rail.getThroughTime() - mTimerOnCurrentRail : mTimerOnCurrentRail;
      }

      setPositionAndRotation();
    }
    

  }
}
