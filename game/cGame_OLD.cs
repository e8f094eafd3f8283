/*
 * Runs a race against computer bikes as a four-stage state machine: prepare, countdown, race, race
 * over. Start has m_lvlGenerator build the track, then creates the racers with index 0 as the
 * player. Each racer gets a progress marker on the UI, and a cCarSorter receives the racer array.
 * Update calls the handler for the current mode, then keeps the main camera on the player and
 * drives the landing and nitro-ready sounds and effects. Win or loss is decided by comparing the
 * player's place, counted from x positions, with a place threshold chosen from the level number.
 */
using UnityEngine;
using System.Collections.Generic;

public class cGame_OLD : MonoBehaviour
{
    public cLevelGenerator m_lvlGenerator;

    public Transform m_UIObject;


    public GameObject[] m_carsPrefabs;


    public UILabel m_placeLabel;

    public GameObject m_windowLevelDone;
    public GameObject m_windowLevelFail;
    public GameObject m_windowGameDone;
    public GameObject m_windowPause;

    public UISlider m_progressBar;
    public UISlider m_nitroBar;

    public GameObject m_racerMarkerPrefab;
    public GameObject m_playerMarkerPrefab;

    public GameObject m_counter;
    public GameObject[] m_conditionMessagies;
    public GameObject m_nitroHelpMessage;

    public TweenColor m_nitroGUIColorEffect;
    public TweenScale m_nitroGUIScaleEffect;
    

    /// <summary>
    /// Index 0 is always the human player. updateRace replaces entries when a bike is respawned, so
    /// references held elsewhere can go stale.
    /// </summary>
    private CarController2D[] m_racers;
    private GameObject[] m_racerMarkersUI;

    private enum eGameMode { ePREPARE, eCOUNTDOWN, eRACE, eRACEOVER };

    private eGameMode m_mode;

    private int m_lvlIndex;
    /// <summary>
    /// The worst place that still wins. It is set in updatePrepare from the level number.
    /// </summary>
    private int m_placeToWin;

    /// <summary>
    /// Countdown ticks so far. The race starts when it reaches 4.
    /// </summary>
    private int m_count;
    private float m_countTime;
    private float m_playerMaxSpeed = 20f;
    private float m_playerAcc = 50f;

    private float m_timeFromStart;
    /// <summary>
    /// Seconds left between the race ending and the result window.
    /// </summary>
    private float m_waitTime = 1.0f;

    //---
    private int m_playerPlace;
    private float m_raceTime = 0f;

    public AudioClip[] m_ramSounds;
    public AudioClip[] m_dieSounds;
    public AudioClip m_nitroReady;

    private AudioSource m_ramSndSource;

    /// <summary>
    /// Seconds the player has been airborne. It decides whether a landing plays a ram sound.
    /// </summary>
    private float m_timePlayerFly = 0f;
    /// <summary>
    /// A single timer shared by all racers that spaces respawns at least 0.5 seconds apart.
    /// </summary>
    private float m_timeFromLastReset = 0f;

