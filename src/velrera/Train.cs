/*
 * Moves an object along the RailManager rail grid, tracking its cell, entry side and time spent on
 * the current rail. Each frame the timer advances by speed, overflow carries into the next cell,
 * and the transform is set from the rail. Reverse travel counts the timer down from the rail's
 * through time. Speed approaches a target rate at Acceleration per second, and the target reverts
 * to the default once its timer runs out.
 */
using UnityEngine;

namespace velrera {
  public class Train : MonoBehaviour {
    [SerializeField]
    protected float                     DefaultSpeedRate          = 1.0f;
    [SerializeField]
    protected float                     Acceleration              = 1.0f;

    public RailManager.MapChipConnection  DefaultPos;
    public int                            DefaultPosX;
    public int                            DefaultPosY;

    // 現在の速さの倍率と目標の倍率
    protected float                       SpeedRate;
    protected float                       TargetSpeedRate;
    /// <summary>
    /// Seconds until TargetSpeedRate reverts to DefaultSpeedRate; positive infinity means it never
    /// reverts.
    /// </summary>
    protected float                       SpeedTimer;

    /// <summary>
    /// Extra multiplier on movement, set through setGearSpeed.
    /// </summary>
    protected float                       mGearSpeed;

    protected float                       mTimerOnCurrentRail;

    protected int                         mCurrentPosX;
    protected int                         mCurrentPosY;
    protected RailManager.MapChipConnection          mEnterPos;
    /// <summary>
    /// Chosen by the rail when a cell is entered, then passed back to the rail for routing and
    /// positioning.
    /// </summary>
    protected byte                        mPointID;

    // 進行方向が正方向か逆方向か．falseの時はTimerは加算で，trueの時は減算で処理される
    protected bool                        mIsReverse;

    void Awake() {
      SpeedRate = TargetSpeedRate = DefaultSpeedRate;
      mGearSpeed = 1.0f;

      mCurrentPosX = DefaultPosX;
      mCurrentPosY = DefaultPosY;
      mEnterPos = DefaultPos;

      SpeedTimer = float.PositiveInfinity;
    }

    // Use this for initialization
    protected void Start() {
      Rail rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
      // Travel is reversed when the entry side's bit is set in the rail's reverse mask; a reversed
      // train starts at the rail's through time and counts down.
      mIsReverse = ((rail.getReverse() & mEnterPos) != 0);
      if (mIsReverse) mTimerOnCurrentRail = rail.getThroughTime();

      setPositionAndRotation();
    }

    // Update is called once per frame
    protected void Update() {
      // Since && binds tighter than ||, the train moves only in PLAY_GAME, or in MOVE_STAGE while
      // the move-stage state is CATCHER_DOWN.
      if (StateManager.Instance.getState() != StateManager.STATE.PLAY_GAME &&
          StateManager.Instance.getState() != StateManager.STATE.MOVE_STAGE ||
          StateManager.Instance.getState() == StateManager.STATE.MOVE_STAGE &&
          StateManager.Instance.getMoveStageState() != StateManager.MOVE_STAGE_STATE.CATCHER_DOWN)
        return;


      adjustSpeed();
      // For example, with deltaTime 0.016, SpeedRate 1 and gear 1, the timer rises by 0.016, or
      // falls by 0.016 when reversed.
      mTimerOnCurrentRail += Time.deltaTime * SpeedRate  * (mIsReverse ? -1.0f : 1.0f) * mGearSpeed ;

      Rail rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
      // The loop can cross several cells in one frame. Forward example: through time 1.0 and timer
      // 1.05 leave 0.05 for the next rail. Reverse example: timer -0.03 becomes an overflow of
      // 0.03, and a reversed next rail with through time 1.0 starts at 0.97.
      while (mTimerOnCurrentRail < 0 && mIsReverse || mTimerOnCurrentRail >= rail.getThroughTime() && !mIsReverse) {
        mTimerOnCurrentRail = mIsReverse ? -mTimerOnCurrentRail : mTimerOnCurrentRail - rail.getThroughTime();

        int nextDirX, nextDirY;
        rail.getNextRailDir(out nextDirX, out nextDirY, mEnterPos, mPointID, mIsReverse);

        mCurrentPosX += nextDirX;
        mCurrentPosY += nextDirY;
        // The new entry side is opposite the move direction: moving in +x enters the next cell
        // from its Left side.
        if (nextDirX > 0) mEnterPos = RailManager.MapChipConnection.Left;
        else if (nextDirX < 0) mEnterPos = RailManager.MapChipConnection.Right;
        else if (nextDirY > 0) mEnterPos = RailManager.MapChipConnection.Upward;
        else mEnterPos = RailManager.MapChipConnection.Downward;
        rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);

        mIsReverse = ((rail.getReverse() & mEnterPos) != 0);
        mPointID = rail.getPointID(mEnterPos, mIsReverse);
        mTimerOnCurrentRail = mIsReverse ? rail.getThroughTime() - mTimerOnCurrentRail : mTimerOnCurrentRail;
      }

