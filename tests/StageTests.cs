// Logo, menu, level select and the stage mode, through the scenes as the start program builds them.
using System.IO;
using UnityEngine;
using Xunit;

public class StageTests
{
	/// <summary>
	/// The transform is found again on each use, so it still works after the level scene reloads.
	/// </summary>
	static Transform Bike { get { return GameObject.Find("Bike").transform; } }
	static GameObject Window(string name) { return World.Find("UIPrefab/Camera/" + name); }

	internal static void StartStage(int level, int sub)
	{
		// Starting from Logo and then loading the level scene directly skips the logo's timer. 1.1
		// seconds lets the stage begin.
		World.Start("Logo", level, sub);
		Host.LoadScene(cBikeGlobal.getLevelSceneName(level));
		Host.RunSeconds(1.1f);
	}

	[Fact]
	public void LogoStoresBikeFromProgressAndOpensMenuAfterThreeSeconds()
	{
		World.Start(null);
		// Saved progress 7 is expected to become bike index 3. The menu must not show at 2.9
		// seconds but must show by 3.1.
		cBikeGlobal.saveProgress(7);
		Host.LoadScene("Logo");
		Host.RunSeconds(2.9f);
		Assert.Equal("Logo", Host.currentScene);
		Host.RunSeconds(0.2f);
		Assert.Equal("Menu", Host.currentScene);
		Assert.Equal(3, cBikeGlobal.m_curBikeIndex);
	}

