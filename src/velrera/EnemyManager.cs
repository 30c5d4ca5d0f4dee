/*
 * Spawns enemy waves for the current rail set when the remaining enemy count reaches zero and the
 * spawn budget is not used up. At most two waves are kept, and the one before the previous is
 * destroyed. setNextLevel loads the budget and lets the first wave appear before PLAY_GAME.
 */
using UnityEngine;

namespace velrera
{
	public class EnemyManager : MonoBehaviour
	{
		private const int mDoNotRespawnFrame = 5;
		private GameObject mCurrentWave;
		private GameObject mLastWave;
		private int mRespawnFrameCounter;
		private int mFirstWave;


		public static EnemyManager Instance = null;

		void Awake()
		{
			if( Instance == null ){
				Instance = this;
			}
		}

		void Start () {
			setNextLevel();
		}

		void Update () {
			if( StateManager.Instance.getState() != StateManager.STATE.PLAY_GAME && mFirstWave <= 1 ){
				return;
			}

			mRespawnFrameCounter --;

			// A new wave's enemies raise leftEnemy only in their own Start, so the five-frame hold
			// stops another wave spawning before then.
			if( SystemManager.Instance.leftEnemy <= 0 && mRespawnFrameCounter < 0 && SystemManager.Instance.leftSpawnEnemy > 0 ){
				mFirstWave --;

				// 一つ前に作ったウェーブを破棄する
				if( mLastWave != null ){
					Destroy( mLastWave );
				}
				// 一つ前に作ったウェーブに現在作ったウェーブをセットする
				mLastWave = mCurrentWave;

				var name = RailManager.Instance.getWaveName();
				if (name != null && name != string.Empty) {
					// 敵の出現位置情報を取得する
					mCurrentWave = Instantiate(Resources.Load ("velrera/Prefabs/Waves/"+name) as GameObject) as GameObject;
					mCurrentWave.transform.parent = RailManager.Instance.getCurrentRailSet().transform;
					// Each child of the wave prefab counts against the spawn budget.
					SystemManager.Instance.leftSpawnEnemy -= mCurrentWave.transform.childCount;

					//waveの生成後は5フレームの間はpopEnemy処理しない
					mRespawnFrameCounter = mDoNotRespawnFrame;
				}
			}
		}
		public void setNextLevel()
		{
			SystemManager.Instance.leftSpawnEnemy = RailManager.Instance.getSpawnNum();
			SystemManager.Instance.bustedEnemyCount = 0;
			mFirstWave = 2;
		}
		public bool getIsFirstWave()
		{
			return mFirstWave > 0;
		}
	}
}
