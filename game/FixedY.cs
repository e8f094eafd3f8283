/*
 * Pins the object to the y it had at start, every frame; x and z still follow whatever else moves
 * it.
 */
using UnityEngine;
public  class FixedY : MonoBehaviour
{
    private Transform tr ;

    private float y ;

    public virtual void  Start()
    {
        tr = transform;
        y = tr.position.y;
    }

    public virtual void  Update()
    {
        Vector3 pos = tr.position;
        pos.y = y;
        tr.position = pos;
    }
}
