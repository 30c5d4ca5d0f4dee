/*
 * Registers, through Host.AddPrefab, a builder for each prefab that the game loads by path, each
 * builder assembling a GameObject from components and named child objects. Register works down
 * from small parts to the stage prefabs, filling the Stages, Ready, Digit and Result fields from
 * AddPrefab's return value so that GameScene can hand them to its managers. The Maps, StageWaves
 * and Waves tables feed the stage and wave builders, and Font is filled before the Digit and
 * Result builders that read it. Set writes script fields by reflection, including private ones.
 */
using System;
using System.Reflection;
using UnityEngine;
using velrera;
using Dir = velrera.RailManager.MapChipConnection;

// The prefabs that the Game scene's code loads by path, and the rail sets, ready and result prefabs
// that the Game scene places. A board spans cells x 0..9, y 0..9 at (0.8 x, 0, -0.8 y); every stage's
// outer loop runs round cells (1,1)-(8,8) and the player starts on cell (1,6) heading up.
public static class GamePrefabs
{
	/// <summary>
	/// One prefab per entry of Maps, in order, set by Register; GameScene gives the array to
	/// RailManager.LevelPrefabs1.
	/// </summary>
	public static GameObject[] Stages;
	public static GameObject Ready;
	public static GameObject Result;
	public static GameObject Digit;
	/// <summary>
	/// Eleven sprites, filled by Register, that the Digit prefab and both NumberDisplay objects
	/// share.
	/// </summary>
	public static Sprite[] Font = new Sprite[11];
	/// <summary>
	/// Handed unchanged to RailManager.LoopStartStage by GameScene.
	/// </summary>
	public static int LoopStartStage = 1;

	/// <summary>
	/// Path prefix for every prefab here except Game/Digit.
	/// </summary>
	private const string P = "velrera/Prefabs/";

	// Rows y = 1..8, two characters a cell: the rail (S straight, C curve, D diamond crossing, L/R left and
	// right point, Y point, T three-way point; a point in lower case is Locked) and its turn in quarters.
	private static readonly string[][] Maps =
	{
		new[]
		{
			"..C0S1S1R1S1S1S1C1..",
			"..S0....S0......S0..",
			"..S0....S0......S0..",
			"..R0S1S1D0S1S1S1L0..",
			"..S0....S0......S0..",
			"..S0....S0......S0..",
			"..S0....S0......S0..",
			"..C3S1S1l1S1S1S1C2..",
		},
		new[]
		{
			"..C0S1S1Y0S1S1S1C1..",
			"..S0....S0......S0..",
			"..S0....S0......S0..",
			"..R0S1S1T0S1S1S1L0..",
			"..S0....S0......S0..",
			"..S0....S0......S0..",
			"..S0....S0......S0..",
			"..C3S1S1Y2S1S1S1C2..",
		},
	};

	/// <summary>
	/// One row per stage, read as StageWaves[i] for Maps[i], so the two arrays must keep the same
	/// length. Each row needs at least five entries, one per wave slot, and an entry can list
	/// several wave names split by commas.
	/// </summary>
	private static readonly string[][] StageWaves =
	{
		new[] { "Weak1", "Back1", "Weak2", "Lead1", "Mix1,Mix2" },
		new[] { "Weak2", "Back1,Weak1", "Lead1", "Mix1", "Mix2" },
	};

	// Each wave: its name, then for each spawner the enemy, cell x and y, the side it enters its rail from, its level offset.
	private static readonly object[][] Waves =
	{
		new object[] { "Weak1", "WeakEnemy", 8, 3, Dir.Downward, 0 },
		new object[] { "Weak2", "WeakEnemy", 6, 1, Dir.Left, 0, "WeakEnemy", 3, 8, Dir.Left, 0 },
		new object[] { "Back1", "BackEnemy", 8, 4, Dir.Downward, 0 },
		new object[] { "Lead1", "LeadEnemy", 6, 8, Dir.Right, 0 },
		new object[] { "Mix1", "WeakEnemy", 2, 1, Dir.Right, 1, "BackEnemy", 4, 6, Dir.Upward, 0 },
		new object[] { "Mix2", "BackEnemy", 1, 2, Dir.Upward, 0, "LeadEnemy", 5, 1, Dir.Right, 1 },
	};

