/*
 * Runs one stage of the random-track mode: it wires the NGUI windows and buttons, then builds the
 * track and drives the HUD and end-of-stage flow. At start it tries to rebuild the track from an
 * XML file under the persistent data path. If that fails, it generates a track from a weighted
 * segment list and saves it under the same name, so a retry of the same level and sub-level
 * replays the same layout. Update turns the bike's x position into progress against m_levelLength
 * and chooses the next screen. Level and sub-level numbers and saved progress are kept in
 * cBikeGlobal.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Xml;
using System.IO;


public class cGame : MonoBehaviour
{
    // GUI Links
    private Transform m_windowLevelDone;
    private Transform m_windowLevelFailed;
    private Transform m_windowGameDone;
    private Transform m_windowPause;
    private Transform m_gameUI;
    private UISlider m_progressBar;

    // Other
    private float m_levelLength = 0;
    private Transform m_bike;
    private bool m_isLevelFailed = false;
    private float m_failedTime = 0f;
    /// <summary>
    /// Seconds left on the stage-completed screen before onNextLevel runs. While it is above zero,
    /// Update does nothing else and onFail is ignored.
    /// </summary>
    private float m_waitBeforeEndSubLevel = 0f;
    /// <summary>
    /// Delay before the level-start window appears. Until it runs out, progress is not updated.
    /// </summary>
    private float m_waitBeforeStart = 1f;

    //----------------------------------------------------------------------
    void Start()
    {
        // Time.timeScale is reset here because pause and the end windows leave it at 0, and
        // onRestart reloads the scene without restoring it.
        cBikeGlobal.init();
        Time.timeScale = 1f;

        // Prepare links
        m_bike = GameObject.Find("Bike").transform;

        Transform c = GameObject.Find("UIPrefab").transform.FindChild("Camera");
        // Every window under the UI camera starts hidden, and only the HUD is switched back on
        // below.
        for (int i = 0; i < c.childCount; i++)
        {
            c.GetChild(i).gameObject.SetActive(false);
        }
        m_windowLevelDone = c.FindChild("Win_LevelCompleted");
        m_windowLevelFailed = c.FindChild("Win_LevelFailed");
        m_windowGameDone = c.FindChild("Win_GameCompleted");
        m_windowPause = c.FindChild("Win_Pause");

        m_gameUI = c.FindChild("Win_GUI");
        m_progressBar = m_gameUI.FindChild("Center").FindChild("ProgressBar").FindChild("Progress").GetComponent<UISlider>();
        m_progressBar.sliderValue = 0f;
        m_gameUI.gameObject.SetActive(true);

        // Link buttons
        addButtonScript(m_windowLevelDone.FindChild("Win").FindChild("butt_Exit"), "onLevelSelectMenu");
        addButtonScript(m_windowLevelDone.FindChild("Win").FindChild("butt_Continue"), "onNextLevel");
        addButtonScript(m_windowGameDone.FindChild("Win").FindChild("butt_Continue"), "onMainMenu");
        addButtonScript(m_gameUI.FindChild("Right").FindChild("butt_Pause"), "onPause");
        addButtonScript(m_gameUI.FindChild("Left").FindChild("butt_Replay"), "onRestart");
        addButtonScript(m_windowPause.FindChild("butt_Continue"), "onResume");
        addButtonScript(m_windowPause.FindChild("butt_Exit"), "onMainMenu");

        // Prepeare level
        Transform tLvlContainer = new GameObject().transform;
        tLvlContainer.position = Vector3.zero;
        tLvlContainer.localScale = Vector3.one;
        tLvlContainer.name = "Level Container";

        if (tryToLoadLevel(tLvlContainer, cBikeGlobal.m_currentLevel, cBikeGlobal.m_subLevel))
        {
            Debug.Log("Level " + cBikeGlobal.m_currentLevel + "-" + cBikeGlobal.m_subLevel + " LOADED!");
        }
        else
        {
            generateLevel(tLvlContainer, cBikeGlobal.m_currentLevel, cBikeGlobal.m_subLevel);
            saveLevel(tLvlContainer, cBikeGlobal.m_currentLevel, cBikeGlobal.m_subLevel);
            Debug.Log("Level " + cBikeGlobal.m_currentLevel + "-" + cBikeGlobal.m_subLevel + " GENERATED!");
        }
    }

    //----------------------------------------------------------------------
    void Update()
    {
        // The checks are in priority order, and each active timer returns early. The
        // stage-completed wait comes first, then the start delay, then the fail wait. Only after
        // those is progress measured.
        if (m_waitBeforeEndSubLevel > 0)
        {
            m_waitBeforeEndSubLevel -= Time.deltaTime;
            if (m_waitBeforeEndSubLevel <= 0)
            {
                onNextLevel();
            }
            return;
        }
        if (m_waitBeforeStart > 0)
        {
            m_waitBeforeStart -= Time.deltaTime;
            if (m_waitBeforeStart <= 0)
            {
                Transform c = GameObject.Find("UIPrefab").transform.FindChild("Camera");
                Transform tWindow = c.FindChild("Win_LevelStart");
                tWindow.FindChild("Text").FindChild("nums").GetComponent<UILabel>().text = cBikeGlobal.m_currentLevel + "-" + cBikeGlobal.m_subLevel;
                tWindow.gameObject.SetActive(true);
                m_bike.GetComponent<BikeControl>().StartLevel();
            }
            return;
        }
        if (m_isLevelFailed)
        {
            m_failedTime += Time.deltaTime;
            // After more than 2 seconds on the fail screen, the scene is reloaded.
            if (m_failedTime > 2f)
            {
                onRestart();
            }

            return;
        }

        // Progress is the bike's x over the level length, clamped to 0..1. For example, with
        // m_levelLength 905 and the bike at x 452.5, the value is 0.5. Behind x 0 it reads 0.
        float t = m_bike.position.x / m_levelLength;
        if (t < 0f)
        {
            t = 0f;
        }
        else if (t > 1f)
        {
            t = 1f;
        }
        m_progressBar.sliderValue = t;
        if (t == 1f)
        {
            m_gameUI.gameObject.SetActive(false);
            // Three outcomes. On the last sub-level of the last level, the game-done window shows
            // with time frozen. On an earlier sub-level, the bike stops and the stage window shows
            // for 3 seconds before advancing. On the last sub-level of any other level, the
            // level-done window shows with time frozen and waits for its buttons.
            if (cBikeGlobal.m_currentLevel == cBikeGlobal.m_maxLevel && cBikeGlobal.m_subLevel >= cBikeGlobal.m_maxSubLevel)
            {
                Time.timeScale = 0f;
                m_windowGameDone.gameObject.SetActive(true);
            }
            else if (cBikeGlobal.m_subLevel < cBikeGlobal.m_maxSubLevel)
            {
                m_waitBeforeEndSubLevel = 3f;
                
                // Stop bike
                m_bike.GetComponent<BikeControl>().FinishLevel();

                // Show window
                Transform c = GameObject.Find("UIPrefab").transform.FindChild("Camera");
                Transform tWindow = c.FindChild("Win_StageCompleted");
                tWindow.FindChild("Text").FindChild("nums").GetComponent<UILabel>().text = cBikeGlobal.m_currentLevel + "-" + cBikeGlobal.m_subLevel;
                tWindow.gameObject.SetActive(true);
            }
            else
            {
                Time.timeScale = 0f;
                m_windowLevelDone.gameObject.SetActive(true);
            }
        }
    }

    //----------------------------------------------------------------------
    public void onFail()
    {
        // Repeated calls are ignored, and so are calls during the stage-completed wait, so a crash
        // after crossing the finish does not turn a completed stage into a failure.
        if (m_isLevelFailed)
        {
            return;
        }
        if (m_waitBeforeEndSubLevel > 0f)
        {
            return;
        }

        m_isLevelFailed = true;
        m_failedTime = 0f;

        m_gameUI.gameObject.SetActive(false);
        m_windowLevelFailed.gameObject.SetActive(true);

        // The bike object is told to run its "Death" handler by SendMessage.
        m_bike.gameObject.SendMessage("Death");
    }

    private void onPause()
    {
        m_windowPause.gameObject.SetActive(true);
        Time.timeScale = 0f;
    }

    private void onResume()
    {
        m_windowPause.gameObject.SetActive(false);
        Time.timeScale = 1f;
    }

    private void onRestart()
    {
        // Reloads the current level's scene. Start then resets the time scale and loads the same
        // saved track.
        Application.LoadLevel(cBikeGlobal.getLevelSceneName(cBikeGlobal.m_currentLevel));
    }

    private void onNextLevel()
    {
        // The sub-level is advanced first. Going past m_maxSubLevel rolls over to sub-level 1 of
        // the next level. For example, with a max of 3, level 2 sub-level 3 becomes level 3
        // sub-level 1, and progress is saved as 3 only if the stored value is lower.
        cBikeGlobal.m_subLevel++;
        if (cBikeGlobal.m_subLevel > cBikeGlobal.m_maxSubLevel)
        {
            cBikeGlobal.m_subLevel = 1;

            // Save progress
            if (cBikeGlobal.m_currentLevel + 1 > cBikeGlobal.loadProgress())
            {
                cBikeGlobal.saveProgress(cBikeGlobal.m_currentLevel + 1);
            }

            // Next level
            cBikeGlobal.m_currentLevel++;
            cBikeGlobal.m_subLevel = 1;
            Application.LoadLevel(cBikeGlobal.getLevelSceneName(cBikeGlobal.m_currentLevel));
        }
        else
        {
            Application.LoadLevel(cBikeGlobal.getLevelSceneName(cBikeGlobal.m_currentLevel));
        }
    }

    private void onLevelSelectMenu()
    {
        // The next level is unlocked only if the stored progress is lower, so returning to the
        // menu never lowers progress. Menu index 2 is set before the Menu scene loads.
        cBikeGlobal.m_subLevel = 1;
        if (cBikeGlobal.m_currentLevel + 1 > cBikeGlobal.loadProgress())
        {
            cBikeGlobal.saveProgress(cBikeGlobal.m_currentLevel + 1);
        }
        cBikeGlobal.m_curMenu = 2;
        Application.LoadLevel("Menu");
    }

    private void onMainMenu()
    {
        cBikeGlobal.m_curMenu = 0;
        Application.LoadLevel("Menu");
    }

    //----------------------------------------------------------------------
    private bool tryToLoadLevel(Transform lvlContainer, int lvl, int subLvl)
    {
        Debug.Log(Application.persistentDataPath);
        // The file name encodes both numbers, for example "lvl3-2.xml". saveLevel builds the same
        // path, and a missing file makes the constructor throw, which is caught as "not saved
        // yet".
        string path = Application.persistentDataPath + "/lvl" + lvl + "-" + subLvl + ".xml";

        StreamReader reader = null;
        try
        {
            reader = new StreamReader(path);
        }
        catch
        {
            return false;
        }

        string buffer = string.Empty;
        while (!reader.EndOfStream)
        {
            buffer += reader.ReadLine() + "\n";
        }
        reader.Close();

        // Parser
        XmlDocument xmlFileDoc = new XmlDocument();
        xmlFileDoc.LoadXml(buffer);

        // Check info
        XmlNode levelNode = xmlFileDoc.GetElementsByTagName("level")[0];
        // The attributes are read by position, main then sub, in the order saveLevel writes them.
        // A file holding other numbers is treated as not found, so the level is regenerated.
        int lvlInFile = int.Parse(levelNode.Attributes[0].InnerText);
        int subLvlInFile = int.Parse(levelNode.Attributes[1].InnerText);

        if (lvlInFile != lvl || subLvlInFile != subLvl)
        {
            return false;
        }

        // Spawn tiles
        XmlNodeList segmentNodes = xmlFileDoc.GetElementsByTagName("data")[0].ChildNodes;
        m_levelLength = 0f;
        foreach (XmlNode segmentNode in segmentNodes)
        {
            // The <level> header is a sibling of the segments inside <data>, so it is skipped.
            // Every other child is read as name, x, y by attribute position.
            if (segmentNode.Name == "level")
            {
                continue;
            }

            string name = segmentNode.Attributes[0].InnerText;
            float x = float.Parse(segmentNode.Attributes[1].InnerText);
            float y = float.Parse(segmentNode.Attributes[2].InnerText);

            GameObject tile = (Instantiate(Resources.Load("Worlds/" + name)) as GameObject);
            tile.transform.parent = lvlContainer;
            tile.transform.localPosition = new Vector3(x, y, 0f);

            // The largest segment x is kept. Because saveLevel also writes the _finish tile, this
            // matches the length generateLevel computed.
            if (m_levelLength < x)
            {
                m_levelLength = x;
            }
        }

        m_levelLength += 5f;
        return true;
    }

    private void generateLevel(Transform lvlContainer, int lvl, int subLvl)
    {
        // Read segments info
        int lengthLevel = 900;
        List<string> tilesInLevel = new List<string>();

        string filePath = "Levels/";
        // The level number is padded to two digits, so level 3 reads "Levels/03" and level 12
        // reads "Levels/12".
        if (lvl < 10)
        {
            filePath += "0";
        }
        filePath += string.Empty + lvl;
        UnityEngine.Debug.Log("Segments' file: " + filePath);
        TextAsset file = Resources.Load(filePath) as TextAsset;
        string data = file.text;
        XmlDocument xmlFileDoc = new XmlDocument();
        xmlFileDoc.LoadXml(data);
        XmlNodeList entryNodes = xmlFileDoc.GetElementsByTagName("data")[0].ChildNodes;
        foreach (XmlNode entryNode in entryNodes)
        {
            string tileName = entryNode.Attributes[0].InnerText;
            int num = int.Parse(entryNode.Attributes[1].InnerText);
            // Each entry names a segment and a count. The name is added that many times, which
            // weights the random pick; for example, A×3 and B×1 gives A three chances in four. A
            // "levelLength" entry sets the target length instead.
            if (tileName == "levelLength")
            {
                lengthLevel = num;
            }
            else
            {
                for (int i = 0; i < num; i++)
                {
                    tilesInLevel.Add(tileName);
                }
            }
        }

        // Generate level
        Vector3 p = new Vector3(0f, 0f, 0f);
        string lastTileName = string.Empty;
        // Segments are laid end to end until the next placement point passes the target length,
        // and the same segment is never picked twice in a row. Each new tile starts at the world
        // position of the previous tile's "pivot" child. A tile without one leaves p unchanged.
        while (p.x < lengthLevel)
        {
            string tileName = tilesInLevel[Random.Range(0, tilesInLevel.Count)];
            while (tileName == lastTileName)
            {
                tileName = tilesInLevel[Random.Range(0, tilesInLevel.Count)];
            }
            lastTileName = tileName;

            try
            {
                GameObject tile = Instantiate(Resources.Load("Worlds/" + tileName), p, Quaternion.identity) as GameObject;
                tile.transform.parent = lvlContainer;
                tile.name = tileName;

                Transform tPivot = tile.transform.Find("pivot");
                if (tPivot)
                {
                    p = tPivot.position;
                }
            }
            catch
            {
                Debug.Log("CAN'T CREATE TILE " + tileName);
                break;
            }
        }

        // Set finish point
        GameObject finishTile = Instantiate(Resources.Load("Worlds/_finish"), p, Quaternion.identity) as GameObject;
        finishTile.transform.parent = lvlContainer;
        finishTile.name = "_finish";

        // The finish sits at p, so progress reaches 1 five units past it.
        m_levelLength = p.x;
        m_levelLength += 5f;
    }

    private void saveLevel(Transform lvlContainer, int lvl, int subLvl)
    {
        Debug.Log(Application.persistentDataPath);
        string path = Application.persistentDataPath + "/lvl" + lvl + "-" + subLvl + ".xml";

        StreamWriter writer = new StreamWriter(path);

        writer.WriteLine("<?xml version='1.0' encoding='windows-1251'?>");
        writer.WriteLine("<data>");
        writer.WriteLine("<level main='" + lvl + "' sub='" + subLvl + "'/>");

        for (int i = 0; i < lvlContainer.childCount; i++)
        {
            Transform tile = lvlContainer.GetChild(i);

            // "(Clone)" is stripped so the stored name can be passed back to Resources.Load on
            // reload. Generated tiles are already renamed, so this matters only for other
            // children.
            string name = tile.name.Replace("(Clone)", string.Empty);
            string s = "<seg name='" + name + "' x='" + tile.position.x + "' y='" + tile.position.y + "'/>";
            writer.WriteLine(s);
        }

        writer.WriteLine("</data>");
        writer.Close();
    }

    //----------------------------------------------------------------------
    private void addButtonScript(Transform obj, string funcName)
    {
        // An existing cButton is reused rather than duplicated. It gets this object and the
        // handler method's name.
        cButton tButt = obj.gameObject.GetComponent<cButton>();
        if (tButt == null)
        {
            tButt = obj.gameObject.AddComponent<cButton>();
        }
        tButt.m_target = this.gameObject;
        tButt.m_functionName = funcName;
    }
}
