/*
 * Places one enemy, loaded by name from the Enemy prefabs folder, directly on the rail at the
 * spawner's grid cell facing Direction, with no crane. It then lowers SystemManager's count of
 * enemies left to spawn by one.
 */
using UnityEngine;

namespace velrera {
	public class EnemySpawnerOnce : MonoBehaviour {
		public string EnemyName;
		public RailManager.MapChipConnection Direction;

		void Start()
		{
			Debug.LogError("EnemySpawnerOnce: Do not use this!");

			Vector3 trPos = transform.position;
			int posX = Mathf.RoundToInt(trPos.x / RailManager.MapChipSize);
			int posY = -Mathf.RoundToInt(trPos.z / RailManager.MapChipSize);

			GameObject newEnemy = Instantiate(Resources.Load("velrera/Prefabs/Enemy/" + EnemyName) as GameObject) as GameObject;
			newEnemy.transform.parent = this.transform;
			
			Train enemyTrain = newEnemy.GetComponent<Train>();
			enemyTrain.DefaultPosX = posX;
			enemyTrain.DefaultPosY = posY;
			enemyTrain.DefaultPos = Direction;

			enemyTrain.setPositionOnRail(Direction, posX, posY, 255, -1.0f);
            SystemManager.Instance.leftSpawnEnemy--;
		}
	}
}
