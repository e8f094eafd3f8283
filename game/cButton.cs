/*
 * NGUI click handler: sends m_functionName to m_target.
 */
using UnityEngine;

public class cButton : MonoBehaviour
{
	public GameObject m_target;
	public string m_functionName;

	void OnClick()
	{
		if (m_target)
			m_target.SendMessage(m_functionName);
	}
}