    //--------------------------------------------------------------------
    void Start()
    {
        m_lvlIndex = cBikeGlobal.m_currentLevel;

        // Create and configurate world!!!
        m_lvlGenerator.createLevel_GenerateNew(m_lvlIndex);

        // Create RACERS
        Physics2D.IgnoreLayerCollision(10, 10);

        int tPlayerBike = cBikeGlobal.m_curBikeIndex;

        // opened bikes
        List<int> listOpenedBikes = new List<int>();
        // AI bikes draw sprite indices from 1 to 9 without the player's index. Each draw removes
        // its entry, so no two racers share a bike. With 5 racers, 4 picks come from 8 choices.
        for (int i = 1; i <= cBikeGlobal.m_maxBikes; i++)
        {
            if (i == tPlayerBike)
            {
                continue;
            }

            listOpenedBikes.Add(i);
        }

        int numRacers = getNumRacers(m_lvlIndex);
        m_racers = new CarController2D[numRacers];
        m_racerMarkersUI = new GameObject[numRacers];

        for (int i = 0; i < m_racers.Length; i++)
        {
            //--- CREATE BIKE ---
            bool isHuman = false;
            string name = "Racer #" + i + "_";
            cBikeParams tParams = generateBikeParams(m_lvlIndex, i, numRacers);
            int tBikeSpriteIndex = 9;

            if (i == 0)
            {
                isHuman = true;
                name = "Player_";
                tParams.m_maxSpeed = m_playerMaxSpeed;
                tParams.m_minSpeed = m_playerMaxSpeed;
                tParams.m_acc = m_playerAcc;
                tBikeSpriteIndex = tPlayerBike;
            }
            else
            {
                // Get unique number
                int tRandRange = Random.Range(0, listOpenedBikes.Count);
                tBikeSpriteIndex = listOpenedBikes[tRandRange];

                listOpenedBikes.RemoveAt(tRandRange);
            }

            Vector3 posStart = m_lvlGenerator.getStartVehicalPosition();

            // Racers are spaced 3.5 units apart in x, so racer 2 starts 7 units ahead of the base
            // point, all 3 units lower.
            posStart.x += i * 3.5f;
            posStart.y -= 3.0f;

            CarController2D tBike = createBike(posStart, tBikeSpriteIndex, isHuman, name, tParams);
            // Every bike stays inactive until the countdown reaches 4.
            tBike.m_racer.m_isActive = false;
            m_racers[i] = tBike;

            // Init RaceMarkers
            GameObject tRaceMarker = ((i == 0) ? m_playerMarkerPrefab : m_racerMarkerPrefab);
            // Each marker is cloned from its template under the same UI parent. The templates are
            // hidden afterwards so only the clones show.
            m_racerMarkersUI[i] = Instantiate(tRaceMarker) as GameObject;
            m_racerMarkersUI[i].transform.parent = tRaceMarker.transform.parent;
            m_racerMarkersUI[i].transform.position = tRaceMarker.transform.position;
            m_racerMarkersUI[i].transform.localScale = tRaceMarker.transform.localScale;
            m_racerMarkersUI[i].name = name + "_Marker";
        }

        m_racerMarkerPrefab.SetActive(false);
        m_playerMarkerPrefab.SetActive(false);

        // Sort Cars and set LayerOrders
        cCarSorter tCarSorter = gameObject.AddComponent<cCarSorter>();
        tCarSorter.m_cars = m_racers;

        // Set default parameters
        m_mode = eGameMode.ePREPARE;
        m_count = 0;
        m_countTime = 0.5f;
        m_nitroBar.sliderValue = m_racers[0].m_racer.m_nitro;

        UnityEngine.Debug.Log("Start Level " + m_lvlIndex + " numRacers: " + numRacers + " Player bike: " + tPlayerBike);

        m_ramSndSource = gameObject.AddComponent<AudioSource>();

        // Disable counter
        m_counter.SetActive(false);

        m_timeFromLastReset = 0f;

        // Analytics
        analyticLevelStart();
    }

    //--------------------------------------------------------------------
    void Update()
    {
        m_timeFromStart += Time.deltaTime;

        // Holding F2 and O together ends the race at once with the player in first place.
        if (Input.GetKey(KeyCode.F2) && Input.GetKey(KeyCode.O))
        {
            m_mode = eGameMode.eRACEOVER;
            m_waitTime = 1.0f;
            m_playerPlace = 1;
        }

        // Mode
        if (m_mode == eGameMode.ePREPARE)
        {
            updatePrepare();
        }
        else if (m_mode == eGameMode.eCOUNTDOWN)
        {
            updateCountdown();
        }
        else if (m_mode == eGameMode.eRACE)
        {
            updateRace();
        }
        else if (m_mode == eGameMode.eRACEOVER)
        {
            updateRaceOver();
        }

        // Follow car
        {
            float posZ = Camera.main.transform.position.z;
            Vector3 pos = m_racers[0].gameObject.transform.position;
            pos.z = posZ;
            Camera.main.transform.position = pos;
        }

        // sounds
        {
            // A landing after at least 0.15 seconds in the air plays a random ram sound.
            if (!m_racers[0].m_isGroundedMy)
            {
                m_timePlayerFly += Time.deltaTime;
            }
            else
            {
                if (m_timePlayerFly >= 0.15f)
                {
                    m_ramSndSource.clip = m_ramSounds[Random.Range(0, m_ramSounds.Length)];
                    m_ramSndSource.Play();
                }
                m_timePlayerFly = 0f;
            }

            // Nitro exactly at 1 counts as ready. The ready sound plays only on the frame the
            // color tween is off, so it sounds once per fill rather than every frame.
            if (m_racers[0].m_racer.m_nitro == 1)
            {
                if (!m_nitroGUIColorEffect.enabled)
                {
                    m_ramSndSource.clip = m_nitroReady;
                    m_ramSndSource.Play();
                }

                m_nitroHelpMessage.SetActive(true);
                m_nitroGUIColorEffect.enabled = true;
                m_nitroGUIScaleEffect.enabled = true;
            }
            else
            {
                m_nitroHelpMessage.SetActive(false);
                m_nitroGUIColorEffect.enabled = false;
                m_nitroGUIScaleEffect.enabled = false;
            }
        }
    }

