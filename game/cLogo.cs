/*
 * Waits just over three seconds, then stores a bike index derived from saved progress, clamped to
 * 1..9, and loads the Menu scene.
 */
using UnityEngine;

public class cLogo : MonoBehaviour 
{
	private float m_time = 0;
	void Start()
	{
		cBikeGlobal.init();
	}
	
	void Update()
	{
		m_time += Time.deltaTime;
		if( m_time > 3 )
		{
			cBikeGlobal.m_curBikeIndex = cBikeGlobal.numBikesUnlocked(cBikeGlobal.loadProgress()); 
			if(cBikeGlobal.m_curBikeIndex<1)
				cBikeGlobal.m_curBikeIndex =1;
			else
				if(cBikeGlobal.m_curBikeIndex > cBikeGlobal.m_maxBikes)
					cBikeGlobal.m_curBikeIndex = cBikeGlobal.m_maxBikes;	
			Application.LoadLevel("Menu");
		}
	}
}
