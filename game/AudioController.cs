/*
 * Keeps an AudioSource's volume tied to one named level held by the shared AudioManager, and reads
 * that level every frame so slider changes apply while the sound plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public  class AudioController : MonoBehaviour
{
    public  string type;

    public  AudioSource audioSource;

    private StringFloat value ;

    public virtual void  OnEnable()
    {
        StartCoroutine(_OnEnable());
    }

    public virtual IEnumerator  _OnEnable()
    {
        // Waiting one frame gives the AudioManager's Awake a chance to set the static instance
        // before it is read.
        yield return null;
        if (AudioManager.audioManager)
            value = AudioManager.audioManager.GetValue(type);
    }

    public virtual void  Update()
    {
        if (!(value == null))
        {
            // value is the manager's own StringFloat object, so a Set on the manager shows up here
            // on the next frame.
            audioSource.volume = value.value;
        }
    }
}
