/*
 * On start, finds the object named "Code" and broadcasts onNextLevel to it and its children.
 * Objects without a receiver do not raise an error.
 */
using UnityEngine;
public  class AutoLevel : MonoBehaviour
{
    public virtual void  Start()
    {
        GameObject c = GameObject.Find("Code");
        if (c)
            c.BroadcastMessage("onNextLevel", SendMessageOptions.DontRequireReceiver);
    }
}
