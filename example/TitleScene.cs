using UnityEngine;
using velrera;

// The Title scene, built in code in place of the missing scene file. The main camera looks along
// +z at the x-y plane (100 pixels a unit on the 640x960 screen) and shows the 2D buttons itself.
// The panels rest at y 0 when shown and at y 10, above the screen, when hidden; the menu buttons
// stay at the bottom. The UnitTest's GUI buttons hold the screen's upper left (x -2.2..0.8,
// y 1.3..3.8), so no button lies there.
public static class TitleScene
{
	const int UI = Shared.UI;
	const float Hide = 10f;

	public static void Build()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		cam.AddComponent<Camera>().orthographicSize = 4.8f;
		Shared.Child("Overlay", cam).SetActive(false);

		Shared.Managers().leftSpawnEnemy = 1;	// the title's StateManager must not see a cleared stage
		new GameObject("OnAppPause").AddComponent<submit.sub_OnAppPause>();

		GameObject go = new GameObject("ButtonSystem");
		ButtonSystemController buttons = go.AddComponent<ButtonSystemController>();
		buttons.layerMask = 1 << UI;
		buttons.cameraObj = cam;
		ButtonSystemController3D buttons3D = go.AddComponent<ButtonSystemController3D>();
		buttons3D.layerMask = 1 << UI;
		buttons3D.cameraObj = cam;

		new GameObject("StateManager").AddComponent<StateManager>().isTitle = true;

		// Panels, in TitleManager.STATE order.
		GameObject[] panels = new GameObject[5];
		string[] names = { "InitPanel", "RankingPanel", "OptionPanel", "HelpPanel", "CreditPanel" };
		for (int i = 0; i < 5; i++)
		{
			panels[i] = new GameObject(names[i]);
			panels[i].transform.position = new Vector3(0f, i == 0 ? 0f : Hide, 0f);
		}
		TitleManager title = new GameObject("TitleManager").AddComponent<TitleManager>();
		title.objs = panels;
		title.dispY = new float[] { 0f, 0f, 0f, 0f, 0f };
		title.hideY = new float[] { Hide, Hide, Hide, Hide, Hide };
		title.animCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		title.animTime = 0.25f;

		// INIT: the start button and the player's name.
		go = Button("StartButton", panels[0], new Vector3(0f, -2.5f, 0f));
		go.AddComponent<SceneChangeButton>().nextScene = "Game";
		go.AddComponent<ResetLevelButton>();
		go = Place(new GameObject("NameInput"), panels[0], new Vector3(0f, -1.2f, 0f));
		NameInput name = go.AddComponent<NameInput>();
		name.guiStyle = new GUIStyle { fontSize = 20 };
		name.width = 2.4f;
		name.height = 0.6f;

		// RANKING: the names and scores.
		Place(new GameObject("DispRankingName"), panels[1], new Vector3(-1f, 0f, 0f)).AddComponent<TextMesh>().gameObject.AddComponent<DispRankingName>();
		Place(new GameObject("DispRankingScore"), panels[1], new Vector3(1f, 0f, 0f)).AddComponent<TextMesh>().gameObject.AddComponent<DispRankingScore>();

