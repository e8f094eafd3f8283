// The bike kit: control, animation, sound, audio levels, follow scripts, level chaining, decor, windows.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class KitTests
{
	/// <summary>
	/// The bike is looked up again on every use, so after a scene load the property gives the new
	/// bike and not a destroyed one.
	/// </summary>
	static BikeControl Bike { get { return GameObject.Find("Bike").GetComponent<BikeControl>(); } }

	/// <summary>
	/// StartStage already runs 1.1 seconds; the extra half second lets the bike settle on the
	/// ground before a test reads it.
	/// </summary>
	static void Level1()
	{
		StageTests.StartStage(1, 1);
		Host.RunSeconds(0.5f);
	}

	[Fact]
	public void GasMovesTheBikeOnlyOnTheGroundAndDeathStopsIt()
	{
		// There are three phases. Gas on the ground moves the bike. Gas in the air, with x
		// velocity zeroed, leaves x velocity at exactly 0. After Death the bike is dropped back
		// and stays in place although Vertical is still held at 1.
		Level1();
		BikeControl bike = Bike;
		Assert.True(bike.bGrounded);
		float x = bike.transform.position.x;
		Input.SetAxis("Vertical", 1);
		Host.RunSeconds(1);
		Assert.True(bike.transform.position.x > x + 1);
		Input.SetAxis("Vertical", 0);
		// At y = 200 the bike is far above the track, so bGrounded must be false for the five
		// frames with gas.
		bike.transform.position = new Vector3(bike.transform.position.x, 200, 0);
		Host.Run(2);
		bike.rigid.velocity = Vector2.zero;
		Input.SetAxis("Vertical", 1);
		Host.Run(5);
		Assert.False(bike.bGrounded);
		Assert.Equal(0f, bike.rigid.velocity.x);
		bike.Death();
		bike.transform.position = new Vector3(bike.transform.position.x, 1, 0);
		Host.RunSeconds(0.5f);
		// Velocity from the drop is cleared, so any x movement over the next second could only
		// come from the gas still being held.
		bike.rigid.velocity = Vector2.zero;
		x = bike.transform.position.x;
		Host.RunSeconds(1);
		Assert.True(bike.bGrounded);
		// The last argument is the precision: x must match to two decimal places.
		Assert.Equal(x, bike.transform.position.x, 2);
	}

	[Fact]
	public void LeanFrameFollowsSteeringAndReturnsToRest()
	{
		Level1();
		SpriteRenderer sr = Bike.GetComponent<SpriteRenderer>();
		Bike.FinishLevel();
		Input.SetAxis("Horizontal", 1);
		Host.RunSeconds(2);
		// The frame names give full right as b1_0000, full left as b1_0020 and released as
		// b1_0010, the middle frame.
		Assert.Equal("b1_0000", sr.sprite.name);
		Input.SetAxis("Horizontal", -1);
		Host.RunSeconds(3);
		Assert.Equal("b1_0020", sr.sprite.name);
		Input.SetAxis("Horizontal", 0);
		Host.RunSeconds(2);
		Assert.Equal("b1_0010", sr.sprite.name);
	}

	[Fact]
	public void EnginePitchRisesWithSpeed()
	{
		Level1();
		// World.Private reads the non-public EngineSource field by reflection. At idle the pitch
		// is expected to be 0.9 to three decimals.
		AudioSource engine = World.Private<AudioSource>(Bike.GetComponent<BikeSound>(), "EngineSource");
		Assert.Equal(0.9f, engine.pitch, 3);
		Input.SetAxis("Vertical", 1);
		Host.RunSeconds(2);
		Assert.True(engine.pitch > 0.95f);
		Assert.True(engine.volume > 0);
	}

	[Fact]
	public void AudioManagerFadesInToMasterAndKeepsOneInstance()
	{
		World.Start("Logo");
		AudioManager m = AudioManager.audioManager;
		Assert.NotNull(m);
		// The listener starts at 0.02. Partway through the fade it lies strictly between 0.01 and
		// 0.99, and 1.3 seconds in it is full.
		Assert.Equal(0.02f, AudioListener.volume);
		Host.RunSeconds(0.3f);
		Assert.InRange(AudioListener.volume, 0.01f, 0.99f);
		Host.RunSeconds(1);
		Assert.Equal(1f, AudioListener.volume);
		// Set on Master changes AudioListener.volume at once, without a frame. An unknown name
		// reads as 0.
		m.Set("Master", 0.4f);
		Assert.Equal(0.4f, AudioListener.volume);
		Assert.Equal(0.4f, m.Get("Master"));
		Assert.Equal(0f, m.Get("Nothing"));
		// Reloading the scene that holds the manager keeps the first instance, its Master level of
		// 0.4 and a single AudioManager.
		Host.LoadScene("Logo");
		Host.Run(1);
		Assert.Equal(0.4f, AudioListener.volume);
		Assert.Same(m, AudioManager.audioManager);
		Assert.Single(Host.FindAll<AudioManager>());
	}

	[Fact]
	public void MusicVolumeFollowsItsLevel()
	{
		World.Start("Logo");
		Host.LoadScene("Menu");
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		Host.Run(2);
		// After two frames the music stands at its default level of 0.5. A new Music level shows
		// within one frame.
		Assert.Equal(0.5f, music.volume);
		AudioManager.audioManager.Set("Music", 0.2f);
		Host.Run(1);
		Assert.Equal(0.2f, music.volume);
	}

	[Fact]
	public void OptionsSliderShowsAndSetsItsLevel()
	{
		World.Start("Logo");
		Host.LoadScene("Menu");
		World.Click("UIPrefab/Camera/MainMenu/butt_Options");
		UISlider slider = World.Find("UIPrefab/Camera/Options/BikeSlider").GetComponent<UISlider>();
		// The Bike level starts at 0.8. Writing sliderValue passes straight to the manager with no
		// frame run.
		Assert.Equal(0.8f, slider.sliderValue);
		slider.sliderValue = 0.3f;
		Assert.Equal(0.3f, AudioManager.audioManager.Get("Bike"));
	}

	[Fact]
	public void AmbientLightFadesToTheLastColour()
	{
		World.Start("Level1");
		Host.Run(1);
		// One frame in, red is between 0.2 and 0.3; two seconds later the light is plain white.
		Assert.InRange(RenderSettings.ambientLight.r, 0.2f, 0.3f);
		Host.RunSeconds(2);
		Assert.Equal(Color.white, RenderSettings.ambientLight);
	}

	[Fact]
	public void CameraAndBackgroundFollowTheBikeWhileTheHorizonKeepsItsHeight()
	{
		Level1();
		Transform horizon = GameObject.Find("Background").transform.Find("Horizon");
		float y = horizon.position.y;
		// Time.timeScale 0 is set so the bike is expected to stay where it is put, while the
		// camera and background catch up in two frames.
		Time.timeScale = 0;
		Bike.transform.position = new Vector3(40, 20, 0);
		Host.Run(2);
		// The camera keeps z = -10 while taking the bike's x and y. The horizon follows only in x.
		Assert.Equal(new Vector3(40, 20, -10), Camera.main.transform.position);
		Assert.Equal(new Vector3(40, 20, 0), GameObject.Find("Background").transform.position);
		Assert.Equal(40f, horizon.position.x);
		Assert.Equal(y, horizon.position.y);
	}

	/// <summary>
	/// The helper collects every "(Clone)" transform, sorted by x, so it assumes the scene holds no
	/// other clones than the generated segments.
	/// </summary>
	static List<Vector3> Segments()
	{
		List<Vector3> list = new List<Vector3>();
		foreach (Transform t in Host.FindAll<Transform>()) if (t.name.EndsWith("(Clone)")) list.Add(t.position);
		list.Sort((a, b) => a.x.CompareTo(b.x));
		return list;
	}

	/// <summary>Starts an empty scene with a LevelGenerator over three segments, set up by setup, and runs a frame.</summary>
	static void Generate(System.Action<LevelGenerator> setup)
	{
		// A null scene name gives an empty scene: only the Gen object is built.
		World.Start(null);
		GameObject[] prefabs = { (GameObject)Resources.Load("Worlds/hill"), (GameObject)Resources.Load("Worlds/ramp"), (GameObject)Resources.Load("Worlds/flat") };
		// setup runs inside the same build callback that adds the component, so its fields are set
		// before the first frame runs.
		Host.Build(() => { LevelGenerator gen = new GameObject("Gen").AddComponent<LevelGenerator>(); gen.prefabs = prefabs; setup(gen); });
		Host.Run(1);
	}

	[Fact]
	public void LevelGeneratorChainsSegmentsByPivot()
	{
		Generate(gen => gen.length = 100);
		List<Vector3> random = Segments();
		// Five clones are expected, each exactly 20 units right of the one before.
		Assert.Equal(5, random.Count);
		for (int i = 1; i < random.Count; i++) Assert.Equal(20f, random[i].x - random[i - 1].x);
		// In DEBUG mode with DEBUG_StartFrom 1, exactly two segments are expected: one at the
		// origin and the next at (20, 1.5, 0).
		Generate(gen => { gen.DEBUG = true; gen.DEBUG_StartFrom = 1; });
		Assert.Equal(new List<Vector3> { Vector3.zero, new Vector3(20, 1.5f, 0) }, Segments());
	}

	[Fact]
	public void AutoLevelAsksTheGameForTheNextLevel()
	{
		Level1();
		Host.Build(() => new GameObject("Auto").AddComponent<AutoLevel>());
		Host.Run(2);
		// After two frames the sub level has moved on to 2 while the scene is still Level1.
		Assert.Equal(2, cBikeGlobal.m_subLevel);
		Assert.Equal("Level1", Host.currentScene);
	}

	[Fact]
	public void DecorIsPlacedOnTheGroundBelow()
	{
		Level1();
		Host.RunSeconds(1);
		int count = 0;
		foreach (Transform t in Host.FindAll<Transform>())
		{
			if (t.name != "bush(Clone)") continue;
			count++;
			// The ray from y = 1000 straight down finds the ground under each bush. The bush must
			// sit 0.1 below that hit point and at z = -0.1.
			RaycastHit2D hit = Physics2D.Raycast(new Vector2(t.position.x, 1000), -Vector2.up);
			Assert.Equal(hit.point.y - 0.1f, t.position.y, 3);
			Assert.Equal(-0.1f, t.position.z);
		}
		Assert.True(count > 3);
	}

	[Fact]
	public void LaterPlacedUnitsSortHigher()
	{
		World.Start(null);
		// Units is static, so it is replaced to drop units registered by earlier tests.
		SortParts.Units = new UnityScript.Lang.Array();
		SpriteRenderer a = null, b = null, child = null;
		Host.Build(() =>
		{
			a = new GameObject("A").AddComponent<SpriteRenderer>();
			a.gameObject.AddComponent<SortParts>();
			b = new GameObject("B").AddComponent<SpriteRenderer>();
			b.sortingOrder = 10;
			b.gameObject.AddComponent<SortParts>();
			child = Scenes.Make("Wheel", b.transform).AddComponent<SpriteRenderer>();
		});
		Host.Run(2);
		// A goes from 0 to 1 and B from 10 to 12. B's child, placed after B, goes from 0 to 2.
		Assert.Equal(1, a.sortingOrder);
		Assert.Equal(12, b.sortingOrder);
		Assert.Equal(2, child.sortingOrder);
	}

	[Fact]
	public void WindowsOpenCloseAndToggleByName()
	{
		World.Start("Menu");
		Host.Run(1);
		UIBase ui = UIBase.uiBase;
		GameObject credits = World.Find("Windows/Credits"), records = World.Find("Windows/Records");
		Assert.False(credits.activeSelf);
		ui.Open("Credits");
		ui.Open("Records");
		Assert.True(credits.activeSelf);
		ui.Toggle("Credits");
		Assert.False(credits.activeSelf);
		ui.Toggle("Credits");
		// OnGUI is set true first, so the check after CloseOthers shows that CloseOthers clears
		// it.
		ui.OnGUI = true;
		ui.CloseOthers("Records");
		Assert.False(credits.activeSelf);
		Assert.True(records.activeSelf);
		Assert.False(ui.OnGUI);
		// Closing with an empty name is expected to close the open Records window.
		ui.Close("");
		Assert.False(records.activeSelf);
		ui.Open("Records");
		ui.CloseAll();
		Assert.False(records.activeSelf);
		// OnMouseOver alone opens nothing. After a mouse button release it opens Credits by the
		// next frame.
		World.Find("Windows/butt_Credits").SendMessage("OnMouseOver");
		Assert.False(credits.activeSelf);
		Input.SetMouseButtonUp();
		World.Find("Windows/butt_Credits").SendMessage("OnMouseOver");
		Host.Run(1);
		Assert.True(credits.activeSelf);
		// The checks confirm that Open still works after the UI object is turned off and on again.
		ui.gameObject.SetActive(false);
		ui.gameObject.SetActive(true);
		ui.Open("Records");
		Assert.True(records.activeSelf);
	}
}
