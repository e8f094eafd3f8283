// Race mode: cGame_OLD on a track from cLevelGenerator, against the computer's bikes.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class RaceTests
{
	/// <summary>
	/// The game object is named Code. Racers reads its non-public m_racers array, where index 0 is
	/// the player's bike, as the respawn test checks.
	/// </summary>
	static cGame_OLD Game { get { return GameObject.Find("Code").GetComponent<cGame_OLD>(); } }
	static CarController2D[] Racers { get { return World.Private<CarController2D[]>(Game, "m_racers"); } }
	static GameObject Hud(string name) { return World.Find("UIPrefab/Camera/Win_GUI/" + name); }

	static void StartRace(int level)
	{
		// A null scene name loads nothing first, so only GenerateLevel is loaded, with the chosen
		// level.
		World.Start(null, level);
		Host.LoadScene("GenerateLevel");
		Host.Run(1);
	}

	/// <summary>Puts a bike on the ground at distance before the finish.</summary>
	static void PlaceBeforeFinish(CarController2D bike, float distance)
	{
		float x = Game.m_lvlGenerator.getEndX() - distance;
		// The ray from y = 1000 down finds the ground at x. The bike is put one unit above it, so
		// it lands rather than starting inside the ground.
		bike.transform.position = Physics2D.Raycast(new Vector2(x, 1000), -Vector2.up).point + new Vector2(0, 1);
	}

	/// <summary>Runs until the race shows a result window, at most twenty seconds.</summary>
	static string RunToResult()
	{
		// The first window found in the listed order is returned; null means none opened in 1000
		// frames.
		for (int i = 0; i < 1000; i++)
		{
			Host.Run(1);
			foreach (string w in new[] { "Win_LevelDone", "Win_LevelFail", "Win_GameDone" })
				if (World.Find("UIPrefab/Camera/" + w).activeSelf) return w;
		}
		return null;
	}

	[Fact]
	public void CountdownStartsTheRaceAndFinishingInPlaceWinsTheLevel()
	{
		StartRace(3);
		Host.RunSeconds(0.6f);
		// Level 3 asks for third place. During the countdown the computer's bikes stay inactive,
		// and about 6.2 seconds in, every racer is active.
		Assert.True(Hud("Condition_Place3").activeSelf);
		Host.RunSeconds(2);
		Assert.True(Hud("Counter").activeSelf);
		Assert.False(Racers[1].m_racer.m_isActive);
		Host.RunSeconds(3.6f);
		foreach (CarController2D r in Racers) Assert.True(r.m_racer.m_isActive);
		Input.SetAxis("Vertical", 1);
		Host.RunSeconds(1);
		Assert.True(Racers[0].GetComponent<Rigidbody2D>().velocity.x > 5);
		PlaceBeforeFinish(Racers[0], 20);
		Assert.Equal("Win_LevelDone", RunToResult());
		// The player finishes first of five, which opens Bike2 and sets both the current bike and
		// the saved progress as asserted.
		Assert.Equal("1/5", World.Find("UIPrefab/Camera/Place").GetComponent<UILabel>().text);
		Assert.True(World.Find("UIPrefab/Camera/Win_LevelDone/StatsWin/Bike2").activeSelf);
		Assert.Equal(2, cBikeGlobal.m_curBikeIndex);
		Assert.Equal(3, cBikeGlobal.loadProgress());
	}

	[Fact]
	public void FinishingBehindABikeWhereFirstPlaceIsNeededLoses()
	{
		StartRace(7);
		Host.RunSeconds(6.2f);
		Assert.True(Hud("Condition_Place1").activeSelf);
		Input.SetAxis("Vertical", 1);
		// Level 7 needs first place. The computer's bike starts 5 units from the finish and the
		// player 40, so the computer's bike should win.
		PlaceBeforeFinish(Racers[0], 40);
		PlaceBeforeFinish(Racers[1], 5);
		Assert.Equal("Win_LevelFail", RunToResult());
		Assert.False(World.Find("UIPrefab/Camera/Win_LevelDone").activeSelf);
		// A failed level leaves progress at 1.
		Assert.Equal(1, cBikeGlobal.loadProgress());
		World.Click("UIPrefab/Camera/Win_LevelFail/butt_Retry");
		Host.Run(2);
		Assert.Equal("GenerateLevel", Host.currentScene);
		Assert.False(World.Find("UIPrefab/Camera/Win_LevelFail").activeSelf);
	}

	[Fact]
	public void AFlippedBikeIsRespawnedAheadAndAbove()
	{
		StartRace(1);
		Host.RunSeconds(6.2f);
		CarController2D old = Racers[0];
		old.transform.eulerAngles = new Vector3(0, 0, 180);
		Vector3 at = old.transform.position;
		// The loop waits up to 100 frames for Racers[0] to be swapped. at keeps the old bike's
		// position from the frame before the swap.
		for (int i = 0; i < 100 && Racers[0] == old; i++)
		{
			at = old.transform.position;
			Host.Run(1);
		}
		CarController2D bike = Racers[0];
		Assert.NotSame(old, bike);
		// A destroyed UnityEngine.Object compares as false, so this checks that the flipped bike
		// was destroyed.
		Assert.False(old);
		Assert.Equal("Player_", bike.name);
		Assert.True(bike.m_racer is cRacerHuman);
		// With precision 0, the respawn must be about 1 unit ahead and 5 units above, and upright.
		Assert.Equal(at.x + 1, bike.transform.position.x, 0);
		Assert.Equal(at.y + 5, bike.transform.position.y, 0);
		Assert.Equal(0f, bike.transform.eulerAngles.z);
	}

	static List<string> Objects(cLevelGenerator gen, string container)
	{
		List<string> list = new List<string>();
		foreach (Transform t in World.Private<GameObject>(gen, container).transform)
			list.Add(t.name.Replace("(Clone)", "") + t.position + t.eulerAngles.z.ToString("0.00"));
		return list;
	}

	[Fact]
	public void SavedTrackLoadsBackWithTheSameGroundAndObjects()
	{
		StartRace(1);
		cLevelGenerator gen = Game.m_lvlGenerator;
		Vector2[] ground = gen.m_terrain.GetComponent<EdgeCollider2D>().points;
		List<string> decor = Objects(gen, "m_decorContainer"), obstacles = Objects(gen, "m_obstaclesContainer");
		Vector3 finish = gen.m_finish.transform.position;
		Assert.NotEmpty(decor);
		Assert.NotEmpty(obstacles);
		// The relative path lands in the temporary folder that World.Start made the current
		// directory.
		Directory.CreateDirectory("LevelsXml");
		gen.saveLevel("level01.xml");
		// The new seed makes the freshly generated ground differ from the saved one, which the
		// NotEqual check confirms before loading from the file.
		UnityEngine.Random.InitState(99);
		Host.LoadScene("GenerateLevel");
		Host.Run(1);
		gen = Game.m_lvlGenerator;
		Assert.NotEqual(ground, gen.m_terrain.GetComponent<EdgeCollider2D>().points);
		gen.createLevel_LoadFromFile(1, false);
		Assert.Equal(ground, gen.m_terrain.GetComponent<EdgeCollider2D>().points);
		Assert.Equal(decor, Objects(gen, "m_decorContainer"));
		Assert.Equal(obstacles, Objects(gen, "m_obstaclesContainer"));
		Assert.Equal(finish, gen.m_finish.transform.position);
	}

	[Fact]
	public void BikeSpeedsWinPlaceAndComputerSpeedFollowTheLevelAndThePlayer()
	{
		StartRace(1);
		float[] speeds = new float[5];
		for (int i = 0; i < 5; i++) speeds[i] = Racers[i].MaxSpeed;
		// Each bike has its own top speed. The computer's minimum speed is 0.74 of its maximum, so
		// 21 gives 15.54.
		Assert.Equal(new float[] { 20, 16.5f, 18, 19.5f, 21 }, speeds);
		Assert.Equal(21 * 0.74f, Racers[4].m_racer.m_bikeParams.m_minSpeed, 3);
		Assert.Equal(44f, Racers[4].Acceleration, 3);
		StartRace(5);
		Host.RunSeconds(0.6f);
		Assert.True(Hud("Condition_Place2").activeSelf);
		Assert.False(Hud("Condition_Place3").activeSelf);
		cRacer ai = Racers[1].m_racer;
		// The player is at x = 100. The wanted speed is the maximum for a bike behind at 90, the
		// minimum for one far ahead at 200, and strictly between for 125.
		ai.m_playerPosX = 100;
		Assert.Equal(ai.m_bikeParams.m_maxSpeed, ai.getWantedSpeed(90));
		Assert.Equal(ai.m_bikeParams.m_minSpeed, ai.getWantedSpeed(200));
		Assert.InRange(ai.getWantedSpeed(125), ai.m_bikeParams.m_minSpeed + 0.1f, ai.m_bikeParams.m_maxSpeed - 0.1f);
	}
}
