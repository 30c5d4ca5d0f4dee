/*
 * Measures progress toward limitTime as a 0–1 timeRate, advanced by calling Update once per frame
 * with Unity's frame delta. leftTime counts elapsed seconds upward, and the mode in type decides
 * whether reaching the limit clamps, fires once, wraps around or turns back. Reset rearms a timer.
 */
using UnityEngine;

namespace submit{
	[System.Serializable]
	public class GameTimer {
		public float limitTime;			// 타임 아웃 되는 시간(단위:초)
		public float leftTime=0f;			// 남은 시간(초 단위)
		public TYPE type=TYPE.NORMAL;
		bool mIsEndOneShot;
		bool mIsTimeUp;

		public float timeRate{			// limitTime 에서 시간이 흐른 비율 (0 ~ 1)
			private set;
			get;
		}

		public float timeInverseRate{
			get{return 1f-timeRate;}
		}

		bool mIsPingPongUp=true;		// 핑퐁 업

		public float elapsedTime{		// 경과 시간 ( leftTime 이 위로 센다 )
			get{return leftTime;}
		}

		public GameTimer(){}

		public GameTimer(float _limitTime){
			this.limitTime=_limitTime;
		}

		public GameTimer(float _limitTime, TYPE _type){
			this.limitTime=_limitTime;
			this.type=_type;
		}

		// 도착 했는지 여부를 리턴한다.
		public bool Update(){return Update(1f);}
		public bool Update(float scale){
			// A zero limit skips the division below and reports time up at once, while ONE_SHOT
			// reports it only on the first call.
			if(limitTime==0f){
				if(type==TYPE.ONE_SHOT){
					if(!mIsEndOneShot){
						mIsEndOneShot=true;
						return true;
					}else
						return false;
				}
				timeRate=1f;
				return true;
			}

			if(!mIsPingPongUp && type==TYPE.LOOP_PINGPONG){
				leftTime-=Time.deltaTime*scale;
			}else{
				// scale multiplies the frame delta, so a scale of 0.5 runs the timer at half
				// speed.
				leftTime += Time.deltaTime*scale;
			}

			switch(type){
				case TYPE.NORMAL:
					leftTime=Mathf.Min(leftTime, limitTime);
					timeRate=leftTime/limitTime;
					mIsTimeUp=(timeRate>=1f);
					break;

				case TYPE.ONE_SHOT:
					leftTime=Mathf.Min(leftTime, limitTime);
					timeRate=leftTime/limitTime;
					mIsTimeUp=(timeRate>=1f);
					// Returns true only on the first tick that reaches the limit; later calls
					// return false until Reset clears mIsEndOneShot.
					if(mIsTimeUp && !mIsEndOneShot){
						mIsEndOneShot=true;
						mIsTimeUp=true;
					}else
						mIsTimeUp=false;
					break;

				case TYPE.LOOP:
					leftTime=Mathf.Min(leftTime, limitTime);
					timeRate=leftTime/limitTime;
					mIsTimeUp=(timeRate>=1f);
					// On reaching the limit the count restarts at 0, but timeRate stays 1 for this
					// frame.
					if(mIsTimeUp){
						leftTime=0;
					}
					break;

				case TYPE.LOOP_SMOOTH:
					mIsTimeUp=(leftTime>=limitTime);
					// Overflow carries into the next cycle: with limit 2, leftTime 1.9 plus 0.3
					// becomes 0.2, so timeRate is 0.1.
					if(mIsTimeUp)
						leftTime-=limitTime;

					timeRate=leftTime/limitTime;
					break;

				case TYPE.LOOP_PINGPONG:
					// The count stops at either end, reports time up there and turns back.
					leftTime=Mathf.Clamp(leftTime, 0f, limitTime);
					timeRate=leftTime/limitTime;
					mIsTimeUp=mIsPingPongUp ? (timeRate>=1f) : (timeRate<=0f);
					if(mIsTimeUp)
						mIsPingPongUp=!mIsPingPongUp;
					break;
			}

			return mIsTimeUp;
		}

		// 다시 되돌린다.
		public void Reset(){
			leftTime=0f;
			timeRate=0f;
			mIsEndOneShot=false;
			mIsPingPongUp=true;
		}

		public void SetFullTime(){
			leftTime=limitTime;
			timeRate=1f;
		}

		public void SetLeftTime(float time){
			leftTime=time;
			timeRate=leftTime/limitTime;
		}

		public void SetTimeRate(float rate){
			timeRate=rate;
			leftTime=limitTime*rate;
		}

		public bool IsTimeUp(){
			// Computed from timeRate alone, so it ignores the one-shot flag.
			mIsTimeUp=(timeRate>=1f);
			return mIsTimeUp;
		}

		public enum TYPE{
			NORMAL,			// 평범
			ONE_SHOT,		// 한번만 리턴되고 그 뒤로는 false 를 리턴한다.
			LOOP,			// 0초부터 다시 시작
			LOOP_SMOOTH,	// 부드럽게 0으로 돌아간다.
			LOOP_PINGPONG,	// 핑퐁 왕복
		}
	}
	
}
