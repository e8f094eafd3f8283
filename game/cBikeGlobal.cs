/*
 * Game state shared by every scene: the chosen bike, the menu to open, the level and sub-level
 * being played, and the saved progress (the highest open level, kept in PlayerPrefs). One rule
 * opens the bikes: bike 1 from the start, then one more bike with every third level, up to bike 9.
 */
using UnityEngine;

public class cBikeGlobal
{
	public static int m_curBikeIndex = 1;
	public static int m_curMenu = 0;
	public static int m_currentLevel = 1;
	public static int m_subLevel = 1;
	public static int m_maxLevel = 30;
	public static int m_maxSubLevel = 3;
	public static bool m_isExitFromMenu = false;

	private static bool m_isInited = false;
	private const string m_progressKey = "progress";
	private const int m_levelsPerBike = 3;
	public const int m_maxBikes = 9;

	/// <summary>
	/// Sets the first state once per run; later calls from other scenes keep the current state.
	/// </summary>
	public static void init()
	{
		if (m_isInited)
			return;
		m_isInited = true;
		m_curMenu = 0;
		m_currentLevel = 1;
		m_subLevel = 1;
		m_isExitFromMenu = false;
	}

	public static int loadProgress()
	{
		return PlayerPrefs.GetInt(m_progressKey, 1);
	}

	public static void saveProgress(int progress)
	{
		PlayerPrefs.SetInt(m_progressKey, progress);
		PlayerPrefs.Save();
	}

	public static string getLevelSceneName(int level)
	{
		return "Level" + level;
	}

	/// <summary>
	/// The bike that the level opens, or -1 when it opens none.
	/// </summary>
	public static int isOpenBike(int level)
	{
		if (level < m_levelsPerBike || level % m_levelsPerBike != 0)
			return -1;
		int bike = level / m_levelsPerBike + 1;
		if (bike > m_maxBikes)
			return -1;
		return bike;
	}

	/// <summary>
	/// How many bikes the levels up to progress have opened, which is also the newest bike's index.
	/// </summary>
	public static int numBikesUnlocked(int progress)
	{
		int num = 1;
		for (int lvl = 1; lvl <= progress; lvl++)
		{
			if (isOpenBike(lvl) != -1)
				num = isOpenBike(lvl);
		}
		return num;
	}
}
