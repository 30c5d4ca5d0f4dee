/*
 * Builds one render mesh for a rail map and selects its enemy waves and spawn settings. Start
 * merges the meshes under every Rail child into one mesh on this object, hides the children's
 * renderers, and chooses waves if none are chosen yet. getEnemySpawnNum does the same lazily, so
 * whichever runs first makes the selection. Once setLevel has fixed the level and the total spawn
 * weight, getEnemyName and getEnemySpawnTime read from that state. getWaveName hands out the
 * chosen waves in order.
 */
using UnityEngine;

namespace velrera
{
	// MeshRenderer と MeshFilter をセットでアタッチする
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	public class RailSet : MonoBehaviour
	{
		/// <summary>
		/// Below zero until selectWave runs; afterwards the total child count of the chosen wave
		/// prefabs.
		/// </summary>
		private int EnemySpawnNum = -1;
		public Material targetMaterial;
		[SerializeField]
		private RailManager.MapChipConnection PlayerPos;
		[SerializeField]
		private int PlayerPosX = 0;
		[SerializeField]
		private int PlayerPosY = 0;

		public string[] Waves1;
		public string[] Waves2;
		public string[] Waves3;
		public string[] Waves4;
		public string[] Waves5;
		/// <summary>
		/// Advanced by every getWaveName call.
		/// </summary>
		private int mWaveCounter;

		private string Wave1;
		private string Wave2;
		private string Wave3;
		private string Wave4;
		private string Wave5;

		public float DefaultMaxEnemyNum;
		public float IncreaseMaxEnemyNum;
		public int MaxEnemyNumLimit;

		[System.Serializable]
		public class EnemySpawnData
		{
			public string	EnemyName;
			public float	DefaultSpawnRate = 0;
			public float	IncreaseSpawnRate = 0;
			/// <summary>
			/// Weight grows linearly with level but never drops below 0.
			/// </summary>
			public float getSpawnRate( int level ){
				return Mathf.Max( 0f, DefaultSpawnRate + IncreaseSpawnRate * level );
			}
		}
		public EnemySpawnData[] EnemyData;

		public float[] EnemySpawnTime;

		/// <summary>
		/// Total of all weights at mLevel, built by setLevel; getEnemyName draws within it.
		/// </summary>
		private float mEnemySpawnRateSum = 0.0f;

		private int mLevel;

		void Start()
		{
			// MonoBehaviour.GetComponentsInChildren()メソッドをつかうことで、
			// Mapと対応するメッシュとトランスフォームのデータを集めてMeshCombineを生成する
			// CombineInstanceは暗黙的に配列として初期化される
			Rail[] RailChildren = GetComponentsInChildren<Rail>();
			CombineInstance[] combine = new CombineInstance[RailChildren.Length];
			for (int i = 0; i < RailChildren.Length; i++)
			{
				MeshFilter childMeshFilter = RailChildren[i].gameObject.GetComponentInChildren<MeshFilter>();
				combine[i].mesh = childMeshFilter.sharedMesh;
				// Each child's world matrix is used, so the merged mesh keeps every rail's
				// placement.
				combine[i].transform = childMeshFilter.transform.localToWorldMatrix;
				childMeshFilter.gameObject.renderer.enabled = false;
			}
			
			gameObject.AddComponent<MeshFilter>();
			gameObject.AddComponent<MeshRenderer>();
			transform.GetComponent<MeshFilter>().mesh = new Mesh();
			transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
			transform.gameObject.SetActive(true);
			transform.gameObject.renderer.material = targetMaterial;
			
			if( EnemySpawnNum < 0 ){
				selectWave();
			}
		}

		public void getPlayerPos( out RailManager.MapChipConnection dir,
									out int x, out int y ){
			dir = PlayerPos;
			x = PlayerPosX;
			y = PlayerPosY;
		}

		public void initRails(){
			Rail[] RailChildren = transform.GetComponentsInChildren<Rail>();
			for( int i=0; i<RailChildren.Length; ++i ){
				RailChildren[ i ].init();
			}
		}

		public string getEnemyName(){
			// Weighted draw: with weights 1 and 3 (sum 4), a value of 2.5 becomes 1.5 after the
			// first weight and -1.5 after the second, so the second name is returned.
			float value = Random.Range(0.0f, mEnemySpawnRateSum);
			for( int i = 0; i < EnemyData.Length; ++i ){
				value -= EnemyData[i].getSpawnRate( mLevel );
				if (value < 0.0f){
					return EnemyData[i].EnemyName;
				}
			}
			// Reached when the draw lands exactly on the sum, since float Random.Range can return
			// its maximum.
			return EnemyData[EnemyData.Length - 1].EnemyName;
		}

		public string getWaveName(){
			// Post-increment: the first call gives Wave1, the second Wave2, and from the fifth on
			// always Wave5. A wave whose list was empty comes back null.
			switch( mWaveCounter++ ){
			case 0:
				return Wave1;
			case 1:
				return Wave2;
			case 2:
				return Wave3;
			case 3:
				return Wave4;
			default:
				return Wave5;
			}
		}

		public float getEnemySpawnTime( int enemyNum ){
			if( enemyNum <= 0 ){
				return 0;
			}
			// The cap grows with level and is clamped to MaxEnemyNumLimit. With Default 3,
			// Increase 0.5 and level 3, it is floor(4.5) = 4, so at four or more enemies the wait
			// is infinite.
			if( enemyNum >= Mathf.Min( Mathf.FloorToInt(DefaultMaxEnemyNum + mLevel * IncreaseMaxEnemyNum),
			                  	MaxEnemyNumLimit ) ){
				return float.PositiveInfinity;
			}
			// Entry n-1 gives the wait for the n-th enemy; counts past the table reuse its last
			// entry.
			return EnemySpawnTime[Mathf.Min(enemyNum - 1,EnemySpawnTime.Length - 1)]; 
		}
		
		public void setLevel( int level ){
			mLevel = level;
			for( int i = 0; i < EnemyData.Length; ++i ){
				// Adds onto the existing sum, so each call counts the weights again.
				mEnemySpawnRateSum += EnemyData[i].getSpawnRate( level );
			}
		}

		public int getEnemySpawnNum( int level ){
			if( EnemySpawnNum < 0 ){
				selectWave();
			}
			return EnemySpawnNum;
		}

		private void selectWave(){
			// Set to zero first, so an empty Waves1 still counts as selected and later calls do
			// not select again.
			EnemySpawnNum = 0;
			if( Waves1.Length <= 0 ){
				return;
			}
			Wave1 = Waves1[ Random.Range( 0, Waves1.Length ) ];
			// A wave prefab's direct children count as its enemies.
			EnemySpawnNum += 
				( Resources.Load( "velrera/Prefabs/Waves/" + Wave1 ) as GameObject ).transform.childCount;

			// Stops at the first empty list, leaving the later wave names null.
			if( Waves2.Length <= 0 ){
				return;
			}
			int trg = Random.Range( 0, Waves2.Length );
			// Steers away from the previous wave's name by moving forward Random.Range(1,
			// Length-1) places, at least 1, and wrapping. With 4 entries and index 2, a shift of 1
			// or 2 lands on 3 or 0.
			if( Wave1 == Waves2[ trg ] && Waves2.Length > 1 ){
				trg += Random.Range( 1, Waves2.Length - 1 );
				trg = trg >= Waves2.Length ? trg - Waves2.Length : trg;
			}
			Wave2 = Waves2[ trg ];
			EnemySpawnNum += 
				( Resources.Load( "velrera/Prefabs/Waves/" + Wave2 ) as GameObject ).transform.childCount;

			if( Waves3.Length <= 0 ){
				return;
			}
			trg = Random.Range( 0, Waves3.Length );
			if( Wave2 == Waves3[ trg ] && Waves3.Length > 1 ){
				trg += Random.Range( 1, Waves3.Length - 1 );
				trg = trg >= Waves3.Length ? trg - Waves3.Length : trg;
			}
			Wave3 = Waves3[ trg ];
			EnemySpawnNum += 
				( Resources.Load( "velrera/Prefabs/Waves/" + Wave3 ) as GameObject ).transform.childCount;

			if( Waves4.Length <= 0 ){
				return;
			}
			trg = Random.Range( 0, Waves4.Length );
			if( Wave3 == Waves4[ trg ] && Waves4.Length > 1 ){
				trg += Random.Range( 1, Waves4.Length - 1 );
				trg = trg >= Waves4.Length ? trg - Waves4.Length : trg;
			}
			Wave4 = Waves4[ trg ];
			EnemySpawnNum += 
				( Resources.Load( "velrera/Prefabs/Waves/" + Wave4 ) as GameObject ).transform.childCount;

			if( Waves5.Length <= 0 ){
				return;
			}
			trg = Random.Range( 0, Waves5.Length );
			if( Wave4 == Waves5[ trg ] && Waves5.Length > 1 ){
				trg += Random.Range( 1, Waves5.Length - 1 );
				trg = trg >= Waves5.Length ? trg - Waves5.Length : trg;
			}
			Wave5 = Waves5[ trg ];
			EnemySpawnNum += 
				( Resources.Load( "velrera/Prefabs/Waves/" + Wave5 ) as GameObject ).transform.childCount;
		}
	}
}