	public static void Register()
	{
		// A single material instance, shared by the renderers of all seven arrow prefabs.
		var arrow = new Material { name = "scr_material_arrow" };
		Host.AddResource("velrera/Graphics/Materials/scr_material_locked_arrow", new Material { name = "scr_material_locked_arrow" });
		foreach (string name in new[] { "Catcher", "EnemyCatcher" })
			Host.AddPrefab(P + name, go => Child(go, "Arm").AddComponent<Animator>());
		foreach (string name in new[] { "ArrowS", "ArrowL", "ArrowR", "ArrowNotify", "ArrowNotifyS", "ArrowNotifyL", "ArrowNotifyR" })
			Host.AddPrefab(P + name, go => Child(go, "Arrow").AddComponent<MeshRenderer>().material = arrow);
		// The sprite is 0.8 square, the same size as a board cell.
		Host.AddPrefab(P + "PointFloorTile", go => go.AddComponent<SpriteRenderer>().sprite = new Sprite { size = new Vector2(0.8f, 0.8f) });
		// The mask starts fully transparent.
		Host.AddPrefab(P + "FadeMask", go => Child(go, "Mask").AddComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0));
		Host.AddPrefab(P + "StageNumTelop", go =>
		{
			go.AddComponent<MeshRenderer>();
			go.AddComponent<TextMesh>();
			go.AddComponent<StageNumberTelop>().sortingOrder = 10;
		});
		foreach (string name in new[] { "Trail", "EnemyTrail" })
			Host.AddPrefab(P + name, go =>
			{
				// Three trail dots, Trail1 to Trail3, with speed rates of 40, 80 and 120.
				for (int i = 1; i <= 3; i++)
				{
					GameObject dot = Child(go, "Trail" + i);
					Set(dot.AddComponent<TrainTrail>(), "DefaultSpeedRate", 40f * i);
					Child(dot, "Dot").AddComponent<SpriteRenderer>();
				}
			});

		// These effects need nothing more than a DestroyTimer.
		foreach (string name in new[] { "AttackHitEffect", "PlayerDeadEffect", "EnemyAttackHitEffect2", "HealEffect", "HealItemGainObj", "InvincibleItemGainObj_Vanish" })
			Host.AddPrefab(P + "Effects/" + name, go => go.AddComponent<DestroyTimer>());
		// The clacker of a stage clear goes under the main camera, its particles drawn over the board.
		Host.AddPrefab(P + "Effects/ClackerEffect", go =>
		{
			go.AddComponent<DestroyTimer>();
			go.AddComponent<SetParent>().parentName = "Main Camera";
			var sorting = go.AddComponent<EffectSortingLayer>();
			sorting.SortingLayerName = "Effect";
			sorting.OrderInLayer = 10;
			Child(go, "Particle").AddComponent<ParticleSystem>();
		});
		Host.AddPrefab(P + "Effects/LoseLifeEffect", go =>
		{
			// The effect runs from 0.5 to 1.5 over one second along a straight curve.
			var e = go.AddComponent<LoseLifeEffect>();
			e.curve = Linear();
			e.timer = new velrera.GameTimer(1f);
			e.from = 0.5f;
			e.to = 1.5f;
			go.AddComponent<DestroyTimer>();
		});
		Host.AddPrefab(P + "Effects/InvincibleItemGainObj", go =>
		{
			// The values run from 4 to 12 over one second, with a particle child for the visuals.
			var e = go.AddComponent<InvincibleItemGainObj>();
			e.curve = Linear();
			e.timer = new velrera.GameTimer(1f);
			e.from = 4f;
			e.to = 12f;
			Child(go, "Particle").AddComponent<ParticleSystem>();
		});
		Host.AddPrefab(P + "HealItem", go => Item(go.AddComponent<HealItem>()));
		Host.AddPrefab(P + "InvincibleItem", go => Item(go.AddComponent<InvincibleItem>()));

