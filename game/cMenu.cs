/*
 * Switches between the menu panels held in m_menus so that exactly one is active, and either
 * starts a level or quits. Going by the handlers, index 0 is the main menu, 1 is options, 2 is
 * level selection and 3 is help.
 */
using UnityEngine;

public class cMenu : MonoBehaviour 
{
	public GameObject[] m_menus;

    public GameObject m_lvlButtonsRoot;

    void Start()
    {
		// Restores normal time speed in case an earlier scene left it changed.
		Time.timeScale = 1.0f;
        cBikeGlobal.init();
		// When m_curMenu is 2, the scene reopens straight onto level selection.
		if(cBikeGlobal.m_curMenu == 2 )
			onSelectLevels();
		else
        	activateMenu(0);
    }

    
    void Update()
    {
    }

	private void onSelectLevels()
	{
        activateMenu(2);
		
		int maxLevel = cBikeGlobal.loadProgress();
		// Each child must be named by its level number and hold children named Button and off.
		// Levels up to the saved progress get a working button; the rest show only off.
		for( int i=0; i < m_lvlButtonsRoot.transform.childCount; i++ )
		{
			Transform lvlBaseObject = m_lvlButtonsRoot.transform.GetChild(i);
            // A child with a non-numeric name or missing parts throws, and the empty catch skips
            // it.
            try
            {
                int curLevel = int.Parse(lvlBaseObject.name);
                Transform onButton = lvlBaseObject.FindChild("Button");
                Transform offButton = lvlBaseObject.FindChild("off");
                if (curLevel <= maxLevel)
                {
                    onButton.GetComponent<cButtonLevel>().m_target = gameObject;
                    onButton.GetComponent<cButtonLevel>().m_value = string.Empty + curLevel;
                    offButton.gameObject.SetActive(false);
                }
                else
                {
                    onButton.gameObject.SetActive(false);
                }
            }
            catch
            {
            }            
 		}
	}

    private void onStartLevel(string lvl)
    {
		int curLevel= int.Parse(lvl);
		string level = cBikeGlobal.getLevelSceneName(curLevel);
        Debug.Log("Starting scene " + level + " level "+ curLevel);
		cBikeGlobal.m_currentLevel = curLevel;
		cBikeGlobal.m_subLevel = 1;
        Application.LoadLevel(level);
    }

	private void onOptions()
    {
        activateMenu(1);
    }

	private void onHelp()
	{
        activateMenu(3);
    }

    private void onMainMenu()
    {
        activateMenu(0);
    }

    private void onExit()
    {
		cBikeGlobal.m_isExitFromMenu = true;
        Application.Quit();
    }

    /// <summary>
    /// index must be within the bounds of m_menus.
    /// </summary>
    private void activateMenu(int index)
    {
        for( int i=0; i<m_menus.Length; i++ )
        {
            m_menus[i].SetActive(false);
        }
        m_menus[index].SetActive(true);
    }
}
