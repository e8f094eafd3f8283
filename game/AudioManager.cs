/*
 * Holds named volume levels in one persistent instance, reached through the static audioManager
 * field. Awake keeps the first instance across scene loads and destroys later copies. Enabling
 * the shared instance fades the global listener volume up from zero to the "Master" level.
 * Lookups scan the array by name, and Set writes every matching entry, applying "Master" to the
 * listener at once.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StringFloat
{
    public string type;

    public float value;
}

public  class AudioManager : MonoBehaviour
{
    public  StringFloat[] volumeLevels ;

    [NonSerialized]

    public static  AudioManager audioManager ;

    public virtual void  Awake()
    {
        // The first instance becomes the shared one and survives scene loads. Any later copy
        // removes its whole GameObject, so only one set of levels exists.
        if (audioManager == null)
        {
            audioManager = this;
            DontDestroyOnLoad(gameObject);
        }
        
        else
        {
            if (audioManager != this)
            {
                Destroy(gameObject);
            }
        }
    }

    public virtual void  OnEnable()
    {
        if (audioManager == this)
            StartCoroutine(FadeIn());
    }

    public virtual IEnumerator  FadeIn()
    {
        AudioListener.volume = 0;
        float master = Get("Master");
        // Volume rises by one fixed step per wait, so a master level of 1 with a 0.02 step is
        // reached in about 50 passes, roughly one second. When master is 0 the loop never runs.
        while (AudioListener.volume < master)
        {
            AudioListener.volume = Mathf.MoveTowards(AudioListener.volume, master, Time.fixedDeltaTime);
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
    }

    public virtual IEnumerator  FadeOut()
    {
        while (AudioListener.volume > 0)
        {
            AudioListener.volume = Mathf.MoveTowards(AudioListener.volume, 0, Time.fixedDeltaTime);
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Returns the stored object rather than its number, so callers see later changes. Returns null
    /// when no entry has that name.
    /// </summary>
    public virtual StringFloat GetValue(string n)
    {
        for (int i = 0; i < volumeLevels.Length; i++)
        {
            if (volumeLevels[i].type == n)
            {
                return volumeLevels[i];
            }
        }
        return null;
    }

    public virtual float Get(string n)
    {
        for (int i = 0; i < volumeLevels.Length; i++)
        {
            if (volumeLevels[i].type == n)
            {
                return volumeLevels[i].value;
            }
        }
        // An unknown name reads as 0, so FadeIn leaves the listener silent when no "Master" entry
        // exists.
        return 0;
    }

    public virtual void  Set(string n, float f)
    {
        if (n == "Master")
        {
            AudioListener.volume = f;
        }
        
        for (int i = 0; i < volumeLevels.Length; i++)
        {
            if (volumeLevels[i].type == n)
            {
                volumeLevels[i].value = f;
            }
        }
    }
}
