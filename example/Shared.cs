using UnityEngine;
using velrera;

// What both scenes hold (system, sound, layers, sound environment) and the Fade prefab.
public static class Shared
{
	public const int UI = 5;

	public static readonly string[] BGMNames = { "m01_stage_speaker_intro_loop_sus", "m02_powerUp_speaker", "j_result_speaker" };
	public static readonly string[] SENames =
	{
		"ui_touch_enter_my_h_01", "voice_other_robot_raily_w_a_01", "foley_movement_robot_walk_w_a_01_lp",
		"foley_movement_robot_walk_w_b_01_lp", "foley_movement_robot_stand_up_w_a_01", "damage_voice_robot_w_a_01",
		"voice_other_robot_touch_me_w_a_01", "impact_explosion_m_w_b_01", "fx_bad_w_c_01", "fx_other_tern_w_a_01",
		"foley_prop_gear_my_a_01", "foley_prop_gong_my_a_01", "foley_prop_robot_punch_w_a_01", "foley_prop_switch_tower_my_a_01",
		"foley_movement_crane_my_a_01", "foley_movement_crane_catch_my_a_01", "foley_movement_lever_my_a_01",
		"foley_movement_lever_my_b_01", "impact_hit_m_robot_w_a_01", "impact_hit_m_w_e_01", "item_get_my_c_01",
		"item_use_heart_my_a_01", "ui_telop_window_my_a_01", "voice_male_kids_my_a_01", "voice_male_kids_my_a_02",
		"voice_male_kids_my_a_03", "voice_male_kids_my_b_01",
	};

	// The Fade prefab that SceneManager loads: its collider (with a sprite on top of all buttons)
	// takes the taps while a fade runs.
	public static void Register()
	{
		Host.AddPrefab("velrera/Prefabs/Fade", go =>
		{
			go.layer = UI;
			go.AddComponent<Fade>().texture = new Texture { name = "fade" };
			go.AddComponent<SpriteRenderer>().sortingOrder = 1000;
			go.AddComponent<BoxCollider2D>().size = new Vector2(1000f, 1000f);
			// The mark that turns while a scene change runs.
			Child("Loading", go).AddComponent<submit.Rot>();
		});
	}

	// Builds into the current scene what both scenes hold; a second copy (from a scene loaded
	// after the first) removes itself, as the managers' code does.
	public static SystemManager Managers()
	{
		SystemManager system = new GameObject("SystemManager").AddComponent<SystemManager>();
		system.leftTime = 60f;

		GameObject sound = new GameObject("SoundManager");
		sound.AddComponent<SoundManager>();
		sound.AddComponent<c03cmn.SoundController>();
		GameObject bgm = Child("BGMManager", sound);
		bgm.AddComponent<BGMManager>().NameSpaceStr = TeamDefine.ID;
		foreach (string name in BGMNames) Source<c03cmn.BGMPlayer>(name, bgm, 60f, true);
		GameObject se = Child("SEManager", sound);
		se.AddComponent<SEManager>().NameSpaceStr = TeamDefine.ID;
		foreach (string name in SENames) Source<c03cmn.SEPlayer>(name, se, 1f, name.EndsWith("_lp"));

		LayerManager layers = new GameObject("LayerManager").AddComponent<LayerManager>();
		int count = 13;
		layers.LayerNames = new string[count];
		layers.layerCollision = new LayerManager.LayerCollision[count];
		for (int i = 0; i < count; i++)
		{
			layers.LayerNames[i] = LayerMask.LayerToName(i);
			layers.layerCollision[i] = new LayerManager.LayerCollision { targetLayer = new bool[count] };
		}
		layers.LayerLength = count;
		// Ignored pairs: the rails with every game layer, the UI with every game layer.
		int rail = LayerMask.NameToLayer("Rail");
		for (int i = 8; i < count; i++)
		{
			Ignore(layers, Mathf.Min(i, rail), Mathf.Max(i, rail));
			Ignore(layers, UI, i);
		}

		GameObject env = new GameObject("SoundEnvInterface");
		env.AddComponent<SoundEnvInterface>();
		env.AddComponent<SoundEnvInterfaceIOS>();
		env.AddComponent<SoundEnvInterfaceAndroid>();
		env.AddComponent<AndroidInterface>();
		return system;
	}

	static void Ignore(LayerManager layers, int i, int j)
	{
		layers.layerCollision[i].targetLayer[layers.LayerNames.Length - j - 1] = true;
	}

	static void Source<T>(string name, GameObject parent, float seconds, bool loop) where T : Component
	{
		GameObject go = Child(name, parent);
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
		source.playOnAwake = false;
		source.loop = loop;
		source.volume = 0f;
		go.AddComponent<T>();
	}

	public static GameObject Child(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}
