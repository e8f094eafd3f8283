/*
 * Builds the track by chaining prefab segments, placing each one where the previous segment's
 * child "pivot" ended up. Normal mode picks random segments until the next start reaches length.
 * Debug mode places every prefab in order, starting from DEBUG_StartFrom.
 */
using UnityEngine;
public  class LevelGenerator : MonoBehaviour
{
    public  GameObject[] prefabs ;

    public  float length = 900;

    public  bool DEBUG = false;

    public  int DEBUG_StartFrom = 0;

    public virtual void  Start()
    {
        if (prefabs.Length > 0)
        {
            if (DEBUG)
                DebugGenerate();
            
            else if (!(length <= 0))
                Generate();
        }
    }

    public virtual void  Generate()
    {
        //Generate
        Vector3 pos = default(Vector3);
        // The loop tests where the next segment will start, so the last segment can extend past
        // length.
        while (pos.x < length)
        {
            int i = Random.Range(0, prefabs.Length);
            GameObject go = Instantiate(prefabs[i], pos, Quaternion.identity) as GameObject;
            Transform pivot = go.transform.Find("pivot");
            if (pivot)
            {
                pos = pivot.position;
            }
            
            else
                {
                    // A segment without a pivot ends generation, because pos could never advance.
                    print("LevelGeneration> NO PIVOT!");
                    break;
                }
        }
    }

    public virtual void  DebugGenerate()
    {
        //Generate
        Vector3 pos = default(Vector3);
        for (int i = DEBUG_StartFrom; i < prefabs.Length; i++)
        {
            GameObject go = Instantiate(prefabs[i], pos, Quaternion.identity) as GameObject;
            Transform pivot = go.transform.Find("pivot");
            // In debug mode a missing pivot leaves pos unchanged, so the next prefab is placed at
            // the same spot.
            if (pivot)
            {
                pos = pivot.position;
            }
        }
    }
}