      setPositionAndRotation();
    }

    protected void setPositionAndRotation() {
      Vector3 pos, dir;
      Rail rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
      rail.getTrainPosition(out pos, out dir, mTimerOnCurrentRail, mEnterPos, mPointID, mIsReverse);

      // Only the rail's horizontal position is used; the object keeps its own height.
      pos.y = transform.position.y;

      transform.position = pos;
      // The rail's direction vector is used as Euler angles.
      transform.rotation = Quaternion.Euler(dir);
    }

    /// <summary>
    /// Example: with Acceleration 1, SpeedRate 1 and target 5, the rate climbs for 4 s and is
    /// clamped so it never overshoots.
    /// </summary>
    protected void adjustSpeed() {
      SpeedTimer -= Time.deltaTime;
      if (SpeedTimer < 0) {
        TargetSpeedRate = DefaultSpeedRate;
        SpeedTimer = float.PositiveInfinity;
      }
      
      if (TargetSpeedRate > SpeedRate) {
        SpeedRate += Time.deltaTime * Acceleration;
        if (SpeedRate > TargetSpeedRate) SpeedRate = TargetSpeedRate;
      } else if (TargetSpeedRate < SpeedRate) {
        SpeedRate -= Time.deltaTime * Acceleration;
        if (SpeedRate < TargetSpeedRate) SpeedRate = TargetSpeedRate;
      }
    }

    // TargetSpeedを更新する
    // SpeedTimerは回復するまでの時間．0以下の値だとすぐに回復し，float.PositiveInfinityを渡すと回復しない
    // immediately=withAccelerationの論理否定
    public void setSpeedChange(float rate, float time, bool immediately = false) {
      // The rate is added to the default, not used as-is: with a default of 1, a rate of 4 gives a
      // target of 5.
      TargetSpeedRate = DefaultSpeedRate + rate;
      SpeedTimer = time;
      if (immediately) SpeedRate = DefaultSpeedRate + rate;
    }

    // スピードを普通に戻す
    public void revertToDefaultSpeed() {
      // Resets at once, with no acceleration, and leaves SpeedTimer unchanged.
      TargetSpeedRate = SpeedRate = DefaultSpeedRate;
    }
    
    /// <summary>
    /// A pointID of 255 lets the rail choose the point, and a negative timer places the train at
    /// the entry end of the rail.
    /// </summary>
    public void setPositionOnRail(RailManager.MapChipConnection pos, int x, int y, byte pointID = 255, float timer = -1.0f) {
      mEnterPos = pos;
      mCurrentPosX = x;
      mCurrentPosY = y;

      Rail rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);

      mIsReverse = ((rail.getReverse() & mEnterPos) != 0);
      if (pointID == 255) {
        mPointID = rail.getPointID(mEnterPos, mIsReverse);
      } else {
        mPointID = pointID;
      }

      if (timer < 0f) {
        if (mIsReverse) mTimerOnCurrentRail = rail.getThroughTime();
        else mTimerOnCurrentRail = 0;
      } else mTimerOnCurrentRail = timer;

      setPositionAndRotation();
    }
    
    public void getPositionOnRail(out RailManager.MapChipConnection pos, out int x, out int y, out byte pointID, out float timer) {
      pos = mEnterPos;
      x = mCurrentPosX;
      y = mCurrentPosY;
      pointID = mPointID;
      timer = mTimerOnCurrentRail;
    }

    // 列車を反転
    public virtual void reverse() {
      int nextDirX, nextDirY;
      RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY).getNextRailDir(out nextDirX, out nextDirY, mEnterPos, mPointID, mIsReverse);

      // The new entry side is the side the train was heading toward: heading in +x means it is now
      // treated as having entered from the Right. This mirrors the mapping used in Update.
      if (nextDirX > 0) mEnterPos = RailManager.MapChipConnection.Right;
      else if (nextDirX < 0) mEnterPos = RailManager.MapChipConnection.Left;
      else if (nextDirY > 0) mEnterPos = RailManager.MapChipConnection.Downward;
      else mEnterPos = RailManager.MapChipConnection.Upward;

      mIsReverse = !mIsReverse;

      // mPointIDは切替を保証しないので更新しない（ポイントの切替の保証がある関数による切替）
      setPositionAndRotation();
    }

    public void setGearSpeed(float speed) {
      mGearSpeed = speed;
    }

    public bool getIsReverse() {
      return this.mIsReverse;
    }
    
  }
}
