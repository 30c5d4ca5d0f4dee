/*
 * Builds the Game scene object by object: two cameras, the managers from Shared, the game
 * managers, the player, the speed lever, the god button, the pause and help windows, the HUD and
 * the result popup. The main camera draws every layer except UI, and the GUI camera draws only UI,
 * so each object's layer decides which camera shows it and which ButtonSystemController can hit
 * it. The prefabs it uses come from GamePrefabs, which Setup registers before any scene loads.
 * Pauser is added to most of the managers and controls.
 */
using UnityEngine;
using velrera;

// The Game scene, built in code in place of the missing scene file. The main camera looks down on
// the 10x10 board (x 0..7.2, z 0..-7.2); GUICamera looks along +z with the same framing, so that a
// UI object at (x, y) shows where the main camera shows (x, 0, y): the god button, which the code
// touches through the main camera, lies on that plane (y = z).
public static class GameScene
{
	/// <summary>
	/// Layer 5, as defined in Shared.
	/// </summary>
	const int UI = Shared.UI;
	/// <summary>
	/// A single curve instance shared by every component here that takes Linear, so editing it
	/// changes all of them at once.
	/// </summary>
	static readonly AnimationCurve Linear = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

	public static void Build()
	{
		// Rotated 90° about x, the camera looks straight down on the board, and orthographicSize 6
		// gives a view 12 units tall.
		GameObject go = Make("Main Camera", null, new Vector3(3.6f, 10f, -4.4f), 0);
		go.tag = "MainCamera";
		go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		Camera main = go.AddComponent<Camera>();
		main.orthographicSize = 6f;
		// The two masks divide the layers between the cameras, and depth 1 makes the GUI camera
		// draw after the main one.
		main.cullingMask = ~(1 << UI);
		// With its default rotation, this camera looks along +z, and its (x, y) matches the main
		// camera's (x, z).
		GameObject gui = Make("GUICamera", null, new Vector3(3.6f, -4.4f, -10f), UI);
		Camera guiCamera = gui.AddComponent<Camera>();
		guiCamera.orthographicSize = 6f;
		guiCamera.cullingMask = 1 << UI;
		guiCamera.depth = 1f;
		// A Reticle on the UI layer, parented to the GUI camera, starting inactive.
		Make("Reticle", gui.transform, Vector3.zero, UI).SetActive(false);

		Shared.Managers();

		// StateManager first: its Start builds the stage that the Player's Train starts on.
		go = Make("StateManager", null, Vector3.zero, 0);
		StateManager state = go.AddComponent<StateManager>();
		state.readyPrefab = GamePrefabs.Ready;
		state.resultPrefab = GamePrefabs.Result;
		go.AddComponent<Pauser>();
		go = Make("RailManager", null, Vector3.zero, 0);
		RailManager rails = go.AddComponent<RailManager>();
		rails.LevelPrefabs1 = GamePrefabs.Stages;
		rails.LoopStartStage = GamePrefabs.LoopStartStage;
		go.AddComponent<Pauser>();
		Make("EnemyManager", null, Vector3.zero, 0).AddComponent<EnemyManager>().gameObject.AddComponent<Pauser>();
		// The item spawner sits at world position (0.8, 0, -4).
		go = Make("ItemSpawner", null, new Vector3(0.8f, 0f, -4f), 0);
		go.AddComponent<ItemSpawner>();
		go.AddComponent<Pauser>();
		BuildPlayer();
		Make("StageBGMPlayer", null, Vector3.zero, 0).AddComponent<StageBGMPlayer>();

		// The speed lever, bottom left; MasterController.Start moves itself by the screen's width.
		go = Make("MasterController", null, new Vector3(2f + (Screen.width - Screen.height * 1.5f) * 0.5f * 640f / Screen.height, -9.6f, 0f), UI);
		MasterController lever = go.AddComponent<MasterController>();
		// Five gears with neutral at the third, across speed rates from 0.5 to 2.
		lever.GearNum = 5;
		lever.Neutral = 3;
		lever.MaxSpeedRate = 2f;
		lever.MinSpeedRate = 0.5f;
		// With i from 1 to 5, the gear boxes sit at local x = -1.6, -0.8, 0, 0.8 and 1.6, each 0.8
		// wide.
		for (int i = 1; i <= 5; i++) Make("Gear" + i, go.transform, new Vector3(-2.4f + 0.8f * i, 0f, 0f), UI).AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
		AddSprite(Make("Lever", go.transform, Vector3.zero, UI), 1);
		// The lever guide is a TextMesh object that starts hidden.
		lever.mLeverGuide = Make("LeverGuide", go.transform, new Vector3(0f, 0.6f, 0f), UI).AddComponent<TextMesh>().gameObject;
		lever.mLeverGuide.SetActive(false);
		go.AddComponent<Pauser>();

		// The god button under its cover, bottom right (3D, touched through the main camera).
		go = Make("GodButtonManager", null, new Vector3(1.4f, -9f, -9f), UI);
		GodButtonManager god = go.AddComponent<GodButtonManager>();
		god.coverX = 1.5f;
		god.buttonY = -1f;
		// Both curves share the same Linear instance.
		god.upButtonCurve = god.openCuverCurve = Linear;
		go.AddComponent<Pauser>();
		GameObject cover = Make("CoverSprite", go.transform, new Vector3(5f, 0.5f, 0f), UI);
		cover.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.1f, 1.2f);
		GameObject button = Make("GodButton", go.transform, new Vector3(5f, -1f, 0f), UI);
		button.AddComponent<GodButton>();
		button.AddComponent<ButtonBase3D>();
		button.AddComponent<GodButtonController3D>();
		button.AddComponent<BoxCollider>();

