/*
 * Counts Time.deltaTime into leftTime, which holds elapsed time despite its name, and exposes
 * progress as timeRate = leftTime / limitTime. Each Update advances it once and returns whether it
 * hit its limit on this call. The type decides what happens at the limit: hold, report once, wrap
 * to zero, wrap keeping the overshoot, or reverse. The Set methods and Reset place it directly;
 * IsTimeUp rechecks expiry without advancing.
 */
using UnityEngine;

namespace velrera
{
    ///<summary>
    ///制限時間を管理するクラス
    ///</summary>
    [System.Serializable]
    public class GameTimer
    {
        #region タイプ列挙
        ///<summary>
        ///タイマーのタイプを表す列挙型
        ///日本語訳：
        ///NORMAL→通常。limitTimeになると、timeUpを返し残り時間値を進めない。
        ///ONE_SHOT→１回だけ。
        ///LOOP→ループ。limitTimeになると、timeUpを返しleftTimeに０をセットする。
        ///LOOP_SMOOTH→ループ。滑らか。limitTimeになると、timeUpを返しleftTimeにlimitTimeの超えた値をセット(引く)
        ///LOOP_PINGPONG→往復
        ///</summary>
        public enum TYPE
        {
            NORMAL,
            ONE_SHOT,
            LOOP,
            LOOP_SMOOTH,
            LOOP_PINGPONG,
        }
        #endregion

        /// <summary>
        /// Set once ONE_SHOT has reported its limit; only Reset clears it.
        /// </summary>
        private bool mIsEndOneShot;

        public float limitTime;     //制限時間(初期値
        public float leftTime;      //のこり時間
        public TYPE type;

        private bool mIsTimeUp = false;
        /// <summary>
        /// True while counting up; flipped at each end of a LOOP_PINGPONG cycle.
        /// </summary>
        private bool mIsPingPongUp = true;  //PingPong時に遅延減産か、加算か
        public float timeRate { get; private set; }               //残り時間の比率
        public float timeInverseRate { get { return 1f - timeRate; } } //逆残り時間の比率
        public float elapsedTime { get { return leftTime; } }    //経過時間

        public GameTimer()
        {
        }

        public GameTimer(float _limitTime)
        {
            this.limitTime = _limitTime;
        }

        public GameTimer(float _limitTime, TYPE _type)
        {
            this.limitTime = _limitTime;
            this.type = _type;
        }

        public bool Update() { return Update(1f); }
        public bool Update(float scale)
        {
            // With limitTime 0, this returns before any division. It returns true on every call,
            // except ONE_SHOT, which returns true only once, and it leaves leftTime and timeRate
            // untouched.
            if (limitTime == 0f)
            {
                if (type == TYPE.ONE_SHOT)
                {
                    if (!mIsEndOneShot)
                    {
                        mIsEndOneShot = true;
                        return true;
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }

            if (!mIsPingPongUp && type == TYPE.LOOP_PINGPONG)
            {
                // scale multiplies the step: with scale 2, a 1 second limit is reached after 0.5
                // s.
                leftTime -= Time.deltaTime * scale;
            }
            else {
                leftTime += Time.deltaTime * scale;
            }

            switch (type)
            {
                // 通常。持つ。
                case TYPE.NORMAL:
                    // leftTime is clamped at the limit, so once reached this returns true on every
                    // call until Reset. With limit 1, 1.02 s of updates gives leftTime 1 and rate
                    // 1.
                    leftTime = Mathf.Min(leftTime, limitTime);
                    timeRate = leftTime / limitTime;
                    mIsTimeUp = (timeRate >= 1f);
                    break;
                // 一回だけ。持つ。
                case TYPE.ONE_SHOT:
                    leftTime = Mathf.Min(leftTime, limitTime);
                    timeRate = leftTime / limitTime;
                    mIsTimeUp = (timeRate >= 1f);

                    // Returns true only on the first call that reaches the limit. Later calls
                    // return false, although timeRate stays 1.
                    if (mIsTimeUp && !mIsEndOneShot)
                    {
                        mIsEndOneShot = true;
                        mIsTimeUp = true;
                    }
                    else
                    {
                        mIsTimeUp = false;
                    }
                    break;

                // ループ。持つ。
                case TYPE.LOOP:
                    leftTime = Mathf.Min(leftTime, limitTime);
                    timeRate = leftTime / limitTime;
                    mIsTimeUp = (timeRate >= 1f);
                    if (mIsTimeUp)
                    {
                        // timeRate is computed before the wrap, so it reads 1 on the wrapping
                        // frame. Any overshoot is dropped.
                        leftTime = 0f;
                    }
                    break;
                // ループ。滑らか。持つ。
                case TYPE.LOOP_SMOOTH:
                    mIsTimeUp = (leftTime >= limitTime);
                    if (mIsTimeUp)
                    {
                        // Keeps the overshoot. With limit 1, leftTime 1.03 becomes 0.03 and the
                        // rate 0.03. The limit is subtracted once per call.
                        leftTime -= limitTime;
                    }
                    timeRate = leftTime / limitTime;
                    break;
                // 往復。両端で止まり、timeUpを返して向きを変える。
                case TYPE.LOOP_PINGPONG:
                    leftTime = Mathf.Clamp(leftTime, 0f, limitTime);
                    timeRate = leftTime / limitTime;
                    // With limit 2, counting up reaches 2 and returns true, then counts down to 0,
                    // returns true again and turns back up.
                    mIsTimeUp = mIsPingPongUp ? (timeRate >= 1f) : (timeRate <= 0f);
                    if (mIsTimeUp)
                    {
                        mIsPingPongUp = !mIsPingPongUp;
                    }
                    break;
            }
            return mIsTimeUp;
        }
        public void Reset()
        {
            // limitTime and type are kept; the timer counts up again from zero.
            leftTime = 0;
            timeRate = 0;
            mIsEndOneShot = false;
            mIsPingPongUp = true;
        }

        /// <summary>
        /// 残り時間を上限値(初期値)にする
        /// </summary>
        public void SetFullTime()
        {
            leftTime = limitTime;
            // Rate 1 makes IsTimeUp true without any Update. A NORMAL timer stays at the limit on
            // later updates.
            timeRate = 1f;
        }

        /// <summary>
        /// 残り時間を設定する
        /// </summary>
        /// <param name="time">Time.</param>
        public void SetLeftTime(float time)
        {
            leftTime = time;
            // Times past limitTime give a rate above 1, which IsTimeUp reads as expired.
            timeRate = leftTime / limitTime;
        }
        /// <summary>
        /// 残り時間の比率を設定する
        /// </summary>
        /// <param name="rate">Rate.</param>
        public void SetTimeRate(float rate)
        {
            timeRate = rate;
            // Example: rate 0.25 with limit 4 sets leftTime to 1.
            leftTime = limitTime * rate;
        }
        /// <summary>
        /// 制限時間(limitTimeの値)経過時true
        /// </summary>
        public bool IsTimeUp()
        {
            // Unlike Update, this is based only on the current rate, so a ONE_SHOT that has
            // already fired still reads true here.
            mIsTimeUp = timeRate >= 1f;
            return mIsTimeUp;
        }
    }
}
