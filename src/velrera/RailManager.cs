/*
 * Holds a 10 by 10 grid of rail connection data and the stage sequence. initNextStage swaps in the
 * next stage prefab, sets its level and places the player train on it. Stages run through
 * LevelPrefabs1, then loop from LoopStartStage, raising the level on each loop. Static StartLevel
 * and StartStage let a new instance resume where the last one stopped. Each frame, touches are
 * raycast against the rail layer and forwarded to the Rail hit. Most getters read the current rail
 * set, so initNextStage must run first.
 */
using UnityEngine;

namespace velrera
{
	public class RailManager : MonoBehaviour
	{
		public static RailManager Instance;
		public GameObject Prefab;
		private GameObject mCurrentRailSet;
		private GameObject mNextRailSet;

		public static int StartLevel = 0;
		public static int StartStage = 0;
		private int mLevel;
		private int mStageCounter;
		public int LoopStartStage = 0;

		public const int MapSizeX = 10;
		public const int MapSizeY = 10;
		public const float MapChipSize = 0.8f;

		public GameObject[] LevelPrefabs1;
		
		/// <summary>
		/// Bit flags for each side of a map cell; All (0x0F) combines the four directions.
		/// </summary>
		public enum MapChipConnection : byte
		{
			None	= 0x00,
			Upward  = 0x01,
			Left	= 0x02,
			Downward= 0x04,
			Right	= 0x08,

			All		= 0x0F,
		};

		public struct MapInfo
		{
			public Rail Rail;
			public MapChipConnection Connection;
			public MapChipConnection Reverse;
		};

		private MapInfo[] mMapInfo;
		private static  int mRailLayer = -1;

		/// <summary>
		/// Row-major index; for example (3, 2) gives 3 + 2 × 10 = 23. Coordinates outside 0..9 are
		/// not checked.
		/// </summary>
		private int CalcRailID( int x, int y )
		{
			return x + y * MapSizeX;
		}

		// Use this for initialization
		void Awake()
		{
			// The first instance becomes the shared one; later ones log but still set up their own
			// grid.
			if( Instance == null ){
				Instance = this;
			}else{
				Debug.Log("RailManager: More than two instances");
			}

			mMapInfo = new MapInfo[ MapSizeX * MapSizeY ];
			reset();
			mLevel = StartLevel;
			mStageCounter = StartStage;
		}

		void Start()
		{
			checkRailConnection();

			if( mRailLayer < 0 ){
				mRailLayer = LayerMask.NameToLayer("Rail");
			}
		}

		void Update()
		{
			// First pass: only touches that began this frame switch the point of the rail hit.
			for( int i = 0; i < Input.touchCount; i++ ){
				if( Input.touches[ i ].phase != TouchPhase.Began ){
					continue;
				}

				Vector2 TouchCoord = Input.touches[ i ].position;
				Ray TouchRay = Camera.main.ScreenPointToRay( TouchCoord );

				RaycastHit RayHit = new RaycastHit();

				// Mask limited to the rail layer, whose index is resolved in Start.
				int CollisionMask = 1 << mRailLayer;

				if( Physics.Raycast( TouchRay, out RayHit, 100.0f, CollisionMask ) ){
					Rail rail = RayHit.transform.GetComponent<Rail>();
					if(rail != null)
					{
						rail.changePointPublic();
					}
				}
			}

			// Second pass: every active touch, in any phase, reports to the rail it is over each
			// frame.
			for( int i =0;i < Input.touchCount;i++ ){
				Vector2 TouchCoord = Input.touches[i].position;
				Ray TouchRay = Camera.main.ScreenPointToRay( TouchCoord );
				RaycastHit RayHit = new RaycastHit();

				int CollisionMask = 1 << mRailLayer;

				if( Physics.Raycast( TouchRay, out RayHit, 100.0f, CollisionMask )){
					Rail rail = RayHit.transform.GetComponent<Rail>();
					if(rail != null)
					{
						rail.Touthed();
					}
				}
			}


		}

		//Initialize Rail connection information 
		public void reset()
		{
			for( int i=0;i < MapSizeX*MapSizeY;i++ ){
				mMapInfo[i].Connection = MapChipConnection.None;
				mMapInfo[i].Reverse = MapChipConnection.None;
				mMapInfo[i].Rail = null;
			}
		}