		go = Make("ButtonManager", null, Vector3.zero, 0);
		ButtonSystemController buttons = go.AddComponent<ButtonSystemController>();
		// Buttons are hit-tested on the UI layer through the GUI camera.
		buttons.layerMask = 1 << UI;
		buttons.cameraObj = gui;
		PauseWindow(gui);
		Hud();

		go = Make("PopupWindow", null, Vector3.zero, 0);
		submit.PopupWindow popup = go.AddComponent<submit.PopupWindow>();
		// Blank texts: `show` lists them while they are up.
		popup.popupWindow = Make("Popup", go.transform, Vector3.zero, UI).AddComponent<TextMesh>().gameObject;
		popup.popupWindowHighScore = Make("PopupHighScore", go.transform, Vector3.zero, UI).AddComponent<TextMesh>().gameObject;
		// The result's way on: retry or back to the title, tapped while the popup is up.
		ButtonSystemController popupButtons = popup.popupWindow.AddComponent<ButtonSystemController>();
		popupButtons.layerMask = 1 << UI;
		popupButtons.cameraObj = gui;
		// Both buttons are children of the popup window, at (2.4, -6) and (4.8, -6). Retry reloads
		// the scene and resets the level; Title loads the scene named "Title".
		go = Make("RetryButton", popup.popupWindow.transform, new Vector3(2.4f, -6f, 0f), UI);
		Button(go);
		go.AddComponent<SceneChangeButton>().reloadScene = true;
		go.AddComponent<ResetLevelButton>();
		go = Make("TitleButton", popup.popupWindow.transform, new Vector3(4.8f, -6f, 0f), UI);
		Button(go);
		go.AddComponent<SceneChangeButton>().nextScene = "Title";
		// Both popups start inactive, and the two buttons, as their children, start inactive with
		// them.
		popup.popupWindow.SetActive(false);
		popup.popupWindowHighScore.SetActive(false);
		go = Make("FrameSkipManager", null, Vector3.zero, 0);
		go.AddComponent<submit.FrameSkipManager>();
		go.AddComponent<sub_frameSkip>();
	}

	/// <summary>
	/// Layer 8 is the name Setup registers as "Player".
	/// </summary>
	static void BuildPlayer()
	{
		GameObject go = Make("Player", null, Vector3.zero, 8);
		Player player = go.AddComponent<Player>();
		player.fallDownCurve = player.fallDownPosCurve = Linear;
		go.AddComponent<Train>();
		// The body is a 0.5 trigger box, while the larger 1.6 TapmeCollider below is a solid box
		// child.
		BoxCollider body = go.AddComponent<BoxCollider>();
		body.isTrigger = true;
		body.size = new Vector3(0.5f, 0.5f, 0.5f);
		go.AddComponent<Pauser>();
		Make("TapmeCollider", go.transform, Vector3.zero, 8).AddComponent<BoxCollider>().size = new Vector3(1.6f, 1.6f, 1.6f);

		GameObject chr = Make("chrPlayer", go.transform, Vector3.zero, 8);
		player.chrPlayer = chr;
		chr.AddComponent<Animator>();
		GameObject model = Make("Model", chr.transform, Vector3.zero, 8);
		GameObject arms = Make("Arms", model.transform, new Vector3(0f, 0.3f, 0.2f), 8);
		// The arms form a chain through preArmObj: start points to itself, middle to start, and
		// last to middle. The body hand also points to start.
		MagicHand start = Arm(arms, "ArmStart", MagicHand.TYPE.START, null);
		start.preArmObj = start.gameObject;
		// The start arm's curve rises to 1 at the midpoint and falls back to 0.
		start.animCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		start.firstAngle = 60f;
		start.moreLengthAngle = 10f;
		MagicHand middle = Arm(arms, "ArmMiddle", MagicHand.TYPE.MIDDLE, start.gameObject);
		Arm(arms, "ArmLast", MagicHand.TYPE.LAST, middle.gameObject);
		MagicHand bodyHand = chr.AddComponent<MagicHand>();
		bodyHand.type = MagicHand.TYPE.BODY;
		bodyHand.preArmObj = start.gameObject;

		GameObject circle = Make("GodCircle", go.transform, Vector3.zero, 8);
		FixRotation level = circle.AddComponent<FixRotation>();
		// The x and z flags are set on FixRotation, and y is left off.
		level.x = level.z = true;
		ScaleIncShader shader = circle.AddComponent<ScaleIncShader>();
		shader.animationCurve = Linear;
		// The circle runs on a 0.8 s looping timer along Linear.
		shader.timer = new velrera.GameTimer(0.8f, velrera.GameTimer.TYPE.LOOP);
		shader.IncMaterial = new Material();
		player.godObj = Make("godObj", circle.transform, Vector3.zero, 8);
		player.godObj.AddComponent<Animator>();
		// The god object holds two renderer children, GodCircle0 and GodCircle1.
		for (int i = 0; i < 2; i++) Make("GodCircle" + i, player.godObj.transform, Vector3.zero, 8).AddComponent<MeshRenderer>();

		// This prefab is registered each time the Game scene is built. Its scale pulses from 0.8
		// to 1.2 and back along Bump every 0.8 s.
		player.TapGuidePrefab = Host.AddPrefab("Game/TapGuide", p =>
		{
			p.AddComponent<GUI_TapMe>();
			p.AddComponent<TextMesh>();
			ScaleAnim pulse = p.AddComponent<ScaleAnim>();
			pulse.animationCurve = GamePrefabs.Bump();
			pulse.timer = new velrera.GameTimer(0.8f, velrera.GameTimer.TYPE.LOOP);
			pulse.from = 0.8f;
			pulse.to = 1.2f;
			Make("TapMe", p.transform, Vector3.zero, 0).SetActive(false);
		});
	}

	static MagicHand Arm(GameObject arms, string name, MagicHand.TYPE type, GameObject pre)
	{
		MagicHand hand = Make(name, arms.transform, Vector3.zero, 8).AddComponent<MagicHand>();
		hand.type = type;
		hand.preArmObj = pre;
		// Each hand has L and R children, and only the left one gets an Edge, 0.2 ahead.
		hand.leftObj = Make(name + "L", hand.transform, Vector3.zero, 8);
		hand.rightObj = Make(name + "R", hand.transform, Vector3.zero, 8);
		Make("Edge", hand.leftObj.transform, new Vector3(0f, 0f, 0.2f), 8);
		return hand;
	}

	// The pause button (top right) and the pause window that slides down with the back, help and
	// window buttons.
	static void PauseWindow(GameObject gui)
	{
		// The window starts inactive at y = 12, above the GUI view. The pause button slides it
		// from 12 down to -4.4, the view's centre, and the back button slides it from -4.4 back up
		// to 12.
		GameObject window = Make("PauseWindow", null, new Vector3(3.6f, 12f, 0f), UI);
		window.SetActive(false);
		Pause(Make("Button", null, new Vector3(7f, 1.1f, 0f), UI), window, true, 12f, -4.4f);
		Pause(Make("BackButton", window.transform, new Vector3(0f, -2f, 0f), UI), window, false, -4.4f, 12f);

		// The help panel waits 8 units to the right. Opening slides it from 8 to 0, and closing
		// slides it from 0 back to 8.
		GameObject help = Make("HelpPanel", window.transform, new Vector3(8f, 0f, 0f), UI);
		GameObject page = Make("HelpPage", help.transform, Vector3.zero, UI);
		page.SetActive(false);
		Help(Make("HelpButton", window.transform, new Vector3(-1.5f, 0f, 0f), UI), help, gui, page, true);
		Help(Make("HelpCloseButton", help.transform, new Vector3(-1.5f, -3f, 0f), UI), help, gui, page, false);

		GameObject panel = Make("Window", window.transform, new Vector3(0f, -10f, 0f), UI);
		panel.SetActive(false);
		// The window panel opens by moving from (3.6, -14.4) to (3.6, -4.4) and closes by moving
		// back down.
		Window(Make("WindowButton", window.transform, new Vector3(1.5f, 0f, 0f), UI), panel, true, new Vector3(3.6f, -14.4f, 0f), new Vector3(3.6f, -4.4f, 0f));
		Window(Make("WindowCloseButton", panel.transform, new Vector3(1.5f, -3f, 0f), UI), panel, false, new Vector3(3.6f, -4.4f, 0f), new Vector3(3.6f, -14.4f, 0f));
	}

	static void Pause(GameObject go, GameObject window, bool isOnPause, float fromY, float toY)
	{
		Button(go);
		PauseButton pause = go.AddComponent<PauseButton>();
		pause.obj = window;
		pause.isOnPause = isOnPause;
		pause.animCurve = Linear;
		pause.animTimer = new velrera.GameTimer(0.5f);
		pause.fromY = fromY;
		pause.toY = toY;
	}

	static void Help(GameObject go, GameObject panel, GameObject gui, GameObject page, bool isOpen)
	{
		Button(go);
		HelpButton help = go.AddComponent<HelpButton>();
		help.obj = panel;
		help.cameraObj = page;
		help.pauseCamera = gui;
		help.isOpen = isOpen;
		help.timer = new velrera.GameTimer(0.3f);
		// from and to are swapped according to isOpen, so one method serves both the open and the
		// close button.
		help.from = isOpen ? new Vector3(8f, 0f, 0f) : Vector3.zero;
		help.to = isOpen ? Vector3.zero : new Vector3(8f, 0f, 0f);
		help.animCurve = Linear;
	}

	static void Window(GameObject go, GameObject panel, bool isOpen, Vector3 from, Vector3 to)
	{
		Button(go);
		WindowButton button = go.AddComponent<WindowButton>();
		button.obj = panel;
		button.isOpen = isOpen;
		button.timer = new velrera.GameTimer(0.3f);
		button.from = from;
		button.to = to;
		button.animCurve = Linear;
	}

	// A 2D button as ButtonSystemController finds it: a sprite and a box on layer UI.
	static void Button(GameObject go)
	{
		// Buttons draw at sorting order 10, above the sprites at order 1, and each has a 1.2 by
		// 0.8 hit box.
		AddSprite(go, 10);
		go.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.8f);
		go.AddComponent<ButtonBase>();
	}

	// Score and time at the top, lives, busted enemies and the level quota at the bottom.
	static void Hud()
	{
		// The top row sits at y = 1.1 and the bottom row at y = -8.2.
		Make("DispScore", null, new Vector3(0.8f, 1.1f, 0f), UI).AddComponent<TextMesh>().gameObject.AddComponent<DispScore>();
		Make("DispTime", null, new Vector3(3f, 1.1f, 0f), UI).AddComponent<TextMesh>().gameObject.AddComponent<DispTime>();
		for (int i = 1; i <= 3; i++)
		{
			// Life i sits at x = -0.4 + 0.6i, giving 0.2, 0.8 and 1.4.
			GameObject go = Make("Life" + i, null, new Vector3(-0.4f + 0.6f * i, -8.2f, 0f), UI);
			AddSprite(go, 1);
			DispLifeNum life = go.AddComponent<DispLifeNum>();
			life.lifeNumber = i;
			// The heart grows to 1.3 and comes back to 1 over 0.6 s.
			life.heartAnimCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 1.3f), new Keyframe(1f, 1f));
			life.heartAnimTimer = new velrera.GameTimer(0.6f);
		}
		Make("DispEnemyCount", null, new Vector3(3.2f, -8.2f, 0f), UI).AddComponent<TextMesh>().gameObject.AddComponent<DispEnemyCount>();
		Make("DispLevelQuota", null, new Vector3(4.2f, -8.2f, 0f), UI).AddComponent<TextMesh>().gameObject.AddComponent<DispLevelQuota>();

		GameObject scoreDisp = Make("ScoreDisp", null, new Vector3(6f, -8.2f, 0f), UI);
		scoreDisp.AddComponent<SpriteRenderer>().sprite = GamePrefabs.Font[0];
		NumberDisplay number = scoreDisp.AddComponent<NumberDisplay>();
		number.digitPrefab = GamePrefabs.Digit;
		// The score display is anchored right-centre at x = 6.
		number.anchor = NumberDisplay.Anchor.RIGHT_CENTER;
		scoreDisp.AddComponent<ScoreDisp>();
	}

	static void AddSprite(GameObject go, int order)
	{
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		// A new 0.8-square sprite, named after the object.
		sr.sprite = new Sprite { name = go.name, size = new Vector2(0.8f, 0.8f) };
		sr.sortingOrder = order;
	}

	/// <summary>
	/// The layer is set before the parent, and a null parent leaves the object at the scene root.
	/// </summary>
	static GameObject Make(string name, Transform parent, Vector3 localPosition, int layer)
	{
		var go = new GameObject(name);
		go.layer = layer;
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}
}
