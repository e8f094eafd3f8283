/*
 * Each frame moves this object to the target's position. Any nonzero component of delta replaces
 * that axis with its own fixed value; for example, delta (0,0,-10) follows the target's x and y
 * but holds z at -10.
 */
using UnityEngine;
public  class SnapToTransform : MonoBehaviour
{
    public  Transform target ;

    public  Vector3 delta = new Vector3(0,0,0) ;

    public  Transform tr ;

    public virtual void  Awake()
    {
        tr = transform;
    }

    public virtual void  Update()
    {
        if (target)
        {
            Vector3 pos = tr.position;
            if (delta.x != 0)
                pos.x = delta.x;
            else
                pos.x = target.position.x;
            if (delta.y != 0)
                pos.y = delta.y;
            else
                pos.y = target.position.y;
            if (delta.z != 0)
                pos.z = delta.z;
            else
                pos.z = target.position.z;
            tr.position = pos;
        }
    }
}