		// Each enemy comes in three variants named with these suffixes, for example WeakEnemy,
		// WeakEnemyFast and WeakEnemyFastest.
		string[] speeds = { "", "Fast", "Fastest" };
		for (int i = 0; i < 3; i++)
		{
			// Each step up in speed adds 0.4: WeakEnemy runs at 0.8, 1.2 and 1.6, BackEnemy at
			// 1.0, 1.4 and 1.8, and LeadEnemy at 0.9, 1.3 and 1.7.
			Enemy("WeakEnemy" + speeds[i], typeof(WeakEnemy), 0.8f + 0.4f * i);
			Enemy("BackEnemy" + speeds[i], typeof(BackEnemy), 1f + 0.4f * i);
			Enemy("LeadEnemy" + speeds[i], typeof(LeadEnemy), 0.9f + 0.4f * i);
		}
		foreach (object[] s in Waves)
			Host.AddPrefab(P + "Waves/" + s[0], go =>
			{
				// Entry 0 holds the wave's name, and spawner records follow in blocks of five. For
				// Weak2, which has 11 entries, i takes the values 1 and 6, which give Spawner0 at
				// cell (6,1) and Spawner1 at cell (3,8). Each cast must match the table's types,
				// and a block cut short would fail on its indexing.
				for (int i = 1; i < s.Length; i += 5)
				{
					var w = Child(go, "Spawner" + i / 5, Cell((int)s[i + 1], (int)s[i + 2])).AddComponent<EnemySpawnerWave>();
					w.EnemyName = (string)s[i];
					w.PopDirection = (Dir)s[i + 3];
					w.EnemyLevel = (int)s[i + 4];
				}
			});

		Stages = new GameObject[Maps.Length];
		// Stages are named Stage1, Stage2 and so on, and only the first one (i == 0) gets the
		// speed-up item.
		for (int i = 0; i < Maps.Length; i++) Stages[i] = Host.AddPrefab(P + "Stages/Stage" + (i + 1), Stage(Maps[i], StageWaves[i], i == 0));

