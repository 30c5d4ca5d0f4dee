/*
 * Train car that rides behind the LeadTrain on its parent. Each frame it copies the lead's rail
 * position, advances a fixed step along the rails while carrying leftover time across chip
 * boundaries, and then sets its transform.
 */
using UnityEngine;

namespace velrera {
    public class FollowTrain : Train {

        LeadTrain mLeadTrain;

        #region 初期化
        /// <summary>
        /// Starts at the lead's rail position; base Start runs only after these fields are set.
        /// </summary>
        new void Start() {
            mLeadTrain = transform.parent.GetComponent<LeadTrain>();

            RailManager.MapChipConnection enterPos;
            int posX, posY;
            float positionTimer;
            byte pointID;

            mLeadTrain.getPositionOnRail(out enterPos, out posX, out posY, out pointID, out positionTimer);
            mPointID = pointID;
            mTimerOnCurrentRail = positionTimer;
            mCurrentPosX = posX;
            mCurrentPosY = posY;
            mEnterPos = enterPos;
            
            Rail currentRail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
            // The car runs reversed when the rail's reverse mask contains the side it entered
            // from.
            mIsReverse = (currentRail.getReverse() & mEnterPos) != 0;

            base.Start();
        }
        #endregion
        #region 更新
        void Update() {
            RailManager.MapChipConnection enterPos;
            int posX, posY;
            float positionTimer;
            byte pointID;

            mLeadTrain.getPositionOnRail(out enterPos, out posX, out posY, out pointID, out positionTimer);
            mPointID = pointID;
            mTimerOnCurrentRail = positionTimer;
            mCurrentPosX = posX;
            mCurrentPosY = posY;
            mEnterPos = enterPos;

            Rail currentRail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
            mIsReverse = (currentRail.getReverse() & mEnterPos) != 0;

            // 逆転したら色々逆転.
            reverse();

            
            // 設定したスピードの定数倍(+ラットの倍率)分前に移動する.
            mTimerOnCurrentRail += 0.016666668f * SpeedRate * (mIsReverse ? -1.0f : 1.0f) * mGearSpeed;
            // The step added above is a fixed 1/60 scaled by SpeedRate and mGearSpeed, not by
            // frame time, and it is negative when reversed so the timer counts down.
            Rail rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
            // Looping lets one step cross several short rails. Going forward keeps the timer minus
            // throughTime; going in reverse keeps the amount below zero. For example, throughTime
            // 1.0 and timer 1.2 leave 0.2; if the next rail is reversed with throughTime 1.5, the
            // timer becomes 1.3 and counts down from its far end.
            while ((mTimerOnCurrentRail < 0.0f && mIsReverse == true) || (mTimerOnCurrentRail >= rail.getThroughTime() && mIsReverse == false)) {

                mTimerOnCurrentRail = mIsReverse ? -mTimerOnCurrentRail : mTimerOnCurrentRail - rail.getThroughTime();

                // 次のレールの場所を渡します.
                int dirX, dirY;
                rail.getNextRailDir(out dirX, out dirY, mEnterPos, mPointID, mIsReverse);

                // 次の場所に行きます.
                mCurrentPosX += dirX;
                mCurrentPosY += dirY;
                // Turn the step into the side of the new chip it is entered from.
                if (dirX > 0) {
                    mEnterPos = RailManager.MapChipConnection.Left;
                } else if (dirX < 0) {
                    mEnterPos = RailManager.MapChipConnection.Right;
                } else if (dirY > 0) {
                    mEnterPos = RailManager.MapChipConnection.Upward;
                } else {
                    mEnterPos = RailManager.MapChipConnection.Downward;
                }

                // 逆走したら色々逆転.
                rail = RailManager.Instance.getRail(mCurrentPosX, mCurrentPosY);
                mIsReverse = (rail.getReverse() & mEnterPos) != 0;

                // The next rail's point ID comes from the lead's getBefPointID rather than a fresh
                // lookup.
                mPointID = mLeadTrain.getBefPointID();

                mTimerOnCurrentRail = mIsReverse ? rail.getThroughTime() - mTimerOnCurrentRail : mTimerOnCurrentRail;

            }


            setPositionAndRotation();
        }
        #endregion
    }
}