		//Set rail connection
		//Called from a function that initializes rail connection 
		public void setRailConnection( int x, int y, MapInfo info )
		{
			mMapInfo[CalcRailID(x,y)] = info;
		}

		//Return Rail component 
		public Rail getRail( int x, int y )
		{
			return mMapInfo[CalcRailID( x,y )].Rail;
		}
	
		private void checkRailConnection()
		{
			// nothing to do 
		}

		//Initialize next stage
		//@input none
		//@output none
		public void initNextStage()
		{
			// Remember the stage being built so a later instance starts from it.
			StartStage = mStageCounter;
			//レール情報を初期化する
			reset();
			//現在のレールを破棄
			Destroy(mCurrentRailSet);
			//レールの生成
			if (mStageCounter >= LevelPrefabs1.Length) {
				// Past the last prefab, loop back to LoopStartStage and raise the level. Example:
				// with 5 prefabs and LoopStartStage 2, stages 0 to 4 run, then 2 to 4 at level 1.
				mStageCounter = StartStage = LoopStartStage;
				mLevel ++;
				StartLevel ++;
			} 

			var obj = LevelPrefabs1[ mStageCounter ];
			mCurrentRailSet = Instantiate(obj) as GameObject;
			//レールの初期化
			mCurrentRailSet.GetComponent<RailSet>().initRails();
			//難易度の設定
			mCurrentRailSet.GetComponent<RailSet>().setLevel(mLevel);
			//プレイヤー列車の初期化
			RailManager.MapChipConnection railconnection;
			int x, y;
			mCurrentRailSet.GetComponent<RailSet>().getPlayerPos(out railconnection, out x, out y);
			// Places the player train at the start position given by the rail set.
			GameObject.Find("Player").GetComponent<Train>().setPositionOnRail(railconnection, x, y, 255, -1);

			// The counter now points at the stage after the one just built.
			mStageCounter ++;
		}

		public void Debug_LevelUp () {
			// Forces the next initNextStage to wrap and raise the level, after clearing both
			// counts and destroying wave enemies.
			mStageCounter = LevelPrefabs1.Length;
			SystemManager.Instance.leftSpawnEnemy = 0;
			SystemManager.Instance.leftEnemy = 0;
			var waves = FindObjectsOfType<EnemySpawnerWave>();
			for (int i = 0; i < waves.Length; i++) {
				waves[i].DestroyEnemy();
			}
		}

		public void Debug_StageJump (int num) {
			// The next initNextStage builds stage num, unless num is at or past the end, which
			// wraps instead.
			mStageCounter = num;
			SystemManager.Instance.leftSpawnEnemy = 0;
			SystemManager.Instance.leftEnemy = 0;
			var waves = FindObjectsOfType<EnemySpawnerWave>();
			for (int i = 0; i < waves.Length; i++) {
				waves[i].DestroyEnemy();
			}
		}

		public string getEnemyName()
		{
			return mCurrentRailSet.GetComponent<RailSet>().getEnemyName();
		}

		public string getWaveName()
		{
			return mCurrentRailSet.GetComponent<RailSet>().getWaveName();
		}

		public float getRespawnTime(int enemyNum)
		{
			return mCurrentRailSet.GetComponent<RailSet>().getEnemySpawnTime(enemyNum);
		}

		public int getSpawnNum()
		{
			// The spawn count depends on the current level.
			return mCurrentRailSet.GetComponent<RailSet>().getEnemySpawnNum(mLevel);
		}

		public static void resetStartStage () {
			// Makes the next Awake start again from level 0, stage 0.
			StartLevel = StartStage = 0;
		}

		public int getLevel () {
			return mLevel;
		}

		public GameObject getCurrentRailSet()
		{
			return mCurrentRailSet;
		}

		/// <summary>
		/// 現在のステージ数取得
		/// </summary>
		/// <returns>The stage number.</returns>
		public int getStageNum () {
			// Counts stages played so far across loops. Example: 5 prefabs, LoopStartStage 2,
			// level 1 and counter 3 (stage 2 just built) give 1 × 3 + 3 − 1 = 5, following stages
			// 0 to 4.
			return mLevel * (LevelPrefabs1.Length - LoopStartStage) + mStageCounter - 1;
		}
	}
}
