/*
 * Sets the scene's ambient light to the first colour on start, then moves it toward each later
 * colour in turn and stops once it equals the last one. Start does nothing when the array is empty
 * or duration is not positive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public  class AmbientFade : MonoBehaviour
{
    public  Color[] colors;

    public  float duration = 5;

    public virtual void  Start()
    {
        if (colors.Length > 0 && !(duration <= 0))
        {
            RenderSettings.ambientLight = colors[0];
            StartCoroutine(fade());
        }
    }

    public virtual IEnumerator  fade()
    {
        int i = 1;
        float curProgress = 0;
        while (RenderSettings.ambientLight != colors[colors.Length - 1])
        {
            if (RenderSettings.ambientLight != colors[i])
            {
                // curProgress / duration grows by one fixed step on each pass. Once it reaches 1,
                // Lerp returns the target exactly, and that equality moves the fade on to the next
                // colour. For example, with duration 5 and a 0.02 step, a stage ends after 250
                // passes.
                curProgress += Time.fixedDeltaTime;
                RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, colors[i], curProgress / duration);
            }
            else
            {
                i++;
                curProgress = 0;
            }
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
    }

    public virtual void  Fade(Color cur, float t)
    {
    }
}
