/*
 * Holds run-wide values that the other managers read and write: time, score, lives, enemy counts,
 * sound settings and the item feed schedule. Start keeps a copy across scene loads, and a copy
 * that finds other SystemManagers present at Start destroys itself. Each kill report through
 * AddBustedEnemyCount hands out an item whenever the score passes a growing threshold. The item
 * spawns at once through FeedItem, or later through PutCarryOverItem after a stage change.
 */
using UnityEngine;

namespace velrera
{
    public class SystemManager : MonoBehaviour
    {
        private static SystemManager mInstance;
        public static SystemManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<SystemManager>();
                }
                return mInstance;
            }
        }

        public float leftTime;		// 残り時間
        // スコアの最大値修正
        private int mScore = 0;
        public int score
        {
            set { mScore = value; }
            // Values above 999 are clamped, and the stored value is overwritten on read, so the
            // setter can hold a larger number until the next read.
            get
            {
                // スコアが999を超えて変な表示に
                if (mScore > 999){mScore = 999;}
                return mScore;
            }
        }
        public int leftLifeMax;	// 残りライフの上限値（最大値）
        public int leftLife;		// 残りライフ
        public int leftEnemy;		// 現在生成中の残り敵数
        public int leftSpawnEnemy;	// 残りの生成予定敵数
        public int bustedEnemyCount;// 倒した敵の数
        // 生成するアイテム関係
        private int nextItemFeedCount;// この値を超えた時にアイテムを出す
        private bool onItemCarryOver;// ほとんどの敵を倒した時にアイテムが生成し終わっていない場合にアイテムフラグ
        private int itemFeedCount;

        public float timeScale = 1.0f;
        public bool onBGM = true;
	    public bool onSE = true;
	    public float bgmVolume = 1;
	    public float seVolume = 1;
	
        // 無敵時間中のロックオンの数増減
        public bool isGodButton; // 無敵時間中にガリガリしてたらレールが切り替わってパニック起こすから作った
        // ミニゲームのアイテム増やす基準点
        public int itemFeedRate = 10;
        // ミニゲームのアイテム最大数を増やすための目安
        private int itemFeedRateMax = 20;
        // ミニゲームのアイテム最低値レート
        private int itemFeedRateMin = 5;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // シーンをまたいでも残す
            SystemManager[] objs = FindObjectsOfType< SystemManager>();
            // When another copy is already loaded, this one removes itself before reaching
            // DontDestroyOnLoad, leaving the earlier one in place.
            if (objs.Length != 1)
            {
                Destroy(this.gameObject);
                return;
            }

            DontDestroyOnLoad(this.gameObject);
            nextItemFeedCount = itemFeedRateMin;
        }

        // Update is called once per frame
        void Update()
        {
        }
        /// <summary>
        /// 倒した敵の数を増やす用の関数
        /// </summary>
        /// <param name="num">倒した敵の数</param>
        public void AddBustedEnemyCount(int num)
        {
            bustedEnemyCount += num;

            // The threshold grows by itemFeedCount * itemFeedRate, clamped to 5..20 below level 2
            // or 5..40 from level 2. With the defaults it runs 5, 15, 35, 55 at the low level. At
            // most one item comes per call, even if the score jumped past several thresholds.
            if (score >= nextItemFeedCount)
            {
                itemFeedCount += 1;
                int currItemRate = itemFeedCount * itemFeedRate;
                if (RailManager.Instance.getLevel() < 2)
                {
                    currItemRate = Mathf.Clamp(currItemRate, itemFeedRateMin, itemFeedRateMax);
                }
                else
                {
                    currItemRate = Mathf.Clamp(currItemRate, itemFeedRateMin, (itemFeedRateMax * 2));
                }

                nextItemFeedCount += currItemRate;

                // 死ぬ前に生成し終わっていないなら生成
                if (leftSpawnEnemy > 0 || leftEnemy > 0)
                {
                    // With enemies still alive or pending, the item spawns now; otherwise it is
                    // held until StateManager calls PutCarryOverItem after the next stage starts.
                    FeedItem();
                }
                else
                {
                    onItemCarryOver = true; // フラグオン
                }
            }
        }

        public void FeedItem()
        {
            ItemSpawner script = FindObjectOfType<ItemSpawner>();
            // Fewer than 3 lives gives a heal item, otherwise an invincibility item. Without an
            // ItemSpawner in the scene nothing spawns and an error is logged.
            if( script )
            {
                // ライフが少ないときは回復
                if (leftLife < 3)
                {
                    script.SpawnItem(Resources.Load(TeamDefine.ID + "/Prefabs/HealItem") as GameObject);
                }
                // 残りライフが多いから無敵アイテム生成
                else
                {
                    script.SpawnItem(Resources.Load(TeamDefine.ID + "/Prefabs/InvincibleItem") as GameObject);
                }
            }
            else
            {
                Debug.LogError("There is no ItemSpawner.");
            }
        }
        public void PutCarryOverItem()
        {
            if ( onItemCarryOver )
            {
                FeedItem();
                onItemCarryOver = false;
            }
        }

        public void ResetItemCount()
        {
            // Called from StateManager.Start, so every run starts the schedule at the first
            // threshold.
            nextItemFeedCount = itemFeedRateMin;
            itemFeedCount = 0;
            onItemCarryOver = false;
            isGodButton = false;
        }

        // カウントボムオンリーの関数たち
        // ライフセット
        public void SetInitLife(int life)
        {
            leftLife = leftLifeMax = life;
        }
        // ライフ回復用
        public void AddLife()
        {
            // These two methods keep leftLife within 0..leftLifeMax; calls past either end do
            // nothing.
            if (leftLife >= leftLifeMax) { return; }
            leftLife++;
        }
        // ダメージ食らう用
        public void SubLife()
        {
            if (leftLife <= 0) { return; }
            leftLife--;
        }
    }
}
