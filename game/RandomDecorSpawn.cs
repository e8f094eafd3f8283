/*
 * Scatters decoration along the ground, one candidate per frame. x advances by a random gap within
 * density, and a downward ray from height 1000 finds the surface. If the surface is flat enough, a
 * random object is placed there with random tilt and scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public  class RandomDecorSpawn : MonoBehaviour
{
    public  float length = 1000;

    public  GameObject[] objects ;

    public  Vector2 density = Vector2.up;

    public  Vector2 randomScale = new Vector2(1, 1);

    public  float randomAngle = 1;

    public  float deltaY = -0.1f;

    public  float deltaZ = -0.1f;

    public  Vector2 nextPos ;

    public virtual void  Start()
    {
        StartCoroutine(Spawn());
    }

    public virtual IEnumerator  Spawn()
    {
        while (nextPos.x < length)
        {
            // density.x and density.y are the smallest and largest gap; the default (0, 1) gives
            // gaps of up to one unit.
            nextPos.x += Random.Range(density.x, density.y);
            if (GetPosition(nextPos.x))
            {
                int i = Random.Range(0, objects.Length);
                GameObject go = Instantiate(objects[i]);
                Vector3 position = go.transform.position;
                position.x = nextPos.x;
                position.y = nextPos.y + deltaY;
                // z is set to deltaZ directly instead of being added as an offset.
                position.z = deltaZ;
                go.transform.position = position;
                Vector3 forward = go.transform.forward;
                forward.z = Random.Range(-randomAngle, randomAngle);
                go.transform.forward = forward;
                go.transform.localScale *= Random.Range(randomScale.x, randomScale.y);
            }
            
            yield return null;
        }
    }

    public virtual bool GetPosition(float x)
    {
        Vector2 pos = new Vector2(x, 1000);
        RaycastHit2D info = Physics2D.Raycast(pos, -Vector2.up);
        // Hits whose surface normal is 25 degrees or more away from straight up are rejected, so
        // steep slopes get nothing. On success the hit point also supplies nextPos.y for
        // placement.
        if (info.collider != null && !(Vector2.Angle(Vector2.up, info.normal) >= 25))
        {
            nextPos = info.point;
            return true;
        }
        
        return false;
    }
}
