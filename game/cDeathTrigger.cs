/*
 * On a bike's "marker" (its head): touching the ground asks the race to reset the racer, or, on
 * the stage bike that has no racer, fails the stage through cGame on "Code".
 */
using UnityEngine;

public class cDeathTrigger : MonoBehaviour
{
	public cRacer m_racer;

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.isTrigger || other.attachedRigidbody)
			return;
		if (m_racer != null)
		{
			m_racer.m_isNeedReset = true;
			return;
		}
		GameObject code = GameObject.Find("Code");
		if (code)
			code.SendMessage("onFail");
	}
}