		// OPTION: the BGM and SE switches and the sound buttons.
		SoundOnOffButton bgm = Button("BGMSwitch", panels[2], new Vector3(-1.2f, 0.6f, 0f)).AddComponent<SoundOnOffButton>();
		bgm.type = SoundOnOffButton.TYPE.BGM;
		bgm.onSpriteWait = Sprite("bgm_on");
		bgm.onSpritePush = Sprite("bgm_on_push");
		bgm.offSpriteWait = Sprite("bgm_off");
		bgm.offSpritePush = Sprite("bgm_off_push");
		bgm.GetComponent<ButtonBase>().waitSprite = bgm.onSpriteWait;
		bgm.GetComponent<ButtonBase>().pushSprite = bgm.onSpritePush;
		go = Place(new GameObject("SESwitch"), panels[2], new Vector3(1.2f, 0.6f, 0f));
		go.layer = UI;
		go.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.8f, 0.5f);
		go.AddComponent<ButtonBase3D>().isNoSound = true;
		SoundOnOffButton3D se = go.AddComponent<SoundOnOffButton3D>();
		se.type = SoundOnOffButton3D.TYPE.SE;
		se.onSoundSprite = Sprite("se_on");
		se.offSoundSprite = Sprite("se_off");
		Shared.Child("Icon", go).AddComponent<SpriteRenderer>();
		PlaySound("PlayBGMButton", panels[2], -2.1f, PlaySoundButton.TYPE.BGM, "j_result_speaker");
		StopSound("StopBGMButton", panels[2], -0.7f, StopSoundButton.TYPE.BGM, "j_result_speaker");
		PlaySound("PlaySEButton", panels[2], 0.7f, PlaySoundButton.TYPE.SE, "voice_male_kids_my_b_01");
		StopSound("StopSEButton", panels[2], 2.1f, StopSoundButton.TYPE.SE, "voice_male_kids_my_b_01");

		// The menu buttons at the bottom and the lights of three of them.
		string[] menu = { "RankingButton", "OptionButton", "HelpButton", "CreditButton" };
		GameObject[] menuButtons = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			menuButtons[i] = Button(menu[i], null, new Vector3(-2.4f + 1.6f * i, -4f, 0f));
			menuButtons[i].AddComponent<TitleChangeStateButton>().nextState = (TitleManager.STATE)(i + 1);
		}
		go = new GameObject("ButtonLightManager");
		SUB_ButtonLightManager lights = go.AddComponent<SUB_ButtonLightManager>();
		Material dark = new Material { name = "button_base" }, lit = new Material { name = "button_light" };
		SUB_ButtonLight[] light = new SUB_ButtonLight[3];
		for (int i = 0; i < 3; i++)
		{
			light[i] = Shared.Child(menu[i] + "Light", go).AddComponent<SUB_ButtonLight>();
			light[i].type = (SUB_ButtonLight.BUTTON_TYPE)i;
			light[i].buttonObj = menuButtons[i];
			light[i].baseMaterial = dark;
			light[i].lightMaterial = lit;
			menuButtons[i].renderer.material = dark;
		}
		lights.rankingButtonLight = light[0];
		lights.optionButtonLight = light[1];
		lights.helpButtonLight = light[2];

		UnitTest test = new GameObject("UnitTest").AddComponent<UnitTest>();
		test.BGM = "m01_stage_speaker_intro_loop_sus";
		test.SE = "foley_prop_gong_my_a_01";

		// The demo run: a 3x3 loop of rails (cells x 0..2, y 0..2), built before the player, whose
		// Train finds its rail at Start; it starts on the top straight heading right.
		go = new GameObject("TitleRailManager");
		go.AddComponent<TitleRailManager>();
		Rail<CurveRail>(go, 0, 0, 0f);
		Rail<StraightRail>(go, 1, 0, 90f);
		Rail<CurveRail>(go, 2, 0, 90f);
		Rail<StraightRail>(go, 2, 1, 0f);
		Rail<CurveRail>(go, 2, 2, 180f);
		Rail<StraightRail>(go, 1, 2, 90f);
		Rail<CurveRail>(go, 0, 2, 270f);
		Rail<StraightRail>(go, 0, 1, 0f);
		go = new GameObject("Player");
		go.AddComponent<Player>().isDemo = true;
		Train train = go.AddComponent<Train>();
		train.DefaultPos = RailManager.MapChipConnection.Left;
		train.DefaultPosX = 1;
		train.DefaultPosY = 0;
		Player player = go.GetComponent<Player>();
		player.chrPlayer = Shared.Child("chrPlayer", go);
		player.chrPlayer.AddComponent<Animator>();
		Shared.Child("Model", player.chrPlayer);
		player.godObj = Shared.Child("godObj", go);
		player.godObj.AddComponent<Animator>();
		Shared.Child("GodCircle0", player.godObj);
		Shared.Child("GodCircle1", player.godObj);
		Shared.Child("TapmeCollider", go);
	}

	static GameObject Place(GameObject go, GameObject parent, Vector3 local)
	{
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = local;
		return go;
	}

	// A 2D button as ButtonSystemController finds it: collider, sprite and ButtonBase.
	static GameObject Button(string name, GameObject parent, Vector3 local)
	{
		GameObject go = Place(new GameObject(name), parent, local);
		go.layer = UI;
		go.AddComponent<SpriteRenderer>().sortingOrder = 1;
		go.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.8f);
		ButtonBase button = go.AddComponent<ButtonBase>();
		button.waitSprite = Sprite(name);
		button.pushSprite = Sprite(name + "_push");
		return go;
	}

	static void PlaySound(string name, GameObject panel, float x, PlaySoundButton.TYPE type, string sound)
	{
		PlaySoundButton play = Button(name, panel, new Vector3(x, -0.6f, 0f)).AddComponent<PlaySoundButton>();
		play.type = type;
		play.soundName = sound;
	}

	static void StopSound(string name, GameObject panel, float x, StopSoundButton.TYPE type, string sound)
	{
		StopSoundButton stop = Button(name, panel, new Vector3(x, -0.6f, 0f)).AddComponent<StopSoundButton>();
		stop.type = type;
		stop.stopSoundName = sound;
	}

	static void Rail<T>(GameObject manager, int x, int y, float angle) where T : Component
	{
		GameObject go = Shared.Child(typeof(T).Name + x + y, manager);
		go.transform.position = new Vector3(x * RailManager.MapChipSize, 0f, -y * RailManager.MapChipSize);
		go.transform.rotation = Quaternion.Euler(0f, angle, 0f);
		go.AddComponent<T>();
	}

	static Sprite Sprite(string name) { return new Sprite { name = name }; }
}
