/*
 * Each frame copies the target's x and/or y position onto this object and leaves the other axes
 * unchanged; y follows by default.
 */
using UnityEngine;

[System.Serializable] public class BackPlaneToCamera : MonoBehaviour {
	public Transform Target;
	public bool x;
	public bool y = true;
	
	public void Update() {
		if(Target) {
            if(x) transform.position = new Vector3(Target.position.x, transform.position.y, transform.position.z);
			if(y) transform.position = new Vector3(transform.position.x, Target.position.y, transform.position.z);
		}
	}	
}
