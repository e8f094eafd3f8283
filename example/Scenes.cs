// The scenes and Resources prefabs that the Unity editor would hold, built in code with just the
// objects, names, tags and components that the scripts look up. No game logic lives here.
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Each scene name is tied to a builder method. The prefab builder is handed to Host.Build
	/// after all scenes are registered.
	/// </summary>
	public static void RegisterAll()
	{
		Host.RegisterScene("Logo", Logo);
		Host.RegisterScene("Menu", Menu);
		// m_maxLevel is read at registration, so scenes Level1 to Level30 are registered, and all
		// of them use the same Stage builder.
		for (int i = 1; i <= cBikeGlobal.m_maxLevel; i++)
			Host.RegisterScene(cBikeGlobal.getLevelSceneName(i), Stage);
		Host.RegisterScene("GenerateLevel", Race);
		Host.Build(RegisterPrefabs);
	}

	/// <summary>
	/// The parent is set before localPosition, so x and y are relative to the parent. z is always
	/// 0.
	/// </summary>
	public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// cButton's OnClick sends the function name by SendMessage to target. The name must match a
	/// method on a component of that object.
	/// </summary>
	static GameObject Button(string name, Transform parent, GameObject target, string function)
	{
		GameObject b = Make(name, parent);
		cButton c = Add<cButton>(b);
		c.m_target = target;
		c.m_functionName = function;
		return b;
	}

	static UISlider Slider(string name, Transform parent)
	{
		return Add<UISlider>(Make(name, parent));
	}

	static UILabel Label(string name, Transform parent, string text = "")
	{
		UILabel l = Add<UILabel>(Make(name, parent));
		l.text = text;
		return l;
	}

	/// <summary>
	/// 22050 samples at 44100 Hz give a clip length of 0.5 s.
	/// </summary>
	static AudioClip Clip(string name) { return AudioClip.Create(name, 22050, 1, 44100, false); }

	/// <summary>Music in every scene; the AudioManager only in the first scene, which keeps it.</summary>
	static void Audio(bool manager = false)
	{
		if (manager)
		{
			AudioManager m = Add<AudioManager>(Make("AudioManager"));
			// The three entries use the same type names as the Master, Music and Bike sliders
			// built in Menu.
			m.volumeLevels = new StringFloat[] {
				new StringFloat { type = "Master", value = 1f }, new StringFloat { type = "Music", value = 0.5f },
				new StringFloat { type = "Bike", value = 0.8f } };
		}
		GameObject music = Make("Music");
		AudioController ac = Add<AudioController>(music);
		ac.type = "Music";
		ac.audioSource = Add<AudioSource>(music);
	}

	static void Camera(Transform follow)
	{
		GameObject cam = Make("Main Camera");
		// Camera.main looks for an enabled camera with this tag.
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 0, -10);
		Add<Camera>(cam);
		Add<AudioListener>(cam);
		// The menu passes null, so its camera stays put. Stage passes the bike so the camera
		// follows it.
		if (follow != null)
		{
			SnapToTransform snap = Add<SnapToTransform>(cam);
			snap.target = follow;
			// The delta repeats the camera's z of -10, keeping it in front of the followed object.
			snap.delta = new Vector3(0, 0, -10);
		}
		GameObject back = Make("Background");
		BackPlaneToCamera plane = Add<BackPlaneToCamera>(back);
		plane.Target = cam.transform;
		plane.x = true;
		// Horizon sits 2 units above Background, as its child.
		GameObject horizon = Make("Horizon", back.transform, 0, 2);
		Add<FixedY>(horizon);
	}

	static void Logo()
	{
		Audio(true);
		Add<cLogo>(Make("Logo"));
	}

	static void Menu()
	{
		Audio();
		Camera(null);
		GameObject code = Make("Code");
		cMenu menu = Add<cMenu>(code);
		// The UI root is UIPrefab/Camera. Show lists every direct child of an object named Camera
		// as a window.
		Transform ui = Make("Camera", Make("UIPrefab").transform).transform;
		GameObject main = Make("MainMenu", ui), options = Make("Options", ui), levels = Make("Levels", ui), help = Make("Help", ui);
		menu.m_menus = new GameObject[] { main, options, levels, help };
		Button("butt_Play", main.transform, code, "onSelectLevels");
		Button("butt_Options", main.transform, code, "onOptions");
		Button("butt_Help", main.transform, code, "onHelp");
		Button("butt_Exit", main.transform, code, "onExit");
		// Builds MasterSlider, MusicSlider and BikeSlider. Each slider reports a change by sending
		// SetVolume with the new value to its own object, where UISoundSlider sits.
		foreach (string type in new[] { "Master", "Music", "Bike" })
		{
			UISlider s = Slider(type + "Slider", options.transform);
			UISoundSlider sound = Add<UISoundSlider>(s.gameObject);
			sound.type = type;
			sound.slider = s;
			s.eventReceiver = s.gameObject;
			s.functionName = "SetVolume";
		}
		Button("butt_Back", options.transform, code, "onMainMenu");
		// Three objects share the name butt_Back, one per window. Each sends onMainMenu to Code.
		Button("butt_Back", help.transform, code, "onMainMenu");
		Button("butt_Back", levels.transform, code, "onMainMenu");
		menu.m_lvlButtonsRoot = Make("LevelButtons", levels.transform);
		for (int i = 1; i <= cBikeGlobal.m_maxLevel; i++)
		{
			// Level buttons are named "1" to "30". Each has a Button child with cButtonLevel and
			// an "off" child.
			Transform lvl = Make("" + i, menu.m_lvlButtonsRoot.transform).transform;
			Add<cButtonLevel>(Make("Button", lvl));
			Make("off", lvl);
		}
		// Windows switched by UIBase, opened by a button on mouse release.
		GameObject windows = Make("Windows");
		Add<UIBase>(windows);
		foreach (string w in new[] { "Credits", "Records" })
			Make(w, windows.transform).tag = "UI";
		GameObject credits = Make("butt_Credits", windows.transform);
		// The trigger collider gives the button an area for pointer events.
		Add<BoxCollider2D>(credits).isTrigger = true;
		UIButtonWindow bw = Add<UIButtonWindow>(credits);
		// The window name matches the Credits object created just above.
		bw.windows = new[] { "Credits" };
	}

	static Rigidbody2D Body(GameObject go)
	{
		Rigidbody2D rigid = Add<Rigidbody2D>(go);
		rigid.inertia = 5f;
		return rigid;
	}

	static CircleCollider2D Wheel(string name, Transform bike, float x)
	{
		// A wheel's centre is 0.5 below the body with radius 0.5. Its bottom is therefore 1 unit
		// below the bike's centre.
		CircleCollider2D c = Add<CircleCollider2D>(Make(name, bike, x, -0.5f));
		c.radius = 0.5f;
		return c;
	}

	static GameObject Marker(Transform bike)
	{
		// The marker sits 1 unit above the centre as a trigger of radius 0.4. cDeathTrigger reacts
		// only to a non-trigger collider without a rigidbody, such as the ground.
		GameObject marker = Make("marker", bike, 0, 1f);
		Add<CircleCollider2D>(marker).isTrigger = true;
		((CircleCollider2D)marker.GetComponent<CircleCollider2D>()).radius = 0.4f;
		Add<cDeathTrigger>(marker);
		return marker;
	}

	/// <summary>Stage mode: cGame on Code, the player's bike, the NGUI windows it finds.</summary>
	static void Stage()
	{
		Audio();
		Add<cGame>(Make("Code"));
		// The stage bike starts at (5, 3) in world space, with no parent.
		GameObject bike = Make("Bike", null, 5, 3f);
		Body(bike);
		BikeControl control = Add<BikeControl>(bike);
		control.forcedWheels = new Collider2D[] { Wheel("WheelBack", bike.transform, -0.8f), Wheel("WheelFront", bike.transform, 0.8f) };
		// A mask of -1 selects every layer.
		control.collisionMask = -1;
		control.engine = 1000;
		Add<SpriteRenderer>(bike);
		// The bike index is read when the scene is built, so the bike chosen before loading is
		// shown.
		Add<BikeAnimation>(bike).bikeIndex = cBikeGlobal.m_curBikeIndex;
		BikeSound sound = Add<BikeSound>(bike);
		sound.bikeControl = control;
		sound.EngineSound = Clip("engine");
		sound.IdleSound = Clip("idle");
		sound.GasSounds = new[] { Clip("gas") };
		sound.LandingSounds = new[] { Clip("landing") };
		Marker(bike.transform);
		Camera(bike.transform);
		GameObject ambient = Make("Ambient");
		AmbientFade fade = Add<AmbientFade>(ambient);
		fade.colors = new[] { new Color(0.2f, 0.2f, 0.3f), new Color(1f, 1f, 1f) };
		fade.duration = 2f;
		Transform ui = Make("Camera", Make("UIPrefab").transform).transform;
		Transform done = Make("Win_LevelCompleted", ui).transform, win = Make("Win", done).transform;
		// The stage windows carry no cButton. They only provide the names and paths that cGame
		// looks up.
		Make("butt_Exit", win);
		Make("butt_Continue", win);
		Make("Win_LevelFailed", ui);
		Make("butt_Continue", Make("Win", Make("Win_GameCompleted", ui).transform).transform);
		Transform pause = Make("Win_Pause", ui).transform;
		Make("butt_Continue", pause);
		Make("butt_Exit", pause);
		Transform gui = Make("Win_GUI", ui).transform;
		// The full path is UIPrefab/Camera/Win_GUI/Center/ProgressBar/Progress.
		Slider("Progress", Make("ProgressBar", Make("Center", gui).transform).transform);
		Make("butt_Pause", Make("Right", gui).transform);
		Make("butt_Replay", Make("Left", gui).transform);
		// Both labels are named nums. Tell them apart by path, for example
		// Win_LevelStart/Text/nums.
		Label("nums", Make("Text", Make("Win_StageCompleted", ui).transform).transform);
		Label("nums", Make("Text", Make("Win_LevelStart", ui).transform).transform);
		GameObject decor = Make("Decor");
		RandomDecorSpawn spawn = Add<RandomDecorSpawn>(decor);
		// The bush prefab comes from RegisterPrefabs. If it is not registered and no file matches,
		// Load gives null and the cast keeps null.
		spawn.objects = new[] { (GameObject)Resources.Load("Worlds/#Decorations/bush") };
		spawn.density = new Vector2(5, 15);
		spawn.length = 100;
	}

	static GameObject RaceBike(int index)
	{
		GameObject bike = Make("RaceBike" + index);
		// Every race bike prefab is put on layer 10.
		bike.layer = 10;
		Body(bike);
		// CarController2D collects every Collider2D in the children, the marker included. Its
		// ground check skips triggers, so only the two wheels count.
		Add<CarController2D>(bike);
		Add<SpriteRenderer>(bike);
		Add<BikeAnimation>(bike).bikeIndex = index;
		Wheel("WheelBack", bike.transform, -0.8f);
		Wheel("WheelFront", bike.transform, 0.8f);
		// CarController2D finds FX_Nitro by this exact name and switches it on and off. It sits
		// 1.2 behind the bike's centre.
		Add<SpriteRenderer>(Make("FX_Nitro", bike.transform, -1.2f, 0));
		Marker(bike.transform);
		return Host.Prefab(bike);
	}

	static cDecorationsPack Decors(string name, int zOrder)
	{
		// Each pack has one decoration, tilted between -5 and 5. A pack is placed between 8 and 20
		// times.
		cDecoration d = new cDecoration { m_prefab = (GameObject)Resources.Load("Worlds/#Decorations/" + name), m_angMin = -5, m_angMax = 5 };
		return new cDecorationsPack { m_decor = new[] { d }, m_decorMin = 8, m_decorMax = 20, m_zOrder = zOrder };
	}

	static cObstaclesPack Obstacles(string name)
	{
		return new cObstaclesPack { m_obstacles = new[] { new cObstacles { prefab = (GameObject)Resources.Load("Worlds/" + name) } } };
	}

	/// <summary>Race mode: cGame_OLD and cLevelGenerator on Code, the race UI, nine bike prefabs.</summary>
	static void Race()
	{
		Audio();
		GameObject code = Make("Code");
		cLevelGenerator gen = Add<cLevelGenerator>(code);
		gen.m_terrain = Add<Ferr2DT_PathTerrain>(Make("Terrain"));
		gen.m_background = Make("Background");
		gen.m_start = Make("Start");
		gen.m_finish = Make("Finish");
		gen.m_tintColors = new[] { new Color(0.9f, 0.8f, 0.6f) };
		gen.m_eyeCandies = new cEyeCandy[0];
		// Decorations in front use z-order 5, and those behind use -5.
		gen.m_inFrontDecors = Decors("bush", 5);
		gen.m_behindDecors = Decors("tree", -5);
		gen.m_slopesObstacles = Obstacles("rock");
		gen.m_middleObstacles = Obstacles("log");
		// The rock prefab serves both slope and single obstacles.
		gen.m_singleObstacles = Obstacles("rock");
		cGame_OLD game = Add<cGame_OLD>(code);
		game.m_lvlGenerator = gen;
		GameObject cam = Make("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.localPosition = new Vector3(0, 0, -10);
		Add<Camera>(cam);
		// Slots 0 to 8 hold prefabs RaceBike1 to RaceBike9. Slot i holds bike index i+1.
		game.m_carsPrefabs = new GameObject[9];
		for (int i = 0; i < 9; i++)
			game.m_carsPrefabs[i] = RaceBike(i + 1);
		Transform ui = Make("Camera", Make("UIPrefab").transform).transform;
		game.m_UIObject = ui;
		game.m_placeLabel = Label("Place", ui);
		GameObject done = Make("Win_LevelDone", ui);
		Transform stats = Make("StatsWin", done.transform).transform;
		// StatsWin gets Bike2 to Bike9, each inactive. No Bike1 entry is made.
		for (int i = 2; i <= 9; i++)
			Make("Bike" + i, stats).SetActive(false);
		Button("butt_Continue", done.transform, code, "onLevelDone");
		game.m_windowLevelDone = done;
		game.m_windowLevelFail = Make("Win_LevelFail", ui);
		Button("butt_Retry", game.m_windowLevelFail.transform, code, "onLevelFail");
		game.m_windowGameDone = Make("Win_GameDone", ui);
		Button("butt_Continue", game.m_windowGameDone.transform, code, "onMainMenu");
		game.m_windowPause = Make("Win_Pause", ui);
		Button("butt_Continue", game.m_windowPause.transform, code, "onResume");
		Button("butt_Restart", game.m_windowPause.transform, code, "onRestart");
		Button("butt_Exit", game.m_windowPause.transform, code, "onMainMenu");
		// Every race window starts hidden. The HUD below stays active.
		foreach (GameObject w in new[] { done, game.m_windowLevelFail, game.m_windowGameDone, game.m_windowPause })
			w.SetActive(false);
		Transform hud = Make("Win_GUI", ui).transform;
		Button("butt_Pause", hud, code, "onPause");
		game.m_progressBar = Slider("ProgressBar", hud);
		game.m_nitroBar = Slider("NitroBar", hud);
		game.m_nitroGUIColorEffect = Add<TweenColor>(game.m_nitroBar.gameObject);
		game.m_nitroGUIScaleEffect = Add<TweenScale>(game.m_nitroBar.gameObject);
		Transform markers = Make("Markers", hud).transform;
		game.m_racerMarkerPrefab = Make("RacerMarker", markers);
		game.m_playerMarkerPrefab = Make("PlayerMarker", markers);
		game.m_counter = Make("Counter", hud);
		// Condition_Place1 to Condition_Place3 are created hidden.
		game.m_conditionMessagies = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			game.m_conditionMessagies[i] = Make("Condition_Place" + (i + 1), hud);
			game.m_conditionMessagies[i].SetActive(false);
		}
		game.m_nitroHelpMessage = Make("NitroHelp", hud);
		game.m_ramSounds = new[] { Clip("ram") };
		game.m_dieSounds = new[] { Clip("die") };
		game.m_nitroReady = Clip("nitro");
	}

	static void Ground(GameObject go, params Vector2[] points)
	{
		// The points become the segment's ground, an edge collider in the segment's local space.
		Add<EdgeCollider2D>(go).points = points;
	}

	/// <summary>The Resources prefabs: track segments with a pivot, the finish, decor, obstacles.</summary>
	static void RegisterPrefabs()
	{
		// Each segment starts at (0, 0). flat, hill and ramp are 20 units long, and _finish is 40.
		Segment("flat", new Vector2(0, 0), new Vector2(20, 0));
		Segment("hill", new Vector2(0, 0), new Vector2(10, 2), new Vector2(20, 0));
		Segment("ramp", new Vector2(0, 0), new Vector2(12, 1.5f), new Vector2(20, 1.5f));
		Segment("_finish", new Vector2(0, 0), new Vector2(40, 0));
		foreach (string d in new[] { "bush", "tree" })
		{
			GameObject decor = Make(d);
			Add<SpriteRenderer>(decor);
			Resources.Register("Worlds/#Decorations/" + d, Host.Prefab(decor));
		}
		foreach (string o in new[] { "rock", "log" })
		{
			GameObject obst = Make(o);
			// A rock gets a 1.5 by 0.5 box, and a log a 3 by 0.5 box.
			Add<BoxCollider2D>(obst).size = new Vector2(o == "rock" ? 1.5f : 3f, 0.5f);
			Add<SpriteRenderer>(obst);
			Resources.Register("Worlds/" + o, Host.Prefab(obst));
		}
	}

	static void Segment(string name, params Vector2[] points)
	{
		GameObject seg = Make(name);
		Ground(seg, points);
		// The pivot is placed at the last point, for example (20, 1.5) for ramp, marking where the
		// next segment joins.
		Vector2 end = points[points.Length - 1];
		Make("pivot", seg.transform, end.x, end.y);
		// The segment is registered under Worlds/ plus its name, for example Worlds/_finish.
		Resources.Register("Worlds/" + name, Host.Prefab(seg));
	}
}
