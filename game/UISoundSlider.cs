/*
 * Binds an NGUI slider to one named volume level. Enabling copies the stored level into the
 * slider, and Set or SetVolume write a new value back through the AudioManager.
 */
using UnityEngine;
public  class UISoundSlider : MonoBehaviour
{
    public  string type;

    public  UISlider slider ;

    public virtual void  OnEnable()
    {
        // Without a manager, or for an unknown type, the slider shows 0.
        float value = 0;
        if (AudioManager.audioManager)
            value = AudioManager.audioManager.Get(type);
        if (slider)
        {
            slider.sliderValue = value;
        }
    }

    public virtual void  Set(float value)
    {
        if (AudioManager.audioManager)
            AudioManager.audioManager.Set(type, value);
    }

    public virtual void  SetVolume(float value)
    {
        if (AudioManager.audioManager)
            AudioManager.audioManager.Set(type, value);
    }
}
