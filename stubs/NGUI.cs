// Small working replacement for the NGUI widgets the game calls (outside code, not had here):
// UISlider.sliderValue (reporting a change to eventReceiver.functionName), UILabel.text, and the
// TweenColor/TweenScale effects, which only switch on and off. Not NGUI's code.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	private float m_value;
	public float sliderValue
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_value) return;
			m_value = v;
			if (eventReceiver) eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class TweenColor : MonoBehaviour { }

public class TweenScale : MonoBehaviour { }