    //--------------------------------------------------------------------
    private void updateRace()
    {
        m_timeFromLastReset += Time.deltaTime;
        m_raceTime += Time.deltaTime;

        int indexPlayer = 0;
        m_playerPlace = 1;

        // One pass over the racers does four jobs: it checks the finish, counts the player's
        // place, respawns bikes that need it, and moves the progress markers.
        for (int i = 0; i < m_racers.Length; i++)
        {
            // Player X
            m_racers[i].m_racer.m_playerPosX = m_racers[0].gameObject.transform.position.x;

            // Check reset
            if (m_racers[i].gameObject.transform.position.x > m_lvlGenerator.getEndX())
            {
                m_racers[i].m_racer.m_isActive = false;

                if (i == indexPlayer)
                {
                    m_mode = eGameMode.eRACEOVER;
                    m_waitTime = 1.0f;
                }
            }

            // Update place
            if (m_racers[i].gameObject.transform.position.x > m_racers[indexPlayer].gameObject.transform.position.x)
            {
                m_playerPlace++;
            }

            // Update player reset
            if (m_racers[i].m_racer.m_isActive && m_racers[i].m_racer.m_isNeedReset)
            {
                if (m_timeFromLastReset >= 0.5f)
                {
                    m_timeFromLastReset = 0f;

                    bool isHumanControl = m_racers[i].m_racer.m_isHumanControl;
                    int spriteIndex = m_racers[i].m_racer.m_spriteIndex;
                    string name = m_racers[i].m_racer.m_name;

                    // The replacement keeps the name, sprite, control type and a copy of the
                    // parameters, and appears 1 unit ahead and 5 units up. The old bike's root
                    // object is destroyed.
                    Vector3 pos = m_racers[i].gameObject.transform.position;
                    pos.x += 1.0f;
                    pos.y += 5.0f;
                    cBikeParams tParams = m_racers[i].m_racer.m_bikeParams.clone();

                    // Reset bike
                    Destroy(m_racers[i].gameObject.transform.root.gameObject);
                    m_racers[i] = createBike(pos, spriteIndex, isHumanControl, name, tParams);

                    if (i == 0)
                    {
                        //--- sound
                        m_ramSndSource.clip = m_dieSounds[Random.Range(0, m_dieSounds.Length)];
                        m_ramSndSource.Play();
                    }
                }
            }

            // Progress System
            float tProgress = (m_racers[i].gameObject.transform.position.x - m_lvlGenerator.getStartX()) / (m_lvlGenerator.getEndX() - m_lvlGenerator.getStartX());
            if (tProgress < 0)
            {
                tProgress = 0.0f;
            }
            else if (tProgress > 1)
            {
                tProgress = 1;
            }

            Vector3 posMarker = m_racerMarkersUI[i].transform.localPosition;
            posMarker.x = lineInterpolate(0f, 0f, 1f, 448f, tProgress);
            m_racerMarkersUI[i].transform.localPosition = posMarker;

            // Player GUI
            if (i == indexPlayer)
            {
                m_progressBar.sliderValue = tProgress;
            }
        }
        m_placeLabel.text = m_playerPlace + "/" + m_racers.Length;

        // Player GUI
        m_nitroBar.sliderValue = m_racers[0].m_racer.m_nitro;

        // Escape toggles pause, using a time scale of 0 as the paused flag.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Time.timeScale == 0f)
            {
                onResume();
            }
            else
            {
                onPause(string.Empty);
            }
        }
    }
    private void updateRaceOver()
    {
        for (int i = 0; i < m_racers.Length; i++)
        {
            // Check reset
            if (m_racers[i].gameObject.transform.position.x > m_lvlGenerator.getEndX())
            {
                m_racers[i].m_racer.m_isActive = false;
            }
        }

        if (m_waitTime > 0.0f)
        {
            m_waitTime -= Time.deltaTime;

            if (m_waitTime <= 0.0f)
            {
                // After the 1-second wait the result shows once. A place at or below m_placeToWin
                // wins. On level 30 a win shows the game-done window; on any other level it shows
                // the level-done window and any bike unlocked here.
                if (m_playerPlace <= m_placeToWin)
                {
                    if (cBikeGlobal.m_currentLevel == cBikeGlobal.m_maxLevel)
                    {
                        m_windowGameDone.SetActive(true);
                    }
                    else
                    {
                        m_windowLevelDone.SetActive(true);

                        // Show new bike
                        int tNewBikeIndex = cBikeGlobal.isOpenBike(m_lvlIndex);
                        if (tNewBikeIndex != -1)
                        {
                            m_windowLevelDone.transform.FindChild("StatsWin").FindChild("Bike" + tNewBikeIndex).gameObject.SetActive(true);
                            cBikeGlobal.m_curBikeIndex = tNewBikeIndex;
                        }

                        // Save progress
                        int tCachedProgress = cBikeGlobal.loadProgress();
                        // Progress is only raised, to the level just won.
                        if (tCachedProgress < m_lvlIndex)
                        {
                            cBikeGlobal.saveProgress(m_lvlIndex);
                        }
                    }
                }
                else
                {
                    m_windowLevelFail.SetActive(true);
                }
            }
        }

        m_progressBar.sliderValue = 1.0f;
    }

    //--------------------------------------------------------------------
    private void updateCountdown()
    {
        // The first tick comes after 0.5 seconds and the rest every second, so racers start 3.5
        // seconds after the countdown begins.
        m_countTime -= Time.deltaTime;
        if (m_countTime <= 0.0f)
        {
            m_countTime = 1.0f;
            m_count++;

            if (m_count == 4)
            {
                for (int i = 0; i < m_racers.Length; i++)
                {
                    m_racers[i].m_racer.m_isActive = true;
                }
                m_mode = eGameMode.eRACE;
            }
        }
        m_placeLabel.text = m_racers.Length + "/" + m_racers.Length;
        m_progressBar.sliderValue = 0f;
    }
    private void updatePrepare()
    {
        m_placeLabel.text = m_racers.Length + "/" + m_racers.Length;

        // After 0.5 seconds the winning condition is shown. Levels above 6 need first place,
        // levels 4 to 6 need the top two, and lower levels need the top three. This repeats every
        // frame until the countdown starts at 2.5 seconds.
        if (m_timeFromStart > 0.5f)
        {
            if (m_lvlIndex > 6)
            {
                m_conditionMessagies[0].SetActive(true);
                m_placeToWin = 1;
            }
            else if (m_lvlIndex > 3 && m_lvlIndex <= 6)
            {
                m_conditionMessagies[1].SetActive(true);
                m_placeToWin = 2;
            }
            else
            {
                m_conditionMessagies[2].SetActive(true);
                m_placeToWin = 3;
            }
        }

        if (m_timeFromStart > 2.5f)
        {
            m_counter.SetActive(true);
            m_mode = eGameMode.eCOUNTDOWN;
        }
    }

    //--------------------------------------------------------------------
    private void onLevelDone()
    {
        // Analytics
        analyticLevelCompleted();

        // Finishing level 30 wraps the level to 1 and returns to the menu. Otherwise the
        // generation scene is loaded for the next level.
        cBikeGlobal.m_currentLevel += 1;
        if (cBikeGlobal.m_currentLevel > cBikeGlobal.m_maxLevel)
        {
            cBikeGlobal.m_currentLevel = 1;
            Application.LoadLevel("Menu");
        }
        else
        {
            Application.LoadLevel("GenerateLevel");
        }
    }
    private void onLevelFail()
    {
        Application.LoadLevel("GenerateLevel");
    }

    //--------------------------------------------------------------------
    private CarController2D createBike(Vector3 pos, int spriteIndex, bool isHuman, string name, cBikeParams p)
    {
        GameObject prefab = null;
        // Sprite indices start at 1, so they are shifted to a prefab index and clamped. For
        // example, 9 with five prefabs uses the last prefab.
        int index = spriteIndex - 1;
        if (index < 0)
        {
            index = 0;
        }
        else if (index >= m_carsPrefabs.Length)
        {
            index = m_carsPrefabs.Length - 1;
        }

        prefab = m_carsPrefabs[index];

        GameObject tCar = GameObject.Instantiate(prefab) as GameObject;

        tCar.transform.position = pos;
        tCar.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        tCar.SetActive(true);
        tCar.transform.FindChild("FX_Nitro").gameObject.SetActive(false);

        CarController2D tCarControl2D = tCar.GetComponent<CarController2D>();
        tCarControl2D.m_isDead = false;
        BikeAnimation tBikeAnim = tCar.GetComponent<BikeAnimation>();
        tBikeAnim.SetBikeIndex(spriteIndex);

        tCarControl2D.gameObject.name = name;

        // Human control and AI are separate racer classes. The parameters are cloned so a respawn
        // copy does not share them with the destroyed bike.
        if (isHuman)
        {
            tCarControl2D.m_racer = new cRacerHuman();
        }
        else
        {
            tCarControl2D.m_racer = new cRacerAI();
        }

        tCarControl2D.m_racer.m_isHumanControl = isHuman;
        tCarControl2D.m_racer.m_spriteIndex = spriteIndex;
        tCarControl2D.m_racer.m_name = name;
        tCarControl2D.m_racer.m_isActive = true;
        tCarControl2D.m_racer.m_isNeedReset = false;

        // Param
        tCarControl2D.m_racer.m_bikeParams = p.clone();
        tCarControl2D.MaxSpeed = tCarControl2D.m_racer.m_bikeParams.m_maxSpeed;
        tCarControl2D.Acceleration = tCarControl2D.m_racer.m_bikeParams.m_acc;

        // Marker for reset
        Transform tMarker = tCar.transform.Find("marker");
        // The "marker" child's death trigger is pointed at this racer object.
        cDeathTrigger tDeathTrigger = tMarker.GetComponent<cDeathTrigger>();
        tDeathTrigger.m_racer = tCarControl2D.m_racer;

        return tCarControl2D;

    }
    private cBikeParams generateBikeParams(int lvl, int racerID, int numRacers)
    {
        // The level is clamped to 1..30. Speeds are spread in a straight line from the first racer
        // to the last: the slowest top speed goes from 20-5 at level 1 to 20-3 at level 30, and
        // the fastest from 20+1 to 20+5. At level 1 with 5 racers, racer i gets 15 + 1.5i, and
        // racer 4 gets 21.
        if (lvl < 1)
        {
            lvl = 1;
        }
        else if (lvl > cBikeGlobal.m_maxLevel)
        {
            lvl = cBikeGlobal.m_maxLevel;
        }

        cBikeParams ret = new cBikeParams();

        float tLeft = m_playerMaxSpeed + lineInterpolate(1, -5, cBikeGlobal.m_maxLevel, -3, lvl);
        float tRight = m_playerMaxSpeed + lineInterpolate(1, 1, cBikeGlobal.m_maxLevel, 5, lvl);

        ret.m_maxSpeed = lineInterpolate(0, tLeft, numRacers - 1, tRight, racerID);
        // Higher racer indices also get a slightly higher minimum speed and acceleration. Racer 4
        // gets 74% of its top speed and an acceleration of 44.
        ret.m_minSpeed = ret.m_maxSpeed * (0.7f + racerID * 0.01f);
        ret.m_acc = m_playerAcc * (0.8f + racerID * 0.02f);

        return ret;
    }
    private string floatToTimeString(float time)
    {
        // Formats seconds as zero-padded minutes and seconds. For example, 125.7 becomes "02:05".
        int tMin = (int)(time / 60);
        int tSec = (int)(time - (tMin * 60));

        string tRet = string.Empty;
        if (tMin < 10)
        {
            tRet = "0";
        }
        tRet += tMin + ":";
        if (tSec < 10)
        {
            tRet += "0";
        }
        tRet += tSec;

        return tRet;
    }
    private float lineInterpolate(float x1, float y1, float x2, float y2, float x)
    {
        // Returns the value on the line through (x1, y1) and (x2, y2). Inputs past x2 are held at
        // y2, while inputs below x1 follow the line.
        if (x > x2)
        {
            return y2;
        }

        float k = (y2 - y1) / (x2 - x1);
        float b = y1 - (k * x1);

        return (k * x) + b;
    }
    private int getNumRacers(int lvl)
    {
        // Every level gets 5 racers, because the count is set to 5 just before it is returned.
        int tNum = 3 + Mathf.Abs((int)(6f * Mathf.Sin(lvl)));

        if (tNum < 5)
        {
            tNum = 5;
        }
        tNum = 5;

        return tNum;
    }

    //--------------------------------------------------------------------
    private void onPause(string value)
    {
        m_windowPause.SetActive(true);
        Time.timeScale = 0;
    }
    private void onResume()
    {
        m_windowPause.SetActive(false);
        Time.timeScale = 1;
    }
    private void onRestart()
    {
        // The time scale is restored before each scene load because a pause leaves it at 0.
        Time.timeScale = 1;
        Application.LoadLevel("GenerateLevel");
    }
    private void onMainMenu()
    {
        Time.timeScale = 1;
        cBikeGlobal.m_curMenu = 0;
        Application.LoadLevel("Menu");
    }

    //--------------------------------------------------------------------
    private void analyticLevelStart()
    {
    }
    private void analyticLevelCompleted()
    {
    }
}