	[Fact]
	public void MenuSwitchesPanelsAndExits()
	{
		World.Start("Menu");
		Host.Run(1);
		// Each button hides the panel it was on and shows its target. Exit sets the exit flag and
		// asks the host to quit.
		World.Click("UIPrefab/Camera/MainMenu/butt_Options");
		Assert.True(Window("Options").activeSelf);
		Assert.False(Window("MainMenu").activeSelf);
		World.Click("UIPrefab/Camera/Options/butt_Back");
		World.Click("UIPrefab/Camera/MainMenu/butt_Help");
		Assert.True(Window("Help").activeSelf);
		Assert.False(Window("Options").activeSelf);
		World.Click("UIPrefab/Camera/Help/butt_Back");
		Assert.True(Window("MainMenu").activeSelf);
		World.Click("UIPrefab/Camera/MainMenu/butt_Exit");
		Assert.True(cBikeGlobal.m_isExitFromMenu);
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void LevelSelectOpensLevelsUpToProgressAndStartsOne()
	{
		World.Start(null);
		// With progress 3, levels 1 to 3 show their buttons and level 4 shows only its off mark.
		cBikeGlobal.saveProgress(3);
		Host.LoadScene("Menu");
		World.Click("UIPrefab/Camera/MainMenu/butt_Play");
		Transform root = World.Find("UIPrefab/Camera/Levels/LevelButtons").transform;
		Assert.True(root.Find("3/Button").gameObject.activeSelf);
		Assert.False(root.Find("3/off").gameObject.activeSelf);
		Assert.False(root.Find("4/Button").gameObject.activeSelf);
		Assert.True(root.Find("4/off").gameObject.activeSelf);
		// Starting level 2 from the list always begins at sub level 1.
		root.Find("2/Button").gameObject.SendMessage("OnClick");
		Host.Run(1);
		Assert.Equal("Level2", Host.currentScene);
		Assert.Equal(2, cBikeGlobal.m_currentLevel);
		Assert.Equal(1, cBikeGlobal.m_subLevel);
	}

	static string Track()
	{
		string s = "";
		// The track is recorded as every child's name without "(Clone)" plus its position, in
		// child order.
		foreach (Transform t in GameObject.Find("Level Container").transform) s += t.name.Replace("(Clone)", "") + t.position + ";";
		return s;
	}

	[Fact]
	public void StageTrackIsGeneratedSavedAndReloadedOnRestart()
	{
		StartStage(4, 2);
		string track = Track();
		Assert.Contains("_finish", track);
		// The generated stage is saved as lvl4-2.xml under persistentDataPath. Its finish lies at
		// x 180 or more.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "lvl4-2.xml")));
		Transform finish = GameObject.Find("Level Container").transform.Find("_finish");
		Assert.True(finish.position.x >= 180);
		// A new seed before Replay means a regenerated track would differ, so an equal track shows
		// it was read back from the saved file.
		UnityEngine.Random.InitState(99);
		World.Click("UIPrefab/Camera/Win_GUI/Left/butt_Replay");
		Host.Run(2);
		Assert.Equal(track, Track());
	}

	[Fact]
	public void ProgressCompletesStagesThenTheLevel()
	{
		StartStage(2, 2);
		Assert.True(Window("Win_LevelStart").activeSelf);
		Assert.True(Bike.GetComponent<BikeControl>().bStarted);
		// x = 1000 is past any finish of this level, so one frame is enough to complete the stage.
		Bike.position = new Vector3(1000, 50, 0);
		Host.Run(1);
		Assert.True(Window("Win_StageCompleted").activeSelf);
		Assert.Equal("2-2", Window("Win_StageCompleted").transform.Find("Text/nums").GetComponent<UILabel>().text);
		Assert.False(Bike.GetComponent<BikeControl>().bStarted);
		// 3.1 seconds after the stage window, sub level 3 begins. Finishing that last stage
		// completes the level and stops time.
		Host.RunSeconds(3.1f);
		Assert.Equal(3, cBikeGlobal.m_subLevel);
		Host.RunSeconds(1.1f);
		Bike.position = new Vector3(1000, 50, 0);
		Host.Run(1);
		Assert.True(Window("Win_LevelCompleted").activeSelf);
		Assert.Equal(0f, Time.timeScale);
		World.Click("UIPrefab/Camera/Win_LevelCompleted/Win/butt_Continue");
		Host.Run(1);
		Assert.Equal("Level3", Host.currentScene);
		Assert.Equal(1, cBikeGlobal.m_subLevel);
		// Continue loads Level3 at sub level 1, and progress is saved as 3.
		Assert.Equal(3, cBikeGlobal.loadProgress());
	}

	[Fact]
	public void LastStageOfLastLevelShowsGameCompleted()
	{
		// Stage 30-3 is the last one, so finishing it shows the game-completed window, and
		// Continue returns to the menu.
		StartStage(30, 3);
		Bike.position = new Vector3(10000, 50, 0);
		Host.Run(1);
		Assert.True(Window("Win_GameCompleted").activeSelf);
		World.Click("UIPrefab/Camera/Win_GameCompleted/Win/butt_Continue");
		Host.Run(1);
		Assert.Equal("Menu", Host.currentScene);
	}

	[Fact]
	public void PauseStopsTimeAndResumeRestartsIt()
	{
		StartStage(1, 1);
		World.Click("UIPrefab/Camera/Win_GUI/Right/butt_Pause");
		Assert.True(Window("Win_Pause").activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Vector3 at = Bike.position;
		// With time stopped, twenty frames must leave the bike exactly where it was.
		Host.Run(20);
		Assert.Equal(at, Bike.position);
		World.Click("UIPrefab/Camera/Win_Pause/butt_Continue");
		Assert.False(Window("Win_Pause").activeSelf);
		Assert.Equal(1f, Time.timeScale);
		World.Click("UIPrefab/Camera/Win_Pause/butt_Exit");
		Host.Run(1);
		Assert.Equal("Menu", Host.currentScene);
		Assert.True(World.Find("UIPrefab/Camera/MainMenu").activeSelf);
	}

	[Fact]
	public void HeadOnTheGroundFailsTheStageAndRestartsAfterTwoSeconds()
	{
		StartStage(1, 1);
		// Turning the bike upside down puts its head on the ground. Failure hides the HUD, and the
		// fail window is still up at 1.5 seconds but gone by 2.2, with the same scene reloaded.
		Bike.eulerAngles = new Vector3(0, 0, 180);
		Host.Run(10);
		Assert.True(Window("Win_LevelFailed").activeSelf);
		Assert.False(Window("Win_GUI").activeSelf);
		Assert.False(Bike.GetComponent<BikeControl>().bStarted);
		Host.RunSeconds(1.5f);
		Assert.True(Window("Win_LevelFailed").activeSelf);
		Host.RunSeconds(0.7f);
		Assert.False(Window("Win_LevelFailed").activeSelf);
		Assert.Equal("Level1", Host.currentScene);
	}

	[Fact]
	public void LevelSelectButtonSavesNextLevelButNeverLowersProgress()
	{
		StartStage(2, 3);
		Bike.position = new Vector3(1000, 50, 0);
		Host.Run(1);
		World.Click("UIPrefab/Camera/Win_LevelCompleted/Win/butt_Exit");
		Host.Run(1);
		// Exit after level 2 still saves level 3 as progress and opens the level list.
		Assert.Equal(3, cBikeGlobal.loadProgress());
		Assert.True(World.Find("UIPrefab/Camera/Levels").activeSelf);
		// Saved progress 9 is higher than the next level, 3. Continue must leave it at 9.
		cBikeGlobal.saveProgress(9);
		cBikeGlobal.m_currentLevel = 2;
		cBikeGlobal.m_subLevel = 3;
		Host.LoadScene("Level2");
		Host.RunSeconds(1.1f);
		Bike.position = new Vector3(1000, 50, 0);
		Host.Run(1);
		World.Click("UIPrefab/Camera/Win_LevelCompleted/Win/butt_Continue");
		Assert.Equal(9, cBikeGlobal.loadProgress());
	}

	[Fact]
	public void BikesOpenEveryThirdLevelUpToNine()
	{
		// The expected values fit one new bike every third level: 3 gives 2 and 30 caps at 9.
		// isOpenBike gives 9/3+1 = 4 for level 9 and 9 for level 24, but -1 for level 27, past
		// nine bikes, and for level 4, which is not a multiple of three.
		Assert.Equal(1, cBikeGlobal.numBikesUnlocked(1));
		Assert.Equal(1, cBikeGlobal.numBikesUnlocked(2));
		Assert.Equal(2, cBikeGlobal.numBikesUnlocked(3));
		Assert.Equal(9, cBikeGlobal.numBikesUnlocked(30));
		Assert.Equal(-1, cBikeGlobal.isOpenBike(4));
		Assert.Equal(4, cBikeGlobal.isOpenBike(9));
		Assert.Equal(9, cBikeGlobal.isOpenBike(24));
		Assert.Equal(-1, cBikeGlobal.isOpenBike(27));
	}
}
