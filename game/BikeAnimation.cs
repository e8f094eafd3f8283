/*
 * Builds a strip of lean frames from textures in Resources and shows the frame that matches
 * steering. Right input moves toward frame 0, left toward the last frame, and no input back toward
 * the rest frame, at FPS frames per second. SetBikeIndex reloads the strip for another bike.
 */
using UnityEngine;
public  class BikeAnimation : MonoBehaviour
{
    public  float FPS = 10;

    public  int bikeIndex = 1;

    public  int framesCount = 21;

    public  SpriteRenderer sr ;


    private Sprite[] sprites ;

    /// <summary>
    /// A fractional frame position; rounding it picks the sprite.
    /// </summary>
    private float curVal = 10;

    public virtual void  Start()
    {
        if (!sr)
            sr = (SpriteRenderer)GetComponent(typeof(SpriteRenderer));
        sprites = new Sprite[framesCount];
        for (int i = 0; i < framesCount; i++)
        {
            string name = "Bikes/b" + bikeIndex + "/b" + bikeIndex + "_00";
            // Numbers below 10 get an extra zero. With bikeIndex 1, i = 3 gives "Bikes/b1/b1_0003"
            // and i = 12 gives "Bikes/b1/b1_0012".
            if (i < 10)
                name += "0" + i;
            
            else
                name += string.Empty + i;
            Texture2D tex = Resources.Load(name) as Texture2D;
            sprites[i] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }

    public virtual void  Update()
    {
        if (Input.GetAxis("Horizontal") > 0)
            curVal = Mathf.MoveTowards(curVal, 0, Time.deltaTime * FPS);
        if (Input.GetAxis("Horizontal") < 0)
            curVal = Mathf.MoveTowards(curVal, framesCount - 1, Time.deltaTime * FPS);
        if (Input.GetAxis("Horizontal") == 0)
            curVal = Mathf.MoveTowards(curVal, (framesCount - 1) / 2, Time.deltaTime * FPS);
        sr.sprite = sprites[Mathf.RoundToInt(curVal)];
    }

    public virtual void  SetBikeIndex(int i)
    {
        bikeIndex = i;
        Start();
    }
}
