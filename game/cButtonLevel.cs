/*
 * NGUI click handler of a level button: sends onStartLevel with the level number to m_target.
 */
using UnityEngine;

public class cButtonLevel : MonoBehaviour
{
	public GameObject m_target;
	public string m_value;

	void OnClick()
	{
		if (m_target)
			m_target.SendMessage("onStartLevel", m_value);
	}
}