		// The text blinks through AlphaChanger, rising and falling along Bump on a 0.5 s looping
		// timer.
		Ready = Host.AddPrefab(P + "Ready", go =>
		{
			go.AddComponent<MeshRenderer>();
			go.AddComponent<TextMesh>().text = "Ready";
			var blink = go.AddComponent<AlphaChanger>();
			blink.timer = new velrera.GameTimer(0.5f, velrera.GameTimer.TYPE.LOOP);
			blink.animCurve = Bump();
		});
		// Each sprite is named after its index, "0" to "10", and measures 0.3 by 0.4. Font is
		// filled before the Digit and Result builders are registered, since both use it.
		for (int i = 0; i < Font.Length; i++) Font[i] = new Sprite { name = i.ToString(), size = new Vector2(0.3f, 0.4f) };
		Digit = Host.AddPrefab("Game/Digit", p =>
		{
			p.AddComponent<SpriteRenderer>();
			p.AddComponent<Digit>().numberFont = Font;
		});
		// Result gets short wait and animation timers, four text children, and a number display
		// that draws its digits from the Digit prefab.
		Result = Host.AddPrefab(P + "Result", go =>
		{
			var r = go.AddComponent<ResultManager>();
			r.waitTimer = new velrera.GameTimer(0.5f);
			r.animTimer = new velrera.GameTimer(1f);
			r.animCurve = Linear();
			r.scoreNumObj = Text(go, "ScoreNum", "");
			r.highScoreNumObj = Text(go, "HighScoreNum", "");
			r.stageNumObj = Text(go, "StageNum", "");
			r.newRecodeObj = Text(go, "NewRecord", "New Record!");
			GameObject score = Child(go, "ResultScore", new Vector3(0f, -1.5f, 0f));
			score.AddComponent<SpriteRenderer>().sprite = Font[0];
			score.AddComponent<NumberDisplay>().digitPrefab = Digit;
			score.AddComponent<DispResultScore>();
		});
	}

	/// <summary>
	/// Returns a closure over one map row set and one wave row, so that each stage prefab builds
	/// from its own tables.
	/// </summary>
	private static Action<GameObject> Stage(string[] map, string[] waves, bool speedUp)
	{
		return go =>
		{
			var set = go.AddComponent<RailSet>();
			set.targetMaterial = new Material();
			Set(set, "PlayerPos", Dir.Downward);
			Set(set, "PlayerPosX", 1);
			Set(set, "PlayerPosY", 6);
			// Splitting turns "Mix1,Mix2" into two names for a single slot, while a name with no
			// comma gives a one-element array.
			set.Waves1 = waves[0].Split(',');
			set.Waves2 = waves[1].Split(',');
			set.Waves3 = waves[2].Split(',');
			set.Waves4 = waves[3].Split(',');
			set.Waves5 = waves[4].Split(',');
			set.DefaultMaxEnemyNum = 3;
			set.IncreaseMaxEnemyNum = 1;
			set.MaxEnemyNumLimit = 6;
			set.EnemySpawnTime = new[] { 2f, 4f, 6f };
			set.EnemyData = new[]
			{
				new RailSet.EnemySpawnData { EnemyName = "WeakEnemy", DefaultSpawnRate = 1f },
				new RailSet.EnemySpawnData { EnemyName = "BackEnemy", DefaultSpawnRate = 0.5f, IncreaseSpawnRate = 0.25f },
				new RailSet.EnemySpawnData { EnemyName = "LeadEnemy", DefaultSpawnRate = 0.2f, IncreaseSpawnRate = 0.2f },
			};
			Child(go, "GridLine").AddComponent<GridLine>();
			// "Rail" is one of the layer names that Setup registers before Register runs.
			int layer = LayerMask.NameToLayer("Rail");
			// One empty mesh, shared by the MeshFilter of every rail in this stage.
			var mesh = new Mesh();
			// Row y uses map[y - 1], and each cell takes two characters. In a 20-character row, x
			// runs from 0 to 9, and the '.' cells return -1 from IndexOf and are skipped.
			for (int y = 1; y <= map.Length; y++)
				for (int x = 0; x * 2 < map[y - 1].Length; x++)
				{
					char c = map[y - 1][x * 2];
					// The letter is upper-cased before the lookup, so a lower-case point finds the
					// same type and only sets Locked. For example, "l1" maps to index 3, which is
					// LeftPointRail.
					int i = "SCDLRYT".IndexOf(char.ToUpper(c));
					if (i < 0) continue;
					// The order of these types must follow the letters in "SCDLRYT".
					Type type = new[] { typeof(StraightRail), typeof(CurveRail), typeof(DiamondCrossingRail), typeof(LeftPointRail), typeof(RightPointRail), typeof(YPointRail), typeof(ThreePointRail) }[i];
					GameObject rail = Child(go, type.Name + "_" + x + "_" + y, Cell(x, y));
					// The digit counts quarter turns, so '0' gives 0°, '1' gives 90° and '2' gives
					// 180° about the y axis.
					rail.transform.rotation = Quaternion.Euler(0, 90 * (map[y - 1][x * 2 + 1] - '0'), 0);
					rail.layer = layer;
					Component r = rail.AddComponent(type);
					rail.AddComponent<MeshFilter>().sharedMesh = mesh;
					rail.AddComponent<MeshRenderer>();
					// Straight, curve and diamond rails (indexes 0 to 2) get no box collider and
					// can't be Locked; only the point rails do.
					if (i < 3) continue;
					rail.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.2f, 0.8f);
					if (char.IsLower(c)) Set(r, "Locked", true);
				}
			if (!speedUp) return;
			// The item sits at cell (6,4) and is set to 1 for EffectSpeed and 3 for EffectTime.
			var item = Child(go, "SpeedUpItem", Cell(6, 4)).AddComponent<SpeedUpItem>();
			item.EffectSpeed = 1f;
			item.EffectTime = 3f;
			Item(item);
		};
	}

	private static void Enemy(string name, Type type, float speed)
	{
		Host.AddPrefab(P + "Enemy/" + name, go =>
		{
			// LeadEnemy runs on a LeadTrain, and the other enemies run on a plain Train.
			var e = (BaseEnemy)Body(go, type, type == typeof(LeadEnemy) ? typeof(LeadTrain) : typeof(Train), speed);
			GameObject attack = Child(go, "EnemyAttackCollider");
			// The attack hitbox is a small trigger sphere of radius 0.05 on the EnemyAttack layer.
			attack.layer = LayerMask.NameToLayer("EnemyAttack");
			attack.AddComponent<EnemyAttackCollider>();
			var hit = attack.AddComponent<SphereCollider>();
			hit.isTrigger = true;
			hit.radius = 0.05f;
			// The code below applies to LeadEnemy alone: it adds front and back heads 0.2 apart in
			// x, and an EnemyFollow child with its own body running at speed 36.
			if (type != typeof(LeadEnemy)) return;
			var lead = (LeadEnemy)e;
			lead.FrontHead = Child(go, "FrontHead");
			lead.BackHead = Child(go, "BackHead", new Vector3(0.2f, 0, 0));
			Body(Child(go, "EnemyFollow"), typeof(FollowEnemy), typeof(FollowTrain), 36f);
		});
	}

	// An enemy's body: its script and train, the capsule it runs with, the sphere it turns with, a rigidbody to fly off.
	private static Component Body(GameObject go, Type enemy, Type train, float speed)
	{
		go.layer = LayerMask.NameToLayer("Enemy");
		var e = (BaseEnemy)go.AddComponent(enemy);
		e.fallDownCurve = Linear();
		e.turnCurve = Linear();
		Set(go.AddComponent(train), "DefaultSpeedRate", speed);
		var capsule = go.AddComponent<CapsuleCollider>();
		capsule.isTrigger = true;
		capsule.radius = 0.2f;
		capsule.height = 0.7f;
		// Direction 2 points the capsule along its local z axis.
		capsule.direction = 2;
		var sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 0.1f;
		// Without gravity, the rigidbody only moves when the enemy's code moves it.
		go.AddComponent<Rigidbody>().useGravity = false;
		return e;
	}

	private static void Item(Item item)
	{
		// The pickup trigger is a 0.4 cube on the item's root object.
		var box = item.gameObject.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(0.4f, 0.4f, 0.4f);
		// A floating, turning sprite over a shadow that lies on the ground.
		GameObject sprite = Child(item.gameObject, "Sprite");
		sprite.AddComponent<SpriteRenderer>();
		var floating = sprite.AddComponent<FloatingAnim>();
		floating.animationCurve = Bump();
		floating.timer = new velrera.GameTimer(1f, velrera.GameTimer.TYPE.LOOP);
		floating.from = 0.1f;
		floating.to = 0.3f;
		var turn = sprite.AddComponent<ObjectRotation3D>();
		turn.speed = 90f;
		turn.relativeTo = Space.Self;
		GameObject shadow = Child(item.gameObject, "Shadow");
		shadow.AddComponent<SpriteRenderer>();
		shadow.AddComponent<ShadowSprite>();
	}

	private static GameObject Text(GameObject parent, string name, string text)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>().text = text;
		return go;
	}

	/// <summary>
	/// Cell x maps to +x and cell y to -z, so rows further down the map lie further toward -z. For
	/// example, Cell(1,6) gives (MapChipSize, 0, -6·MapChipSize).
	/// </summary>
	private static Vector3 Cell(int x, int y) { return new Vector3(RailManager.MapChipSize * x, 0, -RailManager.MapChipSize * y); }

	/// <summary>
	/// A straight curve from (0,0) to (1,1).
	/// </summary>
	private static AnimationCurve Linear() { return new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)); }

	// Up and back down over a loop.
	public static AnimationCurve Bump() { return new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)); }

	/// <summary>
	/// When no local position is given, the child sits at its parent's origin.
	/// </summary>
	private static GameObject Child(GameObject parent, string name, Vector3 local = default(Vector3))
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = local;
		return go;
	}

	// Sets a field of a script that the scene file would have set, private or not.
	private static void Set(object target, string field, object value)
	{
		// The search starts at the runtime type and moves up through the base types, because with
		// DeclaredOnly a private field of a base class can't be found through a derived type. The
		// field must exist somewhere in that chain.
		Type t = target.GetType();
		FieldInfo f;
		while ((f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) == null) t = t.BaseType;
		f.SetValue(target, value);
	}
}
